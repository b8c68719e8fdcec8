using System.Collections.Generic;

namespace Commands
{
	/// <summary>
	/// Asks the path planner to record the transfers of the costs in Items for Item, with age delta
	/// Ratio.
	/// </summary>
	public sealed class UpdateItemCommand : Logging.MessageBase<UpdateItemCommand>
	{
		public IEnumerable<Handlers.CostedNode> Items;

		public float Ratio;

		public Handlers.QuantifiedNode Item;
	}
}
