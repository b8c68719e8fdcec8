using Commands;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The trading jobs on the running game: the market's offers, an object's trade
    /// menu and linking one object to another, each driven as the player does it.</summary>
    public class JobTradeTests
    {
        private const uint Coins = 6357;
        private const uint Gems = 13;
        private const uint Wheat = 20001;

        private static Logging.Host Hub
        {
            get { return RunningGame.Hub; }
        }

        private static Configuration.TrackerBase Tracker
        {
            get { return (Configuration.TrackerBase)Hub.Services().A<App.Actions.ContactPresenter>(); }
        }

        private static long Amount(uint id)
        {
            return Tracker.Context().Pages().Store(id);
        }

        /// <summary>Market offers (job 12): a tap on the market sends a PlaceholderController
        /// through the view (InteractionNodeSet.TargetSelectAction), which opens the offers. An
        /// offer row's buttons are armed when its goods are refreshed into the open dialogue, as
        /// when the player taps the market again. Buy on an offer hands over its goods (wheat)
        /// and is paid for them.</summary>
        [Fact]
        public void BuyingAMarketOfferHandsOverItsGoodsForPay()
        {
            Hub.Bus().A(new FetchRecordsCommand { StartIndex = Wheat, Step = 1000, AutoRelease = true });
            OpenMarket();
            Tap("MarketClose");
            OpenMarket();
            long wheat = Amount(Wheat);
            long pay = Amount(Coins) + Amount(Gems);

            Tap("Buy");

            Assert.True(Amount(Wheat) < wheat);
            Assert.True(Amount(Coins) + Amount(Gems) > pay);
        }

        private static void OpenMarket()
        {
            ((Logging.Dispatcher)Hub.GetObservers()).A(new App.Scenes.PlaceholderController());
            RunningGame.Frames(2);
        }

        /// <summary>A tap on the shown object of that name, as NGUI's camera sends it.</summary>
        private static void Tap(string name)
        {
            GameObject target = null;
            Assert.True(RunningGame.RunUntil(() => (target = GameObject.Find(name)) != null, 10), name + " is not shown");
            target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            // A button's event reaches its dialogue at the end of the frame.
            RunningGame.Frames(2);
        }
    }
}
