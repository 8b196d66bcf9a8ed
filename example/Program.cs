// The start of the game client: it plays Unity's part. It registers the scenes, loads the first one
// and runs the player loop in real time; the commands typed on standard input run on the loop.
// Usage: Example [--port N] [--editor]. GAME_SERVER_HOST points the client at the server.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Networking;
using UnityEngine;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = Array.IndexOf(args, "--port");
            if (port >= 0)
                NetworkingSettings.ServerPort = (NetworkingSettings.NetworkPort)int.Parse(args[port + 1]);
            EngineHost.IsEditor = Array.IndexOf(args, "--editor") >= 0;
            // The editor keeps its own PlayerPrefs, apart from the player's.
            if (EngineHost.IsEditor)
                EngineHost.PlayerPrefsPath = Path.Combine(Path.GetDirectoryName(EngineHost.PlayerPrefsPath), "EditorPlayerPrefs.txt");
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Login");

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            float next = 0;
            while (!EngineHost.QuitRequested)
            {
                EngineHost.Step();
                string line;
                if (Time.realtimeSinceStartup >= next && lines.TryTake(out line))
                {
                    try
                    {
                        next = Time.realtimeSinceStartup + Commands.Run(line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine((e.InnerException ?? e).Message);
                    }
                }
                Thread.Sleep(15);
            }
        }
    }
}
