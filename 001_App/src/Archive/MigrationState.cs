namespace Archive
{
	/// <summary>
	/// State of a save or account migration request. Idle is the state before any request. A
	/// request is in progress, completed or failed; callers name each of these three in several
	/// ways (the dispatcher queues MZ, Mz and mA; the windows and views test the other names).
	/// </summary>
	public enum MigrationState
	{
		Idle,
		Running,
		Completed,
		Failed,
		Pending = Running,
		MZ = Running,
		HONKYTONK = Running,
		Mz = Completed,
		ma = Completed,
		FACEBOOK = Completed,
		mA = Failed,
		ACCOUNT_MIGRATED_TO_ANOTHER_UID = Failed
	}
}
