using System;

namespace Collections
{
	/// <summary>
	/// On a FlushCommand, links each placed item to its neighbours through the path planner.
	/// Failures reach the sender as PlanningException.
	/// </summary>
	sealed class FlushHandler2 : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public FlushHandler2(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				planner.FlushPending();
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("Flush: " + e.Message, e);
			}
		}
	}
}
