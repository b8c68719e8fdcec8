namespace Commands
{
	/// <summary>
	/// Asks the path planner to move Item into the group Value, out of every other group.
	/// </summary>
	public sealed class SetItemCommand : Logging.MessageBase<SetItemCommand>
	{
		public Handlers.QuantifiedNode Item;

		public Nodes.NodeGroup2 Value;

		/// <summary>
		/// Publishes the changes as soon as the item is moved.
		/// </summary>
		public bool AutoRelease;
	}
}
