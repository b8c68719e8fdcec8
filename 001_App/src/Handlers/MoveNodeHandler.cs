namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class MoveNodeHandler : CommandHandler
	{
		private readonly DocumentSession session;

		public MoveNodeHandler(DocumentSession parent)
		{
			session = parent;
		}

		/// <summary>
		/// Any failure is rethrown as WorkflowException, with the original message appended and
		/// kept as the inner exception.
		/// </summary>
		public override void A(IRequest evt)
		{
			try {
				MoveNodeMessage actual = evt as MoveNodeMessage;
				session.registry.AttachChild(actual.Parent, actual.Child);
			}
			catch (Exception exn)
			{
				throw new WorkflowException(Messages2.aBL() + exn.Message, exn);
			}
		}
	}
}
