using System;

namespace Collections
{
	/// <summary>
	/// Applies the effect entries of an AddItemsCommand through the path planner. Failures reach
	/// the sender as PlanningException.
	/// </summary>
	sealed class AddItemsHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public AddItemsHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.AddItemsCommand;

				// Validate takes the checked path, which needs an item: it keeps only entries whose
				// types resolve and links every spawn to the item.
				if (request.Validate)
				{
					planner.ScheduleNodesChecked(request.Entries, request.Item, request.Ratio, !request.Overwrite);
				}
				else
				{
					planner.ScheduleNodes(request.Entries, request.Item, request.Ratio, !request.Overwrite);
				}

				if (request.AutoRelease)
				{
					planner.session.Play();
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("AddItems: " + e.Message, e);
			}
		}
	}
}
