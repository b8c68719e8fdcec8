/*
 * Request message types are paired with command handlers that pass each request to a
 * SubscriptionHub, ProcessingSession, ItemProcessor or StateSynchronizer. Each handler's A method
 * reads the incoming request and calls the matching method. Where the request has a callback, the
 * handler invokes it with the result. Any exception is rethrown as a pipeline, session, processor
 * or command exception whose message starts with a Messages2 text. ProcessingSession and
 * ItemProcessor register their handlers under EventKey<T>.BCc keys in their constructors and
 * unregister the same keys in Dispose. ItemProcessor recomputes a unit's stamp, cost bindings and
 * status before dispatching it, and its Process method can run a sequence of commands whose
 * failure is rolled back with a matching removal.
 */
using System;
using System.Collections.Generic;

using QuantifiedNode = Handlers.QuantifiedNode;

namespace Nodes
{
    /// <summary>
    /// Task whose Execute calls DrainPending on the queue it was built with; Mode is stored exactly
    /// as passed to the constructor.
    /// </summary>
    sealed class DeferredAction : App.Actions.SimpleTask
    {
        public readonly Commands.DeliveryQueue Command;
        public readonly Sessions.SubscriptionHub.HandlerKey Mode;
    
        public DeferredAction(Commands.DeliveryQueue o, Sessions.SubscriptionHub.HandlerKey p)
        {
            Command = o;
            Mode = p;
        }
        
        public override void Execute()
        {
            Command.DrainPending();
        }
    }
}

namespace Commands
{
	/// <summary>
	/// Routed by BasicRequestHandler to hub.Dispatch with Source and Context.
	/// </summary>
	public sealed class BasicRequest : Logging.MessageBase<BasicRequest>
	{
		public Core.Entity Source;
		public Core.Context Context;
	}

	/// <summary>
	/// BasicRequestHandler treats every request whose key is not BasicRequest's as this type and
	/// forwards Origin, Target and Context.
	/// </summary>
	public sealed class ExtendedRequest : Logging.MessageBase<ExtendedRequest>
	{
		public Core.Entity Target;
		public Core.Context Context;
		public Core.IRequestHandler Origin;
	}
}

namespace Collections
{
	sealed class BasicRequestHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.SubscriptionHub hub;

		public BasicRequestHandler(Sessions.SubscriptionHub o)
		{
			hub = o;
		}

		/// <summary>
		/// The branch is chosen by the message key, not the runtime type, so this handler relies on
		/// receiving only BasicRequest or ExtendedRequest instances.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.BasicRequest>.BCc)
				{
					var request = o as Commands.BasicRequest;

					hub.Dispatch(request.Source, request.Context);
				}
				else
				{
					var request = o as Commands.ExtendedRequest;

					hub.Forward(request.Origin, request.Target, request.Context);
				}
			}
			catch (Exception e)
			{
				// Any failure, including one thrown inside the hub, becomes a PipelineException
				// with the Messages2 text prepended to the inner message and the original kept as
				// the inner exception.
				throw new Commands.PipelineException(Text2.Messages2.aaM() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	public sealed class PlacementRequest : Logging.MessageBase<PlacementRequest>
	{
		public Nodes.Placement Node;
		public Core.IRequestHandler Options;
	}

	public sealed class RemovalRequest : Logging.MessageBase<RemovalRequest>
	{
		public Nodes.Placement Node;
	}
}

namespace Collections
{
	sealed class PlacementHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.SubscriptionHub hub;
		/// <summary>
		/// Static cache for the IsShortcut delegate, built on first use so the method group is not
		/// wrapped in a new delegate on every request.
		/// </summary>
		private static Func<AnimationData.PrimaryItem, bool> shortcutFilter;

		public PlacementHandler(Sessions.SubscriptionHub o)
		{
			hub = o;
		}

		/// <summary>
		/// A PlacementRequest is handled first and returns; otherwise a RemovalRequest detaches its
		/// node; any other request type falls through and does nothing.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.PlacementRequest;

				if (request != null)
				{
					// Attach runs before the null check on Node below, so it is called even when
					// Node is null; only the replace step is skipped in that case.
					hub.Attach(request.Node, request.Options, Sessions.SubscriptionHub.HandlerKey.Default);
				
					if(request.Node != null)
					{
						// Only the two node ids tested here lead to the replace step; all other
						// placements end after Attach.
						if(request.Node.GetNode().Id == 3426 || request.Node.GetNode().Id == 3436)
						{
							// The tags come from the parent of the placed node, read through a
							// cast to Sessions.MessageBase.
							var tags = ((Sessions.MessageBase)request.Node).GetParent().Tags();
							if(shortcutFilter == null) shortcutFilter = IsShortcut;
							
							// Each item that Enumerables.H yields from the parent's tags under
							// IsShortcut, and that CanFit the new node, gets its own
							// ReplaceRequest with the item as Target and the item's own node as
							// Options.
							foreach (var item in Algorithms.Enumerables.H<AnimationData.PrimaryItem>(tags, shortcutFilter))
							{
								if(item.CanFit(request.Node)) A().Notify(new Messages.ReplaceRequest()
								{
									Target = item, 
									Options = item.GetNode()
								});
							}
						}
					}
					
					return;
				}
				
				{
					// Reached only when o is not a PlacementRequest.
					var removal = o as Commands.RemovalRequest;

					if (removal != null)
					{
						hub.Detach(removal.Node);

						return;
					}
				}
			}
			catch (Exception e)
			{
				throw new Commands.PipelineException(Text2.Messages2.aam() + e.Message, e);
			}
		}

		/// <summary>
		/// True when the item's parent Category equals ShortcutKey.Jy.
		/// </summary>
		private static bool IsShortcut(AnimationData.PrimaryItem o)
		{
			return o.GetParent().Category == Core.ShortcutKey.Jy;
		}
	}
}

