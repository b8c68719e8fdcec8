using System;

namespace Collections
{
	/// <summary>
	/// Charges costs (UpdateItemsCommand), gives them back (RemoveItemsCommand) and records the
	/// transfers for an item (UpdateItemCommand) through the path planner. Failures reach the
	/// sender as PlanningException.
	/// </summary>
	sealed class ApplyItemsHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public ApplyItemsHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.UpdateItemsCommand>.BCc)
				{
					var request = o as Commands.UpdateItemsCommand;

					planner.ApplyCharges(request.Items, request.Priority, request.Ratio);
				}
				else if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.RemoveItemsCommand>.BCc)
				{
					var request = o as Commands.RemoveItemsCommand;

					// Spawns the owner of each cost in the amount the same costs charged.
					planner.ApplyChargesDirect(request.Items, request.Priority, request.Ratio);
				}
				else if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.UpdateItemCommand>.BCc)
				{
					var request = o as Commands.UpdateItemCommand;

					planner.QueueTransfers(request.Items, request.Ratio, request.Item);
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("ApplyItems: " + e.Message, e);
			}
		}
	}
}
