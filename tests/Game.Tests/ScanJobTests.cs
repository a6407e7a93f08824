using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Scanning a top's marker (J11) and an arena's (J12) from the blade room, played from the start with
/// the camera seeing a marker picture.
/// </summary>
public class ScanJobTests
{
    // The original ArUco words for the id bits 00, 01, 10, 11.
    static readonly string[] Words = { "10000", "10111", "01001", "01110" };

    /// <summary>
    /// A 160 x 120 BMP file, white but for the marker of this id in the centre: 7 x 7 cells of 4
    /// pixels, a black frame around five rows of two id bits each, highest first.
    /// </summary>
    static string Picture(int id)
    {
        string path = Path.Combine(Path.GetTempPath(), "marker-" + id + ".bmp");
        using (BinaryWriter w = new BinaryWriter(File.Create(path)))
        {
            // The file header ("BM", size, offset) and a 24-bit info header.
            w.Write((ushort)0x4D42);
            foreach (int v in new[] { 54 + 160 * 120 * 3, 0, 54, 40, 160, 120, 0x180001, 0, 160 * 120 * 3, 0, 0, 0, 0 })
                w.Write(v);
            // Rows run bottom first; the marker's rows 0..6 are the picture's rows 46..73 from the top.
            for (int y = 119; y >= 0; y--)
            {
                for (int x = 0; x < 160; x++)
                {
                    int i = (y - 46) >> 2, j = (x - 66) >> 2;
                    bool black = i >= 0 && j >= 0 && i < 7 && j < 7
                        && (i == 0 || j == 0 || i == 6 || j == 6 || Words[(id >> (2 * (5 - i))) & 3][j - 1] == '0');
                    byte grey = black ? (byte)20 : (byte)235;
                    w.Write(new[] { grey, grey, grey });
                }
            }
        }
        return path;
    }

    /// <summary>
    /// From the title into the blade room (naming the player on a first run) and on to the scan
    /// screen, whose camera sees the marker of this id (the camera's picture outlives a restart).
    /// </summary>
    static string OpenScan(GameStart game, int id)
    {
        bool named = GameStart.Save.HasUserName();
        game.Play("camera " + Picture(id), "tap TapScreen", "wait 1");
        if (!named) game.Play("tap SaveButton");
        return game.Play("wait 2", "tap ScanBlade", "wait 4", "look");
    }

    [Fact]
    public void ALockedTopsMarkerShowsItsPartsAndAfterTheScanBattleTheTopIsSavedAsScanned()
    {
        GameStart game = new GameStart();
        Assert.Contains("Layer: \"DRIFT\"", OpenScan(game, 1003 - 1));
        Assert.Equal(new[] { "Drift", "Wheel", "Glide" }, System.Array.ConvertAll(new[] { "LayerContainer", "DiskContainer", "DriverContainer" },
            c => GameObject.Find("BladePartsIntro(Clone)").transform.Find(c).GetChild(0).name));

        game.Play("tap Continue");
        Assert.Equal(BaseState.StateType.BATTLE, GameStart.State);
        // The blades start inside the stadium's bowl (radius 8), not where the blade room stood.
        Assert.InRange(BladeManager.Instance.GetLocalBlade().transform.position.magnitude, 1f, 8f);
        Assert.Contains("PUSH THE SPIRIT BUTTON", game.Play("wait 5", "look"));
        string unlock = game.Play("tap ActivateSpirit", "wait 8", "look");
        Assert.Equal(BaseState.StateType.SCAN_UNLOCK, GameStart.State);
        Assert.DoesNotContain("[ActivateSpirit]", unlock);
        game.Play("tap Continue", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        game.Restart();
        int slot = GameStart.Save.GetBladeSlotIndex(1003);
        Assert.True(slot >= 0 && GameStart.Save.GetBladeSlot(slot).mWasScanned);
        Assert.Contains("[DismissAlreadyScanned]", OpenScan(game, 1003 - 1));
    }

    [Fact]
    public void ALockedArenasMarkerUnlocksItAfterTheShowcaseLaunchAsTheCurrentArena()
    {
        GameStart game = new GameStart();
        Assert.Contains("ArenaName: \"VOLCANO STADIUM\"", OpenScan(game, 2 - 1));

        game.Play("tap Continue", "wait 3", "tap DismissScanInstructions", "tap ShowInstructions", "wait 1.2",
            "tap Tap", "wait 1", "tap Tap", "wait 1", "tap Tap", "wait 6");
        Assert.Equal(BaseState.StateType.LAUNCH, GameStart.State);
        Assert.True(DialogManager.Instance.mActiveDialogs.ContainsKey("ScanArenaUnlockDialog"));
        Assert.Equal((2, 2), (ArenaManager.Instance.GetCurrentArenaId(), GameStart.Save.CurrentArena));
        game.Play("tap Continue", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        game.Restart();
        Assert.True(GameStart.Save.IsArenaUnlocked(2));
        Assert.Contains("ArenaName: \"VOLCANO STADIUM\"", game.Play("tap TapScreen", "wait 2", "tap Play", "tap ComputerOpponent", "wait 3", "look"));
    }

    [Fact]
    public void TheScanScreenLeftByBackLeavesNoPartsShowcaseBehind()
    {
        GameStart game = new GameStart();
        Assert.Contains("Layer: \"DRIFT\"", OpenScan(game, 1003 - 1));
        game.Play("tap Back", "wait 1", "tap ScanBlade", "wait 1", "tap Back", "wait 1");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
        Assert.Null(GameObject.Find("BladePartsIntro(Clone)"));
    }

    [Fact]
    public void GameTimeRunsAgainAfterTheScanBattleEndsWithTheSpiritPromptUp()
    {
        GameStart game = new GameStart();
        OpenScan(game, 1003 - 1);
        Assert.Contains("PUSH THE SPIRIT BUTTON", game.Play("tap Continue", "wait 5", "look"));
        // The battle ends as it does on a burst: the prompt's dialog is hidden and the unlock shows.
        DialogManager.Instance.Hide("ScanTutorialDialog", null);
        GameStateManager.Instance.SwitchToState(BaseState.StateType.SCAN_UNLOCK, 0);
        game.Play("wait 2");
        Assert.Equal(1f, TimingManager.Instance.GetMultiplier());
    }
}
