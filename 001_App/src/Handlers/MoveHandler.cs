/*
 * Handles a MoveRequest. Between the cache's IsMuted and Play calls it asks the session to Insert
 * the node at the request's location, coordinates and flags, and then it notifies an ApplyRequest.
 */
using App.Threading;

using Sessions;

namespace Handlers
{
	internal sealed class MoveHandler : CommandHandler
	{
		private readonly CacheSession session;

		public MoveHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			// A message that is not a MoveRequest returns before IsMuted, so none of the cache
			// calls run for it.
			global::Messages.MoveRequest item = message as global::Messages.MoveRequest;

			if (null == item)
			{
				return;
			}

			try
			{
				this.session.Cache.IsMuted ();

				this.session.Insert (item.node, item.location, item.x, item.y, item.flags, null);

				this.session.Cache.Play ();

				// Dispatch happens only for persisted moves, after Play.
				if (item.persist)
				{
					this.session.Dispatch (item.node);
				}

				// Notify runs after every successful move, persisted or not. IsPlaying in finally
				// still runs if Notify throws.
				this.A ().Notify (new global::Messages.ApplyRequest { Mode = global::Messages.NotifyKind.HG });
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBD () + exception.Message, exception);
			}
			finally
			{
				this.session.Cache.IsPlaying ();
			}
		}
	}
}
