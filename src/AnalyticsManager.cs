/*
 * Turns battle results and blade, part-variant and arena purchases into string attribute
 * dictionaries, sends each as a named event through TagEvent and bumps matching profile counters
 * through IncrementProfileAttribute. One shared instance is created on first use of Instance.
 * RecordBattle also reads the local and remote blades from BladeManager, while the purchase
 * methods depend only on their arguments.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager
{ 
    private static AnalyticsManager s_Instance;

    public AnalyticsManager()
    {
    }

    /// <summary>
    /// Creates the shared instance on first access, and later reads return that same object.
    /// </summary>
    public static AnalyticsManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AnalyticsManager();
            }
            return s_Instance;
        }
    }

    public void Initialize(string userId)
    {
    }

    public void TagEvent(string eventName, Dictionary<string, string> attributes)
    {
    }

    public void SetProfileAttribute(string attributeName, long value)
    {
    }

    public void SetProfileAttribute(string attributeName, string value)
    {
    }

    public void IncrementProfileAttribute(string attributeName, long value)
    {
    }

    public void UploadData()
    {
    }

    /// <summary>
    /// Player 1 is the local blade and player 2 the remote one. Both blades' parts are dereferenced
    /// before anything is recorded, so a null blade throws with no counter changed.
    /// </summary>
    public void RecordBattle(int player1Score, int player2Score, int player1Bursts, int player2Bursts, int rounds, int spiritUses, int abilityUses)
    {
        BeyBlade player1Blade = BladeManager.Instance.GetLocalBlade();
        BeyBlade player2Blade = BladeManager.Instance.GetRemoteBlade();

        // Every numeric value is stored as its decimal string, e.g. a Top at level 3 gives
        // PlayerTopLvl = "3".
        Dictionary<string, string> att = new Dictionary<string, string>();
        att["PlayerTop"] = player1Blade.Top.PartName;
        att["PlayerTopLvl"] = player1Blade.Top.Level.ToString();
        att["PlayerMiddle"] = player1Blade.Middle.PartName;
        att["PlayerMiddleLvl"] = player1Blade.Middle.Level.ToString();
        att["PlayerBottom"] = player1Blade.Bottom.PartName;
        att["PlayerBottomLvl"] = player1Blade.Bottom.Level.ToString();
        att["OpponentTop"] = player2Blade.Top.PartName;
        att["OpponentTopLvl"] = player2Blade.Top.Level.ToString();
        att["OpponentMiddle"] = player2Blade.Middle.PartName;
        att["OpponentMiddleLvl"] = player2Blade.Middle.Level.ToString();
        att["OpponentBottom"] = player2Blade.Bottom.PartName;
        att["OpponentBottomLvl"] = player2Blade.Bottom.Level.ToString();
        att["Score"] = player1Score.ToString();
        att["OpponentScore"] = player2Score.ToString();
        att["Bursts"] = player1Bursts.ToString();
        att["OpponentBursts"] = player2Bursts.ToString();
        att["SpiritUses"] = spiritUses.ToString();
        att["AbilityUses"] = abilityUses.ToString();
        att["Rounds"] = rounds.ToString();

        // Outcome compares only the scores: 3 vs 2 gives Win and increments Wins, 2 vs 3 gives
        // Loss and 2 vs 2 gives Draw. Exactly one of the three counters rises, and Matches rises
        // on every call.
        if (player1Score > player2Score)
        {
            att["Outcome"] = "Win";
            IncrementProfileAttribute("Wins", 1);
        }
        else if (player1Score < player2Score)
        {
            att["Outcome"] = "Loss";
            IncrementProfileAttribute("Losses", 1);
        }
        else
        {
            att["Outcome"] = "Draw";
            IncrementProfileAttribute("Draws", 1);
        }
        IncrementProfileAttribute("Matches", 1);

        // Unlike the purchase methods, this one updates the counters before the event is tagged.
        TagEvent("Battle", att);
    }

    public void RecordBladePurchase(string productName, int scanId, bool scanned)
    {
        Dictionary<string, string> att = new Dictionary<string, string>();
        att["ProductName"] = productName;
        att["ScanId"] = scanId.ToString();
        // bool.ToString yields "True" or "False", and the same flag then picks which single
        // counter is incremented.
        att["Scanned"] = scanned.ToString();

        TagEvent("BladePurchase", att);

        if (scanned)
        {
            IncrementProfileAttribute("NumBladesScanned", 1);
        }
        else
        {
            IncrementProfileAttribute("NumBladesPurchased", 1);
        }
    }

    public void RecordVariantPurchase(string partName, int variantId )
    {
        Dictionary<string, string> att = new Dictionary<string, string>();
        att["PartName"] = partName;
        att["VaraintId"] = variantId.ToString();

        TagEvent("VariantPurchase", att);

        // Every variant purchase adds one here, with no scanned or purchased split.
        IncrementProfileAttribute("NumVariantPurchases", 1);
    }

    public void RecordArenaPurchase(int id, bool scanned)
    {
        Dictionary<string, string> att = new Dictionary<string, string>();
        att["ArenaId"] = id.ToString();
        att["Scanned"] = scanned.ToString();

        TagEvent("ArenaPurchase", att);

        if (scanned)
        {
            IncrementProfileAttribute("NumArenasScanned", 1);
        }
        else
        {
            IncrementProfileAttribute("NumArenasPurchased", 1);
        }
    }
}
