/*
 * Keeps a collection of items whose changes are reported to the parent of an owning node. The list
 * wraps an ItemBuffer and takes one private lock around every change, copy and membership check.
 * After each change that alters the contents, NotifyChanged raises an Attached change for the
 * owner, still inside the lock. GetChangesFrom compares a copy of the current contents with a
 * previous list and returns either null or the new contents. Enumeration hands the items and the
 * lock object to a LockedEnumerator.
 */
namespace Core
{
    using Algorithms;
    using Sessions;
    using Handlers;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    internal sealed class SynchronizedList<T0> : ICollection<T0>, IEnumerable<T0>, IEnumerable
    {
        /// <summary>
        /// The lock object for every member that changes or copies items, and the object given to
        /// LockedEnumerator.
        /// </summary>
        private readonly object syncRoot;
        private readonly QuantifiedNode owner;
        /// <summary>
        /// Captured once in the constructor, so owner must not be null: calling GetType on null
        /// throws NullReferenceException. It is passed to every change notification.
        /// </summary>
        private readonly Type ownerType;
        private readonly ICollection<T0> items;

        public SynchronizedList(QuantifiedNode owner, IEnumerable<T0> initial = null)
        {
            this.syncRoot = new object();
            this.items = new ItemBuffer<T0>();
            this.owner = owner;
            this.ownerType = owner.GetType();
            if (initial != null)
            {
                // The initial items are added directly to the buffer, without the lock and without
                // a notification.
                foreach (T0 local in initial)
                {
                    this.items.Add(local);
                }
            }
        }

        private void NotifyChanged()
        {
            // With no parent there is nobody to notify and the change is only local. The parent is
            // read twice, once for the test and once for the call.
            if (((MessageBase)this.owner).GetParent() != null)
            {
                ((MessageBase)this.owner).GetParent().RaiseChange(ObjectContext.ChangeKind.Attached, this.ownerType, this.owner, Keycode.None, null);
            }
        }

        /// <summary>
        /// Returns null when there is no difference, or a new list holding the current items. Two
        /// empty lists count as unchanged, and so do lists with the same count where each item of
        /// one is contained in the other. For example, [a, b] against [b, a] gives null, and [a, a,
        /// b] against [a, b, b] also gives null. [a] against [a, b] returns the new list.
        /// </summary>
        internal List<T0> GetChangesFrom(List<T0> previous)
        {
            if ((previous.Count == 0) && (this.items.Count == 0))
            {
                return null;
            }
            List<T0> r = null;
            lock (this.syncRoot)
            {
                // The copy is taken under the lock, so the comparison below works on a fixed copy
                // while other threads keep changing the list.
                r = Enumerables.ToList<T0>(this.items);
            }
            if ((r.Count == previous.Count) && (r.TrueForAll(new Predicate<T0>(previous.Contains)) && previous.TrueForAll(new Predicate<T0>(r.Contains))))
            {
                return null;
            }
            return r;
        }

        public void Add(T0 item)
        {
            lock (this.syncRoot)
            {
                this.items.Add(item);
                this.NotifyChanged();
            }
        }

        public void AddRange(IEnumerable<T0> range)
        {
            lock (this.syncRoot)
            {
                foreach (T0 local in range)
                {
                    this.items.Add(local);
                }
                // AddRange notifies once after the whole range is added, even when the range is
                // empty.
                this.NotifyChanged();
            }
        }

        public void Clear()
        {
            lock (this.syncRoot)
            {
                // Clear notifies only when there was something to remove.
                if (0 < this.items.Count)
                {
                    this.items.Clear();
                    this.NotifyChanged();
                }
            }
        }

        public void CopyTo(T0[] array, int arrayIndex)
        {
            lock (this.syncRoot)
            {
                this.items.CopyTo(array, arrayIndex);
            }
        }

        public bool Contains(T0 item)
        {
            lock (this.syncRoot)
            {
                return this.items.Contains(item);
            }
        }

        public bool Remove(T0 item)
        {
            lock (this.syncRoot)
            {
                // Remove notifies only when an item was actually removed, and returns false
                // otherwise.
                if (this.items.Remove(item))
                {
                    this.NotifyChanged();
                    return true;
                }
            }
            return false;
        }

        public int Count =>
            this.items.Count;

        public bool IsReadOnly =>
            false;

        public IEnumerator<T0> GetEnumerator() =>
            new LockedEnumerator<T0>(this.items, this.syncRoot);

        IEnumerator IEnumerable.GetEnumerator() =>
            this.GetEnumerator();
    }
}
