using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game as the start (host/) does, on a save folder of its own, and plays player-loop
/// commands. Restart ends the game as the start does and starts it again on the same folder with
/// fresh singletons, as a second run of the start would.
/// </summary>
public class GameStart
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
    static bool sRunning;

    public GameStart() { Restart(); }

    public void Restart()
    {
        if (sRunning) PlatformCore.ShutdownCore();
        foreach (Type t in typeof(Main).Assembly.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
        PlayerLoop.Reset();
        Application.persistentDataPath = Folder;
        Directory.CreateDirectory(Folder);
        Program.LoadScene();
        sRunning = true;
        PlayerLoop.Wait(2);
    }

    /// <summary>
    /// Runs the commands, one a line, and returns what the last look printed.
    /// </summary>
    public string Play(params string[] commands)
    {
        string look = null;
        foreach (string line in commands)
        {
            if (line == "look") look = PlayerLoop.Look();
            else PlayerLoop.Execute(line);
        }
        return look;
    }

    public static PlayerSaveDataManager Save { get { return PlayerSaveDataManager.Instance; } }

    public static BaseState.StateType State { get { return GameStateManager.Instance.GetCurrentState().Type; } }
}
