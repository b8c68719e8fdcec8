namespace Commands
{
	/// <summary>
	/// Asks the path planner to stamp Item to expire Delay ticks after the planner's clock.
	/// </summary>
	public sealed class ExpireAfterCommand : Logging.MessageBase<ExpireAfterCommand>
	{
		public Handlers.QuantifiedNode Item;

		public long Delay;
	}
}
