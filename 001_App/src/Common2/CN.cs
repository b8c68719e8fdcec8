namespace Common2
{
	/// <summary>
	/// Enumerator over int values (IntArrayList). Current is valid only after MoveNext returned true.
	/// </summary>
	public interface CN
	{
		int Current { get; }
		bool MoveNext();
		void Reset();
	}
}
