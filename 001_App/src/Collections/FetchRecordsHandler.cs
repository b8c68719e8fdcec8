using System;
using System.Collections.Generic;

namespace Collections
{
	/// <summary>
	/// Spawns the items a FetchRecordsCommand asks for through the path planner and hands them to
	/// its OnComplete. Failures reach the sender as PlanningException.
	/// </summary>
	sealed class FetchRecordsHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public FetchRecordsHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.FetchRecordsCommand;

				// An undefined type gives an empty list, and OnComplete still runs with it.
				List<Handlers.QuantifiedNode> results = planner.ResolvePaths(request.StartIndex, request.Step, request.EndIndex);

				if (request.AutoRelease)
				{
					planner.session.Play();
				}

				if (null != request.OnComplete)
				{
					request.OnComplete(results);
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("FetchRecords: " + e.Message, e);
			}
		}
	}
}
