using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game as the start (host/) does, on a save folder of its own, and plays player-loop
/// commands. Restart starts it again on the same folder, as a second run of the start would.
/// </summary>
public class GameStart
{
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

    public GameStart() { Restart(); }

    public void Restart()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = Folder;
        Directory.CreateDirectory(Folder);
        Program.LoadScene();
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
