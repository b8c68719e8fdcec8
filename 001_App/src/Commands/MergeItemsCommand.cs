using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner to record, for Item, what was spent on each cost in Items, to be given
	/// back later.
	/// </summary>
	public sealed class MergeItemsCommand : Logging.MessageBase<MergeItemsCommand>
	{
		public IEnumerable<Handlers.CostedNode.CostSummary> Items;

		public Handlers.QuantifiedNode Item;
	}
}
