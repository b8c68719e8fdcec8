namespace App.Core
{
    /// <summary>
    /// The ICollection pattern for ListItem, as IUnitCollection is for ListItem2.
    /// </summary>
    public interface IItemList
    {
        int Count { get; }
        bool IsSynchronized { get; }
        object SyncRoot { get; }
        void CopyTo(ListItem[] array, int index);
        IUnitEnumerator GetEnumerator();
    }
}
