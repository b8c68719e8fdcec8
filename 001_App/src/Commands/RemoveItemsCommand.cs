using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner to give back the costs in Items, as charged by an UpdateItemsCommand
	/// with the same Priority and Ratio.
	/// </summary>
	public sealed class RemoveItemsCommand : Logging.MessageBase<RemoveItemsCommand>
	{
		public IEnumerable<Handlers.CostedNode> Items;

		public ushort Priority;

		public float Ratio;
	}
}
