namespace Common2
{
	/// <summary>
	/// The ICollection pattern for Element2 (ElementList2).
	/// </summary>
	public interface IElementList
	{
		int Count { get; }
		bool IsSynchronized { get; }
		object SyncRoot { get; }
		void CopyTo(Element2[] array, int index);
		ElementEnumerator GetEnumerator();
	}
}
