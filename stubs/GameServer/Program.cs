// Stands in for the game's server: the console program. It listens on 127.0.0.1 at the port given
// on its command line (by default the port of the game's config, 18080) until it is stopped with
// Ctrl+C, writing one line per request. With --app-moved it tells the game that the app has moved
// to a new one (Server.AppMoved); with --client-version N its reports announce that client version
// (Server.ClientVersion).
using System;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 18080;

        public static int Main(string[] args)
        {
            bool appMoved = Array.IndexOf(args, "--app-moved") >= 0;
            int option = Array.IndexOf(args, "--client-version");
            int clientVersion = option >= 0 && option + 1 < args.Length ? int.Parse(args[option + 1], CultureInfo.InvariantCulture) : 0;
            args = args.Where((arg, i) => arg != "--app-moved" && (option < 0 || (i != option && i != option + 1))).ToArray();

            int port = DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("usage: GameServer [port] [--app-moved] [--client-version N]");
                return 2;
            }

            ManualResetEvent stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();

            Server server = new Server();
            server.Log = Console.Out;
            server.AppMoved = appMoved;
            server.ClientVersion = clientVersion;
            server.Start(port);
            Console.WriteLine("Listening on http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
