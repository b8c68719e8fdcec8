/*
 * Keeps a thread-safe set of nodes bound to one owner node, and every member takes the single
 * syncLock. The ICollection Add and Clear throw, so nodes enter only through Append or LoadIds. An
 * append, a successful Remove and a LoadIds run each raise one Attached change per binding type of
 * the owner on the owner's ObjectContext. GetIds writes out item indexes, and LoadIds resolves
 * such indexes back through the context's Indexes container, so the two form a save and restore
 * pair. Primary caches the first item until that item is removed.
 */
namespace Core
{
	using Algorithms;
	using Handlers;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.CompilerServices;

	[DefaultMember("Item")]
	public sealed class BoundCollection<T0> : ICollection<T0>, IEnumerable<T0>, IEnumerable where T0 : QuantifiedNode
	{
		private readonly ItemBuffer<T0> items = new ItemBuffer<T0>();

		private readonly ObjectContext context;

		/// <summary>
		/// Read from the owner once at construction; NotifyAttached raises one change per entry, so
		/// an empty array means no notifications.
		/// </summary>
		private readonly Type[] bindingTypes;

		private readonly QuantifiedNode owner;

		private readonly object syncLock = new object();

		/// <summary>
		/// Cached answer of Primary; Remove resets it to default when the cached item is removed,
		/// so the next call falls back to the first remaining item.
		/// </summary>
		private T0 primary;

		public int Count
		{
			get
			{
				return this.items.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		[SpecialName]
		public T0 Primary()
		{
			T0 result;
			lock (this.syncLock)
			{
				result = (this.primary = (this.primary ?? Enumerables.FirstOrDefault(this.items)));
			}
			return result;
		}

		public T0 Append(T0 o)
		{
			lock (this.syncLock)
			{
				this.items.Add(o);
			}
			// The notification runs after the lock is released, and the item is already in the
			// buffer when handlers see the change.
			this.NotifyAttached();
			return o;
		}

		public void Add(T0 o)
		{
			throw new NotSupportedException(Text2.Messages2.FA());
		}

		internal uint[] GetIds()
		{
			uint[] ids;
			lock (this.syncLock)
			{
				uint index = 0u;
				ids = new uint[this.items.Count];
				foreach (T0 current in this.items)
				{
					ids[index++] = current.Index;
				}
			}
			return ids;
		}

		private void NotifyAttached()
		{
			if (this.context != null)
			{
				Type[] array = this.bindingTypes;
				for (int i = 0; i < array.Length; i++)
				{
					Type o = array[i];
					this.context.RaiseChange(ObjectContext.ChangeKind.Attached, o, this.owner, Keycode.None, null);
				}
			}
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(T0 o)
		{
			bool result;
			lock (this.syncLock)
			{
				result = this.items.Contains(o);
			}
			return result;
		}

		public void CopyTo(T0[] o, int p)
		{
			lock (this.syncLock)
			{
				this.items.CopyTo(o, p);
			}
		}

		public IEnumerator<T0> GetEnumerator()
		{
			return new LockedEnumerator<T0>(this.items, this.syncLock);
		}

		public bool Remove(T0 o)
		{
			bool result;
			lock (this.syncLock)
			{
				if (this.primary == o)
				{
					this.primary = default(T0);
				}
				bool removed = this.items.Remove(o);
				if (removed)
				{
					this.NotifyAttached();
					result = true;
				}
				else
				{
					result = false;
				}
			}
			return result;
		}

		internal void LoadIds(uint[] o)
		{
			// Without a context there is nothing to resolve ids against, so nothing is loaded or
			// raised.
			if (this.context != null)
			{
				lock (this.syncLock)
				{
					uint[] array = o;
					for (int i = 0; i < array.Length; i++)
					{
						uint id = array[i];
						T0 t = this.context.Indexes().Lookup(id) as T0;
						// An id that resolves to nothing, or to a node that is not a T0, is
						// skipped, so fewer items than ids may be added.
						if (null != t)
						{
							this.items.Add(t);
						}
					}
				}
				this.NotifyAttached();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public bool ContainsId(uint o)
		{
			bool result;
			lock (this.syncLock)
			{
				// Without a context, items are scanned for an equal Index; with one, the id is
				// first resolved through the context's Indexes and the buffer is asked whether it
				// holds that node.
				result = this.context == null
					? Enumerables.FirstOrDefault(this.items, item => item.Index == o) != null
					: this.items.Contains(this.context.Indexes().Lookup(o) as T0);
			}
			return result;
		}

		[SpecialName]
		public T0 FindById(uint o)
		{
			T0 result;
			lock (this.syncLock)
			{
				result = Enumerables.FirstOrDefault(this.items, item => item.Index == o);
			}
			return result;
		}

		public BoundCollection(QuantifiedNode o)
		{
			this.owner = o;
			this.bindingTypes = o.GetBindingTypes();
			// The owner must be a Sessions.MessageBase or this cast throws; a null parent context
			// makes notifications and LoadIds do nothing.
			this.context = ((Sessions.MessageBase)o).GetParent();
		}
	}
}
