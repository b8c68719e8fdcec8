/*
 * One parsed section of cached data; step starts at 1, and ToString formats index, version, size
 * and step in that order.
 */
namespace Configuration
{
    using Text2;

    public sealed class CacheRecord
    {
        public long step = 1L;
        public uint index;
        public uint version;
        public long size;
        public string name;

        public override string ToString()
        {
            return string.Format(Messages2.fa(), this.index, this.version, this.size, this.step);
        }
    }
}
