// Stands in for the Chartboost SDK's CBExternal: caching and showing ads by location. There are
// no ads here: nothing is cached or shown and none is ever available.
namespace ChartboostSDK
{
    public static class CBExternal
    {
        public static void cacheInterstitial(Ht location)
        {
        }

        public static bool hasInterstitial(Ht location)
        {
            return false;
        }

        public static void showInterstitial(Ht location)
        {
        }

        public static void cacheMoreApps(Ht location)
        {
        }

        public static bool hasMoreApps(Ht location)
        {
            return false;
        }

        public static void showMoreApps(Ht location)
        {
        }
    }
}
