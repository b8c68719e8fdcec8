/*
 * Handles a BatchRequest by routing its node array to one engine list operation chosen by the
 * request's kind, and wraps any engine failure in a SessionException.
 */
using App.Threading;

using Handlers;
using Sessions;

namespace Collections
{
	internal sealed class BatchRequestHandler : CommandHandler
	{
		private readonly CacheSession session;

		public BatchRequestHandler (CacheSession session)
		{
			this.session = session;
		}

		public override void A (IRequest message)
		{
			global::Messages.BatchRequest item = message as global::Messages.BatchRequest;

			if (null == item)
			{
				return;
			}

			try
			{
				switch (item.kind)
				{
					case global::Messages.BatchRequest.OperationKind.Insert:

						// Insert replaces the tracked list with the nodes; Append adds them to
						// it.
						this.session.engine.SetItems ((System.Collections.Generic.IEnumerable<QuantifiedNode>)item.nodes);

						break;
					case global::Messages.BatchRequest.OperationKind.Append:

						this.session.engine.AddItems (item.nodes);

						break;
					// Replace passes the nodes to RemoveItems, and Clear ignores them; a kind
					// value outside the four cases matches nothing, so no engine call is made.
					case global::Messages.BatchRequest.OperationKind.Replace:

						this.session.engine.RemoveItems (item.nodes);

						break;
					case global::Messages.BatchRequest.OperationKind.Clear:

						this.session.engine.ClearItems ();

						break;
				}
			}
			catch (System.Exception exception)
			{
				throw new global::Messages.SessionException (Text2.Messages2.aBa () + exception.Message, exception);
			}
		}
	}
}
