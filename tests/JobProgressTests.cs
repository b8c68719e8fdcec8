using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The player's jobs of quests, level-ups, settings, web pages, quitting, the
    /// tutorial and notifications, each from the started game as the player does it.</summary>
    public class JobProgressTests
    {
        /// <summary>Quitting ends the game, so it runs in the player as a child process, against a
        /// server of its own on the config's port (the shared one pauses meanwhile). Back on the
        /// map asks whether to quit; Confirm saves the game and ends the program. Back before the
        /// game has loaded, or a tap before the question is up, does nothing, so both are sent
        /// until the program ends.</summary>
        [Fact]
        public void BackThenConfirmSavesAndEndsTheProgram()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Player.Scene).Assembly.Location + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            string data = TempFolder.Fresh();
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
            bool serverWasRunning = TestServer.Running;
            TestServer.Stop();
            GameServer.Server server = new GameServer.Server();
            server.Start(TestServer.Port);
            using (Process player = Process.Start(start))
            {
                player.OutputDataReceived += (sender, e) => { };
                player.ErrorDataReceived += (sender, e) => { };
                player.BeginOutputReadLine();
                player.BeginErrorReadLine();
                DateTime tapped = DateTime.MaxValue;
                try
                {
                    Stopwatch clock = Stopwatch.StartNew();
                    while (!player.HasExited && clock.Elapsed < TimeSpan.FromSeconds(60))
                    {
                        try
                        {
                            player.StandardInput.WriteLine("<Esc>");
                            player.WaitForExit(1000);
                            tapped = DateTime.UtcNow;
                            player.StandardInput.WriteLine("<Tap Confirm>");
                        }
                        catch (IOException)
                        {
                            // The program ended between the check and the write.
                        }
                        player.WaitForExit(1000);
                    }

                    Assert.True(player.HasExited);
                    Assert.Equal(0, player.ExitCode);
                    string save = Directory.GetFiles(Path.Combine(data, Text2.Messages2.qW())).Single();
                    Assert.True(File.GetLastWriteTimeUtc(save) >= tapped.AddSeconds(-1));
                }
                finally
                {
                    if (!player.HasExited) player.Kill();
                    server.Stop();
                    if (serverWasRunning) TestServer.Start();
                }
            }
        }
    }
}
