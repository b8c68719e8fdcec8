/*
 * Parses text data into CacheEntry objects and keeps them in lists grouped by key. Store and
 * StoreAll pass each string to StoreCore, which reads sections through the Serializer, turns each
 * section into a CacheRecord and appends the new entry under the lock. Failures inside StoreCore
 * are swallowed by its callers. GetEntries returns a snapshot of one key's list, and Remove drops
 * that whole list.
 */
namespace Configuration
{
    using Algorithms;
    using App.Threading;
    using Behaviors;
    using Text2;
    using System;
    using System.Collections.Generic;

    public sealed class CacheStore
    {
        private readonly object syncRoot = new object();
        private readonly Serializer serializer = new Serializer(null);
        private readonly IDictionary<string, List<CacheEntry>> entries = new SynchronizedAutoDictionary<string, List<CacheEntry>>();

        /// <summary>
        /// Returns a copy of the stored list, taken under the lock, so later Store calls do not
        /// change what the caller holds.
        /// </summary>
        public ICollection<CacheEntry> GetEntries(string key)
        {
            lock (this.syncRoot)
            {
                return new List<CacheEntry>(this.entries[key]);
            }
        }

        public void Store(string key, string data, long timestamp = 0L)
        {
            try
            {
                // Any exception, such as one from parsing, is discarded, so bad data adds no entry
                // and raises nothing.
                this.StoreCore(key, data, timestamp);
            }
            catch (Exception)
            {
            }
        }

        public void StoreAll(string key, Dictionary<long, string> data)
        {
            try
            {
                // Each pair becomes its own entry, with the pair's key as its timestamp; a failure
                // stops the loop but keeps the entries already added.
                foreach (KeyValuePair<long, string> pair in data)
                {
                    this.StoreCore(key, pair.Value, pair.Key);
                }
            }
            catch (Exception)
            {
            }
        }

        private void StoreCore(string key, string data, long timestamp = 0L)
        {
            // Parsing and record building run outside the lock; only the final append is guarded.
            List<Section> list = this.serializer.ReadSections(data, null);
            CacheEntry item = new CacheEntry {
                timestamp = timestamp,
                records = new List<CacheRecord>(list.Count)
            };
            foreach (Section section in list)
            {
                // size is not assigned here and stays 0.
                CacheRecord record = new CacheRecord {
                    index = section.GetValue<uint>(Messages2.fB()),
                    step = section.GetValue<long>(Messages2.fb()),
                    version = section.GetValue<uint>(Messages2.BS()),
                    name = section.Name
                };
                item.records.Add(record);
            }
            lock (this.syncRoot)
            {
                this.entries[key].Add(item);
            }
        }

        public void Remove(string key)
        {
            lock (this.syncRoot)
            {
                this.entries.Remove(key);
            }
        }
    }
}
