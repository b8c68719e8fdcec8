/*
 * Holds one session's node graph as a keyed collection of entity containers, each built lazily by
 * its accessor and registered by the private constructor. Create, Fetch, GetOrCreate and the
 * generic instance Add4 give a node a Depth, an Index from ReserveIndex and attach it here, while
 * the static Add4 builds an unattached node numbered by a process-wide counter. The params Add4
 * and NotifyAll walk every container to unlink or link nodes by Index; the first raises Unlinked
 * changes, the second runs per-type callbacks and raises Linked changes to subscribers of changed.
 */
namespace Core
{
	using Algorithms;
	using Sessions;
	using Handlers;
	using Models;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Threading;

	public sealed partial class ObjectContext : KeyedCollectionBase<IEntityContainer>, IEquatable<ObjectContext>
	{
		/// <summary>
		/// Payload of a change: the entry type, the node, a key mode and an optional state object,
		/// all fixed at construction.
		/// </summary>
		public sealed class ChangeArgs
		{
			public readonly Type EntryType;

			public readonly QuantifiedNode Target;

			public readonly Keycode Mode;

			public readonly object State;

			public ChangeArgs(Type o, QuantifiedNode p, Keycode q, object r)
			{
				this.EntryType = o;
				this.Target = p;
				this.Mode = q;
				this.State = r;
			}
		}

		public enum LoadState
		{
			Unknown,
			Pending,
			Stale,
			Loaded,
			Failed
		}

		[Serializable]
		internal enum ChangeKind
		{
			Attached,
			Detached,
			Linked,
			Unlinked
		}

		[Serializable]
		public enum LinkFlag
		{
			Unassigned = -1,
			None,
			Reserved = 9
		}

		private readonly object handlerLock = new object();

		/// <summary>
		/// Holds the indexes picked by the scanning branch of ReserveIndex and those added through
		/// Add4(uint); an explicitly requested index that is free is returned without being
		/// recorded here.
		/// </summary>
		private readonly ICollection<uint> reservedIds = new ItemBuffer<uint>(512);

		private readonly object idLock = new object();

		private readonly IDictionary<string, List<Action<QuantifiedNode>>> callbacks = new Dictionary<string, List<Action<QuantifiedNode>>>();

		public readonly ReportOptions Store;

		/// <summary>
		/// Static, so this counter is shared by every context in the process and guarded by the
		/// static indexLock.
		/// </summary>
		private static uint nextIndex;

		private static readonly object indexLock = new object();

		private static long instanceCount;

		/// <summary>
		/// Taken from instanceCount at construction; Equals compares only this, so a context equals
		/// only itself.
		/// </summary>
		private readonly long instanceId;

		private Action<ChangeKind, ChangeArgs> changed;

		internal long TotalBytes;

		private LtListDescriptor1 indexes;

		private PageCache pages;

		private NEListDescriptor5 tags;

		private NlListDescriptor6 ranks;

		private NrListDescriptor8 relations;

		private NoteCollection shelves;

		private SecondaryItemList columns;

		private NFListDescriptor12 rows;

		private NjListDescriptor14 paths;

		private NJListDescriptor15 labels;

		private NeListDescriptor17 counters;

		private NTListDescriptor20 markers;

		private NkListDescriptor21 queues;

		private NSListDescriptor23 slots;

		private NsListDescriptor31 tokens;

		private NLListDescriptor39 segments;

		private PrimaryItemList buffers;

		private NiListDescriptor51 groups;

		private NDListDescriptor53 layers;

		private NqListDescriptor54 frames;

		private RecordListDescriptor55 batches;

		private NRListDescriptor56 handles;

		[SpecialName]
		private void AddChanged(Action<ChangeKind, ChangeArgs> o)
		{
			this.changed = (Action<ChangeKind, ChangeArgs>)Delegate.Combine(this.changed, o);
		}

		[SpecialName]
		private void RemoveChanged(Action<ChangeKind, ChangeArgs> o)
		{
			this.changed = (Action<ChangeKind, ChangeArgs>)Delegate.Remove(this.changed, o);
		}

		/// <summary>
		/// The private constructor runs first, so every container is created with this context
		/// while Store is still null.
		/// </summary>
		public ObjectContext(ReportOptions o) : this()
		{
			if (o == null)
			{
				throw new ArgumentNullException(Text2.Messages2.Fa());
			}
			this.instanceId = Interlocked.Increment(ref ObjectContext.instanceCount);
			this.Store = o;
		}

