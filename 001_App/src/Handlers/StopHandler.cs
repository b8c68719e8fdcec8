namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class StopHandler : CommandHandler
	{
		private readonly DocumentSession session;

		public StopHandler(DocumentSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			// The request itself is never read, so any request routed here triggers ProcessReady.
			try {
				session.ProcessReady();
			}
			catch (Exception exn)
			{
				throw new WorkflowException(Messages2.aBm() + exn.Message, exn);
			}
		}
	}
}
