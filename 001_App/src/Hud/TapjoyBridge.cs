/*
 * Connects to Tapjoy and relays tap point balance and spend results as events. On Android the
 * constructor takes the pooled TapjoyPlugin and subscribes private handlers to its callbacks; on
 * other platforms no plugin is held and no events fire. Connect, ShowOffers, RequestTapPoints and
 * SpendPoints call static TapjoyPlugin methods on every platform. Only the get and spend success
 * callbacks surface, as TapPointsReceived and TapPointsSpent. Dispose releases the pooled
 * component and, when a plugin was taken, removes the handlers.
 */
using System;

namespace Hud
{
    public sealed class TapjoyBridge : IDisposable
    {
        /// <summary>
        /// Both events use TapPointsEventArgs; its int is the value the plugin passed to the
        /// matching success callback.
        /// </summary>
        public event EventHandler<TapPointsEventArgs> TapPointsReceived;
        public event EventHandler<TapPointsEventArgs> TapPointsSpent;

        /// <summary>
        /// Null on every platform except Android; Dispose checks it before unsubscribing.
        /// </summary>
        private readonly TapjoyPlugin _plugin;
        private readonly string _appId;
        private readonly string _secretKey;

        public TapjoyBridge(string appId, string secretKey)
        {
            this._appId = appId;
            this._secretKey = secretKey;

            // Only Android requests the pooled component, though Dispose calls ReleaseByType on
            // every platform.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                this._plugin = App.Threading.SharedComponentPool.GetInstance().GetComponent<TapjoyPlugin>();
                // Each handler is attached with a fresh delegate. Dispose builds delegates from
                // the same methods, and C# treats those as equal for removal.
                this._plugin.connectCallSucceeded += new Action(this.OnConnectSucceeded);
                this._plugin.connectCallFailed += new Action(this.OnConnectFailed);
                this._plugin.getTapPointsSucceeded += new Action<int>(this.OnTapPointsReceived);
                this._plugin.getTapPointsFailed += new Action(this.OnTapPointsFailed);
                this._plugin.spendTapPointsSucceeded += new Action<int>(this.OnTapPointsSpent);
                this._plugin.spendTapPointsFailed += new Action(this.OnSpendFailed);
                this._plugin.awardTapPointsSucceeded += new Action(this.OnAwardSucceeded);
                this._plugin.awardTapPointsFailed += new Action(this.OnAwardFailed);
                this._plugin.tapPointsEarned += new Action<int>(this.OnTapPointsEarned);
                this._plugin.getFullScreenAdSucceeded += new Action(this.OnFullScreenAdSucceeded);
                this._plugin.getFullScreenAdFailed += new Action(this.OnFullScreenAdFailed);
                this._plugin.getDisplayAdSucceeded += new Action(this.OnDisplayAdSucceeded);
                this._plugin.getDisplayAdFailed += new Action(this.OnDisplayAdFailed);
                this._plugin.videoAdStarted += new Action(this.OnVideoAdStarted);
                this._plugin.videoAdFailed += new Action(this.OnVideoAdFailed);
                this._plugin.videoAdCompleted += new Action(this.OnVideoAdCompleted);
                this._plugin.viewOpened += new Action<FacebookIntegration.IY>(this.OnViewOpened);
                this._plugin.viewClosed += new Action<FacebookIntegration.IY>(this.OnViewClosed);
                this._plugin.showOffersFailed += new Action(this.OnShowOffersFailed);
            }
        }

