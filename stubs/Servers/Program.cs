// Stand-in for the game's outside hosts: starts the match server (MatchServer.cs, for
// match.game.example:3001) and the web server (WebServer.cs, for the api, kansen, images and sound
// servers), both on 127.0.0.1 only.
// Usage: dotnet run --project stubs/Servers -- [--match-port 3001] [--web-port 3080]
//        [--convention NAME] [--god-points 3] [--think-ms 500]
using System;
using System.Threading;

namespace Servers
{
    static class Program
    {
        static int Main(string[] args)
        {
            int matchPort = 3001, webPort = 3080, godPoints = 3, thinkMs = 500;
            string convention = "-";
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException(args[i]);
                    switch (args[i])
                    {
                        case "--match-port": matchPort = int.Parse(value); break;
                        case "--web-port": webPort = int.Parse(value); break;
                        case "--convention": convention = value; break;
                        case "--god-points": godPoints = int.Parse(value); break;
                        case "--think-ms": thinkMs = int.Parse(value); break;
                        default: throw new ArgumentException(args[i]);
                    }
                    i++;
                }
            }
            catch (Exception)
            {
                Console.Error.WriteLine("usage: Servers [--match-port 3001] [--web-port 3080] [--convention NAME] [--god-points 3] [--think-ms 500]");
                return 2;
            }

            var match = new MatchServer(matchPort, convention, godPoints, thinkMs);
            var web = new WebServer(webPort);
            match.Start();
            web.Start();
            Console.WriteLine("Servers listening: match 127.0.0.1:{0}, web http://127.0.0.1:{1}/", match.Port, webPort);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
