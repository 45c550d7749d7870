using System.ComponentModel;

namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Represents the method that will handle the <see cref="P:INotifyPropertyChanging.PropertyChanging"/> event raised before a property is changed on a component.
    /// </summary>
    public delegate void PropertyChangingEventHandler (object sender, PropertyChangingEventArgs e);
}
