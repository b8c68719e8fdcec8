namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class ScaleHandler : CommandHandler
	{
		private readonly AccountSession session;

		public ScaleHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				ScaleMessage actual = evt as ScaleMessage;
				// Scale may be null and is forwarded unchanged; failures become RequestException
				// with the inner exception kept.
				session.StartPolling(actual.Scale);
			}
			catch (Exception exn)
			{
				throw new RequestException(Messages2.aBp() + exn.Message, exn);
			}
		}
	}
}
