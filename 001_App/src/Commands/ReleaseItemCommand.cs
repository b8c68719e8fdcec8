namespace Commands
{
	/// <summary>
	/// Asks the path planner to unload the records held for Item and give back what they hold.
	/// </summary>
	public sealed class ReleaseItemCommand : Logging.MessageBase<ReleaseItemCommand>
	{
		public Handlers.QuantifiedNode Item;
	}
}
