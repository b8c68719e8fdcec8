namespace Archive
{
	/// <summary>
	/// Slot of a save: which storage place the archive reads from or records to. Snapshots and
	/// Gallery pick those places; every other value picks the local files.
	/// </summary>
	public enum SendStatus
	{
		Pending,
		Started,
		Sent,
		Committed,
		Succeeded,
		Resolved,
		Stopped,
		MX,
		MY,
		Snapshots,
		Gallery
	}
}
