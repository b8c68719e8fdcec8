/*
 * Keeps a key-to-value map and lets callers register callbacks for a key. The callbacks run on the
 * next Store for that key and are then dropped. Extract reads a value and removes it.
 */
using System;
using System.Collections.Generic;
namespace Game2
{
    public class ValueStore<T0, T1>
    { // Dictionary with notification
        private Dictionary<T0, T1> values = new Dictionary<T0, T1>();
        private Dictionary<T0, List<Action<T0, T1>>> watchers = new Dictionary<T0, List<Action<T0, T1>>>();

        /// <summary>
        /// Add throws ArgumentException if the key is already stored, before any watcher runs. A
        /// key must therefore be Extracted before it is stored again.
        /// </summary>
        public void Store(T0 key, T1 value)
        {
            values.Add(key, value);
            if (watchers.ContainsKey(key))
            {
                if (watchers.ContainsKey(key))
                {
                    // Watchers run in registration order. One that calls Watch for this key during
                    // the loop starts a new list for the key.
                    List<Action<T0, T1>> current = watchers[key];
                    // Removed before any runs, so each watcher fires at most once.
                    watchers.Remove(key);
                    foreach (Action<T0, T1> watcher in current)
                    {
                        watcher.Invoke(key, value);
                    }
                }
            }
        }
        /// <summary>
        /// Fetch throws KeyNotFoundException for a missing key, so callers check Contains first.
        /// The entry is removed only when the value is non-null.
        /// </summary>
        public T1 Extract(T0 key)
        {
            T1 value = Fetch(key);
            if (value != null)
            {
                values.Remove(key);
            }
            return value;
        }

        public bool Contains(T0 key)
        {
            return values.ContainsKey(key);
        }

        public T1 Fetch(T0 key)
        {
            return values[key];
        }

        /// <summary>
        /// Watchers added while the key already holds a value do not fire for that value. They wait
        /// for the next Store of the key.
        /// </summary>
        public void Watch(T0 key, Action<T0, T1> watcher)
        {
            if (!watchers.ContainsKey(key))
            {
                watchers.Add(key, new List<Action<T0, T1>>() { watcher });
            }
            else
            {
                watchers[key].Add(watcher);
            }
        }

        /// <summary>
        /// Drops every watcher registered for the key.
        /// </summary>
        public void ClearWatchers(T0 key, Action<T0, T1> watcher)
        {
            if (watchers.ContainsKey(key))
            {
                watchers.Remove(key);
            }
        }


    }
}
