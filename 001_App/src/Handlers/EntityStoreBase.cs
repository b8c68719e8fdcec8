/*
 * Keeps entities of type T0 in two dictionaries keyed by page id, a primary set and a secondary
 * set, and mirrors them into one shared EntityCache plus one EntityCache per block id, where the
 * block id comes from an entity's Depth. Register uses an item's load state and kind flag to pick
 * the dictionary, then queues the item into the caches. Deactivate moves a stale item from primary
 * to secondary, and Remove drops it from both. syncLock guards the dictionaries, and cache updates
 * happen after the lock is released.
 */
#region USINGZ

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace Handlers {
    [System.Reflection.DefaultMemberAttribute("Item")]
    public abstract class EntityStoreBase<T0> : Sessions.ItemWrapper<Core.ObjectContext>, Sessions.IEntityContainer, Core.IResourceInfo, IEnumerable<T0>,
        IEnumerable where T0 : QuantifiedNode {
        #region INTERNALS

        /// <summary>
        /// Guards primaryItems and secondaryItems in every method that touches them except GetSize;
        /// Commit and Refresh also hold it while resetting the caches.
        /// </summary>
        protected readonly object syncLock = new object();
		
		public abstract Core.ObjectContext.LoadState GetLocation();

        protected readonly IDictionary<Sessions.PageId, T0> primaryItems = new Dictionary<Sessions.PageId, T0>();
        protected readonly IDictionary<Sessions.PageId, T0> secondaryItems = new Dictionary<Sessions.PageId, T0>();
        /// <summary>
        /// One cache per block id, built from an entity's Depth; the indexer is read without first
        /// checking that the key exists.
        /// </summary>
        private readonly IDictionary<Sessions.BlockId, Core.EntityCache<T0>> itemsByBlock = new Algorithms.SynchronizedAutoDictionary<Sessions.BlockId, Core.EntityCache<T0>>();

        /// <summary>
        /// Replaced by a fresh instance in Refresh, so callers should not keep a reference to the
        /// old one across a refresh.
        /// </summary>
        private Core.EntityCache<T0> cache = new Core.EntityCache<T0>(true);

        protected EntityStoreBase(Core.ObjectContext context, uint id) : base(context, id) {
        }

        /// <summary>
        /// True only when the node's binding is Stale; Store and Deactivate use it as their gate.
        /// </summary>
        protected bool SetHandle(QuantifiedNode node) {
            return node.GetBinding() == Core.ObjectContext.LoadState.Stale;
        }

        #endregion

        internal void Register(T0 item) {
            // The cast forces a reference comparison on MessageBase, so a null item throws before
            // any state changes.
            if (null == (Sessions.MessageBase) item) {
                throw new ArgumentNullException(Text2.Messages2.dn());
            }

            // Calls base.GetItem(), the wrapped object, not the GetItem defined in this class, and
            // hands it the item's Index.
            base.GetItem().Add4(item.Index);

            T0 delta = default(T0);

            // A loaded item goes through the Depth-matching overload, which may return an existing
            // entry; only a result with the same Index as the item is queued. For example, an
            // existing entry with the same Depth but Index 7, against an item with Index 9, leaves
            // delta null.
            if (item.GetBinding() == Core.ObjectContext.LoadState.Loaded) {
                T0 currentConfigObject = SetHandle(item);
                if (currentConfigObject.Index == item.Index) {
                    delta = currentConfigObject;
                }
            }
            else {
                delta = Store(item);
            }

            if (null != (Sessions.MessageBase) delta) {
                // Depth 0 or below means the item goes only into the shared cache, not into a
                // per-block one.
                if (0 < delta.Depth) {
                    Sessions.BlockId corpKind = new Sessions.BlockId(delta.Depth);
                    itemsByBlock[corpKind].QueueAdd(delta);
                }

                cache.QueueAdd(delta);
            }
        }

        /// <summary>
        /// With the kind flag set, the item goes into secondaryItems only if it is Stale; otherwise
        /// it returns default and nothing is stored. With the flag clear, it always goes into
        /// primaryItems. Either way it replaces any entry with the same page id.
        /// </summary>
        protected virtual T0 Store(T0 item) {
            Sessions.PageId id = new Sessions.PageId(item.Index);

            if (item.GetKind()) {
                if (!SetHandle((QuantifiedNode) item)) {
                    return default(T0);
                }

                lock (syncLock) {
                    if (!secondaryItems.ContainsKey(id)) {
                        secondaryItems.Add(id, item);
                    }
                    else {
                        secondaryItems[id] = item;
                    }
                }
            }
            else {
                lock (syncLock) {
                    if (!primaryItems.ContainsKey(id)) {
                        primaryItems.Add(id, item);
                    }
                    else {
                        primaryItems[id] = item;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Returns the first primary entry whose Depth equals the item's. If there is none, it adds
        /// the item under its Index; Dictionary.Add throws if that index is already present.
        /// </summary>
        protected internal virtual T0 SetHandle(T0 item) {
            Sessions.PageId id = new Sessions.PageId(item.Index);

            lock (syncLock) {
                foreach (var kvp in primaryItems) {
                    if (kvp.Value.Depth == item.Depth) {
                        return kvp.Value;
                    }
                }

                primaryItems.Add(id, item);
            }

            return item;
        }

        /// <summary>
        /// First item of the shared cache, unrelated to base.GetItem().
        /// </summary>
        public T0 GetItem() {
            return cache.GetFirstItem();
        }

        /// <summary>
        /// Membership test across both dictionaries, despite the name shared with the storing
        /// overload.
        /// </summary>
        public bool Store(uint handle) {
            Sessions.PageId id = new Sessions.PageId(handle);

            lock (syncLock) {
                return primaryItems.ContainsKey(id) || secondaryItems.ContainsKey(id);
            }
        }

        /// <summary>
        /// Primary wins when the same page id is in both dictionaries.
        /// </summary>
        public T0 Lookup(uint handle) {
            Sessions.PageId id = new Sessions.PageId(handle);
            T0 result;

            lock (syncLock) {
                if (primaryItems.TryGetValue(id, out result)) {
                    return result;
                }

                if (secondaryItems.TryGetValue(id, out result)) {
                    return result;
                }
            }

            return default(T0);
        }

        /// <summary>
        /// Counts only primary entries; secondary ones are excluded.
        /// </summary>
        public override int GetSize() {
            return primaryItems.Count;
        }

        /// <summary>
        /// Moves a Stale primary entry into secondaryItems and returns typeof(T0); it returns null
        /// when the handle is absent or the item is not Stale. If the page id is already in
        /// secondaryItems, Add throws, the catch logs it, and the primary entry stays in place.
        /// </summary>
        public Type Deactivate(uint handle) {
            T0 operand = default(T0);
            Sessions.PageId operId = new Sessions.PageId(handle);
            T0 operCode;

            lock (syncLock) {
                if (primaryItems.TryGetValue(operId, out operCode)) {
                    if (!SetHandle((QuantifiedNode) operCode)) {
                        return null;
                    }

                    try {
                        secondaryItems.Add(operId, operCode);
                        if (primaryItems.Remove(operId)) {
                            operand = operCode;
                        }
                    }
                    catch {
                        Log.Severe(Text2.Messages2.aaY(), Text2.Messages2.aBW() + handle + Text2.Messages2.Di() + typeof(T0));
                    }
                }
            }

            if (null != (Sessions.MessageBase) operand) {
                if (0 < operand.Depth) {
                    Sessions.BlockId corpKind = new Sessions.BlockId(operand.Depth);
                    // Cache notification runs outside the lock.
                    itemsByBlock[corpKind].BeginLoad();
                }

                cache.BeginLoad();
                return typeof (T0);
            }

            return null;
        }

        /// <summary>
        /// Removes the page id from both dictionaries. If it was in both, the secondary value is
        /// the one dequeued from the caches.
        /// </summary>
        public Type Remove(uint handle) {
            T0 operand = default(T0);
            Sessions.PageId operId = new Sessions.PageId(handle);
            T0 operCode;

            lock (syncLock) {
                if (primaryItems.TryGetValue(operId, out operCode) && primaryItems.Remove(operId)) {
                    operand = operCode;
                }

                if (secondaryItems.TryGetValue(operId, out operCode) && secondaryItems.Remove(operId)) {
                    operand = operCode;
                }
            }

            if (null != (Sessions.MessageBase) operand) {
                if (0 < operand.Depth) {
                    Sessions.BlockId corpKind = new Sessions.BlockId(operand.Depth);
                    itemsByBlock[corpKind].QueueRemove(operand);
                }

                cache.QueueRemove(operand);

                return typeof (T0);
            }

            return null;
        }

        /// <summary>
        /// Uses a fresh snapshot, keeps items whose kind flag converts to 0 and whose runtime type
        /// is exactly T0 (subclasses are dropped), and returns null if the combined result is not a
        /// List&lt;T0&gt;.
        /// </summary>
        IList Sessions.IEntityContainer.CreateList() {
            var coefficient = cache.GetAllItemsFresh();
            var normalized = Algorithms.Enumerables.i
                (Algorithms.Enumerables.H(coefficient
                    , (item) => (int) ((Sessions.MessageBase) item).GetKind() == 0 && item.GetType() == typeof (T0)));
            return normalized as List<T0>;
        }

        /// <summary>
        /// The filtered path keeps only exact T0 instances; unfiltered returns every cached item.
        /// </summary>
        IEnumerable<QuantifiedNode> Sessions.IEntityContainer.A(bool filtered) {
            if (filtered) {
                var items = Algorithms.Enumerables.B<QuantifiedNode>((System.Collections.IEnumerable)cache.GetAllItems());
                return Algorithms.Enumerables.H(items
                    , (item) => item.GetType() == typeof (T0));
            }

            return Algorithms.Enumerables.B<QuantifiedNode>((System.Collections.IEnumerable)cache.GetAllItems());
        }

        /// <summary>
        /// Marks every per-block cache and the shared cache dirty in one locked pass.
        /// </summary>
        void Sessions.IEntityContainer.Commit() {
            lock (syncLock) {
                foreach (var m in itemsByBlock) {
                    m.Value.MarkDirty();
                }

                cache.MarkDirty();
            }
        }

        /// <summary>
        /// Drops all entries and replaces the shared cache, so later reads start empty.
        /// </summary>
        void Sessions.IEntityContainer.Refresh() {
            lock (syncLock) {
                primaryItems.Clear();
                secondaryItems.Clear();

                cache = new Core.EntityCache<T0>(true);
                itemsByBlock.Clear();
            }
        }

        public ICollection<T0> GetActiveMembers()
        {
            return cache.GetItems();
        }

        public ICollection<T0> GetAllMembers()
        {
            return cache.GetAllItems();
        }

        /// <summary>
        /// The node's Id is used as a block id (a Depth value), not as a page id.
        /// </summary>
        public T0 GetByKey(Sessions.RequirementNode node) {
            return GetByHandle(node.Id);
        }

        public ICollection<T0> GetGroupByKey(Sessions.RequirementNode node, bool all = false) {
            return GetGroupMembers(node.Id, all);
        }

        public T0 GetByHandle(uint handle) {
            return GetBlockFirst(handle);
        }

        /// <summary>
        /// The all flag switches between the block cache's GetItems and GetAllItems.
        /// </summary>
        public ICollection<T0> GetGroupMembers(uint handle, bool all = false) {
            if (!all) {
                return GetBlockItems(handle);
            }

            return GetAllBlockItems(handle);
        }
		
        /// <summary>
        /// Enumerates the shared cache's GetItems, the same set as GetActiveMembers.
        /// </summary>
        public IEnumerator<T0> GetEnumerator() {
            return cache.GetItems().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        private ICollection<T0> GetBlockItems(uint block) {
            Sessions.BlockId corpKind = new Sessions.BlockId(block);
            return itemsByBlock[corpKind].GetItems();
        }

        private ICollection<T0> GetAllBlockItems(uint block)  {
            Sessions.BlockId corpKind = new Sessions.BlockId(block);
            return itemsByBlock[corpKind].GetAllItems();
        }

        private T0 GetBlockFirst(uint block) {
            Sessions.BlockId corpKind = new Sessions.BlockId(block);
            return itemsByBlock[corpKind].GetFirstItem();
        }

        public override string ToString() {
            var result = new StringBuilder();

            lock (syncLock) {
                // A header with the base text and primary count, then one formatted line per
                // primary entry's Index; secondary entries are not listed.
                result.AppendFormat(Text2.Messages2.aBV(), base.ToString(), primaryItems.Count);

                foreach (var kvp in primaryItems) {
                    result.AppendFormat(Text2.Messages2.aBv(), kvp.Value.Index);
                }
            }

            return result.ToString();
        }
    }
}
