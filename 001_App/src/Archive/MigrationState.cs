namespace Archive
{
	/// <summary>
	/// State of a save or account migration request. Idle is the state before any request.
	/// </summary>
	public enum MigrationState
	{
		Idle,
		Running,
		Pending,
		Completed,
		Failed,
		FACEBOOK,
		HONKYTONK,
		ACCOUNT_MIGRATED_TO_ANOTHER_UID,
		MZ,
		Mz,
		mA,
		ma
	}
}
