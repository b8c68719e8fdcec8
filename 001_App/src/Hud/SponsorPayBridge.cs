/*
 * Bridges the SponsorPay plugin to C# events and guarded calls. The constructor requests the
 * pooled SponsorPayPluginMonoBehaviour, takes the static PluginInstance, and stores the app id,
 * user id and security token that Start later hands to the plugin. Plugin events are subscribed
 * only on Android and iOS and are relayed through the Handle and Raise methods. Each relay
 * forwards only while a plugin reference is held and someone has subscribed. Dispose removes the
 * subscriptions under the same platform check and then releases the pooled component.
 */
using System;

namespace Hud
{
    public sealed class SponsorPayBridge : IDisposable
    {
        /// <summary>
        /// This is the only event using the EventHandler pattern, with this bridge as sender; the
        /// other events pass raw values.
        /// </summary>
        public event EventHandler<DeltaOfCoinsEventArgs> DeltaOfCoinsReceived;
        public event Action<string> OfferWallResultReceived;
        public event Action<string> BrandEngageRequestFailed;
        public event Action<bool> InterstitialClosed;
        public event Action<string> InterstitialError;
        public event Action<bool> BrandEngageCompleted;
        public event Action<string> BrandEngageError;
        public event Action<string> InterstitialStatusError;
        public event Action<string> NativeError;

        /// <summary>
        /// Read once from the static PluginInstance. It may be null, which is why every method
        /// checks it.
        /// </summary>
        private readonly SponsorPay.SponsorPayPlugin _plugin;
        private readonly string _appId;
        private readonly string _userId;
        private readonly string _securityToken;

        public SponsorPayBridge(string appId, string userId, string securityToken)
        {
            // The returned component is discarded; only the pool request and the static
            // PluginInstance read after it are used.
            App.Threading.SharedComponentPool.GetInstance().GetComponent<SponsorPayPluginMonoBehaviour>();
            this._plugin = SponsorPayPluginMonoBehaviour.PluginInstance;
            this._appId = appId;
            this._userId = userId;
            this._securityToken = securityToken;

            // On other platforms no handler is attached, so none of the events fire, though the
            // outgoing calls still reach the plugin when it is non-null.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                this._plugin.OnDeltaOfCoinsReceived += new SponsorPay.DeltaOfCoinsResponseReceivedHandler(this.HandleDeltaOfCoins);
                this._plugin.OnDeltaOfCoinsRequestFailed += new SponsorPay.ErrorHandler(this.HandleDeltaOfCoinsRequestFailed);
                this._plugin.OnNativeExceptionReceived += new SponsorPay.NativeExceptionHandler(this.HandleNativeException);
                this._plugin.OnOfferWallResultReceived += new SponsorPay.OfferWallResultHandler(this.RaiseOfferWallResult);
                this._plugin.OnInterstitialRequestResponseReceived += new SponsorPay.InterstitialRequestResponseReceivedHandler(this.RaiseBrandEngageCompleted);
                this._plugin.OnInterstitialRequestErrorReceived += new SponsorPay.InterstitialRequestErrorReceivedHandler(this.RaiseBrandEngageError);
                this._plugin.OnInterstitialStatusCloseReceived += new SponsorPay.InterstitialStatusCloseHandler(this.RaiseInterstitialStatusError);
                this._plugin.OnInterstitialStatusErrorReceived += new SponsorPay.InterstitialStatusErrorHandler(this.RaiseNativeError);
                this._plugin.OnBrandEngageRequestErrorReceived += new SponsorPay.BrandEngageRequestErrorReceivedHandler(this.HandleBrandEngageRequestError);
                this._plugin.OnBrandEngageRequestResponseReceived += new SponsorPay.BrandEngageRequestResponseReceivedHandler(this.RaiseInterstitialClosed);
                this._plugin.OnBrandEngageResultReceived += new SponsorPay.BrandEngageResultHandler(this.RaiseInterstitialError);
            }
        }

