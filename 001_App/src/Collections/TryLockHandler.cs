using System;

namespace Collections
{
	/// <summary>
	/// Loads the maps stored under the key of a TryLockCommand through the path planner. Failures
	/// reach the sender as PlanningException.
	/// </summary>
	sealed class TryLockHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public TryLockHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.TryLockCommand;

				// ProcessRoute publishes after each map it loads; AutoRelease publishes once more
				// after them, or once when no map was loaded.
				planner.ProcessRoute(request.Key, request.Timeout);

				if (request.AutoRelease)
				{
					planner.session.Play();
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("TryLock: " + e.Message, e);
			}
		}
	}
}
