using System;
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
        [Fact]
        public void TheStartReachesTheLoadedGame()
        {
            Assert.True(RunningGame.Loader.IsActive());
            Assert.Contains((string)RunningGame.Loader.SettingsLookup.GetValue(Life.Model.Setting.AccountId), TestServer.Server.GetAccountIds());
            RunningGame.Frames(10);
            Assert.True(RunningGame.Loader.IsActive());
            Assert.False(Engine.QuitRequested);
        }

        /// <summary>The engine's state is static, and the first start keeps the account in its
        /// settings, so this start runs in the player as a child process, with nothing listening
        /// on the config's port (the tests' own server pauses meanwhile). It waits behind the alert until Quit is pressed.</summary>
        [Fact]
        public void WithoutAServerTheAlertsQuitEndsTheProgram()
        {
            bool serverWasRunning = TestServer.Running;
            TestServer.Stop();
            try
            {
                // Uz is the alert's Quit label (the catalog's text for its key). A press before
                // the alert is up finds no listener, so it is pressed until the program ends.
                bool waited = false;
                Assert.True(ChildPlayer.RunUntilItEnds(TempFolder.Fresh(), player =>
                {
                    if (!waited)
                    {
                        waited = true;
                        Assert.False(player.WaitForExit(3000));
                    }
                    player.StandardInput.WriteLine("<Button Uz>");
                    player.StandardInput.Flush();
                }));
            }
            finally
            {
                if (serverWasRunning) TestServer.Start();
            }
        }
    }
}
