using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The blade room, played from the start through its shipped views: browsing the tops (J3),
/// customising one (J4), the first-run tour to the tutorial battle and back to the title (J5, J20).
/// </summary>
public class BladeRoomTests
{
    /// <summary>
    /// From the title into the blade room, naming the player on a first run.
    /// </summary>
    static string EnterRoom(GameStart game)
    {
        bool named = GameStart.Save.HasUserName();
        game.Play("tap TapScreen", "wait 1");
        if (!named) game.Play("tap SaveButton");
        return game.Play("wait 2", "look");
    }

    static ChooseBladeDialog Dialog { get { return (ChooseBladeDialog)DialogManager.Instance.mActiveDialogs["ChooseBladeDialog"]; } }

    static ChooseBlade Room { get { return ((ChooseBladesState)GameStateManager.Instance.GetCurrentState()).GetChooseBlade(); } }

    static float Meter(string stat) { return Dialog.transform.Find("Stats/" + stat + "/Fill").GetComponent<Image>().fillAmount; }

    static bool Shown(BladeRoomTypeIcon icon) { return icon.mIcon.color.a == 1f; }

    /// <summary>
    /// The save of a player past the guided battle, whose room shows no tour page, with the first
    /// top chosen.
    /// </summary>
    static void PastTheTour()
    {
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        GameStart.Save.CurrentBlade = 0;
    }

    [Fact]
    public void NextAndPreviousStepThroughTheSavedTopsAndTheStatsAndTypeFollow()
    {
        GameStart game = new GameStart();
        // A third top, as bought in the store, after the two a first run holds.
        BladeConfiguration drift = System.Array.Find(BladeManager.Instance.GetBladeConfigurations(), c => c.Id == 1003);
        GameStart.Save.AddBlade(new BladeDescription(drift.GetTopPartId(), drift.GetMiddlePartId(), drift.GetBottomPartId(), 1, 1, 1) { Id = 1003 }, false);
        PastTheTour();
        Assert.Contains("BladeName: \"BULWARK\"", EnterRoom(game));
        float defense = Meter("Defense");
        Assert.Equal(BladeRoomModel.Instance.CurrentBlade.stats.Defense, defense, 3);
        Assert.True(Shown(Dialog.Icons.DefenseIcon) && !Shown(Dialog.Icons.AttackIcon));

        string look = game.Play("tap NextBlade", "wait 1", "look");
        Assert.Contains("BladeName: \"STORM\"", look);
        Assert.Contains("Parts: \"RING | RUSH\"", look);
        Assert.Equal(BladeRoomModel.Instance.CurrentBlade.stats.Defense, Meter("Defense"), 3);
        Assert.NotEqual(defense, Meter("Defense"), 3);
        Assert.True(Shown(Dialog.Icons.AttackIcon) && !Shown(Dialog.Icons.DefenseIcon));

        // A swipe to the left shows the next top, to the right the previous one; both ends wrap.
        Assert.Contains("BladeName: \"DRIFT\"", game.Play("swipe 700 400 300 400 0.3", "wait 1", "look"));
        Assert.True(Shown(Dialog.Icons.StaminaIcon) && !Shown(Dialog.Icons.AttackIcon));
        Assert.Contains("BladeName: \"BULWARK\"", game.Play("tap NextBlade", "wait 1", "look"));
        Assert.Contains("BladeName: \"DRIFT\"", game.Play("swipe 300 400 700 400 0.3", "wait 1", "look"));
        Assert.Contains("BladeName: \"STORM\"", game.Play("tap PrevBlade", "wait 1", "look"));
    }

    [Fact]
    public void ACustomisedTopIsSavedAndComesBackAfterARestart()
    {
        GameStart game = new GameStart();
        PastTheTour();
        // The top's second colour, as bought in the store.
        GameStart.Save.GetBladeDatabase().AddVariant(new BladePartId("Bulwark", 1, BladeManager.BladePartType.TOP));
        EnterRoom(game);

        // The middle by its button, the bottom by a swipe on the right half, the top's colour by its
        // swatch.
        string look = game.Play("tap ModifyBlade", "wait 1", "tap NextMiddle", "wait 1", "swipe 700 400 950 400 0.3", "wait 1",
            "tap TopSwatch1", "look");
        Assert.Contains("MiddleName: \"RING\"", look);
        Assert.Contains("BottomName: \"RUSH\"", look);
        Assert.Contains("Parts: \"RING | RUSH\"", game.Play("tap Save", "wait 1", "look"));

        game.Play("tap Back", "wait 1");
        Assert.Equal(BaseState.StateType.INTRO, GameStart.State);

        game.Restart();
        Assert.Contains("Parts: \"RING | RUSH\"", EnterRoom(game));
        PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(0);
        Assert.Equal(("Bulwark", 1, "Ring", "Rush"), (slot.mTop.ObjectName, slot.mTop.VariantId, slot.mMiddle.ObjectName, slot.mBottom.ObjectName));
        Assert.Equal(1, Room.GetCurrentTop().GetCurrentVariant());
    }

