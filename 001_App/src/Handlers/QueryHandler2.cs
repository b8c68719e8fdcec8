namespace Handlers
{
	using System;
	using System.Collections.Generic;
	using App.Actions;
	using App.Threading;
	using Logging;
	using Nodes;
	using Sessions;
	using Messages;
	using Text2;

	internal sealed class QueryHandler2 : CommandHandler
	{
		private readonly DocumentSession session;

		public QueryHandler2(DocumentSession parent)
		{
			this.session = parent;
		}

		public override void A(IRequest evt)
		{
			// Matches on the envelope key, not the type, so only requests keyed for QueryMessage
			// are handled.
			if (((IMessage)evt).GetKey() == EventKey<QueryMessage>.BCc)
			{
				try {
					session.Document.IsMuted();
					QueryMessage actual = evt as QueryMessage;
					IList<TimedRecord> value;
					bool ok = session.QueryNodes(actual.Query, out value);
					session.Document.Play();
					// Every returned record is written before Completed runs; value is never null,
					// because QueryNodes always assigns a list.
					foreach (var each in value)
						session.WriteNode(each);
					if (actual.Completed != null)
						actual.Completed.Invoke(ok, value);
				}
				catch (Exception exn)
				{
					throw new WorkflowException(Messages2.aBl() + exn.Message, exn);
				}
				finally
				{
					session.Document.IsPlaying();
				}
			}
		}
	}
}
