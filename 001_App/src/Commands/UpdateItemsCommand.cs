using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner to charge the costs in Items, with probability Priority and age delta
	/// Ratio.
	/// </summary>
	public sealed class UpdateItemsCommand : Logging.MessageBase<UpdateItemsCommand>
	{
		public IEnumerable<Handlers.CostedNode> Items;

		public ushort Priority;

		public float Ratio;
	}
}
