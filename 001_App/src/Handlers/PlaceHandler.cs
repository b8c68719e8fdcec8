using App.Actions;
using App.Threading;
using Logging;

using Sessions;

namespace Handlers
{
	internal sealed class PlaceHandler : CommandHandler
	{
		private readonly CacheSession session;

		public PlaceHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			try
			{
				// IsMuted comes first; each handled branch calls Play after its session call, and
				// IsPlaying runs in finally on every path.
				this.session.Cache.IsMuted ();

				if (((IMessage)message).GetKey () == EventKey<global::Messages.PlaceRequest>.BCc)
				{
					global::Messages.PlaceRequest item = message as global::Messages.PlaceRequest;

					Nodes.MapItem entity = this.session.Fetch (item.source, item.location, item.target, item.persist);

					// Play runs before Dispatch; a Dispatch failure is still wrapped, and IsPlaying
					// still runs.
					this.session.Cache.Play ();

					this.session.Dispatch (entity);
				}
				else if (((IMessage)message).GetKey () == EventKey<global::Messages.PlaceManyRequest>.BCc)
				{
					global::Messages.PlaceManyRequest item = message as global::Messages.PlaceManyRequest;

					var entities = this.session.Load (item.source, item.location, item.count, item.step, item.flags);

					this.session.Cache.Play ();

					foreach (Nodes.MapItem en in entities)
					{
						this.session.Dispatch (en);
					}
				}
				else if (((IMessage)message).GetKey () == EventKey<global::Messages.RemoveRequest>.BCc)
				{
					global::Messages.RemoveRequest item = message as global::Messages.RemoveRequest;

					// Removal calls Play after Remove and dispatches nothing.
					this.session.Remove (item.node);

					this.session.Cache.Play ();
				}
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBc () + exception.Message, exception);
			}
			finally
			{
				this.session.Cache.IsPlaying ();
			}
		}
	}
}
