namespace Commands
{
	/// <summary>
	/// Asks the path planner to take Item out of every group holding it.
	/// </summary>
	public sealed class RemoveItemCommand : Logging.MessageBase<RemoveItemCommand>
	{
		public Handlers.QuantifiedNode Item;

		/// <summary>
		/// Publishes the changes as soon as the item is out.
		/// </summary>
		public bool AutoRelease;
	}
}
