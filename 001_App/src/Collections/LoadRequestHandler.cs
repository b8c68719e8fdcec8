/*
 * Handles a LoadRequest by handing its payload to the session engine's SetRoot.
 */
using App.Threading;

using Sessions;

namespace Collections
{
	internal sealed class LoadRequestHandler : CommandHandler
	{
		private readonly CacheSession session;

		public LoadRequestHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			global::Messages.LoadRequest item = message as global::Messages.LoadRequest;

			// A message of another type and a request with a null payload both end here in a
			// SessionException wrapping an ArgumentNullException. SetRoot's own exceptions are not
			// wrapped, because there is no try block.
			if (null != item && null != item.payload)
			{
				this.session.engine.SetRoot (item.payload);
			}
			else
			{
				var exception = new System.ArgumentNullException (Text2.Messages2.aaz ());
				throw new global::Messages.SessionException (Text2.Messages2.aBA () + exception.Message, exception);
			}
		}

	}
}
