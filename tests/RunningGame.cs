using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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
        /// the shop's placement does (PlaceManyRequest).</summary>
        public static Nodes.MapItem Place(uint offer)
        {
            List<Handlers.QuantifiedNode> before = new List<Handlers.QuantifiedNode>(((Nodes.NodeGroup2)Map).GetKind());
            for (int x = 10; x < 19; x++)
            {
                for (int y = 10; y < 19; y++)
                {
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
