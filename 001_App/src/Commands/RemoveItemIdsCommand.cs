using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner to take one unit of each item whose index is in Ids; the planner sends
	/// it for the tracked items that are due.
	/// </summary>
	public sealed class RemoveItemIdsCommand : Logging.MessageBase<RemoveItemIdsCommand>
	{
		public IEnumerable<uint> Ids;
	}
}
