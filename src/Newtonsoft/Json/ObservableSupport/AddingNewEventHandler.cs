namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// When an AddingNew is requested on an IBindingList.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">The created instance of the new type that would be added.</param>
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);
}
