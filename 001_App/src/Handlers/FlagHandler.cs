namespace Handlers
{
	using System;
	using App.Threading;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class FlagHandler : CommandHandler
	{
		private readonly AccountSession session;

		public FlagHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				FlagMessage actual = evt as FlagMessage;
				// TryActivate runs even when there is no Callback, and its result is then dropped.
				// Failures become RequestException.
				Boolean value = session.TryActivate();
				if (actual.Callback != null)
					actual.Callback.Invoke(value);
			}
			catch (Exception exn)
			{
				throw new RequestException(Messages2.aBR() + exn.Message, exn);
			}
		}
	}
}