        public void Dispose()
        {
            // Released before the handlers are removed, whatever the platform.
            App.Threading.SharedComponentPool.GetInstance().ReleaseByType<TapjoyPlugin>();

            if (this._plugin != null)
            {
                this._plugin.connectCallSucceeded -= new Action(this.OnConnectSucceeded);
                this._plugin.connectCallFailed -= new Action(this.OnConnectFailed);
                this._plugin.getTapPointsSucceeded -= new Action<int>(this.OnTapPointsReceived);
                this._plugin.getTapPointsFailed -= new Action(this.OnTapPointsFailed);
                this._plugin.spendTapPointsSucceeded -= new Action<int>(this.OnTapPointsSpent);
                this._plugin.spendTapPointsFailed -= new Action(this.OnSpendFailed);
                this._plugin.awardTapPointsSucceeded -= new Action(this.OnAwardSucceeded);
                this._plugin.awardTapPointsFailed -= new Action(this.OnAwardFailed);
                this._plugin.tapPointsEarned -= new Action<int>(this.OnTapPointsEarned);
                this._plugin.getFullScreenAdSucceeded -= new Action(this.OnFullScreenAdSucceeded);
                this._plugin.getFullScreenAdFailed -= new Action(this.OnFullScreenAdFailed);
                this._plugin.getDisplayAdSucceeded -= new Action(this.OnDisplayAdSucceeded);
                this._plugin.getDisplayAdFailed -= new Action(this.OnDisplayAdFailed);
                this._plugin.videoAdStarted -= new Action(this.OnVideoAdStarted);
                this._plugin.videoAdFailed -= new Action(this.OnVideoAdFailed);
                this._plugin.videoAdCompleted -= new Action(this.OnVideoAdCompleted);
                this._plugin.viewOpened -= new Action<FacebookIntegration.IY>(this.OnViewOpened);
                this._plugin.viewClosed -= new Action<FacebookIntegration.IY>(this.OnViewClosed);
                this._plugin.showOffersFailed -= new Action(this.OnShowOffersFailed);
            }

            // The class declares no finalizer, so this call follows the usual dispose pattern and
            // changes nothing else.
            GC.SuppressFinalize(this);
        }

        public void Connect()
        {
            // AttachCurrentThread lets the calling thread make JNI calls, so Connect can be called
            // from a thread the Java VM does not yet know.
            UnityEngine.AndroidJNI.AttachCurrentThread();
            TapjoyPlugin.RequestTapjoyConnect(this._appId, this._secretKey);
        }

        public void ShowOffers()
        {
            TapjoyPlugin.ShowOffers();
        }

        /// <summary>
        /// The balance is not returned; on success it arrives through TapPointsReceived.
        /// </summary>
        public void RequestTapPoints()
        {
            TapjoyPlugin.GetTapPoints();
        }

        /// <summary>
        /// On success, TapPointsSpent is raised with the int the plugin supplies.
        /// </summary>
        public void SpendPoints(int points)
        {
            TapjoyPlugin.SpendTapPoints(points);
        }

        private void OnConnectSucceeded()
        {
        }

        private void OnConnectFailed()
        {
        }

        /// <summary>
        /// Wraps the plugin's count in TapPointsEventArgs, with this bridge as sender; with no
        /// subscriber, nothing happens.
        /// </summary>
        private void OnTapPointsReceived(int points)
        {
            if (this.TapPointsReceived != null)
            {
                this.TapPointsReceived(this, new TapPointsEventArgs(points));
            }
        }

        private void OnTapPointsFailed()
        {
        }

        /// <summary>
        /// Same pattern as OnTapPointsReceived, for the spend callback.
        /// </summary>
        private void OnTapPointsSpent(int points)
        {
            if (this.TapPointsSpent != null)
            {
                this.TapPointsSpent(this, new TapPointsEventArgs(points));
            }
        }

        private void OnSpendFailed()
        {
        }

        private void OnAwardSucceeded()
        {
        }

        private void OnAwardFailed()
        {
        }

        private void OnTapPointsEarned(int points)
        {
        }

        private void OnFullScreenAdSucceeded()
        {
        }

        private void OnFullScreenAdFailed()
        {
        }

        private void OnDisplayAdSucceeded()
        {
        }

        private void OnDisplayAdFailed()
        {
        }

        private void OnVideoAdStarted()
        {
        }

        private void OnVideoAdFailed()
        {
        }

        private void OnVideoAdCompleted()
        {
        }

        private void OnViewOpened(FacebookIntegration.IY view)
        {
        }

        private void OnViewClosed(FacebookIntegration.IY view)
        {
        }

        private void OnShowOffersFailed()
        {
        }

        /// <summary>
        /// Immutable holder for the point count passed from the plugin callbacks.
        /// </summary>
        public class TapPointsEventArgs : EventArgs
        {
            private readonly int _points;

            public TapPointsEventArgs(int points)
            {
                this._points = points;
            }

            public int GetPoints()
            {
                return this._points;
            }
        }
    };
};
