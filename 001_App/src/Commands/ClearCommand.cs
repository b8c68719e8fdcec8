namespace Commands
{
	/// <summary>
	/// Asks the path planner to attach every item to the groups of its references.
	/// </summary>
	public sealed class ClearCommand : Logging.MessageBase<ClearCommand>
	{
	}
}
