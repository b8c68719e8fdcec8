/*
 * Shared string keys, filled from Messages2 before first use; the fields are public and writable.
 */
namespace Configuration
{
    using Text2;

    public static class ConfigKeys
    {
        public static string localeKey = Messages2.Fy();
        public static string regionKey = Messages2.FZ();
        public static string buildKey = Messages2.Fz();
        public static string channelKey = Messages2.fA();
    }
}
