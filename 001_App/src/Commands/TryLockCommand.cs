namespace Commands
{
	/// <summary>
	/// Asks the path planner to load the maps stored under Key in the config tables. A positive
	/// Timeout stamps the spawned items to expire at that tick.
	/// </summary>
	public sealed class TryLockCommand : Logging.MessageBase<TryLockCommand>
	{
		public string Key;

		public long Timeout;

		/// <summary>
		/// Publishes the changes once more after the maps are loaded.
		/// </summary>
		public bool AutoRelease;
	}
}
