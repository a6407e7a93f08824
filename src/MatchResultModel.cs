using UnityEngine;

/// <summary>
/// Data for the match results flow, gathered by Init from the match outcome and the amounts
/// PlayerSaveDataManager recorded for it. State is "results" or "levelUp"; setting it dispatches
/// "change".
/// </summary>
public class MatchResultModel : EventDispatcher
{
	/// <summary>
	/// The outcome: its headline string id and the base XP each part earned for it.
	/// </summary>
	public class MatchResult
	{
		public string headlineID;
		public int topXP;
		public int middleXP;
		public int bottomXP;

		public MatchResult(string headlineID, int topXP, int middleXP, int bottomXP)
		{
			this.headlineID = headlineID;
			this.topXP = topXP;
			this.middleXP = middleXP;
			this.bottomXP = bottomXP;
		}
	}

	private static MatchResultModel s_Instance;

	public static MatchResultModel Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new MatchResultModel();

			return s_Instance;
		}
	}

	public MatchResults results;
	public int summaryCueID;

	public MatchResult Result;

	// Coins and XP earned, base and bonus apart.
	public int Coins;
	public int BonusCoins;
	public int XP;
	public int BonusXP;

	// Each part's XP total after the match.
	public int TopXP;
	public int MiddleXP;
	public int BottomXP;

	public BeyBlade CurrentBeyBlade;

	// The part the level-up screen shows and the level it reached.
	public BladePart CurrentLevelUpPart;
	public int CurrentLevelUpPartLevel;

	private string _state = "results";

	public string State
	{
		get { return _state; }
		set
		{
			_state = value;
			DispatchEvent(CHANGE);
		}
	}

	/// <summary>
	/// Must run after MatchManager.RecordMatchResults. Player 1 is the local player, as there.
	/// </summary>
	public void Init()
	{
		PlayerSaveDataManager save = PlayerSaveDataManager.Instance;

		int? winner = MatchManager.Instance.GetMatchWinner();

		if (winner == 1)
		{
			Result = new MatchResult("battle_results_victory_headline", PlayerSaveDataManager.kTopExpPointsPerWin,
				PlayerSaveDataManager.kMiddleExpPointsPerWin, PlayerSaveDataManager.kBottomExpPointsPerWin);
		}
		else if (winner == 2)
		{
			Result = new MatchResult("battle_results_defeat_headline", PlayerSaveDataManager.kTopExpPointsPerLoss,
				PlayerSaveDataManager.kMiddleExpPointsPerLoss, PlayerSaveDataManager.kBottomExpPointsPerLoss);
		}
		else
		{
			Result = new MatchResult("battle_results_draw_headline", PlayerSaveDataManager.kTopExpPointsPerDraw,
				PlayerSaveDataManager.kMiddleExpPointsPerDraw, PlayerSaveDataManager.kBottomExpPointsPerDraw);
		}

		Coins = save.LastPoints;
		BonusCoins = save.LastPointsBonus;
		XP = save.LastExp;
		BonusXP = save.LastExpBonus;

		CurrentBeyBlade = BladeManager.Instance.GetLocalBlade();

		TopXP = save.GetBladeTopExp(CurrentBeyBlade.Top.GetBladePartId().ObjectName);
		MiddleXP = save.GetBladeMiddleExp(CurrentBeyBlade.Middle.GetBladePartId().ObjectName);
		BottomXP = save.GetBladeBottomExp(CurrentBeyBlade.Bottom.GetBladePartId().ObjectName);

		CurrentLevelUpPart = null;
		CurrentLevelUpPartLevel = 0;
		_state = "results";
	}
}
