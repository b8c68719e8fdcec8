// Stands in for the SponsorPay plugin (offer wall, coins, Brand Engage videos, interstitials).
// There is no offer or ad here: a launched offer wall is written as "Offer wall" on standard
// output and shows no offer, the other calls show nothing, and no event ever fires, so nothing is
// rewarded.
namespace SponsorPay
{
    public class SponsorPayPlugin
    {
        public event DeltaOfCoinsResponseReceivedHandler OnDeltaOfCoinsReceived;
        public event ErrorHandler OnDeltaOfCoinsRequestFailed;
        public event NativeExceptionHandler OnNativeExceptionReceived;
        public event OfferWallResultHandler OnOfferWallResultReceived;
        public event InterstitialRequestResponseReceivedHandler OnInterstitialRequestResponseReceived;
        public event InterstitialRequestErrorReceivedHandler OnInterstitialRequestErrorReceived;
        public event InterstitialStatusCloseHandler OnInterstitialStatusCloseReceived;
        public event InterstitialStatusErrorHandler OnInterstitialStatusErrorReceived;
        public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
        public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
        public event BrandEngageResultHandler OnBrandEngageResultReceived;

        public void Start(string appId, string userId, string securityToken)
        {
        }

        public void LaunchOfferWall(string currencyName)
        {
            System.Console.WriteLine("Offer wall");
        }

        public void RequestNewCoins(string currencyId)
        {
        }

        public void StartBrandEngage()
        {
        }

        public void RequestBrandEngageOffers(string currencyName, bool queryVCS)
        {
        }

        public void RequestInterstitialAds(string placementId)
        {
        }

        public void ShowInterstitialAd()
        {
        }

        public void ShowVCSNotifications(bool showNotification)
        {
        }

        public void ShowBrandEngageRewardNotification(bool showNotification)
        {
        }
    }
}