		internal void Subscribe(Action<ChangeKind, ChangeArgs> o)
		{
			lock (this.handlerLock)
			{
				this.AddChanged(o);
			}
		}

		internal void Unsubscribe(Action<ChangeKind, ChangeArgs> o)
		{
			lock (this.handlerLock)
			{
				this.RemoveChanged(o);
			}
		}

		internal void RaiseChange(ChangeKind o, Type p, QuantifiedNode q, Keycode r = Keycode.None, object s = null)
		{
			// Handlers run while handlerLock is held: Subscribe or Unsubscribe on another thread
			// waits for dispatch to finish, while a handler on the same thread can re-enter
			// because Monitor locks are reentrant.
			lock (this.handlerLock)
			{
				if (null != this.changed)
				{
					ChangeArgs args = new ChangeArgs(p, q, r, s);
					this.changed(o, args);
				}
			}
		}

		internal void RaiseChanges(ChangeKind o, IEnumerable<Type> p, QuantifiedNode q, Keycode r = Keycode.None, object s = null)
		{
			foreach (Type current in p)
			{
				this.RaiseChange(o, current, q, r, s);
			}
		}

		/// <summary>
		/// The node belongs to no context: Depth takes the entity's Id, kind is Unassigned, and the
		/// counter is pre-incremented, so the first index handed out is 1. A null from TypeFactory
		/// is returned as null.
		/// </summary>
		public static T Add4<T>(ModelEntity o) where T : MessageBase
		{
			if (null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.FB());
			}
			T message = (T)TypeFactory.CreateInstance(o.GetModelType());
			if (null != message)
			{
				message.Depth = o.Id;
				object obj = ObjectContext.indexLock;
				lock (obj)
				{
					uint index = ++ObjectContext.nextIndex;
					message.Index = index;
				}
				message.SetKind(ObjectContext.LinkFlag.Unassigned);
				message.SetEntity(o);
			}
			return message;
		}

