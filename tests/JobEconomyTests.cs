using System.Collections.Generic;
using System.Linq;
using Handlers;
using Nodes;
using UnityEngine;
using Xunit;
using static Tests.RunningGame;

namespace Tests
{
    /// <summary>The economy jobs on the running game: collect-all, an object's panel and
    /// upgrading, speeding up and achievements. Objects are bought with the offers the shop
    /// sends (ItemRequest, then PlaceManyRequest as tasks place them); a finger taps them on the
    /// map, and the HUD's and the panels' buttons are pressed.</summary>
    public class JobEconomyTests
    {
        private const uint Coins = 6357;
        private const uint Gems = 13;

        private static List<QuantifiedNode> OnMap()
        {
            return new List<QuantifiedNode>(((NodeGroup2)Map).GetKind());
        }

        [Fact]
        public void TheHudsCollectAllHarvestsEveryGrownObject()
        {
            MapItem first = Place(22002);
            MapItem second = Place(22002);
            Assert.True(RunningGame.RunUntil(() => first.GetNode() == Core.ErrorCode.io && second.GetNode() == Core.ErrorCode.io, 10));
            long coins = Amount(Coins);

            RunningGame.Tap("CollectAll");

            Assert.Equal(Core.ErrorCode.ip, first.GetNode());
            Assert.Equal(Core.ErrorCode.ip, second.GetNode());
            Assert.True(Amount(Coins) >= coins + 40);
        }

        /// <summary>Speeding up (job 8): a finger on a hen under construction (the state
        /// UnderConstruction, the rules' Basic) opens its countdown panel (kind Ut), whose speed-up
        /// button takes the hen's speed-up offer (a gem) and ends the construction.</summary>
        [Fact]
        public void ASpeedUpFromAnObjectsPanelEndsItsConstruction()
        {
            MapItem hen = Place(25002);
            Assert.Equal(Core.ErrorCode.UnderConstruction, hen.GetNode());
            TapOn(hen);
            long gems = Amount(Gems);
            RunningGame.Tap("SpeedUp");

            Assert.Equal(gems - 1, Amount(Gems));
            Assert.True(RunningGame.RunUntil(() => hen.GetNode() == Core.ErrorCode.Idle, 5));
        }
    
        /// <summary>An object's panel (job 6) and upgrading (job 9): a finger put down on a
        /// workshop's view and lifted (the map's input picks the view under it and hands its
        /// object to the world presenter) opens its panel, whose close button closes it; the panel
        /// gives its upgrade button the workshop's upgrade (21014, to the second workshop for 5
        /// coins), which pays for it and puts the second workshop in the workshop's place.</summary>
        [Fact]
        public void AWorkshopsPanelUpgradesItForPay()
        {
            UpgradeFromItsPanel(Place(21013), 21004u);
        }

        /// <summary>An idle object's panel (job 6, the kind UV that the rules of a barn,
        /// PatrolNodeSet, and of a hen, FeedNodeSet, open with a tap): it gives its upgrade button
        /// the object's upgrade (21019, 25005: 5 coins each), which pays for it and puts the
        /// object's second level in its place, also where that one is built at once; its close
        /// button closes it.</summary>
        [Fact]
        public void AnIdleBarnsOrHensPanelUpgradesItForPay()
        {
            UpgradeFromItsPanel(Place(21017), 21006u);

            MapItem hen = Place(25002);
            TapOn(hen);
            RunningGame.Tap("SpeedUp");
            Assert.True(RunningGame.RunUntil(() => hen.GetNode() == Core.ErrorCode.Idle, 5));
            UpgradeFromItsPanel(hen, 25006u);
        }

        /// <summary>Opens the object's panel and closes it, then opens it again, presses its
        /// upgrade button and closes it; the object of the given id is then in its place, and 5
        /// coins are paid.</summary>
        private static void UpgradeFromItsPanel(MapItem item, uint upgradedId)
        {
            TapOn(item);
            RunningGame.Tap("PanelClose");
            Assert.Null(GameObject.Find("Upgrade"));
            TapOn(item);
            long coins = Amount(Coins);
            RunningGame.Tap("Upgrade");
            RunningGame.Tap("PanelClose");

            Assert.DoesNotContain(item, OnMap());
            MapItem upgraded = (MapItem)OnMap().Find(node => node is MapItem && ((MapItem)node).GetX() == item.GetX() && ((MapItem)node).GetY() == item.GetY());
            Assert.Equal(upgradedId, ((Core.ModelEntity)upgraded.GetFootprint()).Id);
            View(upgraded);
            Assert.Equal(coins - 5, Amount(Coins));
        }
    
        /// <summary>Achievements (job 16): the HUD's button opens the achievements window (Ur), a
        /// row for each achievement in the order of its score, from the finished row template
        /// when its thresholds are reached (22031, coins at least 1) and from the unfinished one
        /// when they are not (22033, a million gems); its close button closes it.</summary>
        [Fact]
        public void TheHudsAchievementsButtonShowsFinishedAndUnfinishedAchievements()
        {
            RunningGame.Tap("Achievements");
            DialogueAchievementItem[] rows = null;
            Assert.True(RunningGame.RunUntil(() => (rows = Object.FindObjectsOfType(typeof(DialogueAchievementItem)).Cast<DialogueAchievementItem>().ToArray()).Length == 2, 10));
            Assert.Null(rows[0].GetComponentInChildren<UIProgressBar>());
            Assert.NotNull(rows[1].GetComponentInChildren<UIProgressBar>());

            RunningGame.Tap("AchievementsClose");
            Assert.True(RunningGame.RunUntil(() => Object.FindObjectsOfType(typeof(DialogueAchievements)).Length == 0, 5));
        }
    }
}