namespace Commands
{
	public sealed class LinkRequest : Logging.MessageBase<LinkRequest>
	{
		public Nodes.TimedRecord Link;
		public Core.IRequestHandler Options;
	}

	public sealed class UnlinkRequest : Logging.MessageBase<UnlinkRequest>
	{
		public Nodes.TimedRecord Link;
	}
}

namespace Collections
{
	sealed class LinkRequestHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.SubscriptionHub hub;

		public LinkRequestHandler(Sessions.SubscriptionHub o)
		{
			hub = o;
		}

		/// <summary>
		/// LinkRequest attaches with HandlerKey.Default; UnlinkRequest detaches and then sends one
		/// follow-up notification; other types are ignored.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				{
					var request = o as Commands.LinkRequest;

					if (request != null)
					{
						hub.Attach(request.Link, request.Options, Sessions.SubscriptionHub.HandlerKey.Default);

						return;
					}
				}
				{
					var request = o as Commands.UnlinkRequest;

					if (request != null)
					{
						hub.Detach(request.Link);
						// The ApplyRequest is sent only after Detach returns, so it is not sent if
						// Detach throws.
						A().Notify(new Messages.ApplyRequest(){Mode = Messages.NotifyKind.Hh});

						return;
					}
				}
			}
			catch (Exception e)
			{
				throw new Commands.PipelineException(Text2.Messages2.aaN() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	public sealed class JobRequest : Logging.MessageBase<JobRequest>
	{
		public Nodes.MapItem Job;
		public Core.IRequestHandler Options;
	}

	public sealed class JobCancelRequest : Logging.MessageBase<JobCancelRequest>
	{
		public Nodes.MapItem Job;
	}
}

namespace Collections
{
	sealed class JobRequestHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.SubscriptionHub hub;

		public JobRequestHandler(Sessions.SubscriptionHub o)
		{
			hub = o;
		}

		/// <summary>
		/// Same attach and detach pattern as the link handler, but with no follow-up notification
		/// after a cancel.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				{
					var request = o as Commands.JobRequest;

					if (request != null)
					{
						hub.Attach(request.Job, request.Options, Sessions.SubscriptionHub.HandlerKey.Default);

						return;
					}
				}
				{
					var request = o as Commands.JobCancelRequest;

					if (request != null)
					{
						hub.Detach(request.Job);

						return;
					}
				}
			}
			catch (Exception e)
			{
				throw new Commands.PipelineException(Text2.Messages2.aan() + e.Message, e);
			}
		}
	}
}

namespace Sessions
{
	/// <summary>
	/// Owns a BatchDispatcher and answers single and batch dispatch requests, handing its Evaluate
	/// method to the dispatcher so each produced effect gets a source set against the current clip.
	/// </summary>
	public sealed class ProcessingSession : Commands.CacheBase, IDisposable
	{
		private readonly Logging.Host host;
		private readonly string sourceName;
		private readonly Archive.BatchDispatcher dispatcher;

