using System;

namespace Collections
{
	/// <summary>
	/// On a ClearCommand, attaches every item to the groups of its references through the path
	/// planner. Failures reach the sender as PlanningException.
	/// </summary>
	sealed class ClearHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public ClearHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				planner.RefreshAll();
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("Clear: " + e.Message, e);
			}
		}
	}
}
