using System.Collections.Generic;
using System.Linq;
using App.Actions;
using App.Threading;
using Core;
using Nodes;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player's jobs of guidance: the tutorial's steps and hints and the feature
    /// popups, each from the started game as the player meets them.</summary>
    public class JobGuidanceTests
    {
        private const uint RewardClaimOffer = 5408;
        private const uint Market = 5185;

        /// <summary>Tutorial and hints (job 32). The FeatureHub's reward-claim popup
        /// (DialogTrigger) is up from the start; its claim closes it and takes the player to the
        /// reward in the shop, whose rules list the reward's offer. Taking it (the shop's buy, an
        /// ItemQueryRequest) grants a certificate, so the certificate quest (5179, which requires
        /// one) starts: the TutorialManager makes that quest's step current, and the step
        /// (CertificateStep) shows its four hints at the market.</summary>
        [Fact]
        public void TheRewardClaimLeadsToTheShopAndItsRewardStartsATutorialStepWithHints()
        {
            int hints = GuidanceListener.HintsAt(Market);
            Assert.True(RunningGame.RunUntil(() => Shown("RewardClaim") > 0, 10));
            int popups = Shown("RewardClaim");
            RunningGame.Tap("RewardClaim");
            Assert.Equal(popups - 1, Shown("RewardClaim"));
            Unit reward = null;
            Assert.True(RunningGame.RunUntil(() => (reward = GuidanceListener.Listed(RewardClaimOffer)) != null, 5));

            RunningGame.Hub.Bus().A(new Commands.ItemQueryRequest { Item = reward });
            Assert.True(RunningGame.RunUntil(() => GuidanceListener.HintsAt(Market) == hints + 4, 5));
            RunningGame.Tap("ShopClose");
        }

        /// <summary>How many objects of that name are shown. (Each refresh of the game's context
        /// has the reward claim open another popup without closing the one before.)</summary>
        private static int Shown(string name)
        {
            return Object.FindObjectsOfType(typeof(Transform)).Count(shown => shown.name == name);
        }

        /// <summary>The shop's listings and the hints shown on the map, as a mediator receives
        /// them. One instance: the registry keeps one per name (so the name differs from the other
        /// test classes' listeners).</summary>
        private sealed class GuidanceListener : ViewMediator<GuidanceListener>
        {
            private static readonly GuidanceListener instance = new GuidanceListener();
            private readonly List<IMessage> messages = new List<IMessage>();

            static GuidanceListener()
            {
                RunningGame.Hub.GetObservers().Attach(instance, new[]
                {
                    EventKey<Archive.ItemBatchMessage>.BCc,
                    EventKey<App.Views.PlaceDataMessage>.BCc
                });
            }

            public override void HandleMessage(IMessage message)
            {
                messages.Add(message);
            }

            /// <summary>The last unit listed for the offer of that id, if any.</summary>
            public static Unit Listed(uint offer)
            {
                return instance.messages.OfType<Archive.ItemBatchMessage>().SelectMany(batch => batch.items)
                    .LastOrDefault(unit => ((ModelEntity)unit.GetBonus()).Id == offer);
            }

            /// <summary>How many hints were shown on the map's (first) object of that definition.</summary>
            public static int HintsAt(uint definition)
            {
                Configuration.TrackerBase tracker = (Configuration.TrackerBase)RunningGame.Hub.Services().A<ContactPresenter>();
                MapItem item = tracker.Context().Labels().GetByHandle(definition);
                return instance.messages.OfType<App.Views.PlaceDataMessage>().Count(hint => hint.Location == item);
            }
        }
    }
}