		/// <summary>
		/// The source is looked up by name on every call with no caching, unlike
		/// ItemProcessor.GetAudioSource.
		/// </summary>
		private Configuration.IAudioSource GetAudioSource()
		{
			return host.a().A(sourceName) as Configuration.IAudioSource;
		}

		public ProcessingSession(Logging.Host o, string p)
		{
			this.host = o;
			this.sourceName = p;
			this.dispatcher = new Archive.BatchDispatcher();
			// The dispatcher is passed to host.a().A before the handlers are registered; Dispose
			// calls host.a().a<BatchDispatcher>() for the same type.
			this.host.a().A(this.dispatcher);
			// Both request keys get separate DispatchHandler instances bound to this session; the
			// handler chooses the path by type.
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.SingleDispatchRequest>.BCc, new Collections.DispatchHandler(this));
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.BatchDispatchRequest>.BCc, new Collections.DispatchHandler(this));
		}

		public void Dispose()
		{
			// Unregisters exactly the two keys registered in the constructor.
			this.host.A().Unregister(new[]
			{
				App.Actions.EventKey<Commands.SingleDispatchRequest>.BCc,
				App.Actions.EventKey<Commands.BatchDispatchRequest>.BCc
			});
			this.host.a().a<Archive.BatchDispatcher>();
		}

		/// <summary>
		/// A null binding throws ArgumentNullException before anything reaches the dispatcher;
		/// otherwise the state object and Evaluate are passed through with it.
		/// </summary>
		internal Nodes.ProducerEffect Submit(Models.LinkBinding o, object p)
		{
			if(null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.FB());
			}

			return this.dispatcher.Dispatch(o, p, Evaluate);
		}

		/// <summary>
		/// Has no null check of its own, so the collection is handed to DispatchAll as given.
		/// </summary>
		internal ICollection<Nodes.ProducerEffect> SubmitAll(IEnumerable<Models.LinkBinding> o, object p)
		{
			return this.dispatcher.DispatchAll(o, p, Evaluate);
		}

		/// <summary>
		/// Sets exactly one source per call: mp when the effect's kind fails MeetsRequirements
		/// against the current clip with an empty shortcut array, otherwise mP.
		/// </summary>
		private void Evaluate(Nodes.ProducerEffect o)
		{
			var context = this.GetAudioSource().GetClip();
			if(!o.GetKind().MeetsRequirements(context, new Core.ShortcutKey[0]))
			{
				o.SetSource(Archive.SourceInfo.mp);

				return;
			}

			o.SetSource(Archive.SourceInfo.mP);
		}
	}
}

namespace Commands
{
	/// <summary>
	/// Thrown by DispatchHandler, wrapping the original failure as the inner exception.
	/// </summary>
	public sealed class SessionException : Exception
	{
		public SessionException(string o) : base(o)
		{

		}

		public SessionException(string o, Exception p) : base(o, p)
		{

		}

		private SessionException(global::System.Runtime.Serialization.SerializationInfo o, global::System.Runtime.Serialization.StreamingContext p) : base(o, p)
		{

		}
	}

	public sealed class SingleDispatchRequest : Logging.MessageBase<SingleDispatchRequest>
	{
		public Models.LinkBinding Item;
		public Action<Nodes.ProducerEffect> Callback;
		public object State;
	}

	public sealed class BatchDispatchRequest : Logging.MessageBase<BatchDispatchRequest>
	{
		public IEnumerable<Models.LinkBinding> Items;
		public Action<ICollection<Nodes.ProducerEffect>> Callback;
		public object State;
	}
}

namespace Collections
{
	sealed class DispatchHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.ProcessingSession session;

		public DispatchHandler(Sessions.ProcessingSession o)
		{
			session = o;
		}

		/// <summary>
		/// Checks SingleDispatchRequest and then BatchDispatchRequest by type; a request of any
		/// other type returns without doing anything.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				{
					var request = o as Commands.SingleDispatchRequest;

