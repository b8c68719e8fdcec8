namespace Handlers
{
	using System;
	using App.Actions;
	using App.Threading;
	using Archive;
	using Logging;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class LookupHandler : CommandHandler
	{
		private readonly AccountSession session;

		public LookupHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try
			{
				// Handles two keys. Callbacks are optional and run only after the session call
				// returns, so they never see a failed lookup.
				if (((IMessage)evt).GetKey() == EventKey<LookupMessage>.BCc)
				{
					LookupMessage actual = evt as LookupMessage;
					String value = session.FetchContactId(actual.Key);
					if (actual.Callback != null)
						actual.Callback.Invoke(actual.Key, value);
				}
				else if (((IMessage)evt).GetKey() == EventKey<DetailsMessage>.BCc)
				{
					DetailsMessage actual = evt as DetailsMessage;
					SyncOptions value = session.LoadAccountDetails(actual.Scope, actual.Key, actual.Label);
					if (actual.Callback != null)
						actual.Callback.Invoke(value);
				}
			}
			catch (Exception exn)
			{
				// Exceptions thrown by the callbacks are wrapped here too.
				throw new RequestException(Messages2.aBQ() + exn.Message, exn);
			}
		}
	}
}
