using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle against the computer (J6, with its launch, J7), the guided first battle (J5) and
/// pause, camera and quit (J19), played from the start through the shipped views; and the headless
/// simulator.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// One turn of play: a short drag to aim, Ready, then three taps as the marker crosses the lit
    /// middle of the arc (it starts 0.7 s after Ready and sweeps out and back every 2 s), then the
    /// driver ability and the spirit when their buttons show. A tap on something not shown does
    /// nothing, so turns are played until the match ends.
    /// </summary>
    internal static readonly string[] Turn = { "swipe 500 300 525 300 0.2", "tap Ready", "wait 1.2", "tap Tap", "wait 1", "tap Tap", "wait 1", "tap Tap", "wait 0.8", "tap ActivateAbility1", "tap ActivateSpirit" };

    /// <summary>
    /// A named player who has played the guided battle and bought a second arena, in the arena and
    /// opponent choice.
    /// </summary>
    static GameStart ComputerOpponent()
    {
        GameStart game = new GameStart();
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        GameStart.Save.UnlockArena(2);
        game.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2", "tap Play", "tap ComputerOpponent", "wait 3");
        Assert.Equal(BaseState.StateType.SINGLEPLAYERSETUP, GameStart.State);
        return game;
    }

    internal static bool MatchOver { get { return GameStart.State == BaseState.StateType.RESULTS && MatchManager.Instance.MatchIsOver(); } }

    [Fact]
    public void AMatchAgainstACustomOpponentIsPlayedToItsEndAndTheSaveKeepsItsResult()
    {
        GameStart game = ComputerOpponent();
        // The player's top is 100 XP short of level 2, which any result passes.
        int slotIndex = GameStart.Save.CurrentBlade;
        string top = GameStart.Save.GetBladeSlot(slotIndex).mTop.ObjectName;
        GameStart.Save.GetBladeDatabase().AddExperiencePoints(top, BladeManager.BladePartType.TOP, 24900);
        Assert.Contains("ArenaName: \"VOLCANO STADIUM\"", game.Play("look"));
        Assert.Contains("ArenaName: \"CLASSIC STADIUM\"", game.Play("tap NextArena", "wait 1", "look"));

        // The next top, at level 3 (the slider counts from 0), against the player's level 1.
        string custom = game.Play("tap CustomOpponent", "wait 1", "tap NextTop", "type TopLevel 2", "look");
        string name = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade().GetCurrentTop().PartName;
        Assert.Contains("PartName: \"" + name + "\"", custom);
        Assert.Contains("Level: \"3\"", custom);
        string card = game.Play("tap Play", "wait 3", "look");
        Assert.Contains("Name: \"" + name + "\"", card);
        Assert.Contains("Underdog: \"UNDERDOG\"", card);
        BeyBlade opponent = BladeManager.Instance.GetRemoteBlade();
        Assert.Equal((name, 3, 1), (opponent.Top.PartName, opponent.Top.Level, opponent.Bottom.Level));
        Assert.Equal((1, 1), (ArenaManager.Instance.GetCurrentArenaId(), GameStart.Save.CurrentArena));
        string rival = opponent.Top.GetBladePartId().ObjectName;

        Assert.Equal(slotIndex, MatchManager.Instance.GetLocalPlayerBladeSlot());
        List<string> rounds = new List<string>();
        for (int turn = 0; turn < 100 && !MatchOver; turn++)
        {
            game.Play(Turn);
            string look = game.Play("look");
            if (look.Contains("YOU WON") || look.Contains("YOU LOST") || look.Contains("YOU TIED")) rounds.Add(look);
        }
        Assert.True(MatchOver);
        Assert.NotEmpty(rounds);

        string results = game.Play("wait 8", "look");
        // The top's meter passes level 2 and stops on the level-up screen until it is dismissed.
        Assert.Contains("Level: \"2\"\n          Part: \"" + top.ToUpper() + "\"", results.Replace("\r", ""));
        Assert.DoesNotContain("[LevelUpContinue]", game.Play("tap LevelUpContinue", "wait 8", "look"));
        MatchResultModel model = MatchResultModel.Instance;
        int? winner = MatchManager.Instance.GetMatchWinner();
        int won = winner == 1 ? 1 : 0;
        Assert.Contains("Headline: \"" + new[] { "DRAW", "VICTORY", "DEFEAT" }[winner ?? 0] + "\"", results);
        Assert.Contains("Total: \"+" + (model.Coins + model.BonusCoins).ToString("#,##0") + "\"", results);
        Assert.Contains("XP: \"+" + (model.Result.topXP + model.BonusXP).ToString("#,##0") + "\"", results);
        // A win by a burst earns 100 coins more; one over the stronger top earns 200 XP a level of its
        // top, doubled for each level between.
        Assert.Equal(won * (MatchManager.Instance.GetBurst() ? 100 : 0), model.BonusCoins);
        Assert.Equal(won * 200 * 3 * 4, model.BonusXP);

        game.Play("tap Continue", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        game.Restart();
        PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(slotIndex);
        Assert.Equal(model.Coins + model.BonusCoins, GameStart.Save.GetNumPoints());
        Assert.Equal((won, winner == 2 ? 1 : 0, winner == null ? 1 : 0), (slot.mWins, slot.mLosses, slot.mDraws));
        Assert.Equal(24900 + model.Result.topXP + model.BonusXP, GameStart.Save.GetBladeTopExp(top));
        PlayerSaveDataManager.BladeBattle battle = Assert.Single(slot.mBattles);
        Assert.Equal((rival, 3), (battle.OpponentTop.ObjectName, battle.OpponentLevel));
    }

    [Fact]
    public void ASwipeOverTheUpperMiddleOrLowerThirdOfTheOpponentZoneChangesItsTopMiddleOrBottom()
    {
        GameStart game = ComputerOpponent();
        game.Play("tap CustomOpponent", "wait 1");
        ChooseBlade opponent = ((ChooseOpponentState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade();
        System.Func<string[]> parts = () => new[] { opponent.GetCurrentTop().PartName, opponent.GetCurrentMiddle().PartName, opponent.GetCurrentBottom().PartName };

        // The zone is 100 high around the screen's centre (384 up).
        foreach (int part in new[] { 0, 1, 2 })
        {
            string[] before = parts();
            game.Play("swipe 530 " + (424 - 40 * part) + " 330 " + (424 - 40 * part) + " 0.3", "wait 1");
            string[] after = parts();
            for (int i = 0; i < 3; i++)
                Assert.Equal(i == part, before[i] != after[i]);
        }
    }

    [Fact]
    public void TheNextArenasNameShowsAfterItsReveal()
    {
        GameStart game = ComputerOpponent();
        Transform arenas = DialogManager.Instance.mActiveDialogs["SinglePlayerDialog"].transform.Find("ArenaSelect");
        // Both names are laid out alike, the second as wide as the first.
        Assert.Contains("ArenaName: \"CLASSIC STADIUM\"", game.Play("tap NextArena", "wait 1", "look"));
        Assert.Equal(1f, arenas.Find("NameMask").GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void ALevelUpOfTheBottomReachedJustAsTheLastMeterFillsReturnsToTheResults()
    {
        GameStart game = ComputerOpponent();
        string bottom = GameStart.Save.GetBladeSlot(GameStart.Save.CurrentBlade).mBottom.ObjectName;
        game.Play("tap RandomOpponent", "wait 3");
        for (int turn = 0; turn < 100 && !MatchOver; turn++)
            foreach (string command in Turn) if (!MatchOver) game.Play(command);
        // Before the results show, the bottom is put where the match's XP took it exactly to level
        // 2, as a bottom that short of it before the match would be.
        GameStart.Save.GetBladeDatabase().AddExperiencePoints(bottom, BladeManager.BladePartType.BOTTOM, 25000 - GameStart.Save.GetBladeBottomExp(bottom));

        Assert.Contains("[LevelUpContinue]", game.Play("wait 8", "look"));
        Assert.Equal(bottom, MatchResultModel.Instance.CurrentLevelUpPart.GetBladePartId().ObjectName);
        // The game's log (what the start prints) tells of no fault on the way back to the results.
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        System.Console.SetOut(log);
        try { Assert.Contains("[Continue]", game.Play("tap LevelUpContinue", "wait 2", "look")); }
        finally { System.Console.SetOut(console); }
        Assert.DoesNotContain("Exception", log.ToString());
        game.Play("tap Continue", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
    }

    /// <summary>
    /// A first run through the tour into the guided battle, up to its rules; returns what they show.
    /// </summary>
    static string GuidedBattleRules(GameStart game)
    {
        game.Play("tap TapScreen", "wait 1", "tap SaveButton", "wait 2");
        for (int page = 0; page < 7; page++) game.Play("tap NextTutorialPage");
        string look = "";
        for (int second = 0; second < 30 && !look.Contains("[ContinueFromRules]"); second++) look = game.Play("wait 1", "look");
        return look;
    }

    [Fact]
    public void TheGuidedBattleEndsInTheBladeRoomWithTheFirstBattleSaved()
    {
        GameStart game = new GameStart();

        // The rules and the prompt to the instructions come first, with no launch button.
        string look = GuidedBattleRules(game);
        Assert.Contains("[ShowInstructions]", look);
        Assert.DoesNotContain("[Ready]", look);
        game.Play("tap ContinueFromRules", "tap ShowInstructions", "tap Ready", "wait 1.2", "tap Tap", "wait 1", "tap Tap", "wait 1", "tap Tap");

        // Each help card holds the game until its button is tapped.
        HashSet<string> cards = new HashSet<string>();
        for (int second = 0; second < 150 && GameStart.State != BaseState.StateType.CHOOSEBLADE; second++)
        {
            look = game.Play("wait 1", "look");
            foreach (string card in new[] { "ActivateAbility", "ContinueFromOrb", "ActivateSpirit" })
            {
                if (!look.Contains("[" + card + "]")) continue;
                game.Play("wait 1");
                float time = MatchManager.Instance.GetRoundTime();
                game.Play("wait 1");
                Assert.Equal(time, MatchManager.Instance.GetRoundTime());
                cards.Add(card);
                game.Play("tap " + card);
            }
        }
        Assert.Equal(3, cards.Count);
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
        Assert.Contains("BladeName: \"BULWARK\"", game.Play("wait 1", "look"));
        Assert.True(GameStart.Save.HasCompletedTutorialPart(TutorialFlags.FirstBattle));

        game.Restart();
        Assert.True(GameStart.Save.HasCompletedTutorialPart(TutorialFlags.FirstBattle));
    }

    [Fact]
    public void GameTimeRunsAgainAfterTheGuidedBattleEndsWithAHelpCardUp()
    {
        GameStart game = new GameStart();
        string look = GuidedBattleRules(game);
        game.Play("tap ContinueFromRules", "tap ShowInstructions", "tap Ready", "wait 1.2", "tap Tap", "wait 1", "tap Tap", "wait 1", "tap Tap");
        for (int second = 0; second < 60 && !look.Contains("[ActivateAbility]") && !look.Contains("[ActivateSpirit]"); second++) look = game.Play("wait 1", "look");
        Assert.Contains("[Activate", look);

        // The battle ends as it does on a burst: the help's dialog is hidden and the room shows.
        DialogManager.Instance.Hide("TutorialDialog", null);
        GameStateManager.Instance.SwitchToState(BaseState.StateType.CHOOSEBLADE, -1);
        game.Play("wait 2");
        Assert.Equal(1f, TimingManager.Instance.GetMultiplier());
    }

    [Fact]
    public void PauseStopsTheBattleClockTheCameraCanBeChosenAndQuitRecordsNothing()
    {
        GameStart game = ComputerOpponent();
        game.Play("tap RandomOpponent", "wait 3");
        for (int turn = 0; turn < 10 && GameStart.State != BaseState.StateType.BATTLE; turn++) game.Play(Turn);

        // The game's time slows to a stop over a second.
        Assert.Contains("[ResumeGame]", game.Play("tap PauseGame", "wait 1.5", "look"));
        float time = MatchManager.Instance.GetRoundTime();
        game.Play("wait 2");
        Assert.Equal(time, MatchManager.Instance.GetRoundTime());
        game.Play("tap ResumeGame", "wait 2");
        Assert.True(MatchManager.Instance.GetRoundTime() > time + 0.5f);

        // The follow camera stays 3 above the player's top, the automatic one 2 above and behind.
        Transform blade = BladeManager.Instance.GetLocalBlade().transform;
        game.Play("type SwitchCamera 1", "wait 1");
        Assert.Equal(3f, Camera.main.transform.position.y - blade.position.y, 1);
        game.Play("type SwitchCamera 0", "wait 1");
        Assert.Equal(2f, Camera.main.transform.position.y - blade.position.y, 1);

        Assert.Contains("[Quit]", game.Play("tap PauseGame", "tap ConfirmQuit", "look"));
        game.Play("tap Quit", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        game.Restart();
        PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(0);
        Assert.Equal((0, 0, 0, 0), (GameStart.Save.GetNumPoints(), slot.mWins, slot.mLosses, slot.mDraws));
    }

    [Fact]
    public void SimulatedMatchesAllEndAndAreCounted()
    {
        GameStart game = new GameStart();
        BeyBlade mine = BladeManager.Instance.CreateBeyBlade(1, true, GameStart.Save.GetBladeDescription(0));
        BeyBlade theirs = BladeManager.Instance.CreateBeyBlade(2, true, BladeManager.Instance.GetRandomBlade(1));
        BattleSimulator.SimulationResults results = null;

        // As the blade selector calls it: every match runs to its end within the next frame.
        BattleSimulator.Instance.Simulate(r => results = r, mine, theirs, 5);
        game.Play("wait 0.1");

        Assert.Equal(5, results.mNumSimulations);
        Assert.InRange(results.mBlade0NumWins + results.mBlade1NumWins, 0, 5);
        Assert.True(results.mShortestMatch > 0 && results.mShortestMatch <= results.mAveTime && results.mAveTime <= results.mLongestMatch);
        Assert.Equal(BaseState.StateType.BLADESELECTOR, GameStart.State);
        Assert.False(BattleSimulator.Instance.IsActive());
    }

    [Fact]
    public void TheGuidedBattleWonWithoutABurstIsSavedAndEndsInTheBladeRoom()
    {
        GameStart game = new GameStart();
        GuidedBattleRules(game);
        game.Play("tap ContinueFromRules", "tap ShowInstructions", "tap Ready", "wait 1.2", "tap Tap", "wait 1", "tap Tap", "wait 1", "tap Tap");
        for (int second = 0; second < 30 && GameStart.State != BaseState.StateType.BATTLE; second++) game.Play("wait 1");

        // A hit that takes the rival's hit points and no burst points: it spins out whole.
        BeyBlade local = BladeManager.Instance.GetLocalBlade(), remote = BladeManager.Instance.GetRemoteBlade();
        NetworkMessageManager.Instance.SendMessage(NetworkMessageIds.BLADE_DAMAGE_MESSAGE_ID,
            new BladeDamageMessage(local.Id, 0f, 0f, remote.Id, 2f * BladeAttributes.k_healthCap, 0f, Vector3.zero), true);
        for (int second = 0; second < 30 && GameStart.State == BaseState.StateType.BATTLE; second++)
            game.Play("wait 1", "tap ActivateAbility", "tap ContinueFromOrb", "tap ActivateSpirit");
        Assert.False(remote.IsExploding);
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
        Assert.True(GameStart.Save.HasCompletedTutorialPart(TutorialFlags.FirstBattle));
    }

    [Fact]
    public void AShotStillFlyingWhenTheTopsAreClearedIsRetiredWithoutAFault()
    {
        GameStart game = new GameStart();
        BladeManager blades = BladeManager.Instance;
        blades.SetLocalBlade(blades.CreateBeyBlade(1, true, GameStart.Save.GetBladeDescription(0)));
        blades.SetRemoteBlade(blades.CreateBeyBlade(2, false, blades.GetRandomBlade(1)));
        // Fired at the rival as a spirit attack fires, far enough off to be still flying.
        ProjectileManager.Instance.CreateProjectile(new Vector3(5, 3, 5), Vector3.right, 0.2f, 0f, 0.25f, 2,
            ProjectileManager.EffectId.WaterBall, ProjectileManager.EffectId.WaterExplode, Vector3.zero);
        game.Play("wait 0.1");
        Assert.True(ProjectileManager.Instance.DoesProjectileWithTargetExist(2));

        // The next state clears the tops as the battle ends.
        blades.ClearBlades();
        int faults = PlayerLoop.sExceptions;
        game.Play("wait 1.5");
        Assert.Equal(faults, PlayerLoop.sExceptions);
        Assert.False(ProjectileManager.Instance.DoesProjectileWithTargetExist(2));
    }

    [Fact]
    public void TheLaunchMeterRevealsEveryCellAndItsMarkerTurnsOnTheLastCell()
    {
        GameStart game = ComputerOpponent();
        game.Play("tap RandomOpponent");
        for (int second = 0; second < 10 && !game.Play("wait 1", "look").Contains("[Ready]"); second++) { }
        // A sweep out and back in half a second reaches its turn on a frame's end.
        RipMiniGame meter = (RipMiniGame)DialogManager.Instance.mActiveDialogs["RipMiniGame"];
        meter.CycleTime = 0.5f;
        int faults = PlayerLoop.sExceptions;
        game.Play("swipe 500 300 525 300 0.2", "tap Ready", "wait 2");
        Assert.Equal(faults, PlayerLoop.sExceptions);
        foreach (Transform cell in meter.CellTemplate.transform.parent)
            if (cell.gameObject != meter.CellTemplate) Assert.Equal(1f, cell.GetComponent<Flicker>().MaxValue);
    }

    /// <summary>
    /// A bar minigame, built as its view would hold it: a cell template and the max cell, each with
    /// its flicker, border, indicator and hit mark.
    /// </summary>
    static TimingBar Bar()
    {
        GameObject root = new GameObject("TimingBar");
        TimingBar bar = root.AddComponent<TimingBar>();
        GameObject[] cells = { new GameObject("CellTemplate"), new GameObject("MaxCell") };
        foreach (GameObject cell in cells)
        {
            cell.AddComponent<RectTransform>().SetParent(root.transform, false);
            cell.AddComponent<Flicker>();
            foreach (string name in new[] { "Border", "Indicator", "Hit" }) new GameObject(name).AddComponent<Image>().transform.SetParent(cell.transform, false);
        }
        bar.CellTemplate = cells[0];
        bar.MaxCell = cells[1];
        bar.Background = new GameObject("Background").AddComponent<Image>();
        bar.TutorialPrompt = new GameObject("TutorialPrompt");
        bar.PerfectFeedback = new GameObject("PerfectFeedback");
        bar.EarlyFeedback = new GameObject("EarlyFeedback");
        bar.LateFeedback = new GameObject("LateFeedback");
        return bar;
    }

    [Fact]
    public void TheBarMinigameAfterItsTutorialRoundRunsOutItsClockInTheNextRound()
    {
        GameStart game = new GameStart();
        TimingBar bar = Bar();
        // The tutorial round holds the clock on the max cell until the tap.
        game.Play("wait 3.5");
        Assert.Equal(0f, bar.GetScore());
        bar.Click();
        Assert.Equal(1f, bar.GetScore());
        Assert.True(GameStart.Save.HasCompletedTutorialPart(TutorialFlags.BarMinigame));

        // The next round, untapped, ends when its time is up with the lit cell's score.
        bar.Reset();
        game.Play("wait 3.5");
        Assert.True(bar.GetScore() > 0f);
    }

    [Fact]
    public void TheLevelUpGlowFadesFullyInAndDoesSoAgainWhenOpenedOnceMore()
    {
        GameStart game = ComputerOpponent();
        string top = GameStart.Save.GetBladeSlot(GameStart.Save.CurrentBlade).mTop.ObjectName;
        GameStart.Save.GetBladeDatabase().AddExperiencePoints(top, BladeManager.BladePartType.TOP, 24900);
        game.Play("tap RandomOpponent", "wait 3");
        for (int turn = 0; turn < 100 && !MatchOver; turn++) game.Play(Turn);
        Assert.Contains("[LevelUpContinue]", game.Play("wait 8", "look"));

        // The 2 s fade starts 0.25 s after the 0.75 s scale and ends at full alpha.
        LevelUpPartGlowController glow = DialogManager.Instance.mActiveDialogs["MatchResultsDialog"].transform.Find("LevelUp/Glow").GetComponent<LevelUpPartGlowController>();
        CanvasGroup group = glow.GetComponent<CanvasGroup>();
        game.Play("wait 3");
        Assert.Equal(1f, group.alpha);
        glow.Open(0.25f);
        game.Play("wait 3");
        Assert.Equal(1f, group.alpha);
    }

    [Fact]
    public void ASpiritThumbWithNoTopToShowStaysClear()
    {
        new GameStart();
        GameObject thumb = new GameObject("Spirit");
        UnityEngine.UI.Image image = thumb.AddComponent<UnityEngine.UI.Image>();
        thumb.AddComponent<SpiritThumbSetter>();
        PlayerLoop.Step();
        Assert.Equal(0f, image.color.a);
    }
}