					if (request != null)
					{
						var result = session.Submit(request.Item, request.State);

						if (request.Callback != null)
						{
							// The callback runs inside the try, so an exception thrown by the
							// callback is also wrapped in a SessionException.
							request.Callback(result);
						}

						return;
					}
				}
				{
					var request = o as Commands.BatchDispatchRequest;

					if (request != null)
					{
						var result = session.SubmitAll(request.Items, request.State);

						if (request.Callback != null)
						{
							request.Callback(result);
						}

						return;
					}
				}
			}
			catch (Exception e)
			{
				throw new Commands.SessionException(Text2.Messages2.aaO() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	/// <summary>
	/// Weight defaults to 1 and Count to 1, so a request that sets only Item asks for one unit of
	/// weight 1.
	/// </summary>
	public sealed class ItemRequest : Logging.MessageBase<ItemRequest>
	{
		public Models.Component2 Item;
		public float Weight = 1f;
		public ushort Count =1;
		public object State;
		public short Priority;
		public QuantifiedNode[] Tags;
		public Action<Nodes.Unit> Callback;
	}

	/// <summary>
	/// Unlike ItemRequest it carries no Count or Weight; AddAll receives only items, state,
	/// priority and tags.
	/// </summary>
	public sealed class BatchItemRequest : Logging.MessageBase<BatchItemRequest>
	{
		public ICollection<Models.Component2> Items;
		public object State;
		public short Priority;
		public Action<ICollection<Nodes.Unit>> Callback;
		public QuantifiedNode[] Tags;
	}
}

namespace Collections
{
	sealed class ItemRequestHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.ItemProcessor processor;

		public ItemRequestHandler(Sessions.ItemProcessor o)
		{
			processor = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				// Branches by key with an else-if, so a request under any other key is ignored
				// rather than misread.
				if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.ItemRequest>.BCc)
				{
					var request = o as Commands.ItemRequest;

					// Add takes Count before Weight, the reverse of the field order in
					// ItemRequest.
					var result = processor.Add(request.Item, request.Count, request.Weight, request.State, request.Priority, request.Tags);

					if (request.Callback != null)
					{
						request.Callback(result);
					}
				}
				else if(((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.BatchItemRequest>.BCc)
				{
					var request = o as Commands.BatchItemRequest;

					var result = processor.AddAll(request.Items, request.State, request.Priority, request.Tags);

					if (request.Callback != null)
					{
						request.Callback(result);
					}
				}
			}
			catch (Exception e)
			{
				throw new Commands.ProcessorException(Text2.Messages2.aao() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	public sealed class ItemQueryRequest : Logging.MessageBase<ItemQueryRequest>
	{
		public object State;
		/// <summary>
		/// Receives the bool returned by Process and the list it fills through its out parameter.
		/// </summary>
		public Action<bool, IList<QuantifiedNode>> Callback;
		public Nodes.Unit Item;
	}
}

namespace Collections
{
	sealed class ItemQueryHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.ItemProcessor processor;

		public ItemQueryHandler(Sessions.ItemProcessor o)
		{
			processor = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			// A request of another type is ignored; only the processing and the callback sit
			// inside the try.
			var request = o as Commands.ItemQueryRequest;

			if (request != null)
			{
				try
				{
					IList<QuantifiedNode> results;
					var found = processor.Process(request.Item, out results, request.State);

					if (request.Callback != null)
					{
						request.Callback(found, results);
					}
				}
				catch (Exception e)
				{
					throw new Commands.ProcessorException(Text2.Messages2.aaP() + e.Message, e);
				}
			}
		}
	}
}

namespace Commands
{
	public sealed class ItemUpdateRequest : Logging.MessageBase<ItemUpdateRequest>
	{
		public Nodes.Unit Item;
		public Action<Nodes.Unit> Callback;
		public object State;
		public float? Weight;
		public ushort? Priority;
	}

	public sealed class BatchUpdateRequest : Logging.MessageBase<BatchUpdateRequest>
	{
		public IEnumerable<Nodes.Unit> Items;
		public Action<IEnumerable<Nodes.Unit>> Callback;
		public object State;
		public float? Weight;
		public ushort? Priority;
	}
}

namespace Collections
{
	sealed class ItemUpdateHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.ItemProcessor processor;

		public ItemUpdateHandler(Sessions.ItemProcessor o)
		{
			processor = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			if (((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.ItemUpdateRequest>.BCc)
			{
				var request = o as Commands.ItemUpdateRequest;

				try
				{
					// Priority goes to Apply's slots parameter and Weight to its weight parameter;
					// a null value leaves that property unchanged. The default s of true makes
					// Apply dispatch the unit.
					processor.Apply(request.Item, request.Priority, request.Weight, request.State);

					if (request.Callback != null)
					{
						// The callback gets the same unit object that was passed in, after Apply
						// has changed it.
						request.Callback(request.Item);
					}
				}
				catch (Exception e)
				{
					throw new Commands.ProcessorException(Text2.Messages2.aap() + e.Message, e);
				}
			}
			else if(((App.Threading.IMessage)o).GetKey() == App.Actions.EventKey<Commands.BatchUpdateRequest>.BCc)
			{
				var request = o as Commands.BatchUpdateRequest;

				try
				{
					// Units are applied one at a time; if one throws, the units before it stay
					// applied and the callback is not called.
					foreach (var unit in request.Items)
					{
						processor.Apply(unit, request.Priority, request.Weight, request.State);
					}

					if (request.Callback != null)
					{
						request.Callback(request.Items);
					}
				}
				catch (Exception e)
				{
					throw new Commands.ProcessorException(Text2.Messages2.aaQ() + e.Message, e);
				}
			}
		}
	}
}

namespace Sessions
{
	/// <summary>
	/// Creates units through an ItemSender and keeps their state current: Add, AddAll and Apply
	/// hand UpdateStamp and UpdateState to the sender or call them directly, which set a unit's
	/// stamp, its cost bindings and finally its status. Process builds on that status, either
	/// dispatching the unit directly or issuing update, fetch and add commands and then linked
	/// dispatches.
	/// </summary>
	public sealed class ItemProcessor : Commands.CacheBase, IDisposable
	{
		private readonly Logging.Host host;
		private readonly string sourceName;
		private readonly Archive.ItemSender sender;
		/// <summary>
		/// Filled lazily by GetAudioSource; if the lookup or cast yields null, nothing sticks and
		/// the lookup repeats on the next call.
		/// </summary>
		private Configuration.IAudioSource audioSource;
		/// <summary>
		/// Both filters are cached statically on first use so the predicate delegates are not
		/// rebuilt on every UpdateState or budget check.
		/// </summary>
		private static Func<Handlers.CostedNode.CostSummary, bool> hasSpentFilter;
		private static Func<Handlers.CostedNode.CostSummary, bool> overspentFilter;

		private Configuration.IAudioSource GetAudioSource()
		{
			if(this.audioSource == null)
			{
				this.audioSource = this.host.a().A(this.sourceName) as Configuration.IAudioSource;
			}
			return this.audioSource;
		}

		public ItemProcessor(Logging.Host o, string p)
		{
			this.host = o;
			this.sourceName = p;
			this.sender = new Archive.ItemSender();
			this.host.a().A(this.sender);
			// Five keys are registered with three handler types; each handler distinguishes its
			// two request kinds by key.
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.ItemRequest>.BCc, new Collections.ItemRequestHandler(this));
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.BatchItemRequest>.BCc, new Collections.ItemRequestHandler(this));
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.ItemUpdateRequest>.BCc, new Collections.ItemUpdateHandler(this));
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.BatchUpdateRequest>.BCc, new Collections.ItemUpdateHandler(this));
			this.host.A().RegisterHandler(App.Actions.EventKey<Commands.ItemQueryRequest>.BCc, new Collections.ItemQueryHandler(this));
		}

		public void Dispose()
		{
			this.host.A().Unregister(new[]
			{
				App.Actions.EventKey<Commands.ItemRequest>.BCc,
				App.Actions.EventKey<Commands.BatchItemRequest>.BCc,
				App.Actions.EventKey<Commands.ItemUpdateRequest>.BCc,
				App.Actions.EventKey<Commands.BatchUpdateRequest>.BCc,
				App.Actions.EventKey<Commands.ItemQueryRequest>.BCc
			});
			// Unregisters the same five keys, then calls host.a().a<ItemSender>() for the type
			// added in the constructor.
			this.host.a().a<Archive.ItemSender>();
		}

		internal Nodes.Unit Add(Models.Component2 o, ushort p, float q, object r, short s, QuantifiedNode[] t = null)
		{
			if(null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.FB());
			}

			// UpdateStamp and UpdateState are handed to the sender as delegates, together with
			// count p, weight q, state r, priority s and optional tags t.
			return this.sender.SendItem(o, UpdateStamp, UpdateState, p, q, r, s, t);
		}

		internal ICollection<Nodes.Unit> AddAll(ICollection<Models.Component2> o, object p, short q, QuantifiedNode[] r = null)
		{
			if(null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.sm());
			}
			return this.sender.SendItems(o, UpdateStamp, UpdateState, p, q, r);
		}

		/// <summary>
		/// Order matters: slots and weight are set first, then UpdateStamp, then UpdateState, whose
		/// last step sets the status from ComputeStatus using the bindings it has just rebuilt; s
		/// set to false skips the dispatch, as Process does.
		/// </summary>
		internal void Apply(Nodes.Unit o, ushort? p, float? q, object r = null, bool s = true)
		{
			if(null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.sN());
			}
			if(p.HasValue)
			{
				o.SetSlots(p.Value);
			}
			if(q.HasValue)
			{
				o.SetWeight(q.Value);
			}
			this.UpdateStamp(o);
			this.UpdateState(o);
			if (s)
			{
				this.sender.DispatchItem(o, r);
			}
		}

		/// <summary>
		/// Fails with ArgumentException when the unit's GetParent already equals mZ, the same value
		/// the return statement reports as success and that the command path sets.
		/// </summary>
		internal bool Process(Nodes.Unit o, out IList<QuantifiedNode> p, object q = null)
		{
			if(null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.sN());
			}
			if(Archive.EffectTable.mZ == o.GetParent())
			{
				throw new ArgumentException(Text2.Messages2.sn());
			}
			if(Archive.EffectTable.mz != o.GetParent())
			{
				// Re-applies the unit with its current GetNode and GetContainer values, refreshing
				// stamp, bindings and status without dispatching.
				this.Apply(o, o.GetNode(), o.GetContainer(), q, false);
			}
			var results = new List<QuantifiedNode>();
			// Appends each non-empty batch of fetched records to results. Because it then walks
			// all of results, items from an earlier batch are notified again on each later batch;
			// StatisticsRecord entries are excluded by the predicate.
			Action<IList<QuantifiedNode>> collect = s =>
			{
				if (0 < s.Count)
				{
					results.AddRange(s);
					
					foreach(var item in Algorithms.Enumerables.H<QuantifiedNode>(results, t => !App.Core.TypeUtil.Is<Nodes.StatisticsRecord>(t)))
					{
						this.host.A().Notify(new Commands.UpdateItemCommand()
						{
							Items = o.GetBonus().GetSecondaryNodes(), 
							Ratio = o.GetContainer(),
							Item = item
						});
					}
				}
			};
			// Units whose status is neither my nor mz are only dispatched; the two listed statuses
			// go through the command sequence instead.
			if(Archive.EffectTable.my != o.GetParent() && Archive.EffectTable.mz != o.GetParent())
			{
				this.sender.DispatchItem(o, q);
			}
			else
			{
				// The RemoveItemsCommand in the catch block carries the same Items, Priority and
				// Ratio as this update.
				this.host.A().Notify(new Commands.UpdateItemsCommand()
				{
					Items = o.GetBonus().GetSecondaryNodes(),
					Priority = o.GetNode(),
					Ratio = o.GetContainer()
				});
				try
				{
					if(null != o.GetBonus().GetOwner())
					{
						// Sent only when the component has an owner; results is read later in this
						// method, so it holds only what collect added before that point.
						this.host.A().Notify(new Commands.FetchRecordsCommand()
						{
							Step = o.ComputeScore(),
							StartIndex = o.GetBonus().GetOwner().Id,
							OnComplete = collect
						});
					}
					if (0 < o.GetBonus().Inputs().Count)
					{
						// Ratio multiplies count and container, so a count of 4 with a container
						// of 0.5 gives 2.
						this.host.A().Notify(new Commands.AddItemsCommand()
						{
							Entries = o.GetBonus().Inputs(),
							Ratio = o.GetNode() * o.GetContainer(),
							AutoRelease = true,
							Item = q as QuantifiedNode
						});
					}
					// The unit is marked mZ only after both notifications complete without
					// throwing.
					o.SetOwner(Archive.EffectTable.mZ);
				}
				catch (Commands.PlanningException)
				{
					this.host.A().Notify(new Commands.RemoveItemsCommand()
					{
						Items = o.GetBonus().GetSecondaryNodes(),
						Priority = o.GetNode(),
						Ratio = o.GetContainer()
					});

					throw;
				}

				// Each result is dispatched with its index; with no results there is still one
				// call, with null and index 0, so DispatchLinked always runs at least once on this
				// path.
				if (0 < results.Count)
				{
					for (var i = 0; i < results.Count; i++)
					{
						this.sender.DispatchLinked(o, results[i], i, q);
					}
				}
				else
				{
					this.sender.DispatchLinked(o, null, 0, q);
				}
			}

			// On the direct-dispatch path the list handed back is empty.
			p = results;

			return o.GetParent() == Archive.EffectTable.mZ;
		}

		/// <summary>
		/// Leaves the stamp unchanged when there is no owner, no clip, or a limit of 0. A
		/// ValueRange owner supplies its limit only if HasUpper is true; any other owner supplies
		/// Limit2. Example: delay 10, score 5, limit 12 gives stamp 3, while limit 20 gives 0
		/// because of the Math.Max floor.
		/// </summary>
		private void UpdateStamp(Nodes.Unit o)
		{
			if(null == o.GetBonus().GetOwner() || null == this.GetAudioSource().GetClip())
			{
				return;
			}

			long limit = 0L;
			var range = o.GetBonus().GetOwner() as Handlers.ValueRange;

			if(null != range)
			{
				if(range.HasUpper())
				{
					limit = range.GetLinkedNodes();
				}
			}
			else
			{
				limit = o.GetBonus().GetOwner().Limit2;
			}

			if(0L == limit)
			{
				return;
			}

			uint score = o.ComputeScore();
			var delay = this.sender.ComputeDelay(o, this.GetAudioSource().GetClip());

			o.SetStamp((long)Math.Max(0, delay + (long)score - limit));
		}

		/// <summary>
		/// Starts from SummarizeCosts, then for each kind entry subtracts every shelf record's
		/// container value from the spent total of the summary whose node Id equals the record
		/// value. Bindings keep only summaries still spending more than 0. With no summaries,
		/// bindings keep their previous value, but the status is still recomputed.
		/// </summary>
		private void UpdateState(Nodes.Unit o)
		{
			var context = this.GetAudioSource().GetClip();
			var summaries = Handlers.CostedNode.SummarizeCosts(o, context);

			if (0 < summaries.Count)
			{
				if (null != o.GetKind())
				{
					for (int i = 0; i < o.GetKind().Length; i++)
					{
						var records = context.Shelves().SetHandle(o.GetKind()[i]);

						using (var enumerator = records.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								var record = enumerator.Current;

								var summary = Algorithms.Enumerables.C<Handlers.CostedNode.CostSummary>(summaries, t => t.GetNode().Id == record.GetValue());

								// A null result means no summary matched this record, so nothing
								// is subtracted.
								if (summary != null)
								{
									summary.spent -= record.GetContainer();
								}
							}
						}
					}
				}

				o.bindings = Algorithms.Enumerables.H<Handlers.CostedNode.CostSummary>(summaries, hasSpentFilter ?? (hasSpentFilter = HasSpent));
			}

			o.SetOwner(this.ComputeStatus(o));
		}

		/// <summary>
		/// Returns mV when the count is 0 or there is no component; otherwise the first failing
		/// check decides, in this order: own requirements mv, owner requirements mW, capacity mx,
		/// budget mw, allowance mX, non-empty Label mY, and my when every check passes.
		/// </summary>
		private Archive.EffectTable ComputeStatus(Nodes.Unit o)
		{
			var status = Archive.EffectTable.mV;
			var component = o.GetBonus();
			var count = o.GetNode();
			var scaled = Common2.FloatMath.e((float)count);
			if (0 < count && null != component)
			{
				if(!this.MeetsRequirements((RequirementNode)component))
				{
					status = Archive.EffectTable.mv;
				}
				else if(!this.MeetsRequirements(component.GetOwner()))
				{
					status = Archive.EffectTable.mW;
				}
				else if(this.ExceedsCapacity(component, scaled, o.Describe()))
				{
					status = Archive.EffectTable.mx;
				}
				else if(!this.IsWithinBudget(o))
				{
					status = Archive.EffectTable.mw;
				}
				else if(!this.IsAllowed(component, scaled))
				{
					status = Archive.EffectTable.mX;
				}
				else if(!string.IsNullOrEmpty(component.Label))
				{
					status = Archive.EffectTable.mY;
				}
				else
				{
					status = Archive.EffectTable.my;
				}
			}
			return status;
		}

		private bool IsAllowed(Models.Component2 o, int p)
		{
			return true;
		}

		/// <summary>
		/// Negates Enumerables.a applied to the bindings with IsOverspent, so it reads the bindings
		/// UpdateState rebuilt just before calling ComputeStatus.
		/// </summary>
		private bool IsWithinBudget(Nodes.Unit o)
		{
			return !Algorithms.Enumerables.a<Handlers.CostedNode.CostSummary>(o.bindings, overspentFilter ?? (overspentFilter = IsOverspent));
		}

		/// <summary>
		/// Example: p of 2, Revision 3 and Describe() of 1 give a total of 7. A total of 0 or less,
		/// or a missing owner, returns false; otherwise the result is the owner's HasRoomFor for
		/// the current clip.
		/// </summary>
		private bool ExceedsCapacity(Models.Component2 o, int p, short q)
		{
			int total = p * (int)o.Revision + (int)q;
			return 0 < total && null != o.GetOwner() && o.GetOwner().HasRoomFor(this.GetAudioSource().GetClip(), total);
		}

		/// <summary>
		/// A null requirement node counts as met; otherwise it is checked against the current clip
		/// with an empty shortcut array.
		/// </summary>
		private bool MeetsRequirements(RequirementNode o)
		{
			bool result = null == o || o.MeetsRequirements(this.GetAudioSource().GetClip(), new Core.ShortcutKey[0]);
			return result;
		}

		private static bool HasSpent(Handlers.CostedNode.CostSummary o)
		{
			return 0L < o.spent;
		}

		private static bool IsOverspent(Handlers.CostedNode.CostSummary o)
		{
			return o.IsOverspent();
		}
	}
}

