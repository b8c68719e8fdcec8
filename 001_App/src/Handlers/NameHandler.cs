namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class NameHandler : CommandHandler
	{
		private readonly AccountSession session;

		public NameHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				NameMessage actual = evt as NameMessage;
				// Text goes unchanged to SubmitVerificationCode; failures become RequestException
				// with the inner exception kept.
				session.SubmitVerificationCode(actual.Text);
			}
			catch (Exception exn)
			{
				throw new RequestException(Messages2.aBr() + exn.Message, exn);
			}
		}
	}
}
