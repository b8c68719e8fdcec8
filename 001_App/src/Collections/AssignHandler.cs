/*
 * Handles an AssignRequest by passing its node and value to the session engine's AddNode. Messages
 * of other types are ignored, and any failure, including a missing node, is rethrown as a
 * SessionException whose message is a fixed prefix plus the cause's message.
 */
using App.Threading;

using Sessions;

namespace Collections
{
	internal sealed class AssignHandler : CommandHandler
	{
		private readonly CacheSession session;

		public AssignHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			global::Messages.AssignRequest item = message as global::Messages.AssignRequest;

			if (null == item)
			{
				return;
			}

			try
			{
				if (null == item.node)
				{
					throw new System.NullReferenceException (Text2.Messages2.aBC ());
				}

				this.session.engine.AddNode (item.node, item.value);
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBa () + exception.Message, exception);
			}
		}
	}
}
