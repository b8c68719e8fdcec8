using System;

namespace Collections
{
	/// <summary>
	/// Takes items by index through the path planner: Duration units of one item for a
	/// CheckItemCommand, one unit of each for a RemoveItemIdsCommand. An index with no item is
	/// refused, and like every failure it reaches the sender as PlanningException.
	/// </summary>
	sealed class CheckItemHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public CheckItemHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.CheckItemCommand>.BCc)
				{
					var request = o as Commands.CheckItemCommand;

					planner.IsNodeResolvable(request.Id, request.Duration);

					if (request.AutoRelease)
					{
						planner.session.Play();
					}
				}
				else if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.RemoveItemIdsCommand>.BCc)
				{
					var request = o as Commands.RemoveItemIdsCommand;

					foreach (uint id in request.Ids)
					{
						planner.IsNodeResolvable(id);
					}
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("CheckItem: " + e.Message, e);
			}
		}
	}
}
