using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Life.Unity.Application;
using UnityEngine;

namespace Tests
{
    /// <summary>The game as the player starts it, once per test process (the engine is static):
    /// a fresh install, the game-server stand-in on the config's port, the first scene, then frames
    /// until the game has loaded. Tests of the player's jobs run on it one after another.</summary>
    public static class RunningGame
    {
        public static readonly UnityLoader Loader;

        /// <summary>The game's persistent data folder (other tests may point the engine at their own
        /// folders later; the game keeps this one).</summary>
        public static readonly string DataPath = TempFolder.Fresh();

        static RunningGame()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            PlayerPrefs.DeleteAll();
            if (Camera.main == null)
            {
                GameObject camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
            }
            TestServer.Start();
            Player.Scene.BuildGame();
            GameHost host = GameObject.Find("Game").GetComponent<GameHost>();
            Loader = (UnityLoader)typeof(GameHost).GetField("game", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host);
            RunUntil(() => Loader.IsActive(), 60);
        }

        public static Logging.Host Hub
        {
            get { return Loader.Hub; }
        }

        /// <summary>The game's context facade: the player's state and the static data.</summary>
        public static Configuration.TrackerBase Tracker
        {
            get { return (Configuration.TrackerBase)Hub.Services().A<App.Actions.ContactPresenter>(); }
        }

        /// <summary>The map the player builds on.</summary>
        public static AnimationData.SecondaryItem Map
        {
            get { return Hub.Services().A<Archive.TrackedItems>().Root(); }
        }

        /// <summary>The amount of a currency or good the player holds.</summary>
        public static long Amount(uint id)
        {
            return Tracker.Context().Pages().Store(id);
        }

        /// <summary>The unit of an offer, as ItemProcessor makes it for the shop's rows.</summary>
        public static Nodes.Unit Offer(uint id)
        {
            Models.Component2 offer = ((Handlers.EntityRegistry<Models.Component2>)Tracker.Store().Section12()).Find(id);
            Nodes.Unit unit = null;
            Hub.Bus().A(new Commands.ItemRequest { Item = offer, Callback = made => unit = made });
            return unit;
        }

        /// <summary>Takes an offer and places what it gives on the first free tile from (10, 10), as
        /// the shop's placement does (PlaceManyRequest). Each try pays for the offer, even where the
        /// tile is taken, so a tile that an object covers is passed over untried.</summary>
        public static Nodes.MapItem Place(uint offer)
        {
            List<Handlers.QuantifiedNode> before = new List<Handlers.QuantifiedNode>(((Nodes.NodeGroup2)Map).GetKind());
            for (int x = 10; x < 19; x++)
            {
                for (int y = 10; y < 19; y++)
                {
                    if (Map.Describe().OfType<Nodes.MapItem>().Any(item => item.ContainsPoint(x, y))) continue;
                    try
                    {
                        Hub.Bus().A(new Messages.PlaceManyRequest { source = Offer(offer), location = Map, count = x, step = y });
                    }
                    catch (Messages.SessionException)
                    {
                        continue;
                    }
                    foreach (Handlers.QuantifiedNode node in ((Nodes.NodeGroup2)Map).GetKind())
                        if (!before.Contains(node)) return (Nodes.MapItem)node;
                }
            }
            throw new Xunit.Sdk.XunitException("no free tile for " + offer);
        }

        /// <summary>Runs frames until the condition holds or the time is up; says which.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 30)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(seconds)) return false;
                Engine.RunFrame();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>A tap on the shown object of that name, as NGUI's camera selects it and sends
        /// it OnClick, once its button is armed (its window has loaded; a window shown again arms
        /// its buttons three frames after their last click); a button's event reaches its
        /// dialogue at the end of the frame.</summary>
        public static void Tap(string name)
        {
            GameObject target = null;
            Xunit.Assert.True(RunUntil(() => (target = GameObject.Find(name)) != null, 10), name + " is not shown");
            Frames(3);
            UICamera.selectedObject = target;
            target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            Frames(2);
        }

        /// <summary>The HUD's shop button, then the buy button of the shop's row for the offer
        /// (its row takes the offer as the button's parameter).</summary>
        public static void Buy(uint offer)
        {
            Tap("shop");
            ButtonCustomEvent buy = null;
            Xunit.Assert.True(RunUntil(() => (buy = UnityEngine.Object.FindObjectsOfType(typeof(ButtonCustomEvent)).Cast<ButtonCustomEvent>().FirstOrDefault(button => button.ObjectParameter is Nodes.Unit && ((Core.ModelEntity)((Nodes.Unit)button.ObjectParameter).GetBonus()).Id == offer)) != null, 10));
            Frames(3);
            buy.gameObject.SendMessage("OnClick");
            Frames(5);
        }

