namespace Handlers
{
	using System;
	using App.Actions;
	using App.Threading;
	using Configuration;
	using Logging;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class ConnectHandler : CommandHandler
	{
		private readonly AccountSession session;

		public ConnectHandler(AccountSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			try {
				// One handler serves three keys. Each branch casts to its own message type, and an
				// unmatched key does nothing.
				if (((IMessage)evt).GetKey() == EventKey<SaveMessage>.BCc)
				{
					SaveMessage actual = evt as SaveMessage;
					session.SendSocialConnect(actual.Key, actual.Value, actual.Tag);
				}
				else if (((IMessage)evt).GetKey() == EventKey<ReadStateMessage>.BCc)
				{
					ReadStateMessage actual = evt as ReadStateMessage;
					String value;
					EventKind status = session.ResolveAccountStatus(out value);
					if (actual.Callback != null)
						actual.Callback.Invoke(status, value);
				}
				else if (((IMessage)evt).GetKey() == EventKey<ConnectMessage>.BCc)
				{
					ConnectMessage actual = evt as ConnectMessage;
					session.SaveAccountContext(actual.Source, actual.Destination, null);
				}
			}
			catch (Exception exn)
			{
				// Account handlers wrap failures as RequestException, while document handlers use
				// WorkflowException.
				throw new RequestException(Messages2.aBO() + exn.Message, exn);
			}
		}
	}
}
