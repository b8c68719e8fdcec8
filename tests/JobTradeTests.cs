using System.Collections.Generic;
using AnimationData;
using Commands;
using Handlers;
using Messages;
using Models;
using Nodes;
using UnityEngine;
using Xunit;
using static Tests.RunningGame;

namespace Tests
{
    /// <summary>The trading jobs on the running game: the market's offers, an object's trade
    /// menu and linking one object to another, each driven as the player does it.</summary>
    public class JobTradeTests
    {
        private const uint Coins = 6357;
        private const uint Gems = 13;
        private const uint Wheat = 20001;

        /// <summary>Market offers (job 12): a tap on the market sends a PlaceholderController
        /// through the view (InteractionNodeSet.TargetSelectAction), which opens the offers. Buy
        /// on an offer hands over its goods (wheat) and is paid for them; the market opened again,
        /// its close hides the window.</summary>
        [Fact]
        public void BuyingAMarketOfferHandsOverItsGoodsForPayAndTheCloseHidesIt()
        {
            Hub.Bus().A(new FetchRecordsCommand { StartIndex = Wheat, Step = 1000, AutoRelease = true });
            OpenMarket();
            long wheat = Amount(Wheat);
            long pay = Amount(Coins) + Amount(Gems);

            Tap("Buy");

            Assert.True(Amount(Wheat) < wheat);
            Assert.True(Amount(Coins) + Amount(Gems) > pay);

            OpenMarket();
            Tap("MarketClose");
            Assert.True(RunningGame.RunUntil(() => GameObject.Find("tyMarketDialogueId(Clone)") == null, 5));
        }

        /// <summary>Trade menus (job 13): a finger put down on a decoration's view and lifted (the
        /// map's input hands the picked object to the world presenter) sends its part to the
        /// action dispatcher
        /// (DefaultNodeSet.SendGameEventAction), which finds the object's action (24002, tending
        /// a flower bed for a gem) and, the player affording it, opens the trade menu. Its
        /// confirm sends the action to the object, which takes it: the gem is paid and the wheat
        /// given; the menu closes.</summary>
        [Fact]
        public void AnObjectsTradeMenuTakesItsActionOnTheObject()
        {
            MapItem bed = Place(24001);
            long gems = Amount(Gems);
            long wheat = Amount(Wheat);

            TapOn(bed);
            Tap("TradeConfirm");

            Assert.Equal(gems - 1, Amount(Gems));
            Assert.Equal(wheat + 2, Amount(Wheat));
            Assert.True(RunningGame.RunUntil(() => GameObject.Find("TradeConfirm") == null, 5));
        }

        /// <summary>Linking (job 9, second half): the panel's link (PanelHost.ShowSpecialPopup)
        /// sends a ConnectRequest for a Connection unit (24003, linking a flower for a gem): the
        /// unit, the panel's object and the node of that object's tree that holds the unit
        /// (FindOwner; a lone flower holds it itself). The cache stores it: the unit is paid for and
        /// the object is linked to that node.</summary>
        [Fact]
        public void LinkingAFlowerPaysForTheLinkAndLinksItToItsHolder()
        {
            TimedNode flower = (TimedNode)Place(22002);
            Unit link = Offer(24003);
            Assert.Equal(Core.ShortcutKey.Connection, link.GetBonus().Category);
            TimedNode holder = flower.FindOwner(link.GetBonus());
            long gems = Amount(Gems);

            Hub.Bus().A(new ConnectRequest { source = link, primaryTarget = holder, secondaryTarget = flower });

            Assert.Equal(gems - 1, Amount(Gems));
            Assert.Same(holder, flower.GetEndTime());
        }

        private static void OpenMarket()
        {
            ((Logging.Dispatcher)Hub.GetObservers()).A(new App.Scenes.PlaceholderController());
            RunningGame.Frames(2);
        }
    }
}
