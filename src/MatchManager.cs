/*
 * Keeps the score and statistics of a two-player match in one lazily created shared instance.
 * NewMatch starts a match and NewRound starts each round. Update advances the round clock, and
 * RecordPlayer1Win or RecordPlayer2Win add points until a side reaches 3. Once a side has 3
 * points, RecordMatchResults writes the outcome for the local blade slot to save data and sends
 * the totals to analytics.
 */
using UnityEngine;

public class MatchManager
{
	private static MatchManager s_Instance = null;

	// Round and trial data
	private int currentRound;	// increments every new round
	private int player1Wins;	// reset at the start of a match
	private int player2Wins;	// reset at the start of a match
	private float roundTime;	// reset at the start of each round

	private int? currentWin;	// null = neither won, player 1 won = 1, player2 = 2
	private int? matchWin;		// null = match is still in progress, player 1 won = 1, player2 = 2

	// Shockwave record data
	private int player1BurstWins;
	private int player2BurstWins;

	private int spiritUses = 0;
	private int abilityUses = 0;

	// Low Priority Members
	private bool burst;

	/// <summary>
	/// Survives NewMatch, and RecordMatchResults files the outcome under this slot, so it must be
	/// set before results are recorded.
	/// </summary>
	private int mBladeSlot;

    #region Singleton
    /// <summary>
    /// Creates the instance on first access, and every later call returns the same object.
    /// </summary>
    public static MatchManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new MatchManager();
            }
            return s_Instance;
        }
    }
    #endregion Singleton

    public void SetLocalPlayerBladeSlot(int slot)
    {
        mBladeSlot = slot;
    }

    public int GetLocalPlayerBladeSlot()
    {
        return mBladeSlot;
    }

    #region Recording Match Data
    public void RecordPlayer1Win(bool winByBurst)
    {
        // A burst win scores 2 points and any other win scores 1, capped at 3. For example, a
        // player with 2 points who wins by burst gets min(4, 3) = 3, which ends the match.
        player1Wins = Mathf.Min(player1Wins + (winByBurst ? 2 : 1), 3);
        currentWin = (currentWin == null) ? 1 : (int?)null;
        // Only the latest win's burst flag is kept, and RecordMatchResults passes it to save data.
        burst = winByBurst;

        if (winByBurst) player1BurstWins++;

        if (player1Wins >= 3)
            SetMatchWinner(1);
    }

    public void RecordPlayer2Win(bool winByBurst)
    {
        player2Wins = Mathf.Min(player2Wins + (winByBurst ? 2 : 1), 3);
        currentWin = (currentWin == null) ? 2 : (int?)null;
        burst = winByBurst;
        if (winByBurst) player2BurstWins++;

        if (player2Wins >= 3)
            SetMatchWinner(2);
    }

    private void SetMatchWinner(int playerId)
    {
        matchWin = (matchWin == null) ? playerId : (int?)null;
    }

    public int GetCurrentRound()
    {
        return currentRound;
    }

    public float GetRoundTime()
    {
        return roundTime;
    }

    public int GetPlayerWins(int playerId)
    {
        // Any id other than 1 returns player 2's wins.
        return (playerId == 1) ? player1Wins : player2Wins;
    }

    public int GetPlayer1Wins()
    {
        return player1Wins;
    }

    public int GetPlayer2Wins()
    {
        return player2Wins;
    }

    // 1 = player 1, 2 = player 2
    public int? GetRoundWinner()
    {
        return currentWin;
    }

    // 1 = player 1, 2 = player 2
    public int? GetMatchWinner()
    {
        return matchWin;
    }
    #endregion Recording Match Data

    public void RecordSpiritUsage()
    {
        spiritUses++;
    }

    public void RecordAbilityUsage()
    {
        abilityUses++;
    }

    #region Match Logic
    public void NewRound()
    {
        currentRound++;
        roundTime = 0.0f;
        currentWin = null;
    }

    public void Update(float time)
    {
        // Time is scaled by the timing multiplier, so at a multiplier of 0.5 a 0.02 s step adds
        // 0.01 s.
        roundTime += time * TimingManager.Instance.GetMultiplier();
	}

	public bool MatchIsOver()
	{
		// Uses the same 3-point threshold as the win-recording methods.
		return (player1Wins >= 3 || player2Wins >= 3);
	}

	public void RecordMatchResults()
	{
        // Does nothing before a side reaches 3 points, so calling it mid-match neither saves nor
        // reports.
        if (MatchIsOver())
        {
            // A match winner of 1 is saved as a win and 2 as a loss for the local blade slot, and
            // with no winner set the match counts as a draw.
            if (matchWin == 1)
            {
                PlayerSaveDataManager.Instance.AddPlayerWin(mBladeSlot, burst);
            }
            else if (matchWin == 2)
            {
                PlayerSaveDataManager.Instance.AddPlayerLoss(mBladeSlot, burst);
            }
            else
            {
                PlayerSaveDataManager.Instance.AddPlayerDraw(mBladeSlot);
            }
        
            AnalyticsManager.Instance.RecordBattle(player1Wins, player2Wins, player1BurstWins, player2BurstWins, currentRound + 1, spiritUses, abilityUses);
            PlayerSaveDataManager.Instance.SavePlayerData();
        }
	}

	public void NewMatch()
	{
		// Resets all match state except the blade slot and rules, and NewRound then raises the
		// round to 1.
		currentRound = 0;
		player1Wins = 0;
		player2Wins = 0;
        player1BurstWins = 0;
        player2BurstWins = 0;
        abilityUses = 0;
        spiritUses = 0;
		currentWin = null;
		matchWin = null;
		roundTime = 0.0f;
		burst = false;

	}
    #endregion Match Logic

    public bool GetBurst()
    {
        return burst;
    }

    /// <summary>
    /// The rules of a match: how long the launch charge counts down.
    /// </summary>
    public class MatchRules
    {
        /// <summary>
        /// Defaults to the launch state's launch time, and changes made through Rules() persist
        /// across matches because NewMatch keeps this object.
        /// </summary>
        public float chargeDuration = LaunchState.k_LaunchTime;
    }

    private MatchRules mRules = new MatchRules();

    public MatchRules Rules()
    {
        return mRules;
    }
}
