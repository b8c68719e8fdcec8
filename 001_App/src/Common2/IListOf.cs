namespace Common2
{
	/// <summary>
	/// The ICollection pattern for Complex (ElementList).
	/// </summary>
	public interface IListOf
	{
		int Count { get; }
		bool IsSynchronized { get; }
		object SyncRoot { get; }
		void CopyTo(Complex[] array, int index);
		IEnumeratorOf GetEnumerator();
	}
}
