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

        private const uint BuyExperience = 20609u;

        private const uint Level = 100u;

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

        /// <summary>25: the HUD's gems button opens the shop's gems category, whose store product
        /// (gems_100, an offer with a store label, which ItemProcessor leaves pending) the shop
        /// asks the store to price (ReleaseAllRequest → NamePublisher.PublishGroup → the Google
        /// store's LoadAll). The billing stand-in answers that billing is not supported, so the
        /// shop closes and the game's failure path (ExitNavigator) shows its dialog (HA), which
        /// closes; nothing is bought.</summary>
        [Fact]
        public void TheShopsStoreProductEndsInTheStoresFailureDialogAndNothingIsBought()
        {
            long gems = RunningGame.Amount(Currency);

            RunningGame.Tap("gems");
            Assert.True(RunningGame.RunUntil(() => GameObject.Find("tyISHA(Clone)") != null, 10));
            Assert.Null(GameObject.Find("StoreBuy"));
            RunningGame.Tap("MessageClose");

            Assert.True(RunningGame.RunUntil(() => GameObject.Find("tyISHA(Clone)") == null, 5));
            Assert.Equal(gems, RunningGame.Amount(Currency));
        }

        /// <summary>27: the shop's offer-wall row (5310, the reward OfferWallPresenter names; its
        /// Info button, AddFormAction) launches SponsorPay's offer wall, whose stand-in writes
        /// "Offer wall" and credits nothing.</summary>
        [Fact]
        public void TheShopsOfferWallRowLaunchesTheOfferWallWhichCreditsNothing()
        {
            long gems = RunningGame.Amount(Currency);
            StringWriter written = new StringWriter();
            TextWriter output = Console.Out;
            Console.SetOut(written);
            try
            {
                RunningGame.Tap("shop");
                RunningGame.Tap("OfferWallOpen");
            }
            finally
            {
                Console.SetOut(output);
            }

            Assert.Contains("Offer wall", written.ToString());
            Assert.Equal(gems, RunningGame.Amount(Currency));
            RunningGame.Tap("ShopClose");
        }

        /// <summary>29: the polls come up once the experience (14) reaches their thresholds (1025 for
        /// the feedback poll, PollFeedbackHandler; 2400 for the rating poll, RatingPollFeature), as
        /// the shop's experience row (20609) brings it. The feedback poll's choice, Next, a text
        /// and Send, and the rating poll's best rating, each post their answer
        /// (SelectionMessage(PollEvent)) to the server, which keeps it under the PollEvent's path,
        /// and close their poll; the best rating marks the app rated.</summary>
        [Fact]
        public void ThePollsComeUpAtTheirThresholdsAndTheirAnswersReachTheServer()
        {
            string path = new PollEvent().GetName();
            int kept = TestServer.Server.GetEvents(path).Count;
            RunningGame.Buy(BuyExperience);

            RunningGame.Tap("PollAnswer2");
            RunningGame.Tap("PollNext");
            GameObject.Find("PollText").GetComponent<UIInput>().value = "more flowers";
            RunningGame.Tap("PollSend");
            Assert.True(RunningGame.RunUntil(() => TestServer.Server.GetEvents(path).Count > kept, 10));
            Assert.Contains("\"sel\":1,\"msg\":\"more flowers\"", TestServer.Server.GetEvents(path).Last());
            Assert.Null(GameObject.Find("PollSend"));

            RunningGame.Tap("RatingGood");
            Assert.True(RunningGame.RunUntil(() => TestServer.Server.GetEvents(path).Count > kept + 1, 10));
            Assert.Contains("\"sel\":2", TestServer.Server.GetEvents(path).Last());
            Assert.True((bool)RunningGame.Hub.GetServices().Resolve<App.Actions.ContactPresenter>().AppContext().GetValue(Life.Model.Setting.ApplicationRated));
            Assert.Null(GameObject.Find("RatingGood"));
        }

        /// <summary>Server events (online.features.serverevents): a level reached, as a level-up
        /// grants it (the levels' reward level_1, 20201), goes to the server as a gameplay event
        /// (AnalyticsMediator.OnTicksSet) with the new level.</summary>
        [Fact]
        public void ALevelReachedIsPostedToTheServer()
        {
            string path = new GameplayEvent().GetName();
            long level = RunningGame.Amount(Level) + 1;

            RunningGame.Hub.Bus().A(new Commands.AddItemsCommand { Entries = new System.Collections.Generic.List<Handlers.MappedEntry> { RunningGame.Tracker.Store().Section6().Find(20201u) } });

            Assert.True(RunningGame.RunUntil(() => TestServer.Server.GetEvents(path).Any(sent => System.Text.RegularExpressions.Regex.IsMatch(sent, "\"lv\":" + level + "\\b")), 10));
        }

        /// <summary>29, the forced update: a server that announces a client version above the
        /// app's (190) brings up ReviewGate's update dialog when the game reports itself at its
        /// start; Update opens the store's page and ends the program. The player runs as a child
        /// process against a server of its own on the config's port (the shared one pauses
        /// meanwhile); a tap before the dialog is up does nothing, so it is sent until the
        /// program ends.</summary>
        [Fact]
        public void ANewerClientVersionOnTheServerAsksToUpdateAndUpdateEndsTheProgram()
        {
            bool serverWasRunning = TestServer.Running;
            TestServer.Stop();
            GameServer.Server server = new GameServer.Server { ClientVersion = 191 };
            server.Start(TestServer.Port);
            try
            {
                Assert.True(ChildPlayer.RunUntilItEnds(TempFolder.Fresh(), player =>
                {
                    player.StandardInput.WriteLine("<Tap UpdateNow>");
                    player.WaitForExit(1000);
                }));
            }
            finally
            {
                server.Stop();
                if (serverWasRunning) TestServer.Start();
            }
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
