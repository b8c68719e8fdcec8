namespace Handlers
{
	using System;
	using App.Actions;
	using App.Threading;
	using Logging;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class RangeHandler : CommandHandler
	{
		private readonly AccountSession session;

		public RangeHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try
			{
				// Requests with another key are ignored without error; failures inside are wrapped
				// as RequestException.
				if (((IMessage)evt).GetKey() == EventKey<RangeMessage>.BCc)
				{
					RangeMessage actual = evt as RangeMessage;
					session.RequestStatus(actual.Start, actual.Length);
				}
			}
			catch (Exception exn)
			{
				throw new RequestException(Messages2.aBP() + exn.Message, exn);
			}
		}
	}
}