		internal T GetOrCreate<T>(ModelEntity o) where T : QuantifiedNode
		{
			if (null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.FB());
			}
			// An existing node is found by the entity's Id; if none exists or it is not a T, a new
			// node is created and attached.
			T existing = this.Indexes().GetByHandle(o.Id) as T;
			T result;
			if (null != existing)
			{
				result = existing;
			}
			else
			{
				T created = this.Create<T>(o);
				result = created;
			}
			return result;
		}

		/// <summary>
		/// A new node for the entity, attached to this context under a reserved index.
		/// </summary>
		internal T Create<T>(ModelEntity o) where T : QuantifiedNode
		{
			T message = (T)TypeFactory.CreateInstance(o.GetModelType());
			this.AssignIndex(message, o.Id);
			return message;
		}

		/// <summary>
		/// A new node of type T with no entity (Depth 0), attached under a reserved index.
		/// </summary>
		internal T Fetch<T>() where T : QuantifiedNode
		{
			T message = (T)TypeFactory.CreateInstance(typeof(T));
			this.AssignIndex(message, 0u);
			return message;
		}

		/// <summary>
		/// Attaches a node built elsewhere, keeping its Depth.
		/// </summary>
		internal T Add4<T>(T o) where T : QuantifiedNode
		{
			this.AssignIndex(o, o.Depth);
			return o;
		}

		internal void Add4(uint o)
		{
			lock (this.idLock)
			{
				this.reservedIds.Add(o);
			}
		}

		/// <summary>
		/// A null node is ignored; Depth and Index are both set before Attach joins the node to
		/// this context.
		/// </summary>
		private void AssignIndex(MessageBase o, uint p)
		{
			if (null != o)
			{
				o.Depth = p;
				o.Index = this.ReserveIndex(p);
				o.Attach(this);
			}
		}

		private uint ReserveIndex(uint o)
		{
			uint result;
			lock (this.idLock)
			{
				// Example: with reserved {1, 2, 4}, a request for 7 returns 7 unrecorded; a
				// request for 2 or 0 scans from 1, skips 1 and 2, and takes 3 unless a probe call
				// returns true for it, in which case 4 is skipped as reserved and 5 is tried.
				if (o > 0u && !this.reservedIds.Contains(o))
				{
					result = o;
				}
				else
				{
					if (int.MaxValue <= this.reservedIds.Count)
					{
						throw new OverflowException(Text2.Messages2.Fc());
					}
					uint num = 0u;
					// The increment is checked, so running past uint.MaxValue throws
					// OverflowException; the two probe calls run only for numbers not already
					// reserved, and either returning true passes the candidate over.
					while (this.reservedIds.Contains(num = checked(num + 1u)) || MappedEntry.TryRemoveMatching(this, num) || CostedNode.TryConsume(this, num))
					{
					}
					// Resolves to Add4(uint), which takes idLock again; this thread already holds
					// it, so it does not block.
					this.Add4(num);
					result = num;
				}
			}
			return result;
		}

		internal void ApplyState(MessageBase o, string p)
		{
			if (null == o)
			{
				throw new ArgumentNullException(Text2.Messages2.dn());
			}
			// TrySetProperty swallows serializer exceptions, so a bad state string is not reported
			// to the caller.
			ReferenceResolver.TrySetProperty(p, o);
		}

		/// <summary>
		/// Keyed by the type's FullName and kept in registration order; the same delegate
		/// registered twice runs twice. No lock is taken.
		/// </summary>
		internal void RegisterCallback(Type o, Action<QuantifiedNode> p)
		{
			string fullName = o.FullName;
			if (!this.callbacks.ContainsKey(fullName))
			{
				this.callbacks.Add(fullName, new List<Action<QuantifiedNode>>
				{
					p
				});
				return;
			}
			this.callbacks[fullName].Add(p);
		}

		internal void Add4(params QuantifiedNode[] items)
		{
			QuantifiedNode[] array = items;
			for (int i = 0; i < array.Length; i++)
			{
				QuantifiedNode o = array[i];
				foreach (IEntityContainer current in base.Items())
				{
					Type type = current.Deactivate(o.Index);
					if (null != type)
					{
						this.RaiseChange(ObjectContext.ChangeKind.Unlinked, type, o, Keycode.None, null);
					}
				}
			}
		}

		internal void NotifyAll(params QuantifiedNode[] items)
		{
			QuantifiedNode[] array = items;
			for (int i = 0; i < array.Length; i++)
			{
				QuantifiedNode o = array[i];
				// Overload resolution picks the non-generic Add4(QuantifiedNode), which links the
				// node, rather than the generic or params forms.
				this.Add4(o);
			}
		}

		/// <summary>
		/// For each container that returns a type when the node's Index is removed, the callbacks
		/// registered under that type's FullName run with the node, then a Linked change is raised.
		/// </summary>
		internal void Add4(QuantifiedNode o)
		{
			foreach (IEntityContainer current in base.Items())
			{
				Type type = current.Remove(o.Index);
				if (null != type)
				{
					string fullName = type.FullName;
					if (this.callbacks.ContainsKey(fullName))
					{
						this.callbacks[fullName].ForEach(delegate(Action<QuantifiedNode> fun)
						{
							fun(o);
						});
					}
					this.RaiseChange(ObjectContext.ChangeKind.Linked, type, o, Keycode.None, null);
				}
			}
		}

		[SpecialName]
		public long GetTotalBytes()
		{
			return this.TotalBytes;
		}

		/// <summary>
		/// A ValueRange is measured as its record's value in Pages; any other key counts the nodes
		/// grouped under it in Indexes, filtered by q when given. A null key gives 0.
		/// </summary>
		internal long MeasureSize(RequirementNode o, bool p = false, Func<QuantifiedNode, bool> q = null)
		{
			long result = 0L;
			if (null != o)
			{
				ValueRange range = o as ValueRange;
				if (null != range)
				{
					result = this.Pages().GetSize(range, p);
				}
				else if (q != null)
				{
					result = Enumerables.Count(this.Indexes().GetGroupByKey(o, p), q);
				}
				else
				{
					result = this.Indexes().GetGroupByKey(o, p).Count;
				}
			}
			return result;
		}

		internal void Refresh()
		{
			foreach (IEntityContainer current in base.Items())
			{
				current.Refresh();
			}
		}

		/// <summary>
		/// Each accessor creates and caches its container on first call, so these 22 calls create
		/// each container once and register it with the base collection.
		/// </summary>
		private ObjectContext() : base()
		{
			base.Add4(this.Indexes());
			base.Add4(this.Pages());
			base.Add4(this.Tags());
			base.Add4(this.Ranks());
			base.Add4(this.Relations());
			base.Add4(this.Shelves());
			base.Add4(this.Columns());
			base.Add4(this.Rows());
			base.Add4(this.Paths());
			base.Add4(this.Labels());
			base.Add4(this.Counters());
			base.Add4(this.Markers());
			base.Add4(this.Queues());
			base.Add4(this.Slots());
			base.Add4(this.Tokens());
			base.Add4(this.Segments());
			base.Add4(this.Buffers());
			base.Add4(this.Groups());
			base.Add4(this.Layers());
			base.Add4(this.Frames());
			base.Add4(this.Batches());
			base.Add4(this.Handles());
		}

		public bool Equals(ObjectContext o)
		{
			return this.instanceId.Equals(o.instanceId);
		}

		[SpecialName]
		public LtListDescriptor1 Indexes()
		{
			return this.indexes ?? (this.indexes = new LtListDescriptor1(this));
		}

		[SpecialName]
		public PageCache Pages()
		{
			return this.pages ?? (this.pages = new PageCache(this));
		}

		[SpecialName]
		public NEListDescriptor5 Tags()
		{
			return this.tags ?? (this.tags = new NEListDescriptor5(this));
		}

		[SpecialName]
		public NlListDescriptor6 Ranks()
		{
			return this.ranks ?? (this.ranks = new NlListDescriptor6(this));
		}

		[SpecialName]
		public NrListDescriptor8 Relations()
		{
			return this.relations ?? (this.relations = new NrListDescriptor8(this));
		}

		[SpecialName]
		public NoteCollection Shelves()
		{
			return this.shelves ?? (this.shelves = new NoteCollection(this));
		}

		[SpecialName]
		public SecondaryItemList Columns()
		{
			return this.columns ?? (this.columns = new SecondaryItemList(this));
		}

		[SpecialName]
		public NFListDescriptor12 Rows()
		{
			return this.rows ?? (this.rows = new NFListDescriptor12(this));
		}

		[SpecialName]
		public NjListDescriptor14 Paths()
		{
			return this.paths ?? (this.paths = new NjListDescriptor14(this));
		}

		[SpecialName]
		public NJListDescriptor15 Labels()
		{
			return this.labels ?? (this.labels = new NJListDescriptor15(this));
		}

		[SpecialName]
		public NeListDescriptor17 Counters()
		{
			return this.counters ?? (this.counters = new NeListDescriptor17(this));
		}

		[SpecialName]
		public NTListDescriptor20 Markers()
		{
			return this.markers ?? (this.markers = new NTListDescriptor20(this));
		}

		[SpecialName]
		public NkListDescriptor21 Queues()
		{
			return this.queues ?? (this.queues = new NkListDescriptor21(this));
		}

		[SpecialName]
		public NSListDescriptor23 Slots()
		{
			return this.slots ?? (this.slots = new NSListDescriptor23(this));
		}

		[SpecialName]
		public NsListDescriptor31 Tokens()
		{
			return this.tokens ?? (this.tokens = new NsListDescriptor31(this));
		}

		[SpecialName]
		public NLListDescriptor39 Segments()
		{
			return this.segments ?? (this.segments = new NLListDescriptor39(this));
		}

		[SpecialName]
		public PrimaryItemList Buffers()
		{
			return this.buffers ?? (this.buffers = new PrimaryItemList(this));
		}

		[SpecialName]
		public NiListDescriptor51 Groups()
		{
			return this.groups ?? (this.groups = new NiListDescriptor51(this));
		}

		[SpecialName]
		public NDListDescriptor53 Layers()
		{
			return this.layers ?? (this.layers = new NDListDescriptor53(this));
		}

		[SpecialName]
		public NqListDescriptor54 Frames()
		{
			return this.frames ?? (this.frames = new NqListDescriptor54(this));
		}

		[SpecialName]
		public RecordListDescriptor55 Batches()
		{
			return this.batches ?? (this.batches = new RecordListDescriptor55(this));
		}

		[SpecialName]
		public NRListDescriptor56 Handles()
		{
			return this.handles ?? (this.handles = new NRListDescriptor56(this));
		}
	}
}
