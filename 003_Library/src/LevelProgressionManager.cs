/*
 * Tracks a player's level, in-level progress and XP target, turns granted XP into level-ups with
 * rewards and perks, and persists all of it. The runtime tuning parses either a colon-delimited
 * string or built-in defaults, and SetXpsForProgressionDataMap rewrites the XP needed per level in
 * the shared progression map from it. The manager is a lazily created static singleton: first use
 * loads the local file, applies the runtime values and then rebuilds the map. Level, progress and
 * target live in static fields that the game-data and server loaders fill and SaveGameDataFields
 * writes back. GrantXP feeds UpdateCurrentLevelProgress, which either levels up and grants rewards
 * or counts moves toward an in-game notification, and then manages the unlock reminder
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using commonInfra.Unity.LootTable;
using UnityEngine;

using static Constants;

using Random = System.Random;

/// <summary>
/// Holds the tuning numbers for the progression curve and perks. List values are stored as
/// '$'-separated strings (for example "120$250$400") and exposed as parsed lists.
/// </summary>
public class LevelProgressionRuntimeData
{
    [Newtonsoft.Json.JsonProperty("lo")]
    public int LevelOne;
    
    /// <summary>
    /// Raw '$'-separated text behind LevelTwoToFour; it is serialized, while the parsed list is
    /// not.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("lttf")]
    private string _levelTwoToFour;
    
    [Newtonsoft.Json.JsonIgnore]
    private List<int> _levelTwoToFourList;

    /// <summary>
    /// Parsed on first access and cached, so later reads return the same list. int.Parse throws on
    /// any empty or non-numeric piece, for example from a trailing '$'. SetXpsForProgressionDataMap
    /// reads indexes 0 to 2, so it needs at least three entries.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public List<int> LevelTwoToFour
    {
        get
        {
            if (_levelTwoToFourList == null)
            {
                _levelTwoToFourList = new List<int>();
                var valsStr = _levelTwoToFour.Split('$');
                foreach (var str in valsStr)
                {
                    _levelTwoToFourList.Add(int.Parse(str));
                }
            }

            return _levelTwoToFourList;
        }
    }
    
    [Newtonsoft.Json.JsonProperty("lftt")]
    public int LevelFiveToTwelve;
    
    [Newtonsoft.Json.JsonProperty("ltts")]
    public int LevelThirteenToSeventeen;
    
    [Newtonsoft.Json.JsonProperty("lettf")]
    public int LevelEighteenToTwentyFour;
    
    [Newtonsoft.Json.JsonProperty("ltftf")]
    public int LevelTwentyFiveToFifty;
    
    [Newtonsoft.Json.JsonProperty("lxp")]
    private string _leaderboardXP;
    
    [Newtonsoft.Json.JsonIgnore]
    private List<int> _leaderboardXPList;

    /// <summary>
    /// XP granted for leaderboard ranks 1 to 10, indexed by rank minus one. Parsed lazily and
    /// cached like LevelTwoToFour.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public List<int> LeaderboardXP
    {
        get
        {
            if (_leaderboardXPList == null)
            {
                _leaderboardXPList = new List<int>();
                var valsStr = _leaderboardXP.Split('$');
                foreach (var str in valsStr)
                {
                    _leaderboardXPList.Add(int.Parse(str));
                }
            }

            return _leaderboardXPList;
        }
    }

    [Newtonsoft.Json.JsonProperty("pxp")]
    public int PerkXP;
    
    [Newtonsoft.Json.JsonProperty("ppu")]
    private string _perkPU;
    
    [Newtonsoft.Json.JsonIgnore]
    private List<int> _perkPuList;
    
    [Newtonsoft.Json.JsonIgnore]
    public List<int> PerkPu
    {
        get
        {
            if (_perkPuList == null)
            {
                _perkPuList = new List<int>();
                var valsStr = _perkPU.Split('$');
                foreach (var str in valsStr)
                {
                    _perkPuList.Add(int.Parse(str));
                }
            }

            return _perkPuList;
        }
    }


    [Newtonsoft.Json.JsonProperty("pptr")]
    private string _perkPremiumTileRack;
    
    [Newtonsoft.Json.JsonIgnore]
    private List<int> _perkPremiumTileRackList;

    [Newtonsoft.Json.JsonIgnore]
    public List<int> PerkPremiumTileRackList
    {
        get
        {
            if (_perkPremiumTileRackList == null)
            {
                _perkPremiumTileRackList = new List<int>();
                var valsStr = _perkPremiumTileRack.Split('$');
                foreach (var str in valsStr)
                {
                    _perkPremiumTileRackList.Add(int.Parse(str));
                }
            }

            return _perkPremiumTileRackList;
        }
    }

    [Newtonsoft.Json.JsonProperty("pb")]
    public int PerkBoost;
    
    [Newtonsoft.Json.JsonProperty("cdqm")]
    public int CustomDqMoves;
    
    [Newtonsoft.Json.JsonProperty("cdqs")]
    public int CustomDqScores;

    /// <summary>
    /// Defaults used when no runtime string is available or initialization fails. With them, level
    /// 1 needs five XP grants and levels 2 to 4 need 120, 250 and 400 XP.
    /// </summary>
    public LevelProgressionRuntimeData()
    {
        LevelOne = 5;
        _levelTwoToFour = "120$250$400";
        LevelFiveToTwelve = 200;
        LevelThirteenToSeventeen = 300;
        LevelEighteenToTwentyFour = 500;
        LevelTwentyFiveToFifty = 1000;
        _leaderboardXP = "30$25$20$10$10$10$10$10$10$10";
        PerkXP = 1;
        _perkPU = "2$2";
        _perkPremiumTileRack = "1$2";
        PerkBoost = 1;
        CustomDqMoves = 3;
        CustomDqScores = 200;
    }
    
    /// <summary>
    /// Expects exactly the 13 colon-separated fields in the order below, with list fields still
    /// '$'-joined. For example
    /// "5:120$250$400:200:300:500:1000:30$25$20$10$10$10$10$10$10$10:1:2$2:1$2:1:3:200" reproduces
    /// the defaults. Too few fields throw IndexOutOfRangeException, and a non-numeric scalar throws
    /// FormatException. List fields are only parsed later, on first access.
    /// </summary>
    public LevelProgressionRuntimeData(string runtimeStr)
    {
        var runtimeStrArr = runtimeStr.Split(':');
        LevelOne = int.Parse(runtimeStrArr[0]);
        _levelTwoToFour = runtimeStrArr[1];
        LevelFiveToTwelve = int.Parse(runtimeStrArr[2]);
        LevelThirteenToSeventeen = int.Parse(runtimeStrArr[3]);
        LevelEighteenToTwentyFour = int.Parse(runtimeStrArr[4]);
        LevelTwentyFiveToFifty = int.Parse(runtimeStrArr[5]);
        _leaderboardXP = runtimeStrArr[6];
        PerkXP = int.Parse(runtimeStrArr[7]);
        _perkPU = runtimeStrArr[8];
        _perkPremiumTileRack = runtimeStrArr[9];
        PerkBoost = int.Parse(runtimeStrArr[10]);
        CustomDqMoves = int.Parse(runtimeStrArr[11]);
        CustomDqScores = int.Parse(runtimeStrArr[12]);
    }
}

public class LevelProgressionManager
{
    /// <summary>
    /// Set from outside to request an unlock FTUE; CanShowLevelProgressionFtue reports it only
    /// while the feature is on.
    /// </summary>
    public static LevelFtue ShowUnlockFtue = LevelFtue.None;
    
    private const string FILENAME = "levelProgression.dat";
    
    private static LevelProgressionManager _instance;
    private LevelProgressionManagerData _managerData;

    /// <summary>
    /// Evaluated once, when the type is first used, from the size of the progression map. Levels
    /// are addressed 1 through TotalLevels, and reaching TotalLevels stops further XP.
    /// </summary>
    public static readonly long TotalLevels = LevelProgressionConstants.ProgressionMapData.Count;
    
    /// <summary>
    /// -1 means no level has started yet. CheckAndInitializeFirstLevel moves it to 0, and the
    /// loaders and IsEnabled test for -1.
    /// </summary>
    private static int _currentLevel = -1;
    private static float _currentLevelProgress = 0f;
    private static float _nextLevelTarget = 0f;

    /// <summary>
    /// Creates the singleton on first access. If initialization throws after the instance and its
    /// data exist, it falls back to default runtime values and rebuilds the XP map, so callers
    /// still get a usable instance.
    /// </summary>
    private static LevelProgressionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                try
                {
                    Initialize();
                }
                catch (Exception e)
                {
                    Debug.LogError("Error initializing Level Progression " + e.Message);
                    if (_instance != null && _instance._managerData != null)
                    {
                        _instance._managerData.LevelProgressionRuntime = new LevelProgressionRuntimeData();
                        SetXpsForProgressionDataMap();
                    }
                }
            }

            return _instance;
        }
    }

    public static bool IsFeatureOn
    {
        get
        {
            // IsEnabled may decide and store EnableFlag on first call, so reading this property
            // can change ManagerData.
            return !Experiments.D0FtueFlow && Experiments.PlayerLevelProgression != 0 && IsEnabled();
        }
    }

    /// <summary>
    /// _instance is assigned before Load and SetRuntimeValues run. Their Instance and ManagerData
    /// reads therefore reach this object instead of re-entering Initialize.
    /// </summary>
    private static void Initialize()
    {
        _instance = new LevelProgressionManager();
        _instance._managerData = new LevelProgressionManagerData();
        Load();
        SetRuntimeValues();
    }

    /// <summary>
    /// Once a runtime string has been applied, RuntimesSaved pins it, so later calls reuse the
    /// stored string instead of the current server runtime. An empty string gives defaults and
    /// leaves the flag false, so the next call retries. The XP map is rebuilt at the end because it
    /// derives from these values.
    /// </summary>
    public static void SetRuntimeValues()
    {
        if (!ManagerData.RuntimesSaved)
        {
            ManagerData.LevelProgressionRuntimeString = Runtime.PlayerLevelProgression;
        }
        
        if (!string.IsNullOrEmpty(ManagerData.LevelProgressionRuntimeString))
        {
            ManagerData.LevelProgressionRuntime = new LevelProgressionRuntimeData(ManagerData.LevelProgressionRuntimeString);
            ManagerData.RuntimesSaved = true;
        }
        else
        {
            ManagerData.LevelProgressionRuntime = new LevelProgressionRuntimeData();
        }
        
        SetXpsForProgressionDataMap();
    }
    
    public static LevelProgressionManagerData ManagerData
    {
        get => Instance._managerData;
    }
    
    public static LevelProgressionRuntimeData RuntimeData
    {
        get => ManagerData.LevelProgressionRuntime;
    }

    /// <summary>
    /// Missing or empty file text leaves the freshly constructed default data in place.
    /// </summary>
    private static void Load()
    {
        string str = Util.LoadTextFromFile(FILENAME, true);
        if (!string.IsNullOrEmpty(str))
        {
            LevelProgressionManagerData.LoadFromString(ref Instance._managerData, str);
        }
    }

    /// <summary>
    /// Writes the whole manager data as text, in the form Load reads back through LoadFromString.
    /// </summary>
    public static void Save() => Util.WriteTextToFile(FILENAME, ManagerData.ToString());

    public static int CurrentLevel
    {
        get => _currentLevel;
        set => _currentLevel = value;
    }
    
    public static float CurrentLevelProgress
    {
        get => _currentLevelProgress;
        set => _currentLevelProgress = value;
    }
    
    public static float NextLevelTarget
    {
        get => _nextLevelTarget;
        set => _nextLevelTarget = value;
    }

    /// <summary>
    /// Reads the string fields written by SaveGameDataFields. A failed TryParse leaves the value at
    /// 0 rather than throwing. A stored level of -1 does not overwrite CurrentLevel; it only tries
    /// to start level 0.
    /// </summary>
    public static void LoadGameDataFields(JSONObject jObj)
    {
        if (jObj.HasField("lpcl"))
        {
            int value;
            int.TryParse(jObj.GetField("lpcl").str, out value);
            if (value == -1)
            {
                CheckAndInitializeFirstLevel();
            }
            else
            {
                CurrentLevel = value;
            }
        }

        if (jObj.HasField("lpclp"))
        {
            float value;
            float.TryParse(jObj.GetField("lpclp").str, out value);
            CurrentLevelProgress = value;
        }

        if (jObj.HasField("lpnlt"))
        {
            float value;
            float.TryParse(jObj.GetField("lpnlt").str, out value);
            NextLevelTarget = value;
        }
    }

    /// <summary>
    /// Unlike LoadGameDataFields, this reads numeric fields directly. Level -1 with no turns played
    /// is treated as a new player and starts level 0. In every other case the enable flag is
    /// recomputed and, if the feature is on, perk totals may be rebuilt from the reached level.
    /// </summary>
    public static void LoadDataFromServer(JSONObject jObj)
    {
        if (jObj.HasField("lpcl"))
        {
            CurrentLevel = (int) jObj.GetField("lpcl").i;
            if (CurrentLevel == -1 && Game.TotalTurnCount == 0)
            {
                CheckAndInitializeFirstLevel();
            }
            else
            {
                IsEnabled(true);

                if (IsFeatureOn)
                {
                    UpdateParametersOnReinstall();
                }
            }
        }

        if (jObj.HasField("lpclp"))
        {
            CurrentLevelProgress = jObj.GetField("lpclp").f;
        }

        if (jObj.HasField("lpnlt"))
        {
            NextLevelTarget = jObj.GetField("lpnlt").f;
        }
    }

    /// <summary>
    /// Values are stored as strings, which LoadGameDataFields parses back.
    /// </summary>
    public static void SaveGameDataFields(JSONObject jObj)
    {
        jObj.AddField("lpcl", CurrentLevel.ToString());
        jObj.AddField("lpclp", CurrentLevelProgress.ToString());
        jObj.AddField("lpnlt", NextLevelTarget.ToString());
    }

    /// <summary>
    /// Starts level 0 with the level-1 XP requirement as its target (80 after
    /// SetXpsForProgressionDataMap). It does nothing if the feature is off or a level is already
    /// set.
    /// </summary>
    public static void CheckAndInitializeFirstLevel()
    {
        if (!IsFeatureOn || CurrentLevel != -1)
        {
            return;
        }

        CurrentLevel = 0;
        CurrentLevelProgress = 0;
        NextLevelTarget = LevelProgressionConstants.ProgressionMapData[1].XpNeeded;
    }

    /// <summary>
    /// Rank is used 1-based: rank 1 reads entry 0 (30 with the defaults) and rank 10 reads entry 9.
    /// Ranks past 10 or past the list length get nothing. The event id is recorded after granting.
    /// </summary>
    public static void CheckAndGrantXpForLeaderboardRank()
    {
        var rank = LeaderboardDataManager.GetPlayerPosInCurrentLeaderboard();
        if (rank > 10 || rank > RuntimeData.LeaderboardXP.Count)
        {
            return;
        }

        var xp = RuntimeData.LeaderboardXP[rank - 1];
        GrantXP(xp, "leaderboard");
        ManagerData.LastRewardedLbEventId = Game.LeaderboardCurrentEventId;
    }

    /// <summary>
    /// The benefit percent is applied on top of the base amount as a float. For example, 100 XP
    /// with XPBenefitPercent 3 adds 103 to the total and to the level progress. Tracking runs
    /// before the totals change, so it logs the values from before the grant.
    /// </summary>
    public static void GrantXP(int count, string trackC = "")
    {
        if(!CanGrantXP())
        {
            return;
        }
        
        var xpFromBenefit = (ManagerData.XPBenefitPercent / 100f) * count;
        var newXpValue = count + xpFromBenefit;

        Track.TrackCounter("xp", "", trackC, CurrentLevel.ToString(), CurrentLevelProgress.ToString(), newXpValue.ToString(), ManagerData.TotalUserXP.ToString(), "", "");
        
        ManagerData.TotalUserXP += newXpValue;
        UpdateCurrentLevelProgress(newXpValue);
    }
    
    /// <summary>
    /// Counts a move only when a notification may trigger. When enough moves have gathered, it
    /// resets the count and shows the in-play notification.
    /// </summary>
    public static void TriggerInGameNotif()
    {
        if(PlayerLevelProgressionNotif.CanTriggerInGameNotif())
        {
            PlayerLevelProgressionNotif.moveCount++;
            if(PlayerLevelProgressionNotif.CanShowNotif())
            {
                PlayerLevelProgressionNotif.ResetMoveCount();
                UIController.instance.ShowInPlayNotif("", "");
            }
        }
    }
    
    /// <summary>
    /// XP stops once the last level is reached or while the feature is off.
    /// </summary>
    public static bool CanGrantXP()
    {
        if (!IsFeatureOn || CurrentLevel >= TotalLevels)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// At level 0 the granted amount is ignored. Each call adds a fixed step equal to the level-1
    /// XP need divided by LevelOne, rounded. With the defaults that is 80 / 5 = 16, so exactly five
    /// grants reach 80 and unlock level 1. From level 1 on, the real XP amount is added.
    /// </summary>
    private static void UpdateCurrentLevelProgress(float progress)
    {
        if(CurrentLevel == -1)
        {
            CheckAndInitializeFirstLevel();
        }
        
        if (CurrentLevel == 0)
        {
            var firstLevelGivenProgress = RuntimeData.LevelOne;
            var progressPerProgressEvent = (float) LevelProgressionConstants.ProgressionMapData[1].XpNeeded / firstLevelGivenProgress;
            CurrentLevelProgress += Mathf.RoundToInt(progressPerProgressEvent);
        }
        else
        {
            CurrentLevelProgress += progress;
        }

        // A level-up resets the move counter inside NewLevelUnlocked, so the move-based
        // notification is only advanced when no level was gained.
        if (CheckIfNewLevelUnlocked())
        {
            NewLevelUnlocked();
        }
        else
        {
            TriggerInGameNotif();
        }
        
        CheckAndScheduleLevelUnlockNotification();
    }

    public static bool CheckIfNewLevelUnlocked()
    {
        return NextLevelTarget - CurrentLevelProgress <= 0;
    }

    /// <summary>
    /// Loops so that one large grant can pass several levels. Each pass subtracts the target it
    /// crossed and loads the next level's requirement from the map. For example, level 1 with
    /// progress 130 and target 120 becomes level 2 with progress 10 and target map[3] (250 with
    /// defaults). On reaching the last level, progress is set equal to the last target, so the bar
    /// shows full.
    /// </summary>
    public static void NewLevelUnlocked()
    {
        if(CurrentLevel >= TotalLevels)
        {
            return;
        }
        
        while (CurrentLevelProgress >= NextLevelTarget && CurrentLevel < TotalLevels)
        {
            CurrentLevel++;
            CurrentLevelProgress -= NextLevelTarget;
            if (CurrentLevel < TotalLevels)
            {
                NextLevelTarget = LevelProgressionConstants.ProgressionMapData[CurrentLevel + 1].XpNeeded;
            }
            else
            {
                CurrentLevelProgress = NextLevelTarget;
            }
            ManagerData.ShowLevelUpScreen = true;
            
            PerformActionsAfterLevelUnlocked();
            
            Track.TrackCounter("level", "", "", "level_up", CurrentLevel.ToString(), NextLevelTarget.ToString(), "", "", "");
        }
        
        
        PlayerLevelProgressionNotif.ResetMoveCount();
        
        CheckAndUnScheduleLevelUnlockNotification();
    }

    /// <summary>
    /// Applies the reward of the level just reached, map[CurrentLevel]. Perk rewards add to running
    /// totals in ManagerData, which UpdateParametersOnReinstall recomputes in the same way. Unlock
    /// rewards other than UnlockQC grant nothing here; those features are gated by
    /// CheckIfRewardUnlocked.
    /// </summary>
    public static void PerformActionsAfterLevelUnlocked()
    {
        var levelData = LevelProgressionConstants.ProgressionMapData[CurrentLevel];
        var levelReward = levelData.RewardType;
        var ident = "level_up_" + CurrentLevel.ToString();
        switch (levelReward)
        {
            case LevelReward.Coins:
                Track.TrackCounter("cash", "earn", "level_up", CurrentLevel.ToString(), Economy.TotalCash.ToString(), levelData.RewardQty.ToString(), "", "", "");
                Economy.AddCash(levelData.RewardQty);
                break;
            case LevelReward.BronzeMB:
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.BRONZE, ident);
                break;
            case LevelReward.SilverMB:
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.SILVER, ident);
                break;
            case LevelReward.GoldMB:
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.GOLD, ident);
                break;
            case LevelReward.Alliance:
                // The block flag is raised before the powerups are added.
                ManagerData.BlockPowerupCountUpdate = true;
                Track.TrackCounter("alliance", "earn", "level_up", CurrentLevel.ToString(), Game.PowerupAllianceCount.ToString(), levelData.RewardQty.ToString(), "", "", "");
                PowerupDataManager.AddPowerups(PowerupTypes.Alliance, levelData.RewardQty);
                break;
            case LevelReward.UnlockQC:
                PlayerPrefs.SetInt(PLAYERPREF_KEY_LP_DQ, 0); // set default value of custom dqs
                PlayerPrefs.Save();
                break;
            case LevelReward.XpBenefit:
                Track.TrackCounter("perks", "earn", "xp", "level_up_"+CurrentLevel.ToString(), ManagerData.XPBenefitPercent.ToString(), RuntimeData.PerkXP.ToString(), "", "", "");
                ManagerData.XPBenefitPercent += RuntimeData.PerkXP;
                break;
            case LevelReward.ExtraMoveOnLbBoost:
                Track.TrackCounter("perks", "earn", "booster", "level_up_"+CurrentLevel.ToString(), ManagerData.BoosterExtraMoves.ToString(), RuntimeData.PerkBoost.ToString(), "", "", "");
                ManagerData.BoosterExtraMoves += RuntimeData.PerkBoost;
                break;
            case LevelReward.FreePowerupPerk1:
                Track.TrackCounter("perks", "earn", "power_up", "level_up_"+CurrentLevel.ToString(), ManagerData.FreePowerupPerkPercent.ToString(), RuntimeData.PerkPu[0].ToString(), "", "", "");
                ManagerData.FreePowerupPerkPercent += RuntimeData.PerkPu[0];
                break;
            case LevelReward.FreePowerupPerk2:
                Track.TrackCounter("perks", "earn", "power_up", "level_up_"+CurrentLevel.ToString(), ManagerData.FreePowerupPerkPercent.ToString(), RuntimeData.PerkPu[1].ToString(), "", "", "");
                ManagerData.FreePowerupPerkPercent += RuntimeData.PerkPu[1];
                break;
            case LevelReward.PremiumTileRackPerk1:
                Track.TrackCounter("perks", "earn", "tile_rack", "level_up_"+CurrentLevel.ToString(), ManagerData.FreePremiumTileRackPerkPercent.ToString(), RuntimeData.PerkPremiumTileRackList[0].ToString(), "", "", "");
                ManagerData.FreePremiumTileRackPerkPercent += RuntimeData.PerkPremiumTileRackList[0];
                break;
            case LevelReward.PremiumTileRackPerk2:
                Track.TrackCounter("perks", "earn", "tile_rack", "level_up_"+CurrentLevel.ToString(), ManagerData.FreePremiumTileRackPerkPercent.ToString(), RuntimeData.PerkPremiumTileRackList[1].ToString(), "", "", ""); ;
                ManagerData.FreePremiumTileRackPerkPercent += RuntimeData.PerkPremiumTileRackList[1];
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Overwrites XpNeeded for levels 1 through TotalLevels. The map stores the XP needed within
    /// each level, not running totals. With the defaults: level 1 = 80; levels 2 to 4 = 120, 250,
    /// 400; level n in 5 to 12 = 200 × (n − 4), so level 12 = 1600. Levels 13 to 17 add 300 per
    /// step on top of level 12, so level 17 = 3100. Levels 18 to 24 add 500 per step, so level 24 =
    /// 6600. Levels 25 to 50 add 1000 per step, so level 50 = 32600. Later bands read entries this
    /// same loop has already written, so the loop must run in ascending order.
    /// </summary>
    public static void SetXpsForProgressionDataMap()
    {
        var xpNeeded = 0;
        for (var i = 1; i <= TotalLevels; i++)
        {
            if (i == 1)
            {
                xpNeeded = 80;
            }
            else if (i == 2)
            {
                xpNeeded = RuntimeData.LevelTwoToFour[0];
            }
            else if (i == 3)
            {
                xpNeeded = RuntimeData.LevelTwoToFour[1];
            }
            else if (i == 4)
            {
                xpNeeded = RuntimeData.LevelTwoToFour[2];
            }
            else if(i >= 5 && i <=12)
            {
                xpNeeded = RuntimeData.LevelFiveToTwelve * (i-4);
            }
            else if (i >= 13 && i <= 17)
            {
                xpNeeded = LevelProgressionConstants.ProgressionMapData[12].XpNeeded + RuntimeData.LevelThirteenToSeventeen * (i-12);
            }
            else if (i >= 18 && i <= 24)
            {
                xpNeeded = LevelProgressionConstants.ProgressionMapData[17].XpNeeded + RuntimeData.LevelEighteenToTwentyFour * (i-17);
            }
            else if (i >= 25 && i <= 50)
            {
                xpNeeded = LevelProgressionConstants.ProgressionMapData[24].XpNeeded + RuntimeData.LevelTwentyFiveToFifty * (i-24);
            }

            // A level past 50 matches no band and keeps the previous level's value.
            LevelProgressionConstants.ProgressionMapData[i].XpNeeded = xpNeeded;
        }
    }

    /// <summary>
    /// Out-of-range levels are ignored, and an existing entry is overwritten rather than
    /// duplicated.
    /// </summary>
    public static void ToggleFtueSeenList(int level, bool value)
    {
        if (level < 1 || level > TotalLevels)
        {
            return;
        }
        
        if (ManagerData.FtueSeenList.ContainsKey(level))
        {
            ManagerData.FtueSeenList[level] = value;
        }
        else
        {
            ManagerData.FtueSeenList.Add(level, value);
        }
    }

    /// <summary>
    /// Out-of-range levels report true, so no FTUE is shown for them. A level with no entry reports
    /// false.
    /// </summary>
    public static bool CheckIfFtueSeenForLevel(int level)
    {
        if (level < 1 || level > TotalLevels)
        {
            return true;
        }

        if (!ManagerData.FtueSeenList.ContainsKey(level))
        {
            return false;
        }

        return ManagerData.FtueSeenList[level];
    }

    /// <summary>
    /// These thresholds must match GetRewardUnlockLevel. Reward types with no threshold count as
    /// always unlocked.
    /// </summary>
    public static bool CheckIfRewardUnlocked(LevelReward rewardType)
    {
        switch (rewardType)
        {
            case LevelReward.UnlockQC:
                return CurrentLevel >= 2 /* start level */;
            case LevelReward.UnlockSoloSeries:
                return CurrentLevel >= 4 /* start level */;
            case LevelReward.UnlockClassicLB:
                return CurrentLevel >= 6 /* start level */;
            case LevelReward.UnlockEvents:
                return CurrentLevel >= 8 /* start level */;
            default:
                return true;
        }
    }

    /// <summary>
    /// EnableFlag -1 means undecided, and it is settled once unless forced. A player who has played
    /// turns but has no level (-1) is disabled (0). Every other player is enabled (1).
    /// </summary>
    public static bool IsEnabled(bool force = false)
    {
        if (ManagerData.EnableFlag == -1 || force == true)
        {
            ManagerData.EnableFlag = Game.TotalTurnCount > 0 && CurrentLevel == -1 ? 0 : 1;
        }

        return ManagerData.EnableFlag == 1;
    }
    
    /// <summary>
    /// Must stay in step with the thresholds in CheckIfRewardUnlocked. Reward types without a
    /// threshold report level 1.
    /// </summary>
    public static int GetRewardUnlockLevel(LevelReward rewardType)
    {
        switch (rewardType)
        {
            case LevelReward.UnlockQC:
                return 2 /* start level */;
            case LevelReward.UnlockSoloSeries:
                return 4 /* start level */;
            case LevelReward.UnlockClassicLB:
                return 6 /* start level */;
            case LevelReward.UnlockEvents:
                return 8 /* start level */;
            default:
                return 1;
        }
    }
    
    /// <summary>
    /// Rolls at most once per server day. If the last check date is today or later, the earlier
    /// result in FreePowerupPerkActivated is kept. Otherwise a weighted roll runs with the percent
    /// capped at 100: for example 4 gives weights false 96 and true 4. The date is then stored in
    /// dd-MM-yyyy form, the format the comparison parses.
    /// </summary>
    private static void TossForPowerupPerk()
    {
        if (!string.IsNullOrEmpty(ManagerData.LastFreePowerupPerkCheckedDate))
        {
            string curDateStr = Util.ConvertTimestampToDateString2(Game.ServerTime);

            DateTime curDate = DateTime.ParseExact(curDateStr, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            DateTime maxDate = DateTime.ParseExact(ManagerData.LastFreePowerupPerkCheckedDate, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            
            if(DateTime.Compare(curDate, maxDate) <= 0)
            {
                return;
            }
        }

        var genericLootTable = new GenericLootTable<bool>();
        var percentValue = Math.Min(100, ManagerData.FreePowerupPerkPercent);
        genericLootTable.AddEntry(false, 100 - percentValue);
        genericLootTable.AddEntry(true, percentValue);
        ManagerData.FreePowerupPerkActivated = genericLootTable.ChooseWeightedRandomItem();
        ManagerData.LastFreePowerupPerkCheckedDate = Util.ConvertTimestampToDateString2(Game.ServerTime);
    }
    
    /// <summary>
    /// Applies only on the player's own move in an in-progress game that is not a smart-bot, solo
    /// or D0 FTUE game, and only if some perk percent has been earned. The daily roll must have
    /// succeeded. Each call then returns true with weight 5 against 95.
    /// </summary>
    public static bool CheckAndActivatePowerupPerk()
    {
        if(!IsFeatureOn)
        {
            return false;
        }

        if(!GameController.IsCurrentGameInProgress || !GameController.currentGame.isMyMove() || GameController.currentGame.IsSmartBotGame() || GameController.currentGame.isSoloPlayGame() || GameController.currentGame.isD0FtueGame())
        {
            return false;
        }

        if (ManagerData.FreePowerupPerkPercent == 0)
        {
            return false;
        }

        TossForPowerupPerk();

        if (!ManagerData.FreePowerupPerkActivated)
        {
            return false;
        }
        
        var genericLootTable = new GenericLootTable<bool>();
        genericLootTable.AddEntry(false, 95);
        genericLootTable.AddEntry(true, 5);
        var isWordFinderPowerupAdded = genericLootTable.ChooseWeightedRandomItem();
        return isWordFinderPowerupAdded;
    }

    /// <summary>
    /// Rolls on every eligible call, not once per day, and skips invite, broadcast, mini, solo,
    /// smart-bot and D0 FTUE games. On success the game id is recorded before the rack is replaced.
    /// </summary>
    public static void CheckAndActivatePremiumTileRackPerk(MultiPlayerGame mpGame)
    {
        if(!IsFeatureOn)
        {
            return;
        }

        if (mpGame.isFBInviteGame()
            || mpGame.isHomeInviteFNAGame()
            || mpGame.isContactInviteGame()
            || mpGame.IsBroadcastInitatedGame()
            || mpGame.IsMiniGame()
            || mpGame.isSoloPlayGame()
            || mpGame.IsSmartBotGame()
            || mpGame.isD0FtueGame())
        {
            return;
        }

        if (ManagerData.FreePremiumTileRackPerkPercent == 0)
        {
            return;
        }
        
        var genericLootTable = new GenericLootTable<bool>();
        
        var percentValue = Math.Min(100, ManagerData.FreePremiumTileRackPerkPercent);
        genericLootTable.AddEntry(false, 100 - percentValue);
        genericLootTable.AddEntry(true, percentValue);
        var isPremiumTitleRackPerkActive = genericLootTable.ChooseWeightedRandomItem();

        if (isPremiumTitleRackPerkActive)
        {
            ManagerData.FreePremiumTileRackPerkActivatedGameIds.Add(mpGame.GameId);
            AssignSpecialTileRack(mpGame);
        }
    }

    /// <summary>
    /// Returns each current rack letter to the alphabet before taking the new rack's letters out.
    /// This order keeps letter counts balanced, and the letter bag is refreshed afterwards.
    /// </summary>
    private static void AssignSpecialTileRack(MultiPlayerGame mpGame)
    {
        var tileRack = GameController.GetSpecialTileRack(mpGame);
        var curRack = mpGame.Rack;
        foreach (var letter in curRack)
        {
            mpGame.Alphabet.ConsumeLetterBack(letter.ToString());
        }

        mpGame.Rack = tileRack.Value.Key;
        foreach (var letter in mpGame.Rack)
        {
            mpGame.Alphabet.ConsumeLetter(letter.ToString());
        }
        
        mpGame.UpdateLetterBag();
    }

    /// <summary>
    /// Keeps the perk record attached to a game whose id changes. Unknown ids are ignored.
    /// </summary>
    public static void UpdatePerkActivatedGameId(string oldGid, string newGid)
    {
        if (ManagerData.FreePremiumTileRackPerkActivatedGameIds.Contains(oldGid))
        {
            ManagerData.FreePremiumTileRackPerkActivatedGameIds.Remove(oldGid);
            ManagerData.FreePremiumTileRackPerkActivatedGameIds.Add(newGid);
        }
    }

    /// <summary>
    /// Stops once quests, solo series and the classic leaderboard are all unlocked (level 6 or
    /// higher). NotSet is treated as None and stored as None.
    /// </summary>
    private static void CheckAndScheduleLevelUnlockNotification()
    {
        if (CheckIfRewardUnlocked(LevelReward.UnlockQC) && CheckIfRewardUnlocked(LevelReward.UnlockSoloSeries) && CheckIfRewardUnlocked(LevelReward.UnlockClassicLB))
        {
            return;
        }
        
        var notifMessage = "";
        var trackAlpha = "";
        var scheduledReward = LevelFtue.None;
        if (ManagerData.UnlockNotifScheduledValue != LevelFtue.NotSet)
        {
            scheduledReward = ManagerData.UnlockNotifScheduledValue;
        }
        else
        {
            ManagerData.UnlockNotifScheduledValue = scheduledReward;
        }
        
        var notifyUnlockingFor = LevelFtue.None;
        
        // Only the climb to levels 2, 4 and 6 schedules a reminder. It fires when the remaining XP
        // is within 25, 40 or 60, and not again for a feature already scheduled. For example,
        // level 1 with target 120 and progress 100 leaves 20, so a quest reminder is scheduled.
        var levelToCheck = CurrentLevel + 1;
        switch (levelToCheck)
        {
            case 2:
                if (scheduledReward == LevelFtue.Quest)
                {
                    return;
                }

                if (NextLevelTarget - CurrentLevelProgress > 25)
                {
                    return;
                }

                notifyUnlockingFor = LevelFtue.Quest;
                notifMessage = "So close to unlocking Quests. Play Now!";
                trackAlpha = "quest";
                break;
            case 4:
                if (scheduledReward == LevelFtue.SoloSeries)
                {
                    return;
                }
                
                if (NextLevelTarget - CurrentLevelProgress > 40)
                {
                    return;
                }

                notifyUnlockingFor = LevelFtue.SoloSeries;
                notifMessage = LevelProgressionConstants.UNLOCK_SOLO_NOTIF_MESSAGE;
                trackAlpha = "solo_series";
                break;
            case 6:
                if (scheduledReward == LevelFtue.Leaderboard)
                {
                    return;
                }
                
                if (NextLevelTarget - CurrentLevelProgress > 60)
                {
                    return;
                }

                notifyUnlockingFor = LevelFtue.Leaderboard;
                notifMessage = "So close to unlocking Leaderboard. Play Now!";
                trackAlpha = "leaderboard";
                break;
        }
                
        if (notifyUnlockingFor == LevelFtue.None)
        {
            return;
        }
                
        ManagerData.UnlockNotifScheduledValue = notifyUnlockingFor;
        LocalNotification.ScheduleLevelUnlockNotification(notifMessage, trackAlpha);
    }

    /// <summary>
    /// Runs after each level-up. When the feature that the pending reminder pointed to is now
    /// unlocked, it cancels the notification and its stored info under the same fixed id, then
    /// clears the scheduled marker.
    /// </summary>
    private static void CheckAndUnScheduleLevelUnlockNotification()
    {
        var isUnlocked = false;
        switch (ManagerData.UnlockNotifScheduledValue)
        {
            case LevelFtue.Quest:
                if (CheckIfRewardUnlocked(LevelReward.UnlockQC))
                {
                    isUnlocked = true;
                }
                break;
            case LevelFtue.SoloSeries:
                if (CheckIfRewardUnlocked(LevelReward.UnlockSoloSeries))
                {
                    isUnlocked = true;
                }
                break;
            case LevelFtue.Leaderboard:
                if (CheckIfRewardUnlocked(LevelReward.UnlockClassicLB))
                {
                    isUnlocked = true;
                }
                break;
        }
        
        if (isUnlocked)
        {
            LocalNotification.CancelNotification(-54);
            LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-54);
            ManagerData.UnlockNotifScheduledValue = LevelFtue.None;
        }
    }

    public static bool CanShowLevelProgressionFtue()
    {
        return IsFeatureOn && ShowUnlockFtue != LevelFtue.None;
    }

    /// <summary>
    /// Returns every persisted field to its starting state. EnableFlag becomes -1 and
    /// UnlockNotifScheduledValue becomes NotSet, so both are decided again. Level returns to -1,
    /// not started. Nothing is saved here.
    /// </summary>
    public static void ResetData()
    {
        ManagerData.IsLvl1FtuePopupSeen = false;
        ManagerData.TotalUserXP = 0;
        ManagerData.ShowLevelUpScreen = false;
        ManagerData.FtueSeenList.Clear();
        ManagerData.LastRewardedLbEventId = -1;
        ManagerData.EnableFlag = -1;
        ManagerData.XPBenefitPercent = 0;
        ManagerData.BoosterExtraMoves = 0;
        ManagerData.FreePowerupPerkPercent = 0;
        ManagerData.FreePowerupPerkActivated = false;
        ManagerData.LastFreePowerupPerkCheckedDate = "";
        ManagerData.FreePremiumTileRackPerkPercent = 0;
        ManagerData.FreePremiumTileRackPerkActivatedGameIds.Clear();
        ManagerData.UnlockNotifScheduledValue = LevelFtue.NotSet;
        
        CurrentLevel = -1;
        CurrentLevelProgress = 0;
        NextLevelTarget = 0;
    }

    public static void SendCurrentLevelTracking()
    {
        Track.TrackCounter("level", "", "", CurrentLevel.ToString(), CurrentLevelProgress.ToString(), NextLevelTarget.ToString(), "", "", "");
    }

    /// <summary>
    /// Rebuilds perk totals only when all of them are zero and the player is at level 10 or higher.
    /// It replays the perk rewards of levels 1 through CurrentLevel with the same increments as
    /// PerformActionsAfterLevelUnlocked. No tracking is sent and no coins, boxes or powerups are
    /// granted.
    /// </summary>
    public static void UpdateParametersOnReinstall()
    {
        if (!AreAllPerkValuesZero())
        {
            return;
        }
        
        if (CurrentLevel < 10)
        {
            return;
        }

        for (var i = 1; i <= CurrentLevel; i++)
        {
            var levelData = LevelProgressionConstants.ProgressionMapData[i];
            var levelReward = levelData.RewardType;

            switch (levelReward)
            {
                case LevelReward.XpBenefit:
                    ManagerData.XPBenefitPercent += RuntimeData.PerkXP;
                    break;
                case LevelReward.ExtraMoveOnLbBoost:
                    ManagerData.BoosterExtraMoves += RuntimeData.PerkBoost;
                    break;
                case LevelReward.FreePowerupPerk1:
                    ManagerData.FreePowerupPerkPercent += RuntimeData.PerkPu[0];
                    break;
                case LevelReward.FreePowerupPerk2:
                    ManagerData.FreePowerupPerkPercent += RuntimeData.PerkPu[1];
                    break;
                case LevelReward.PremiumTileRackPerk1:
                    ManagerData.FreePremiumTileRackPerkPercent += RuntimeData.PerkPremiumTileRackList[0];
                    break;
                case LevelReward.PremiumTileRackPerk2:
                    ManagerData.FreePremiumTileRackPerkPercent += RuntimeData.PerkPremiumTileRackList[1];
                    break;
            }
        }
    }

    /// <summary>
    /// True only when all four perk totals are zero; UpdateParametersOnReinstall uses it as its
    /// guard.
    /// </summary>
    private static bool AreAllPerkValuesZero()
    {
        if (ManagerData.XPBenefitPercent == 0 && ManagerData.BoosterExtraMoves == 0 &&
            ManagerData.FreePowerupPerkPercent == 0 && ManagerData.FreePremiumTileRackPerkPercent == 0)
        {
            return true;
        }

        return false;
    }
}

/// <summary>
/// One entry of the progression map. XpNeeded is replaced at runtime by
/// SetXpsForProgressionDataMap, and RewardQty drives coin and Alliance rewards.
/// </summary>
public class LevelData
{
    public int XpNeeded;
    public LevelReward RewardType;
    public int RewardQty;
    public string RewardDesc;

    /// <summary>
    /// Used for rewards without a quantity; RewardQty defaults to 1.
    /// </summary>
    public LevelData(int xpNeeded, LevelReward rewardType, string rewardDesc)
    {
        XpNeeded = xpNeeded;
        RewardType = rewardType;
        RewardQty = 1;
        RewardDesc = rewardDesc;
    }
    
    public LevelData(int xpNeeded, LevelReward rewardType, int rewardQty, string rewardDesc)
    {
        XpNeeded = xpNeeded;
        RewardType = rewardType;
        RewardQty = rewardQty;
        RewardDesc = rewardDesc;
    }
}
