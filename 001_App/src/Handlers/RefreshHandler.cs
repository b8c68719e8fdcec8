namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class RefreshHandler : CommandHandler
	{
		private readonly DocumentSession session;

		public RefreshHandler(DocumentSession parent)
		{
			this.session = parent;
		}

		/// <summary>
		/// Ignores requests that are not a RefreshMessage. Play runs only if LoadItem returns;
		/// IsPlaying always runs.
		/// </summary>
		public override void A(IRequest evt)
		{
			RefreshMessage actual = evt as RefreshMessage;
			if (actual != null)
			{
				try {
					session.Document.IsMuted();
					session.LoadItem(actual.Item);
					session.Document.Play();
				}
				catch (Exception exn)
				{
					throw new WorkflowException(Messages2.aBk() + exn.Message, exn);
				}
				finally
				{
					session.Document.IsPlaying();
				}
			}
		}
	}
}
