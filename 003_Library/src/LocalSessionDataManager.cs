/*
 * Keeps per-user flags, counters, timestamps and small collections for this device in static
 * fields, and stores them as one JSON object in a local file. LoadLocalData reads each short key
 * back into its field and falls back to a default when a key, or the whole file, is missing. It
 * then applies chat unmute expiry and the returning-player check. Most setters and update methods
 * change a field and raise dirtyBit. SaveLocalData writes the whole object only while that flag is
 * set. Until LoadLocalData runs, every field holds its initializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocalSessionDataManager
{
    #region LOCAL_SESSION_VARS
    /// <summary>
    /// Nearly every mutator raises this flag, and both LoadLocalData and SaveLocalData clear it. It
    /// alone decides whether SaveLocalData writes the file, so a change made without raising it is
    /// saved only when some other change raises it.
    /// </summary>
    public static bool dirtyBit = false;
    /// <summary>
    /// Both Util.LoadTextFromFile and Util.WriteTextToFile use this name. Changing it makes the
    /// next load find nothing, so fields fall back to their defaults.
    /// </summary>
    private const string FILENAME = "localSession.dat";
    private const string CHRISTMAS_POPUP_SEEN_KEY = "cps";
    /// <summary>
    /// ChatStatusNotUpdated checks player IDs against this set. It is stored as one comma-joined
    /// string, so an ID containing a comma would split into two entries on reload.
    /// </summary>
    private static HashSet<string> chatStatusForPlayers = new HashSet<string>();// masters who have chat status updated for player

    // one time use from one time widget shown to user
    // Each playerID is added once and we add the player ID if we don't have it in list
    // if we have the player ID we clear the not chat mute notification that user sees
    // for future when we deal with more variations we can make it dictionary
    // key as playerrid and value as the variation type they need to experience
    public static HashSet<string> chatVar2PlayerIds = new HashSet<string>();
    /// <summary>
    /// Maps a player ID to the PSUtil timestamp when that player's chat status was last updated.
    /// CleanupForChatMuteAfterXHours converts hours to seconds before comparing against these
    /// values. An entry older than the mute window lets the cleanup allow chat with that player
    /// again.
    /// </summary>
    private static Dictionary<string, long> chatStatusWithTimestamp = new Dictionary<string, long>();

    // stores the games for whom GO prompt has already been shown
    private static HashSet<string> gameOverPromtShownForGame = new HashSet<string>();

    // Stores the time after which a popup could popup after a random game
    private static long lastPopupSeenAt = 0;

    /// <summary>
    /// Click threshold for the random invite popup. It starts at 3, UpdateRandomInviteClickCooldown
    /// scales it, and it is capped at 10.
    /// </summary>
    private static long reqdRandomOpponentCLicks = 3;
    /// <summary>
    /// Clicks counted since the popup last showed; reset to 0 whenever CanShowRandomInvitePopup
    /// returns true.
    /// </summary>
    private static long currRandomOpponentCLicks = 0;

    public static bool fromRandomInvite = false;

    /// <summary>
    /// Holds ChristmasThemePopupType names as strings, so a renamed enum member no longer matches
    /// entries already saved.
    /// </summary>
    private static HashSet<string> christmasPopupSeen = new HashSet<string>();
    private static bool christmasThemeFreeClaimed = false;
    private static bool storeXmasBannerSeen = false; // added for Xmas store banner to not resurface in session

    // Interstitial Experiment
    private static int newUserAdsFlag = -1;
    /// <summary>
    /// Lowercased attribution network name. An empty string means not fetched yet, so
    /// CheckAndSetAdjustTrackerNetwork tries again on each call.
    /// </summary>
    private static string adjustTrackerNetwork = "";
    /// <summary>
    /// Both cooldown dictionaries are built lazily from two parallel Runtime lists. Neither is
    /// persisted, so each session rebuilds them on first use.
    /// </summary>
    private static Dictionary<string, int> interstitialTurnCooldowns = new Dictionary<string, int>();
    private static Dictionary<string, int> interstitialTimeCooldowns = new Dictionary<string, int>();

    // NoAdsInvitePopup Cooldown
    private static long cooldownInDays = 2;
    /// <summary>
    /// CanShowNoAdsInvitePopup compares this count against Runtime.AdCountToShowPopup. Callers
    /// change it through the property; this class never resets it on its own.
    /// </summary>
    private static long adCountSinceLastNoAdsInvitePopup = 0;
    /// <summary>
    /// DauDays number on which the no-ads popup was last seen. 0 means never, which lets the popup
    /// show without waiting for the cooldown.
    /// </summary>
    private static long lastSeenNoAdsOnInvitePopupDayNo = 0;
    private static bool inviteSentForAdFreeDays = false;
    /// <summary>
    /// Saved by name and read back with Enum.TryParse. Renaming a member makes a stored value fail
    /// to parse, and the state falls back to None.
    /// </summary>
    public enum PspnBannerState
    {
        None,
        Active,
        InCooldown
    }
    // State, END TS for PSPN Promo Banner
    private static long bannerCurrStateEndTimestamp = 0;
    private static PspnBannerState bannerState = PspnBannerState.None;

    // Stores last view time to show New Toaster
    private static long lastToasterPopupViewDayEndTs = 0;
    
    /// <summary>
    /// Exposed as LastEventIdTryNowPopUpShownFor. Like the cooldown below, it is loaded only when
    /// its key exists.
    /// </summary>
    private static long eventIdTryNowPopUp  = 0;
    private static long tryNowEventCooldownTime = 0;

    /// <summary>
    /// Read back from its JSON text with Int32.TryParse, so a stored value that fails to parse
    /// becomes 0.
    /// </summary>
    private static int defaultTileRackToggle = 1;

    private static bool seenEventRewardTooltip = false;
    
    private static long bonusTileMovesPlayed = 0;

    private static long questCenterViewCount = 0;  // we are tracking it only for logging additional info for the event
    private static long lastDayOfQuestCenterView = 0;  // last day when quest center was viewed
    private static long noTileDragMovementTime = 0;  // Timestamp (DAU Day No.)

    /// <summary>
    /// Counts scam-list words seen in chat, keyed by lowercased word. CheckAndRefreshScammersDict
    /// clears it every Runtime.ScammersRefreshInterval days, and CheckIfScammer clears it when it
    /// flags the user.
    /// </summary>
    private static Dictionary<string, int> scammerWordsFrequency = new Dictionary<string, int>();
    private static bool oldMessagesCheckedForScammer = false;
    /// <summary>
    /// CheckAndRefreshScammersDict replaces -1 with the current day on first use, without clearing
    /// the counts.
    /// </summary>
    private static long scammerLastRefreshDauDay = -1;  //stores the last day when we refreshed the dict

    private static long yourMoveQuestPanelViews = 0;  // we are tracking how many times the banner in yourmove panel
    private static string yourMoveQuestPanelLastView = "";  // track last view time of banner in yourmove panel

    /// <summary>
    /// Public and edited in place. YourMoveXpromoPanelClicked and RemoveDataForYourMoveXpromo
    /// change it, with each entry keyed by the game ID string and holding questId and reward.
    /// </summary>
    public static JSONObject yMQXpromoGameClicks = new JSONObject();  // we are tracking which game we opened
    // { "gameid"(key):  {questId:dauDay, reward:value}, "ludo": {"compl1_1234" : 123456789}}

    private static bool covidCharityDonateButtonTapped = false;  // cam promise donate 1 meal
    private static long lastCharityPopupShownTimeStamp;
    private static int charityPopupShownCounter;
    private static long lastPowerupUsedDauDay = 0;

    private const string KEY_RUX_FLOWS_ENABLED = "ruxf";
    private const string KEY_MOVES_PLAYED_BY_RETURNING_PLAYER = "mprp";
    private const string KEY_RUX_GAME_CREATED = "rgc";
    private static bool ruxFlowsEnabled = false;  // Flag which decides whether RUX flows are enabled or not
    private static int movesPlayedByReturningPlayer = 0;  // number of moves made by returning user
    private static bool ruxGameCreated = false;  // if any game has been created by returning user, we would need to follow RUX flows
    private static long iapPackagePurchaseTime = 0;

    /// <summary>
    /// -1 until a value is set or loaded.
    /// </summary>
    private static int lastPowerUpUsed = -1;
    /// <summary>
    /// -1 is a sentinel. LoadLocalData and the RewardedVideoLastSeenAt getter both replace it with
    /// the previous DauDays day.
    /// </summary>
    private static long rewardedVideoLastSeenAt = -1;
    /// <summary>
    /// Saved joined with the [*] separator rather than a comma. Duplicates are kept, because
    /// UpdateIapPurchaseId appends without checking.
    /// </summary>
    private static List<string> iapPackagesPurchasedList = new List<string>();
    private static bool iapPackageBoughtFromBubble = false;

    private static long gameCompleteCountSinceLastXpromoView = 0;
    /// <summary>
    /// -1 never equals a real day count, so the first UpdateDataAfterGameOverXpromoView starts the
    /// same-day count at 1.
    /// </summary>
    private static long gameOverXpromoLastSurfacingDay = -1;
    private static long gameOverXpromoSameDaySurfacingCount = 0;
    /// <summary>
    /// Same shape as yMQXpromoGameClicks: a game ID string mapped to an object holding questId and
    /// reward.
    /// </summary>
    private static JSONObject gameOverXpromoGameClicks = new JSONObject();

    /// <summary>
    /// CheckIfUserEligibleForSpecialFeedback sets this counter and the other ftue counters below to
    /// -1 for users past day five.
    /// </summary>
    private static int ftueInvalidPromptShowCount = 0;
    private static int ftueDisconnectedTilesPromptShowCount = 0;
    private static int ftueHintWordPromptShowCount = 0;
    private static int ftueTilesNotInStraightLine = 0;
    private static bool hasExploredChatFeature = false;
    private static int ftueWaitForYourTurn = 0;
    /// <summary>
    /// LoadLocalData sets 1 when a file exists without this key. The initializer 0 stays only when
    /// no file exists at all.
    /// </summary>
    private static int newThemePopupCount = 0;
    private static long smgPopupViews = 0;

    #endregion

    #region COMMON_FUNCTIONS
    /// <summary>
    /// Reads the file and parses each known key into its field. For many keys a missing entry
    /// resets the field to a default; the rest keep their current value. When the file is empty or
    /// absent, only the chat, popup, cooldown, Christmas, banner, bonus-tile and scammer fields are
    /// reset. Both paths then run chat unmute expiry and the returning-player check before clearing
    /// dirtyBit.
    /// </summary>
    public static void LoadLocalData()
    {
        string data = Util.LoadTextFromFile(FILENAME, true);

        if (!string.IsNullOrEmpty(data))
        {
            JSONObject jsonObject = new JSONObject(data);

            if (jsonObject.HasField("csfp"))
            {
                // Sets are stored as one comma-joined string and rebuilt by splitting on commas.
                // Repeated IDs collapse into one entry in the HashSet.
                chatStatusForPlayers = new HashSet<string>(PSUtil.ConvertStringToStringList(jsonObject.GetField("csfp").str, ","));
            }
            else
            {
                chatStatusForPlayers = new HashSet<string>();
            }

            if (jsonObject.HasField("cvpi"))
            {
                chatVar2PlayerIds = new HashSet<string>(PSUtil.ConvertStringToStringList(jsonObject.GetField("cvpi").str, ","));
            }
            else
            {
                chatVar2PlayerIds = new HashSet<string>();
            }

            if (jsonObject.HasField("cswts"))
            {
                // Stored as text with "[:]" between key and value and "[*]" between pairs,
                // matching ConvertAnyDictToString in SaveLocalData.
                chatStatusWithTimestamp = new Dictionary<string, long>(PSUtil.ConvertStringToLongValDictionary(jsonObject.GetField("cswts").str, "[:]", "[*]"));
            }
            else
            {
                chatStatusWithTimestamp = new Dictionary<string, long>();
            }

            if (jsonObject.HasField("gopsg"))
            {
                gameOverPromtShownForGame = new HashSet<string>(PSUtil.ConvertStringToStringList(jsonObject.GetField("gopsg").str, ","));
            }
            else
            {
                gameOverPromtShownForGame = new HashSet<string>();
            }

            if (jsonObject.HasField("lpsa"))
            {
                lastPopupSeenAt = jsonObject.GetField("lpsa").i;
            }
            else
            {
                lastPopupSeenAt = 0;
            }

            if (jsonObject.HasField("rroc"))
            {
                reqdRandomOpponentCLicks = jsonObject.GetField("rroc").i;
            }
            else
            {
                // Same default as the field initializer: three clicks before the random invite
                // popup.
                reqdRandomOpponentCLicks = 3;
            }

            if (jsonObject.HasField("croc"))
            {
                currRandomOpponentCLicks = jsonObject.GetField("croc").i;
            }
            else
            {
                currRandomOpponentCLicks = 0;
            }

            if (jsonObject.HasField(CHRISTMAS_POPUP_SEEN_KEY))
            {
                christmasPopupSeen = new HashSet<string>(PSUtil.ConvertStringToStringList(jsonObject.GetField(CHRISTMAS_POPUP_SEEN_KEY).str, ","));
            }
            else
            {
                christmasPopupSeen = new HashSet<string>();
            }

            if (jsonObject.HasField("ctfc"))
            {
                christmasThemeFreeClaimed = jsonObject.GetField("ctfc").b;
            }
            else
            {
                christmasThemeFreeClaimed = false;
            }

            if (jsonObject.HasField("sxbs"))
            {
                storeXmasBannerSeen = jsonObject.GetField("sxbs").b;
            }
            else
            {
                storeXmasBannerSeen = false;
            }

            // There is no else branch, so when the key is missing the flag keeps its current
            // value, which is -1 on a fresh start. The value is saved as a string and converted
            // back with Convert.ToInt32, which throws on non-numeric text.
            if (jsonObject.HasField("newad"))
            {
                newUserAdsFlag = Convert.ToInt32(jsonObject.GetField("newad").str);
            }

            if (jsonObject.HasField("att"))
            {
                adjustTrackerNetwork = jsonObject.GetField("att").str;
            }

            if (jsonObject.HasField("cid"))
            {
                cooldownInDays = jsonObject.GetField("cid").i;
            }
            else
            {
                // A missing key gives a three-day cooldown.
                cooldownInDays = 3;
            }

            if (jsonObject.HasField("acslp"))
            {
                adCountSinceLastNoAdsInvitePopup = jsonObject.GetField("acslp").i;
            }
            else
            {
                adCountSinceLastNoAdsInvitePopup = 0;
            }

            if (jsonObject.HasField("lsnapd"))
            {
                lastSeenNoAdsOnInvitePopupDayNo = jsonObject.GetField("lsnapd").i;
            }
            else
            {
                lastSeenNoAdsOnInvitePopupDayNo = 0;
            }

            if (jsonObject.HasField("isfafd"))
            {
                inviteSentForAdFreeDays = jsonObject.GetField("isfafd").b;
            }
            else
            {
                inviteSentForAdFreeDays = false;
            }

            if (jsonObject.HasField("bcset"))
            {
                bannerCurrStateEndTimestamp = jsonObject.GetField("bcset").i;
            }
            if (jsonObject.HasField("bs"))
            {
                // If the stored name matches no PspnBannerState member, TryParse leaves
                // bannerState at None.
                Enum.TryParse(jsonObject.GetField("bs").str, out bannerState);
            }

            // stores DAU DAY End time
            if (jsonObject.HasField("ltpvdet"))
            {
                lastToasterPopupViewDayEndTs = jsonObject.GetField("ltpvdet").i;
            }
            
            if (jsonObject.HasField("eitnp")) {
                eventIdTryNowPopUp = jsonObject.GetField("eitnp").i;
            }

            if (jsonObject.HasField("tnect")) {
                tryNowEventCooldownTime = jsonObject.GetField("tnect").i;
            }

            if (jsonObject.HasField("sertt"))
            {
                seenEventRewardTooltip = jsonObject.GetField("sertt").b;
            }
            else
            {
                seenEventRewardTooltip = false;
            }

            if (jsonObject.HasField("btmp"))
            {
                bonusTileMovesPlayed = jsonObject.GetField("btmp").i;
            }

            if (jsonObject.HasField("qcvc"))
            {
                questCenterViewCount = jsonObject.GetField("qcvc").i;
            }

            if (jsonObject.HasField("ldoqcv"))
            {
                lastDayOfQuestCenterView = jsonObject.GetField("ldoqcv").i;
            }

            if (jsonObject.HasField("ntdmt"))
            {
                noTileDragMovementTime = jsonObject.GetField("ntdmt").i;
            }
            
            if(jsonObject.HasField("dlrd")){
                // The daily login rewards manager parses its own fields from this same object.
                // SaveLocalData lets it add them back, so both sides must agree on the keys.
                DailyLoginRewardsManager.Instance.ParseDataFromJson(jsonObject);
            }
            
            if (jsonObject.HasField("swf"))
            {
                // Same "[:]" and "[*]" text format as the chat timestamps, with int values.
                scammerWordsFrequency = new Dictionary<string, int>(PSUtil.ConvertStringToIntValDictionary(jsonObject.GetField("swf").str, "[:]", "[*]"));
            }
            else
            {
                scammerWordsFrequency = new Dictionary<string, int>();
            }

            if (jsonObject.HasField("omcfs"))
            {
                oldMessagesCheckedForScammer = jsonObject.GetField("omcfs").b;
            }
            else
            {
                oldMessagesCheckedForScammer = false;
            }

            if (jsonObject.HasField("slrdd"))
            {
                scammerLastRefreshDauDay = jsonObject.GetField("slrdd").i;
            }

            if (jsonObject.HasField("ymqpv"))
            {
                yourMoveQuestPanelViews = jsonObject.GetField("ymqpv").i;
            }

            if (jsonObject.HasField("ymqplv"))
            {
                yourMoveQuestPanelLastView = jsonObject.GetField("ymqplv").str;
            }

            if (jsonObject.HasField("xgc"))
            {
                // Kept as a nested JSON object rather than a joined string, so its structure
                // survives the round trip.
                yMQXpromoGameClicks = jsonObject.GetField("xgc");
            }

            if (jsonObject.HasField("dtrt"))
            {
                // Parsed from the value's JSON text with TryParse; a failed parse leaves the field
                // at 0.
                Int32.TryParse(jsonObject.GetField("dtrt").ToString(), out defaultTileRackToggle);
            }

            if (jsonObject.HasField("ccdnbt")) {
                covidCharityDonateButtonTapped = jsonObject.GetField("ccdnbt").b;
            }
            else {
                covidCharityDonateButtonTapped = false;
            }

            if (jsonObject.HasField("lcpst"))
            {
                lastCharityPopupShownTimeStamp = jsonObject.GetField("lcpst").i;
            } else
            {
                lastCharityPopupShownTimeStamp = 0;
            }

            if (jsonObject.HasField("cpsc"))
            {
                Int32.TryParse(jsonObject.GetField("cpsc").ToString(), out charityPopupShownCounter);
            } else
            {
                charityPopupShownCounter = 0;
            }

            if (jsonObject.HasField("ippt"))
            {
                iapPackagePurchaseTime = jsonObject.GetField("ippt").i;
            }

            if (jsonObject.HasField("lpuu"))
            {
                // Stored as a long and narrowed with Convert.ToInt32, which throws
                // OverflowException outside int range.
                lastPowerUpUsed = Convert.ToInt32(jsonObject.GetField("lpuu").i);
            }

            if (jsonObject.HasField("rvlsa"))
            {
                rewardedVideoLastSeenAt = jsonObject.GetField("rvlsa").i;
                // A stored -1 is replaced with the previous DauDays day, so day 20 gives 19.
                if (rewardedVideoLastSeenAt == -1)
                {
                    rewardedVideoLastSeenAt = Game.DauDays - 1;
                    dirtyBit = true;
                }
            }
            else
            {
                // Same fallback when the key is missing: DauDays 20 stores 19.
                rewardedVideoLastSeenAt = Game.DauDays - 1;
            }

            if (jsonObject.HasField("ippl"))
            {
                // Split on "[*]", matching the separator SaveLocalData uses for this list.
                iapPackagesPurchasedList = PSUtil.ConvertStringToStringList(jsonObject.GetField("ippl").str, "[*]");
            }

            if (jsonObject.HasField("ipbfb"))
            {
                iapPackageBoughtFromBubble = jsonObject.GetField("ipbfb").b;
            }

            if (jsonObject.HasField(KEY_RUX_FLOWS_ENABLED))
            {
                ruxFlowsEnabled = jsonObject.GetField(KEY_RUX_FLOWS_ENABLED).b;
            }
            else
            {
                ruxFlowsEnabled = false;
            }

            if (jsonObject.HasField(KEY_MOVES_PLAYED_BY_RETURNING_PLAYER))
            {
                Int32.TryParse(jsonObject.GetField(KEY_MOVES_PLAYED_BY_RETURNING_PLAYER).ToString(),out movesPlayedByReturningPlayer);
            }
            else
            {
                movesPlayedByReturningPlayer = 0;
            }

            if (jsonObject.HasField(KEY_RUX_GAME_CREATED))
            {
                ruxGameCreated = jsonObject.GetField(KEY_RUX_GAME_CREATED).b;
            }
            else
            {
                ruxGameCreated = false;
            }

            if (jsonObject.HasField("lpudd"))
            {
                lastPowerupUsedDauDay = jsonObject.GetField("lpudd").i;
            }

            if (jsonObject.HasField("fipsc"))
            {
                Int32.TryParse(jsonObject.GetField("fipsc").ToString(), out ftueInvalidPromptShowCount);
            }

            if (jsonObject.HasField("fdtpsc"))
            {
                Int32.TryParse(jsonObject.GetField("fdtpsc").ToString(), out ftueDisconnectedTilesPromptShowCount);
            }

            if (jsonObject.HasField("fhwpsc"))
            {
                Int32.TryParse(jsonObject.GetField("fhwpsc").ToString(), out ftueHintWordPromptShowCount);
            }

            if (jsonObject.HasField("ftnisl"))
            {
                Int32.TryParse(jsonObject.GetField("ftnisl").ToString(), out ftueTilesNotInStraightLine);
            }

            if (jsonObject.HasField("hecf")) {
                hasExploredChatFeature = jsonObject.GetField("hecf").b;
            }

			if (jsonObject.HasField("fwfyt"))
            {
                Int32.TryParse(jsonObject.GetField("fwfyt").ToString(), out ftueWaitForYourTurn);
            }

            if (jsonObject.HasField("ntpc"))
            {
                Int32.TryParse(jsonObject.GetField("ntpc").ToString(), out newThemePopupCount);
            }
            else
            {
                newThemePopupCount = 1; // default by modal implementation
            }

            if (jsonObject.HasField("gccslxv"))
            {
                gameCompleteCountSinceLastXpromoView = jsonObject.GetField("gccslxv").i;
            }

            if (jsonObject.HasField("gxlsd"))
            {
                gameOverXpromoLastSurfacingDay = jsonObject.GetField("gxlsd").i;
            }

            if (jsonObject.HasField("gxsdsc"))
            {
                gameOverXpromoSameDaySurfacingCount = jsonObject.GetField("gxsdsc").i;
            }

            if (jsonObject.HasField("goxgc"))
            {
                gameOverXpromoGameClicks = jsonObject.GetField("goxgc");
            }

            if (jsonObject.HasField("spv"))
            {
                smgPopupViews = jsonObject.GetField("spv").i;
            }

            if (jsonObject.HasField("nov"))
            {
                // The next-game panel counters loaded below are public fields, not properties, so
                // writing to them does not raise dirtyBit.
                NoOfViews = (int)jsonObject.GetField("nov").i;
            }
            if (jsonObject.HasField("ipe"))
            {
                // -1 means undecided, 1 enabled and 0 disabled, as set in
                // CheckAndEnableIapPricing.
                iapPricingEnabled = jsonObject.GetField("ipe").i;
            }
			if (jsonObject.HasField("pics"))
            {
                PICardShown = (int)jsonObject.GetField("pics").i;
            }
            if (jsonObject.HasField("novonp"))
            {
                NoOfViewsOnPIC = (int)jsonObject.GetField("novonp").i;
            }
            if (jsonObject.HasField("vp"))
            {
                ViewsPenalty = (int)jsonObject.GetField("vp").i;
            }
            if (jsonObject.HasField("dbs"))
            {
                DialogBoxShown = (int)jsonObject.GetField("dbs").i;
            }

            if (jsonObject.HasField("wsorcs"))
            {
                WordStrikeOrRandomCardShown = (int)jsonObject.GetField("wsorcs").i;
            }

            if (jsonObject.HasField("novowsor"))
            {
                NoOfViewsOnWordStrikeOrRandom = (int)jsonObject.GetField("novowsor").i;
            }

            if (jsonObject.HasField("wscs"))
            {
                WordStrikeCardShown = (int)jsonObject.GetField("wscs").i;
            }

            if (jsonObject.HasField("novws"))
            {
                NoOfViewsOnWS = (int)jsonObject.GetField("novws").i;
            }
            if (jsonObject.HasField("lbiap"))
            {
                lbIntroAutoPopup = jsonObject.GetField("lbiap").b;
            }

            if (jsonObject.HasField("w2esc"))
            {
                w2ESeenCount = (int)jsonObject.GetField("w2esc").i;
            }

            if (jsonObject.HasField("awlsa"))
            {
                adWallLastSeenAt = jsonObject.GetField("awlsa").i;
            }
        }
        else
        {
            // Only the fields listed here are reset. Every other field keeps its in-memory value,
            // which on first launch is its initializer.
            chatStatusForPlayers = new HashSet<string>();
            chatVar2PlayerIds = new HashSet<string>();
            chatStatusWithTimestamp = new Dictionary<string, long>();
            gameOverPromtShownForGame = new HashSet<string>();
            lastPopupSeenAt = 0;
            reqdRandomOpponentCLicks = 3;
            currRandomOpponentCLicks = 0;
            cooldownInDays = 3;
            adCountSinceLastNoAdsInvitePopup = 0;
            lastSeenNoAdsOnInvitePopupDayNo = 0;
            inviteSentForAdFreeDays = false;
            christmasPopupSeen = new HashSet<string>();
            christmasThemeFreeClaimed = false;
            storeXmasBannerSeen = false;
            bannerCurrStateEndTimestamp = 0;
            bannerState = PspnBannerState.None;
            bonusTileMovesPlayed = 0;
            scammerWordsFrequency = new Dictionary<string, int>();
            oldMessagesCheckedForScammer = false;
        }
        // Runs on both paths, so a mute window that expired while the app was closed takes effect
        // at load.
        CleanupForChatMuteAfterXHours();
        // Its changes go through property setters that raise dirtyBit.
        CheckAndSetRUXParameters();
        // Cleared last, so nothing the load itself changed counts as pending. The next write waits
        // for a later change.
        dirtyBit = false;
    }

    /// <summary>
    /// Returns at once unless dirtyBit is set. Otherwise it serializes every field into a new JSON
    /// object and overwrites the whole file.
    /// </summary>
    public static void SaveLocalData()
    {
        if (dirtyBit == false)
        {
            return;
        }
        // Cleared before the object is built. Each save writes every field, not just the changed
        // ones.
        dirtyBit = false;
        JSONObject jsonObject = new JSONObject();

        jsonObject.AddField("csfp", PSUtil.ConvertStringListToString(chatStatusForPlayers.ToList(), ","));
        jsonObject.AddField("cvpi", PSUtil.ConvertStringListToString(chatVar2PlayerIds.ToList(), ","));
        // Must use the same "[:]" and "[*]" separators that LoadLocalData splits on.
        jsonObject.AddField("cswts", PSUtil.ConvertAnyDictToString<string, long>(chatStatusWithTimestamp, "[:]", "[*]"));
        jsonObject.AddField("gopsg", PSUtil.ConvertStringListToString(gameOverPromtShownForGame.ToList(), ","));
        jsonObject.AddField("lpsa", lastPopupSeenAt);
        jsonObject.AddField("rroc", reqdRandomOpponentCLicks);
        jsonObject.AddField("croc", currRandomOpponentCLicks);
        jsonObject.AddField(CHRISTMAS_POPUP_SEEN_KEY, PSUtil.ConvertStringListToString(christmasPopupSeen.ToList(), ","));
        jsonObject.AddField("ctfc", christmasThemeFreeClaimed);
        jsonObject.AddField("sxbs", storeXmasBannerSeen);
        jsonObject.AddField("newad", newUserAdsFlag.ToString());
        jsonObject.AddField("att", adjustTrackerNetwork);
        jsonObject.AddField("bcset", bannerCurrStateEndTimestamp);
        jsonObject.AddField("bs", bannerState.ToString());
        // Reassigned because AddFieldsInJson returns the object to keep building on.
        jsonObject = DailyLoginRewardsManager.Instance.AddFieldsInJson(jsonObject);
        jsonObject.AddField("btmp", bonusTileMovesPlayed);
        jsonObject.AddField("cid", cooldownInDays);
        jsonObject.AddField("acslp", adCountSinceLastNoAdsInvitePopup);
        jsonObject.AddField("lsnapd", lastSeenNoAdsOnInvitePopupDayNo);
        jsonObject.AddField("isfafd", inviteSentForAdFreeDays);
        jsonObject.AddField("ltpvdet", lastToasterPopupViewDayEndTs);
        jsonObject.AddField("eitnp", eventIdTryNowPopUp);
        jsonObject.AddField("tnect", tryNowEventCooldownTime);
        jsonObject.AddField("sertt", seenEventRewardTooltip);
        jsonObject.AddField("qcvc", questCenterViewCount);
        jsonObject.AddField("ldoqcv", lastDayOfQuestCenterView);
        jsonObject.AddField("ntdmt", noTileDragMovementTime);
        jsonObject.AddField("dtrt", defaultTileRackToggle);
        jsonObject.AddField("swf", PSUtil.ConvertAnyDictToString<string, int>(scammerWordsFrequency, "[:]", "[*]"));
        jsonObject.AddField("omcfs", oldMessagesCheckedForScammer);
        jsonObject.AddField("slrdd", scammerLastRefreshDauDay);
        jsonObject.AddField("ymqpv", yourMoveQuestPanelViews);
        jsonObject.AddField("ymqplv", yourMoveQuestPanelLastView);
        jsonObject.AddField("xgc", yMQXpromoGameClicks);
        jsonObject.AddField("ccdnbt", covidCharityDonateButtonTapped);
        jsonObject.AddField("lcpst", lastCharityPopupShownTimeStamp);
        jsonObject.AddField("cpsc", charityPopupShownCounter);
        jsonObject.AddField(KEY_RUX_FLOWS_ENABLED, ruxFlowsEnabled);
        jsonObject.AddField(KEY_MOVES_PLAYED_BY_RETURNING_PLAYER, movesPlayedByReturningPlayer);
        jsonObject.AddField(KEY_RUX_GAME_CREATED, ruxGameCreated);
        jsonObject.AddField("lpudd", lastPowerupUsedDauDay);
        jsonObject.AddField("ippt", iapPackagePurchaseTime);
        jsonObject.AddField("lpuu", lastPowerUpUsed);
        jsonObject.AddField("rvlsa", rewardedVideoLastSeenAt);
        jsonObject.AddField("ipbfb", iapPackageBoughtFromBubble);
        // Uses the "[*]" separator, which LoadLocalData splits on for this list.
        jsonObject.AddField("ippl", PSUtil.ConvertStringListToString(iapPackagesPurchasedList, "[*]"));
        jsonObject.AddField("fipsc", ftueInvalidPromptShowCount);
        jsonObject.AddField("fdtpsc", ftueDisconnectedTilesPromptShowCount);
        jsonObject.AddField("fhwpsc", ftueHintWordPromptShowCount);
        jsonObject.AddField("ftnisl", ftueTilesNotInStraightLine);
        jsonObject.AddField("hecf", hasExploredChatFeature);
        jsonObject.AddField("fwfyt", ftueWaitForYourTurn);
        jsonObject.AddField("ntpc", newThemePopupCount);
        jsonObject.AddField("gccslxv", gameCompleteCountSinceLastXpromoView);
        jsonObject.AddField("gxlsd", gameOverXpromoLastSurfacingDay);
        jsonObject.AddField("gxsdsc", gameOverXpromoSameDaySurfacingCount);
        jsonObject.AddField("goxgc", gameOverXpromoGameClicks);
        jsonObject.AddField("spv", smgPopupViews);
        // These public counters are written on every save, but a save happens only when some other
        // change has raised dirtyBit.
        jsonObject.AddField("nov", NoOfViews);
        jsonObject.AddField("pics", PICardShown);
        jsonObject.AddField("novonp", NoOfViewsOnPIC);
        jsonObject.AddField("vp", ViewsPenalty);
        jsonObject.AddField("dbs", DialogBoxShown);
        jsonObject.AddField("novowsor", NoOfViewsOnWordStrikeOrRandom);
        jsonObject.AddField("wsorcs", WordStrikeOrRandomCardShown);
        jsonObject.AddField("novws", NoOfViewsOnWS);
        jsonObject.AddField("wscs", WordStrikeCardShown);
        jsonObject.AddField("ipe", iapPricingEnabled);
        jsonObject.AddField("lbiap", lbIntroAutoPopup);
        jsonObject.AddField("w2esc", w2ESeenCount);
        jsonObject.AddField("awlsa", adWallLastSeenAt);
        Util.WriteTextToFile(FILENAME, jsonObject.Print(false));
    }
    #endregion

    #region USER_ACTION_BASED_DATA

    /// <summary>
    /// True when the player ID is absent from the chat status set filled by LoadLocalData.
    /// </summary>
    public static bool ChatStatusNotUpdated(string refId)
    {
        if (chatStatusForPlayers.Contains(refId) == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when no timestamp exists for the player, which means no unmute window has been started
    /// for them.
    /// </summary>
    public static bool ChatStatusWithTimeStampNotUpdated(string refId)
    {
        if (chatStatusWithTimestamp.ContainsKey(refId) == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inserts or overwrites the player's timestamp with the current time. Calling it again
    /// restarts that player's window in CleanupForChatMuteAfterXHours.
    /// </summary>
    public static void UpdateChatStatusWithTimeStamp(string refId)
    {
        if (chatStatusWithTimestamp.ContainsKey(refId) == false)
        {
            chatStatusWithTimestamp.Add(refId, PSUtil.GetCurrentTimestamp());
        }
        else
        {
            chatStatusWithTimestamp[refId] = PSUtil.GetCurrentTimestamp();
        }

        dirtyBit = true;
    }


    /// <summary>
    /// For each muted player with a stored timestamp, allows chat again once the current time
    /// reaches that timestamp plus Runtime.ChatMuteForXHours hours. For example, 12 hours is 43200
    /// seconds, so a player stamped at 1,000,000 is released from 1,043,200 onward. Muted players
    /// without a timestamp stay muted.
    /// </summary>
    public static void CleanupForChatMuteAfterXHours()
    {
        long chatUnMuteTime = Runtime.ChatMuteForXHours * 3600;
        // Iterates a copy, so the loop stays valid even if AllowChatWithPlayer changes the muted
        // set.
        var tempMutedPlayersList = Game.MutedPlayers.ToList();
        for (int i = 0; i < tempMutedPlayersList.Count; i++)
        {
            if (chatStatusWithTimestamp.ContainsKey(tempMutedPlayersList[i]))
            {
                if (PSUtil.GetCurrentTimestamp() >= chatStatusWithTimestamp[tempMutedPlayersList[i]] + chatUnMuteTime)
                {
                    Game.AllowChatWithPlayer(tempMutedPlayersList[i]);
                }
            }
        }
    }


    /// <summary>
    /// Acts only when players are muted and no timestamps exist at all. It then stamps every muted
    /// player with the current time and saves immediately. Without a timestamp,
    /// CleanupForChatMuteAfterXHours would never release them. If any timestamp exists, muted
    /// players without one are left as they are.
    /// </summary>
    public static void CheckForClearDataAndUpdateStatus()
    {
        HashSet<string> mutedPlayers = Game.MutedPlayers;
        if (mutedPlayers.Count == 0)
        {
            return;
        }

        if (chatStatusWithTimestamp.Count == 0)
        {
            foreach (string playerId in mutedPlayers)
            {
                if (!chatStatusWithTimestamp.ContainsKey(playerId))
                {
                    chatStatusWithTimestamp.Add(playerId, PSUtil.GetCurrentTimestamp());
                }
            }
            dirtyBit = true;
            SaveLocalData();
        }
    }

    /// <summary>
    /// Records each game only once; repeat calls for the same ID do not raise dirtyBit.
    /// </summary>
    public static void UpdatePromptShownStatusForGameId(string gameId)
    {
        if (gameOverPromtShownForGame.Contains(gameId) == false)
        {
            gameOverPromtShownForGame.Add(gameId);
            dirtyBit = true;
        }
    }

    /// <summary>
    /// True until UpdatePromptShownStatusForGameId has recorded the game ID.
    /// </summary>
    public static bool CheckIfPromptNotShownForGameId(string gameId)
    {
        if (gameOverPromtShownForGame.Contains(gameId) == false)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region UI_BASED_VARS
    /// <summary>
    /// Allowed only when at least 86400 seconds have passed since the last showing and the click
    /// count has reached the threshold. A true result also uses up the permission by zeroing the
    /// count and stamping the time, so call this only when the popup will actually be shown.
    /// </summary>
    public static bool CanShowRandomInvitePopup()
    {
        if (PSUtil.GetCurrentTimestamp() >= lastPopupSeenAt + 24 * 3600 && currRandomOpponentCLicks >= reqdRandomOpponentCLicks)
        {
            currRandomOpponentCLicks = 0;
            lastPopupSeenAt = PSUtil.GetCurrentTimestamp();
            dirtyBit = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Multiplies the click threshold, floors it and caps it at 10. For example, 3 with 1.5 gives
    /// 4, then 6, then 9, and 13.5 floors to 13, which the cap turns into 10. A multiplier below 1
    /// can lower it, so 3 with 0.5 gives 1. Once the threshold is exactly 10, it never changes
    /// again.
    /// </summary>
    public static void UpdateRandomInviteClickCooldown(double multiplier)
    {
        if (reqdRandomOpponentCLicks == 10)
        {
            return;
        }

        double temp = reqdRandomOpponentCLicks * multiplier;

        reqdRandomOpponentCLicks = Convert.ToInt32(Math.Floor(temp));
        reqdRandomOpponentCLicks = Math.Min(reqdRandomOpponentCLicks, 10);
        dirtyBit = true;
    }

    /// <summary>
    /// Each call counts one click toward the threshold and marks the data for saving.
    /// </summary>
    public static void IncrementRandomOpponentClicks()
    {
        currRandomOpponentCLicks++;
        dirtyBit = true;
    }

    /// <summary>
    /// A repeated type is ignored by the set, but dirtyBit is still raised.
    /// </summary>
    public static void AddToChristmasPopupSeenList(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType type)
    {

        christmasPopupSeen.Add(type.ToString());
        dirtyBit = true;
    }

    public static bool ContainsInChristmasPopupSeenList(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType type)
    {
        return christmasPopupSeen.Contains(type.ToString());
    }

    /// <summary>
    /// The setter raises dirtyBit so the claim survives a restart.
    /// </summary>
    public static bool ChristmasThemeFreeClaimed
    {
        get
        {
            return christmasThemeFreeClaimed;
        }
        set
        {
            christmasThemeFreeClaimed = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Compares server time, not device time, with the configured end; equal counts as over.
    /// </summary>
    public static bool IsChristmasThemeFreePeriodOver()
    {
        long timeStamp = Game.ServerTime;
        if (timeStamp >= Runtime.ChristmasThemeFreeEndTime)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Depends only on the inventory, not on any locally stored data.
    /// </summary>
    public static bool IsChristmasThemePurchased()
    {
        return Inventory.HasTheme(WELREREN.WELRERENThemes.ChristmasTheme);
    }

    public static bool StoreXmasBannerSeen
    {
        get
        {
            return storeXmasBannerSeen;
        }
        set
        {
            storeXmasBannerSeen = value;
            dirtyBit = true;
        }
    }
    #endregion

    #region ADS

    /// <summary>
    /// Starts from the Runtime default. For a user flagged new, while the InterstitialsTracker
    /// experiment is nonzero, a per-network value replaces it if the lowercased network has an
    /// entry. A paying user on platform code 0 overrides both, because that check runs last.
    /// </summary>
    public static int GetInterstitialTurnCooldown()
    {
        int interstitialTurnCooldown = Runtime.InterstitialTurnCooldown;
        if (newUserAdsFlag == 1 && Experiments.InterstitialsTracker != 0)
        {
            // Built only while empty, so configuration changes after the first build are ignored
            // this session. Empty Runtime lists leave it empty, and the build is retried on each
            // call.
            if (interstitialTurnCooldowns.Count == 0)
            {
                SetInterstitialTurnCooldownsDict();
            }

            CheckAndSetAdjustTrackerNetwork();

            if (interstitialTurnCooldowns.ContainsKey(adjustTrackerNetwork))
            {
                interstitialTurnCooldown = interstitialTurnCooldowns[adjustTrackerNetwork];
            }
        }
        if (PSUtil.GetPlatform() == 0 && Game.IsPayer)
        {
            interstitialTurnCooldown = Runtime.InterstitialTurnCooldownPayerAndroid;
        }
        return interstitialTurnCooldown;
    }

    /// <summary>
    /// Same steps as GetInterstitialTurnCooldown, using the time cooldown lists and the payer
    /// override for seconds.
    /// </summary>
    public static int GetInterstitialTimeCooldownSeconds()
    {
        
        int interstitialTimeCooldown = Runtime.InterstitialTimeCooldownSeconds;
        if (newUserAdsFlag == 1 && Experiments.InterstitialsTracker != 0)
        {
            if (interstitialTimeCooldowns.Count == 0)
            {
                SetInterstitialTimeCooldownsDict();
            }

            CheckAndSetAdjustTrackerNetwork();

            if (interstitialTimeCooldowns.ContainsKey(adjustTrackerNetwork))
            {
                interstitialTimeCooldown = interstitialTimeCooldowns[adjustTrackerNetwork];
            }
        }
        if (PSUtil.GetPlatform() == 0 && Game.IsPayer)
        {
            interstitialTimeCooldown = Runtime.InterstitialTimeCooldownSecondsPayerAndroid;
        }
        return interstitialTimeCooldown;
    }

    /// <summary>
    /// Decided only once, while the flag is -1. A TotalTurnCount of 0 or 1 marks the user new (1);
    /// anything higher gives 0. The result is persisted, so later turns never change it.
    /// </summary>
    public static void CheckAndSetNewUserAdsFlag()
    {
        if (newUserAdsFlag != -1)
        {
            return;
        }
        if (Game.TotalTurnCount <= 1)
        {
            newUserAdsFlag = 1;
        }
        else
        {
            newUserAdsFlag = 0;
        }

        dirtyBit = true;
    }

    /// <summary>
    /// Pairs network names with turn cooldowns by index. If the cooldown list is shorter, the
    /// trailing names get no entry. A name listed twice makes Dictionary.Add throw.
    /// </summary>
    private static void SetInterstitialTurnCooldownsDict()
    {
        List<string> list1 = Runtime.NetworkTrackersForInterstitials;
        List<int> list2 = Runtime.TrackerInterstitialTurnCooldowns;
        for (int i = 0; i < list1.Count; i++)
        {
            if (list2.Count > i)
            {
                interstitialTurnCooldowns.Add(list1[i], list2[i]);
            }
        }
    }

    /// <summary>
    /// Same index pairing as the turn version, using the time cooldown list.
    /// </summary>
    private static void SetInterstitialTimeCooldownsDict()
    {
        List<string> list1 = Runtime.NetworkTrackersForInterstitials;
        List<int> list2 = Runtime.TrackerInterstitialTimeCooldowns;
        for (int i = 0; i < list1.Count; i++)
        {
            if (list2.Count > i)
            {
                interstitialTimeCooldowns.Add(list1[i], list2[i]);
            }
        }
    }

    /// <summary>
    /// Fetches the attribution only while the stored name is empty. A null attribution leaves it
    /// empty, so the next call tries again. A found network is lowercased, so Runtime tracker names
    /// must be lowercase to match.
    /// </summary>
    private static void CheckAndSetAdjustTrackerNetwork()
    {
        if (adjustTrackerNetwork == "")
        {
            com.adjust.sdk.AdjustAttribution adjustAttribution = com.adjust.sdk.Adjust.getAttribution();
            if(adjustAttribution != null)
            {
                adjustTrackerNetwork = adjustAttribution.network.ToLower();
                dirtyBit = true;
                UnityEngine.Debug.Log("AdjustTrackerNetwork : " + adjustTrackerNetwork);
            }
        }
    }

    /// <summary>
    /// Runs the same lazy dictionary build and network lookup as GetInterstitialTurnCooldown. It
    /// can therefore fill the stored network name and raise dirtyBit.
    /// </summary>
    public static void SendTrackerDebugTracking()
    {
        bool experimentAdFlag = false;

        if (newUserAdsFlag == 1 && Experiments.InterstitialsTracker != 0)
        {
            if (interstitialTurnCooldowns.Count == 0)
            {
                SetInterstitialTurnCooldownsDict();
            }

            CheckAndSetAdjustTrackerNetwork();

            if (interstitialTurnCooldowns.ContainsKey(adjustTrackerNetwork))
            {
                experimentAdFlag = true;
            }
        }
    }

    public static long AdCountSinceLastNoAdsInvitePopup
    {
        get
        {
            return adCountSinceLastNoAdsInvitePopup;
        }
        set
        {
            adCountSinceLastNoAdsInvitePopup = value;
            dirtyBit = true;
        }
    }

    public static bool InviteSentForAdFreeDays
    {
        get
        {
            return inviteSentForAdFreeDays;
        }
        set
        {
            inviteSentForAdFreeDays = value;
            dirtyBit = true;
        }
    }
    public static long LastSeenNoAdsOnInvitePopupDayNo
    {
        get
        {
            return lastSeenNoAdsOnInvitePopupDayNo;
        }
        set
        {
            lastSeenNoAdsOnInvitePopupDayNo = value;
            dirtyBit = true;
        }
    }
    /// <summary>
    /// Never shown to payers or subscribers. Otherwise it needs no ongoing ad-free days, an elapsed
    /// cooldown and enough ads since the last popup. For example, last seen on day 10 with a 3-day
    /// cooldown allows day 13 onward. A last-seen value of 0 skips the day check.
    /// </summary>
    public static bool CanShowNoAdsInvitePopup()
    {
        if (Game.IsPayer == true || Game.IsSubscriber == true) {
            return false;
        }
        if (Game.AreAdFreeDaysOngoing() == false &&
            (LastSeenNoAdsOnInvitePopupDayNo == 0 || (LastSeenNoAdsOnInvitePopupDayNo != 0 && Game.DauDays >= LastSeenNoAdsOnInvitePopupDayNo + cooldownInDays))
            && AdCountSinceLastNoAdsInvitePopup >= Runtime.AdCountToShowPopup)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Clicking invite resets the cooldown to 3 days, and closing the popup adds a day up to 7: 5
    /// becomes 6, and 7 stays 7. The pre-increment writes the field before Math.Min, but the
    /// assignment then replaces it with the capped value.
    /// </summary>
    public static void UpdateNoAdsInvitePopupCooldown(bool inviteClicked)
    {
        if (inviteClicked)
        {
            //if user clicked Invite AND accepted i.e 
            //cooldown should be reset to 3 once they watch the ad
            cooldownInDays = 3;
        }
        else
        {
            //if user just closed the Popup 
            //increment cooldown by 1 day till 7 days
            cooldownInDays = Math.Min(++cooldownInDays, 7);
        }

        dirtyBit = true;
    }

    /// <summary>
    /// Sets the invite flag only on the DauDays day the popup was last seen, only while no ad-free
    /// days are running and only if the flag is still false. Going through the property raises
    /// dirtyBit.
    /// </summary>
    public static void CheckAndAllowAdFreeDaysOnInvite()
    {
        if (LastSeenNoAdsOnInvitePopupDayNo != 0 && Game.DauDays == LastSeenNoAdsOnInvitePopupDayNo && Game.AreAdFreeDaysOngoing() == false && InviteSentForAdFreeDays == false)
        {
            InviteSentForAdFreeDays = true;

        }
    }
    #endregion

    #region PSPN Promo banner Local Dict

    public static long BannerCurrStateEndTimestamp
    {
        get
        {
            return bannerCurrStateEndTimestamp;
        }
        set
        {
            bannerCurrStateEndTimestamp = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Persisted by name under its own key; see PspnBannerState for how a stored name is parsed
    /// back.
    /// </summary>
    public static PspnBannerState BannerState
    {
        get
        {
            return bannerState;
        }
        set
        {
            bannerState = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// LoadLocalData stores a DAU day end time here, and it is loaded only when its key exists.
    /// </summary>
    public static long LastToasterPopupViewDayEndTs
    {
        get
        {
            return lastToasterPopupViewDayEndTs;
        }
        set
        {
            lastToasterPopupViewDayEndTs = value;
            dirtyBit = true;
        }
    }

    public static long LastEventIdTryNowPopUpShownFor
    {
        get
        {
            return eventIdTryNowPopUp;
        }
        set
        {
            eventIdTryNowPopUp = value;
            dirtyBit = true;
        }
    }

    public static long TryNowEventCooldownTime
    {
        get
        {
            return tryNowEventCooldownTime;
        }
        set
        {
            tryNowEventCooldownTime = value;
            dirtyBit = true;
        }
    }

    public static bool SeenEventRewardTooltip
    {
        get
        {
            return seenEventRewardTooltip;
        }
        set
        {
            seenEventRewardTooltip = value;
            dirtyBit = true;
        }
    }

    public static long QuestCenterViewCount  // we are tracking it only for logging additional info for the event
    {
        get
        {
            return questCenterViewCount;
        }
        set
        {
            questCenterViewCount = value;
            dirtyBit = true;
        }
    }

    public static long LastDayOfQuestCenterView  // last day when quest center was viewed
    {
        get
        {
            return lastDayOfQuestCenterView;
        }
        set
        {
            lastDayOfQuestCenterView = value;
            dirtyBit = true;
        }
    }

    public static long NoTileDragMovementTime  // Timestamp (DAU Day No.) when last Disconnected Move completed without + sign usage
    {
        get
        {
            return noTileDragMovementTime;
        }
        set
        {
            noTileDragMovementTime = value;
            dirtyBit = true;
        }
    }

    #endregion

    /// <summary>
    /// Backed by w2ESeenCount, which is declared near the end of the class and is loaded and saved
    /// with the other fields.
    /// </summary>
    public static int W2ESeenCount
    {
        get { return w2ESeenCount; }
        set
        {
            w2ESeenCount = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// The empty-file path resets this to 0; a file without the key leaves the current value.
    /// </summary>
    public static long BonusTileMovesPlayed
    {
        set
        {
            bonusTileMovesPlayed = value;
            dirtyBit = true;
        }
        get
        {
            return bonusTileMovesPlayed;
        }
    }

    /// <summary>
    /// Maps Experiments.D0Ftue to a label: 1 gives var1, 2 gives var2 and any other value gives
    /// control. It then sends one counter event and reads no local data.
    /// </summary>
    public static void FireD0ExperimentTracking()
    {
        string variation = "control";
        switch (Experiments.D0Ftue)
        {
            case 1: variation = "var1"; break;
            case 2: variation = "var2"; break;
        }
        Track.TrackCounter("experiment", "d0_ftue", "", variation, "", "", "", "", "");
    }

    #region MUTE_SOLUTION
    /// <summary>
    /// Skips users already marked as scammers, and first refreshes the counts if the interval has
    /// passed. Matching is a case-insensitive substring search. Each listed word counts at most
    /// once per message, however often it appears, and a word inside a longer word also counts.
    /// </summary>
    public static void RunScammersCheck(string chatMessage)
    {
        if (Game.IsScammer) return;
        CheckAndRefreshScammersDict();
        chatMessage = chatMessage.ToLower();
        HashSet<string> scamWordList = Runtime.ScammersWordList;
        foreach (string word in scamWordList)
        {
            if (chatMessage.Contains(word.ToLower()))
            {
                UpdateScammerWordsUsedDict(word);
            }
        }
    }

    // dict is a cache, we don't want to save it every single time, so dirty it

    public static void UpdateScammerWordsUsedDict(string word)
    {
        // Lowercasing gives each word one key, whichever caller passes it in.
        word = word.ToLower();
        if (scammerWordsFrequency.ContainsKey(word))
        {
            scammerWordsFrequency[word] += 1;

        }
        else
        {
            scammerWordsFrequency.Add(word, 1);
        }
        
        dirtyBit = true;
    }

    /// <summary>
    /// Keeps a running sum while scanning. The user is flagged when any single word exceeds
    /// Runtime.ScammersWordCount or the sum reaches 5, for example two words seen 2 and 3 times.
    /// Because the sum only grows, dictionary order does not change the result. A detection clears
    /// the counts, raises dirtyBit and fires scammer tracking. An already-flagged user returns true
    /// without any of that.
    /// </summary>
    public static bool CheckIfScammer()
    {
        if (Game.IsScammer) return true;
        long frequency = 0;
        foreach (KeyValuePair<string, int> entry in scammerWordsFrequency)
        {
            frequency += entry.Value;
            if (entry.Value > Runtime.ScammersWordCount || frequency >= 5)
            {
                scammerWordsFrequency = new Dictionary<string, int>();
                dirtyBit = true;
                UIController.instance.FireScammerTracking();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Set once old chat messages have been scanned; the empty-file path resets it to false.
    /// </summary>
    public static bool OldMessagesCheckedForScammer
    {
        get
        {
            return oldMessagesCheckedForScammer;
        }
        set
        {
            oldMessagesCheckedForScammer = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// On first use it records today without clearing anything. After that it clears the counts
    /// once the days since the last refresh reach Runtime.ScammersRefreshInterval. For example, a
    /// refresh on day 100 with an interval of 7 clears again on day 107.
    /// </summary>
    private static void CheckAndRefreshScammersDict()
    {
        if (scammerLastRefreshDauDay == -1)
        {
            scammerLastRefreshDauDay = Game.DauDays;
            dirtyBit = true;
        }

        if (Game.DauDays - scammerLastRefreshDauDay >= Runtime.ScammersRefreshInterval)
        {
            // clear scammersDict
            scammerWordsFrequency = new Dictionary<string, int>();
            scammerLastRefreshDauDay = Game.DauDays;
            dirtyBit = true;
        }
    }

    #endregion

    /// <summary>
    /// 1 before any load. A stored value that fails TryParse becomes 0.
    /// </summary>
    public static int DefaultTileRackToggle
    {
        get
        {
            return defaultTileRackToggle;
        }
        set
        {
            defaultTileRackToggle = value;
            dirtyBit = true;
        }
    }

    public static long YourMoveQuestPanelViews
    {
        get
        {
            return yourMoveQuestPanelViews;
        }
        set
        {
            yourMoveQuestPanelViews = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Stored as a string, unlike the numeric timestamps elsewhere in this class.
    /// </summary>
    public static string YourMoveQuestPanelLastView
    {
        get
        {
            return yourMoveQuestPanelLastView;
        }
        set
        {
            yourMoveQuestPanelLastView = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Returns the live object, so callers that edit it directly change saved data without raising
    /// dirtyBit.
    /// </summary>
    public static JSONObject YMQXpromoGameClicks
    {
        get
        {
            return yMQXpromoGameClicks;
        }
    }

    /// <summary>
    /// Replaces any earlier entry for the same game with the new quest ID and reward.
    /// </summary>
    public static void YourMoveXpromoPanelClicked(int gameId, string questId, int rewardCoins)
    {
        JSONObject gameData = new JSONObject();
        gameData.AddField("questId", questId);
        gameData.AddField("reward", rewardCoins);
        yMQXpromoGameClicks.SetField(gameId.ToString(), gameData);
        dirtyBit = true;
    }
    public static void RemoveDataForYourMoveXpromo(string gameId)
    {
        yMQXpromoGameClicks.RemoveField(gameId);
        dirtyBit = true;
    }

    public static bool CovidCharityDonateButtonTapped
    {
        get
        {
            return covidCharityDonateButtonTapped;
        }
        set
        {
            covidCharityDonateButtonTapped = value;
            dirtyBit = true;
        }
    }

    public static long LastCharityPopupShownTimeStamp
    {
        get
        {
            return lastCharityPopupShownTimeStamp;
        }
        set
        {
            lastCharityPopupShownTimeStamp = value;
            dirtyBit = true;
        }
    
    }

    public static int CharityPopupShownCounter
    {
        get
        {
            return charityPopupShownCounter;
        }
        set
        {
            charityPopupShownCounter = value;
            dirtyBit = true;
        }

    }

    public static long IapPackagePurchaseTime
    {
        get
        {
            return iapPackagePurchaseTime;
        }
        set
        {
            iapPackagePurchaseTime = value;
            dirtyBit = true;
        }
    }

    public static int LastPowerUpUsed
    {
        get
        {
            return lastPowerUpUsed;
        }
        set
        {
            lastPowerUpUsed = value;
            dirtyBit = true;
        }
    }

    public static long RewardedVideoLastSeenAt { // dau day at which user last watched RV
        get
        {
            // Lazily replaces the -1 sentinel with the previous day, so DauDays 20 gives 19, and
            // raises dirtyBit so the value is saved.
            if (rewardedVideoLastSeenAt == -1)
            {
                rewardedVideoLastSeenAt = Game.DauDays - 1;
                dirtyBit = true;
            }
            return rewardedVideoLastSeenAt;
        }
        set
        {
            rewardedVideoLastSeenAt = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Backed by adWallLastSeenAt, which starts at -1 and is loaded only when its key exists.
    /// </summary>
    public static long AdWallLastSeenAt
    {
        get
        {
            return adWallLastSeenAt;
        }
        set
        {
            adWallLastSeenAt = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Appends without a duplicate check, so buying the same product twice lists it twice.
    /// </summary>
    public static void UpdateIapPurchaseId(string prodId)
    {
        iapPackagesPurchasedList.Add(prodId);
        dirtyBit = true;
    }

    /// <summary>
    /// Returns the live list; items added through it do not raise dirtyBit.
    /// </summary>
    public static List<string> IapPackagesPurchasedList
    {
        get
        {
            return iapPackagesPurchasedList;
        }
    }

    public static bool IapPackageBoughtFromBubble
    {
        get
        {
            return iapPackageBoughtFromBubble;
        }
        set
        {
            iapPackageBoughtFromBubble = value;
            dirtyBit = true;
            // Logs at error level on every set.
            Debug.LogError("Setting BoughtFromBubble = " + value.ToString());
        }
    }

    public static bool RuxFlowsEnabled
    {
        get
        {
            return ruxFlowsEnabled;
        }
        set
        {
            ruxFlowsEnabled = value;
            dirtyBit = true;
        }
    }

    public static bool RuxGameCreated
    {
        get
        {
            return ruxGameCreated;
        }
        set
        {
            ruxGameCreated = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Raising the count above the largest of the three Runtime move limits turns RUX flows off.
    /// For example, limits of 5, 10 and 8 give a threshold of 10, so 11 moves disable them.
    /// Lowering the count never turns them back on.
    /// </summary>
    public static int MovesPlayedByReturningPlayer
    {
        get
        {
            return movesPlayedByReturningPlayer;
        }
        set
        {
            movesPlayedByReturningPlayer = value;
            if (movesPlayedByReturningPlayer > Mathf.Max(Runtime.NoAdsMovesRUX, Mathf.Max(Runtime.BotResponseTimeMovesRUX, Runtime.PopupAutoTriggerMovesRUX)))
            {
                RuxFlowsEnabled = false;
            }
            dirtyBit = true;
        }
    }

    /// <summary>
    /// If at least 259200 seconds (3 * 24 * 3600) have passed since Game.LastLaunchTime, it
    /// restarts the returning-player state: flows on, moves 0, no game created. Otherwise it
    /// reapplies the move threshold and turns flows off if the count already exceeds it. It runs
    /// inside LoadLocalData, so it sees whatever Game.LastLaunchTime holds at that point.
    /// </summary>
    private static void CheckAndSetRUXParameters()
    {
        long timeStamp = PSUtil.GetCurrentTimestamp();
        if (timeStamp - Game.LastLaunchTime >= 3 * 24 * 3600)
        {
            RuxFlowsEnabled = true;
            // Set through the property, whose threshold check cannot trigger at 0.
            MovesPlayedByReturningPlayer = 0;
            RuxGameCreated = false;
        }
        else
        {
            if (MovesPlayedByReturningPlayer > Mathf.Max(Runtime.NoAdsMovesRUX, Mathf.Max(Runtime.BotResponseTimeMovesRUX, Runtime.PopupAutoTriggerMovesRUX)))
            {
                RuxFlowsEnabled = false;
            }
        }
    }


    public static long LastPowerupUsedDauDay
    {
        get
        {
            return lastPowerupUsedDauDay;
        }
        set
        {
            lastPowerupUsedDauDay = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Stamps the current DauDays value through the property, so dirtyBit is raised.
    /// </summary>
    public static void UpdatePowerupUsedDauDay()
    {
        LastPowerupUsedDauDay = Game.DauDays;
    }

    public static int FtueInvalidPromptShowCount
    {
        get
        {
            return ftueInvalidPromptShowCount;
        }
        set
        {
            ftueInvalidPromptShowCount = value;
            dirtyBit = true;
        }
    }

    public static int FtueDisconnectedTilesPromptShowCount
    {
        get
        {
            return ftueDisconnectedTilesPromptShowCount;
        }
        set
        {
            ftueDisconnectedTilesPromptShowCount = value;
            dirtyBit = true;
        }
    }

    public static int FtueHintWordShowPromptCount
    {
        get
        {
            return ftueHintWordPromptShowCount;
        }
        set
        {
            ftueHintWordPromptShowCount = value;
            dirtyBit = true;
        }
    }

    public static int FtueTilesNotInStraightLine
    {
        get
        {
            return ftueTilesNotInStraightLine;
        }
        set
        {
            ftueTilesNotInStraightLine = value;
            dirtyBit = true;
        }
    }

    public static bool HasExploredChatFeature {
        get
        {
            return hasExploredChatFeature;
        }
        set
        {
            hasExploredChatFeature = value;
            dirtyBit = true;
        }
    }
    public static int FtueWaitForYourTurn
    {
        get
        {
            return ftueWaitForYourTurn;
        }
        set
        {
            ftueWaitForYourTurn = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Applies only when DauDays is above 5, that is from day 6 onward. The five ftue counters are
    /// then written as -1 straight to their fields.
    /// </summary>
    public static void CheckIfUserEligibleForSpecialFeedback() {
        if (Game.DauDays > 5)
        {
            //if this is set to INT.Max - 1, it will set off modal if triggered - migt want to change it to -1
            ftueInvalidPromptShowCount = -1;
            ftueWaitForYourTurn = -1;
            ftueDisconnectedTilesPromptShowCount = -1;
            ftueHintWordPromptShowCount = -1;
            ftueTilesNotInStraightLine = -1;
        }
    }

    /// <summary>
    /// UpdateDataAfterGameOverXpromoView sets this back to 0.
    /// </summary>
    public static long GameCompleteCountSinceLastXpromoView
    {
        get
        {
            return gameCompleteCountSinceLastXpromoView;
        }
        set
        {
            gameCompleteCountSinceLastXpromoView = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Holds a days-since-install number, -1 until the first game-over view.
    /// </summary>
    public static long GameOverXpromoLastSurfacingDay
    {
        get
        {
            return gameOverXpromoLastSurfacingDay;
        }
        set
        {
            gameOverXpromoLastSurfacingDay = value;
            dirtyBit = true;
        }
    }

    public static long GameOverXpromoSameDaySurfacingCount
    {
        get
        {
            return gameOverXpromoSameDaySurfacingCount;
        }
        set
        {
            gameOverXpromoSameDaySurfacingCount = value;
            dirtyBit = true;
        }
    }
    /// <summary>
    /// Restarts the game-complete counter, then counts surfacings per install day. A view on a new
    /// day starts at 1 and another view on the same day adds one. For example, last day 4 and today
    /// 5 gives 1, and a second view on day 5 gives 2. It uses Util.GetDaysSinceInstall, not
    /// Game.DauDays.
    /// </summary>
    public static void UpdateDataAfterGameOverXpromoView()
    {
        GameCompleteCountSinceLastXpromoView = 0;
        if (GameOverXpromoLastSurfacingDay != Util.GetDaysSinceInstall())
        {
            GameOverXpromoSameDaySurfacingCount = 1;
        }
        else
        {
            GameOverXpromoSameDaySurfacingCount += 1;
        }
        GameOverXpromoLastSurfacingDay = Util.GetDaysSinceInstall();
    }


    /// <summary>
    /// Returns the live object; edits made through it do not raise dirtyBit.
    /// </summary>
    public static JSONObject GameOverXpromoGameClicks
    {
        get
        {
            return gameOverXpromoGameClicks;
        }
    }

    /// <summary>
    /// Same as YourMoveXpromoPanelClicked, but writes to the game-over store.
    /// </summary>
    public static void GameOverXpromoPanelClicked(int gameId, string questId, int rewardCoins)
    {
        JSONObject gameData = new JSONObject();
        gameData.AddField("questId", questId);
        gameData.AddField("reward", rewardCoins);
        gameOverXpromoGameClicks.SetField(gameId.ToString(), gameData);
        dirtyBit = true;
    }
    public static void RemoveDataForGameOverXpromo(string gameId)
    {
        gameOverXpromoGameClicks.RemoveField(gameId);
        dirtyBit = true;
    }

    /// <summary>
    /// LoadLocalData sets 1 when a loaded file lacks the key.
    /// </summary>
    public static int NewThemePopupCount
    {
        get
        {
            return newThemePopupCount;
        }
        set
        {
            newThemePopupCount = value;
            dirtyBit = true;
        }
    }

    public static long SmgPopupViews
    {
        get
        {
            return smgPopupViews;
        }
        set
        {
            smgPopupViews = value;
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Decides whether IAP pricing applies: only a user with zero total turns at decision time gets
    /// 1. It acts only while the value is -1 unless force is passed, which recomputes it from the
    /// current turn count.
    /// </summary>
    public static void CheckAndEnableIapPricing (bool force = false) {
        if (iapPricingEnabled == -1 || force)
        {
            if (Game.TotalTurnCount == 0)
            {
                iapPricingEnabled = 1;
            }
            else
            {
                iapPricingEnabled = 0;
            }
        }
    }

    /// <summary>
    /// An undecided value is resolved on first query, so the answer depends on the turn count at
    /// that moment.
    /// </summary>
    public static bool IsIapPricingEnabled() {
        if (iapPricingEnabled == -1) {
            CheckAndEnableIapPricing();
        }
        return (iapPricingEnabled == 1);
    }
    /// <summary>
    /// Public counters for the next-game panel, saved and loaded with the other fields under their
    /// own keys.
    /// </summary>
    public static int NoOfViews = 0;
    public static int PICardShown = 1;
    /// <summary>
    /// These view counters start from NewNextGamePanel.NextGamePanelAlternateViews when the class
    /// is first used, and LoadLocalData overwrites them when a stored value exists.
    /// </summary>
    public static int NoOfViewsOnPIC = NewNextGamePanel.NextGamePanelAlternateViews;
    public static int ViewsPenalty = 0;
    public static int DialogBoxShown = 0;
    public static int NoOfViewsOnWordStrikeOrRandom = NewNextGamePanel.NextGamePanelAlternateViews;
    public static int WordStrikeOrRandomCardShown = 1;
    public static int WordStrikeCardShown = 1;
    public static int NoOfViewsOnWS = NewNextGamePanel.NextGamePanelAlternateViews;

    private static int w2ESeenCount = 0;
    /// <summary>
    /// Declared as long, though this class assigns only -1, 0 and 1; LoadLocalData takes whatever
    /// number is stored.
    /// </summary>
    private static long iapPricingEnabled = -1;

    /// <summary>
    /// Set through LbIntroAutoPopup, which raises dirtyBit.
    /// </summary>
    private static bool lbIntroAutoPopup = false;
    public static bool LbIntroAutoPopup
    {
        get
        {
            return lbIntroAutoPopup;
        }
        set
        {
            lbIntroAutoPopup = value;
            dirtyBit = true;
        }
    }
    /// <summary>
    /// -1 until a value is set or loaded.
    /// </summary>
    private static long adWallLastSeenAt = -1;
}
