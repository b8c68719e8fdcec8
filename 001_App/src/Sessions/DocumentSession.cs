namespace Sessions
{
	using System;
	using System.Collections.Generic;
	using App.Actions;
	using Collections;
	using Commands;
	using Configuration;
	using Core;
	using Handlers;
	using Logging;
	using Messages;
	using Models;
	using Nodes;
	using Text2;

	/// <summary>
	/// Registers six document handlers at construction; Dispose removes the same six keys and the
	/// element service.
	/// </summary>
	public sealed class DocumentSession : CacheBase, IDisposable
	{
		internal readonly ElementService registry;
		private readonly String documentKey;
		private readonly Host host;
		private readonly object sync = new object();

		/// <summary>
		/// These rules are static and shared by all sessions; WriteNode reconfigures one before
		/// each use.
		/// </summary>
		private static RuleBase branchingRule = new BranchingRule();
		private static RuleBase defaultRule = new DefaultRule();
		private static RuleBase chainRule = new ChainRule();

		internal IAudioSource Document
		{
			// Looked up from the host on every access; it is null if the entry under documentKey
			// is not an IAudioSource.
			get { return host.a().A(documentKey) as IAudioSource; }
		}

		public DocumentSession(Host host, String documentKey)
		{
			this.host = host;
			this.documentKey = documentKey;
			registry = new ElementService();
			this.host.a().A((IHandlerSink)registry);
			this.host.A().A(EventKey<StopMessage>.BCc, new StopHandler(this));
			this.host.A().A(EventKey<NodeMessage>.BCc, new NodeHandler(this));
			this.host.A().A(EventKey<MoveNodeMessage>.BCc, new MoveNodeHandler(this));
			this.host.A().A(EventKey<QueryMessage>.BCc, new QueryHandler2(this));
			this.host.A().A(EventKey<LinkMessage>.BCc, new LinkHandler(this));
			this.host.A().A(EventKey<RefreshMessage>.BCc, new Handlers.RefreshHandler(this));
		}

		public void Dispose()
		{
			host.A().A(new string[]
			{
				EventKey<StopMessage>.BCc,
				EventKey<NodeMessage>.BCc,
				EventKey<MoveNodeMessage>.BCc,
				EventKey<QueryMessage>.BCc,
				EventKey<LinkMessage>.BCc,
				EventKey<RefreshMessage>.BCc
			});
			host.a().a<ElementService>();
		}

		internal void LoadItem(Structure item)
		{
			if (item == null)
				throw new ArgumentNullException(Messages2.Tc());
			host.A().A(new FetchRecordsCommand
			{
				StartIndex = item.Id,
				AutoRelease = true,
				OnComplete = delegate(IList<QuantifiedNode> results)
				{
					// Only the first result is used; an empty list or a non-TimedRecord first
					// result throws with the item's id.
					if (0 < results.Count)
					{
						TimedRecord record = results[0] as TimedRecord;
						if (record != null)
						{
							lock (sync)
							{
								// Uses the same lock as ProcessReady, so these writes do not
								// interleave with it.
								WriteNode(record);
							}
							return;
						}
					}
					throw new WorkflowException(string.Format(Messages2.aBn(), item.Id));
				}
			});
		}

		internal bool QueryNodes(Unit query, out IList<TimedRecord> nodes)
		{
			// The returned values reflect only what the callback filled in before the request call
			// returned.
			bool success = false;
			List<TimedRecord> results = new List<TimedRecord>();
			host.A().A(new ItemQueryRequest
			{
				Item = query,
				Callback = delegate(bool ok, IList<QuantifiedNode> items)
				{
					success = ok;
					for (int index = 0; index < items.Count; index++)
					{
						// Items that are not TimedRecord are skipped.
						TimedRecord record = items[index] as TimedRecord;
						if (record != null)
							results.Add(record);
					}
				}
			});
			// Callers get a read-only list, never null, and empty if nothing matched.
			nodes = results.AsReadOnly();
			return success;
		}

		internal void ProcessReady()
		{
			lock (sync)
			{
				NLListDescriptor39 records = Document.GetClip().Segments();
				foreach (TimedRecord record in records)
				{
					// Only records with an offset of zero or less are written.
					if (0L >= record.GetOffset())
						WriteNode(record);
				}
			}
		}

		internal void LinkNode(Unit owner, GroupRecord parent, TimedRecord child)
		{
			// Checked before any query is sent; the message gives the owner's bonus id and the
			// parent id.
			if (!owner.GetBonus().Children().Contains((RequirementNode)parent))
				throw new InvalidOperationException(string.Format(Messages2.TD(), ((ModelEntity)owner.GetBonus()).Id, parent.Id));
			host.A().A(new ItemQueryRequest
			{
				Item = owner,
				Callback = delegate(bool ok, IList<QuantifiedNode> items)
				{
					// The link request is sent only when the owner query succeeds.
					if (ok)
						host.A().A(new BasicRequest { Context = new NodeWrapper(parent), Source = child });
				}
			});
		}

		internal void WriteNode(TimedRecord record)
		{
			RuleBase rule = null;
			// Jr selects the chain rule, JS branching and je default; any other category writes
			// nothing.
			ShortcutKey category = ((ModelEntity)record.GetContainer()).Category;
			if (category == ShortcutKey.Jr)
				rule = chainRule;
			else if (category == ShortcutKey.JS)
				rule = branchingRule;
			else if (category == ShortcutKey.je)
				rule = defaultRule;
			if (rule != null)
			{
				// The shared rule is pointed at the current command sink and clip just before it
				// goes into the request.
				rule.Filter = (Command)host.A();
				rule.Source = Document.GetClip();
				host.A().A(new LinkRequest { Link = record, Options = rule });
			}
		}
	}
}
