/*
 * Checks that save data survives restarts, in a private temporary folder. Each test instance
 * points Application.persistentDataPath at a new folder and reinitialises SaveLoadManager, and
 * Dispose deletes the folder and restores the path. One test writes, clears and rewrites player
 * stats, arenas, a header and a tournament, calling Initialize the way a restart would and reading
 * everything back. The other repeats the start-up pattern of unlock, load and save many times.
 * Every change is followed by an Update call before Initialize reads the folder again, and the
 * tests depend on that order.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : IDisposable
{
    /// <summary>
    /// The GUID keeps the folders of separate test instances apart.
    /// </summary>
    readonly string mFolder = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured when the field is initialised, before the constructor replaces the path.
    /// </summary>
    readonly string mOldFolder = Application.persistentDataPath;

    public SaveTests()
    {
        // Set before Initialize so the manager reads the new, empty folder.
        Application.persistentDataPath = mFolder;
        SaveLoadManager.Instance.Initialize();
    }

    public void Dispose()
    {
        // Deleted together with its contents (true), then the manager is reinitialised.
        if (Directory.Exists(mFolder)) Directory.Delete(mFolder, true);
        SaveLoadManager.Instance.Initialize();
        Application.persistentDataPath = mOldFolder;
    }

    /// <summary>
    /// Builds a blade whose three part names come from top, with all three levels set to level;
    /// Blade("Dragon", 9) gives Dragon, MiddleDragon and BottomDragon, each at level 9.
    /// </summary>
    static BladeDescription Blade(string top, int level)
    {
        return new BladeDescription(new BladePartId(top, 2, BladeManager.BladePartType.TOP),
            new BladePartId("Middle" + top, 0, BladeManager.BladePartType.MIDDLE),
            new BladePartId("Bottom" + top, 1, BladeManager.BladePartType.BOTTOM), level, level, level);
    }

    [Fact]
    public void SaveWrittenClearedAndWrittenAgainReadsBackAfterRestart()
    {
        SaveLoadManager save = SaveLoadManager.Instance;
        // Kept across the whole test to check that clearing and reinitialising keep the same file
        // object.
        SaveLoadManager.SaveLoadFile file = save.GetSaveLoadFile();

        PlayerSaveDataManager.PlayerStats stats = new PlayerSaveDataManager.PlayerStats { mPoints = 100, mUserName = "FIRST" };
        stats.Save();
        PlayerSaveDataManager.Arenas arenas = new PlayerSaveDataManager.Arenas();
        arenas.UnlockArena(7);
        arenas.Save();
        save.RequestSave();
        save.Update(0.02f);

        // The clear is kept on disk, and the file object stays the one the game holds.
        save.ClearSave();
        save.Update(0.02f);
        // Initialize reads the folder again, as a restart would.
        save.Initialize();
        Assert.Same(file, save.GetSaveLoadFile());
        Assert.Null(file.GetSaveLoadRecord("PlayerStats"));
        Assert.Null(file.GetSaveLoadRecord("Arenas"));

        // The clear left no Header record, so true creates the record and its Version field; the
        // value is checked after the next restart.
        file.GetSaveLoadRecord("Header", true).GetSaveLoadField("Version", true).Integer = PlayerSaveDataManager.kSaveFileVersion;
        stats = new PlayerSaveDataManager.PlayerStats { mPoints = 500, mMusicEnabled = false, mUserName = "SECOND", mNumTutorialState = (int)TutorialFlags.FirstBattle };
        stats.Save();
        arenas = new PlayerSaveDataManager.Arenas();
        arenas.UnlockArena(3);
        arenas.Save();
        // Compared exactly after reloading, so the stored date must keep its full precision.
        DateTime expires = DateTime.Now.AddDays(3);
        Tournament tournament = new Tournament
        {
            nameVariant = 4, entryCost = 250, restriction = TournamentManager.RestrictionType.Level, requiredLevel = 5,
            expires = expires, boss = Blade("Dragon", 9), opponents = new[] { Blade("Wolf", 2), Blade("Bull", 3) }
        };
        PlayerSaveDataManager.Instance.SaveTournament("WeeklyTournament", tournament);
        save.Update(0.02f);

        save.Initialize();
        Assert.Equal(PlayerSaveDataManager.kSaveFileVersion, file.GetSaveLoadRecord("Header").GetSaveLoadField("Version").Integer);
        PlayerSaveDataManager.PlayerStats loaded = new PlayerSaveDataManager.PlayerStats();
        loaded.Load();
        Assert.Equal(500, loaded.mPoints);
        Assert.False(loaded.mMusicEnabled);
        Assert.Equal("SECOND", loaded.mUserName);
        // mCurrentBlade was never set on the saved stats and reads back as -1.
        Assert.Equal(-1, loaded.mCurrentBlade);
        Assert.Equal((int)TutorialFlags.FirstBattle, loaded.mNumTutorialState);
        PlayerSaveDataManager.Arenas loadedArenas = new PlayerSaveDataManager.Arenas();
        loadedArenas.Load();
        Assert.True(loadedArenas.IsArenaUnlocked(3));
        // Arena 7 was unlocked before the clear, so its absence shows the clear reached the disk.
        Assert.False(loadedArenas.IsArenaUnlocked(7));

        Tournament back = PlayerSaveDataManager.Instance.LoadTournament("WeeklyTournament");
        Assert.Equal(expires, back.expires);
        Assert.Equal(TournamentManager.RestrictionType.Level, back.restriction);
        // requiredSpirit was never set and reads back as an empty string, not null.
        Assert.Equal(string.Empty, back.requiredSpirit);
        Assert.Equal("Dragon", back.boss.Top.ObjectName);
        Assert.Equal(9, back.boss.TopLevel);
        Assert.Equal(new[] { "Wolf", "Bull" }, Array.ConvertAll(back.opponents, o => o.Top.ObjectName));
    }

    [Fact]
    public void UnlockedArenasSurviveManyStarts()
    {
        PlayerSaveDataManager.Arenas arenas = new PlayerSaveDataManager.Arenas();
        arenas.UnlockArena(1);
        arenas.UnlockArena(2);
        arenas.Save();
        // Each start unlocks the default arena, then loads the saved ids, and saves them again.
        for (int start = 0; start < 300; start++)
        {
            // A new object each pass, as a fresh start of the game would make.
            arenas = new PlayerSaveDataManager.Arenas();
            arenas.UnlockArena(1);
            arenas.Load();
            arenas.Save();
        }
        // Arena 2 must still be there after 300 rounds of unlocking the default, loading and
        // saving, so merging the saved ids in loses none.
        Assert.True(arenas.IsArenaUnlocked(2));
    }
}
