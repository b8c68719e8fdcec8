using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Actions;
using App.Threading;
using Life.Model;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player's jobs of quests, level-ups, settings, web pages, quitting, the
    /// tutorial and notifications, each from the started game as the player does it.</summary>
    public class JobProgressTests
    {
        private const uint Coins = 6357;
        private const uint QuestField = 5205;
        private const uint QuestGems = 6654;
        private const uint GiftField = 22005;

        /// <summary>Quests (job 14): the quest book on the HUD opens the book, which lists the
        /// quests that the record rules have marked new, running or done; its close button closes
        /// it.</summary>
        [Fact]
        public void QuestBookOpensFromTheHudAndCloses()
        {
            RunningGame.Tap("QuestBook");
            RunningGame.Tap("QuestBookClose");
            Assert.Null(GameObject.Find("QuestBookClose"));
        }

        /// <summary>Quest claims (job 14): a quest's rules (BranchingRule) make it ready once its
        /// task is met (5205 wants a field) and leave one open while it is not (6654 wants a
        /// million gems). The ready row's claim in the quest book (TradeClick, which the book's
        /// rules send to the quest as a StartEvent) pays the quest's reward (20 coins) and closes
        /// it.</summary>
        [Fact]
        public void AQuestIsReadyWhenItsTaskIsMetAndItsClaimFromTheBookPaysItsReward()
        {
            Nodes.TimedRecord ready = Quest(QuestField);
            RunningGame.Place(GiftField);
            Assert.True(RunningGame.RunUntil(() => ready.GetKind() == Core.Quality.ii, 5));
            Assert.Equal(Core.Quality.iI, Quest(QuestGems).GetKind());

            long coins = RunningGame.Amount(Coins);
            RunningGame.Tap("QuestBook");
            RunningGame.Tap("acn");
            Assert.True(RunningGame.RunUntil(() => ready.GetKind() == Core.Quality.ij, 5));
            Assert.Equal(coins + 20, RunningGame.Amount(Coins));
            Assert.Equal(Core.Quality.iI, Quest(QuestGems).GetKind());
            RunningGame.Tap("QuestBookClose");
        }

        /// <summary>Level-ups (job 15): the start's first pass over the levels record reaches its
        /// levels, grants their rewards and brings up the level-up window. Share asks Facebook to
        /// post it for a bonus: Facebook is never logged in, its login fails, so nothing is posted
        /// or granted and the entry leaves the queue; the window closes.</summary>
        [Fact]
        public void LevelUpShareFailsAsFacebookIsNotLoggedInAndClosesTheWindow()
        {
            Assert.True(RunningGame.RunUntil(() => GameObject.Find("LevelUpShare") != null, 10));
            Prime31.FacebookManager facebook = GameObject.Find("FacebookManager").GetComponent<Prime31.FacebookManager>();
            int failed = 0;
            facebook.loginFailedEvent += error => failed++;

            RunningGame.Tap("LevelUpShare");
            Assert.True(RunningGame.RunUntil(() => failed == 1, 5));
            Assert.Null(GameObject.Find("LevelUpShare"));
        }

        /// <summary>Settings (job 20): Options on the HUD shows the settings. Switching the music
        /// and the sound effects off mutes their audio categories, the cloud switch is stored,
        /// and choosing German stores the language and says that it takes a restart. Save closes
        /// the settings and, the music being off, stops it. Then everything is switched back.</summary>
        [Fact]
        public void SettingsSwitchAudioCloudAndLanguageAndSaveThem()
        {
            Configuration.SettingsManager settings = RunningGame.Hub.GetServices().Resolve<ContactPresenter>().AppContext();
            bool cloud = (bool)settings.GetValue(Setting.GoogleCloudToggle);
            Assert.True((bool)settings.GetValue(Setting.AudioMusicToggle));

            RunningGame.Tap("Options");
            RunningGame.Tap("MusicSwitch");
            RunningGame.Tap("EffectsSwitch");
            RunningGame.Tap("CloudSwitch");
            RunningGame.Tap("German");
            Assert.False((bool)settings.GetValue(Setting.AudioMusicToggle));
            Assert.Equal(0f, AudioController.GetCategory("music").Volume);
            Assert.False((bool)settings.GetValue(Setting.AudioEffectsToggle));
            Assert.Equal(0f, AudioController.GetCategory("effects").Volume);
            Assert.Equal(!cloud, (bool)settings.GetValue(Setting.GoogleCloudToggle));
            Assert.Equal("de", settings.GetValue(Setting.Locale));
            Assert.Equal("restart", GameObject.Find("LanguageRestart").GetComponent<UILabel>().text);
            RunningGame.Tap("SaveSettings");
            Assert.Null(GameObject.Find("MusicSwitch"));
            Assert.Null(AudioController.GetCurrentMusic());

            RunningGame.Tap("Options");
            RunningGame.Tap("MusicSwitch");
            RunningGame.Tap("EffectsSwitch");
            RunningGame.Tap("CloudSwitch");
            RunningGame.Tap("English");
            RunningGame.Tap("SaveSettings");
            Assert.Equal(1f, AudioController.GetCategory("music").Volume);
            Assert.NotNull(AudioController.GetCurrentMusic());
        }

        /// <summary>Web pages (job 21): Help on the HUD opens the help link outside the game
        /// (on a desktop the opener has nothing to open it with). The game waits for the player
        /// to come back: only when it has lost and regained the focus is the link done, which
        /// the game announces with a ValueRequest for the HUD's controller.</summary>
        [Fact]
        public void HelpOpensTheLinkAndEndsItWhenThePlayerComesBack()
        {
            int opened = Seen.Count<Hud.CallbackRequest>();
            int done = Seen.Count<Hud.ValueRequest>();

            RunningGame.Tap("Help");
            RunningGame.Frames(5);
            Assert.Equal(opened + 1, Seen.Count<Hud.CallbackRequest>());
            Assert.Equal(done, Seen.Count<Hud.ValueRequest>());

            Engine.Focus(false);
            RunningGame.Frames(2);
            Engine.Focus(true);
            RunningGame.Frames(5);
            Assert.Equal(done + 1, Seen.Count<Hud.ValueRequest>());
            Assert.IsType<App.Scenes.HintController>(Seen.Last<Hud.ValueRequest>().Payload);
        }

        /// <summary>Quitting ends the game, so it runs in the player as a child process, against a
        /// server of its own on the config's port (the shared one pauses meanwhile). Back on the
        /// map asks whether to quit; Confirm saves the game and ends the program. Back before the
        /// game has loaded, or a tap before the question is up, does nothing, so both are sent
        /// until the program ends.</summary>
        [Fact]
        public void BackThenConfirmSavesAndEndsTheProgram()
        {
            string data = TempFolder.Fresh();
            bool serverWasRunning = TestServer.Running;
            TestServer.Stop();
            GameServer.Server server = new GameServer.Server();
            server.Start(TestServer.Port);
            DateTime tapped = DateTime.MaxValue;
            try
            {
                Assert.True(ChildPlayer.RunUntilItEnds(data, player =>
                {
                    player.StandardInput.WriteLine("<Esc>");
                    player.WaitForExit(1000);
                    tapped = DateTime.UtcNow;
                    player.StandardInput.WriteLine("<Tap Confirm>");
                    player.WaitForExit(500);
                }));
                string save = Directory.GetFiles(Path.Combine(data, Text2.Messages2.qW())).Single();
                Assert.True(File.GetLastWriteTimeUtc(save) >= tapped.AddSeconds(-1));
            }
            finally
            {
                server.Stop();
                if (serverWasRunning) TestServer.Start();
            }
        }

        /// <summary>The player's record of the quest of that id.</summary>
        private static Nodes.TimedRecord Quest(uint id)
        {
            return RunningGame.Tracker.Context().Segments().Single(record => record.GetContainer().Id == id);
        }

        /// <summary>The game's notifications these tests look for, as a mediator receives them (on
        /// the frame after they are sent). One instance: the registry keeps one per name.</summary>
        private sealed class Seen : Nodes.ViewMediator<Seen>
        {
            private static readonly Seen instance = new Seen();
            private readonly List<IMessage> messages = new List<IMessage>();

            static Seen()
            {
                RunningGame.Hub.GetObservers().Attach(instance, new[]
                {
                    EventKey<Hud.CallbackRequest>.BCc,
                    EventKey<Hud.ValueRequest>.BCc
                });
            }

            public override void HandleMessage(IMessage message)
            {
                messages.Add(message);
            }

            public static int Count<T>()
            {
                return instance.messages.OfType<T>().Count();
            }

            public static T Last<T>()
            {
                return instance.messages.OfType<T>().Last();
            }
        }
    }
}
