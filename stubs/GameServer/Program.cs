/*
 * Stands in for the game's backend server, run on its own: GameServer <port> [dataFolder]
 * (port 0 picks a free one). It serves until its standard input closes or Enter is pressed.
 */
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            string url = GameServerHost.Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine("Game server stand-in listening on " + url);
            Console.In.ReadLine();
            GameServerHost.Stop();
        }
    }
}
