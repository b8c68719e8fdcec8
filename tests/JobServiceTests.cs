using System;
using System.IO;
using System.Linq;
using App.Scenery;
using App.Threading;
using Archive;
using Core;
using Messages;
using Sessions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player's jobs that lean on the platform and the game server (jobs.md 24-30),
    /// run in the started game.</summary>
    public class JobServiceTests
    {
        /// <summary>The currency of type 13 ("gems" in the static data), which the server's grants
        /// and the offer walls credit.</summary>
        private const uint Currency = 13u;

        private static ItemTracker Tracker
        {
            get { return (ItemTracker)RunningGame.Hub.GetServices().A(ItemTracker.TypeName); }
        }

        /// <summary>24: the game goes to the background and comes back (the engine's focus loss,
        /// which GameHost hands on, as the device's home button makes it), which saves; the next start reads that save back through the same archive
        /// and session requests as the load sequence.</summary>
        [Fact]
        public void ASaveWrittenOnPauseIsReadByTheNextStart()
        {
            Assert.True(RunningGame.Loader.IsActive());
            string folder = Path.Combine(RunningGame.DataPath, Text2.Messages2.qW());
            DateTime paused = DateTime.UtcNow.AddSeconds(-1);
            long before = Tracker.GetClip().Pages().Store(Currency);

            Engine.Focus(false);
            Engine.Focus(true);
            RunningGame.Frames(2);

            Assert.Contains(Directory.GetFiles(folder), file => File.GetLastWriteTimeUtc(file) >= paused);

            // The next start, as GameLoaderBrick.ConfigureModules builds its save modules (on the
            // static data the game loaded).
            ObjectContext state = new ObjectContext(Tracker.GetClip().Store);
            SaveModules.Load(state, new ArchiveOptions(RunningGame.Loader.AppVersion.Value), RunningGame.DataPath);

            Assert.Equal(before, state.Pages().Store(Currency));
        }

        /// <summary>25: the shop's tap on a store product (a TextEntry; ButtonAction.Info, as the
        /// shop's views send it to their slot's rules) goes ApplyAction → ReleaseRequest. The
        /// config names no store, so no StateSynchronizer takes the request: the purchase ends
        /// there, and nothing is bought or granted.</summary>
        [Fact]
        public void AStoreProductTappedInTheShopEndsWithoutAStore()
        {
            Assert.True(RunningGame.Loader.IsActive());
            string release = App.Actions.EventKey<Commands.ReleaseRequest>.BCc;
            Assert.False(RunningGame.Hub.A().HasSubscribers(release));
            Models.Slot shop = Tracker.GetClip().Store.Section11().FindByCategory(ShortcutKey.Production).First();
            TextEntry product = new TextEntry { Text = "gems_100", Title = "100 gems", Weight = 0.99f };
            ReleaseProbe probe = new ReleaseProbe();
            RunningGame.Hub.A().RegisterHandler(release, probe);
            try
            {
                RunningGame.Hub.GetObservers().Publish(new App.Scenes.RewardUpdateMessage { Reward = shop, Kind = Game2.ButtonAction.Info, Key = string.Empty, Arguments = new object[] { product } });
                // The game's mediators take their messages on the next update.
                Assert.True(RunningGame.RunUntil(() => probe.Record != null, 5));
            }
            finally
            {
                RunningGame.Hub.A().Unregister(release);
            }

            Assert.Same(product, probe.Record);
        }

        /// <summary>Stands where a store's session would take the shop's purchase request.</summary>
        private sealed class ReleaseProbe : CommandHandler
        {
            public TextEntry Record;

            public override void A(IRequest request)
            {
                Record = ((Commands.ReleaseRequest)request).Record;
            }
        }

        /// <summary>29: a poll's answer, the SelectionMessage(PollEvent) that PollFeedbackHandler and
        /// RatingPollFeature send, goes from the game's hub through the account session's event
        /// queue to the server, which keeps it under the PollEvent's path. (The polls themselves
        /// are off in the config.)</summary>
        [Fact]
        public void APollAnswerReachesTheServer()
        {
            Assert.True(RunningGame.Loader.IsActive());
            string path = new PollEvent().GetName();
            int kept = TestServer.Server.GetEvents(path).Count;

            RunningGame.Hub.A().A((IRequest)new SelectionMessage { Selection = new PollEvent { PollId = "poll", Selection = 2, Message = "answer" } });

            Assert.True(RunningGame.RunUntil(() => TestServer.Server.GetEvents(path).Count > kept, 10));
            Assert.Contains("answer", TestServer.Server.GetEvents(path).Last());
        }

        /// <summary>30: another player redeems this player's share code, so the server holds a
        /// grant due for this player; the game's polling (every 300 s of its update ticker, from
        /// the ScaleMessage the load sends) brings it to TryLockCommand, and the currency it grants arrives.</summary>
        [Fact]
        public void AGrantTheServerHoldsArrivesWithThePolling()
        {
            Assert.True(RunningGame.Loader.IsActive());
            string code = null;
            RunningGame.Hub.A().A((IRequest)new ReadStateMessage { Callback = (status, value) => code = value });
            Assert.False(string.IsNullOrEmpty(code));

            Logging.Host friendHub = new Logging.Host(null, null, null);
            AccountSession friend = new AccountSession(friendHub, ItemTracker.TypeName, null, null, new Uri("http://127.0.0.1:" + TestServer.Port + "/"), "local", new ClientSettings { Host = "1.0", Port = 1 }, "en", "friend");
            bool? activated = null;
            friendHub.A().A((IRequest)new FlagMessage { Callback = result => activated = result });
            Assert.True(activated);
            long before = Tracker.GetClip().Pages().Store(Currency);
            try
            {
                friendHub.A().A((IRequest)new NameMessage { Text = code });

                // The friend's redemption is on its way: 300 s of the ticker pass until the grant is in.
                Assert.True(RunningGame.RunUntil(() =>
                {
                    RunningGame.Loader.UpdateTicker.Write(300f);
                    return Tracker.GetClip().Pages().Store(Currency) > before;
                }, 10));
            }
            finally
            {
                friend.Dispose();
            }
        }
    }
}
