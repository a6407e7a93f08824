/*
 * Keeps the player's saved progress in one lazily created instance. That progress covers blade
 * slots built from part configurations, experience per part, unlocked variants, player stats and
 * settings, store stock, unlocked arenas, and the figures from the last match result. Initialize
 * must run first: it creates the sub-objects and seeds slots and arenas from entries flagged
 * Unlocked. LoadPlayerData then either lays the saved data over those defaults or, when the header
 * is missing or the version differs, clears the save and writes the defaults. Each sub-object
 * reads and writes its own named record in the shared SaveLoadManager file, and SavePlayerData
 * writes them all before requesting a save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class PlayerSaveDataManager
{
  /// <summary>
  /// LoadPlayerData compares this with the "Version" field of the "Header" record, and any other
  /// stored value clears the save, so changing this number discards every existing player's data on
  /// the next load.
  /// </summary>
  public const int kSaveFileVersion = 10;

  /// <summary>
  /// Points added to PlayerStats.mPoints per match result; a burst win also gets
  /// kPointBonusForBurst, so it earns 500 + 100 = 600.
  /// </summary>
  public const int kPointsPerWin = 500;
  public const int kPointsPerDraw = 50;
  public const int kPointsPerLoss = 25;
  public const int kPointBonusForBurst = 100;

  /// <summary>
  /// Base experience per result for each part type; AddPlayerWin adds the same level-difference
  /// bonus to all three parts on top of these.
  /// </summary>
  public const int kTopExpPointsPerWin = 2000;
  public const int kTopExpPointsPerDraw = 1000;
  public const int kTopExpPointsPerLoss = 500;

  public const int kMiddleExpPointsPerWin = 2000;
  public const int kMiddleExpPointsPerDraw = 1000;
  public const int kMiddleExpPointsPerLoss = 500;

  public const int kBottomExpPointsPerWin = 2000;
  public const int kBottomExpPointsPerDraw = 1000;
  public const int kBottomExpPointsPerLoss = 500;

  /// <summary>
  /// Cumulative experience thresholds: entry i is the least total for level i + 1, so 25000 reaches
  /// level 2 and 75000 level 3. GetLevelFromExpPoints caps its result at 5, so entries from 775000
  /// up never raise the level it returns.
  /// </summary>
  public static readonly int[] kExpLevels = new int[]
  {
    0,
    25000,
    75000,
    175000,
    375000,
    775000,
    1575000,
    3175000,
    6375000,
    12775000
  };

  /// <summary>
  /// Stat multiplier per level, read by GetLevelBonus with a 1-based level, so level 5 maps to 1.0
  /// and levels 1 to 4 map to smaller values.
  /// </summary>
  public static readonly float[] kStatLevelMult = new float[]
  {
    0.48225f,
    0.57870f,
    0.69444f,
    0.83333f,
    1.0f,
    1.1f,
    1.2f,
    1.3f,
    1.4f,
    1.5f
  };

  /// <summary>
  /// Indexed by the level difference between two matching parts in
  /// GetLevelDifferenceDamageModifier; a difference of zero takes a separate branch there, so entry
  /// 0 is not reached from that method.
  /// </summary>
  public static readonly float[] kLevelDiffScaleMultiplier = new float[]
  {
    1.0f,
    1.125f,
    1.25f,
    1.5f,
    2.0f,
    2.5f,
    3.0f,
    3.5f,
    4.0f,
    4.5f
  };

  /// <summary>
  /// The list index is the slot index that CurrentBlade, GetBladeSlot, the match result methods and
  /// the "BladeSlotN" record names all use, so reordering this list changes which slot each of them
  /// points at.
  /// </summary>
  public List<BladeSlot> mBladeSlots;

  /// <summary>
  /// Creates the instance on first access but does not call Initialize, so the sub-objects stay
  /// null until a caller runs Initialize.
  /// </summary>
  public static PlayerSaveDataManager Instance
  {
    get
    {
      if (s_Instance == null)
        s_Instance = new PlayerSaveDataManager();

      return s_Instance;
    }
  }

  /// <summary>
  /// Builds every sub-object anew, so a second call discards all in-memory progress. mBladeSlots
  /// and mArenas must exist before CreateInitalSlots, because it adds default slots and arenas to
  /// both.
  /// </summary>
  public void Initialize()
  {
    mStringBuilder = new StringBuilder(64);
    mBladeDatabase = new PlayerBladeDatabase();
    mBladeSlots = new List<BladeSlot>();
    mPlayerStats = new PlayerStats();
    mStoreItemList = new StoreList();
    mArenas = new Arenas();

    CreateInitalSlots();
  }

  /// <summary>
  /// Saved data is laid over the defaults that Initialize built, so Initialize must run before this
  /// method.
  /// </summary>
  public void LoadPlayerData()
  {
    bool clearOldSave = false;

    SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

    SaveLoadManager.SaveLoadRecord headerRecord = saveFile.GetSaveLoadRecord("Header");

    // When a header exists but has no Version field, clearOldSave stays false and the save loads
    // as it is.
    if (headerRecord != null)
    {
      SaveLoadManager.SaveLoadField versionField = headerRecord.GetSaveLoadField("Version");

      if (versionField != null)
      {
        // Any other version wipes storage through ClearSave, and the code below then rebuilds the
        // header.
        if (versionField.Integer != kSaveFileVersion)
        {
          SaveLoadManager.Instance.ClearSave();

          clearOldSave = true;
        }
      }
    }
    else
      clearOldSave = true;

    // Starting fresh: the header and Version field are created with the create flag, stamped with
    // the current version, and the defaults from Initialize are saved so the next load passes the
    // version check.
    if (clearOldSave == true)
    {
      headerRecord = saveFile.GetSaveLoadRecord("Header", true);

      SaveLoadManager.SaveLoadField versionField = headerRecord.GetSaveLoadField("Version", true);

      versionField.Integer = kSaveFileVersion;

      SavePlayerData();
    }
    else
    {
      // Slots load first because LoadBladeSlots merges saved slots into the default slots that
      // CreateInitalSlots made; the other sub-objects each read their own record.
      LoadBladeSlots(saveFile);
      mBladeDatabase.Load();
      mPlayerStats.Load();
      mStoreItemList.Load();
      mArenas.Load();
    }
  }

  /// <summary>
  /// Each sub-object writes into its own record, so their order here does not matter; only
  /// RequestSave at the end asks SaveLoadManager to store the file.
  /// </summary>
  public void SavePlayerData()
  {
    SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

    SaveBladeSlots(saveFile);
    mBladeDatabase.Save();
    mPlayerStats.Save();
    mStoreItemList.Save();
    mArenas.Save();

    // Setters such as MusicEnabled, CurrentBlade and SetUserName only change memory, so their
    // values persist only once this method or another RequestSave path runs.
    SaveLoadManager.Instance.RequestSave();
  }

  /// <summary>
  /// TutorialFlags values act as bit masks: OR-ing keeps parts marked earlier, and a flag with
  /// several bits marks all of them at once.
  /// </summary>
  public void CompletedTutorialPart(TutorialFlags part)
  {
    mPlayerStats.mNumTutorialState |= (int)part;
  }

  public bool MusicEnabled
  {
    get { return mPlayerStats.mMusicEnabled; }

    set
    {
      mPlayerStats.mMusicEnabled = value;
    }
  }

  public bool SFXEnabled
  {
    get { return mPlayerStats.mSFXEnabled; }

    set
    {
      mPlayerStats.mSFXEnabled = value;
    }
  }

  public bool PushNotificationsEnabled
  {
    get { return mPlayerStats.mPushNotificationsEnabled; }

    set
    {
      mPlayerStats.mPushNotificationsEnabled = value;
    }
  }

  /// <summary>
  /// True when any bit of part is set, so for a flag with several bits one completed bit is enough.
  /// </summary>
  public bool HasCompletedTutorialPart(TutorialFlags part)
  {
    return ((mPlayerStats.mNumTutorialState & (int)part) != 0);
  }

  public void ResetTutorial()
  {
    mPlayerStats.mNumTutorialState = 0;
  }

  /// <summary>
  /// The name joins the two generated name parts picked by the tumbler indexes and appends the
  /// numeric suffix unless it is -1; with suffix 7 the result is first part, second part, then "7".
  /// Returns an empty string while either tumbler is still -1.
  /// </summary>
  public string UserName
  {
    get
    {

      if (HasUserName() == true)
      { 
        string name = NameGeneratorUtility.GetFirstName(mPlayerStats.mNameTumbler1) + NameGeneratorUtility.GetSecondName(mPlayerStats.mNameTumbler2);

        if (mPlayerStats.mNameSuffix != -1)
          name += mPlayerStats.mNameSuffix;  

        return name;
      }

      return string.Empty;
    }
  }

  public string UserToken
  {
    get
    { 
      return mPlayerStats.mUserToken;
    }
  }

  public int NameTumbler1
  {
    get
    {
      return mPlayerStats.mNameTumbler1;
    }
  }

  public int NameTumbler2
  {
    get
    {
      return mPlayerStats.mNameTumbler2;
    }
  }

	/// <summary>
	/// Sets only the tumbler indexes; the suffix comes from InitializeUser.
	/// </summary>
	public void SetUserName(int tumbler1, int tumbler2)
  {
    mPlayerStats.mNameTumbler1 = tumbler1;
    mPlayerStats.mNameTumbler2 = tumbler2;  
  }

  /// <summary>
  /// A suffix of -1 means UserName appends nothing.
  /// </summary>
  public void InitializeUser(string userToken, int nameSuffix)
  { 
    mPlayerStats.mUserToken = userToken;
    mPlayerStats.mNameSuffix = nameSuffix;
  }

  /// <summary>
  /// -1 is the PlayerStats default and marks a tumbler as not yet chosen.
  /// </summary>
  public bool HasUserName()
  {
    return (mPlayerStats.mNameTumbler1 != -1 && mPlayerStats.mNameTumbler2 != -1);
  }

  public StoreList GetStoreItemList()
  {
    return mStoreItemList;
  }

  /// <summary>
  /// Returns null for any index outside the list rather than throwing.
  /// </summary>
  public BladeSlot GetBladeSlot(int index)
  {
    if (index >= 0 && index < mBladeSlots.Count)
      return mBladeSlots[index];

    return null;
  }

  /// <summary>
  /// slotIndex must name an existing slot. The levels come from experience stored under each part's
  /// object name, so all variants of a part share one level.
  /// </summary>
  public BladeDescription GetBladeDescription(int slotIndex)
  {
    BladeSlot slot = GetBladeSlot(slotIndex);

    return new BladeDescription(slot.mTop, slot.mMiddle, slot.mBottom, GetBladeSlotTopPartLevel(slotIndex), GetBladeSlotMiddlePartLevel(slotIndex), GetBladeSlotBottomPartLevel(slotIndex));
  }

  /// <summary>
  /// Returns the first slot whose configuration ids hold configurationId, and 0 when none does, so
  /// an unknown id looks the same as slot 0.
  /// </summary>
  public int GetBladeSlotIndex(int configurationId)
  {
    for (int index = 0; index < mBladeSlots.Count; ++index)
    {
      if (mBladeSlots[index].mConfigurationIds.Contains(configurationId) == true)
        return index;
    }

    return 0;
  }

  /// <summary>
  /// An index out of range gives 0, below the lowest level of 1 that GetLevelFromExpPoints can
  /// return.
  /// </summary>
  public int GetBladeSlotTopPartLevel(int index)
  {
    if (index >= 0 && index < mBladeSlots.Count)
      return GetBladeTopLevel(mBladeSlots[index].mTop.ObjectName);



    return 0;
  }

  public int GetBladeSlotMiddlePartLevel(int index)
  {
    if (index >= 0 && index < mBladeSlots.Count)
      return GetBladeMiddleLevel(mBladeSlots[index].mMiddle.ObjectName);

    

    return 0;
  }

  public int GetBladeSlotBottomPartLevel(int index)
  {
    if (index >= 0 && index < mBladeSlots.Count)
      return GetBladeBottomLevel(mBladeSlots[index].mBottom.ObjectName);

    return 0;
  }
  
  /// <summary>
  /// Experience is looked up by object name and part type only, so the variant id of partId has no
  /// effect.
  /// </summary>
  public int GetBladePartLevel(BladePartId partId)
  {
    return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(partId.ObjectName, partId.PartType));
  }

  public int GetBladeTopLevel(string part)
  {
    return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.TOP));
  }

  public int GetBladeMiddleLevel(string part)
  {
    return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.MIDDLE));
  }

  public int GetBladeBottomLevel(string part)
  {
    return GetLevelFromExpPoints(mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.BOTTOM));
  }

  /// <summary>
  /// These return raw totals, which are not capped the way levels are.
  /// </summary>
  public int GetBladeTopExp(string part)
  {
    return mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.TOP);
  }

  public int GetBladeMiddleExp(string part)
  {
    return mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.MIDDLE);
  }

  public int GetBladeBottomExp(string part)
  {
    return mBladeDatabase.GetExperiencPoints(part, BladeManager.BladePartType.BOTTOM);
  }

  public PlayerBladeDatabase GetBladeDatabase()
  {
    return mBladeDatabase;
  }

  /// <summary>
  /// A known configuration id does nothing. A new configuration whose top name matches an existing
  /// slot replaces that slot's parts and records the variants. Anything else records the variants
  /// and makes a new slot, and the touched slot becomes current.
  /// </summary>
  public void AddBlade(BladeDescription description, bool wasScanned)
  {
    // For each slot in turn, the id check runs before the top-name check, so a slot earlier in the
    // list with the same top name is replaced even when a later slot already holds this
    // configuration id.
    for (int index = 0; index < mBladeSlots.Count; ++index)
    {
      if (mBladeSlots[index].mConfigurationIds.Contains(description.Id) == true)
      {
        return;
      }
      else if (description.Top.ObjectName == mBladeSlots[index].mTop.ObjectName)
      {
        mBladeDatabase.AddVariant(description.Top);
        mBladeDatabase.AddVariant(description.Middle);
        mBladeDatabase.AddVariant(description.Bottom);

        // OR keeps a slot marked scanned once any configuration added to it was scanned.
        mBladeSlots[index].mWasScanned |= wasScanned;

        mBladeSlots[index].mTop = description.Top;
        mBladeSlots[index].mMiddle = description.Middle;
        mBladeSlots[index].mBottom = description.Bottom;

        mBladeSlots[index].AddConfigurationId(description.Id);

        // The replaced slot becomes the current blade.
        mPlayerStats.mCurrentBlade = index;

        return;
      }
    }

    // No slot matched: the three variants are recorded and a new slot is appended with this
    // configuration id.
    mBladeDatabase.AddVariant(description.Top);
    mBladeDatabase.AddVariant(description.Middle);
    mBladeDatabase.AddVariant(description.Bottom);

    BladeSlot newSlot = new BladeSlot(description.Top, description.Middle, description.Bottom);

    newSlot.AddConfigurationId(description.Id);
    newSlot.mWasScanned = wasScanned;

    mBladeSlots.Add(newSlot);

    // The appended slot is last, so its index is Count - 1.
    mPlayerStats.mCurrentBlade = mBladeSlots.Count - 1;
  }

  /// <summary>
  /// Compares only object names, not part types, against every slot, so all slots sharing the part
  /// take the variant. Only a top match changes the current blade, and when several slots match,
  /// the last one in the list becomes current.
  /// </summary>
  public void EquipVariant(BladePartId id)
  {
    for (int slotIndex = 0; slotIndex < mBladeSlots.Count; ++slotIndex)
    {
      BladeSlot slot = mBladeSlots[slotIndex];

      if (id.ObjectName == slot.mTop.ObjectName)
      { 
        slot.mTop = id;

        mPlayerStats.mCurrentBlade = slotIndex;
      }

      if (id.ObjectName == slot.mMiddle.ObjectName)
      { 
        slot.mMiddle = id;
      }

      if (id.ObjectName == slot.mBottom.ObjectName)
      { 
        slot.mBottom = id;
      } 
    }
  }

  /// <summary>
  /// The first slot with the same top object name decides. That exact top variant must also be in
  /// the variant database, otherwise the result is false even when the slot was scanned.
  /// </summary>
  public bool HasBladeBeenScanned(BladeDescription description)
  {
    for (int index = 0; index < mBladeSlots.Count; ++index)
    {
      if (description.Top.ObjectName == mBladeSlots[index].mTop.ObjectName)
      {
        if (mBladeDatabase.IsVariantUnlocked(description.Top) == true)
          return mBladeSlots[index].mWasScanned;
        else
          return false;
      }
    }

    return false;
  }

  /// <summary>
  /// Same rule as the overload above, using the configuration's top part id.
  /// </summary>
  public bool HasBladeBeenScanned(BladeConfiguration configuration)
  {
    for (int index = 0; index < mBladeSlots.Count; ++index)
    {
      if (configuration.GetTopPartId().ObjectName == mBladeSlots[index].mTop.ObjectName)
      {
        if (mBladeDatabase.IsVariantUnlocked(configuration.GetTopPartId()) == true)
          return mBladeSlots[index].mWasScanned;
        else
          return false;
      }
    }

    return false;
  }

  /// <summary>
  /// True when any slot lists the id; ids are added by CreateInitalSlots, AddBlade and slot
  /// loading.
  /// </summary>
  public bool IsConfigurationUnlocked(int id)
  {
    for (int index = 0; index < mBladeSlots.Count; ++index)
    { 
      if (mBladeSlots[index].mConfigurationIds.Contains(id) == true)
        return true;
    }

    return false;
  }

  /// <summary>
  /// A part counts as unlocked when some unlocked configuration uses that object, matched by its
  /// Layer, Disk or Driver name against ObjectName, and either that configuration's default variant
  /// equals the requested one or the variant was recorded through AddVariant. Each configuration
  /// scans every slot through IsConfigurationUnlocked.
  /// </summary>
  public bool IsPartUnlocked(BladePartId id)
  { 
    BladeConfiguration[] bladeConfigurations = BladeManager.Instance.GetBladeConfigurations();

    for (int configIndex = 0; configIndex < bladeConfigurations.Length; ++configIndex)
    {
      if (IsConfigurationUnlocked(bladeConfigurations[configIndex].Id) == true)
      {
        if (id.PartType == BladeManager.BladePartType.TOP)
        {
                // Is this part comming from the part list and the configuration it belongs in is unlocked
          if (bladeConfigurations[configIndex].Layer.name == id.ObjectName &&
              (bladeConfigurations[configIndex].TopVariant == id.VariantId || mBladeDatabase.IsVariantUnlocked(id) == true))
          {
              return true;
          }

        }
        else if (id.PartType == BladeManager.BladePartType.MIDDLE)
        {
          if (bladeConfigurations[configIndex].Disk.name == id.ObjectName &&
              (bladeConfigurations[configIndex].MiddleVariant == id.VariantId || mBladeDatabase.IsVariantUnlocked(id) == true))
          {
            return true;
          }
        }
        else if (id.PartType == BladeManager.BladePartType.BOTTOM)
        {
          if (bladeConfigurations[configIndex].Driver.name == id.ObjectName &&
              (bladeConfigurations[configIndex].BottomVariant == id.VariantId || mBladeDatabase.IsVariantUnlocked(id) == true))
          {
            return true;
          }
        }
      }
    }

    return false;
  }

  public bool IsArenaUnlocked(int id)
  {
    return mArenas.IsArenaUnlocked(id);
  }

  /// <summary>
  /// Unlocking also makes the arena current, so after CreateInitalSlots the last unlocked arena in
  /// ArenaDescs order is current.
  /// </summary>
  public void UnlockArena(int id)
  {
    mArenas.UnlockArena(id);

    mPlayerStats.mCurrentArena = id;
  }

  /// <summary>
  /// bladeSlot must index an existing slot. Both blades come from BladeManager, so they must be set
  /// up for the match being recorded. The result code stored with the battle is 1 for a burst win
  /// and 0 otherwise; the loss and draw methods use 4, 3 and 2.
  /// </summary>
  public void AddPlayerWin(int bladeSlot, bool burst)
  {
    BeyBlade playerBlade = BladeManager.Instance.GetLocalBlade();
    BeyBlade opponentBlade = BladeManager.Instance.GetRemoteBlade();

    if (burst == true)
    {
      mBladeSlots[bladeSlot].mBursts++;
      // The false first argument sends the record to the normal battle list rather than the spirit
      // list.
      mBladeSlots[bladeSlot].AddBattleRecord(false, opponentBlade.Top.GetBladePartId(), opponentBlade.Middle.GetBladePartId(), opponentBlade.Bottom.GetBladePartId(), opponentBlade.Top.Level, 1);
    }
    else
      mBladeSlots[bladeSlot].AddBattleRecord(false, opponentBlade.Top.GetBladePartId(), opponentBlade.Middle.GetBladePartId(), opponentBlade.Bottom.GetBladePartId(), opponentBlade.Top.Level, 0);

    mBladeSlots[bladeSlot].mWins++;

    mPlayerStats.mNumMatches++;
    mPlayerStats.mNumWins++;

    if (burst == true)
    {
      // mPoints gets the base plus the burst bonus, but mLastPoints below holds only the base and
      // mLastPointsBonus holds the bonus.
      mPlayerStats.mPoints += kPointsPerWin + kPointBonusForBurst;
      mLastPointsBonus = kPointBonusForBurst;
    }
    else
    {
      mPlayerStats.mPoints += kPointsPerWin;
      mLastPointsBonus = 0;
    }

    int playerTopLevel = playerBlade.Top.Level;
    int opponentTopLevel = opponentBlade.Top.Level;

    int diffBonus = 0;

    // A bonus is paid only when the opponent's top is higher, and it doubles per level of gap.
    // Player 2 against opponent 4: 2000 / 10 = 200, times 4 = 800, times 2^2 = 3200, so the top
    // part gets 5200. The float result is truncated to int.
    if (opponentTopLevel > playerTopLevel)
    {
      diffBonus = (int)((float)kTopExpPointsPerWin / 10 * opponentTopLevel * Mathf.Pow(2.0f, opponentTopLevel - playerTopLevel));
    }

    // The same diffBonus goes to all three parts, keyed by the slot's part names.
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName, BladeManager.BladePartType.TOP, kTopExpPointsPerWin + diffBonus);
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName, BladeManager.BladePartType.MIDDLE, kMiddleExpPointsPerWin + diffBonus);
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName, BladeManager.BladePartType.BOTTOM, kBottomExpPointsPerWin + diffBonus);

    // Only the top part's base figure is kept here; LastExp and LastExpBonus report the base and
    // the bonus separately.
    mLastExp = kTopExpPointsPerWin;
    mLastExpBonus = diffBonus;

    mLastPoints = kPointsPerWin;
  }

  /// <summary>
  /// Adds a fixed 100000 points and saves straight away, without the rest of the match bookkeeping.
  /// </summary>
  public void AddPoints()
  {
    mPlayerStats.mPoints += 100000;
    
    SavePlayerData();
  }

  /// <summary>
  /// Same bookkeeping as a win with loss figures and no experience bonus; a burst loss also counts
  /// in mLosesByBurst.
  /// </summary>
  public void AddPlayerLoss(int bladeSlot, bool burst)
  {
    BeyBlade opponentBlade = BladeManager.Instance.GetRemoteBlade();

    if (burst == true)
    {
      mBladeSlots[bladeSlot].mLosesByBurst++;
      mBladeSlots[bladeSlot].AddBattleRecord(false, opponentBlade.Top.GetBladePartId(), opponentBlade.Middle.GetBladePartId(), opponentBlade.Bottom.GetBladePartId(), opponentBlade.Top.Level, 4);
    }
    else
      mBladeSlots[bladeSlot].AddBattleRecord(false, opponentBlade.Top.GetBladePartId(), opponentBlade.Middle.GetBladePartId(), opponentBlade.Bottom.GetBladePartId(), opponentBlade.Top.Level, 3);

    mBladeSlots[bladeSlot].mLosses++;

    mPlayerStats.mNumMatches++;
    mPlayerStats.mNumLosses++;

    mPlayerStats.mPoints += kPointsPerLoss;

    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName, BladeManager.BladePartType.TOP, kTopExpPointsPerLoss);
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName, BladeManager.BladePartType.MIDDLE, kMiddleExpPointsPerLoss);
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName, BladeManager.BladePartType.BOTTOM, kBottomExpPointsPerLoss);

    mLastExp = kTopExpPointsPerLoss;
    mLastExpBonus = 0;

    mLastPoints = kPointsPerLoss;
    mLastPointsBonus = 0;
  }

  /// <summary>
  /// A draw raises mNumMatches but neither mNumWins nor mNumLosses, so PlayerStats counts draws
  /// only through the match total.
  /// </summary>
  public void AddPlayerDraw(int bladeSlot)
  {
    BeyBlade opponentBlade = BladeManager.Instance.GetRemoteBlade();

    mBladeSlots[bladeSlot].AddBattleRecord(false, opponentBlade.Top.GetBladePartId(), opponentBlade.Middle.GetBladePartId(), opponentBlade.Bottom.GetBladePartId(), opponentBlade.Top.Level, 2);

    mBladeSlots[bladeSlot].mDraws++;

    mPlayerStats.mNumMatches++;

    mPlayerStats.mPoints += kPointsPerDraw;

    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mTop.ObjectName, BladeManager.BladePartType.TOP, kTopExpPointsPerDraw);
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mMiddle.ObjectName, BladeManager.BladePartType.MIDDLE, kMiddleExpPointsPerDraw);
    mBladeDatabase.AddExperiencePoints(mBladeSlots[bladeSlot].mBottom.ObjectName, BladeManager.BladePartType.BOTTOM, kBottomExpPointsPerDraw);

    mLastExp = kTopExpPointsPerDraw;
    mLastExpBonus = 0;

    mLastPoints = kPointsPerDraw;
    mLastPointsBonus = 0;
  }

  /// <summary>
  /// Negative amounts are allowed, and the total is clamped at 0: 300 points with an amount of -500
  /// leaves 0.
  /// </summary>
  public void ModifyPoints(int amount)
  {
    mPlayerStats.mPoints += amount;

    if (mPlayerStats.mPoints < 0)
      mPlayerStats.mPoints = 0;
  }

  public int GetNumPoints()
  {
    return mPlayerStats.mPoints;
  }

  /// <summary>
  /// These report what the most recent win, loss or draw call set, and stay 0 until one has run.
  /// </summary>
  public int LastExp
  {
    get { return mLastExp; }
  }

  public int LastExpBonus
  {
    get { return mLastExpBonus; }
  }

  public int LastPoints
  {
    get { return mLastPoints; }
  }

  public int LastPointsBonus
  {
    get { return mLastPointsBonus; }
  }

  public int CurrentBlade
  {
    get
    { 
      return mPlayerStats.mCurrentBlade;
    }

    set
    {
      mPlayerStats.mCurrentBlade = value;
    }
  }

  public int CurrentArena
  {
    get
    { 
      return mPlayerStats.mCurrentArena;
    }

    set
    {
      mPlayerStats.mCurrentArena = value;
    }
  }

  /// <summary>
  /// Walks thresholds from index 1 and stops at the first one above points. For 80000, index 1
  /// (25000) gives 2, index 2 (75000) gives 3, and index 3 (175000) stops the loop, so the result
  /// is 3. Below 25000, or negative, gives 1. Totals that would reach 6 or more return 5.
  /// </summary>
  public static int GetLevelFromExpPoints(int points)
  {
    int result = 1;

    for (int index = 1; index < kExpLevels.Length; ++index)
    {
      if (points < kExpLevels[index])
        break;

      result = index + 1;
    }

    return Mathf.Min(result, 5);
  }

  /// <summary>
  /// level is 1-based and must be 1 to 10; level 1 returns 0.
  /// </summary>
  public static int GetExpAtLevel(int level)
  {
    return kExpLevels[level - 1];
  }

  /// <summary>
  /// level is 1-based and must be 1 to 10.
  /// </summary>
  public static float GetLevelBonus(int level)
  {
    return kStatLevelMult[level - 1];
  }

  public bool NewStoreItemsViewed
  {
    get { return mPlayerStats.mNewStoreItemsViewed; }

    set
    {
      mPlayerStats.mNewStoreItemsViewed = value;
    }
  }

  /// <summary>
  /// Setting true also writes a debug log line; the value is kept in PlayerStats and saved with it.
  /// </summary>
  public bool StoreSoldOut
  {
    get { return mPlayerStats.mStoreSoldOut; }

    set
    {
      if (value == true)
        Debug.Log(">>>>>>>>>>SOLD OUT<<<<<<<<<<<<");

      mPlayerStats.mStoreSoldOut = value;
    }
  }

  /// <summary>
  /// The top difference counts double; equal parts add 2, 1 and 1. The sum is divided by 4 and
  /// floored at 0.5, so equal blades give 1.0. An attacker one top level higher gives (2.25 + 1 +
  /// 1) / 4 = 1.0625. One top level lower gives -0.25 / 4, which is raised to 0.5. Each level gap
  /// must be under 10 to index the table.
  /// </summary>
  public static float GetLevelDifferenceDamageModifier(BeyBlade attacker, BeyBlade defender)
  {
    float modDiff = 0.0f;

    if (attacker.Top.Level > defender.Top.Level)
    {
      modDiff += (kLevelDiffScaleMultiplier[attacker.Top.Level - defender.Top.Level] * 2.0f);
    }
    else if (attacker.Top.Level < defender.Top.Level)
    {
      modDiff -= (kLevelDiffScaleMultiplier[defender.Top.Level - attacker.Top.Level] * 2.0f);
    }
    else
      modDiff += 2.0f;

    if (attacker.Middle.Level > defender.Middle.Level)
    {
      modDiff += kLevelDiffScaleMultiplier[attacker.Middle.Level - defender.Middle.Level];
    }
    else if (attacker.Middle.Level < defender.Middle.Level)
    {
      modDiff -= kLevelDiffScaleMultiplier[defender.Middle.Level - attacker.Middle.Level];
    }
    else
      modDiff += 1.0f;

    if (attacker.Bottom.Level > defender.Bottom.Level)
    {
      modDiff += kLevelDiffScaleMultiplier[attacker.Bottom.Level - defender.Bottom.Level];
    }
    else if (attacker.Bottom.Level < defender.Bottom.Level)
    {
      modDiff -= kLevelDiffScaleMultiplier[defender.Bottom.Level - attacker.Bottom.Level];
    }
    else
      modDiff += 1.0f;

    return Mathf.Max(modDiff / 4.0f, 0.5f);
  }

  /// <summary>
  /// Returns null when the record is missing; it does not create one.
  /// </summary>
  public Tournament LoadTournament(string recordName)
  {
    SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

    SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord(recordName);

    if (record == null)
      return null;

    return new Tournament(record);
  }
   
  /// <summary>
  /// Creates the record if needed and requests a save at once, independent of SavePlayerData.
  /// </summary>
  public void SaveTournament(string recordName, Tournament tournament)
  {
    SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

    SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord(recordName, true);

    tournament.Save(record);

    SaveLoadManager.Instance.RequestSave();
  }

  /// <summary>
  /// Adds one slot per configuration flagged Unlocked, each holding just that configuration id.
  /// Unlike AddBlade, slots are not merged by top name here.
  /// </summary>
  void CreateInitalSlots()
  {
    BladeConfiguration[] bladeConfigurations = BladeManager.Instance.GetBladeConfigurations();

    for (int index = 0; index < bladeConfigurations.Length; ++index)
    {
      if (bladeConfigurations[index].Unlocked == true)
      {
        BladeSlot slot = new BladeSlot(bladeConfigurations[index].GetTopPartId(), bladeConfigurations[index].GetMiddlePartId(), bladeConfigurations[index].GetBottomPartId());

        slot.AddConfigurationId(bladeConfigurations[index].Id);

        mBladeSlots.Add(slot);
      }
    }   

    ArenaDesc[] arenas = ArenaManager.Instance.GetArenaDescs();

    for (int index = 0; index < arenas.Length; ++index)
    {
      if (arenas[index].Unlocked == true)
        UnlockArena(arenas[index].Id);
    }
  }

  /// <summary>
  /// Reads NumSlots, then records "BladeSlot0" up to NumSlots - 1, skipping any that are missing.
  /// Each loaded slot updates every existing slot that shares at least one configuration id, and is
  /// appended only when none does. Default slots therefore keep their positions, and new slots
  /// follow them.
  /// </summary>
  void LoadBladeSlots(SaveLoadManager.SaveLoadFile file)
  {
    SaveLoadManager.SaveLoadRecord playerRecord = file.GetSaveLoadRecord("PlayerData");

    if (playerRecord != null)
    {
      SaveLoadManager.SaveLoadField numSlots = playerRecord.GetSaveLoadField("NumSlots");

      if (numSlots != null)
      {
        int numSlotsValue = numSlots.Integer;

        for (int index = 0; index < numSlotsValue; ++index)
        {
          // The shared builder is reset before each name, because it still holds the previous
          // record name.
          mStringBuilder.Length = 0;
          mStringBuilder.Append("BladeSlot");
          mStringBuilder.Append(index.ToString());

          SaveLoadManager.SaveLoadRecord bladeSlotRecord = file.GetSaveLoadRecord(mStringBuilder.ToString());

          if (bladeSlotRecord != null)
          {
            BladeSlot loadedSlot = new BladeSlot();
            loadedSlot.LoadSlot(bladeSlotRecord);

            bool foundSlot = false;

            for (int slotIndex = 0; slotIndex < mBladeSlots.Count; ++slotIndex)
            {
              bool found = false;

              for (int idIndex = 0; idIndex < loadedSlot.mConfigurationIds.Count; ++idIndex)
              {
                if (mBladeSlots[slotIndex].mConfigurationIds.Contains(loadedSlot.mConfigurationIds[idIndex]) == true)
                {
                  found = true;
                }
              }

              if (found == true)
              {
                // UpdateSlot copies all saved state into the existing slot and adds the loaded ids
                // to that slot's own.
                mBladeSlots[slotIndex].UpdateSlot(loadedSlot);
                foundSlot = true;
              }
            }

            if (foundSlot == false)
              mBladeSlots.Add(loadedSlot);
          }
        }
      }
    }
  }

  /// <summary>
  /// Slot i is written to "BladeSlot" + i and NumSlots holds the count. Records with higher indexes
  /// from an earlier, longer list are not removed here, but LoadBladeSlots stops at NumSlots, so it
  /// never reads them.
  /// </summary>
  void SaveBladeSlots(SaveLoadManager.SaveLoadFile file)
  {
    SaveLoadManager.SaveLoadRecord playerRecord = file.GetSaveLoadRecord("PlayerData", true);

    SaveLoadManager.SaveLoadField numSlots = playerRecord.GetSaveLoadField("NumSlots", true);
 
    numSlots.Integer = mBladeSlots.Count;

    for (int index = 0; index < mBladeSlots.Count; ++index)
    {
      mStringBuilder.Length = 0;
      mStringBuilder.Append("BladeSlot");
      mStringBuilder.Append(index.ToString());

      SaveLoadManager.SaveLoadRecord bladeSlotRecord = file.GetSaveLoadRecord(mStringBuilder.ToString(), true);

      mBladeSlots[index].SaveSlot(bladeSlotRecord);
    }
  }
  
  /// <summary>
  /// One blade build: its current top, middle and bottom part ids, the configuration ids folded
  /// into it, win and loss tallies, avatar-track timing, upload state and two battle histories
  /// capped at 25 each.
  /// </summary>
  public class BladeSlot
  {
    /// <summary>
    /// Ids of every configuration merged into this slot; LoadBladeSlots, AddBlade and
    /// IsConfigurationUnlocked all match slots through this list.
    /// </summary>
    public List<int> mConfigurationIds;
    public BladePartId mTop;
    public BladePartId mMiddle;
    public BladePartId mBottom;
    public bool mUploaded;
    public int mServerId;
    public bool mTrackActive;
    public DateTime mTrackStart;
    public DateTime mTrackEnd;
    public int mWins;
    public int mLosses;
    public int mDraws;
    public int mBursts;
    public int mLosesByBurst;
    public List<BladeBattle> mBattles;
    public List<BladeBattle> mSpiritBattles;
    public bool mWasScanned;

    public int mAvatarTrackDuration = 300;  // 3600 = 1 hour

    /// <summary>
    /// Used before LoadSlot, which fills in the parts; the battle lists stay null until something
    /// is added or loaded.
    /// </summary>
    public BladeSlot()
    {
      mConfigurationIds = new List<int>();
    }

    public BladeSlot(BladePartId top, BladePartId middle, BladePartId bottom)
    { 
      mTop = top;
      mMiddle = middle;
      mBottom = bottom;
      mConfigurationIds = new List<int>();
    }

    /// <summary>
    /// Ignores ids already present, so each id appears once.
    /// </summary>
    public void AddConfigurationId(int id)
    {
      if (mConfigurationIds.Contains(id) == false)
        mConfigurationIds.Add(id);
    }

    /// <summary>
    /// The end is the start plus mAvatarTrackDuration seconds, so with 300 the track ends five
    /// minutes later. Passing false records the times but leaves the track inactive. Times are
    /// local, from DateTime.Now.
    /// </summary>
    public void BeginAvatarTrack(bool activate = true)
    {
      mTrackStart = DateTime.Now;
      mTrackEnd = mTrackStart + new System.TimeSpan(0, 0, mAvatarTrackDuration);
      mTrackActive = activate;
    }

    /// <summary>
    /// Clears only the active flag; the start and end times remain.
    /// </summary>
    public void CompleteAvatarTrack()
    {
      mTrackActive = false;
    }

    /// <summary>
    /// Copies every field from source, and the battle lists are shared with source rather than
    /// rebuilt. Configuration ids are merged rather than replaced, so ids this slot already had
    /// stay.
    /// </summary>
    public void UpdateSlot(BladeSlot source)
    {
      mTop = source.mTop;
      mMiddle = source.mMiddle;
      mBottom = source.mBottom;
      mUploaded = source.mUploaded;
      mServerId = source.mServerId;
      mTrackActive = source.mTrackActive;
      mTrackStart = source.mTrackStart;
      mTrackEnd = source.mTrackEnd;
      mWins = source.mWins;
      mLosses = source.mLosses;
      mDraws = source.mDraws;
      mBursts = source.mBursts;
      mLosesByBurst = source.mLosesByBurst;
      mBattles = source.mBattles;
      mSpiritBattles = source.mSpiritBattles;
      mWasScanned = source.mWasScanned;
     
      for (int index = 0; index < source.mConfigurationIds.Count; ++index)
      {
        if (mConfigurationIds.Contains(source.mConfigurationIds[index]) == false)
          mConfigurationIds.Add(source.mConfigurationIds[index]);
      }
    }

    /// <summary>
    /// Configuration ids go to fields "Id0", "Id1" and onward in list order, which is the sequence
    /// LoadSlot reads back until the first missing index.
    /// </summary>
    public void SaveSlot(SaveLoadManager.SaveLoadRecord record)
    {
      for (int index = 0; index < mConfigurationIds.Count; ++index)
      {
        SaveLoadManager.SaveLoadField configIdField = record.GetSaveLoadField("Id" + index.ToString(), true);

        configIdField.Integer = mConfigurationIds[index];
      }

      SaveLoadManager.SaveLoadField uploadedField = record.GetSaveLoadField("Uploaded", true);

      uploadedField.Boolean = mUploaded;

      SaveLoadManager.SaveLoadField serverIdField = record.GetSaveLoadField("ServerId", true);

      serverIdField.Integer = mServerId;

      SaveLoadManager.SaveLoadField trackActive = record.GetSaveLoadField("TrackActive", true);

      trackActive.Boolean = mTrackActive;

      SaveLoadManager.SaveLoadField trackStartField = record.GetSaveLoadField("TrackStart", true);

      trackStartField.Date = mTrackStart;

      SaveLoadManager.SaveLoadField trackEnd = record.GetSaveLoadField("TrackEnd", true);

      trackEnd.Date = mTrackEnd;
      
      SaveLoadManager.SaveLoadField topField = record.GetSaveLoadField("Top", true);

      topField.String = mTop.ObjectName;
 
      SaveLoadManager.SaveLoadField topVariant = record.GetSaveLoadField("TopV", true);

      topVariant.Integer = mTop.VariantId;

      SaveLoadManager.SaveLoadField middleField = record.GetSaveLoadField("Middle", true);

      middleField.String = mMiddle.ObjectName;

      SaveLoadManager.SaveLoadField middleVariant = record.GetSaveLoadField("MiddleV", true);

      middleVariant.Integer = mMiddle.VariantId;

      SaveLoadManager.SaveLoadField bottomField = record.GetSaveLoadField("Bottom", true);

      bottomField.String = mBottom.ObjectName;

      SaveLoadManager.SaveLoadField bottomVariant = record.GetSaveLoadField("BottomV", true);

      bottomVariant.Integer = mBottom.VariantId;


      SaveLoadManager.SaveLoadField winField = record.GetSaveLoadField("Wins", true);

      winField.Integer = mWins;

      SaveLoadManager.SaveLoadField lossField = record.GetSaveLoadField("Losses", true);

      lossField.Integer = mLosses;

      SaveLoadManager.SaveLoadField drawField = record.GetSaveLoadField("Draws", true);

      drawField.Integer = mDraws;

      SaveLoadManager.SaveLoadField burstField = record.GetSaveLoadField("Bursts", true);

      burstField.Integer = mBursts;

      SaveLoadManager.SaveLoadField lossByBurstField = record.GetSaveLoadField("LosesByBurst", true);

      lossByBurstField.Integer = mLosesByBurst;

      SaveLoadManager.SaveLoadField scannedField = record.GetSaveLoadField("WasScanned", true);

      scannedField.Boolean = mWasScanned;


      // Each history is written as a count byte followed by the records; null and empty lists both
      // write 0. The byte count holds the 25-entry cap that AddBattleRecord keeps.
      SaveLoadManager.SaveLoadField battleRecords = record.GetSaveLoadField("BattleRecords", true);

      BinaryWriter battleWriter = battleRecords.BeginStreamWrite();

      if (mBattles != null && mBattles.Count > 0)
      {
        battleWriter.Write((byte)mBattles.Count);

        for (int index = 0; index < mBattles.Count; ++index)
          mBattles[index].Save(battleWriter);
      }
      else
      {
        battleWriter.Write((byte)0);
      }

      battleRecords.EndStreamWrite(battleWriter);



      battleRecords = record.GetSaveLoadField("SpiritBattleRecords", true);

      battleWriter = battleRecords.BeginStreamWrite();

      if (mSpiritBattles != null && mSpiritBattles.Count > 0)
      {
        battleWriter.Write((byte)mSpiritBattles.Count);

        for (int index = 0; index < mSpiritBattles.Count; ++index)
          mSpiritBattles[index].Save(battleWriter);
      }
      else
      {
        battleWriter.Write((byte)0);
      }

      battleRecords.EndStreamWrite(battleWriter);
    }

    /// <summary>
    /// Optional fields keep their current values when absent. The part names and variants are read
    /// without null checks, so every slot record must hold Top, TopV, Middle, MiddleV, Bottom and
    /// BottomV.
    /// </summary>
    public void LoadSlot(SaveLoadManager.SaveLoadRecord record)
    {
      int index = 0;

      // Reads "Id0", "Id1" and so on until the first index with no field.
      SaveLoadManager.SaveLoadField configField = record.GetSaveLoadField("Id" + index.ToString());

      while (configField != null)
      {
        mConfigurationIds.Add(configField.Integer);

        ++index;

        configField = record.GetSaveLoadField("Id" + index.ToString());
      }

      SaveLoadManager.SaveLoadField uploadField = record.GetSaveLoadField("Uploaded");

      if (uploadField != null)
        mUploaded = uploadField.Boolean;

      SaveLoadManager.SaveLoadField serverIdField = record.GetSaveLoadField("ServerId");

      if (serverIdField != null)
        mServerId = serverIdField.Integer;

      SaveLoadManager.SaveLoadField active = record.GetSaveLoadField("TrackActive");

      if (active != null)
        mTrackActive = active.Boolean;

      SaveLoadManager.SaveLoadField start = record.GetSaveLoadField("TrackStart");

      if (start != null)
        mTrackStart = start.Date;

      SaveLoadManager.SaveLoadField end = record.GetSaveLoadField("TrackEnd");

      if (end != null)
        mTrackEnd = end.Date;

      SaveLoadManager.SaveLoadField topField = record.GetSaveLoadField("Top");
      mTop = new BladePartId(topField.String, record.GetSaveLoadField("TopV").Integer, BladeManager.BladePartType.TOP);

      SaveLoadManager.SaveLoadField middleField = record.GetSaveLoadField("Middle");
      mMiddle = new BladePartId(middleField.String, record.GetSaveLoadField("MiddleV").Integer, BladeManager.BladePartType.MIDDLE);

      SaveLoadManager.SaveLoadField bottomField = record.GetSaveLoadField("Bottom");
      mBottom = new BladePartId(bottomField.String, record.GetSaveLoadField("BottomV").Integer, BladeManager.BladePartType.BOTTOM);

      SaveLoadManager.SaveLoadField winField = record.GetSaveLoadField("Wins");

      if (winField != null)
        mWins = winField.Integer;

      SaveLoadManager.SaveLoadField lossField = record.GetSaveLoadField("Losses");

      if (lossField != null)
        mLosses = lossField.Integer;

      SaveLoadManager.SaveLoadField drawField = record.GetSaveLoadField("Draws");

      if (drawField != null)
        mDraws = drawField.Integer;

      SaveLoadManager.SaveLoadField burstField = record.GetSaveLoadField("Bursts");

      if (burstField != null)
        mBursts = burstField.Integer;

      SaveLoadManager.SaveLoadField lossByBurstField = record.GetSaveLoadField("LosesByBurst");

      if (lossByBurstField != null)
        mLosesByBurst = lossByBurstField.Integer;

      SaveLoadManager.SaveLoadField scannedField = record.GetSaveLoadField("WasScanned");

      if (scannedField != null)
        mWasScanned = scannedField.Boolean;

      SaveLoadManager.SaveLoadField battleRecords = record.GetSaveLoadField("BattleRecords");

      if (battleRecords != null)
      {
        BinaryReader battleReader = battleRecords.BeginStreamRead();

        // A count of 0 leaves the list null, which SaveSlot writes back as 0 again.
        int count = battleReader.ReadByte();

        if (count > 0)
        {
          mBattles = new List<BladeBattle>();

          for (int battleIndex = 0; battleIndex < count; ++battleIndex)
            mBattles.Add(new BladeBattle(battleReader));
        }
      }

      battleRecords = record.GetSaveLoadField("SpiritBattleRecords");

      if (battleRecords != null)
      {
        BinaryReader battleReader = battleRecords.BeginStreamRead();

        int count = battleReader.ReadByte();

        if (count > 0)
        {
          mSpiritBattles = new List<BladeBattle>();

          for (int battleIndex = 0; battleIndex < count; ++battleIndex)
            mSpiritBattles.Add(new BladeBattle(battleReader));
        }
      }
    }

    /// <summary>
    /// The newest battle goes in at index 0. Each record stores this slot's middle and bottom names
    /// and its top level as computed at that moment through the singleton. spiritTrack chooses
    /// which history is written.
    /// </summary>
    public void AddBattleRecord(bool spiritTrack, BladePartId opponentTop, BladePartId opponentMiddle, BladePartId opponentBottom, int opponentLevel, int result)
    {
      if (spiritTrack == true)
      { 
        if (mSpiritBattles != null)
        { 
          // Caps the history at 25, with index 24 as the last slot. The two numbers must stay in
          // step: with 25 entries, the 25th is dropped before the new one goes in front, keeping
          // the newest 25.
          while (mSpiritBattles.Count >= 25)
            mSpiritBattles.RemoveAt(24);
        }
        else
          mSpiritBattles = new List<BladeBattle>();

        mSpiritBattles.Insert(0, new BladeBattle(mMiddle.ObjectName, mBottom.ObjectName, PlayerSaveDataManager.Instance.GetBladeTopLevel(mTop.ObjectName), opponentTop, opponentMiddle, opponentBottom, opponentLevel, result, System.DateTime.Now));
      }
      else
      { 
        if (mBattles != null)
        {
          while (mBattles.Count >= 25)
            mBattles.RemoveAt(24);
        }
        else
          mBattles = new List<BladeBattle>();

        mBattles.Insert(0, new BladeBattle(mMiddle.ObjectName, mBottom.ObjectName, PlayerSaveDataManager.Instance.GetBladeTopLevel(mTop.ObjectName), opponentTop, opponentMiddle, opponentBottom, opponentLevel, result, System.DateTime.Now));
      }
    }
  }

  /// <summary>
  /// A compact battle record. Both levels share one byte, the player's in the high four bits and
  /// the opponent's in the low four. The timestamp is kept to the minute in four bytes.
  /// </summary>
  public class BladeBattle
  {
    string mMiddle;
    string mBottom;
    BladePartId mOpponentTop;
    BladePartId mOpponentMiddle;
    BladePartId mOpponentBottom;
    byte mLevels;
    byte mResult;
    byte mYearMonth;
    byte mDay;
    byte mHour;
    byte mMinute;

    public BladeBattle(BinaryReader reader)
    {
      Load(reader);
    }

    public BladeBattle(string middleId, string bottomId, int level, BladePartId opponentTopId, BladePartId opponentMiddleId, 
                       BladePartId opponentBottomId, int opponentLevel, int result, DateTime time)
    {
      mMiddle = middleId;
      mBottom = bottomId;
      mOpponentTop = opponentTopId;
      mOpponentMiddle = opponentMiddleId;
      mOpponentBottom = opponentBottomId;
      // Player level 3 against opponent 5 gives (3 << 4) | 5 = 53. Each level must be 0 to 15 to
      // stay inside its four bits.
      mLevels = (byte)((level << 4) | (opponentLevel));
      mResult = (byte)result;
      // The year is stored as an offset from 2016 in the high four bits and the month in the low
      // four; March 2019 gives (3 << 4) | 3 = 51. Only years 2016 to 2031 fit.
      mYearMonth = (byte)((time.Year - 2016) << 4 | time.Month);
      mDay = (byte)time.Day;
      mHour = (byte)time.Hour;
      mMinute = (byte)time.Minute;
    }

    public string Middle
    {
      get { return mMiddle; }
    }

    public string Bottom
    {
      get { return mBottom; }
    }

    /// <summary>
    /// Masks the high four bits and shifts them down, reversing the packing in the constructor.
    /// </summary>
    public int Level
    {
      get { return ((mLevels & 240) >> 4); }
    }

    public BladePartId OpponentTop
    {
      get { return mOpponentTop; }
    }

    public BladePartId OpponentMiddle
    {
      get { return mOpponentMiddle; }
    }

    public BladePartId OpponentBottom
    {
      get { return mOpponentBottom; }
    }

    public int OpponentLevel
    {
      get { return ((mLevels & 15)); }
    }

    public int Result
    {
      get { return mResult; }
    }

    /// <summary>
    /// Rebuilds the time with seconds set to 0, because only minutes were stored.
    /// </summary>
    public DateTime TimeStamp
    {
      get { return new DateTime((((mYearMonth & 240) >> 4) + 2016), (mYearMonth & 15), mDay, mHour, mMinute, 0); }
    }

    /// <summary>
    /// The write order must match Load exactly. Variant ids are cut to one byte, so values above
    /// 255 are not preserved.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
      Utility.WriteString(writer, mMiddle);
      Utility.WriteString(writer, mBottom);
      Utility.WriteString(writer, mOpponentTop.ObjectName);
      writer.Write((byte)mOpponentTop.VariantId);
      Utility.WriteString(writer, mOpponentMiddle.ObjectName);
      writer.Write((byte)mOpponentMiddle.VariantId);
      Utility.WriteString(writer, mOpponentBottom.ObjectName);
      writer.Write((byte)mOpponentBottom.VariantId);
      writer.Write(mLevels);
      writer.Write(mResult);
      writer.Write(mYearMonth);
      writer.Write(mDay);
      writer.Write(mHour);
      writer.Write(mMinute);
    }

    /// <summary>
    /// Reads fields in the same order Save wrote them; BladePartType is not stored, so each
    /// opponent part takes its type from its position.
    /// </summary>
    public void Load(BinaryReader reader)
    {
      mMiddle= Utility.ReadString(reader);
      mBottom = Utility.ReadString(reader);
      mOpponentTop = new BladePartId(Utility.ReadString(reader), reader.ReadByte(), BladeManager.BladePartType.TOP);
      mOpponentMiddle = new BladePartId(Utility.ReadString(reader), reader.ReadByte(), BladeManager.BladePartType.MIDDLE);
      mOpponentBottom = new BladePartId(Utility.ReadString(reader), reader.ReadByte(), BladeManager.BladePartType.BOTTOM);
      mLevels = reader.ReadByte();
      mResult = reader.ReadByte();
      mYearMonth = reader.ReadByte();
      mDay = reader.ReadByte();
      mHour = reader.ReadByte();
      mMinute = reader.ReadByte();
    }
  }

  /// <summary>
  /// Defaults apply until Load finds saved values: -1 marks current blade, current arena and name
  /// parts as unset, and music and sound effects start enabled.
  /// </summary>
  public class PlayerStats
  {
    public int mPoints;
    public int mNumMatches;
    public int mNumWins;
    public int mNumLosses;
    public int mNumTutorialState;
    public bool mMusicEnabled = true;
    public bool mSFXEnabled = true;
    public bool mPushNotificationsEnabled;
    public bool mNewStoreItemsViewed;
    public bool mStoreSoldOut;
    public int mCurrentBlade = -1;
    public int mCurrentArena = -1;
    public string mUserName = string.Empty;
    public int mNameTumbler1 = -1;
    public int mNameTumbler2 = -1;
    public int mNameSuffix = -1;
    public string mUserToken = string.Empty;

    /// <summary>
    /// Writes every field to the "PlayerStats" record, creating fields as needed.
    /// </summary>
    public void Save()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("PlayerStats", true);

      SaveLoadManager.SaveLoadField field = saveRecord.GetSaveLoadField("Points", true);

      field.Integer = mPoints;

      field = saveRecord.GetSaveLoadField("NumMatches", true);

      field.Integer = mNumMatches;

      field = saveRecord.GetSaveLoadField("NumWins", true);

      field.Integer = mNumWins;

      field = saveRecord.GetSaveLoadField("NumLosses", true);

      field.Integer = mNumLosses;

      field = saveRecord.GetSaveLoadField("NumTutorialState", true);

      field.Integer = mNumTutorialState;

      field = saveRecord.GetSaveLoadField("MusicEnabled", true);

      field.Boolean = mMusicEnabled;

      field = saveRecord.GetSaveLoadField("SFXEnabled", true);

      field.Boolean = mSFXEnabled;

      field = saveRecord.GetSaveLoadField("PushNotificationsEnabled", true);

      field.Boolean = mPushNotificationsEnabled;

      field = saveRecord.GetSaveLoadField("NewStoreItemsViewed", true);

      field.Boolean = mNewStoreItemsViewed;

      field = saveRecord.GetSaveLoadField("StoreSoldOut", true);

      field.Boolean = mStoreSoldOut;

      field = saveRecord.GetSaveLoadField("CurrentBlade", true);

      field.Integer = mCurrentBlade;

      field = saveRecord.GetSaveLoadField("CurrentArena", true);

      field.Integer = mCurrentArena;



      field = saveRecord.GetSaveLoadField("UserName", true);

      field.String = mUserName;

      field = saveRecord.GetSaveLoadField("NameTumbler1", true);

      field.Integer = mNameTumbler1;

      field = saveRecord.GetSaveLoadField("NameTumbler2", true);

      field.Integer = mNameTumbler2;

      field = saveRecord.GetSaveLoadField("NameSuffix", true);

      field.Integer = mNameSuffix;

      field = saveRecord.GetSaveLoadField("UserToken", true);

      field.String = mUserToken;
    }

    /// <summary>
    /// A missing record or field keeps its default, so saves without newer fields still load.
    /// </summary>
    public void Load()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("PlayerStats");

      if (saveRecord != null)
      { 
        SaveLoadManager.SaveLoadField field = saveRecord.GetSaveLoadField("Points");

        if (field != null)
          mPoints = field.Integer;

        field = saveRecord.GetSaveLoadField("NumMatches");

        if (field != null)
          mNumMatches = field.Integer;

        field = saveRecord.GetSaveLoadField("NumWins");

        if (field != null)
          mNumWins = field.Integer;

        field = saveRecord.GetSaveLoadField("NumLosses");

        if (field != null)
          mNumLosses = field.Integer;

        field = saveRecord.GetSaveLoadField("NumTutorialState");

        if (field != null)
          mNumTutorialState = field.Integer;

        field = saveRecord.GetSaveLoadField("MusicEnabled");

        if (field != null)
          mMusicEnabled = field.Boolean;

        field = saveRecord.GetSaveLoadField("SFXEnabled");

        if (field != null)
          mSFXEnabled = field.Boolean;

        field = saveRecord.GetSaveLoadField("PushNotificationsEnabled");

        if (field != null)
          mPushNotificationsEnabled = field.Boolean;

        field = saveRecord.GetSaveLoadField("NewStoreItemsViewed");

        if (field != null)
          mNewStoreItemsViewed = field.Boolean;

        field = saveRecord.GetSaveLoadField("StoreSoldOut");

        if (field != null)
          mStoreSoldOut = field.Boolean;

        field = saveRecord.GetSaveLoadField("CurrentBlade");

        if (field != null)
          mCurrentBlade = field.Integer;

        field = saveRecord.GetSaveLoadField("CurrentArena");

        if (field != null)
          mCurrentArena = field.Integer;

        field = saveRecord.GetSaveLoadField("UserName");

        if (field != null)
          mUserName = field.String;

        field = saveRecord.GetSaveLoadField("NameTumbler1");

        if (field != null)
          mNameTumbler1 = field.Integer;

        field = saveRecord.GetSaveLoadField("NameTumbler2");

        if (field != null)
          mNameTumbler2 = field.Integer;

        field = saveRecord.GetSaveLoadField("NameSuffix");

        if (field != null)
          mNameSuffix = field.Integer;

        field = saveRecord.GetSaveLoadField("UserToken");

        if (field != null)
          mUserToken = field.String;
      }
    }
  }

  /// <summary>
  /// The set of unlocked arena ids; UnlockArena keeps each id only once.
  /// </summary>
  public class Arenas
  {
    List<int> mUnlockedArenaIds;

    public Arenas()
    {
      mUnlockedArenaIds = new List<int>();
    }

    public bool IsArenaUnlocked(int id)
    {
      return mUnlockedArenaIds.Contains(id);
    }

    public void UnlockArena(int id)
    {
      if (mUnlockedArenaIds.Contains(id) == false)
        mUnlockedArenaIds.Add(id);
    }

    /// <summary>
    /// Layout: one count byte, then each id as an Int32. The count byte limits the list to 255 ids.
    /// </summary>
    public void Save()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("Arenas", true);

      SaveLoadManager.SaveLoadField slField = saveRecord.GetSaveLoadField("Ids", true);

      BinaryWriter bw = slField.BeginStreamWrite();

      int count = mUnlockedArenaIds.Count;

      if (count > 0)
      {
        bw.Write((byte)count);

        for (int index = 0; index < count; ++index)
          bw.Write(mUnlockedArenaIds[index]);
      }
      else
      {
        bw.Write((byte)0);
      }

      slField.EndStreamWrite(bw);
    }

    /// <summary>
    /// Ids are added through UnlockArena, so they merge with the defaults from CreateInitalSlots
    /// without duplicates.
    /// </summary>
    public void Load()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("Arenas");

      if (saveRecord != null)
      { 
        SaveLoadManager.SaveLoadField slField = saveRecord.GetSaveLoadField("Ids", true);

        if (slField != null)
        {
          BinaryReader br = slField.BeginStreamRead();

          int count = br.ReadByte();

          if (count > 0)
          {
            for (int index = 0; index < count; ++index)
              UnlockArena(br.ReadInt32());
          }
        }
      }
    }
  }

  /// <summary>
  /// Holds accumulated experience per part name and type, plus the list of part variants the player
  /// has unlocked.
  /// </summary>
  public class PlayerBladeDatabase
  {
    List<BladePartExperience> mPartExperience;
    List<BladePartId> mVariants;

    public PlayerBladeDatabase()
    {
      mPartExperience = new List<BladePartExperience>();
      mVariants = new List<BladePartId>();
    }

    /// <summary>
    /// PartExp layout: an Int16 count, then for each entry a name length byte, the UTF-8 name
    /// bytes, a part type byte and an Int32 experience total. Names must encode to at most 255
    /// bytes.
    /// </summary>
    public void Save()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("BladeDatabase", true);

      SaveLoadManager.SaveLoadField slField = saveRecord.GetSaveLoadField("PartExp", true);

      BinaryWriter bw = slField.BeginStreamWrite();

      bw.Write((Int16)mPartExperience.Count);

      for (int index = 0; index < mPartExperience.Count; ++index)
      {
        byte[] nameBuffer = System.Text.Encoding.UTF8.GetBytes(mPartExperience[index].mPartName);

        bw.Write((byte)nameBuffer.Length);
        bw.Write(nameBuffer);

        bw.Write((byte)mPartExperience[index].mPartType);

        bw.Write(mPartExperience[index].mExperiencePoints);
      }

      slField.EndStreamWrite(bw);



      // Variants layout: an Int16 count, then a name length byte, the name bytes, a variant id
      // byte and a part type byte, in that order.
      slField = saveRecord.GetSaveLoadField("Variants", true);

      bw = slField.BeginStreamWrite();

      bw.Write((Int16)mVariants.Count);

      for (int index = 0; index < mVariants.Count; ++index)
      {
        byte[] nameBuffer = System.Text.Encoding.UTF8.GetBytes(mVariants[index].ObjectName);

        bw.Write((byte)nameBuffer.Length);
        bw.Write(nameBuffer);

        bw.Write((byte)mVariants[index].VariantId);
        bw.Write((byte)mVariants[index].PartType);
      }

      slField.EndStreamWrite(bw);
    }

    /// <summary>
    /// Entries are appended without checking for duplicates, so the lists must start empty, as
    /// Initialize leaves them.
    /// </summary>
    public void Load()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("BladeDatabase");

      if (saveRecord != null)
      {
        SaveLoadManager.SaveLoadField slField = saveRecord.GetSaveLoadField("PartExp", true);

        if (slField != null)
        {
          BinaryReader br = slField.BeginStreamRead();

          int totalExperienceParts = br.ReadInt16();

          for (int index = 0; index < totalExperienceParts; ++index)
          {
            int nameLength = br.ReadByte();

            string name = System.Text.Encoding.UTF8.GetString(br.ReadBytes(nameLength));

            BladeManager.BladePartType type = (BladeManager.BladePartType)br.ReadByte();

            int exp = br.ReadInt32();

            mPartExperience.Add(new BladePartExperience(name, type, exp));
          }
        }

        slField = saveRecord.GetSaveLoadField("Variants", true);

        if (slField != null)
        {
          BinaryReader br = slField.BeginStreamRead();

          int totalVariants = br.ReadInt16();

          for (int index = 0; index < totalVariants; ++index)
          {
            int nameLength = br.ReadByte();

            string name = System.Text.Encoding.UTF8.GetString(br.ReadBytes(nameLength));

            int variantId = br.ReadByte();

            BladeManager.BladePartType type = (BladeManager.BladePartType)br.ReadByte();

            mVariants.Add(new BladePartId(name, variantId, type));
          }
        }
      }
    }
     
    /// <summary>
    /// Adds to the first entry matching both type and name, and creates a new entry when none
    /// matches.
    /// </summary>
    public void AddExperiencePoints(string name, BladeManager.BladePartType partType, int points)
    {
      int count = mPartExperience.Count;

      for (int index = 0; index < count; ++index)
      {
        if (mPartExperience[index].mPartType == partType && mPartExperience[index].mPartName == name)
        {
          mPartExperience[index].AddExperience(points);

          return;
        }
      }

      mPartExperience.Add(new BladePartExperience(name, partType, points));
    }

    /// <summary>
    /// Returns 0 for a part never credited, which GetLevelFromExpPoints turns into level 1.
    /// </summary>
    public int GetExperiencPoints(string name, BladeManager.BladePartType partType)
    {
      int count = mPartExperience.Count;

      for (int index = 0; index < count; ++index)
      {
        if (mPartExperience[index].mPartType == partType && mPartExperience[index].mPartName == name)
        {
          return mPartExperience[index].mExperiencePoints;
        }
      }

      return 0;
    }

    /// <summary>
    /// Duplicates are found with BladePartId's == operator before the id is appended.
    /// </summary>
    public void AddVariant(BladePartId id)
    {
      int count = mVariants.Count;

      for (int index = 0; index < count; ++index)
      {
        if (mVariants[index] == id)
          return;
      }

      mVariants.Add(id);
    }

    public bool IsVariantUnlocked(BladePartId id)
    {
      int count = mVariants.Count;

      for (int index = 0; index < count; ++index)
      {
        if (mVariants[index] == id)
          return true;
      }

      return false;
    }
    
    /// <summary>
    /// A running experience total for one part name and type.
    /// </summary>
    public class BladePartExperience
    {
      public string mPartName;

      public BladeManager.BladePartType mPartType;
      public int mExperiencePoints;

      public BladePartExperience(string name, BladeManager.BladePartType partType, int points)
      {
        mPartName = name;
        mExperiencePoints = points;
        mPartType = partType;
      }

      public void AddExperience(int points)
      {
        mExperiencePoints += points;
      }
    }
  }

  /// <summary>
  /// Store stock held in eight fixed slots, where null means empty, plus a sale start time packed
  /// into bytes the same way BladeBattle packs its timestamp.
  /// </summary>
  public class StoreList
  {
    public StoreItem[] mItems;
    byte mYearMonth;
    byte mDay;
    byte mHour;
    byte mMinute;

    public class StoreItem
    {
      public string mPartName;
      public BladeManager.BladePartType mPartType;
      public int mVariant;
      public int mCost;

      public StoreItem()
      {

      }

      public StoreItem(string partName, BladeManager.BladePartType partType, int variant, int cost)
      {
        mPartName = partName;
        mPartType = partType;
        mVariant = variant;
        mCost = cost;
      }

      /// <summary>
      /// Part type and variant are written as Int32 here, unlike the single bytes used in the blade
      /// database.
      /// </summary>
      public void Save(BinaryWriter writer)
      {
        Utility.WriteString(writer, mPartName);
        writer.Write((int)mPartType);
        writer.Write(mVariant);
        writer.Write(mCost);
      }

      public void Load(BinaryReader reader)
      {
        mPartName = Utility.ReadString(reader);
        mPartType = (BladeManager.BladePartType)reader.ReadInt32();
        mVariant = reader.ReadInt32();
        mCost = reader.ReadInt32();
      }
    };

    /// <summary>
    /// The store always has exactly eight slots, all cleared to null at first.
    /// </summary>
    public StoreList()
    {
      mItems = new StoreItem[8];

      ClearList();
    }

    /// <summary>
    /// The year is held as an offset from 2016 in four bits, so only 2016 to 2031 round-trip, and
    /// seconds are dropped.
    /// </summary>
    public DateTime TimeSaleStart
    {
      get { return new DateTime((((mYearMonth & 240) >> 4) + 2016), (mYearMonth & 15), mDay, mHour, mMinute, 0); }

      set 
      { 
        mYearMonth = (byte)((value.Year - 2016) << 4 | value.Month);
        mDay = (byte)value.Day;
        mHour = (byte)value.Hour;
        mMinute = (byte)value.Minute;

      }
    }

    public void ClearList()
    {
      for (int index = 0; index < mItems.Length; ++index)
        mItems[index] = null;
    }

    /// <summary>
    /// Fills the first empty slot; when all eight are taken, the item is not stored.
    /// </summary>
    public void AddItem(StoreItem item)
    {
      for (int index = 0; index < mItems.Length; ++index)
      { 
        if (mItems[index] == null)
        {
          mItems[index] = item;
          break;
        }
      }
    }

    /// <summary>
    /// Writes the count of non-null items, then only those items, so gaps are closed up: one item
    /// at index 3 loads back at index 0. The sale time is written only when there are items.
    /// </summary>
    public void Save()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("StoreList", true);

      SaveLoadManager.SaveLoadField slField = saveRecord.GetSaveLoadField("Items", true);

      BinaryWriter bw = slField.BeginStreamWrite();

      int count = GetNumberItems();

      if (count > 0)
      { 
        bw.Write((byte)count);

        for (int index = 0; index < mItems.Length; ++index)
        {
          if (mItems[index] != null)
            mItems[index].Save(bw);
        }

        bw.Write(mYearMonth);
        bw.Write(mDay);
        bw.Write(mHour);
        bw.Write(mMinute);
      }
      else
      {
        bw.Write((byte)0);
      }

      slField.EndStreamWrite(bw);
    }

    /// <summary>
    /// Items fill indexes 0 to numItems - 1. The four time bytes are read only when the count is
    /// non-zero, which matches Save.
    /// </summary>
    public void Load()
    {
      SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetSaveLoadFile();

      SaveLoadManager.SaveLoadRecord saveRecord = saveFile.GetSaveLoadRecord("StoreList");

      if (saveRecord != null)
      {
        SaveLoadManager.SaveLoadField slField = saveRecord.GetSaveLoadField("Items", true);

        if (slField != null)
        {
          BinaryReader br = slField.BeginStreamRead();

          int numItems = br.ReadByte();

          if (numItems > 0)
          { 
            for (int index = 0; index < numItems; ++index)
            {
              mItems[index] = new StoreItem();
              mItems[index].Load(br);
            }

            mYearMonth = br.ReadByte();
            mDay = br.ReadByte();
            mHour = br.ReadByte();
            mMinute = br.ReadByte();
          }
        }
      }
    }

    /// <summary>
    /// Counts non-null slots, so gaps left by ClearList or by loading are not counted.
    /// </summary>
    public int GetNumberItems()
    {
      int itemCount = 0;

      for (int index = 0; index < mItems.Length; ++index)
      { 
        if (mItems[index] != null)
          ++itemCount;
      }

      return itemCount;
    }
  }

  /// <summary>
  /// Reused by LoadBladeSlots and SaveBladeSlots to build the "BladeSlotN" record names.
  /// </summary>
  StringBuilder mStringBuilder;

  PlayerBladeDatabase mBladeDatabase;

  PlayerStats mPlayerStats;
  StoreList mStoreItemList;
  Arenas mArenas;

  /// <summary>
  /// Set by the most recent match result method and read through the LastExp, LastExpBonus,
  /// LastPoints and LastPointsBonus properties.
  /// </summary>
  int mLastExp;
  int mLastExpBonus;
  int mLastPoints;
  int mLastPointsBonus;

  /// <summary>
  /// Filled on first use of Instance.
  /// </summary>
  static PlayerSaveDataManager s_Instance = null;
}
