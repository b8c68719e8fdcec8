namespace Commands
{
	/// <summary>
	/// Asks the path planner to take Duration units of the item with index Id, with what it
	/// refers to.
	/// </summary>
	public sealed class CheckItemCommand : Logging.MessageBase<CheckItemCommand>
	{
		public uint Id;

		/// <summary>
		/// A request sent without setting this takes one unit.
		/// </summary>
		public long Duration = 1L;

		/// <summary>
		/// Publishes the changes as soon as the item is taken.
		/// </summary>
		public bool AutoRelease;
	}
}
