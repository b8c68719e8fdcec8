using System.Collections.Generic;
using System.Linq;
using App.Actions;
using App.Threading;
using Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player's jobs of guidance: the tutorial's hints and the feature popups, each
    /// from the started game as the player meets them.</summary>
    public class JobGuidanceTests
    {
        private const uint RewardClaimOffer = 5408;

        /// <summary>Feature popups (job 32): the FeatureHub's reward-claim popup (DialogTrigger) is
        /// up from the start, as its link's requirements hold and nothing is claimed yet. Its
        /// claim closes it and takes the player to the reward in the shop: the shop's rules list
        /// the reward's offer.</summary>
        [Fact]
        public void TheRewardClaimPopupClosesOnItsClaimAndTheShopListsTheReward()
        {
            int listed = ShopListings.Of(RewardClaimOffer);

            Tap("RewardClaim");
            Assert.Null(GameObject.Find("RewardClaim"));
            Assert.True(RunningGame.RunUntil(() => ShopListings.Of(RewardClaimOffer) == listed + 1, 5));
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

        /// <summary>The shop's listings (the offers the shop's rules have made units of), as a
        /// mediator receives them. One instance: the registry keeps one per name (so the name
        /// differs from the other test classes' listeners).</summary>
        private sealed class ShopListings : Nodes.ViewMediator<ShopListings>
        {
            private static readonly ShopListings instance = new ShopListings();
            private readonly List<Archive.ItemBatchMessage> listings = new List<Archive.ItemBatchMessage>();

            static ShopListings()
            {
                RunningGame.Hub.GetObservers().Attach(instance, new[] { EventKey<Archive.ItemBatchMessage>.BCc });
            }

            public override void HandleMessage(IMessage message)
            {
                listings.Add((Archive.ItemBatchMessage)message);
            }

            /// <summary>How many listings held the offer of that id.</summary>
            public static int Of(uint offer)
            {
                return instance.listings.Count(batch => batch.items.Any(unit => ((ModelEntity)unit.GetBonus()).Id == offer));
            }
        }
    }
}
