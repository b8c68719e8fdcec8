using System;

namespace Collections
{
	/// <summary>
	/// Takes the item of a RemoveItemCommand out of every group through the path planner. Failures
	/// reach the sender as PlanningException.
	/// </summary>
	sealed class RemoveItemHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public RemoveItemHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.RemoveItemCommand;

				planner.Detach(request.Item);

				if (request.AutoRelease)
				{
					planner.session.Play();
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("RemoveItem: " + e.Message, e);
			}
		}
	}
}
