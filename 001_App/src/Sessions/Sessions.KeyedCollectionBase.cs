/*
 * Holds items of type T0 in a dictionary keyed by the NodeId each item returns from GetLocation,
 * with lookup, membership test and a live view of the values.
 */
#region USINGZ

using System.Collections.Generic;


#endregion

namespace Sessions {
    public abstract class KeyedCollectionBase<T0> : Core.IKeyedBase where T0 : class, Core.IResourceInfo {

        /// <summary>
        /// Starts with capacity 48; this affects only the initial allocation.
        /// </summary>
        protected readonly IDictionary<NodeId, T0> itemsByKey = new Dictionary<NodeId, T0>(48);

        /// <summary>
        /// Dictionary.Add throws when an item with the same NodeId is already present.
        /// </summary>
        internal void Add4(T0 item) {
            itemsByKey.Add(item.GetLocation(), item);
        }

        public ICollection<T0> Items() {
            return itemsByKey.Values;
        }

        public T0 Find(NodeId key) {
            T0 item;

            if (itemsByKey.TryGetValue(key, out item)) {
                return item;
            }

            return default(T0);
        }

        public bool HasKey(NodeId key) {
            return itemsByKey.ContainsKey(key);
        }
    }
}
