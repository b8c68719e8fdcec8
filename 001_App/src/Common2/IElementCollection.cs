using System.Collections;

namespace Common2
{
	/// <summary>
	/// The ICollection pattern for Element (IPairListView). No list implements it, so the
	/// enumerator is the plain one.
	/// </summary>
	public interface IElementCollection
	{
		int Count { get; }
		bool IsSynchronized { get; }
		object SyncRoot { get; }
		void CopyTo(Element[] array, int index);
		IEnumerator GetEnumerator();
	}
}
