namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class LinkHandler : CommandHandler
	{
		private readonly DocumentSession session;

		public LinkHandler(DocumentSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				session.Document.IsMuted();
				LinkMessage actual = evt as LinkMessage;
				// LinkNode throws if Parent is not in Owner's collection; Play is then skipped,
				// but IsPlaying still runs.
				session.LinkNode(actual.Owner, actual.Parent, actual.Child);
				session.Document.Play();
			}
			catch (Exception exn)
			{
				throw new WorkflowException(Messages2.aBN() + exn.Message, exn);
			}
			finally
			{
				session.Document.IsPlaying();
			}
		}
	}
}
