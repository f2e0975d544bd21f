/*
 * Saved level-progression state, converted to and from JSON with short property keys.
 * LoadFromString replaces the caller's instance with a parsed one, and ToString produces the JSON.
 * Members marked JsonIgnore, such as the runtime data and the powerup update block, are not saved.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class LevelProgressionManagerData
{
    [JsonIgnore] public LevelProgressionRuntimeData LevelProgressionRuntime;

    /// <summary>
    /// Private, but its JsonProperty attribute makes Newtonsoft read and write it under "rs".
    /// </summary>
    [JsonProperty("rs")]
    private bool _runtimesSaved = false;
    
    [JsonIgnore]
    public bool RuntimesSaved
    {
        get => _runtimesSaved;
        set
        {
            _runtimesSaved = value;
        }
    }

    /// <summary>
    /// Keys missing from the JSON keep these initial values, because the constructor runs before
    /// parsed members are set.
    /// </summary>
    [JsonProperty("lprs")]
    public string LevelProgressionRuntimeString = "";

    [JsonProperty("il1fps")]
    public bool IsLvl1FtuePopupSeen = false;

    [JsonProperty("tux")]
    public float TotalUserXP = 0;

    [JsonProperty("slus")]
    public bool ShowLevelUpScreen = false;

    [JsonProperty("fsl")]
    public Dictionary<int, bool> FtueSeenList = new Dictionary<int, bool>();

    [JsonProperty("lrlei")]
    public int LastRewardedLbEventId = -1;

    [JsonProperty("ef")]              // EnableFlag
    public int EnableFlag = -1;

    [JsonIgnore]
    public bool BlockPowerupCountUpdate = false;

    [JsonProperty("xpbp")]
    public int XPBenefitPercent = 0;

    [JsonProperty("bxm")]
    public int BoosterExtraMoves = 0;

    [JsonProperty("fppp")]
    public int FreePowerupPerkPercent = 0;

    [JsonProperty("fppa")]
    public bool FreePowerupPerkActivated = false;

    [JsonProperty("lfppcd")]
    public string LastFreePowerupPerkCheckedDate = "";

    [JsonProperty("fptrpp")]
    public int FreePremiumTileRackPerkPercent = 0;

    [JsonProperty("fptrpa")]
    public HashSet<string> FreePremiumTileRackPerkActivatedGameIds = new HashSet<string>();

    [JsonProperty("unsv")]
    public LevelFtue UnlockNotifScheduledValue = LevelFtue.NotSet;

    public static void LoadFromString(ref LevelProgressionManagerData levelProgressionManagerData, string data)
    {
        // On a parse error the exception is logged with the raw data and the caller's reference
        // stays unchanged; the JSON text "null" sets it to null.
        try
        {
            levelProgressionManagerData = JsonConvert.DeserializeObject<LevelProgressionManagerData>(data);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + "\n Could not load level progression manager data: " + data);
        }
    }

    public override string ToString() => JsonConvert.SerializeObject(this);
}
