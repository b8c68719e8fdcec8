namespace Commands
{
	/// <summary>
	/// Asks the path planner to remove the records held for Item without giving anything back.
	/// </summary>
	public sealed class DiscardItemCommand : Logging.MessageBase<DiscardItemCommand>
	{
		public Handlers.QuantifiedNode Item;
	}
}