    [Fact]
    public void CancelOrBackWhileModifyingPutsTheSavedPartsBack()
    {
        GameStart game = new GameStart();
        PastTheTour();
        EnterRoom(game);
        PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(0);

        // Only unlocked parts are offered: the locked middle Wheel is passed over, and a locked
        // colour's swatch does nothing.
        game.Play("tap ModifyBlade", "wait 1", "tap NextMiddle", "wait 1", "tap NextMiddle", "wait 1", "tap MiddleSwatch1", "wait 1");
        Assert.Equal(("Hub", 0), (slot.mMiddle.ObjectName, Room.GetCurrentMiddle().GetCurrentVariant()));

        game.Play("swipe 300 400 50 400 0.3", "wait 1", "tap NextBottom", "wait 1");
        Assert.Equal(("Ring", "Rush"), (slot.mMiddle.ObjectName, slot.mBottom.ObjectName));
        string look = game.Play("tap Cancel", "wait 2", "look");
        Assert.Contains("Parts: \"HUB | ANCHOR\"", look);
        Assert.True(Room.IsFused());
        Assert.Equal(("Hub", "Anchor"), (slot.mMiddle.ObjectName, slot.mBottom.ObjectName));

        game.Play("tap ModifyBlade", "wait 1", "tap PrevBottom", "wait 1", "tap Back", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
        Assert.True(Room.IsFused());
        Assert.Equal("Anchor", slot.mBottom.ObjectName);
        Assert.Equal("Anchor", Room.GetCurrentBottom().GetBladePartId().ObjectName);
    }

    [Fact]
    public void TheFirstRunTourShowsTheFirstTopAndStartsTheTutorialBattleAndBackLeadsToTheTitle()
    {
        GameStart game = new GameStart();
        EnterRoom(game);

        // Back at the title with the second top chosen; the tour still brings the first one back.
        game.Play("tap NextBlade", "wait 1", "tap Back", "wait 1");
        Assert.Equal(BaseState.StateType.INTRO, GameStart.State);
        Assert.Equal(1, GameStart.Save.CurrentBlade);
        Assert.Contains("BladeName: \"BULWARK\"", EnterRoom(game));

        for (int page = 0; page < 6; page++) game.Play("tap NextTutorialPage");
        Assert.Contains("BattleTutorial: \"BATTLE\"", game.Play("look"));
        game.Play("tap NextTutorialPage", "wait 1");

        Assert.Equal(BaseState.StateType.LAUNCH, GameStart.State);
        Assert.True(((LaunchState)GameStateManager.Instance.GetCurrentState()).IsInTutorial());
        Assert.Equal("Bulwark", BladeManager.Instance.GetLocalBlade().Top.GetBladePartId().ObjectName);
    }

    [Fact]
    public void SwipesAndTapsDoNothingUnderATourPageAndModifyShowsTheTopsType()
    {
        GameStart game = new GameStart();
        string look = EnterRoom(game);
        Assert.Contains("WelcomeTutorial: \"WELCOME\"", look);
        Assert.Contains("BladeName: \"BULWARK\"", game.Play("swipe 700 400 300 400 0.3", "wait 1", "touch 512 350", "wait 0.1", "release", "wait 1", "look"));
        Assert.Equal("chooseBlade", BladeRoomModel.Instance.State);

        // Past the tour, the modify view opened first thing shows the top's own type.
        game.Restart();
        PastTheTour();
        EnterRoom(game);
        game.Play("tap ModifyBlade", "wait 1");
        BladeRoomTypeIconGroup icons = Dialog.transform.Find("ModifyStats/ModifyIcons").GetComponent<BladeRoomTypeIconGroup>();
        Assert.True(Shown(icons.DefenseIcon) && !Shown(icons.BalancedIcon));
    }
}