namespace Commands
{
    /// <summary>
    /// Thrown by the item handlers, keeping the original failure as the inner exception.
    /// </summary>
    public sealed class ProcessorException : Exception
    {
        public ProcessorException(string o) : base(o)
		{

		}

		public ProcessorException(string o, Exception p) : base(o, p)
		{

		}

		private ProcessorException(global::System.Runtime.Serialization.SerializationInfo o, global::System.Runtime.Serialization.StreamingContext p) : base(o, p)
		{

		}
    }

	public sealed class ReleaseRequest : Logging.MessageBase<ReleaseRequest>
	{
		public Core.TextEntry Record;
	}
}

namespace Collections
{
	sealed class ReleaseHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.StateSynchronizer synchronizer;

		public ReleaseHandler(Sessions.StateSynchronizer o)
		{
			synchronizer = o;
		}

		/// <summary>
		/// Casts with as and has no null check, so it relies on being registered only for
		/// ReleaseRequest.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.ReleaseRequest;

				synchronizer.LoadPage(request.Record);
			}
			catch (Exception e)
			{
				throw new Commands.CommandException(Text2.Messages2.aaq() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	public sealed class ReleaseAllRequest : Logging.MessageBase<ReleaseAllRequest>
	{
		public IList<Nodes.Unit> Items;
		public object State;
	}
}

namespace Collections
{
	sealed class ReleaseAllHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.StateSynchronizer synchronizer;

		public ReleaseAllHandler(Sessions.StateSynchronizer o)
		{
			synchronizer = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.ReleaseAllRequest;

				// Publishes the whole item list as one group through the synchronizer's tracker,
				// together with the state object.
				synchronizer.GetTracker().PublishGroup(request.Items, request.State);
			}
			catch (Exception e)
			{
				throw new Commands.CommandException(Text2.Messages2.aaR() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	/// <summary>
	/// Carries no data; FlushHandler reacts to its arrival alone.
	/// </summary>
	public sealed class FlushRequest : Logging.MessageBase<FlushRequest>
	{
		public FlushRequest()
		{
		}
	}
}

namespace Collections
{
	sealed class FlushHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.StateSynchronizer synchronizer;

		public FlushHandler(Sessions.StateSynchronizer o)
		{
			synchronizer = o;
		}

		/// <summary>
		/// The request object is never inspected; every call releases the synchronizer.
		/// </summary>
		public override void A(App.Threading.IRequest o)
		{
			try
			{
				synchronizer.Release();
			}
			catch (Exception e)
			{
				throw new Commands.CommandException(Text2.Messages2.aar() + e.Message, e);
			}
		}
	}
}

namespace Commands
{
	public sealed class EnableRequest : Logging.MessageBase<EnableRequest>
	{
		/// <summary>
		/// Defaults to true, so a request created without setting it calls Initialize(true).
		/// </summary>
		public bool Enabled = true;
	}
}

namespace Collections
{
	sealed class EnableHandler : App.Threading.CommandHandler
	{
		private readonly Sessions.StateSynchronizer synchronizer;

		public EnableHandler(Sessions.StateSynchronizer o)
		{
			synchronizer = o;
		}

		public override void A(App.Threading.IRequest o)
		{
			try
			{
				var request = o as Commands.EnableRequest;

				synchronizer.Initialize(request.Enabled);
			}
			catch (Exception e)
			{
				throw new Commands.CommandException(Text2.Messages2.aaS() + e.Message, e);
			}
		}
	}
}
