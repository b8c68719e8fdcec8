namespace Nodes
{
    using Archive;

    /// <summary>
    /// Revenue tracking through its plugin, keyed by the app token. Start and Stop follow the
    /// application's resume and pause.
    /// </summary>
    public sealed class IPriceDisplay
    {
        private readonly string appToken;

        public IPriceDisplay(string appToken)
        {
            this.appToken = appToken;
        }

        public void Start()
        {
            PriceDisplayBinding.Start(this.appToken);
        }

        public void Stop()
        {
            PriceDisplayBinding.Stop();
        }

        public void Report(string eventToken)
        {
            PriceDisplayBinding.TrackEvent(eventToken);
        }

        /// <summary>
        /// Sends the purchase's amount under the product's display id. The plugin takes no tier,
        /// so the tier is not sent.
        /// </summary>
        public void A(PriceTier tier, string displayId, double amount)
        {
            PriceDisplayBinding.TrackRevenue(displayId, amount);
        }
    }
}
