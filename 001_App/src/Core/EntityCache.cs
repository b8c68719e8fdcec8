/*
 * Keeps the items of type T0 split into an active group and an inactive group, and rebuilds that
 * split lazily from queued changes. QueueAdd, QueueRemove and BeginLoad record work under
 * pendingLock and raise the state. Each getter calls Refresh first. Refresh swaps out the pending
 * buffers, builds new collections and publishes them under itemsLock. Readers therefore get whole
 * snapshots, which later rebuilds replace instead of changing.
 */
using System;
using System.Collections.Generic;

using Algorithms;
using Handlers;
using Sessions;

namespace Core {
	internal sealed class EntityCache<T0> where T0 : QuantifiedNode {
		/// <summary>
		/// This shared read-only empty list is what the getters return before the first rebuild.
		/// GetFirstItem returns default(T0) until then.
		/// </summary>
		private static readonly ICollection<T0> Empty = new ReadOnlyList2<T0> (
			                                             new List<T0> (1));

		private readonly bool deferred;

		private ICollection<T0> activeBuffer;

		private ICollection<T0> activeItems = EntityCache<T0>.Empty;

		private readonly object itemsLock = new object ();

		private ICollection<T0> inactiveBuffer;

		private readonly object refreshLock = new object ();

		private ICollection<T0> allItems = EntityCache<T0>.Empty;

		private T0 first;

		private ICollection<T0> pendingAdds = new ItemBuffer<T0> (2);

		/// <summary>
		/// The numeric value of state drives the flow. Below 1 means nothing is queued, and
		/// queueing raises it to Debug. MarkDirty moves Debug to Info. Refresh rebuilds only at 2
		/// or above and resets the state to Off.
		/// </summary>
		private volatile LogLevel state;

		private ICollection<T0> pendingRemovals = new ItemBuffer<T0> (2);

		private readonly object pendingLock = new object ();

		public EntityCache ()
			: this(false)
		{
		}

		public EntityCache (Boolean deferred)
		{
			this.deferred = deferred;
		}

		public T0 GetFirstItem ()
		{
			this.Refresh();

			T0 result;
			lock (itemsLock)
			{
				result = first;
			}
			return result;
		}

		public ICollection<T0> GetItems()
		{
			this.Refresh();

			ICollection<T0> result;
			lock (itemsLock)
			{
				result = activeItems;
			}
			return result;
		}

		public ICollection<T0> GetAllItems()
		{
			this.Refresh();
			ICollection<T0> result;
			lock (itemsLock)
			{
				result = allItems;
			}
			return result;
		}

		internal ICollection<T0> GetAllItemsFresh()
		{
			this.Refresh(true);

			ICollection<T0> result;
			lock (itemsLock)
			{
				result = allItems;
			}
			return result;
		}

		internal void MarkDirty ()
		{
			lock (pendingLock)
			{
				if (LogLevel.Debug == state)
					state = LogLevel.Info;
			}
		}

		internal void QueueAdd (T0 item)
		{
			lock (pendingLock)
			{
				if ((int)state < 1)
					state = LogLevel.Debug;
				pendingAdds.Add(item);
			}
		}

		internal void BeginLoad ()
		{
			lock (pendingLock)
			{
				if ((int)state < 1)
					state = LogLevel.Debug;
			}
		}

		internal void QueueRemove (T0 item)
		{
			lock (pendingLock)
			{
				if ((int)state < 1)
					state = LogLevel.Debug;
				pendingRemovals.Add(item);
			}
		}

		/// <summary>
		/// The state is checked again under refreshLock, so two threads that both pass the first
		/// check do not rebuild twice. Even with force set, the method returns early while the
		/// state is below 2.
		/// </summary>
		internal void Refresh (bool force = false)
		{
			if ((int)state >= 2 || force)
			{
				lock (refreshLock)
				{
					if ((int)state < 2)
						return;

					ICollection<T0> added;
					ICollection<T0> removed;
					lock (pendingLock)
					{
						added = pendingAdds;
						removed = pendingRemovals;
						pendingAdds = new ItemBuffer<T0>(2);
						pendingRemovals = new ItemBuffer<T0>(2);
						state = LogLevel.Off;
					}

					// Capacity is the previous active count plus the number of adds. For example,
					// 3 active items plus 2 adds gives 5.
					var active = new ItemBuffer<T0>(((activeBuffer != null && 0 < activeBuffer.Count) ? activeBuffer.Count : 0) + added.Count);
					var inactive = new ItemBuffer<T0>((inactiveBuffer != null && 0 < inactiveBuffer.Count) ? inactiveBuffer.Count : 0);
					var head = default(T0);
					// Both the existing and the newly added items skip anything in removed. For
					// example, with allItems {a, b where b's GetKind() is true}, added {c} and
					// removed {a}, the result is active {c}, inactive {b} and first = c.
					foreach (var item in allItems)
					{
						if (!removed.Contains(item))
						{
							if (!item.GetKind())
							{
								if (null == (MessageBase)head)
								{
									head = item;
								}
								active.Add(item);
							}
							else
							{
								inactive.Add(item);
							}
						}
					}
					foreach (var item in added)
					{
						if (!removed.Contains(item))
						{
							if (!item.GetKind())
							{
								if (null == (MessageBase)head)
								{
									head = item;
								}
								active.Add(item);
							}
							else
							{
								inactive.Add(item);
							}
						}
					}

					inactive.TrimExcess();
					active.TrimExcess();
					inactiveBuffer = inactive;
					activeBuffer = active;

					lock (itemsLock)
					{
						activeItems = new ReadOnlyList2<T0>(active);
						// The combined view concatenates the inactive items with the active ones.
						// All three fields change together under itemsLock.
						allItems = new ConcatenatedCollection<T0>(inactive, active);
						first = head;
					}
				}
			}
		}
	}
}
