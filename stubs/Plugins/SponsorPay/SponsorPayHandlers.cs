// Stands in for the SponsorPay plugin's callback delegates, one for each event of
// SponsorPayPlugin.
namespace SponsorPay
{
    public delegate void DeltaOfCoinsResponseReceivedHandler(double deltaOfCoins, string transactionId);
    public delegate void ErrorHandler(RequestError error);
    public delegate void NativeExceptionHandler(string message);
    public delegate void OfferWallResultHandler(string message);
    public delegate void InterstitialRequestResponseReceivedHandler(bool offersAvailable);
    public delegate void InterstitialRequestErrorReceivedHandler(string message);
    public delegate void InterstitialStatusCloseHandler(string closeReason);
    public delegate void InterstitialStatusErrorHandler(string message);
    public delegate void BrandEngageRequestErrorReceivedHandler(string message);
    public delegate void BrandEngageRequestResponseReceivedHandler(bool offersAvailable);
    public delegate void BrandEngageResultHandler(string status);
}
