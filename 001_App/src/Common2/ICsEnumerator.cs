namespace Common2
{
	/// <summary>
	/// Enumerator over ClientConfig values (CsList). Current is valid only after MoveNext returned true.
	/// </summary>
	public interface ICsEnumerator
	{
		ClientConfig Current { get; }
		bool MoveNext();
		void Reset();
	}
}