        public void Dispose()
        {
            // This check must match the constructor's, so that removal mirrors exactly the
            // subscriptions that were made.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                this._plugin.OnDeltaOfCoinsReceived -= new SponsorPay.DeltaOfCoinsResponseReceivedHandler(this.HandleDeltaOfCoins);
                this._plugin.OnDeltaOfCoinsRequestFailed -= new SponsorPay.ErrorHandler(this.HandleDeltaOfCoinsRequestFailed);
                this._plugin.OnNativeExceptionReceived -= new SponsorPay.NativeExceptionHandler(this.HandleNativeException);
                this._plugin.OnOfferWallResultReceived -= new SponsorPay.OfferWallResultHandler(this.RaiseOfferWallResult);
                this._plugin.OnInterstitialRequestResponseReceived -= new SponsorPay.InterstitialRequestResponseReceivedHandler(this.RaiseBrandEngageCompleted);
                this._plugin.OnInterstitialRequestErrorReceived -= new SponsorPay.InterstitialRequestErrorReceivedHandler(this.RaiseBrandEngageError);
                this._plugin.OnInterstitialStatusCloseReceived -= new SponsorPay.InterstitialStatusCloseHandler(this.RaiseInterstitialStatusError);
                this._plugin.OnInterstitialStatusErrorReceived -= new SponsorPay.InterstitialStatusErrorHandler(this.RaiseNativeError);
                this._plugin.OnBrandEngageRequestErrorReceived -= new SponsorPay.BrandEngageRequestErrorReceivedHandler(this.HandleBrandEngageRequestError);
                this._plugin.OnBrandEngageRequestResponseReceived -= new SponsorPay.BrandEngageRequestResponseReceivedHandler(this.RaiseInterstitialClosed);
                this._plugin.OnBrandEngageResultReceived -= new SponsorPay.BrandEngageResultHandler(this.RaiseInterstitialError);
            }

