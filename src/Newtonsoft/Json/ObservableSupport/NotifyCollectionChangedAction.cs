namespace Newtonsoft.Json.ObservableSupport
{
    /// <summary>
    /// Describes the action that caused a CollectionChanged event.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        /// <summary>
        /// An item was added to the collection.
        /// </summary>
        Add,
        /// <summary>
        /// An item was removed from the collection.
        /// </summary>
        Remove,
        /// <summary>
        /// An item was replaced in the collection.
        /// </summary>
        Replace,
        /// <summary>
        /// An item was moved within the collection.
        /// </summary>
        Move,
        /// <summary>
        /// A collection's contents changed dramatically.
        /// </summary>
        Reset
    }
}
