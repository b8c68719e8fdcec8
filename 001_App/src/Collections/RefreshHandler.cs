/*
 * Calls the session's Refresh for any message, without reading it, and rethrows any failure as a
 * SessionException with a fixed prefix.
 */
using App.Threading;

using Sessions;

namespace Collections
{
	internal sealed class RefreshHandler : CommandHandler
	{
		private readonly CacheSession session;

		public RefreshHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			try
			{
				this.session.Refresh ();
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBb () + exception.Message, exception);
			}
		}
	}
}
