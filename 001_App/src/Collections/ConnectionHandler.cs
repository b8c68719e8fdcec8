using App.Actions;
using App.Threading;
using Logging;

using Sessions;

namespace Collections
{
	internal sealed class ConnectionHandler : CommandHandler
	{
		private readonly CacheSession session;

		public ConnectionHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			try
			{
				// IsMuted precedes the work and Play runs only if it succeeds; IsPlaying runs in
				// finally on every path, failures included.
				this.session.Cache.IsMuted ();

				// The envelope key picks the branch; with neither key, only IsMuted, Play and
				// IsPlaying run.
				if (((IMessage)message).GetKey () == EventKey<global::Messages.ConnectRequest>.BCc)
				{
					global::Messages.ConnectRequest item = message as global::Messages.ConnectRequest;

					this.session.Save (item.source, item.secondaryTarget, item.primaryTarget);
				}
				else if (((IMessage)message).GetKey () == EventKey<global::Messages.DisconnectRequest>.BCc)
				{
					global::Messages.DisconnectRequest item = message as global::Messages.DisconnectRequest;

					this.session.Remove ((Nodes.MapItem)item.node);
				}

				this.session.Cache.Play ();
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBB () + exception.Message, exception);
			}
			finally
			{
				this.session.Cache.IsPlaying ();
			}
		}
	}
}
