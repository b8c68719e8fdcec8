namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class NodeHandler : CommandHandler
	{
		private readonly DocumentSession session;

		public NodeHandler(DocumentSession parent)
		{
			session = parent;
		}

		public override void A(IRequest evt)
		{
			NodeMessage actual = evt as NodeMessage;
			if (actual != null)
			{
				try
				{
					// Requests of another type are skipped; registry failures come back as
					// WorkflowException with the inner exception kept.
					session.registry.ApplyStyle(actual.Node, actual.Parameters);
				}
				catch (Exception exn)
				{
					throw new WorkflowException(Messages2.aBM() + exn.Message, exn);
				}
			}
		}
	}
}
