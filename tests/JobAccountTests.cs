using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using App.Actions;
using App.Threading;
using Configuration;
using Logging;
using Messages;
using Sessions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player's account jobs on the running game, against the game-server stand-in:
    /// the friends list, a device-code login and its link conflict, a code redeemed in the
    /// settings, a backup with its share code, and the move to a new app. Facebook is never
    /// logged in, so its connect and invite end in the code's own login-failed path.</summary>
    public class JobAccountTests
    {
        /// <summary>The currency a redeemed share code grants 10 of (the server's choice).</summary>
        private const uint Gems = 13;

        /// <summary>Records the game's view messages of the given keys, as any mediator gets them.</summary>
        private sealed class Listener : Nodes.ViewMediator<Listener>, IDisposable
        {
            private static int count;
            private readonly string[] keys;
            private readonly string name = "jobD1-listener-" + Interlocked.Increment(ref count);
            public readonly List<IMessage> Received = new List<IMessage>();

            public Listener(params string[] keys)
            {
                this.keys = keys;
                RunningGame.Hub.B().AddAs(this, name);
            }

            public override void Activate()
            {
                ((Context<Listener>)this).GetContext().Attach(this, keys);
            }

            public override void HandleMessage(IMessage message)
            {
                Received.Add(message);
            }

            public T Last<T>(Func<T, bool> condition = null) where T : class
            {
                return Received.OfType<T>().LastOrDefault(m => condition == null || condition(m));
            }

            public void Dispose()
            {
                RunningGame.Hub.B().Remove(typeof(Listener).Name);
            }
        }

        /// <summary>Another player on another device: the game's own server client (AccountSession)
        /// on a hub of its own, activated with a new account.</summary>
        private sealed class OtherPlayer : IDisposable
        {
            private readonly Host hub = new Host(null, null, null);
            private readonly AccountSession session;

            public OtherPlayer()
            {
                session = new AccountSession(hub, App.Scenery.ItemTracker.TypeName, null, null, new Uri("http://127.0.0.1:" + TestServer.Port + "/"), "key", new Core.ClientSettings { Host = "1.0", Port = 1 }, "en", "other-device");
                bool activated = false;
                hub.A().A((IRequest)new FlagMessage { Callback = result => activated = result });
                Assert.True(activated);
            }

            /// <summary>Connects a social network account, as the game does after its login.</summary>
            public void Connect(string network, string token)
            {
                using (ManualResetEventSlim replied = new ManualResetEventSlim())
                {
                    Watcher watcher = new Watcher(replied);
                    hub.B().AddAs(watcher, "watcher");
                    hub.A().A((IRequest)new SaveMessage { Key = network, Value = token, Tag = Text2.Messages2.TN() });
                    Assert.True(replied.Wait(10000));
                    hub.B().Remove(typeof(Watcher).Name);
                }
            }

            /// <summary>The player's share code, read as the backup window reads it.</summary>
            public string ShareCode()
            {
                string code = null;
                hub.A().A((IRequest)new ReadStateMessage { Callback = (kind, value) => code = value });
                return code;
            }

            public void Dispose()
            {
                session.Dispose();
            }

            private sealed class Watcher : Context<Watcher>
            {
                private readonly ManualResetEventSlim replied;

                public Watcher(ManualResetEventSlim replied)
                {
                    this.replied = replied;
                }

                public override void Activate()
                {
                    this.GetContext().Attach(this, EventKey<DescriptorMessage>.Key);
                }

                public override void HandleMessage(IMessage message)
                {
                    replied.Set();
                }
            }
        }

        private static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().LastOrDefault();
        }

        /// <summary>Job 17. Friends on the HUD opens the list, which asks the server for the
        /// players; another player who connected Facebook gets a card. Invite and connect need
        /// Facebook, whose login fails: connect (offered once Facebook is connected, so the setting
        /// is set for it) ends in the failed-connect reply, which clears the list.</summary>
        [Fact]
        public void TheFriendsListShowsTheServersPlayersAndFacebookInviteAndConnectEndInTheFailedLogin()
        {
            using (OtherPlayer friend = new OtherPlayer())
            using (Listener listener = new Listener(EventKey<EntriesMessage>.Key, EventKey<DescriptorMessage>.Key))
            {
                string token = "facebook-" + Guid.NewGuid().ToString("N");
                friend.Connect(ConfigKeys.regionKey, token);

                RunningGame.Tap("Friends");
                Assert.True(RunningGame.RunUntil(() => listener.Last<EntriesMessage>() != null && Find<DialogueFriendsList>() != null && Find<DialogueFriendsList>().GetComponentsInChildren<DialogueSocialUser>(true).Length > 0, 20));
                EntriesMessage entries = listener.Last<EntriesMessage>();
                Assert.Equal(EventKind.nt, entries.Status);
                Assert.Contains(entries.Entries, entry => entry.NetworkId == token && entry.NetworkName == ConfigKeys.regionKey);
                DialogueFriendsList list = Find<DialogueFriendsList>();
                Assert.Equal(entries.Entries.Select(entry => entry.NetworkId).Distinct().Count(), list.GetComponentsInChildren<DialogueSocialUser>(true).Length);

                RunningGame.Tap("FriendsInvite");
                SetFacebookConnected(true);
                try
                {
                    RunningGame.Tap("FriendsConnect");
                    Assert.True(list.LoadingIndicator.activeSelf);
                    Assert.True(RunningGame.RunUntil(() => listener.Last<DescriptorMessage>() != null, 20));
                }
                finally
                {
                    SetFacebookConnected(false);
                }
                Assert.Equal(EventKind.nv, listener.Last<DescriptorMessage>().Status);
                RunningGame.Frames(2);
                Assert.False(list.LoadingIndicator.activeSelf);
                Assert.Empty(list.GetComponentsInChildren<DialogueSocialUser>(true));
                RunningGame.Tap("FriendsClose");
                Assert.True(RunningGame.RunUntil(() => Find<DialogueFriendsList>() == null, 5));
            }
        }

        private static void SetFacebookConnected(bool facebookConnected)
        {
            RunningGame.Hub.a().A<ContactPresenter>().AppContext().SetValue(Life.Model.Setting.SocialFacebookConnected, facebookConnected);
        }

        /// <summary>Job 18. Device login in the settings' backup options prompts for a code, which
        /// the server answers with a new identity each time: the first is linked to the player's
        /// account, the second is refused as a link conflict, whose dialog the player answers.</summary>
        [Fact]
        public void ADeviceCodeLinksTheAccountAndASecondCodeEndsInTheConflictDialog()
        {
            using (Listener listener = new Listener(EventKey<DescriptorMessage>.Key))
            {
                RunningGame.Tap("Options");
                RunningGame.Tap("OpenBackup");
                Func<DescriptorMessage> login = () =>
                {
                    int before = listener.Received.Count;
                    RunningGame.Tap("DeviceLogin");
                    Assert.True(RunningGame.RunUntil(() => Prime31.AbstractManager.Prompt("ab12cd34"), 10));
                    Assert.True(RunningGame.RunUntil(() => listener.Received.Count > before, 20));
                    return listener.Last<DescriptorMessage>();
                };

                DescriptorMessage linked = login();
                Assert.Equal(EventKind.nU, linked.Status);
                Assert.Equal(ConfigKeys.channelKey, linked.Descriptor.Network);
                Assert.Equal(RunningGame.Hub.a().A<ContactPresenter>().AppContext().GetValue(Life.Model.Setting.AccountId), linked.Descriptor.AppId);

                DescriptorMessage refused = login();
                Assert.Equal(EventKind.Conflict, refused.Status);
                RunningGame.Tap("AccountCancel");
                Assert.Null(GameObject.Find("AccountCancel"));
                RunningGame.Tap("BackupBack");
                RunningGame.Tap("CloseSettings");
            }
        }

        /// <summary>Job 19. Another player's share code, typed into the settings' code input and
        /// submitted, is redeemed at the server and accepted: its grant (10 gems)
        /// arrives, the settings go back to their overview and the accepted dialog comes up.</summary>
        [Fact]
        public void AnotherPlayersCodeRedeemedInTheSettingsIsAccepted()
        {
            using (OtherPlayer friend = new OtherPlayer())
            using (Listener listener = new Listener(EventKey<TextMessage>.Key))
            {
                string code = friend.ShareCode();
                long gems = RunningGame.Amount(Gems);
                RunningGame.Tap("Options");
                RunningGame.Tap("OpenCodeInput");
                DialogueSetting settings = Find<DialogueSetting>();
                Assert.True(settings.WindowCodeInput.activeSelf);

                RunningGame.Tap("CodeField");
                UIInput.selection.Insert(code.ToLowerInvariant());
                RunningGame.Tap("CodeSubmit");
                Assert.True(settings.WindowCodeInputWaiting.activeSelf);
                Assert.True(RunningGame.RunUntil(() => listener.Last<TextMessage>() != null, 20));
                Assert.Equal(EventKind.nt, listener.Last<TextMessage>().Status);
                Assert.Equal(code, listener.Last<TextMessage>().Text);
                Assert.Equal(gems + 10, RunningGame.Amount(Gems));
                Assert.True(settings.WindowOverview.activeSelf);
                RunningGame.Tap("MessageClose");
                RunningGame.Tap("CloseSettings");
            }
        }

        /// <summary>Job 22. Backup in the settings' backup options opens the backup window: its
        /// upload sends the game to the server, then reads the player's share code and shows it;
        /// share hands it to the device and close ends it.</summary>
        [Fact]
        public void ABackupUploadsTheGameAndShowsTheShareCode()
        {
            StringWriter requests = new StringWriter();
            TestServer.Server.Log = TextWriter.Synchronized(requests);
            try
            {
                RunningGame.Tap("Options");
                RunningGame.Tap("OpenBackup");
                RunningGame.Tap("OpenBackupUpload");
                RunningGame.Tap("BackupUpload");
                DialogueBackupUpload backup = Find<DialogueBackupUpload>();
                Assert.True(RunningGame.RunUntil(() => backup.DialogueCodeRequestCompleted.activeSelf, 20));
                Assert.Matches("^[A-Z0-9]{8}$", (string)backup.GetPropertyBag().GetValue(Text2.Messages2.gS()));
                Assert.Matches("POST /te\\w+ 200", requests.ToString());

                RunningGame.Tap("BackupShare");
                RunningGame.Tap("BackupClose");
                Assert.True(RunningGame.RunUntil(() => Find<DialogueBackupUpload>() == null, 5));
                RunningGame.Tap("BackupBack");
                RunningGame.Tap("CloseSettings");
            }
            finally
            {
                TestServer.Server.Log = null;
            }
        }

        /// <summary>Job 23. When the server reports that the game has moved to a new app, the
        /// migration window opens: read shows the share code, upload backs the game up, and link
        /// needs Facebook, whose login fails.</summary>
        [Fact]
        public void AMovedAppOpensTheMigrationWindow()
        {
            using (Listener listener = new Listener(EventKey<DescriptorMessage>.Key))
            {
                TestServer.Server.AppMoved = true;
                try
                {
                    // The game reports itself when its state is refreshed, as once its views
                    // have loaded (LevelEndedHandler).
                    RunningGame.Hub.a().A<ContactPresenter>().Refresh();
                    Assert.True(RunningGame.RunUntil(() => Find<DialogueMigration>() != null, 20));
                }
                finally
                {
                    TestServer.Server.AppMoved = false;
                }
                DialogueMigration migration = Find<DialogueMigration>();
                Assert.True(RunningGame.RunUntil(() => migration.DialoguePromptRegister.activeSelf, 5));

                RunningGame.Tap("MigrationRead");
                Assert.True(RunningGame.RunUntil(() => migration.DialoguePromptUpload.activeSelf, 10));
                Assert.Matches("^[A-Z0-9]{8}$", (string)migration.GetPropertyBag().GetValue(Constant.Intercommunication.EMAIL));

                RunningGame.Tap("MigrationUpload");
                Assert.True(RunningGame.RunUntil(() => migration.DialogueFinishedHonkyTonk.activeSelf, 20));

                RunningGame.Tap("MigrationLink");
                Assert.True(RunningGame.RunUntil(() => listener.Last<DescriptorMessage>() != null, 20));
                Assert.Equal(EventKind.nv, listener.Last<DescriptorMessage>().Status);
            }
        }
    }
}
