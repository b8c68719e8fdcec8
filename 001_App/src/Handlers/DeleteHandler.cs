using App.Threading;

using Sessions;

namespace Handlers
{
	internal sealed class DeleteHandler : CommandHandler
	{
		private readonly CacheSession session;

		public DeleteHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			try
			{
				// The cast result is not checked: a message of another type throws on item.node
				// after IsMuted has run, and that ends wrapped in SessionException.
				global::Messages.DeleteRequest item = message as global::Messages.DeleteRequest;

				this.session.Cache.IsMuted ();
				this.session.Discard (item.node);
				this.session.Cache.Play ();
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBd () + exception.Message, exception);
			}
			finally
			{
				this.session.Cache.IsPlaying ();
			}

		}

	}
}
