namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class SelectionHandler : CommandHandler
	{
		private readonly AccountSession session;

		public SelectionHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				// The key is not checked: any request is cast, and failures become
				// RequestException.
				SelectionMessage actual = evt as SelectionMessage;
				session.GetState().Handle(actual.Selection);
			}
			catch (Exception exn)
			{
				throw new RequestException(Messages2.aBo() + exn.Message, exn);
			}
		}
	}
}
