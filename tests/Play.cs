// Drives the game through the host's scenes with typed commands, as a player would.
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Play : IDisposable
    {
        readonly StringWriter log = new StringWriter();
        public readonly Session Session;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        GameServer.Server server;

        /// <summary>A fresh game with its own saved data and, unless offline, its own server stand-in.</summary>
        public Play(string serverVersion = "1.0", bool start = true)
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(Dir, "prefs.json"));
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
            server = new GameServer.Server(Path.Combine(Dir, "server.json"), serverVersion, log);
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + server.Start());
            Session = new Session(log);
            if (start) Session.Start();
        }

        /// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
        public string Do(string commands)
        {
            int from = log.GetStringBuilder().Length;
            foreach (string line in commands.Split('\n'))
                Assert.True(Session.Execute(line), "command failed: " + line + "\n" + Log);
            return log.ToString().Substring(from);
        }

        public string Log { get { return log.ToString(); } }

        public static GameObject Find(string name) { return Session.Find(name); }

        public void Dispose()
        {
            Session.Close();
            server.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
