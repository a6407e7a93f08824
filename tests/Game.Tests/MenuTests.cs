/*
 * Plays the battle history, store, avatar track, tournament, input and dialog screens from a game
 * started by GameStart, through player-loop commands such as tap, wait, swipe, touch and look.
 * Most tests first play EnterRoom to reach the blade choice and then compare two things: the text
 * that look prints and the values held by PlayerSaveDataManager. RecordMatch writes match results
 * straight into the save, without playing a battle. Rows picks the history lines out of look's
 * output. Tournament opens and closes the tournament menu and returns its view with the countdown
 * lines removed, so two visits can be compared as strings.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle history (J9), the store (J10), the avatar track (J13) and the weekly tournament
/// (J14), played from the start.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// The taps and waits that take a new start to the blade-choice room, CHOOSEBLADE, where these
    /// tests begin.
    /// </summary>
    static readonly string[] EnterRoom = { "tap TapScreen", "wait 1", "tap SaveButton", "wait 2" };

    /// <summary>
    /// Records a match of the slot's top against a copy at the given level, as the end of a match
    /// does.
    /// </summary>
    static void RecordMatch(int slot, int wins, int losses, bool burst, int opponentLevel)
    {
        // The local top is built from the slot's own description. The remote top reuses the same
        // three parts, with the opponent level given in all three level fields.
        BladeDescription mine = GameStart.Save.GetBladeDescription(slot);
        BladeManager.Instance.SetLocalBlade(BladeManager.Instance.CreateBeyBlade(0, true, mine));
        BladeManager.Instance.SetRemoteBlade(BladeManager.Instance.CreateBeyBlade(1, false,
            new BladeDescription(mine.Top, mine.Middle, mine.Bottom, opponentLevel, opponentLevel, opponentLevel)));
        // The slot must be set on the new match before results are recorded, so they go to that
        // slot's history.
        MatchManager.Instance.NewMatch();
        MatchManager.Instance.SetLocalPlayerBladeSlot(slot);
        for (int i = 0; i < wins; i++) MatchManager.Instance.RecordPlayer1Win(burst);
        for (int i = 0; i < losses; i++) MatchManager.Instance.RecordPlayer2Win(burst);
        MatchManager.Instance.RecordMatchResults();
        // The blades are cleared so the next RecordMatch creates its own pair.
        BladeManager.Instance.ClearBlades();
    }

    /// <summary>
    /// One turn of a battle, as the battle tests play it: aim, Ready, three taps on the arc, the
    /// ability and the spirit.
    /// </summary>
    static readonly string[] Turn = { "swipe 500 300 525 300 0.2", "tap Ready", "wait 1.2", "tap Tap", "wait 1", "tap Tap", "wait 1", "tap Tap", "wait 0.8", "tap ActivateAbility1", "tap ActivateSpirit" };

    /// <summary>
    /// The rows the history lists, in order: results, level-ups and burst marks.
    /// </summary>
    static string[] Rows(string history)
    {
        // Lines are trimmed before the prefix test, and order is kept, so the rows come out in the
        // order the history shows them.
        return history.Split('\n').Select(l => l.Trim())
            .Where(l => l.StartsWith("Result:") || l.StartsWith("LevelUp:") || l.StartsWith("Burst:")).ToArray();
    }

    [Fact]
    public void HistoryListsTheMatchesPlayedNewestFirstFromTheRoomAndFromRecent()
    {
        GameStart game = new GameStart();
        // Marking both tutorial parts done lets the matches run without tutorial steps.
        GameStart.Save.CompletedTutorialPart(TutorialFlags.FirstBattle);
        GameStart.Save.CompletedTutorialPart(TutorialFlags.ContinueAfterBattle);
        game.Play(EnterRoom);
        for (int match = 0; match < 2; match++)
        {
            game.Play("tap Play", "tap ComputerOpponent", "wait 3", "tap RandomOpponent", "wait 3");
            // The turn count is capped at 100, so a match that never ends cannot hang the test.
            for (int turn = 0; turn < 100 && !MatchManager.Instance.MatchIsOver(); turn++)
                game.Play(Turn);
            game.Play("wait 8", "tap Continue", "wait 2");
        }
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(MatchManager.Instance.GetLocalPlayerBladeSlot());
        Assert.Equal(2, slot.mBattles.Count);
        string[] labels = { "WIN", "WIN", "DRAW", "LOSS", "LOSS" };
        // The expected rows are rebuilt from the saved results. 0 and 1 are wins, 2 is a draw, 3
        // and 4 are losses, and 1 and 4 also add a burst row.
        string[] rows = slot.mBattles.SelectMany(b => b.Result == 1 || b.Result == 4
            ? new[] { "Result: \"" + labels[b.Result] + "\"", "Burst: \"BURST\"" } : new[] { "Result: \"" + labels[b.Result] + "\"" }).ToArray();
        // With two battles each one counts as 50%. For example, one plain win and one burst win
        // give WinPercent 100% and BurstPercent 50%.
        int wins = slot.mBattles.Count(b => b.Result <= 1);
        int bursts = slot.mBattles.Count(b => b.Result == 1);

        string history = game.Play("tap ShowHistory", "wait 2", "look");
        Assert.Equal(BaseState.StateType.BATTLE_HISTORY, GameStart.State);
        Assert.Equal(rows, Rows(history));
        Assert.Contains("BattleCount: \"LAST 2 BATTLES\"", history);
        Assert.Contains("WinPercent: \"" + wins * 50 + "%\"", history);
        Assert.Contains("BurstPercent: \"" + bursts * 50 + "%\"", history);
        game.Play("tap CloseButton", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        // The same history opened from the recent-opponent choice lists the same rows. Closing it
        // returns to SINGLEPLAYERSETUP instead of the blade choice.
        history = game.Play("tap Play", "tap ComputerOpponent", "wait 3", "tap RecentOpponent", "wait 2", "look");
        Assert.Equal(BaseState.StateType.BATTLE_HISTORY, GameStart.State);
        Assert.Equal(rows, Rows(history));
        game.Play("tap CloseButton", "wait 2");
        Assert.Equal(BaseState.StateType.SINGLEPLAYERSETUP, GameStart.State);
    }

    [Fact]
    public void HistoryPutsALevelUpRowWhereTheLevelRoseAndCountsOnlyBurstWinsInTheBurstPercentage()
    {
        GameStart game = new GameStart();
        // The slot of the top with configuration 1002.
        int slot = GameStart.Save.GetBladeSlotIndex(1002);
        RecordMatch(slot, 2, 0, true, 5);   // a burst win over a level 5 top
        RecordMatch(slot, 0, 2, true, 1);   // a loss by a burst
        RecordMatch(slot, 3, 0, false, 5);  // a win, whose experience reaches level 2
        RecordMatch(slot, 3, 3, false, 1);  // both reach the end: a draw

        string history = game.Play(EnterRoom.Concat(new[] { "tap ShowHistory", "wait 2", "look" }).ToArray());

        // Newest first. The level-up row sits above the win that reached level 2. A burst row
        // follows each burst result, whether a win or a loss.
        Assert.Equal(new[] { "Result: \"DRAW\"", "LevelUp: \"2\"", "Result: \"WIN\"", "Result: \"LOSS\"", "Burst: \"BURST\"", "Result: \"WIN\"", "Burst: \"BURST\"" }, Rows(history));
        Assert.Contains("BattleCount: \"LAST 4 BATTLES\"", history);
        Assert.Contains("WinPercent: \"50%\"", history);
        // Two wins out of four give 50%, since the draw does not count. Only the burst win counts
        // toward bursts, so 1 of 4 gives 25%.
        Assert.Contains("BurstPercent: \"25%\"", history);
    }

    [Fact]
    public void BuyingATopPaysForItUnlocksItAndKeepsItAfterARestart()
    {
        GameStart game = new GameStart();
        // Enough points for a whole top.
        GameStart.Save.ModifyPoints(150000);

        string store = game.Play(EnterRoom.Concat(new[] { "tap Store", "wait 2", "look" }).ToArray());

        // The first filled store slot selling a whole top. Its list button carries the
        // configuration's layer part name.
        PlayerSaveDataManager.StoreList.StoreItem item = GameStart.Save.GetStoreItemList().mItems
            .First(i => i != null && i.mPartType == BladeManager.BladePartType.WHOLE);
        string top = BladeManager.Instance.GetBladeConfiguration(item.mVariant).Layer.PartName;
        Assert.Contains("[" + top + "]", store);
        // The price is printed with a thousands separator, so for example a cost of 12500 shows as
        // "12,500".
        Assert.Contains("Price: \"" + item.mCost.ToString("#,##0") + "\"", store);
        // The store lists eight priced items.
        Assert.Equal(8, store.Split('\n').Count(l => l.Contains("Price:")));

        string confirmation = game.Play("tap " + top, "wait 1", "look");
        Assert.Contains("[BuyButton]", confirmation);
        // The confirmation view shows a buy button, and the list button for the top is gone from
        // it.
        Assert.DoesNotContain("[" + top + "]", confirmation);

        game.Play("tap BuyButton", "wait 1");
        Assert.Equal(150000 - item.mCost, GameStart.Save.GetNumPoints());
        Assert.True(GameStart.Save.IsConfigurationUnlocked(item.mVariant));

        // Closing the confirmation returns to the list, where the item is now marked sold.
        Assert.Contains("Sold: \"SOLD\"", game.Play("tap CloseButton", "wait 1", "look"));
        game.Play("tap CloseButton", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);

        // Restart reloads from the same save folder, so the spent points and the new top's slot
        // must still be there.
        game.Restart();
        Assert.Equal(150000 - item.mCost, GameStart.Save.GetNumPoints());
        Assert.True(GameStart.Save.GetBladeSlotIndex(item.mVariant) >= 0);
    }

    [Fact]
    public void AVisitWithinTheWeekKeepsTheStockAndTheWeeksStart()
    {
        GameStart game = new GameStart();
        game.Play(EnterRoom.Concat(new[] { "tap Store", "wait 2", "tap CloseButton", "wait 2" }).ToArray());
        PlayerSaveDataManager.StoreList list = GameStart.Save.GetStoreItemList();
        // Each stock entry is reduced to name, variant and cost so the two visits can be compared
        // as strings.
        string[] stock = list.mItems.Where(i => i != null).Select(i => i.mPartName + i.mVariant + ":" + i.mCost).ToArray();

        // The stock was made six days ago; a visit now still shows it, with the week counted from then.
        list.TimeSaleStart = System.DateTime.Now.AddDays(-6);
        // The moved start is kept, to check that the visit neither resets it nor refills the
        // stock.
        System.DateTime made = list.TimeSaleStart;
        game.Play("tap Store", "wait 2");
        Assert.Equal(stock, list.mItems.Where(i => i != null).Select(i => i.mPartName + i.mVariant + ":" + i.mCost).ToArray());
        Assert.Equal(made, list.TimeSaleStart);
    }

    [Fact]
    public void ABoughtColourVariantIsPutOnTheTopsThatUseItAndABoughtArenaBecomesTheCurrentOne()
    {
        GameStart game = new GameStart();
        // Enough points for both a bottom and an arena.
        GameStart.Save.ModifyPoints(300000);
        game.Play(EnterRoom.Concat(new[] { "tap Store", "wait 2" }).ToArray());

        PlayerSaveDataManager.StoreList.StoreItem[] items = GameStart.Save.GetStoreItemList().mItems.Where(i => i != null).ToArray();
        PlayerSaveDataManager.StoreList.StoreItem bottom = items.First(i => i.mPartType == BladeManager.BladePartType.BOTTOM);
        PlayerSaveDataManager.StoreList.StoreItem arena = items.First(i => i.mPartType == BladeManager.BladePartType.ARENA);
        // The exact bottom variant on sale, used to check the unlock and the slots that use it.
        BladePartId variant = new BladePartId(bottom.mPartName, bottom.mVariant, BladeManager.BladePartType.BOTTOM);

        // The part is shown on a top that uses it.
        string confirmation = game.Play("tap " + BladeManager.Instance.GetBladeBottom(variant).PartName.ToUpper(), "wait 1", "look");
        // The confirmation names the part in capitals, followed by a closing quote.
        Assert.Contains(BladeManager.Instance.GetBladeBottom(variant).PartName.ToUpper() + "\"", confirmation);
        game.Play("tap BuyButton", "wait 1", "tap CloseButton", "wait 1");
        game.Play("tap " + ArenaManager.Instance.GetArenaDescs(arena.mVariant).ArenaName.ToUpper(), "wait 1", "tap BuyButton", "wait 1");

        Assert.Equal(300000 - bottom.mCost - arena.mCost, GameStart.Save.GetNumPoints());
        Assert.True(GameStart.Save.IsPartUnlocked(variant));
        // At least one slot now uses the bought variant, and no slot keeps another variant of the
        // same object name. So every top using that bottom got the new colour.
        Assert.Contains(GameStart.Save.mBladeSlots, s => s.mBottom == variant);
        Assert.DoesNotContain(GameStart.Save.mBladeSlots, s => s.mBottom.ObjectName == variant.ObjectName && s.mBottom != variant);
        Assert.True(GameStart.Save.IsArenaUnlocked(arena.mVariant));
        // Buying the arena also makes it the current arena.
        Assert.Equal(arena.mVariant, GameStart.Save.CurrentArena);
    }

    [Fact]
    public void AScannedTopsTrackRunsItsTimeShowsInProgressThenEndsInTheResults()
    {
        GameStart game = new GameStart();
        // A top added as a scan adds it, on a track of two seconds.
        BladeConfiguration scanned = BladeManager.Instance.GetBladeConfiguration(1003);
        BladeDescription description = new BladeDescription(scanned.GetTopPartId(), scanned.GetMiddlePartId(), scanned.GetBottomPartId(), 10, 10, 10);
        description.Id = scanned.Id;
        GameStart.Save.AddBlade(description, true);
        PlayerSaveDataManager.BladeSlot slot = GameStart.Save.GetBladeSlot(GameStart.Save.GetBladeSlotIndex(1003));
        // The track duration is in seconds, as the span check below shows.
        slot.mAvatarTrackDuration = 2;

        // The first top shown was not scanned.
        Assert.Contains("UNAVAILABLE", game.Play(EnterRoom.Concat(new[] { "tap AvatarTrackButton", "wait 1", "look" }).ToArray()));
        // The loop steps through at most three tops, until look shows the scanned top's name.
        game.Play("tap BackButton", "wait 1");
        for (int i = 0; i < 3 && !game.Play("look").Contains("BladeName: \"" + scanned.Layer.PartName + "\""); i++)
            game.Play("tap NextBlade", "wait 1");

        Assert.Contains("NEW TRACK", game.Play("tap AvatarTrackButton", "wait 0.5", "look"));
        Assert.True(slot.mTrackActive);
        // Starting the track sets its end exactly two seconds after its start.
        Assert.Equal(2, (slot.mTrackEnd - slot.mTrackStart).TotalSeconds);
        Assert.Contains("IN PROGRESS", game.Play("tap CheckButton", "wait 0.5", "tap AvatarTrackButton", "wait 0.5", "look"));

        game.Play("tap CheckButton", "wait 0.5");
        // The track's start and end are wall-clock times, so real time has to pass. Three seconds
        // outlasts the two-second track.
        Thread.Sleep(3000);
        Assert.Contains("[ContinueButton]", game.Play("tap AvatarTrackButton", "wait 2", "look"));
        Assert.Equal(BaseState.StateType.AVATARTRACKRESULTS, GameStart.State);
        // Showing the results clears the active track.
        Assert.False(slot.mTrackActive);

        game.Play("tap ContinueButton", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
    }

    /// <summary>
    /// Opens the tournament from the battle mode choice and goes back: what it showed, less the
    /// time left, which moves on, and with the number of opponents shown.
    /// </summary>
    static string Tournament(GameStart game)
    {
        // The menu is opened from the battle mode choice and closed back to the blade choice, with
        // the state checked at both ends.
        string look = game.Play("tap Play", "wait 1", "tap Tournament", "wait 2", "look");
        Assert.Equal(BaseState.StateType.TOURNAMENTMENU, GameStart.State);
        int opponents = GameObject.Find("OpponentsWithTimer").transform.childCount;
        game.Play("tap BackButton", "wait 2");
        Assert.Equal(BaseState.StateType.CHOOSEBLADE, GameStart.State);
        // Lines holding the countdown fields are dropped, because they change between visits. The
        // count of opponent children goes first.
        return opponents + " opponents\n" + string.Join("\n", look.Split('\n').Where(l => !l.Contains("Days") && !l.Contains("Hours") && !l.Contains("Minutes") && !l.Contains("Seconds")));
    }

    [Fact]
    public void TheProgressIntroEndsOnTheFirstCardWhereTheNextPlacesPanStarts()
    {
        // The game is started only for its singletons. No commands are played.
        new GameStart();
        // The progress view as its fields need it: a card with its texts, marks and spirit icons.
        TournamentCard card = new GameObject("Card").AddComponent<TournamentCard>();
        // A card is built by reflection. Each public field gets a child named after it, holding
        // either the child object itself or a new component of the field's type. Spirit icons
        // start inactive.
        foreach (System.Reflection.FieldInfo field in typeof(TournamentCard).GetFields())
        {
            GameObject part = new GameObject(field.Name);
            part.transform.SetParent(card.transform, false);
            if (field.FieldType == typeof(SpiritIcon)) part.SetActive(false);
            field.SetValue(card, field.FieldType == typeof(GameObject) ? part : (object)part.AddComponent(field.FieldType));
        }
        TournamentProgressDialog progress = new GameObject("Progress").AddComponent<TournamentProgressDialog>();
        progress.CardPrefab = card;
        progress.CardContainer = new GameObject("Cards").AddComponent<RectTransform>();
        progress.Title = new GameObject("Title").AddComponent<UnityEngine.UI.Text>();
        progress.Counter = new GameObject("Counter").AddComponent<UnityEngine.UI.Text>();
        Tournament tournament = TournamentManager.Instance.GetWeeklyTournament();

        // The intro for index 0 is played out for three seconds. Then index 1 is loaded, and its
        // pan must start where the first one ended.
        progress.LoadTournament(tournament, 0);
        PlayerLoop.Wait(3);
        float end = progress.CardContainer.anchoredPosition.x;
        progress.LoadTournament(tournament, 1);
        // The first card's centre is half a card (244) in.
        Assert.Equal(-122f, end, 1);
        Assert.Equal(end, progress.CardContainer.anchoredPosition.x, 1);
    }

    [Fact]
    public void TheWeeklyTournamentIsTheSameOnASecondVisitAndAfterARestart()
    {
        GameStart game = new GameStart();
        game.Play(EnterRoom);
        string first = Tournament(game);

        // The expected values come from the saved tournament, so the view is checked against the
        // save and not against constants.
        Tournament tournament = GameStart.Save.LoadTournament("WeeklyTournament");
        Assert.StartsWith(tournament.opponents.Length + " opponents", first);
        // The title is generated with a literal backslash-n as the separator, which is how it is
        // expected to appear in the view.
        Assert.Contains("Name: \"" + tournament.GenerateTitle("\\n") + "\"", first);
        Assert.Contains("Requirement: \"", first);
        Assert.Contains("EntryCost: \"" + tournament.entryCost + "\"", first);
        Assert.Contains("Coins: \"+" + tournament.currencyReward + " \"", first);
        Assert.Contains("Experience: \"+" + tournament.experienceReward + " \"", first);

        // A second visit, and a visit after a restart on the same folder, must show the same
        // tournament.
        Assert.Equal(first, Tournament(game));
        game.Restart();
        game.Play("tap TapScreen", "wait 2");
        Assert.Equal(first, Tournament(game));
    }

    [Fact]
    public void TheTournamentChosenWhileTheTopStillFusesOpensTheTournament()
    {
        GameStart game = new GameStart();
        game.Play(EnterRoom);
        // Save is followed at once by Play and Tournament, with no wait. The tournament must still
        // open once the top's fusing has finished.
        game.Play("tap ModifyBlade", "wait 1", "tap Save", "tap Play", "tap Tournament", "wait 4");
        Assert.Equal(BaseState.StateType.TOURNAMENTMENU, GameStart.State);
    }

    [Fact]
    public void AHandlerThatRemovesItselfOnATapLeavesTheOthersToHearIt()
    {
        GameStart game = new GameStart();
        int taps = 0, oneShots = 0;
        InputManager.InputEventHandlerDelegate oneShot = null;
        // oneShot is declared as null first so the lambda can refer to itself and remove itself
        // while it is being called.
        oneShot = pos => { oneShots++; InputManager.Instance.RemoveEventHandler(oneShot); };
        // The counter is added before oneShot, so it must still hear both taps even after oneShot
        // has removed itself during the first tap.
        InputManager.Instance.AddEventHandler(InputManager.InputEventType.TAPPED, pos => taps++);
        InputManager.Instance.AddEventHandler(InputManager.InputEventType.TAPPED, oneShot);
        // Each touch and release, 0.1 s apart, counts as one tap. So two taps are expected, and
        // one call to oneShot.
        for (int i = 0; i < 2; i++) game.Play("touch 500 700", "wait 0.1", "release", "wait 0.1");
        Assert.Equal((2, 1), (taps, oneShots));
    }

    [Fact]
    public void AModalDialogCountsEachTimeItIsShownAndHideAllLeavesNoneActive()
    {
        GameStart game = new GameStart();
        DialogController history = DialogManager.Instance.mDialogs["BattleHistory"].GetComponent<DialogController>();
        // The history dialog is made modal for this test and set back in finally, even when an
        // assertion fails.
        history.Modal = true;
        try
        {
            string[] open = { "tap ShowHistory", "wait 2" }, close = { "tap CloseButton", "wait 2" };
            // The dialog is opened three times and closed twice, so it is showing at the end and a
            // modal is active.
            game.Play(EnterRoom.Concat(open).Concat(close).Concat(open).Concat(close).Concat(open).ToArray());
            Assert.True(DialogManager.Instance.ModalActive);
            // HideAll must leave no modal active, however many times the dialog was shown.
            DialogManager.Instance.HideAll();
            Assert.False(DialogManager.Instance.ModalActive);
        }
        finally { history.Modal = false; }
    }
}
