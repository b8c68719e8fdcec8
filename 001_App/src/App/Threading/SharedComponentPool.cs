/*
 * Keeps one shared Unity component per type and counts how many callers hold it. The first acquire
 * of a type creates a GameObject named after the type and adds the component. Later acquires
 * return that same instance and raise its count. Each release lowers the count, and at zero the
 * entry is removed and its GameObject is destroyed at once. Every dictionary and count change
 * happens under one lock, and acquires and releases should be paired per type.
 */
namespace App.Threading
{
    using Text2;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using UnityEngine;

    public class SharedComponentPool
    {
        private static readonly SharedComponentPool instance = new SharedComponentPool();
        /// <summary>
        /// Keyed by the exact component type. Each entry owns the GameObject it created.
        /// </summary>
        private readonly Dictionary<System.Type, ComponentEntry> entries = new Dictionary<System.Type, ComponentEntry>();
        private readonly object syncRoot = new object();

        private SharedComponentPool()
        {
        }

        internal T GetComponent<T>() where T: Component
        {
            return (this.AcquireComponent(typeof(T)) as T);
        }

        internal Component AcquireComponent(System.Type t)
        {
            GameObject gameObject;
            ComponentEntry entry;
            object obj3;
            Monitor.Enter(obj3 = this.syncRoot);
            try
            {
                if (!this.entries.TryGetValue(t, out entry))
                {
                    gameObject = new GameObject();
                    gameObject.name = t.Name;
                    entry = new ComponentEntry {
                        component = gameObject.AddComponent(t)
                    };
                    this.entries.Add(t, entry);
                }
                // Example: two acquires give a count of 2. The first release leaves 1 and keeps
                // the object, and the second release destroys it.
                entry.referenceCount++;
            }
            finally
            {
                Monitor.Exit(obj3);
            }
            return entry.component;
        }

        internal void ReleaseComponent(Component o)
        {
            // Uses the runtime type, so it matches only an entry that was acquired under that same
            // type.
            this.ReleaseType(o.GetType());
        }

        internal void ReleaseByType<T>() where T: Component
        {
            this.ReleaseType(typeof(T));
        }

        internal void ReleaseType(System.Type t)
        {
            ComponentEntry entry;
            object obj2;
            Monitor.Enter(obj2 = this.syncRoot);
            try
            {
                // Releasing a type with no entry, including one already destroyed, is ignored, so
                // the count never goes below zero.
                if (this.entries.TryGetValue(t, out entry))
                {
                    entry.referenceCount--;
                    if (entry.referenceCount == 0)
                    {
                        this.entries.Remove(t);
                        UnityEngine.Object.DestroyImmediate(entry.component.gameObject);
                    }
                }
            }
            finally
            {
                Monitor.Exit(obj2);
            }
        }

        public static SharedComponentPool GetInstance()
        {
            return instance;
        }

        private class ComponentEntry
        {
            public Component component;
            public int referenceCount;
        }
    }
}
