using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Life.Unity.Application;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The game's start, from the first scene to the loaded game, against the game-server
    /// stand-in on the config's port; and without a server, the code's retry/quit alert.</summary>
    public class StartTests
    {
        private const int ServerPort = 18080;
        private static readonly UnityLoader loader;

        /// <summary>The engine is shared by every test of the process: the start sees a fresh
        /// install (a fresh persistent data folder, no settings left by other tests), and the scene
        /// gets its main camera only when no other test has built it.</summary>
        static StartTests()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", FreshFolder());
            PlayerPrefs.DeleteAll();
            if (Camera.main == null)
            {
                GameObject camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
            }
            Player.Scene.BuildGame();
            GameHost host = GameObject.Find("Game").GetComponent<GameHost>();
            loader = (UnityLoader)typeof(GameHost).GetField("game", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host);
        }

        [Fact]
        public void TheStartReachesTheLoadedGame()
        {
            GameServer.Server server = new GameServer.Server();
            server.Start(ServerPort);
            try
            {
                Stopwatch clock = Stopwatch.StartNew();
                while (!loader.IsActive() && clock.Elapsed < TimeSpan.FromSeconds(60))
                {
                    Engine.RunFrame();
                    Thread.Sleep(10);
                }

                Assert.True(loader.IsActive());
                Assert.Single(server.GetAccountIds());
                for (int frame = 0; frame < 10; frame++)
                    Engine.RunFrame();
                Assert.True(loader.IsActive());
                Assert.False(Engine.QuitRequested);
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>The engine's state is static, and the first start keeps the account in its
        /// settings, so this start runs in the player as a child process, with nothing listening
        /// on the config's port. It waits behind the alert until Quit is pressed.</summary>
        [Fact]
        public void WithoutAServerTheAlertsQuitEndsTheProgram()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Player.Scene).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = FreshFolder();
            using (Process player = Process.Start(start))
            {
                player.OutputDataReceived += (sender, e) => { };
                player.ErrorDataReceived += (sender, e) => { };
                player.BeginOutputReadLine();
                player.BeginErrorReadLine();
                try
                {
                    Assert.False(player.WaitForExit(3000));

                    // Uz is the alert's Quit label (the catalog's text for its key). A press before
                    // the alert is up finds no listener, so it is pressed until the program ends.
                    Stopwatch clock = Stopwatch.StartNew();
                    while (!player.HasExited && clock.Elapsed < TimeSpan.FromSeconds(60))
                    {
                        try
                        {
                            player.StandardInput.WriteLine("<Button Uz>");
                            player.StandardInput.Flush();
                        }
                        catch (IOException)
                        {
                            // The program ended between the check and the write.
                        }
                        player.WaitForExit(500);
                    }

                    Assert.True(player.HasExited);
                    Assert.Equal(0, player.ExitCode);
                }
                finally
                {
                    if (!player.HasExited) player.Kill();
                }
            }
        }

        private static string FreshFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
