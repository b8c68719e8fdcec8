using System;

namespace Collections
{
	/// <summary>
	/// Stamps the expiry of an item: at the given tick for an ExpireAtCommand, that many ticks
	/// after the planner's clock for an ExpireAfterCommand. Failures reach the sender as
	/// PlanningException.
	/// </summary>
	sealed class ExpiryHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.PathPlanner planner;

		public ExpiryHandler(Sessions.PathPlanner o)
		{
			planner = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.ExpireAtCommand>.BCc)
				{
					var request = o as Commands.ExpireAtCommand;

					planner.session.Stamp(request.Item, request.Time);
				}
				else if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.ExpireAfterCommand>.BCc)
				{
					var request = o as Commands.ExpireAfterCommand;

					planner.session.Stamp(request.Item, planner.session.GetClip().GetTotalBytes() + request.Delay);
				}
			}
			catch (Exception e)
			{
				throw new Commands.PlanningException("Expiry: " + e.Message, e);
			}
		}
	}
}
