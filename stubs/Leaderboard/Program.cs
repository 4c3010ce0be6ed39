// STAND-IN for the game's online leaderboard server, which can't be had here: runs LeaderboardServer
// from the command line (dotnet run --project stubs/Leaderboard -- --port 5080) until Ctrl+C.
using System;
using System.Globalization;
using System.Threading;

namespace Melrivik.Leaderboard
{
    public static class Program
    {
        /// <summary>
        /// Serves the leaderboard on the port given by --port (5080 by default) until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            var port = 5080;
            if (args.Length != 0 && (args.Length != 2 || args[0] != "--port"
                || !int.TryParse(args[1], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port < 1 || port > 65535))
            {
                Console.Error.WriteLine("Usage: Leaderboard [--port <1-65535>]");
                return 1;
            }

            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            using (var server = new LeaderboardServer(port))
            {
                server.Start();
                Console.WriteLine($"Leaderboard stand-in listening on http://127.0.0.1:{port}/");
                stopped.Wait();
            }

            return 0;
        }
    }
}
