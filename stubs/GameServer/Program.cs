// Stand-in for the game's server, as a program: serves http://127.0.0.1:<port>/ (port 12000, or the
// first argument) until the process is ended; a second argument gives the PvP season's length in seconds.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 12000;
            Server server = new Server(port);
            if (args.Length > 1) server.SeasonSeconds = int.Parse(args[1]);
            server.Start();
            Console.WriteLine("Game server stand-in on " + server.Url + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
