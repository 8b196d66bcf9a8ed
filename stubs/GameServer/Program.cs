// The game-server stand-in's command line: [--port N] (default the client's NetworkPort.Server)
// [--version V] (the client version it requires; by default it takes any).
using System;
using System.Threading;
using Networking;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = (int)NetworkingSettings.NetworkPort.Server;
            string version = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--version")
                    version = args[i + 1];
            }
            new Server().Start(port, version);
            Console.WriteLine("Game server stand-in on ws://127.0.0.1:" + port + "/ClientService" +
                (version != null ? ", requires client version " + version : ", takes any client version"));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