            // The pooled component is released on every platform, after unsubscribing.
            App.Threading.SharedComponentPool.GetInstance().ReleaseByType<SponsorPayPluginMonoBehaviour>();
        }

        /// <summary>
        /// Sends the credentials captured in the constructor. Every public call here does nothing
        /// when PluginInstance was null.
        /// </summary>
        public void Start()
        {
            if (this._plugin != null)
            {
                this._plugin.Start(this._appId, this._userId, this._securityToken);
            }
        }

        /// <summary>
        /// A null currencyName is passed straight to the plugin.
        /// </summary>
        public void ShowOfferWall(string currencyName = null)
        {
            if (this._plugin != null)
            {
                this._plugin.LaunchOfferWall(currencyName);
            }
        }

        /// <summary>
        /// Nothing is returned; a delta reported by the plugin reaches callers through
        /// DeltaOfCoinsReceived.
        /// </summary>
        public void RequestCoinDelta(string currencyId = null)
        {
            if (this._plugin != null)
            {
                this._plugin.RequestNewCoins(currencyId);
            }
        }

        private void HandleDeltaOfCoins(double amount, string currency)
        {
            // The amount and currency are wrapped in DeltaOfCoinsEventArgs, with this bridge as
            // sender.
            if (this._plugin != null && this.DeltaOfCoinsReceived != null)
            {
                this.DeltaOfCoinsReceived(this, new DeltaOfCoinsEventArgs(amount, currency));
            }
        }

        private void HandleDeltaOfCoinsRequestFailed(SponsorPay.RequestError error)
        {
        }

        public void BeginBrandEngage()
        {
            if (this._plugin != null)
            {
                this._plugin.StartBrandEngage();
            }
        }

        public void RequestBrandEngageOffers(string currencyName, bool queryVcs)
        {
            if (this._plugin != null)
            {
                this._plugin.RequestBrandEngageOffers(currencyName, queryVcs);
            }
        }

        private void HandleBrandEngageRequestError(string message)
        {
            if (this._plugin != null && this.BrandEngageRequestFailed != null)
            {
                this.BrandEngageRequestFailed(message);
            }
        }

        /// <summary>
        /// This method is public as well as subscribed, so callers can raise InterstitialClosed
        /// themselves; the same plugin-and-subscriber guard applies.
        /// </summary>
        public void RaiseInterstitialClosed(bool value)
        {
            if (this._plugin != null && this.InterstitialClosed != null)
            {
                this.InterstitialClosed(value);
            }
        }

        public void RaiseInterstitialError(string message)
        {
            if (this._plugin != null && this.InterstitialError != null)
            {
                this.InterstitialError(message);
            }
        }

        /// <summary>
        /// placementId defaults to null and is forwarded as it is.
        /// </summary>
        public void LoadInterstitialAd(string placementId = null)
        {
            if (this._plugin != null)
            {
                this._plugin.RequestInterstitialAds(placementId);
            }
        }

        public void ShowInterstitial()
        {
            if (this._plugin != null)
            {
                this._plugin.ShowInterstitialAd();
            }
        }

        /// <summary>
        /// The plugin's bool is carried to subscribers unchanged.
        /// </summary>
        public void RaiseBrandEngageCompleted(bool value)
        {
            if (this._plugin != null && this.BrandEngageCompleted != null)
            {
                this.BrandEngageCompleted(value);
            }
        }

        public void RaiseBrandEngageError(string message)
        {
            if (this._plugin != null && this.BrandEngageError != null)
            {
                this.BrandEngageError(message);
            }
        }

        public void RaiseInterstitialStatusError(string message)
        {
            if (this._plugin != null && this.InterstitialStatusError != null)
            {
                this.InterstitialStatusError(message);
            }
        }

        public void RaiseNativeError(string message)
        {
            if (this._plugin != null && this.NativeError != null)
            {
                this.NativeError(message);
            }
        }

        /// <summary>
        /// These two toggles only pass the flag to the plugin; nothing is stored here.
        /// </summary>
        public void ShowBrandEngageReward(bool show)
        {
            if (this._plugin != null)
            {
                this._plugin.ShowBrandEngageRewardNotification(show);
            }
        }

        public void ShowVcsNotifications(bool show)
        {
            if (this._plugin != null)
            {
                this._plugin.ShowVCSNotifications(show);
            }
        }

        /// <summary>
        /// The result string is forwarded raw, and subscribers interpret it.
        /// </summary>
        public void RaiseOfferWallResult(string result)
        {
            if (this._plugin != null && this.OfferWallResultReceived != null)
            {
                this.OfferWallResultReceived(result);
            }
        }

        public void OnDebugMessage(string message)
        {
        }

        /// <summary>
        /// Native exceptions are logged as errors rather than raised as an event, and they are
        /// logged even when there are no subscribers.
        /// </summary>
        private void HandleNativeException(string message)
        {
            Log.Error(Text2.Messages2.jg(), message, new object[0]);
        }

        /// <summary>
        /// Immutable carrier for the amount and currency reported by the plugin. The amount is a
        /// double, so fractional deltas are kept.
        /// </summary>
        public class DeltaOfCoinsEventArgs : EventArgs
        {
            private readonly double _amount;
            private readonly string _currency;

            public DeltaOfCoinsEventArgs(double amount, string currency)
            {
                this._amount = amount;
                this._currency = currency;
            }

            public double GetAmount()
            {
                return this._amount;
            }

            public string GetCurrency()
            {
                return this._currency;
            }
        }

        /// <summary>
        /// Named string values for offer wall status results.
        /// </summary>
        public static class OfferWallStatus
        {
            public const string CloseFinished = "CLOSE_FINISHED";
            public const string CloseAborted = "CLOSE_ABORTED";
            public const string Error = "ERROR";
        }
    };
};
