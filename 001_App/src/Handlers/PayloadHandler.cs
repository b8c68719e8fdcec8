namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class PayloadHandler : CommandHandler
	{
		private readonly AccountSession session;

		public PayloadHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				PayloadMessage actual = evt as PayloadMessage;
				// Any failure from SendLink comes back as RequestException carrying the original.
				session.SendLink(actual.Payload);
			}
			catch (Exception exn)
			{
				throw new RequestException(Messages2.aBq() + exn.Message, exn);
			}
		}
	}
}
