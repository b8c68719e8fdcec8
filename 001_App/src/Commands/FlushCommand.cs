namespace Commands
{
	/// <summary>
	/// Asks the path planner to link each placed item to its neighbours.
	/// </summary>
	public sealed class FlushCommand : Logging.MessageBase<FlushCommand>
	{
	}
}
