using System;

namespace Collections
{
	/// <summary>
	/// Moves an item into the group a SetItemCommand names through the path planner. Failures
	/// reach the sender as PlanningException.
	/// </summary>
	sealed class SetItemHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public SetItemHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.SetItemCommand;

				planner.Attach(request.Item, request.Value);

				if (request.AutoRelease)
				{
					planner.session.Play();
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("SetItem: " + e.Message, e);
			}
		}
	}
}
