namespace Commands
{
	/// <summary>
	/// Asks the path planner to stamp Item to expire at the tick Time.
	/// </summary>
	public sealed class ExpireAtCommand : Logging.MessageBase<ExpireAtCommand>
	{
		public Handlers.QuantifiedNode Item;

		public long Time;
	}
}
