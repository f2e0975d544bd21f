/*
 * Holds the level-progression table, along with its tuning values and UI strings.
 * ProgressionMapData maps each level from 1 to 50 to a LevelData holding an XP value, a reward
 * type, an optional quantity and a description. The progression screen reads this table to build
 * one panel per level. The level-up popup reads the current level's entry to choose its art, text
 * and follow-up action. Perk descriptions carry %X% or %moves% placeholders, which the level-up
 * popup fills with runtime perk values.
 */
using System.Collections.Generic;

public static class LevelProgressionConstants
{

    /// <summary>
    /// Keys must run from 1 to Count without gaps, because the progression screen looks up every i
    /// from Count down to 1 and finds panels by Count minus the current level. Only level 1 has a
    /// nonzero XP value (XP_NEEDED_FOR_LEVEL_1, 80). From level 10 the rewards repeat every ten
    /// levels: XP perk at levels ending 0 and 5, tile rack ending 1 and 6, boost moves ending 2,
    /// coins ending 3 and 8, free power-up ending 4 and 9, mystery box ending 7. The 25- and
    /// 40-coin quantities come from UNLOCK_QC_NOTIF_GAP and UNLOCK_SOLO_NOTIF_GAP, so editing those
    /// gaps also changes these rewards.
    /// </summary>
    public static Dictionary<long,LevelData> ProgressionMapData = new()
    {
        
        { 1, new LevelData( LevelProgressionConstants.XP_NEEDED_FOR_LEVEL_1 ,LevelReward.BronzeMB, MYSTERY_BOX )},
        { 2, new LevelData( 0 ,LevelReward.UnlockQC, "Quest" ) },
        { 3, new LevelData( 0 , LevelReward.Alliance, "Word Reveal")},
        { 4, new LevelData( 0 , LevelReward.UnlockSoloSeries, Runtime.SoloSeriesFeatureName)},
        { 5, new LevelData( 0 ,LevelReward.Coins, 10, "10 Coins" )},
        { 6, new LevelData( 0 , LevelReward.UnlockClassicLB, "Leaderboard")},
        { 7, new LevelData( 0 , LevelReward.Coins, 10, "10 Coins")},
        { 8, new LevelData( 0 , LevelReward.UnlockEvents, "Events")},
        { 9, new LevelData( 0 ,LevelReward.Coins, 15, "15 Coins" )},
        { 10, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK_DETAIL)},
        { 11, new LevelData( 0 , LevelReward.PremiumTileRackPerk1, TILE_RACK_PERK_DETAIL)},
        { 12, new LevelData( 0 , LevelReward.ExtraMoveOnLbBoost, BOOSTER_MOVES_PERK_DETAIL)},
        { 13, new LevelData( 0 , LevelReward.Coins, 15, "15 Coins" )},
        { 14, new LevelData( 0 , LevelReward.FreePowerupPerk1, FREE_POWERUP_PERK_DETAIL)},
        { 15, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        { 16, new LevelData( 0 , LevelReward.PremiumTileRackPerk2, TILE_RACK_PERK)},
        { 17, new LevelData( 0 ,LevelReward.SilverMB, MYSTERY_BOX )},
        { 18, new LevelData( 0 , LevelReward.Coins, 20, "20 Coins" )},
        { 19, new LevelData( 0 , LevelReward.FreePowerupPerk2, FREE_POWERUP_PERK)},
        { 20, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        
        { 21, new LevelData( 0 , LevelReward.PremiumTileRackPerk1, TILE_RACK_PERK)},
        { 22, new LevelData( 0 , LevelReward.ExtraMoveOnLbBoost, BOOSTER_MOVES_PERK)},
        { 23, new LevelData( 0 , LevelReward.Coins, UNLOCK_QC_NOTIF_GAP, "25 Coins" )},
        { 24, new LevelData( 0 , LevelReward.FreePowerupPerk1, FREE_POWERUP_PERK)},
        { 25, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        { 26, new LevelData( 0 , LevelReward.PremiumTileRackPerk2, TILE_RACK_PERK)},
        { 27, new LevelData( 0 ,LevelReward.SilverMB, MYSTERY_BOX )},
        
        { 28, new LevelData( 0 , LevelReward.Coins, UNLOCK_QC_NOTIF_GAP, "25 Coins" )},
        { 29, new LevelData( 0 , LevelReward.FreePowerupPerk2, FREE_POWERUP_PERK)},
        { 30, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        { 31, new LevelData( 0 , LevelReward.PremiumTileRackPerk1, TILE_RACK_PERK)},
        { 32, new LevelData( 0 , LevelReward.ExtraMoveOnLbBoost, BOOSTER_MOVES_PERK)},
        { 33, new LevelData( 0 , LevelReward.Coins, UNLOCK_SOLO_NOTIF_GAP, "40 Coins" )},
        { 34, new LevelData( 0 , LevelReward.FreePowerupPerk1, FREE_POWERUP_PERK )},
        
        { 35, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        { 36, new LevelData( 0 , LevelReward.PremiumTileRackPerk2, TILE_RACK_PERK)},
        { 37, new LevelData( 0 ,LevelReward.SilverMB, MYSTERY_BOX )},
        { 38, new LevelData( 0 , LevelReward.Coins, UNLOCK_SOLO_NOTIF_GAP, "40 Coins" )},
        { 39, new LevelData( 0 , LevelReward.FreePowerupPerk2, FREE_POWERUP_PERK )},
        { 40, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        { 41, new LevelData( 0 , LevelReward.PremiumTileRackPerk1, TILE_RACK_PERK)},
        { 42, new LevelData( 0 , LevelReward.ExtraMoveOnLbBoost, BOOSTER_MOVES_PERK)},
        { 43, new LevelData( 0 , LevelReward.Coins, 50, "50 Coins" )},
        { 44, new LevelData( 0 , LevelReward.FreePowerupPerk1, FREE_POWERUP_PERK )},
        { 45, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},
        { 46, new LevelData( 0 , LevelReward.PremiumTileRackPerk2, TILE_RACK_PERK)},
        { 47, new LevelData( 0 ,LevelReward.GoldMB, MYSTERY_BOX )},
        { 48, new LevelData( 0 , LevelReward.Coins, 50, "50 Coins" )},
        { 49, new LevelData( 0 , LevelReward.FreePowerupPerk2, FREE_POWERUP_PERK )},
        { 50, new LevelData( 0 , LevelReward.XpBenefit, XP_BENEFIT_PERK)},        
    };
    
    //UnlockQuest Dynamic Notification
    public const int UNLOCK_QC_NOTIF_GAP = 25;
    public const string UNLOCK_QC_NOTIF_MESSAGE = "So close to unlocking Quests. Play Now!";
    
    //UnlockSoloSeries Dynamic Notification
    public const int UNLOCK_SOLO_NOTIF_GAP = 40;
    /// <summary>
    /// Unlike its neighbours this is a static field, not a const; it is built once, when the class
    /// initializes, by joining Runtime.SoloSeriesFeatureName into the sentence.
    /// </summary>
    public static string UNLOCK_SOLO_NOTIF_MESSAGE = "So close to unlocking " + Runtime.SoloSeriesFeatureName + ". Play Now!";

    //UnlockLeaderboard Dynamic Notification
    public const int UNLOCK_LB_NOTIF_GAP = 60;
    public const string UNLOCK_LB_NOTIF_MESSAGE = "So close to unlocking Leaderboard. Play Now!";
    
    //LevelProgression Screen
    public const string MYSTERY_BOX = "Mystery Box";
    
    /// <summary>
    /// Each perk has a short title and a _DETAIL form. ProgressionMapData uses the _DETAIL form
    /// only for the first perk of each kind (levels 10 to 14) and the titles after that. The
    /// level-up popup replaces %X% with a number plus a percent sign and %moves% with a bare
    /// number.
    /// </summary>
    private const string XP_BENEFIT_PERK                = "(+) %X% XP perk";                                        //reward pop-up title
    private const string XP_BENEFIT_PERK_DETAIL         = "(+) %X% XP benefit on all \n XP rewards in the game";    //lp map detail
    
    private const string BOOSTER_MOVES_PERK             = "(+) %moves% of leaderboard boost perk";                  //reward pop-up title
    private const string BOOSTER_MOVES_PERK_DETAIL      = "(+) %moves% extra move on \n Leaderboard boost";         //lp map detail
    
    private const string FREE_POWERUP_PERK              = "(+) %X% of free power-up perk";                          //reward pop-up title
    private const string FREE_POWERUP_PERK_DETAIL       = "(+) %X% chance of getting a \n free power-up in one match per day";    //lp map detail
    
    private const string TILE_RACK_PERK                 = "(+) %X% of premium tile rack perk";                      //reward pop-up title
    private const string TILE_RACK_PERK_DETAIL          = "(+) %X% chance of getting a \n premium tile rack for every game";    //lp map detail

    public const int MAX_LB_RANK_FOR_XP_REWARD          = 10;
    public const int XP_NEEDED_FOR_LEVEL_1              = 80;
    
    /// <summary>
    /// Each of these must equal the level whose ProgressionMapData entry has the matching reward:
    /// UnlockQC at 2, UnlockSoloSeries at 4, UnlockClassicLB at 6, UnlockEvents at 8 and the first
    /// perk at 10. The table does not read these constants, so both places must be changed
    /// together.
    /// </summary>
    public const int UNLOCK_QC_LEVEL                    = 2;
    public const int UNLOCK_SOLO_SERIES_LEVEL           = 4;
    public const int UNLOCK_CLASSIC_LB_LEVEL            = 6;
    public const int UNLOCK_EVENTS_LEVEL                = 8;
    public const int UNLOCK_PERKS_LEVEL                 = 10;
    public const int POWERUP_PERK_PROBABILITY           = 5;
    
    /// <summary>
    /// The progression screen creates this key on the first visit and opens its info popup only
    /// while the key is absent; only the key's presence is checked, never the stored 0.
    /// </summary>
    public const string PLAYERPREF_KEY_PROGRESS_MAP_VIEW = "FIRST_TIME_PROGRESS_MAP_VIEW";
}
