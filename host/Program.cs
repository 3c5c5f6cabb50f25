// Starts the game on the engine stand-in, with the game's server stand-in on this machine, and
// reads one typed command a line (see Session.Help).
using System;
using System.IO;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            GameServer.Server server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER")))
            {
                string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "server.json");
                server = new GameServer.Server(data, Environment.GetEnvironmentVariable("GAME_SERVER_VERSION") ?? "1.0", Console.Out);
                int port = server.Start();
                Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
            }
            Session session = new Session(Console.Out);
            Console.WriteLine("Commands:\n" + Session.Help);
            session.Start();
            string line;
            while (!session.Quit && (line = Console.ReadLine()) != null)
                session.Execute(line);
            session.Close();
            server?.Dispose();
            return 0;
        }
    }
}
