/*
 * Holds the records parsed from one stored data string, with its timestamp.
 */
namespace Configuration
{
    using System.Collections.Generic;

    public sealed class CacheEntry
    {
        public long timestamp;
        public ICollection<CacheRecord> records;
    }
}
