// The start: plays the engine's part of loading the scene (the Main object and the scene-only
// GameTuningValues), then runs the player loop on commands from standard input or a script file.
//   dotnet run --project host -- [--data DIR] [--api URL] [--port N] [--script FILE]
// With --port the instance plays with another, and its frames take their real time.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string script = null;
        Application.persistentDataPath = Path.GetFullPath("PlayerData");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--data": Application.persistentDataPath = Path.GetFullPath(args[i + 1]); break;
                case "--api": DataManager.BaseURL = args[i + 1]; break;
                case "--port": NetworkConnectionManager.s_Port = int.Parse(args[i + 1]); PlayerLoop.realTime = true; break;
                case "--script": script = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        LoadScene();
        using (TextReader commands = script == null ? Console.In : new StreamReader(script))
            PlayerLoop.Run(commands);
        PlatformCore.ShutdownCore();
        return 0;
    }

    /// <summary>
    /// What the engine does on loading the game's scene: the tuning values and the Main object.
    /// </summary>
    public static void LoadScene()
    {
        new GameObject("GameTuningValues").AddComponent<GameTuningValues>();
        new GameObject("Main").AddComponent<Main>();
    }
}