        /// <summary>The view of an object on the map, once it has loaded.</summary>
        public static Component View(Nodes.MapItem item)
        {
            TileObjectDisplayObject view = null;
            Xunit.Assert.True(RunUntil(() => (view = UnityEngine.Object.FindObjectsOfType(typeof(TileObjectDisplayObject)).Cast<TileObjectDisplayObject>().FirstOrDefault(shown => shown.GetModel() == item)) != null, 10));
            return view;
        }

        /// <summary>A tap on an object on the map: a finger put down where the main camera shows
        /// its view and lifted. The engine takes the two a frame apart, well within the time
        /// that a press may take to be a tap.</summary>
        public static void TapOn(Nodes.MapItem item)
        {
            Engine.Finger(Camera.main.WorldToScreenPoint(View(item).transform.position));
            Engine.Lift();
            Frames(3);
        }

        public static void Frames(int count)
        {
            for (int frame = 0; frame < count; frame++)
                Engine.RunFrame();
        }
    }

    /// <summary>The game-server stand-in on the config's port, in this process.</summary>
    public static class TestServer
    {
        public const int Port = 18080;
        public static readonly GameServer.Server Server = new GameServer.Server();

        public static bool Running { get; private set; }

        public static void Start()
        {
            if (Running) return;
            Server.Start(Port);
            Running = true;
        }

        public static void Stop()
        {
            if (!Running) return;
            Server.Stop();
            Running = false;
        }
    }

    /// <summary>The player as a child process on its own persistent data folder, for the jobs that
    /// end the program.</summary>
    public static class ChildPlayer
    {
        /// <summary>Starts the player and gives it one round of input after another (a round may
        /// wait on it) until it ends, for a minute at most; says whether it ended and with 0.</summary>
        public static bool RunUntilItEnds(string dataPath, Action<Process> round)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Player.Scene).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = dataPath;
            using (Process player = Process.Start(start))
            {
                player.OutputDataReceived += (sender, e) => { };
                player.ErrorDataReceived += (sender, e) => { };
                player.BeginOutputReadLine();
                player.BeginErrorReadLine();
                try
                {
                    Stopwatch clock = Stopwatch.StartNew();
                    while (!player.HasExited && clock.Elapsed < TimeSpan.FromSeconds(60))
                    {
                        try
                        {
                            round(player);
                        }
                        catch (IOException)
                        {
                            // The program ended between the check and the write.
                        }
                        player.WaitForExit(500);
                    }
                    return player.HasExited && player.ExitCode == 0;
                }
                finally
                {
                    if (!player.HasExited) player.Kill();
                }
            }
        }
    }

    /// <summary>The save modules as GameLoaderBrick.ConfigureModules builds them at a start.</summary>
    public static class SaveModules
    {
        /// <summary>Builds them on the state given and reads the save under the data folder into
        /// it, as the load sequence does before play; their hub.</summary>
        public static Logging.Host Load(Core.ObjectContext state, Archive.ArchiveOptions options, string dataPath)
        {
            Logging.Host hub = new Logging.Host(null, new Nodes.ObserverRegistry(new Sessions.CallbackScheduler()), null);
            Configuration.SettingsManager settings = new Configuration.SettingsManager(new Configuration.IStringMatcher[] { new App.Actions.PlayerPrefsStore() });
            Archive.SettingsArchive archive = new Archive.SettingsArchive(options, settings, new Sessions.FileCache(4, 2, new[] { dataPath, Text2.Messages2.qW() }), new App.Scenery.RemoteStorage(null), new Sessions.CloudSyncManager(new Core.IAccountService[] { null }));
            new Sessions.PathPlanner(hub, state, null, new Configuration.CacheStore(), () => DateTime.UtcNow.Ticks, 100);
            new Sessions.StoreSession(hub, App.Scenery.ItemTracker.TypeName, archive);

            bool listed = false;
            bool? read = null;
            hub.GetNotifications().Notify(new Messages.CallbackRequest { Callback = done => listed = done });
            hub.GetNotifications().Notify(new Messages.ErrorCallbackRequest { Callback = (done, error) => read = done });
            Xunit.Assert.True(listed);
            Xunit.Assert.True(read);
            return hub;
        }
    }

    /// <summary>A new, empty folder under the system's temporary folder.</summary>
    public static class TempFolder
    {
        public static string Fresh()
        {
            string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
