namespace Archive
{
	/// <summary>
	/// What the save sync raises through the Notifier, with the pending and current records.
	/// </summary>
	public enum SyncNotice
	{
		Cleared,
		UserChanged,
		Completed,
		Restored,
		Loaded,
		Failed,
		Retried
	}
}
