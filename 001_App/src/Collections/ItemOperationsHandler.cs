using System;

namespace Collections
{
	/// <summary>
	/// Works on the records held for an item through the path planner: records what was spent
	/// (MergeItemsCommand), drops them once its countdown ends (ReleaseItemCommand, sent by
	/// TickRuleBase.ClearStatusStep as the item's construction completes), or unloads them and
	/// gives back what they hold (DiscardItemCommand). Failures reach the sender as
	/// PlanningException.
	/// </summary>
	sealed class ItemOperationsHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public ItemOperationsHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.MergeItemsCommand>.BCc)
				{
					var request = o as Commands.MergeItemsCommand;

					planner.QueueReturns(request.Items, request.Item);
				}
				else if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.ReleaseItemCommand>.BCc)
				{
					var request = o as Commands.ReleaseItemCommand;

					planner.ClearEdges(request.Item);
				}
				else if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.DiscardItemCommand>.BCc)
				{
					var request = o as Commands.DiscardItemCommand;

					planner.ValidateSources(request.Item);
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("ItemOperations: " + e.Message, e);
			}
		}
	}
}
