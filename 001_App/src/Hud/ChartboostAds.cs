/*
 * Exposes Chartboost interstitial and more-apps calls for a location. The two more-apps events go
 * through the shared pooled Chartboost component, while the cache, has and show calls use the
 * static CBExternal API. Dispose releases the pooled component and drops the reference.
 */
using System;

namespace Hud
{
    public sealed class ChartboostAds : IDisposable
    {
        private ChartboostSDK.Chartboost _chartboost;

        /// <summary>
        /// Subscribe and unsubscribe only before Dispose; these accessors dereference _chartboost,
        /// which Dispose sets to null.
        /// </summary>
        public event Action<Ht> MoreAppsClosed
        {
            add { this._chartboost.didCloseMoreApps += value; }
            remove { this._chartboost.didCloseMoreApps -= value; }
        }

        public event Action<Ht> MoreAppsDismissed
        {
            add { this._chartboost.didDismissMoreApps += value; }
            remove { this._chartboost.didDismissMoreApps -= value; }
        }

        public ChartboostAds(string appId, string appSignature)
        {
            // The app id and signature are written to static members of Hs before the shared
            // component is fetched.
            Hs.wy = appId;
            Hs.wZ = appSignature;
            this._chartboost = App.Threading.SharedComponentPool.GetInstance().GetComponent<ChartboostSDK.Chartboost>();
        }

        /// <summary>
        /// The cache, has and show calls use only the static CBExternal API, not the pooled
        /// component instance.
        /// </summary>
        public void CacheInterstitial(Ht location)
        {
            ChartboostSDK.CBExternal.cacheInterstitial(location);
        }

        public bool HasInterstitial(Ht location)
        {
            return ChartboostSDK.CBExternal.hasInterstitial(location);
        }

        public void ShowInterstitial(Ht location)
        {
            ChartboostSDK.CBExternal.showInterstitial(location);
        }

        public void CacheMoreApps(Ht location)
        {
            ChartboostSDK.CBExternal.cacheMoreApps(location);
        }

        public bool HasMoreApps(Ht location)
        {
            return ChartboostSDK.CBExternal.hasMoreApps(location);
        }

        public void ShowMoreApps(Ht location)
        {
            ChartboostSDK.CBExternal.showMoreApps(location);
        }

        public void Dispose()
        {
            App.Threading.SharedComponentPool.GetInstance().ReleaseByType<ChartboostSDK.Chartboost>();
            this._chartboost = null;
        }
    };
};
