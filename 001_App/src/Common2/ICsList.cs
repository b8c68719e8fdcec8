namespace Common2
{
	/// <summary>
	/// The ICollection pattern for ClientConfig (CsList). The copy method carries CsList's name,
	/// ExportToAt.
	/// </summary>
	public interface ICsList
	{
		int Count { get; }
		bool IsSynchronized { get; }
		object SyncRoot { get; }
		void ExportToAt(ClientConfig[] array, int index);
		ICsEnumerator GetEnumerator();
	}
}
