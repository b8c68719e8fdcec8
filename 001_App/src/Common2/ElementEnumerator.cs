namespace Common2
{
	/// <summary>
	/// Enumerator over Element2 values (ElementList2). Current is valid only after MoveNext returned true.
	/// </summary>
	public interface ElementEnumerator
	{
		Element2 Current { get; }
		bool MoveNext();
		void Reset();
	}
}
