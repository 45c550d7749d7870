/*
 * Event data for AddingNewEventHandler: the new object to add, if one is supplied.
 */
namespace Newtonsoft.Json.ObservableSupport
{
    public class AddingNewEventArgs : System.ComponentModel.AddingNewEventArgs
    {
        public AddingNewEventArgs()
        {
        }

        public AddingNewEventArgs(object newObject)
            : base(newObject)
        {
        }
    }
}
