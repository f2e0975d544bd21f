/*
 * Exposes remotely configured tuning values as static properties, each backed by a compile-time
 * default held in a static field. Most getters fetch a string from RuntimeWrapper.GetRuntimeString
 * by key on every read. When that string is non-empty they parse it, write the result into the
 * field and return the field, so the last parsed value stays in effect even if the key later comes
 * back empty. Multi-value keys are split on ':', '$', '#', '^' or '-' and read by position, and
 * many getters choose a segment by an Experiments variant or by the player's days since install.
 * Some getters start work when a value changes, and Load, PostSuccessfulSync and UseNewServer tie
 * these values into the remote-config sync cycle and server selection.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine;

/// <summary>
/// All members are static, so the class works as one process-wide store of the most recently parsed
/// values; any caller reading a property can change what the next caller sees.
/// </summary>
public class Runtime
{
    #region Parameters

    /// <summary>
    /// Each field in this region starts at a compile-time default and is overwritten by its
    /// accessor once a remote value parses. List fields are filled in place and returned to callers
    /// as that same instance, so a caller that edits a returned list edits the cached value too.
    /// </summary>
    static List<int> botMoveQualityBuckets = new List<int>();
    static List<int> botMoveQualityChances = new List<int>();
    static long daysToForfeit = 14;

    static int newBotGameRepeatInterval = 48;
    static int newBotGameRepeatCount = 3;
    static int randomBotRange = 20;
    static int minBotRange = 20;
    static int maxBotRange = 20;
    static int ftueMaxMoves = 5;
    static int botAnimToShow = 4;

    static int fbPopupMoves = 20;
    static int fbPopupHours = 48;

    static int onlineInterval = 5;
    static int profileSyncInterval = 5;

    static int retentionBotSessionTurnCount = 10;
    static int retentionBotCoolDownTime = 60;

    static double botOnlinePercent = 0.5;
    static int questBundleVersion = 1;

    static int easyRackGameCount = 5;
    static double declinePercentageBenchmark = 0.7;

    static int nupResponseTimeBots = 60;
    static int nupTurnCount = 10;

    static int maxOnlineNotif = 3;
    static int blockCountToDisableChat = 3;
    static int interstitialSmartGameCooldown = 3;
    static int interstitialNormalGameCooldown = 2;
    static int interstitialThreshold = 10;
    static int forceUpgradeVersionAndroid = 0;
    static int forceUpgradeVersionIos = 0;
    static int inviteCarouselSwitch = -1;

    static int maxPowerupCount = 5;
    static int powerupEarnTimeHours = 12;

    static int nupV1FirstMoves = 10;
    static int nupV1FirstTime = 20;
    static int nupV1SecondMoves = 30;
    static int nupV1SecondTime = 45;

    static int respTimeBronzePoints = 20;
    static int respTimeSilverPoints = 50;
    static int respTimeGoldPoints = 100;
    static int respTimeBonusLevelPoints = 150;
    static int respTimePenaltyBronzePoints = 1;
    static int respTimePenaltySilverPoints = 2;
    static int respTimePenaltyGoldPoints = 3;
    static int respTimePenaltyForfeitGame = 5;
    static int respTimePenaltyBonusLevel = 4;

    static int broadcastGameCooldownTime = 24;
    static int broadcastGameExpiryTime = 12;
    static int broadcastListPlayersCount = 15;

    static List<double> mysteryBoxPowerupProbabilities = new List<double>();
    static List<int> mysteryBoxPowerupCounts = new List<int>();

    static List<int> mysteryBoxPowerupCountAdditives = new List<int>();

    static int interstitialTurnCooldown = 3;
    static int interstitialTimeCooldownSeconds = 60;

    static int interstitialVideoCount = 1;
    static int interstitialStaticCount = 1;

    static double interstitialMaxCooldownHours = 1.0;

    static int dictionaryVersionOnServer = 0;

    static double levelTargetMultiplier = 2.0;
    static double levelTargetExpFactor = 2.6f;

    static double askFriendsRequestCooldown = 24;
    static double askFriendsClaimCooldown = 4;
    static int askFriendsTokenCountTarget = 10;
    static int askFriendsPowerupMaxCap = 3;
    static List<int> askFriendsWordStrengthProbabilities = new List<int>();

    static int gameCompleteCoinReward = 5;
    static int coinsEarnedFromMysteryBox = 10;

    static double coinRewardVideoCooldownTime = 2.0;
    static int coinRewardVideoMaxWatchCount = 4;

    static int wordradarPowerupPrice = 100;
    static int superswapPowerupPrice = 120;
    static int alliancePowerupPrice = 120;

    static int faqVersion = 1;

    static List<int> pspnGamesInstallProbablities = new List<int>();

    static int minibotgamecount = 2;
    static int minibotgamecd = 12;

    static int weeklyQuestRerollCost = 10;

    static int leaderboardBundleVersion = 1;
    static int leaderboardBoosterCost = 50;
    static int leaderboardSingleUseBoosterCost = 20;
    static int leaderboardBoosterMoveCount = 5;

    /// <summary>
    /// A '$'-separated list of integers that MiniTileBag converts to an array on each read; the
    /// remote "miniTileBag" value replaces this string wholesale.
    /// </summary>
    static string miniTileBag = "4$1$1$2$4$1$1$1$3$1$1$1$1$2$3$1$1$2$2$2$2$1$1$1$1$1$1";

    static int ccpaToggle = 0;

    static int lbCoinRewardFirstPlace = 200;
    static int lbCoinRewardSecondPlace = 100;
    static int lbCoinRewardThirdPlace = 50;
    static int lbCoinRewardRanks4to5 = 50;
    static int lbCoinRewardRanks6to10 = 30;
    static int lbCoinRewardRanks11to15 = 20;
    static int lbCoinRewardRanks16to20 = 0;
    static int minMovesToUnlockLeaderboard = 1;

    /// <summary>
    /// TryParse in LeaderboardBerserkModeStartTimeSeconds overwrites this with 0 when the remote
    /// text is not a whole number.
    /// </summary>
    static long leaderboardBerserkModeStartTimeSeconds = 64800; //18:00:00
    static long leaderboardBerserkModeDurationSeconds = 30 * 60; //30 minutes

    static int leaderboardMiniGameCompletePoints = 100;
    static int leaderboardClassicGameCompletePoints = 200;
    static int leaderboardRankAnimationTurnCooldown = 3;
    static float leaderboardSoloGameScoreFactor = 0.5f;

    /// <summary>
    /// Returned unparsed by BotRubberbandingV2; this class does not split it.
    /// </summary>
    static string botRubberBandingV2 = "70$30$35$60$10$75";

    static int w2eTileRackGameCount = 5;

    static int w2eTileRackShowCount = 5;

    static float w2eTileRackShowCooldown = 0;

    /// <summary>
    /// Template strings returned verbatim by SocialQuestDescV1 and SocialQuestDescV2; this class
    /// substitutes no tokens.
    /// </summary>
    static string socialQuestDescV1 = "%FRIEND_NAME% is waiting for you on %GAME_NAME%. Play Now!";

    static string socialQuestDescV2 = "%FRIEND_NAME% invited you to play %GAME_NAME%. Play Now!";

    static int adwallInitialCooldown = 7;

    static int adwallRecurringCooldown = 3;

    static int adwallSessionCooldown = 2;

    static double pspnW2eRewardMultiplier = 5;

    static double pspnW2ePopupSurfacingCooldown = 48;

    static int pspnW2eGameViewCooldown = 2;

    static int pspnW2eGameClickCooldown = 1;

    static int pspnW2eMinDaysToShow = 3;

    static int pspnW2eShowToPayer = 0;

    static double pspnW2eAttributionWindow = 24;

    static int pspnW2eTopXAdwallGames = 3;

    static int pspnW2eShowOnlyInstallQuest = 0;

    static int pspnW2eNthViewSurfacing = 1;

    static int pspnW2eMaxPopupViewPerDay = 1;

    static int chatUnmuteAfterXHours = 48;

    static int activeGamesDailyQuests = 2;

    static List<int> coinRewardDailyQuests = new List<int>();

    static int subsFirstView = 3;
    static List<int> subsCooldown = new List<int>();
    static List<int> subsJoiningBonus = new List<int>();
    static List<int> subsDailyBonus = new List<int>();

    static int botNextSessionTurnCount = 50;

    static double botTurnMultiplier = 2.0;

    static double smartBotInterstitial = 0.5;

    static int unlockTurnCountBanner = 15;

    static int unlockTurnCountInterstitial = 15;

    static List<string> networkTrackersForInterstitials = new List<string>();

    static List<int> trackerInterstitialTurnCooldowns = new List<int>();

    static List<int> trackerInterstitialTimeCooldowns = new List<int>();

    static int adCountToShowPopup = 2;

    static int noAdsDayCount = 2;

    #endregion

    #region Accessors

    /// <summary>
    /// Key "dtf". Convert.ToInt32 throws FormatException for non-numeric text, and the int result
    /// widens to the long field. Example: "21" makes this and every later read return 21 until a
    /// different non-empty value arrives, even if the key is cleared in between.
    /// </summary>
    public static long DaysToForfeit
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("dtf");
            // Only the exact empty string counts as absent here; the getters further down that use
            // string.IsNullOrEmpty also treat a null result as absent.
            if (!value.Equals(""))
            {
                daysToForfeit = Convert.ToInt32(value);
            }
            return daysToForfeit;
        }
    }
    /// <summary>
    /// Key "nbgri" holds a single integer that replaces the default of 48 in the shared field.
    /// </summary>
    public static int NewBotGameRepeatInterval
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nbgri");
            if (!value.Equals(""))
            {
                newBotGameRepeatInterval = Convert.ToInt32(value);
            }
            return newBotGameRepeatInterval;
        }
    }
    /// <summary>
    /// Key "nbgrc" holds a single integer, parsed with Convert.ToInt32, so text that is not a
    /// number throws instead of falling back to the default.
    /// </summary>
    public static int NewBotGameRepeatCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nbgrc");
            if (!value.Equals(""))
            {
                newBotGameRepeatCount = Convert.ToInt32(value);
            }
            return newBotGameRepeatCount;
        }
    }
    /// <summary>
    /// Reads key "botAnimCountToShow", whose name differs from the property's; the parsed number
    /// replaces the default of 4.
    /// </summary>
    public static int BotAnimToShow
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("botAnimCountToShow");
            if (!value.Equals(""))
            {
                botAnimToShow = Convert.ToInt32(value);
            }
            return botAnimToShow;
        }
    }

    /// <summary>
    /// Key "fbPopupMoves"; a parsed value persists in fbPopupMoves for later reads even if the key
    /// later returns empty.
    /// </summary>
    public static int FbPopupMoves
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("fbPopupMoves");
            if (!value.Equals(""))
            {
                fbPopupMoves = Convert.ToInt32(value);
            }
            return fbPopupMoves;
        }
    }

    /// <summary>
    /// Key "fbPopupHours"; same persist-on-parse pattern as FbPopupMoves, with a default of 48.
    /// </summary>
    public static int FbPopupHours
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("fbPopupHours");
            if (!value.Equals(""))
            {
                fbPopupHours = Convert.ToInt32(value);
            }
            return fbPopupHours;
        }
    }

    /// <summary>
    /// Key "onlineInterval", a single integer with a default of 5.
    /// </summary>
    public static int OnlineInterval
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("onlineInterval");
            if (!value.Equals(""))
            {
                onlineInterval = Convert.ToInt32(value);
            }
            return onlineInterval;
        }
    }

    /// <summary>
    /// Key "rbstc", a single integer with a default of 10.
    /// </summary>
    public static int RetentionBotSessionTurnCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("rbstc");
            if (!value.Equals(""))
            {
                retentionBotSessionTurnCount = Convert.ToInt32(value);
            }
            return retentionBotSessionTurnCount;
        }
    }

    /// <summary>
    /// Key "rbct", a single integer with a default of 60.
    /// </summary>
    public static int RetentionBotCoolDownTime
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("rbct");
            if (!value.Equals(""))
            {
                retentionBotCoolDownTime = Convert.ToInt32(value);
            }
            return retentionBotCoolDownTime;
        }
    }

    /// <summary>
    /// Unlike the Convert-based getters, malformed text does not throw here. double.TryParse writes
    /// 0 into botOnlinePercent through its out argument, and that 0 is returned until a parseable
    /// value arrives, even if the key is cleared.
    /// </summary>
    public static double BotOnlinePercent
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("botOnlinePercent");
            if (!value.Equals(""))
            {
                double.TryParse(value, out botOnlinePercent);
            }
            return botOnlinePercent;
        }
    }

    /// <summary>
    /// Reading this property has a side effect. When the remote value differs from the stored one,
    /// higher or lower, the field is updated before WeeklyQuests.instance.UpdateBundle() runs. A
    /// read made from inside UpdateBundle therefore finds the values equal and does not call it
    /// again. Equal values do nothing.
    /// </summary>
    public static int QuestBundleVersion
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("questBundleVersion");
            if (!value.Equals(""))
            {
                int newVal = Convert.ToInt32(value);
                if (newVal != questBundleVersion)
                {
                    questBundleVersion = newVal;
                    WeeklyQuests.instance.UpdateBundle();
                }
            }
            return questBundleVersion;
        }
    }

    /// <summary>
    /// Key "nup" must hold at least two ':'-separated fields, and only the second is read: "60:12"
    /// gives 12. A value with no ':' throws IndexOutOfRangeException.
    /// </summary>
    public static int NewUserPropertyTurnCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nup");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                nupTurnCount = Convert.ToInt32(valArray[1]);
            }
            return nupTurnCount;
        }
    }

    /// <summary>
    /// Key "ergc", a single integer with a default of 5.
    /// </summary>
    public static int EasyRackGameCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ergc");
            if (!value.Equals(""))
            {
                easyRackGameCount = Convert.ToInt32(value);
            }
            return easyRackGameCount;
        }
    }

    public static double DeclinePercentageBenchmark
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("dpb");
            if (!value.Equals(""))
            {
                declinePercentageBenchmark = Convert.ToDouble(value);
            }
            return declinePercentageBenchmark;
        }
    }

    /// <summary>
    /// Key "afun", an integer compared with the app version code by CheckForForceUpgrade; the
    /// default 0 keeps the check false for any non-negative version code.
    /// </summary>
    public static int ForceUpgradeVersionAndroid
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("afun");
            if (!value.Equals(""))
            {
                forceUpgradeVersionAndroid = Convert.ToInt32(value);
            }
            return forceUpgradeVersionAndroid;
        }
    }

    /// <summary>
    /// Key "ifun", the iOS counterpart of ForceUpgradeVersionAndroid, with the same default of 0.
    /// </summary>
    public static int ForceUpgradeVersionIos
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ifun");
            if (!value.Equals(""))
            {
                forceUpgradeVersionIos = Convert.ToInt32(value);
            }
            return forceUpgradeVersionIos;
        }
    }

    /// <summary>
    /// True only when the remote minimum for the current platform is strictly greater than
    /// Util.GetVersionCode(). Example: "afun" = "120" on an Android build with version code 118
    /// gives true; 120 or higher gives false. Other platforms, such as the editor, always get
    /// false.
    /// </summary>
    public static bool CheckForForceUpgrade
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Runtime.ForceUpgradeVersionAndroid > Util.GetVersionCode())
                    return true;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (Runtime.ForceUpgradeVersionIos > Util.GetVersionCode())
                    return true;
            }
            return false;
        }
    }

    static int pspnCarouselCooldownMinutes = 30;
    /// <summary>Minutes the quest-centre carousel banner rests after a click ("pspn_carousel_cd").</summary>
    public static int PspnCarouselCooldownMinutes
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("pspn_carousel_cd");
            if (!value.Equals(""))
            {
                pspnCarouselCooldownMinutes = Convert.ToInt32(value);
            }
            return pspnCarouselCooldownMinutes;
        }
    }

    /// <summary>
    /// Key "invite_carousel_switch", with a default of -1 that stays in place until the key is set.
    /// </summary>
    public static int InviteCarouselSwitch
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("invite_carousel_switch");
            if (!value.Equals(""))
            {
                inviteCarouselSwitch = Convert.ToInt32(value);
            }
            return inviteCarouselSwitch;

        }
    }
    /// <summary>
    /// Key "nupv1" holds four ':'-separated integers read by position by this getter and the next
    /// three. "10:20:30:45" yields 10, 20, 30 and 45. Each getter fetches and splits the key on its
    /// own, and fewer than four fields throws IndexOutOfRangeException in the getters that need the
    /// missing index.
    /// </summary>
    public static int NewUserV1InitialMoves
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nupv1");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                nupV1FirstMoves = Convert.ToInt32(valArray[0]);
            }
            return nupV1FirstMoves;
        }
    }

    /// <summary>
    /// Second field (index 1) of "nupv1"; Convert.ToInt32 throws on non-numeric text.
    /// </summary>
    public static int NewUserV1FirstTime
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nupv1");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                nupV1FirstTime = Convert.ToInt32(valArray[1]);
            }
            return nupV1FirstTime;
        }
    }

    /// <summary>
    /// Third field (index 2) of "nupv1"; needs at least three fields.
    /// </summary>
    public static int NewUserV1SecondMoves
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nupv1");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                nupV1SecondMoves = Convert.ToInt32(valArray[2]);
            }
            return nupV1SecondMoves;
        }
    }

    /// <summary>
    /// Fourth field (index 3) of "nupv1"; needs all four fields.
    /// </summary>
    public static int NewUserV1SecondTime
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nupv1");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                nupV1SecondTime = Convert.ToInt32(valArray[3]);
            }
            return nupV1SecondTime;
        }
    }

    /// <summary>
    /// Reads "nupv1_d0", which has the same layout as "nupv1". The local variable shadows the
    /// static field of the same name, so nothing is cached: each read starts at 10. A segment that
    /// fails int.TryParse yields 0, not 10.
    /// </summary>
    public static int D0UserV1InitialMoves
    {
        get
        {
            int nupV1FirstMoves = 10;
            string value = RuntimeWrapper.GetRuntimeString("nupv1_d0");
            if (!string.IsNullOrEmpty(value))
            {
                var valArray = value.Split(':');
                int.TryParse(valArray[0], out nupV1FirstMoves);
            }
            return nupV1FirstMoves;
        }
    }

    /// <summary>
    /// Second field of "nupv1_d0", starting from a local default of 20 that is not stored between
    /// reads.
    /// </summary>
    public static int D0UserV1FirstTime
    {
        get
        {
            int nupV1FirstTime = 20;
            string value = RuntimeWrapper.GetRuntimeString("nupv1_d0");
            if (!string.IsNullOrEmpty(value))
            {
                var valArray = value.Split(':');
                int.TryParse(valArray[1], out nupV1FirstTime);
            }
            return nupV1FirstTime;
        }
    }

    /// <summary>
    /// Third field of "nupv1_d0", starting from a local default of 30; a value with fewer than
    /// three fields throws IndexOutOfRangeException.
    /// </summary>
    public static int D0UserV1SecondMoves
    {
        get
        {
            int nupV1SecondMoves = 30;
            string value = RuntimeWrapper.GetRuntimeString("nupv1_d0");
            if (!string.IsNullOrEmpty(value))
            {
                var valArray = value.Split(':');
                int.TryParse(valArray[2], out nupV1SecondMoves);
            }
            return nupV1SecondMoves;
        }
    }

    /// <summary>
    /// Fourth field of "nupv1_d0", starting from a local default of 45; the static nupV1SecondTime
    /// is untouched.
    /// </summary>
    public static int D0UserV1SecondTime
    {
        get
        {
            int nupV1SecondTime = 45;
            string value = RuntimeWrapper.GetRuntimeString("nupv1_d0");
            if (!string.IsNullOrEmpty(value))
            {
                var valArray = value.Split(':');
                int.TryParse(valArray[3], out nupV1SecondTime);
            }
            return nupV1SecondTime;
        }
    }

    /// <summary>
    /// Parses PowerupPayoutString, laid out as "coins#count-prob$count-prob...#add$add...". For
    /// "10#2-0.5$3-0.5#1$2$4" this returns [0.5, 0.5]. MysteryBoxPowerupCounts reads the same
    /// entries, so index i in both lists describes one payout option.
    /// </summary>
    public static List<double> MysteryBoxPowerupProbabilities
    {
        get
        {
            if (!string.IsNullOrEmpty(PowerupPayoutString))
            {
                // The second '#' field is split on '$' into entries; each entry is
                // "count-probability", and only the part after '-' is kept here.
                string[] powerUpPlayoutChancesArray = PowerupPayoutString.Split(FIELD_DELIM)[1].Split(VALUES_DELIM);
                // Clearing and refilling the same list instance means a list that a caller got
                // from an earlier read changes its contents on this read.
                mysteryBoxPowerupProbabilities.Clear();
                for (int powerupTypeIndex = 0; powerupTypeIndex < powerUpPlayoutChancesArray.Length; powerupTypeIndex++)
                {
                    mysteryBoxPowerupProbabilities.Add(Convert.ToDouble(powerUpPlayoutChancesArray[powerupTypeIndex].Split('-')[1]));
                }
            }
            else
            {
                // With no payout string the last parsed list is kept. The defaults are installed
                // only while nothing has ever been parsed into it.
                if (mysteryBoxPowerupProbabilities.Count == 0)
                    mysteryBoxPowerupProbabilities = new List<double> { 0.5, 0.5 };
            }

            return mysteryBoxPowerupProbabilities;
        }
    }

    /// <summary>
    /// Same entries as MysteryBoxPowerupProbabilities but keeps the part before '-':
    /// "10#2-0.5$3-0.5#1$2$4" gives [2, 3]. An entry without '-' still parses its count here, yet
    /// makes the probabilities getter throw IndexOutOfRangeException.
    /// </summary>
    public static List<int> MysteryBoxPowerupCounts
    {
        get
        {
            if (!string.IsNullOrEmpty(PowerupPayoutString))
            {
                string[] powerUpPlayoutChancesArray = PowerupPayoutString.Split(FIELD_DELIM)[1].Split(VALUES_DELIM);
                mysteryBoxPowerupCounts.Clear();
                for (int powerupTypeIndex = 0; powerupTypeIndex < powerUpPlayoutChancesArray.Length; powerupTypeIndex++)
                {
                    mysteryBoxPowerupCounts.Add(Convert.ToInt32(powerUpPlayoutChancesArray[powerupTypeIndex].Split('-')[0]));
                }
            }
            else
            {
                if (mysteryBoxPowerupCounts.Count == 0)
                    mysteryBoxPowerupCounts = new List<int> { 2, 3 };
            }

            return mysteryBoxPowerupCounts;
        }
    }

    /// <summary>
    /// Third '#' field of the payout string, plain '$'-separated integers: "10#2-0.5$3-0.5#1$2$4"
    /// gives [1, 2, 4]. A payout string with only two '#' fields throws IndexOutOfRangeException
    /// here.
    /// </summary>
    public static List<int> MysteryBoxPowerupCountAdditives
    {
        get
        {
            if (!string.IsNullOrEmpty(PowerupPayoutString))
            {
                string[] powerUpPlayoutChancesArray = PowerupPayoutString.Split(FIELD_DELIM)[2].Split(VALUES_DELIM);
                mysteryBoxPowerupCountAdditives.Clear();
                for (int powerupTypeIndex = 0; powerupTypeIndex < powerUpPlayoutChancesArray.Length; powerupTypeIndex++)
                {
                    mysteryBoxPowerupCountAdditives.Add(Convert.ToInt32(powerUpPlayoutChancesArray[powerupTypeIndex]));
                }
            }
            else
            {
                if (mysteryBoxPowerupCountAdditives.Count == 0)
                    mysteryBoxPowerupCountAdditives = new List<int> { 1, 2, 4 };
            }

            return mysteryBoxPowerupCountAdditives;
        }
    }

    /// <summary>
    /// Key "blockCountToDisableChat", a single integer with a default of 3.
    /// </summary>
    public static int BlockCountToDisableChat
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("blockCountToDisableChat");
            if (!value.Equals(""))
            {
                blockCountToDisableChat = Convert.ToInt32(value);
            }
            return blockCountToDisableChat;
        }
    }

    /// <summary>
    /// Key "InvitePopupSurfacing" holds "first:consecutive". Nothing is cached: an empty key
    /// returns 20 on every read. int.Parse throws on non-numeric text.
    /// </summary>
    public static int InvitePopupFirstViewCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("InvitePopupSurfacing");
            if (!value.Equals(""))
            {
                string[] surfacingSplit = value.Split(':');
                return int.Parse(surfacingSplit[0]);
            }
            return 20;
        }
    }

    /// <summary>
    /// Second field of "InvitePopupSurfacing"; a value with no ':' throws IndexOutOfRangeException,
    /// and an empty key returns 20.
    /// </summary>
    public static int InvitePopupConsecutiveViewCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("InvitePopupSurfacing");
            if (!value.Equals(""))
            {
                string[] surfacingSplit = value.Split(':');
                return int.Parse(surfacingSplit[1]);
            }
            return 20;
        }
    }

    /// <summary>
    /// Separate key "InvitePopupSurfacingTime", a single integer; an empty key returns 24 on each
    /// read, and nothing is stored.
    /// </summary>
    public static int InvitePopupConsecutiveCoolDownTime
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("InvitePopupSurfacingTime");
            if (!value.Equals(""))
            {
                return Convert.ToInt32(value);
            }
            return 24;
        }
    }

    /// <summary>
    /// '#' separates fields and '$' separates values inside a field in the payout, subscription and
    /// price keys; several other keys split on these characters through the constants or as
    /// literals.
    /// </summary>
    static readonly char FIELD_DELIM = '#';
    static readonly char VALUES_DELIM = '$';

    /// <summary>
    /// Key "pu_payout_exp" must have at least four ':'-separated segments, and only the fourth is
    /// returned. "a:b:c:10#2-0.5$3-0.5#1$2$4" returns "10#2-0.5$3-0.5#1$2$4". Fewer segments or an
    /// empty key returns "", which the mystery box getters treat as no payout data.
    /// </summary>
    public static String PowerupPayoutString
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("pu_payout_exp");
            if (!string.IsNullOrEmpty(value))
            {
                string[] valArray = value.Split(':');
                int requiredIndex = 3;
                if (valArray.Length > requiredIndex)
                {
                    return valArray[requiredIndex];
                }
            }
            return "";
        }
    }

    /// <summary>
    /// Changes here reload word data. Starting from 0, a remote "3" stores 3 and calls
    /// WordListManager.FetchAndLoadWordData(true); reading "3" again does nothing. A later "0" is
    /// stored without fetching, and then a return to "3" fetches again.
    /// </summary>
    public static int DictionaryVersionOnServer
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("dict_append_ver");
            if (!value.Equals(""))
            {
                int newIntVal = Convert.ToInt32(value);
                // Only a positive value that differs from the stored one starts the fetch; the
                // field is set first, so a read made during the fetch sees the new version.
                if (newIntVal > 0 && newIntVal != dictionaryVersionOnServer)
                {
                    dictionaryVersionOnServer = newIntVal;
                    WordListManager.FetchAndLoadWordData(true);
                }
                // This stores zero and negative values too, which the branch above skips.
                dictionaryVersionOnServer = newIntVal;
            }
            return dictionaryVersionOnServer;
        }
    }

    /// <summary>
    /// Key "resp_time" is "win#win#win[#bonus]:loss#loss#loss#forfeit[#bonus]". "20#50#100:1#2#3#5"
    /// gives win points 20/50/100 and penalties 1/2/3/5, and leaves both bonus-level values at
    /// their stored 150 and 4. Each of the nine getters fetches and splits the key independently.
    /// </summary>
    public static int RespTimeBronzePoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] winValArray = valArray[0].Split('#');
                respTimeBronzePoints = Convert.ToInt32(winValArray[0]);
            }
            return respTimeBronzePoints;
        }
    }

    /// <summary>
    /// Second '#' value of the first ':' segment of "resp_time".
    /// </summary>
    public static int RespTimeSilverPoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] winValArray = valArray[0].Split('#');
                respTimeSilverPoints = Convert.ToInt32(winValArray[1]);
            }
            return respTimeSilverPoints;
        }
    }

    /// <summary>
    /// Third '#' value of the win segment; fewer than three values throws IndexOutOfRangeException.
    /// </summary>
    public static int RespTimeGoldPoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] winValArray = valArray[0].Split('#');
                respTimeGoldPoints = Convert.ToInt32(winValArray[2]);
            }
            return respTimeGoldPoints;
        }
    }

    /// <summary>
    /// The fourth win value is optional. The length check keeps the stored value, 150 by default,
    /// when only three win values are present.
    /// </summary>
    public static int RespTimeBonusLevelPoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] winValArray = valArray[0].Split('#');
                if (winValArray.Length > 3)
                {
                    respTimeBonusLevelPoints = Convert.ToInt32(winValArray[3]);
                }
            }
            return respTimeBonusLevelPoints;
        }
    }

    /// <summary>
    /// First '#' value of the second ':' segment; a "resp_time" value with no ':' throws
    /// IndexOutOfRangeException here and in the other penalty getters.
    /// </summary>
    public static int RespTimePenaltyBronzePoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] lossValArray = valArray[1].Split('#');
                respTimePenaltyBronzePoints = Convert.ToInt32(lossValArray[0]);
            }
            return respTimePenaltyBronzePoints;
        }
    }

    /// <summary>
    /// Second '#' value of the loss segment.
    /// </summary>
    public static int RespTimePenaltySilverPoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] lossValArray = valArray[1].Split('#');
                respTimePenaltySilverPoints = Convert.ToInt32(lossValArray[1]);
            }
            return respTimePenaltySilverPoints;
        }
    }

    /// <summary>
    /// Third '#' value of the loss segment.
    /// </summary>
    public static int RespTimePenaltyGoldPoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] lossValArray = valArray[1].Split('#');
                respTimePenaltyGoldPoints = Convert.ToInt32(lossValArray[2]);
            }
            return respTimePenaltyGoldPoints;
        }
    }

    /// <summary>
    /// Fourth '#' value of the loss segment; this one is required, unlike the fifth.
    /// </summary>
    public static int RespTimePenaltyForfeitGame
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] lossValArray = valArray[1].Split('#');
                respTimePenaltyForfeitGame = Convert.ToInt32(lossValArray[3]);
            }
            return respTimePenaltyForfeitGame;
        }
    }

    /// <summary>
    /// The fifth loss value is optional; with four values the stored default of 4 is returned.
    /// </summary>
    public static int RespTimePenaltyBonusLevel
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("resp_time");
            if (!value.Equals(""))
            {
                string val = value;
                string[] valArray = val.Split(':');
                string[] lossValArray = valArray[1].Split('#');
                if (lossValArray.Length > 4)
                {
                    respTimePenaltyBonusLevel = Convert.ToInt32(lossValArray[4]);
                }
            }
            return respTimePenaltyBonusLevel;
        }
    }

    /// <summary>
    /// The source key depends on platform. The default is "inter_cooldown_turn", Android payers use
    /// "inter_cooldown_turn_payer", and iOS replaces either with InterCooldownTurnIosString. That
    /// string is split on ':' into one segment per AdsInterstitial variant, and GetValueByCohort
    /// then picks a '$' entry by install age.
    /// </summary>
    public static int InterstitialTurnCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("inter_cooldown_turn");
            // Android payers read the payer key in place of the default.
            if (PSUtil.GetPlatform() == (int)Platform.Android && Game.IsPayer)
            {
                value = RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_payer");
            }
            // The iOS branch runs after the Android one and overwrites whatever was chosen; on
            // iOS, payer handling happens inside InterCooldownTurnIosString instead.
            if(PSUtil.GetPlatform() == (int)Platform.iOS)
            {
                value = Runtime.InterCooldownTurnIosString;
            }
            if (!value.Equals(""))
            {
                string[] intersitialTurnCooldown = value.Split(':');
                // abTest is a 1-based variant number. With "2$3:4$5" and abTest 2 the segment is
                // "4$5". A player on day 3 then gets 5 from GetValueByCohort. abTest 0, or a
                // variant beyond the segment count, leaves the field unchanged.
                int abTest = Experiments.AdsInterstitial;
                if (abTest != 0 && intersitialTurnCooldown.Length >= abTest)
                {
                    string val = intersitialTurnCooldown[abTest - 1];
                    // TryParse writes 0 into the shared field when the chosen entry is not an
                    // integer.
                    int.TryParse(GetValueByCohort(val), out interstitialTurnCooldown);
                }
            }
            return interstitialTurnCooldown;
        }
    }

    /// <summary>
    /// Writes the same interstitialTurnCooldown field as InterstitialTurnCooldown. When this getter
    /// skips parsing, because abTest is 0 or there are too few segments, it returns whatever either
    /// getter parsed last.
    /// </summary>
    public static int InterstitialTurnCooldownPayerAndroid
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_payer");
            if (!value.Equals(""))
            {
                string[] intersitialTurnCooldown = value.Split(':');
                int abTest = Experiments.AdsInterstitial;
                if (abTest != 0 && intersitialTurnCooldown.Length >= abTest)
                {
                    string val = intersitialTurnCooldown[abTest - 1];
                    int.TryParse(GetValueByCohort(val), out interstitialTurnCooldown);
                }
            }
            return interstitialTurnCooldown;
        }
    }

    /// <summary>
    /// Selects which turn-cooldown key iOS reads. Players not limiting ad tracking, and payers, get
    /// "inter_cooldown_turn_ios". Limit-tracking non-payers get the _lat_var1 or _lat_var2 key for
    /// IdfaAdOpts 1 or 2, and the base key for any other value.
    /// </summary>
    public static string InterCooldownTurnIosString
    {
        get
        {
            if(!PSUtil.IsLimitTracking() || Game.IsPayer)
            {
                // Every read logs the chosen key through Debug.LogError, so these lines appear in
                // the Unity log at error level each time the cooldown is queried.
                Debug.LogError("LAT, Chosen Runtime: inter_cooldown_turn_ios");
                return RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_ios");
            }
            else
            {
                switch (Experiments.IdfaAdOpts)
                {
                    case 1:
                        Debug.LogError("LAT, Chosen Runtime: inter_cooldown_turn_ios_lat_var1");
                        return RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_ios_lat_var1");
                    case 2:
                        Debug.LogError("LAT, Chosen Runtime: inter_cooldown_turn_ios_lat_var2");
                        return RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_ios_lat_var2");
                    default:
                        Debug.LogError("LAT, Chosen Runtime: inter_cooldown_turn_ios");
                        return RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_ios");
                }
            }
        }
    }

    /// <summary>
    /// Same selection as InterCooldownTurnIosString, applied to the "inter_cooldown_time_ios"
    /// family of keys.
    /// </summary>
    public static string InterCooldownTimeIosString
    {
        get
        {
            if (!PSUtil.IsLimitTracking() || Game.IsPayer)
            {
                Debug.LogError("LAT, Chosen Runtime: inter_cooldown_time_ios");
                return RuntimeWrapper.GetRuntimeString("inter_cooldown_time_ios");
            }
            else
            {
                switch (Experiments.IdfaAdOpts)
                {
                    case 1:
                        Debug.LogError("LAT, Chosen Runtime: inter_cooldown_time_ios_lat_var1");
                        return RuntimeWrapper.GetRuntimeString("inter_cooldown_time_ios_lat_var1");
                    case 2:
                        Debug.LogError("LAT, Chosen Runtime: inter_cooldown_time_ios_lat_var2");
                        return RuntimeWrapper.GetRuntimeString("inter_cooldown_time_ios_lat_var2");
                    default:
                        Debug.LogError("LAT, Chosen Runtime: inter_cooldown_time_ios");
                        return RuntimeWrapper.GetRuntimeString("inter_cooldown_time_ios");
                }
            }
        }
    }

    /// <summary>
    /// Mirrors InterstitialTurnCooldown for time: the same platform and payer precedence, 1-based
    /// AdsInterstitial segment and cohort pick. With "60$90" in the chosen segment, a player on day
    /// 1 gets 60 and one on day 5 gets 90.
    /// </summary>
    public static int InterstitialTimeCooldownSeconds
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("inter_cooldown_time");
            if (PSUtil.GetPlatform() == (int)Platform.Android && Game.IsPayer)
            {
                value = RuntimeWrapper.GetRuntimeString("inter_cooldown_time_payer");
            }
            if (PSUtil.GetPlatform() == (int)Platform.iOS)
            {
                value = Runtime.InterCooldownTimeIosString;
            }
            // An empty string from the iOS selector or the payer key leaves the stored seconds
            // untouched.
            if (!value.Equals(""))
            {
                string[] intersitialTimeCooldown = value.Split(':');
                int abTest = Experiments.AdsInterstitial;
                if (abTest != 0 && intersitialTimeCooldown.Length >= abTest)
                {
                    string val = intersitialTimeCooldown[abTest - 1];
                    int.TryParse(GetValueByCohort(val), out interstitialTimeCooldownSeconds);
                }
            }
            return interstitialTimeCooldownSeconds;
        }
    }

    /// <summary>
    /// Shares interstitialTimeCooldownSeconds with InterstitialTimeCooldownSeconds, so a skipped
    /// parse returns the last value either getter stored.
    /// </summary>
    public static int InterstitialTimeCooldownSecondsPayerAndroid
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("inter_cooldown_time_payer");
            if (!value.Equals(""))
            {
                string[] intersitialTimeCooldown = value.Split(':');
                int abTest = Experiments.AdsInterstitial;
                if (abTest != 0 && intersitialTimeCooldown.Length >= abTest)
                {
                    string val = intersitialTimeCooldown[abTest - 1];
                    int.TryParse(GetValueByCohort(val), out interstitialTimeCooldownSeconds);
                }
            }
            return interstitialTimeCooldownSeconds;
        }
    }

    /// <summary>
    /// Key "player_level" is "multiplier:expFactor"; "2:2.6" gives 2 here and 2.6 from
    /// LevelTargetExpFactor, both parsed with the current culture.
    /// </summary>
    public static double LevelTargetMultiplier
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("player_level");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                levelTargetMultiplier = Convert.ToDouble(valArray[0]);
            }
            return levelTargetMultiplier;
        }
    }

    /// <summary>
    /// Second field of "player_level"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static double LevelTargetExpFactor
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("player_level");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                levelTargetExpFactor = Convert.ToDouble(valArray[1]);
            }
            return levelTargetExpFactor;
        }
    }

    /// <summary>
    /// Key "bctv" is "cooldown:expiry"; "24:12" gives 24 here and 12 from BroadcastGameExpiryTime.
    /// </summary>
    public static int BroadcastGameCooldownTime
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("bctv");
            if (!value.Equals(""))
            {
                string[] timeValArrray = value.Split(':');
                broadcastGameCooldownTime = Convert.ToInt32(timeValArrray[0]);
            }

            return broadcastGameCooldownTime;
        }
    }

    /// <summary>
    /// Second field of "bctv"; needs the ':' separator.
    /// </summary>
    public static int BroadcastGameExpiryTime
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("bctv");
            if (!value.Equals(""))
            {
                string[] timeValArrray = value.Split(':');
                broadcastGameExpiryTime = Convert.ToInt32(timeValArrray[1]);
            }

            return broadcastGameExpiryTime;
        }
    }

    /// <summary>
    /// Key "bclc", a single integer with a default of 15.
    /// </summary>
    public static int BroadcastListPlayersCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("bclc");
            if (!value.Equals(""))
            {
                string val = value;

                broadcastListPlayersCount = Convert.ToInt32(val);
            }
            return broadcastListPlayersCount;
        }
    }

    /// <summary>
    /// Key "afcrt", parsed as a double, so fractional values such as "1.5" are kept.
    /// </summary>
    public static double AskFriendsRequestCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("afcrt");
            if (!value.Equals(""))
            {
                askFriendsRequestCooldown = Convert.ToDouble(value);
            }

            return askFriendsRequestCooldown;
        }
    }

    /// <summary>
    /// Key "afect", a double with a default of 4.
    /// </summary>
    public static double AskFriendsClaimCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("afect");
            if (!value.Equals(""))
            {
                askFriendsClaimCooldown = Convert.ToDouble(value);
            }

            return askFriendsClaimCooldown;
        }
    }

    /// <summary>
    /// Key "afpfc", an integer with a default of 10.
    /// </summary>
    public static int AskFriendsTokenCountTarget
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("afpfc");
            if (!value.Equals(""))
            {
                askFriendsTokenCountTarget = Convert.ToInt32(value);
            }

            return askFriendsTokenCountTarget;
        }
    }

    /// <summary>
    /// Word Reveal count at which the message center stops offering claims; remote key "afpmc".
    /// </summary>
    public static int AskFriendsPowerupMaxCap
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("afpmc");
            // The parsed value is returned without being stored, so askFriendsPowerupMaxCap keeps
            // its compile-time 3 and an empty key gives 3 again.
            return value.Equals("") ? askFriendsPowerupMaxCap : Convert.ToInt32(value);
        }
    }

    /// <summary>
    /// Key "afwsp" holds ':'-separated integers, for example "50:40:10". The list is parsed into
    /// the shared field only once.
    /// </summary>
    public static List<int> AskFriendsWordStrengthProbabilities
    {
        get
        {
            // Once the list has entries, the remote key is not read again. While the key is empty,
            // a new default list is returned on each read and nothing is cached, so a later
            // non-empty key is still picked up.
            if (askFriendsWordStrengthProbabilities.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("afwsp");
                if (!value.Equals(""))
                {
                    string[] values = value.Split(':');

                    for (int i = 0; i < values.Length; i++)
                        askFriendsWordStrengthProbabilities.Add(Convert.ToInt32(values[i]));
                }
                else
                    return new List<int> { 50, 40, 10 };
            }

            return askFriendsWordStrengthProbabilities;
        }
    }

    /// <summary>
    /// Key "vsif" has one ':' segment per AdsInterstitial variant, each "video$static". With
    /// "1$1:2$0" and abTest 2, this returns 2 and InterstitialStaticCount returns 0. Variant 0
    /// keeps the stored counts.
    /// </summary>
    public static int InterstitialVideoCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("vsif");
            if (!value.Equals(""))
            {
                string[] vsif = value.Split(':');
                int abTest = Experiments.AdsInterstitial;
                if (abTest != 0 && vsif.Length >= abTest)
                {
                    interstitialVideoCount = Convert.ToInt32(vsif[abTest - 1].Split(VALUES_DELIM)[0]);
                }
            }
            return interstitialVideoCount;
        }
    }

    /// <summary>
    /// Reads the value after '$' in the chosen "vsif" segment; a segment without '$' throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int InterstitialStaticCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("vsif");
            if (!value.Equals(""))
            {
                string[] vsif = value.Split(':');
                int abTest = Experiments.AdsInterstitial;
                if (abTest != 0 && vsif.Length >= abTest)
                {
                    interstitialStaticCount = Convert.ToInt32(vsif[abTest - 1].Split(VALUES_DELIM)[1]);
                }
            }
            return interstitialStaticCount;
        }
    }

    /// <summary>
    /// Key "timegap_inter", a double with a default of 1.0.
    /// </summary>
    public static double InterstitialMaxCooldownHours
    {

        get
        {
            string value = RuntimeWrapper.GetRuntimeString("timegap_inter");
            if (!value.Equals(""))
            {
                interstitialMaxCooldownHours = Convert.ToDouble(value);
            }
            return interstitialMaxCooldownHours;
        }
    }

    /// <summary>
    /// The first '#' field of PowerupPayoutString: "10#2-0.5$3-0.5#1$2$4" gives 10. With no payout
    /// string the last stored value is returned.
    /// </summary>
    public static int CoinsEarnedFromMysteryBox
    {
        get
        {
            if (!string.IsNullOrEmpty(PowerupPayoutString))
            {
                coinsEarnedFromMysteryBox = Convert.ToInt32(PowerupPayoutString.Split(FIELD_DELIM)[0]);
            }
            return coinsEarnedFromMysteryBox;
        }
    }

    /// <summary>
    /// The same tracking, payer and IdfaAdOpts selection as the iOS cooldown strings, applied to
    /// the "rwdvc" keys. This one has no platform check, so it applies on every platform.
    /// </summary>
    public static string RwdvcString
    {
        get
        {
            if (!PSUtil.IsLimitTracking() || Game.IsPayer)
            {
                Debug.LogError("LAT, Chosen Runtime: rwdvc");
                return RuntimeWrapper.GetRuntimeString("rwdvc");
            }
            else
            {
                switch (Experiments.IdfaAdOpts)
                {
                    case 1:
                        Debug.LogError("LAT, Chosen Runtime: rwdvc_lat_var1");
                        return RuntimeWrapper.GetRuntimeString("rwdvc_lat_var1");
                    case 2:
                        Debug.LogError("LAT, Chosen Runtime: rwdvc_lat_var2");
                        return RuntimeWrapper.GetRuntimeString("rwdvc_lat_var2");
                    default:
                        Debug.LogError("LAT, Chosen Runtime: rwdvc");
                        return RuntimeWrapper.GetRuntimeString("rwdvc");
                }

            }
        }
    }

    public static double CoinRewardVideoCooldownTime
    {
        get
        {
            // The key comes from RwdvcString's selection, laid out as "cooldown:maxWatch"; "2.5:4"
            // gives 2.5 here.
            string value = RwdvcString;
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                coinRewardVideoCooldownTime = Convert.ToDouble(valArray[0]);
            }
            return coinRewardVideoCooldownTime;
        }
    }

    /// <summary>
    /// Second field of the chosen rwdvc value; "2.5:4" gives 4.
    /// </summary>
    public static int CoinRewardVideoMaxWatchCount
    {
        get
        {
            string value = RwdvcString;
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                coinRewardVideoMaxWatchCount = Convert.ToInt32(valArray[1]);
            }
            return coinRewardVideoMaxWatchCount;
        }
    }

    /// <summary>
    /// Key "ppc" is three prices in the order wordradar:superswap:alliance; "100:120:150" gives 100
    /// here.
    /// </summary>
    public static int WordradarPowerupPrice
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ppc");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                wordradarPowerupPrice = Convert.ToInt32(valArray[0]);
            }
            return wordradarPowerupPrice;
        }
    }

    /// <summary>
    /// Alliance is the third field (index 2) of "ppc", not the second.
    /// </summary>
    public static int AlliancePowerupPrice
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ppc");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                alliancePowerupPrice = Convert.ToInt32(valArray[2]);
            }
            return alliancePowerupPrice;
        }
    }

    /// <summary>
    /// Superswap is the second field (index 1) of "ppc".
    /// </summary>
    public static int SuperswapPowerupPrice
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ppc");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                superswapPowerupPrice = Convert.ToInt32(valArray[1]);
            }
            return superswapPowerupPrice;
        }
    }

    /// <summary>
    /// Key "faqv", a single integer with a default of 1.
    /// </summary>
    public static int FaqVersion
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("faqv");
            if (!value.Equals(""))
            {
                faqVersion = Convert.ToInt32(value);
            }
            return faqVersion;
        }
    }

    /// <summary>
    /// Key "pgip" is '$'-separated integers, parsed once into the shared list. While the key is
    /// empty, a new {100} list is returned on each read without caching.
    /// </summary>
    public static List<int> PspnGamesInstallProbablities
    {
        get
        {
            if (pspnGamesInstallProbablities.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("pgip");
                if (!value.Equals(""))
                {
                    string[] values = value.Split(VALUES_DELIM);

                    for (int i = 0; i < values.Length; i++)
                        pspnGamesInstallProbablities.Add(Convert.ToInt32(values[i]));
                }
                else
                    return new List<int> { 100 };
            }

            return pspnGamesInstallProbablities;
        }
    }

    /// <summary>
    /// With LevelProgressionManager.IsFeatureOn, "gcr_plp" replaces "gcr" entirely. If that key is
    /// empty, the field keeps its last value and does not fall back to "gcr".
    /// </summary>
    public static int GameCompleteCoinReward
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("gcr");
            if (LevelProgressionManager.IsFeatureOn)
            {
                value = RuntimeWrapper.GetRuntimeString("gcr_plp");
            }
            if (!value.Equals(""))
            {
                gameCompleteCoinReward = Convert.ToInt32(value);
            }
            return gameCompleteCoinReward;
        }
    }

    /// <summary>
    /// Key "minibotgamecount", a single integer with a default of 2.
    /// </summary>
    public static int Minibotgamecount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("minibotgamecount");
            if (!value.Equals(""))
            {
                minibotgamecount = Convert.ToInt32(value);
            }
            return minibotgamecount;
        }
    }

    /// <summary>
    /// Key "minibotgamecd", a single integer with a default of 12.
    /// </summary>
    public static int Minibotgamecd
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("minibotgamecd");
            if (!value.Equals(""))
            {
                minibotgamecd = Convert.ToInt32(value);
            }
            return minibotgamecd;
        }
    }

    /// <summary>
    /// On a change in either direction the field is updated, then
    /// LeaderboardDataManager.UpdateBundle() is called. Load seeds this field directly, so only a
    /// difference after loading starts the update.
    /// </summary>
    public static int LeaderboardBundleVersion
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lbBundleID");
            if (!value.Equals(""))
            {
                int newVal = Convert.ToInt32(value);
                if (newVal != leaderboardBundleVersion)
                {
                    leaderboardBundleVersion = newVal;
                    LeaderboardDataManager.UpdateBundle();
                }
            }
            return leaderboardBundleVersion;
        }
    }

    /// <summary>
    /// A non-empty remote value replaces the stored '$'-separated string. The whole string is
    /// converted into a new int array on each read, so callers can change the array without
    /// affecting later reads.
    /// </summary>
    public static int[] MiniTileBag
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("miniTileBag");
            if (!value.Equals(""))
            {
                miniTileBag = value;
            }
            return PSUtil.ConvertStringToIntList(miniTileBag, VALUES_DELIM.ToString()).ToArray();
        }
    }

    /// <summary>
    /// Key "ccpa_toggle", an integer with a default of 0.
    /// </summary>
    public static int CcpaToggle
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ccpa_toggle");
            if (!value.Equals(""))
            {
                ccpaToggle = Convert.ToInt32(value);
            }
            return ccpaToggle;
        }
    }

    /// <summary>
    /// Key "booster_value" is "cost:moves"; "50:5" gives 50 here and 5 from
    /// LeaderboardBoosterMoveCount.
    /// </summary>
    public static int LeaderboardBoosterCost
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("booster_value");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                leaderboardBoosterCost = Convert.ToInt32(valArray[0]);
            }
            return leaderboardBoosterCost;
        }
    }

    /// <summary>
    /// Second field of "booster_value".
    /// </summary>
    public static int LeaderboardBoosterMoveCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("booster_value");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                leaderboardBoosterMoveCount = Convert.ToInt32(valArray[1]);
            }
            return leaderboardBoosterMoveCount;
        }
    }

    /// <summary>
    /// Key "single_booster_value"; unparseable text stores 0 through TryParse.
    /// </summary>
    public static int LeaderboardSingleUseBoosterCost
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("single_booster_value");
            if (!value.Equals(""))
            {
                int.TryParse(value, out leaderboardSingleUseBoosterCost);
            }
            return leaderboardSingleUseBoosterCost;
        }
    }

    /// <summary>
    /// Key "lbCoinReward" is "first:second:third". int.TryParse stores 0 for a field that is not a
    /// number, and fewer fields than the index read throws IndexOutOfRangeException.
    /// </summary>
    public static int LbCoinRewardFirstPlace
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lbCoinReward");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[0], out lbCoinRewardFirstPlace);
            }
            return lbCoinRewardFirstPlace;
        }
    }

    /// <summary>
    /// Second field of "lbCoinReward".
    /// </summary>
    public static int LbCoinRewardSecondPlace
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lbCoinReward");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[1], out lbCoinRewardSecondPlace);
            }
            return lbCoinRewardSecondPlace;
        }
    }

    /// <summary>
    /// Third field of "lbCoinReward".
    /// </summary>
    public static int LbCoinRewardThirdPlace
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lbCoinReward");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[2], out lbCoinRewardThirdPlace);
            }
            return lbCoinRewardThirdPlace;
        }
    }

    /// <summary>
    /// Key "lb_CoinReward1" holds four ':'-separated rewards for the rank bands 4-5, 6-10, 11-15
    /// and 16-20, in that order.
    /// </summary>
    public static int LbCoinRewardRanks4to5
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_CoinReward1");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[0], out lbCoinRewardRanks4to5);
            }
            return lbCoinRewardRanks4to5;
        }
    }

    /// <summary>
    /// Second field of "lb_CoinReward1".
    /// </summary>
    public static int LbCoinRewardRanks6to10
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_CoinReward1");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[1], out lbCoinRewardRanks6to10);
            }
            return lbCoinRewardRanks6to10;
        }
    }

    /// <summary>
    /// Third field of "lb_CoinReward1".
    /// </summary>
    public static int LbCoinRewardRanks11to15
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_CoinReward1");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[2], out lbCoinRewardRanks11to15);
            }
            return lbCoinRewardRanks11to15;
        }
    }

    /// <summary>
    /// Fourth field of "lb_CoinReward1"; its default is 0.
    /// </summary>
    public static int LbCoinRewardRanks16to20
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_CoinReward1");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[3], out lbCoinRewardRanks16to20);
            }
            return lbCoinRewardRanks16to20;
        }
    }

    /// <summary>
    /// Key "mtulb", an integer with a default of 1; unparseable text stores 0.
    /// </summary>
    public static int MinMovesToUnlockLeaderboard
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("mtulb");
            if (!value.Equals(""))
            {
                string val = value;
                int.TryParse(val, out minMovesToUnlockLeaderboard);
            }
            return minMovesToUnlockLeaderboard;
        }
    }
    /// <summary>
    /// Key "lb_berserk_start", parsed as a long count of seconds.
    /// </summary>
    public static long LeaderboardBerserkModeStartTimeSeconds
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_berserk_start");
            if (!value.Equals(""))
            {
                long.TryParse(value, out leaderboardBerserkModeStartTimeSeconds);
            }
            return leaderboardBerserkModeStartTimeSeconds;
        }
    }

    /// <summary>
    /// Key "lb_berserk_dur", a long count of seconds.
    /// </summary>
    public static long LeaderboardBerserkModeDurationSeconds
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_berserk_dur");
            if (!value.Equals(""))
            {
                long.TryParse(value, out leaderboardBerserkModeDurationSeconds);
            }
            return leaderboardBerserkModeDurationSeconds;
        }
    }

    /// <summary>
    /// Key "lb_completepoints" puts the classic value first: "200:100" gives 200 here and 100 from
    /// LeaderboardMiniGameCompletePoints.
    /// </summary>
    public static int LeaderboardClassicGameCompletePoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_completepoints");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[0], out leaderboardClassicGameCompletePoints);
            }
            return leaderboardClassicGameCompletePoints;
        }
    }

    /// <summary>
    /// Second field of "lb_completepoints"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static int LeaderboardMiniGameCompletePoints
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_completepoints");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[1], out leaderboardMiniGameCompletePoints);
            }
            return leaderboardMiniGameCompletePoints;
        }
    }

    /// <summary>
    /// Key "lb_rank_animation_turns", an integer with a default of 3.
    /// </summary>
    public static int LeaderboardRankAnimationTurnCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_rank_animation_turns");
            if (!value.Equals(""))
            {
                int.TryParse(value, out leaderboardRankAnimationTurnCooldown);
            }
            return leaderboardRankAnimationTurnCooldown;
        }
    }

    /// <summary>
    /// Key "lb_solo_points" is clamped into 0..1 after parsing: "1.5" stores 1 and "-0.2" stores 0.
    /// Unparseable text stores 0, which the clamp keeps at 0.
    /// </summary>
    public static float LeaderboardSoloGameScoreFactor
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("lb_solo_points");
            if (!value.Equals(""))
            {
                float.TryParse(value, out leaderboardSoloGameScoreFactor);
                leaderboardSoloGameScoreFactor = Mathf.Clamp(leaderboardSoloGameScoreFactor, 0f, 1f);
            }
            return leaderboardSoloGameScoreFactor;
        }
    }

    /// <summary>
    /// Key "wqrc", an integer with a default of 10.
    /// </summary>
    public static int WeeklyQuestRerollCost
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("wqrc");
            if (!value.Equals(""))
            {
                weeklyQuestRerollCost = Convert.ToInt32(value);
            }
            return weeklyQuestRerollCost;
        }
    }

    /// <summary>
    /// Key "brbv2" is stored and returned as a raw string; this class does not split it.
    /// </summary>
    public static string BotRubberbandingV2
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("brbv2");
            if (!value.Equals(""))
            {
                botRubberBandingV2 = value;
            }
            return botRubberBandingV2;
        }
    }

    /// <summary>
    /// Key "wtei", an integer with a default of 5.
    /// </summary>
    public static int W2eTileRackGameCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("wtei");
            if (!value.Equals(""))
            {
                int.TryParse(value, out w2eTileRackGameCount);
            }
            return w2eTileRackGameCount;
        }
    }

    /// <summary>
    /// Key "wtecd" is "showCount:cooldown"; "5:0.5" gives 5 here and 0.5 from
    /// W2eTileRackShowCooldown.
    /// </summary>
    public static int W2eTileRackShowCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("wtecd");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[0], out w2eTileRackShowCount);
            }
            return w2eTileRackShowCount;
        }
    }

    /// <summary>
    /// All three adwall getters read the one key "adwallInitialCooldown", laid out as
    /// "initial:recurring:session"; "7:3:2" gives 7, 3 and 2.
    /// </summary>
    public static int AdwallInitialCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("adwallInitialCooldown");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[0], out adwallInitialCooldown);
            }
            return adwallInitialCooldown;
        }
    }

    /// <summary>
    /// Second field of "adwallInitialCooldown".
    /// </summary>
    public static int AdwallRecurringCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("adwallInitialCooldown");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[1], out adwallRecurringCooldown);
            }
            return adwallRecurringCooldown;
        }
    }

    /// <summary>
    /// Third field of "adwallInitialCooldown"; fewer fields throws IndexOutOfRangeException.
    /// </summary>
    public static int AdwallSessionCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("adwallInitialCooldown");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[2], out adwallSessionCooldown);
            }
            return adwallSessionCooldown;
        }
    }

    /// <summary>
    /// Second field of "wtecd", parsed as a float.
    /// </summary>
    public static float W2eTileRackShowCooldown
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("wtecd");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                float.TryParse(valArray[1], out w2eTileRackShowCooldown);
            }
            return w2eTileRackShowCooldown;
        }
    }

    /// <summary>
    /// Key "social_quest_desc" is "templateV1:templateV2". Because it is split on ':', a template
    /// that contains ':' moves text into the wrong slot.
    /// </summary>
    public static string SocialQuestDescV1
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("social_quest_desc");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                socialQuestDescV1 = valArray[0];
            }
            return socialQuestDescV1;
        }
    }

    /// <summary>
    /// Second template of "social_quest_desc"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static string SocialQuestDescV2
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("social_quest_desc");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                socialQuestDescV2 = valArray[1];
            }
            return socialQuestDescV2;
        }
    }

    /// <summary>
    /// Experiments.PspnW2eQuest 2, 3 or 4 selects "pspn_w2e", "pspn_w2e_var3" or "pspn_w2e_var4",
    /// whose ':' fields are read by position across this group of getters. Any other variant
    /// returns the stored field. There is no empty check: an empty key splits to one empty field,
    /// so index 0 stores 0 here and the getters for later indexes throw IndexOutOfRangeException.
    /// </summary>
    public static double PspnW2ERewardMultiplier
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');
            
                double.TryParse(intersitialTurnCooldown[0], out pspnW2eRewardMultiplier);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');
                
                double.TryParse(intersitialTurnCooldown[0], out pspnW2eRewardMultiplier);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');
                
                double.TryParse(intersitialTurnCooldown[0], out pspnW2eRewardMultiplier);
            }
            return pspnW2eRewardMultiplier;
        }
    }

    /// <summary>
    /// Second field (index 1) of the variant's key, parsed as a double.
    /// </summary>
    public static double PspnW2ePopupSurfacingCooldown
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                double.TryParse(intersitialTurnCooldown[1], out pspnW2ePopupSurfacingCooldown);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                double.TryParse(intersitialTurnCooldown[1], out pspnW2ePopupSurfacingCooldown);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                double.TryParse(intersitialTurnCooldown[1], out pspnW2ePopupSurfacingCooldown);
            }
            return pspnW2ePopupSurfacingCooldown;
        }
    }

    /// <summary>
    /// Third field (index 2) of the variant's key.
    /// </summary>
    public static int PspnW2eGameViewCooldown
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[2], out pspnW2eGameViewCooldown);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[2], out pspnW2eGameViewCooldown);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[2], out pspnW2eGameViewCooldown);
            }
            return pspnW2eGameViewCooldown;
        }
    }

    /// <summary>
    /// Fourth field (index 3) of the variant's key.
    /// </summary>
    public static int PspnW2eGameClickCooldown
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[3], out pspnW2eGameClickCooldown);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[3], out pspnW2eGameClickCooldown);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[3], out pspnW2eGameClickCooldown);
            }
            return pspnW2eGameClickCooldown;
        }
    }

    /// <summary>
    /// Fifth field (index 4) of the variant's key.
    /// </summary>
    public static int PspnW2eMinDaysToShow
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[4], out pspnW2eMinDaysToShow);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[4], out pspnW2eMinDaysToShow);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[4], out pspnW2eMinDaysToShow);
            }
            return pspnW2eMinDaysToShow;
        }
    }

    /// <summary>
    /// Sixth field (index 5) of the variant's key.
    /// </summary>
    public static int PspnW2eShowToPayer
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[5], out pspnW2eShowToPayer);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[5], out pspnW2eShowToPayer);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[5], out pspnW2eShowToPayer);
            }
            return pspnW2eShowToPayer;
        }
    }

    /// <summary>
    /// Seventh field (index 6) of the variant's key, parsed as a double.
    /// </summary>
    public static double PspnW2eAttributionWindow
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                double.TryParse(intersitialTurnCooldown[6], out pspnW2eAttributionWindow);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                double.TryParse(intersitialTurnCooldown[6], out pspnW2eAttributionWindow);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                double.TryParse(intersitialTurnCooldown[6], out pspnW2eAttributionWindow);
            }
            return pspnW2eAttributionWindow;
        }
    }

    /// <summary>
    /// Eighth field (index 7) of the variant's key.
    /// </summary>
    public static int PspnW2eTopXAdwallGames
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[7], out pspnW2eTopXAdwallGames);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[7], out pspnW2eTopXAdwallGames);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[7], out pspnW2eTopXAdwallGames);
            }
            return pspnW2eTopXAdwallGames;
        }
    }

    /// <summary>
    /// Ninth field (index 8) of the variant's key.
    /// </summary>
    public static int PspnW2eShowOnlyInstallQuest
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[8], out pspnW2eShowOnlyInstallQuest);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[8], out pspnW2eShowOnlyInstallQuest);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[8], out pspnW2eShowOnlyInstallQuest);
            }
            return pspnW2eShowOnlyInstallQuest;
        }
    }

    /// <summary>
    /// Tenth field (index 9) of the variant's key.
    /// </summary>
    public static int PspnW2eNthViewSurfacing
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[9], out pspnW2eNthViewSurfacing);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[9], out pspnW2eNthViewSurfacing);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[9], out pspnW2eNthViewSurfacing);
            }
            return pspnW2eNthViewSurfacing;
        }
    }

    /// <summary>
    /// Eleventh field (index 10); the variant's key therefore needs eleven ':'-separated fields for
    /// every getter in this group to succeed.
    /// </summary>
    public static int PspnW2eMaxPopupViewPerDay
    {
        get
        {
            if (Experiments.PspnW2eQuest == 2)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[10], out pspnW2eMaxPopupViewPerDay);
            }
            else if (Experiments.PspnW2eQuest == 3)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var3");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[10], out pspnW2eMaxPopupViewPerDay);
            }
            else if (Experiments.PspnW2eQuest == 4)
            {
                string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_var4");
                string[] intersitialTurnCooldown = value.Split(':');

                int.TryParse(intersitialTurnCooldown[10], out pspnW2eMaxPopupViewPerDay);
            }
            return pspnW2eMaxPopupViewPerDay;
        }
    }

    /// <summary>
    /// Key "cmh", stored in chatUnmuteAfterXHours with a default of 48.
    /// </summary>
    public static int ChatMuteForXHours
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("cmh");
            if (!value.Equals(""))
            {
                int.TryParse(value, out chatUnmuteAfterXHours);
            }
            return chatUnmuteAfterXHours;
        }
    }

    /// <summary>
    /// Key "agdq", an integer with a default of 2.
    /// </summary>
    public static int ActiveGamesForDailyQuests
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("agdq");
            if (!value.Equals(""))
            {
                int.TryParse(value, out activeGamesDailyQuests);
            }
            return activeGamesDailyQuests;
        }
    }

    /// <summary>
    /// Key "crdq" holds ':'-separated integers cached on first success. While it is empty, a new
    /// {5, 5, 5} list is returned on each read.
    /// </summary>
    public static List<int> CoinRewardDailyQuests
    {
        get
        {
            if (coinRewardDailyQuests.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("crdq");
                if (!value.Equals(""))
                {
                    string[] values = value.Split(':');

                    for (int i = 0; i < values.Length; i++)
                        coinRewardDailyQuests.Add(Convert.ToInt32(values[i]));
                }
                else
                    return new List<int> { 5, 5, 5 };
            }

            return coinRewardDailyQuests;
        }
    }

    /// <summary>
    /// Experiments.BubblePop 1 to 4 selects the matching "pspn_bubble_pop_var" key; any other
    /// variant returns "".
    /// </summary>
    public static String BubblePopData
    {
        get
        {
            string runtime = "";
            if (Experiments.BubblePop == 1)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_bubble_pop_var1");
            }
            else if (Experiments.BubblePop == 2)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_bubble_pop_var2");
            }
            else if (Experiments.BubblePop == 3)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_bubble_pop_var3");
            }
            else if (Experiments.BubblePop == 4)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_bubble_pop_var4");
            }
            return runtime;
        }
    }

    
    /// <summary>
    /// Key "sub_firstview", an integer with a default of 3.
    /// </summary>
    public static int SubsFirstView
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("sub_firstview");
            if (!value.Equals(""))
            {
                int.TryParse(value, out subsFirstView);
            }
            return subsFirstView;
        }
    }
    
    /// <summary>
    /// Key "sub_cdown" holds '$'-separated integers, cached once filled; while it is empty, a new
    /// {48, 48, 48} list is returned on each read.
    /// </summary>
    public static List<int> SubsCooldown
    {
        get
        {
            if (subsCooldown.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("sub_cdown");
                if (!value.Equals(""))
                {
                    string[] values = value.Split(VALUES_DELIM);

                    for (int i = 0; i < values.Length; i++)
                        subsCooldown.Add(Convert.ToInt32(values[i]));
                }
                else
                    return new List<int> { 48, 48, 48 };
            }

            return subsCooldown;
        }
    }

    /// <summary>
    /// Key "sub_jbonus" has one '$' entry per Subscriptions variant, each holding two '#' values.
    /// "1000#5000$2000#6000" with Subscriptions 2 gives [2000, 6000]. When the key is set,
    /// Subscriptions must be at least 1, since index 0 - 1 would be out of range.
    /// </summary>
    public static List<int> SubsJoiningBonus
    {
        get
        {
            if (subsJoiningBonus.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("sub_jbonus");
                if (!value.Equals(""))
                {
                    string[] values = value.Split(VALUES_DELIM);
                    int index = Experiments.Subscriptions - 1;
                    string[] nestedValues = values[index].Split(FIELD_DELIM);
                    
                    subsJoiningBonus.Add(Convert.ToInt32(nestedValues[0]));
                    subsJoiningBonus.Add(Convert.ToInt32(nestedValues[1]));
                }
                else
                    return new List<int> { 1000, 5000 };
            }

            return subsJoiningBonus;
        }
    }

    /// <summary>
    /// Same layout as SubsJoiningBonus under "sub_dbonus". Here Subscriptions 0 or less also falls
    /// back to a new {1, 1} list without caching.
    /// </summary>
    public static List<int> SubsDailyBonus
    {
        get
        {
            if (subsDailyBonus.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("sub_dbonus");
                if (!value.Equals("") && Experiments.Subscriptions > 0)
                {
                    string[] values = value.Split(VALUES_DELIM);
                    int index = Experiments.Subscriptions - 1;
                    string[] nestedValues = values[index].Split(FIELD_DELIM);

                    subsDailyBonus.Add(Convert.ToInt32(nestedValues[0]));
                    subsDailyBonus.Add(Convert.ToInt32(nestedValues[1]));
                }
                else
                    return new List<int> { 1, 1 };
            }

            return subsDailyBonus;
        }
    }

    /// <summary>
    /// Raw string under "Idfa_min_moves", returned as-is on each read.
    /// </summary>
    public static string idfaMinMoves
    {
        get => RuntimeWrapper.GetRuntimeString("Idfa_min_moves");
    }
    public static string idfaCooldown
    {
        get => RuntimeWrapper.GetRuntimeString("Idfa_cooldown");
    }

    public static string idfaContextText
    {
        get => RuntimeWrapper.GetRuntimeString("Idfa_context_text");
    }

    public static string idfaMaxDiff
    {
        get => RuntimeWrapper.GetRuntimeString("Idfa_max_diff");
    }

    /// <summary>
    /// Key "rb_fixes" is "turns:multiplier"; "50:2.5" gives 50 here and 2.5 from BotTurnMultiplier.
    /// </summary>
    public static int BotNextSessionTurnCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("rb_fixes");
            if(!value.Equals(""))
            {
                int.TryParse(value.Split(':')[0], out botNextSessionTurnCount);
            }
            return botNextSessionTurnCount;
        }
    }

    /// <summary>
    /// Second field of "rb_fixes"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static double BotTurnMultiplier
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("rb_fixes");
            if (!value.Equals(""))
            {
                double.TryParse(value.Split(':')[1], out botTurnMultiplier);
            }
            return botTurnMultiplier;
        }
    }

    /// <summary>
    /// Key "smart_bot_cooldown" is "moves^minutes" split on '^'; "3^2" gives 3 here. The local
    /// default of 2 is not cached.
    /// </summary>
    public static int SmartBotCooldownMoves
    {
        get
        {
            int coolDownMoves = 2;
            string value = RuntimeWrapper.GetRuntimeString("smart_bot_cooldown");
            if (!value.Equals(""))
            {
                int.TryParse(value.Split('^')[0], out coolDownMoves);
            }
            return coolDownMoves;
        }
    }

    /// <summary>
    /// The second '^' field is in minutes and converted to seconds: "3^2" gives 120. Unparseable
    /// text gives 0, and an empty key gives the local default 1 × 60 = 60.
    /// </summary>
    public static int SmartBotCooldownSeconds
    {
        get
        {
            int coolDownTime = 1;
            string value = RuntimeWrapper.GetRuntimeString("smart_bot_cooldown");
            if (!value.Equals(""))
            {
                int.TryParse(value.Split('^')[1], out coolDownTime);
            }
            return coolDownTime * 60;
        }
    }

    /// <summary>
    /// Key "smart_bot_level1_coin_reward" with a local default of 10; nothing is stored between
    /// reads.
    /// </summary>
    public static int SmartBotLevel1CoinReward
    {
        get
        {
            int coinReward = 10;
            string value = RuntimeWrapper.GetRuntimeString("smart_bot_level1_coin_reward");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out coinReward);
            }
            return coinReward;
        }
    }

    /// <summary>
    /// Key "solo_series_unlock_ttc" with a local default of 2.
    /// </summary>
    public static int SoloSeriesMovesUnlock
    {
        get
        {
            int turnCountToUnlock = 2;
            string value = RuntimeWrapper.GetRuntimeString("solo_series_unlock_ttc");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out turnCountToUnlock);
            }
            return turnCountToUnlock;
        }
    }

    /// <summary>
    /// Key "solo_series_feature_name" is returned verbatim; empty or null falls back to the
    /// built-in name.
    /// </summary>
    public static string SoloSeriesFeatureName
    {
        get
        {
            string featureName = "Daily Challenge";
            string value = RuntimeWrapper.GetRuntimeString("solo_series_feature_name");
            if (!string.IsNullOrEmpty(value))
            {
                featureName = value;
            }
            return featureName;
        }
    }

    /// <summary>
    /// Key "solo_reset_time" with a local default of 1.
    /// </summary>
    public static int SoloSeriesResetDays
    {
        get
        {
            int numberOfDays = 1;
            string value = RuntimeWrapper.GetRuntimeString("solo_reset_time");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out numberOfDays);
            }
            return numberOfDays;
        }
    }

    /// <summary>
    /// Builds one multiplier per SoloPlayManager.NumberOfLevels, each starting at 1.0. Key
    /// "bot_level_multiplier_new" has one ':' segment per experiment, chosen by
    /// ManagerData.SavedExperiment as a 0-based index, and each '^' entry overwrites the next
    /// level. "1:0.8^1.2" with experiment 1 gives 0.8 and 1.2 for the first two levels and 1.0 for
    /// the rest. More entries than levels throw ArgumentOutOfRangeException, and unparseable
    /// entries become 0.
    /// </summary>
    public static List<float> SoloPlayDifficultyList
    {
        get
        {
            int numberOfLevels = SoloPlayManager.NumberOfLevels;
            var difficultyDefaultData = new List<float>(numberOfLevels);
            for(int level = 0; level < numberOfLevels; level++)
            {
                difficultyDefaultData.Add(1.0f);
            }
            string value = RuntimeWrapper.GetRuntimeString("bot_level_multiplier_new");
            if (!value.Equals(""))
            {
                string[] runtimeDataByExp = value.Split(':');
                string[] runtimeDataByCohort = runtimeDataByExp[SoloPlayManager.ManagerData.SavedExperiment].Split('^');
                int levelIndex = 0;
                foreach (var runtimeValue in runtimeDataByCohort)
                {
                    float difficulty;
                    float.TryParse(runtimeValue, out difficulty);
                    difficultyDefaultData[levelIndex++] = difficulty;
                }
            }
            return difficultyDefaultData;
        }
    }

    /// <summary>
    /// Key "smart_bot_interstitial" is "android$ios". Android reads the first value and iPhone the
    /// second; other platforms, such as the editor, return the stored value unchanged.
    /// </summary>
    public static double SmartBotInterstitial
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("smart_bot_interstitial");
            if (!value.Equals(""))
            {
                var values = value.Split('$');
                if (Application.platform == RuntimePlatform.Android)
                {
                    double.TryParse(values[0], out smartBotInterstitial);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    double.TryParse(values[1], out smartBotInterstitial);
                }
            }
            return smartBotInterstitial;
        }
    }

    /// <summary>
    /// Key "pii" with a stored default of 2; unparseable text stores 0.
    /// </summary>
    public static int AdCountToShowPopup
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("pii");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out adCountToShowPopup);
            }
            return adCountToShowPopup;
        }
    }

    /// <summary>
    /// Key "nadc" with a stored default of 2.
    /// </summary>
    public static int NoAdsDayCount
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("nadc");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out noAdsDayCount);
            }
            return noAdsDayCount;
        }
    }

    /// <summary>
    /// Key "xmas_theme_coin_count" with a local default of 1000 that is not cached.
    /// </summary>
    public static int ChristmasThemeCoinCount
    {
        get
        {
            int coins = 1000;
            string value = RuntimeWrapper.GetRuntimeString("xmas_theme_coin_count");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out coins);
            }
            return coins;
        }
    }

    /// <summary>
    /// Key "ad_unlock" is "banner:interstitial"; "15:20" gives 15 here and 20 from
    /// UnlockTurnCountInterstitial.
    /// </summary>
    public static int UnlockTurnCountBanner
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ad_unlock");
            if (!value.Equals(""))
            {
                string[] adunlock = value.Split(':');
                unlockTurnCountBanner = Convert.ToInt32(adunlock[0]);
            }
            return unlockTurnCountBanner;
        }
    }

    /// <summary>
    /// Second field of "ad_unlock".
    /// </summary>
    public static int UnlockTurnCountInterstitial
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("ad_unlock");
            if (!value.Equals(""))
            {
                string[] adunlock = value.Split(':');
                unlockTurnCountInterstitial = Convert.ToInt32(adunlock[1]);
            }
            return unlockTurnCountInterstitial;
        }
    }

    /// <summary>
    /// Key "network_trackers_list" holds ':'-separated names, cached once filled. There is no
    /// fallback list, so an empty key returns the empty shared list and is checked again on the
    /// next read.
    /// </summary>
    public static List<string> NetworkTrackersForInterstitials
    {
        get
        {
            if (networkTrackersForInterstitials.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("network_trackers_list");
                if (!value.Equals(""))
                {
                    string[] networkTrackerArray = value.Split(':');
                    for (int i = 0; i < networkTrackerArray.Length; i++)
                        networkTrackersForInterstitials.Add(networkTrackerArray[i]);
                }
            }

            return networkTrackersForInterstitials;
        }
    }

    /// <summary>
    /// Key "inter_cooldown_turn_tracker" is ':'-separated integers with the same once-filled
    /// caching; Convert.ToInt32 throws on a non-numeric entry.
    /// </summary>
    public static List<int> TrackerInterstitialTurnCooldowns
    {
        get
        {
            if (trackerInterstitialTurnCooldowns.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("inter_cooldown_turn_tracker");
                if (!value.Equals(""))
                {
                    string[] trackerArray = value.Split(':');
                    for (int i = 0; i < trackerArray.Length; i++)
                        trackerInterstitialTurnCooldowns.Add(Convert.ToInt32(trackerArray[i]));
                }
            }

            return trackerInterstitialTurnCooldowns;
        }
    }

    /// <summary>
    /// Key "inter_cooldown_time_tracker", parsed and cached the same way as the turn cooldowns.
    /// </summary>
    public static List<int> TrackerInterstitialTimeCooldowns
    {
        get
        {
            if (trackerInterstitialTimeCooldowns.Count == 0)
            {
                string value = RuntimeWrapper.GetRuntimeString("inter_cooldown_time_tracker");
                if (!value.Equals(""))
                {
                    string[] trackerArray = value.Split(':');
                    for (int i = 0; i < trackerArray.Length; i++)
                        trackerInterstitialTimeCooldowns.Add(Convert.ToInt32(trackerArray[i]));
                }
            }

            return trackerInterstitialTimeCooldowns;
        }
    }

    /// <summary>
    /// Key "dbca" with a local default of 2.
    /// </summary>
    public static int DailyLoginDay1RewardCount
    {
        get
        {
            int dayOneRewardCount = 2;
            string value = RuntimeWrapper.GetRuntimeString("dbca");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out dayOneRewardCount);
            }
            return dayOneRewardCount;
        }
    }

    /// <summary>
    /// Key "dbic" with a local default of 1.
    /// </summary>
    public static int DailyLoginRewardIncrement
    {
        get
        {
            int rewardIncrement = 1;
            string value = RuntimeWrapper.GetRuntimeString("dbic");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out rewardIncrement);
            }
            return rewardIncrement;
        }
    }

    /// <summary>
    /// Key "wedc" with a local default of 3.
    /// </summary>
    public static int DailyLoginRewardW2EarnCoinCount
    {
        get
        {
            int rewardWatchCoinCount = 3;
            string value = RuntimeWrapper.GetRuntimeString("wedc");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out rewardWatchCoinCount);
            }
            return rewardWatchCoinCount;
        }
    }

    /// <summary>
    /// Key "theme_unlock" with a local default of 100.
    /// </summary>
    public static int UnlockTurnCountTheme
    {
        get
        {
            int unlockTurnCount = 100;
            string value = RuntimeWrapper.GetRuntimeString("theme_unlock");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out unlockTurnCount);
            }
            return unlockTurnCount;
        }
    }

    /// <summary>
    /// Key "mtst" with a local default of 40.
    /// </summary>
    public static int WordStrikeMoveTime
    {
        get
        {
            int moveTime = 40;
            string value = RuntimeWrapper.GetRuntimeString("mtst");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out moveTime);
            }
            return moveTime;
        }
    }

    /// <summary>
    /// Key "mvst" is a '-'-separated integer list, accepted only when its first number is 5 or 3.
    /// "3-1-2" is used as given, while "4-1-2" is ignored in favour of the default. The value is
    /// converted up to three times per read.
    /// </summary>
    public static int[] WordStrikeMedalCount
    {
        get
        {
            int[] medalCounts = new int[] { 3, 1, 2 };
            string value = RuntimeWrapper.GetRuntimeString("mvst");
            if (!string.IsNullOrEmpty(value) && (PSUtil.ConvertStringToIntList(value, "-").ToArray()[0] == 5
                || PSUtil.ConvertStringToIntList(value, "-").ToArray()[0] == 3))
            {
                medalCounts = PSUtil.ConvertStringToIntList(value, "-").ToArray();
            }
            return medalCounts;
        }
    }

    /// <summary>
    /// Key "cvpt" is a '-'-separated integer list that replaces the three defaults whatever its
    /// length.
    /// </summary>
    public static int[] WordStrikePowerupsCoinValue
    {
        get
        {
            int[] powerupsCoinValue = new int[] { 10, 5, 5 };
            string value = RuntimeWrapper.GetRuntimeString("cvpt");
            if (!string.IsNullOrEmpty(value))
            {
                powerupsCoinValue = PSUtil.ConvertStringToIntList(value, "-").ToArray();
            }
            return powerupsCoinValue;
        }
    }

    /// <summary>
    /// Key "ticket" is "max:refillMinutes:coinValue"; "5:120:10" gives 5 here, 120 and 10 from the
    /// next two getters.
    /// </summary>
    public static int MaxTicketLimit
    {
        get
        {
            int maxLimit = 5;
            string value = RuntimeWrapper.GetRuntimeString("ticket");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value.Split(':')[0], out maxLimit);
            }
            return maxLimit;
        }
    }

    /// <summary>
    /// Second field of "ticket"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static int TicketRefillIntervalMinutes
    {
        get
        {
            int refillInterval = 120;
            string value = RuntimeWrapper.GetRuntimeString("ticket");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value.Split(':')[1], out refillInterval);
            }
            return refillInterval;
        }
    }

    /// <summary>
    /// Third field of "ticket".
    /// </summary>
    public static int TicketCoinValue
    {
        get
        {
            int coinValue = 10;
            string value = RuntimeWrapper.GetRuntimeString("ticket");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value.Split(':')[2], out coinValue);
            }
            return coinValue;
        }
    }

    /// <summary>
    /// Key "idfaatts" is split on ':' into groups and each group on '$' into strings: "a$b:c" gives
    /// [[a, b], [c]]. A new nested list is built on each read, and an empty key gives an empty
    /// outer list.
    /// </summary>
    public static List<List<string>> IdfaAttV2
    {
        get
        {
            List<List<string>> idfaAttList = new List<List<string>>();
            string value = RuntimeWrapper.GetRuntimeString("idfaatts");
            if (!string.IsNullOrEmpty(value))
            {
                string[] platformSplit = value.Split(':');
                foreach (var platformString in platformSplit)
                {
                    string[] idfaAttArray = platformString.Split('$');
                    List<string> idfaAttPlatform = new List<string>();
                    foreach (var localText in idfaAttArray)
                    {
                        idfaAttPlatform.Add(localText);
                    }
                    idfaAttList.Add(idfaAttPlatform);
                }
            }
            return idfaAttList;
        }
    }

    /// <summary>
    /// Same two-level split as IdfaAttV2, applied to "idfaattvs".
    /// </summary>
    public static List<List<string>> IdfaAttTextV2
    {
        get
        {
            List<List<string>> idfaAttList = new List<List<string>>();
            string value = RuntimeWrapper.GetRuntimeString("idfaattvs");
            if (!string.IsNullOrEmpty(value))
            {
                string[] platformSplit = value.Split(':');
                foreach (var platformString in platformSplit)
                {
                    string[] idfaAttArray = platformString.Split('$');
                    List<string> idfaAttPlatform = new List<string>();
                    foreach (var localText in idfaAttArray)
                    {
                        idfaAttPlatform.Add(localText);
                    }
                    idfaAttList.Add(idfaAttPlatform);
                }
            }
            return idfaAttList;
        }
    }

    /// <summary>
    /// Reads "source_survey_android" on every platform and returns its ':' fields as a new list,
    /// empty when the key is empty.
    /// </summary>
    public static List<string> SourceSurveyRuntime
    {
        get
        {
            List<string> srcList = new List<string>();
            string value = RuntimeWrapper.GetRuntimeString("source_survey_android");
            if (!value.Equals(""))
            {
                string[] srcValArray = value.Split(':');
                foreach (var localText in srcValArray)
                {
                    srcList.Add(localText);
                }
            }
            return srcList;
        }
    }

    /// <summary>
    /// Key "fan_advertiser_tracking_map" split on ':' into a new list on each read.
    /// </summary>
    public static List<string> FanAdvertiserTrackingMap
    {
        get
        {
            List<string> fanAttResponseList = new List<string>();
            string value = RuntimeWrapper.GetRuntimeString("fan_advertiser_tracking_map");
            if (!string.IsNullOrEmpty(value))
            {
                string[] fbResList = value.Split(':');
                foreach (var fbRes in fbResList)
                {
                    fanAttResponseList.Add(fbRes);
                }
            }
            return fanAttResponseList;
        }
    }

    private static bool dataLoaded = false;
    private static bool _serverUrlsSet;
    /// <summary>
    /// One flag per server key. UseNewServer maps the ':' positions of "server_config" to these
    /// entries in order: position 0 to GAME_SERVER_PROD through position 4 to TRACKING_SERVER_REST.
    /// </summary>
    private static readonly Dictionary<string, bool> ServersUseNewConfigDictionary = new Dictionary<string, bool>()
    {
        {"GAME_SERVER_PROD", false },
        {"GAME_SERVER_UPLOAD", false },
        {"LOGIN_SERVER_LOGIN", false },
        {"LOGIN_SERVER_REST", false },
        {"TRACKING_SERVER_REST", false }
    };

    /// <summary>
    /// Answers whether the given server key should use the new URL. The first block parses
    /// "server_config" when it has not been parsed since the last sync; any exception there is
    /// swallowed. The second block applies overrides and looks up the key.
    /// </summary>
    public static bool UseNewServer(string key)
    {
        try
        {
            // _serverUrlsSet becomes true only after a non-empty config parses, so an empty config
            // is fetched again on every call.
            if (!_serverUrlsSet)
            {
                string value = RuntimeWrapper.GetRuntimeString("server_config");
                if (!value.Equals(""))
                {
                    string[] serverConfig = value.Split(':');
                    for (int i = 0; i < serverConfig.Length; i++)
                    {
                        // Any text other than "0" turns a position on: "1:0:1" enables
                        // GAME_SERVER_PROD and LOGIN_SERVER_LOGIN. Positions beyond the fifth are
                        // ignored. No code here sets a flag back to false, so a re-parse can only
                        // add entries.
                        var switchOn = serverConfig[i] != "0";
                        if (switchOn)
                        {
                            switch (i)
                            {
                                case 0:
                                    ServersUseNewConfigDictionary["GAME_SERVER_PROD"] = true;
                                    break;
                                case 1:
                                    ServersUseNewConfigDictionary["GAME_SERVER_UPLOAD"] = true;
                                    break;
                                case 2:
                                    ServersUseNewConfigDictionary["LOGIN_SERVER_LOGIN"] = true;
                                    break;
                                case 3:
                                    ServersUseNewConfigDictionary["LOGIN_SERVER_REST"] = true;
                                    break;
                                case 4:
                                    ServersUseNewConfigDictionary["TRACKING_SERVER_REST"] = true;
                                    break;
                            }
                        }
                    }
                    _serverUrlsSet = true;
                }
            }
        }
        catch (Exception)
        {
        }

        try
        {
            // Either override returns false before the dictionary is consulted.
            if (ConnectionWrapper.newUrlRequestFailedVar2)
            {
                return false;
            }
            if (Experiments.UseOldServerUrl == 1)
            {
                return false;
            }
            // A key missing from the dictionary throws KeyNotFoundException, which the catch below
            // turns into true.
            return ServersUseNewConfigDictionary[key];
        }
        catch (Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Reading QuestBundleVersion and DictionaryVersionOnServer runs their change checks, so a
    /// changed bundle or dictionary version is acted on before user data is saved and the
    /// runtimes-loaded event is raised.
    /// </summary>
    public static void PostSuccessfulSync()
    {
        var prev_questBundleVersion = QuestBundleVersion;
        var prev_dictionaryVersionOnServer = DictionaryVersionOnServer;
        //Recompute Attribution Windows in case Attribution V2 FAN Hash Runtimes Are Updated
        User.UpdateAttFanRuntimeCache();
        UserWrapper.SaveUserData();
        GameEvents.RaiseOnRuntimesLoaded();
        // Clearing the flag makes the next UseNewServer call re-read "server_config" from the
        // freshly synced values.
        _serverUrlsSet = false;
    }

    /// <summary>
    /// Seeds the two bundle version fields straight from the current remote strings without calling
    /// their update methods, so later getter reads react only to values that change after this. An
    /// empty or non-numeric string sets the field to 0 through TryParse. The remote config sync is
    /// started afterwards.
    /// </summary>
    public static void Load(bool sync = true)
    {
        int.TryParse(RuntimeWrapper.GetRuntimeString("questBundleVersion"), out questBundleVersion);
        int.TryParse(RuntimeWrapper.GetRuntimeString("lbBundleID"), out leaderboardBundleVersion);

        FirebaseRemoteConfig.sync();
    }

    /// <summary>
    /// Picks a '$' entry by Game.DaysSinceInstall: index 0 up to day 1, 1 up to day 7, 2 up to day
    /// 30, 3 up to day 120, and 4 beyond. A band whose entry is missing falls through to a later
    /// band and finally to entry 0. With "3$5$8", day 10 gives "8", day 0 gives "3", and day 200
    /// finds no fifth entry and gives "3".
    /// </summary>
    static String GetValueByCohort(String valuesStr)
    {
        string[] interCooldown = valuesStr.Split('$');
        int daysSinceInstall = Game.DaysSinceInstall;
        if (daysSinceInstall <= 1)
        {
            return interCooldown[0];
        }
        if (daysSinceInstall <= 7 && interCooldown.Length > 1)
        {
            return interCooldown[1];
        }
        if (daysSinceInstall <= 30 && interCooldown.Length > 2)
        {
            return interCooldown[2];
        }
        if (daysSinceInstall <= 120 && interCooldown.Length > 3)
        {
            return interCooldown[3];
        }
        if (interCooldown.Length > 4)
        {
            return interCooldown[4];
        }
        return interCooldown[0];
    }

    /// <summary>
    /// Key "owl_point" is '$'-separated integers parsed into a new list on each read; an empty key
    /// gives {5, 50}.
    /// </summary>
    public static List<int> SoloSeriesOwlPoints
    {
        get
        {
            List<int> owlPoints = new List<int>();
            string value = RuntimeWrapper.GetRuntimeString("owl_point");
            if (!value.Equals(""))
            {
                string[] values = value.Split(VALUES_DELIM);
                foreach (var pointValue in values)
                    owlPoints.Add(Convert.ToInt32(pointValue));
            }
            else
                owlPoints = new List<int> { 5, 50 };
            return owlPoints;
        }
    }

    /// <summary>
    /// Key "bot_owl_prob" is ':'-separated integers, uncached; Convert.ToInt32 throws on a
    /// non-numeric entry.
    /// </summary>
    public static List<int> SoloSeriesBotOwlCatchingProbability
    {
        get
        {
            List<int> catchingProbabilities = new List<int>();
            string value = RuntimeWrapper.GetRuntimeString("bot_owl_prob");
            if (!value.Equals(""))
            {
                string[] values = value.Split(':');
                foreach (var probability in values)
                    catchingProbabilities.Add(Convert.ToInt32(probability));
            }
            else
                catchingProbabilities = new List<int> { 20, 30, 50, 60, 80 };
            return catchingProbabilities;
        }
    }

    /// <summary>
    /// The ten-entry default is overwritten position by position: "1:1" gives [1, 1, 0, 1, 0, 0, 1,
    /// 0, 1, 0]. More than ten values throw ArgumentOutOfRangeException, and fewer keep the rest of
    /// the defaults.
    /// </summary>
    public static List<int> SoloSeriesRandomOppSurfacing
    {
        get
        {
            List<int> randomOppSurfacing = new List<int> { 0, 1, 0, 1, 0, 0, 1, 0, 1, 0 };
            string value = RuntimeWrapper.GetRuntimeString("solo_play_random_opp");
            if (!value.Equals(""))
            {
                string[] values = value.Split(':');
                int index = 0;
                foreach (var surfacingValue in values)
                {
                    randomOppSurfacing[index] = Convert.ToInt32(surfacingValue);
                    index++;
                }
            }
            return randomOppSurfacing;
        }
    }

    /// <summary>
    /// Key "solo_series_surfacing_logic" with a local default of 0.
    /// </summary>
    public static int SoloSeriesSurfacing
    {
        get
        {
            int surfacingLogic = 0;
            string value = RuntimeWrapper.GetRuntimeString("solo_series_surfacing_logic");
            if (!value.Equals(""))
            {
                int.TryParse(value, out surfacingLogic);
            }
            return surfacingLogic;
        }
    }

    /// <summary>
    /// Key "owl_catch_prob" is ':'-separated integers, uncached; an empty key gives five entries of
    /// 50.
    /// </summary>
    public static List<int> SoloSeriesBotOwlCatchingProbabilityForTurn
    {
        get
        {
            List<int> catchingProbabilities = new List<int>();
            string value = RuntimeWrapper.GetRuntimeString("owl_catch_prob");
            if (!value.Equals(""))
            {
                string[] values = value.Split(':');
                foreach (var probability in values)
                    catchingProbabilities.Add(Convert.ToInt32(probability));
            }
            else
                catchingProbabilities = new List<int> { 50, 50, 50, 50, 50 };
            return catchingProbabilities;
        }
    }

    /// <summary>
    /// Key "events_unlock" with a local default of 20.
    /// </summary>
    public static int UnlockTurnCountEvents
    {
        get
        {
            int unlockTurnCount = 20;
            string value = RuntimeWrapper.GetRuntimeString("events_unlock");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out unlockTurnCount);
            }
            return unlockTurnCount;
        }
    }

    /// <summary>
    /// Key "uest", parsed as a double with a local default of 6.
    /// </summary>
    public static double UpcomingEventSurfacingTime
    {
        get
        {
            double surfacingTime = 6;
            string value = RuntimeWrapper.GetRuntimeString("uest");
            if (!string.IsNullOrEmpty(value))
            {
                double.TryParse(value, out surfacingTime);
            }
            return surfacingTime;
        }
    }

    /// <summary>
    /// Key "word_strike_rewards" is ':'-separated integers that replace the four defaults whatever
    /// their count.
    /// </summary>
    public static int[] WordStrikeRewards
    {
        get
        {
            int[] rewards = new int[] { 100, 75, 50, 25 };
            string value = RuntimeWrapper.GetRuntimeString("word_strike_rewards");
            if (!string.IsNullOrEmpty(value))
            {
                rewards = PSUtil.ConvertStringToIntList(value, ":").ToArray();
            }
            return rewards;
        }
    }

    /// <summary>
    /// Key "minigame_inter_cooldown_multiplier" with a local default of 1; unparseable text gives
    /// 0.
    /// </summary>
    public static int MiniGameInterstitialCooldownMultiplier
    {
        get
        {
            int multiplier = 1;
            string value = RuntimeWrapper.GetRuntimeString("minigame_inter_cooldown_multiplier");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out multiplier);
            }
            return multiplier;
        }
    }

    /// <summary>
    /// Key "mini_bot_difficulty" has one ':' segment per level, each '^'-separated.
    /// "60^100^1:80^120^2" gives [[60, 100, 1], [80, 120, 2]], replacing all four default rows.
    /// Unparseable values become 0.
    /// </summary>
    public static List<List<int>> MiniGameBotDifficulty
    {
        get
        {
            List<List<int>> botDifficulty = new List<List<int>>
            {
                new List<int> { 60, 100, 1 },
                new List<int> { 80, 120, 2 },
                new List<int> { 80, 150, 3 },
                new List<int> { 80, 200, 0 }
            };
            string value = RuntimeWrapper.GetRuntimeString("mini_bot_difficulty");
            if (!string.IsNullOrEmpty(value))
            {
                botDifficulty = new List<List<int>>();
                string[] levelSplit = value.Split(':');
                foreach (var levelString in levelSplit)
                {
                    string[] levelValues = levelString.Split('^');
                    List<int> levelDifficulty = new List<int>();
                    foreach (var levelValue in levelValues)
                    {
                        int parsedValue;
                        int.TryParse(levelValue, out parsedValue);
                        levelDifficulty.Add(parsedValue);
                    }
                    botDifficulty.Add(levelDifficulty);
                }
            }
            return botDifficulty;
        }
    }

    /// <summary>
    /// Key "mini_lb_bot" holds '$'-separated doubles parsed into a new list on each read; an empty
    /// key gives {10, 600, 0, 2}.
    /// </summary>
    public static List<double> MiniGameLbBotParameters
    {
        get
        {
            List<double> botParameters = new List<double>();
            string value = RuntimeWrapper.GetRuntimeString("mini_lb_bot");
            if (!value.Equals(""))
            {
                string[] values = value.Split(VALUES_DELIM);
                foreach (var parameter in values)
                    botParameters.Add(Convert.ToDouble(parameter));
            }
            else
                botParameters = new List<double> { 10, 600, 0, 2 };
            return botParameters;
        }
    }

    /// <summary>
    /// Raw string under "pspn_quest_center_anim", returned without parsing.
    /// </summary>
    public static string QuestCenterDataForAnimation
    {
        get
        {
            string runtime = RuntimeWrapper.GetRuntimeString("pspn_quest_center_anim");
            return runtime;
        }
    }

    /// <summary>
    /// Key "scam_wl" is split on '^' and each word is lower-cased into a new set. With the key
    /// empty, the shared Constants.SCAMMERS_WORD_SET instance itself is returned, so callers that
    /// add to the result change that set.
    /// </summary>
    public static HashSet<string> ScammersWordList
    {
        get
        {
            HashSet<string> scammersWords = new HashSet<string>();
            string value = RuntimeWrapper.GetRuntimeString("scam_wl");
            if (!value.Equals(""))
            {
                string[] words = value.Split('^');
                foreach (var word in words)
                    scammersWords.Add(word.ToLower());
            }
            else
                scammersWords = Constants.SCAMMERS_WORD_SET;
            return scammersWords;
        }
    }

    /// <summary>
    /// Experiments.PspnYMQuest 1 or 2 selects the matching "pspn_your_move_xpromo" key; any other
    /// variant returns "".
    /// </summary>
    public static string YMQuestData
    {
        get
        {
            string runtime = "";
            if (Experiments.PspnYMQuest == 1)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_your_move_xpromo_var1");
            }
            else if (Experiments.PspnYMQuest == 2)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_your_move_xpromo_var2");
            }
            return runtime;
        }
    }

    /// <summary>
    /// Key "w2e_coins" with a local default of 20.
    /// </summary>
    public static int W2ECoinValue
    {
        get
        {
            int coinValue = 20;
            string value = RuntimeWrapper.GetRuntimeString("w2e_coins");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out coinValue);
            }
            return coinValue;
        }
    }

    /// <summary>
    /// Key "w2e_tile_rack_time" is ':'-separated integers that replace the two-entry default.
    /// </summary>
    public static int[] W2ETileRackInvokeTime
    {
        get
        {
            int[] invokeTime = new int[] { 2, 10 };
            string value = RuntimeWrapper.GetRuntimeString("w2e_tile_rack_time");
            if (!string.IsNullOrEmpty(value))
            {
                invokeTime = PSUtil.ConvertStringToIntList(value, ":").ToArray();
            }
            return invokeTime;
        }
    }

    /// <summary>
    /// Key "charity_max_date" is read as eight digits: two for the day, two for the month, then
    /// four for the year. A value shorter than eight characters throws ArgumentOutOfRangeException
    /// from Substring. A failed digit parse gives 0 and so falls back to the default date.
    /// </summary>
    public static DateTime CharityPopupMaxDate
    {
        get
        {
            DateTime maxDate = new DateTime(2021, 7, 1);
            string value = RuntimeWrapper.GetRuntimeString("charity_max_date");
            if (!string.IsNullOrEmpty(value))
            {
                int day;
                int.TryParse(value.Substring(0, 2), out day);
                int month;
                int.TryParse(value.Substring(2, 2), out month);
                int year;
                int.TryParse(value.Substring(4, 4), out year);
                // Returns the default when the day is outside 1..31 or the month outside 1..12;
                // the negation covers the first two bounds and the trailing test adds the lower
                // month bound.
                if (!(day <= 31 && day >= 1 && month <= 12) || month < 1)
                {
                    return maxDate;
                }
                maxDate = new DateTime(year, month, day);
            }
            return maxDate;
        }
    }

    /// <summary>
    /// Key "charity_max_count" with a local default of 3.
    /// </summary>
    public static int CharityMaxCounter
    {
        get
        {
            int maxCount = 3;
            string value = RuntimeWrapper.GetRuntimeString("charity_max_count");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out maxCount);
            }
            return maxCount;
        }
    }

    /// <summary>
    /// Key "charity_popup_cooldown" with a local default of 36.
    /// </summary>
    public static int CharityPopupCoolDown
    {
        get
        {
            int coolDown = 36;
            string value = RuntimeWrapper.GetRuntimeString("charity_popup_cooldown");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out coolDown);
            }
            return coolDown;
        }
    }

    /// <summary>
    /// Key "popup_cd" with a local default of 180.
    /// </summary>
    public static int PopupCooldown
    {
        get
        {
            int coolDown = 180;
            string value = RuntimeWrapper.GetRuntimeString("popup_cd");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out coolDown);
            }
            return coolDown;
        }
    }

    /// <summary>
    /// Key "noads_rux" is "autoTrigger:noAds:botResponse"; "5:6:7" gives 6 here, 5 from
    /// PopupAutoTriggerMovesRUX and 7 from BotResponseTimeMovesRUX.
    /// </summary>
    public static int NoAdsMovesRUX
    {
        get
        {
            int moves = 5;
            string value = RuntimeWrapper.GetRuntimeString("noads_rux");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value.Split(':')[1], out moves);
            }
            return moves;
        }
    }

    /// <summary>
    /// First field of "noads_rux".
    /// </summary>
    public static int PopupAutoTriggerMovesRUX
    {
        get
        {
            int moves = 5;
            string value = RuntimeWrapper.GetRuntimeString("noads_rux");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value.Split(':')[0], out moves);
            }
            return moves;
        }
    }

    /// <summary>
    /// Third field of "noads_rux"; fewer fields throws IndexOutOfRangeException.
    /// </summary>
    public static int BotResponseTimeMovesRUX
    {
        get
        {
            int moves = 5;
            string value = RuntimeWrapper.GetRuntimeString("noads_rux");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value.Split(':')[2], out moves);
            }
            return moves;
        }
    }

    /// <summary>
    /// Key "mdsi" with a local default of 0.
    /// </summary>
    public static int PSPNMinimumDaysSinceInstall
    {
        get
        {
            int minimumDays = 0;
            string value = RuntimeWrapper.GetRuntimeString("mdsi");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out minimumDays);
            }
            return minimumDays;
        }
    }

    /// <summary>
    /// Key "pnp" with a local default of 0.
    /// </summary>
    public static int PSPNPayerNonPayer
    {
        get
        {
            int payerStatus = 0;
            string value = RuntimeWrapper.GetRuntimeString("pnp");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out payerStatus);
            }
            return payerStatus;
        }
    }

    /// <summary>
    /// Key "DGIQWQGQ" is a '-'-separated integer list that replaces the default order of 1 to 4.
    /// </summary>
    public static int[] PSPNQuestsOrder
    {
        get
        {
            int[] questsOrder = new int[] { 1, 2, 3, 4 };
            string value = RuntimeWrapper.GetRuntimeString("DGIQWQGQ");
            if (!string.IsNullOrEmpty(value))
            {
                questsOrder = PSUtil.ConvertStringToIntList(value, "-").ToArray();
            }
            return questsOrder;
        }
    }

    /// <summary>
    /// Key "yhs" goes through bool.TryParse, which accepts "true" or "false" in any letter case;
    /// "1" or other text gives false.
    /// </summary>
    public static bool PSPNHighlightInstallQuestPanel
    {
        get
        {
            bool highlight = false;
            string value = RuntimeWrapper.GetRuntimeString("yhs");
            if (!string.IsNullOrEmpty(value))
            {
                bool.TryParse(value, out highlight);
            }
            return highlight;
        }
    }

    /// <summary>
    /// Key "pspnQuestCenterPs", parsed the same way as PSPNHighlightInstallQuestPanel, so only
    /// "true" in any case enables it.
    /// </summary>
    public static bool PSPNPseudoSocialQuestEnabled
    {
        get
        {
            bool enabled = false;
            string value = RuntimeWrapper.GetRuntimeString("pspnQuestCenterPs");
            if (!string.IsNullOrEmpty(value))
            {
                bool.TryParse(value, out enabled);
            }
            return enabled;
        }
    }

    /// <summary>
    /// Key "pspnQuestCenterAlg" with a local default of 1.
    /// </summary>
    public static int PSPNPseudoSocialQuestAlgorithm
    {
        get
        {
            int algorithm = 1;
            string value = RuntimeWrapper.GetRuntimeString("pspnQuestCenterAlg");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out algorithm);
            }
            return algorithm;
        }
    }

    /// <summary>
    /// Key "pspnQuestCenterXp" with a local default of 24.
    /// </summary>
    public static int PSPNPseudoSocialQuestAlgorithmRefresh
    {
        get
        {
            int refresh = 24;
            string value = RuntimeWrapper.GetRuntimeString("pspnQuestCenterXp");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out refresh);
            }
            return refresh;
        }
    }

    /// <summary>
    /// Key "welcome_back" with a local default of 1.
    /// </summary>
    public static int RUXWelcomeBackGate
    {
        get
        {
            int gate = 1;
            string value = RuntimeWrapper.GetRuntimeString("welcome_back");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out gate);
            }
            return gate;
        }
    }

    /// <summary>
    /// Experiments.PowerupPrompts 1 or 2 selects the matching "powerup_prompts" key; other variants
    /// return "".
    /// </summary>
    public static string PowerupPromptsData
    {
        get
        {
            string runtime = "";
            if (Experiments.PowerupPrompts == 1)
            {
                runtime = RuntimeWrapper.GetRuntimeString("powerup_prompts_var1");
            }
            else if (Experiments.PowerupPrompts == 2)
            {
                runtime = RuntimeWrapper.GetRuntimeString("powerup_prompts_var2");
            }
            return runtime;
        }
    }

    /// <summary>
    /// Key "dlr_mb" is ':'-separated integers; unparseable entries become 0, and an empty key gives
    /// the seven-entry default.
    /// </summary>
    public static List<int> DlrMysteryBoxes
    {
        get
        {
            List<int> mysteryBoxes = new List<int>();
            string value = RuntimeWrapper.GetRuntimeString("dlr_mb");
            if (!string.IsNullOrEmpty(value))
            {
                string[] values = value.Split(':');
                foreach (var boxValue in values)
                {
                    int parsedValue;
                    int.TryParse(boxValue, out parsedValue);
                    mysteryBoxes.Add(parsedValue);
                }
            }
            else
                mysteryBoxes = new List<int> { 0, 0, 1, 0, 0, 0, 2 };
            return mysteryBoxes;
        }
    }

    /// <summary>
    /// Key "pspn_w2e_pwd" is split on ':' into strings that stay unparsed here; the inner '$' pairs
    /// are left to callers.
    /// </summary>
    public static List<string> PspnW2eCloseButtonDelay
    {
        get
        {
            List<string> closeButtonDelay = new List<string>();
            string value = RuntimeWrapper.GetRuntimeString("pspn_w2e_pwd");
            if (!value.Equals(""))
            {
                string[] values = value.Split(':');
                foreach (var delayValue in values)
                    closeButtonDelay.Add(delayValue);
            }
            else
                closeButtonDelay = new List<string> { "4$0", "10$2", "15$3", "4" };
            return closeButtonDelay;
        }
    }

    /// <summary>
    /// Key "events_tc" holds '$'-separated floats. float.Parse throws on bad text and uses the
    /// current culture, and an empty key gives three defaults.
    /// </summary>
    public static List<float> WordStrikeTurnCountMultiplier
    {
        get
        {
            List<float> multipliers = new List<float>();
            string value = RuntimeWrapper.GetRuntimeString("events_tc");
            if (!value.Equals(""))
            {
                string[] values = value.Split(VALUES_DELIM);
                foreach (var multiplier in values)
                    multipliers.Add(float.Parse(multiplier));
            }
            else
                multipliers = new List<float> { 0.6f, 0.7f, 0.9f };
            return multipliers;
        }
    }

    /// <summary>
    /// Key "events_gb_surfacing_diff" with a local default of 5.
    /// </summary>
    public static int EventsSurfacingOnGameBoardMinDays
    {
        get
        {
            int minDays = 5;
            string value = RuntimeWrapper.GetRuntimeString("events_gb_surfacing_diff");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out minDays);
            }
            return minDays;
        }
    }

    /// <summary>
    /// Key "new_theme_popup_count" with a local default of 1.
    /// </summary>
    public static int NewThemePopupCount
    {
        get
        {
            int popupCount = 1;
            string value = RuntimeWrapper.GetRuntimeString("new_theme_popup_count");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out popupCount);
            }
            return popupCount;
        }
    }

    /// <summary>
    /// Experiments.PspnGameOver 1 or 2 selects the matching "pspn_game_over" key; other variants
    /// return "".
    /// </summary>
    public static string PspnGameOverData
    {
        get
        {
            string runtime = "";
            if (Experiments.PspnGameOver == 1)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_game_over_var1");
            }
            else if (Experiments.PspnGameOver == 2)
            {
                runtime = RuntimeWrapper.GetRuntimeString("pspn_game_over_var2");
            }
            return runtime;
        }
    }

    /// <summary>
    /// Key "scammer_word_count" with a local default of 10.
    /// </summary>
    public static int ScammersWordCount
    {
        get
        {
            int wordCount = 10;
            string value = RuntimeWrapper.GetRuntimeString("scammer_word_count");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out wordCount);
            }
            return wordCount;
        }
    }

    /// <summary>
    /// Key "scammer_refresh_interval" with a local default of 20.
    /// </summary>
    public static int ScammersRefreshInterval
    {
        get
        {
            int refreshInterval = 20;
            string value = RuntimeWrapper.GetRuntimeString("scammer_refresh_interval");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out refreshInterval);
            }
            return refreshInterval;
        }
    }

    /// <summary>
    /// Key "adwall_pnp" with a local default of 2.
    /// </summary>
    public static int AdwallPayerStatus
    {
        get
        {
            int payerStatus = 2;
            string value = RuntimeWrapper.GetRuntimeString("adwall_pnp");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out payerStatus);
            }
            return payerStatus;
        }
    }

    /// <summary>
    /// Key "fb_popup_unlock_ttc" with a local default of 15.
    /// </summary>
    public static int FbPopupUnlockTurnCount
    {
        get
        {
            int unlockTurnCount = 15;
            string value = RuntimeWrapper.GetRuntimeString("fb_popup_unlock_ttc");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out unlockTurnCount);
            }
            return unlockTurnCount;
        }
    }

    /// <summary>
    /// Key "smg_surfacing" is "turnCount:delay"; "15:10" gives 15 here and 10 from
    /// SMGSecondSurfacingDelay.
    /// </summary>
    public static int SMGSecondSurfacingTurnCount
    {
        get
        {
            int turnCount = 15;
            string value = RuntimeWrapper.GetRuntimeString("smg_surfacing");
            if (!string.IsNullOrEmpty(value))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[0], out turnCount);
            }
            return turnCount;
        }
    }

    /// <summary>
    /// Second field of "smg_surfacing"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static int SMGSecondSurfacingDelay
    {
        get
        {
            int delay = 10;
            string value = RuntimeWrapper.GetRuntimeString("smg_surfacing");
            if (!string.IsNullOrEmpty(value))
            {
                string[] valArray = value.Split(':');
                int.TryParse(valArray[1], out delay);
            }
            return delay;
        }
    }

    /// <summary>
    /// Raw string under "ad_mini", returned without parsing.
    /// </summary>
    public static string SpellTestRuntimeData
    {
        get => RuntimeWrapper.GetRuntimeString("ad_mini");
    }

    /// <summary>
    /// Experiments.W2eClickRewardVar 1 or 2 picks a key whose ':' fields are returned as strings.
    /// Any other variant, or an empty value, gives the eight-entry default list, whose entries keep
    /// their inner '$' and '&amp;' separators for callers.
    /// </summary>
    public static List<string> PspnW2EClickRewardsVar
    {
        get
        {
            List<string> clickRewards = new List<string>();
            string value = null;
            if (Experiments.W2eClickRewardVar == 1)
            {
                value = RuntimeWrapper.GetRuntimeString("pspn_w2e_click_rewards_var1");
            }
            else if (Experiments.W2eClickRewardVar == 2)
            {
                value = RuntimeWrapper.GetRuntimeString("pspn_w2e_click_rewards_var2");
            }
            if (!string.IsNullOrEmpty(value))
            {
                string[] values = value.Split(':');
                foreach (var rewardValue in values)
                    clickRewards.Add(rewardValue);
            }
            else
                clickRewards = new List<string> { "3", "2000", "2", "21", "3", "0$5$10$15&1$0$1$0", "7200", "0$5$10$15&100$150$200$100" };
            return clickRewards;
        }
    }

    /// <summary>
    /// Key "ppc_2" has one ':' segment per Experiments.IapPricing value, and here the variant is
    /// used as a 0-based index, unlike the 1-based variant lookups elsewhere.
    /// "150#120#100:200#150#120" with IapPricing 1 gives [200, 150, 120]. Unparseable prices become
    /// 0.
    /// </summary>
    public static List<int> PowerupPrices
    {
        get
        {
            List<int> prices = new List<int>();
            string value = RuntimeWrapper.GetRuntimeString("ppc_2");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                string[] priceValues = valArray[Experiments.IapPricing].Split(FIELD_DELIM);
                foreach (var priceValue in priceValues)
                {
                    int price;
                    int.TryParse(priceValue, out price);
                    prices.Add(price);
                }
            }
            else
                return new List<int> { 150, 120, 100 };
            return prices;
        }
    }

    /// <summary>
    /// NextGameAutoPopup 1 or 2 picks a key; any other variant returns the six-entry default. A
    /// selected key that is empty returns an empty list, not the default.
    /// </summary>
    public static List<int> NewNextGamePanelRuntimes
    {
        get
        {
            string value = "";
            List<int> panelRuntimes = new List<int>();
            if (Experiments.NextGameAutoPopup == 1)
            {
                value = RuntimeWrapper.GetRuntimeString("new_nextgamepanel_surfacing");
            }
            else if (Experiments.NextGameAutoPopup == 2)
            {
                value = RuntimeWrapper.GetRuntimeString("new_nextgamepanel_surfacing_var2");
            }
            else
            {
                return new List<int> { 2, 3, 30, 10, 8, 5 };
            }
            if (!string.IsNullOrEmpty(value))
            {
                string[] values = value.Split(':');
                foreach (var runtimeValue in values)
                {
                    int parsedValue;
                    int.TryParse(runtimeValue, out parsedValue);
                    panelRuntimes.Add(parsedValue);
                }
            }
            return panelRuntimes;
        }
    }

    /// <summary>
    /// Key "how_to_play" with a local default of 1.
    /// </summary>
    public static int HowToPlayV4Flow
    {
        get
        {
            int flow = 1;
            string value = RuntimeWrapper.GetRuntimeString("how_to_play");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out flow);
            }
            return flow;
        }
    }

    /// <summary>
    /// Key "pick_opponent" with a local default of 1.
    /// </summary>
    public static int PickOpponent
    {
        get
        {
            int pickOpponent = 1;
            string value = RuntimeWrapper.GetRuntimeString("pick_opponent");
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out pickOpponent);
            }
            return pickOpponent;
        }
    }

    /// <summary>
    /// Key "xmas_theme_surfacing" is "home:store". Any first field other than "0" shows the banner,
    /// so "2" or "yes" count as on; an empty key gives false.
    /// </summary>
    public static bool ShowChristmasBannerInHomeScreen
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("xmas_theme_surfacing");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                return valArray[0] != "0";
            }
            return false;
        }
    }

    /// <summary>
    /// Second field of "xmas_theme_surfacing"; a value without ':' throws IndexOutOfRangeException.
    /// </summary>
    public static bool ShowChristmasBannerInStoreScreen
    {
        get
        {
            string value = RuntimeWrapper.GetRuntimeString("xmas_theme_surfacing");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                return valArray[1] != "0";
            }
            return false;
        }
    }

    /// <summary>
    /// Key "xmas_theme_free" holds three ':'-separated longs; this reads the first, with 0 when the
    /// key is empty or the field does not parse.
    /// </summary>
    public static long ChristmasThemeFreeStartTime
    {
        get
        {
            long startTime = 0;
            string value = RuntimeWrapper.GetRuntimeString("xmas_theme_free");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                long.TryParse(valArray[0], out startTime);
            }
            return startTime;
        }
    }

    /// <summary>
    /// Second long of "xmas_theme_free".
    /// </summary>
    public static long ChristmasThemeFreeEndTime
    {
        get
        {
            long endTime = 0;
            string value = RuntimeWrapper.GetRuntimeString("xmas_theme_free");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                long.TryParse(valArray[1], out endTime);
            }
            return endTime;
        }
    }

    /// <summary>
    /// Third long of "xmas_theme_free"; fewer fields throws IndexOutOfRangeException.
    /// </summary>
    public static long ChristmasThemeFirstJan
    {
        get
        {
            long firstJan = 0;
            string value = RuntimeWrapper.GetRuntimeString("xmas_theme_free");
            if (!value.Equals(""))
            {
                string[] valArray = value.Split(':');
                long.TryParse(valArray[2], out firstJan);
            }
            return firstJan;
        }
    }

    /// <summary>
    /// Experiments.PlayerLevelProgression 1 or 2 selects the "_A" or "_B" key; other variants
    /// return "".
    /// </summary>
    public static string PlayerLevelProgression
    {
        get
        {
            string runtime = "";
            if (Experiments.PlayerLevelProgression == 1)
            {
                runtime = RuntimeWrapper.GetRuntimeString("player_level_progression_A");
            }
            else if (Experiments.PlayerLevelProgression == 2)
            {
                runtime = RuntimeWrapper.GetRuntimeString("player_level_progression_B");
            }
            return runtime;
        }
    }

    /// <summary>
    /// Raw string under "level_progression_in_game_notif", returned without parsing.
    /// </summary>
    public static string PlayerLevelProgressionInGameNotif
    {
        get
        {
            string runtime = RuntimeWrapper.GetRuntimeString("level_progression_in_game_notif");
            return runtime;
        }
    }

    #endregion
}
