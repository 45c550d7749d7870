/*
 * Event data for AddingNewEventHandler.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public class AddingNewEventArgs : System.ComponentModel.AddingNewEventArgs
    {
    }
}
