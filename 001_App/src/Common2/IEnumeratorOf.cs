namespace Common2
{
	/// <summary>
	/// Enumerator over Complex values (ElementList). Current is valid only after MoveNext returned true.
	/// </summary>
	public interface IEnumeratorOf
	{
		Complex Current { get; }
		bool MoveNext();
		void Reset();
	}
}
