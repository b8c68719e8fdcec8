namespace Common2
{
	/// <summary>
	/// The ICollection pattern for int (IntArrayList, IIntList).
	/// </summary>
	public interface IIntCollection
	{
		int Count { get; }
		bool IsSynchronized { get; }
		object SyncRoot { get; }
		void CopyTo(int[] array, int index);
		CN GetEnumerator();
	}
}
