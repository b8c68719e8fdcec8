namespace Archive
{
	/// <summary>
	/// Slot of a save: which storage place the archive reads from or records to. Snapshots is the
	/// game server, Gallery the platform cloud, and Pending the local files, which any value other
	/// than Snapshots or Gallery picks. The other names are the ones callers use for these three
	/// places: autosaves (MX), backups on start (Started) and the slot cleared after a cloud
	/// conflict (Resolved) are local; the uploads a migration window waits for (Stopped, Sent,
	/// Succeeded) go to the server; the cloud is read as Committed and written as MY.
	/// </summary>
	public enum SendStatus
	{
		Pending,
		Snapshots,
		Gallery,
		Started = Pending,
		Resolved = Pending,
		MX = Pending,
		Stopped = Snapshots,
		Sent = Snapshots,
		Succeeded = Snapshots,
		Committed = Gallery,
		MY = Gallery
	}
}
