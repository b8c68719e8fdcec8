using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using App.Threading;
using Logging;
using Messages;
using Sessions;
using Xunit;

namespace Tests
{
    /// <summary>The game-server client as GameLoaderBrick adds it (AccountSession over ApiClient),
    /// against a server on this machine that answers every request with text that is no reply.</summary>
    public class ServerClientTests
    {
        [Fact]
        public void AReplyTheClientCannotParseReachesTheCallersErrorPath()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            using (HttpListener server = new HttpListener())
            {
                server.Prefixes.Add("http://127.0.0.1:" + port + "/");
                server.Start();
                int requests = 0;
                Thread answering = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext call = server.GetContext();
                            Interlocked.Increment(ref requests);
                            byte[] garbage = Encoding.UTF8.GetBytes("<html>busy</html>");
                            call.Response.StatusCode = 200;
                            call.Response.OutputStream.Write(garbage, 0, garbage.Length);
                            call.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                    }
                });
                answering.IsBackground = true;
                answering.Start();

                // No stored account id, so activation asks the server for one.
                Host hub = new Host(null, null, null);
                AccountSession session = new AccountSession(hub, App.Scenery.ItemTracker.TypeName, null, null, new Uri("http://127.0.0.1:" + port + "/"), "key", new Core.ClientSettings { Host = "1.0", Port = 1 }, "en", "device");
                bool? activated = null;

                hub.A().A((IRequest)new FlagMessage { Callback = result => activated = result });

                Assert.True(0 < requests);
                Assert.False(activated);
                session.Dispose();
                server.Stop();
            }
        }
    }
}
