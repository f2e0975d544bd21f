/*
 * Runs a single-player series of bot games: it tracks the player's level, starts each game against
 * a bot chosen for that level, grants level rewards on wins, and resets the series once its time
 * window has passed. A lazily created singleton holds the SoloPlayManagerData that the static
 * members read and write through ManagerData. Creating that singleton also schedules the recurring
 * expiry check. Play goes from PanelClick to a StartNewGame entry point, then StartNewGameInternal
 * builds the game from BotInfo, and WonGame advances CurrentLevel afterwards. SavedExperiment
 * picks the variant: 1 gives ten levels and other values five, any nonzero value turns on
 * round-based play, and 2 adds the owl-catching mode, whose per-round results are kept in
 * OwlCatchStatus.
 */
using commonInfra.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class SoloPlayManager {

    /// <summary>
    /// Level count used when SavedExperiment is anything other than 1; see NumberOfLevels.
    /// </summary>
    public const int NUMBER_OF_LEVELS_VAR_2 = 5;
    public const int NUMBER_OF_LEVELS_VAR_1 = 10;
    /// <summary>
    /// Rounds per game in the owl mode; a side whose catches reach this count triggers the
    /// game-over owl animation.
    /// </summary>
    public const int NUMBER_OF_ROUNDS = 5;

    private const string SOLO_PLAY_BACKGROUND_SPRITE = "bg_soloPlay";
    public static readonly Color32 BOT_PROFILE_PIC_OUTLINE_COLOR = new Color32(61, 200, 200, 255);
    /// <summary>
    /// Coins charged by StartNewGameCoins for one game; a balance below this shows a warning
    /// instead of starting.
    /// </summary>
    public const int SOLO_PLAY_COIN_VALUE = 20;

    /// <summary>
    /// Server-independent timestamp of the last expiry check that passed the throttle; zero makes
    /// the next check run at once, which is how forced checks skip the wait.
    /// </summary>
    private long _lastCheckedTimeStamp = 0;
    private const int TIME_BETWEEN_EXPIRY_CHECKS = 20; //Seconds

    public delegate void CoinGrantFromSoloPlay(int count);
    /// <summary>
    /// Listeners that redraw solo series UI; raised after a series reset.
    /// </summary>
    public static Action soloSeriesUpdateUi;

    private static Sprite soloPlayBackgroundSprite;
    private static bool _isInitialized = false;
    private static SoloPlayManager _instance;
    private SoloPlayManagerData _managerData;

    public static void RaiseSoloSeriesUpdateUI() {
        if (soloSeriesUpdateUi != null)
            soloSeriesUpdateUi();
    }

    public static Sprite SoloPlayBackgroundSprite {
        get {
            if (soloPlayBackgroundSprite == null) {
                // Loaded once and cached in the static field; later reads return the cached sprite
                // while it is still non-null.
                soloPlayBackgroundSprite = (Sprite)WarsAssetLoader.LoadAsset(soloPlayBackgroundSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, SOLO_PLAY_BACKGROUND_SPRITE, "popupassetbundle");
            }

            return soloPlayBackgroundSprite;
        }
    }

    private static SoloPlayManager Instance {
        get {
            // First access creates the singleton and its data, then registers the expiry check
            // with the main-thread dispatcher, passing 1f and 15 (TIME_BETWEEN_EXPIRY_CHECKS minus
            // 5). The check is registered only this once, because later accesses find _instance
            // set.
            if (_instance == null) {
                Initialize();
                PSThreadDispatcher.InvokeOnMainThread(() => { _instance.CheckForExpiryAndReset(); }, 1f, TIME_BETWEEN_EXPIRY_CHECKS - 5, true, true);
            }
            return _instance;
        }
    }

    public SoloPlayManager() { }

    private static void Initialize() {
        // Each new instance starts with a fresh SoloPlayManagerData, so any earlier progress has
        // to be reloaded or assigned through ManagerData.
        _instance = new SoloPlayManager();
        _instance._managerData = new SoloPlayManagerData();
        _isInitialized = true;
    }

    public static SoloPlayManagerData ManagerData {
        get { return Instance._managerData; }
        // Replacing the data object here swaps the state that every static member reads next,
        // including CurrentLevel and SavedExperiment.
        set { Instance._managerData = value; }
    }

    public static bool ShowNextGameSection {
        // False only while a current solo game exists and it is the game now open in
        // GameController; true otherwise, including when no solo game exists.
        get { return !((UIController.instance.GetCurrentSoloPlayGame() != null) && (GameController.currentGame == UIController.instance.GetCurrentSoloPlayGame())); }
    }

    public static bool IsSoloPlaySeriesEnabled {
        get {
            // When level progression is on, the series unlocks through that system's reward alone
            // and the turn-count rule below is ignored.
            if (LevelProgressionManager.IsFeatureOn) {
                return LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockSoloSeries);
            }
            return SoloPlayRequirements;
        }
    }

    public static bool SoloPlayRequirements {
        // Unlocks once the player's total turns reach the runtime threshold; equal counts unlock.
        get { return (Game.TotalTurnCount >= Runtime.SoloSeriesMovesUnlock); }
    }

    public static bool IsSoloPlayCoinsOptionEnabled {
        get { return Subscriptions.IsSubscriptionActive(); }
    }

    public static Dictionary<string, string> BotInfo {
        get {
            // Uses the stored level; GetBotInfo maps level 0 to level 1 so a series not yet
            // started still shows its first bot.
            return Instance.GetBotInfo(Instance._managerData.CurrentLevel);
        }
    }

    public static bool IsSoloPlaySeriesCompleted {
        // CurrentLevel passes NumberOfLevels only after WonGame increments past the last level,
        // e.g. winning level 5 of 5 leaves 6, which reads as completed.
        get { return ManagerData.CurrentLevel > NumberOfLevels; }
    }

    public static DateTime FeatureEndDateTime {
        get {
            // The end is the stored start time, converted to UTC, plus SoloSeriesResetDays whole
            // days; with 3 days that adds 3 * 24 * 3600 = 259200 seconds.
            DateTime dateTime = ManagerData.CurrentDayStartTime;
            dateTime = dateTime.ToUniversalTime();
            return dateTime.AddSeconds(Runtime.SoloSeriesResetDays * 24 * 3600);
        }
    }

    public static int NumberOfLevels {
        get {
            // Only experiment 1 gets ten levels; 0, 2 and any other value get five.
            if (ManagerData.SavedExperiment == 1) {
                return NUMBER_OF_LEVELS_VAR_1;
            }

            return NUMBER_OF_LEVELS_VAR_2;
        }
    }

    public static void PanelClick(bool isFtue = false) {
        Instance.PanelClickInternal(isFtue);
    }
    
    public static void InitializeCallback() {
        // Each server time fetch forces an immediate expiry check, since the recurring check
        // compares against Game.ServerTime.
        TimeManager.OnServerTimeFetched += ForceCheckForExpiryAndReset;
    }

    private static void ForceCheckForExpiryAndReset() {
        // Reading Instance here creates the singleton if needed, so the null test always passes;
        // clearing the timestamp bypasses the throttle in CheckForExpiryAndReset.
        if (Instance != null) {
            Instance._lastCheckedTimeStamp = 0;
            Instance.CheckForExpiryAndReset();
        }
    }

    private void CheckForExpiryAndReset() {
        // Skips while the series is locked or its data is not loaded, so a reset never runs on
        // default, unloaded values.
        if (!IsSoloPlaySeriesEnabled) {
            return;
        }

        if (!SoloPlayManagerData.ManagerDataLoaded) {
            return;
        }

        // Throttle: with a last check at 1000, the body runs again only once the local timestamp
        // exceeds 1020. The timestamp is updated before the expiry test, so a check that finds
        // nothing still restarts the wait.
        if (_lastCheckedTimeStamp + TIME_BETWEEN_EXPIRY_CHECKS < PSUtil.GetCurrentTimestamp()) {
            _lastCheckedTimeStamp = PSUtil.GetCurrentTimestamp();
            // Expiry uses server time, not the local clock that drives the throttle.
            if (Game.ServerTime > PSUtil.ConvertToTimestamp(FeatureEndDateTime)) {
                ExpireAndResetCurrentSeries();
            }
        }
    }

    public static void ExpireAndResetCurrentSeries() {
        Debug.LogWarning("Resetting Solo Series");
        // Data is reset first so that screens and listeners reacting to the steps below already
        // see the new series state.
        ManagerData.ResetManagerData();
        // Leaves the game board only when it is the top screen and the open game is a solo game;
        // other games on the board stay open.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen))) {
            if (GameController.currentGame != null && GameController.currentGame.isSoloPlayGame())
                PSScreenManager._instance.ShowHomeScreen();
        }
        if (IsSoloSeriesGameActive) {
            UIController.instance.ExpireAllSoloPlayGames();
        }
        RaiseSoloSeriesUpdateUI();
    }

    /// <summary>
    /// Notifies coin listeners with the amount granted; WonGame calls this inside the same queued
    /// action that adds the cash.
    /// </summary>
    public static void RaiseCoinsGrantedAction(int count) {
        if (coinsGrantedAction != null)
            coinsGrantedAction(count);
    }

    public static CoinGrantFromSoloPlay coinsGrantedAction;

    /// <summary>
    /// Grants the reward for the level just won, then advances CurrentLevel, so CurrentLevel still
    /// names the won level inside the switch. Levels missing from the switch only advance the
    /// level.
    /// </summary>
    public static void WonGame() {
        if (ManagerData.SavedExperiment == 1) {
            switch (ManagerData.CurrentLevel) {
            case 2:
            case 5:
                // Experiment 1 pays coins on levels 2 and 5, a bronze box on 7 and a silver box on
                // 10; the amount is the runtime level-1 reward in both coin cases.
                int booster = Runtime.SmartBotLevel1CoinReward;
                // Cash and the coin event are queued on the main-thread dispatcher with a value of
                // 8, the same value used for the box popups below.
                PSThreadDispatcher.InvokeOnMainThread(() => {
                    Economy.AddCash(booster);
                    RaiseCoinsGrantedAction(booster);
                }, 8);
                // Tracking runs right away, and the cash event records Economy.TotalCash as read
                // at this point along with the amount granted.
                Track.TrackCounter("mystery_box", "earn", "basic", "solo_series", "1", 1.ToString(), "", "", "");
                Track.TrackCounter("cash", "earn", "mystery_box", "basic", Economy.TotalCash.ToString(), booster.ToString(), "", "", "");
                break;
            case 7:
                // The box is recorded as earned now; only its popup goes through the dispatcher.
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.BRONZE, "solo_series");
                PSThreadDispatcher.InvokeOnMainThread(() => {
                    PSScreenManager.ShowPopupImmediate<MysteryBoxRewardPopup>(MysteryBox.Mbox.BRONZE, true, false, false, true);
                }, 8);
                break;
            case 10:
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.SILVER, "solo_series");
                PSThreadDispatcher.InvokeOnMainThread(() => {
                    PSScreenManager.ShowPopupImmediate<MysteryBoxRewardPopup>(MysteryBox.Mbox.SILVER, true, false, false, true);
                }, 8);
                break;
            }
        } else {
            // Five-level variants pay coins on level 1, a bronze box on 3 and a silver box on 5,
            // the final level.
            switch (ManagerData.CurrentLevel) {
            case 1:
                int booster = Runtime.SmartBotLevel1CoinReward;
                PSThreadDispatcher.InvokeOnMainThread(() => {
                    Economy.AddCash(booster);
                    RaiseCoinsGrantedAction(booster);
                }, 6.5f);
                Track.TrackCounter("mystery_box", "earn", "basic", "solo_series", "1", 1.ToString(), "", "", "");
                Track.TrackCounter("cash", "earn", "mystery_box", "basic", Economy.TotalCash.ToString(), booster.ToString(), "", "", "");
                break;
            case 3:
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.BRONZE, "solo_series");
                PSThreadDispatcher.InvokeOnMainThread(() => {
                    PSScreenManager.ShowPopupImmediate<MysteryBoxRewardPopup>(MysteryBox.Mbox.BRONZE, true, false, false, true);
                }, 8);

                break;
            case 5:
                Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.SILVER, "solo_series");
                PSThreadDispatcher.InvokeOnMainThread(() => {
                    PSScreenManager.ShowPopupImmediate<MysteryBoxRewardPopup>(MysteryBox.Mbox.SILVER, true, false, false, true);
                }, 8);
                break;
            }
        }
        // After winning the last level this passes NumberOfLevels, which IsSoloPlaySeriesCompleted
        // and PanelClickInternal treat as a finished series.
        ManagerData.CurrentLevel++;
    }

    private void PanelClickInternal(bool isFtue = false) {
        // Pending solo reminder notifications are cleared on every panel tap, whatever branch
        // follows.
        LocalNotification.UnScheduleSoloChallengeActiveGameNotif();
        LocalNotification.UnScheduleSoloChallengeActiveGame3HrNotif();
        // A finished series either reports the time left until the next one or, once its end has
        // passed, resets and re-enters.
        if (_managerData.CurrentLevel > NumberOfLevels) {
            long serverTime = Game.ServerTime;
            long featureEndTime = PSUtil.ConvertToTimestamp(FeatureEndDateTime);

            if ((featureEndTime - serverTime) > 0) {
                // Despite the names, this holds whole minutes left and mins holds the leftover
                // seconds. For 7385 seconds: 123 minutes and 5 seconds, then 2 hours and 3
                // minutes, shown as "2h:3m". With under an hour, e.g. 185 seconds, it shows
                // "3m:5s".
                long totalSecondsToGo = (featureEndTime - serverTime) / 60;

                long mins = (featureEndTime - serverTime) % 60;
                long hrs = totalSecondsToGo / 60;
                totalSecondsToGo = totalSecondsToGo % 60;

                string hrsStr = (hrs > 0 ? hrs.ToString() + "h" : totalSecondsToGo.ToString() + "m");
                string minsStr = (hrs > 0 ? totalSecondsToGo.ToString() + "m" : mins.ToString() + "s");

                UIController.instance.ShowToaster("Challenge completed! New challenge starts in " + hrsStr + ":" + minsStr + ".", Toaster.Type.INFO);
            } else {
                // The end time has passed, so the throttle is cleared to make the reset happen now
                // instead of waiting up to 20 seconds.
                _lastCheckedTimeStamp = 0;
                CheckForExpiryAndReset();
                // Recursion relies on the reset bringing CurrentLevel back to a playable value, so
                // it runs only when a reset happened.
                if (_managerData.CurrentLevel <= NumberOfLevels) {
                    PanelClickInternal();
                }
            }
        } else if (_managerData.CurrentLevel == 0) {
            if (isFtue) {
                PSScreenManager.ShowPopup<SoloPlayStartPopup>(true);
            } else
                StartNewGameFree();
        } else if (_managerData.CurrentLevel > 0) {
            // An ongoing solo game is resumed instead of starting another; otherwise the start
            // popup lets the player choose how to start.
            if (IsSoloSeriesGameActive) {
                UIController.instance.ContinueGame(UIController.instance.GetCurrentSoloPlayGame());
            } else {
                PSScreenManager.ShowPopup<SoloPlayStartPopup>();
            }
        }
    }

    /// <summary>
    /// Free start: no coins are checked or charged, and a level-up start is tracked as "level_up".
    /// </summary>
    public static void StartNewGameFree(bool isLevelUpStart = false) {
        Instance.StartNewGameInternal(false, isLevelUpStart);
    }

    public static void StartNewGameCoins(bool isRematch = false) {
        // A balance exactly equal to the cost is enough; the spend is tracked with the balance
        // before the charge is taken.
        if (Economy.TotalCash < SOLO_PLAY_COIN_VALUE) {
            UIController.instance.ShowToaster("Not enough coins!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "coins_na", "view", "", "", "", "");
        } else {
            Track.TrackCounter("cash", "spend", "solo_series", ManagerData.CurrentLevel.ToString(), Economy.TotalCash.ToString(), SOLO_PLAY_COIN_VALUE.ToString(), "", "", "");
            Economy.SubtractCash(SOLO_PLAY_COIN_VALUE);
            GameEvents.RaiseOnRefreshEconomyWithAnim();
            // The game starts only after the charge and the economy refresh, so a failed balance
            // check starts nothing.
            Instance.StartNewGameInternal(isRematch);
        }
    }

    /// <summary>
    /// Entry after a watched video; tracks the grant, then starts with no coin cost and passes the
    /// rematch flag through.
    /// </summary>
    public static void StartNewGamePostVideoWithTracking(bool isRematch = false) {
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "solo_series", "", "", "");
        Instance.StartNewGameInternal(isRematch);
    }

    /// <summary>
    /// Same as StartNewGamePostVideoWithTracking but always tracked as a main start.
    /// </summary>
    public static void StartNewGamePostVideo() {
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "solo_series", "", "", "");
        Instance.StartNewGameInternal();
    }

    public static bool IsSoloSeriesGameActive {
        get {
            // Active means the UI holds a current solo game; game state is not checked.
            MultiPlayerGame game = UIController.instance.GetCurrentSoloPlayGame();
            return (game != null);
        }
    }

    /// <summary>
    /// Builds a game against the bot for the current level and opens its start screen. Per-game
    /// mode flags are copied into ManagerData first, so later calls read the mode fixed at this
    /// start rather than re-reading SavedExperiment.
    /// </summary>
    private void StartNewGameInternal(bool isRematch = false, bool isLevelUpStart = false) {
        MultiPlayerGame newGame = new MultiPlayerGame();

        if (_managerData.CurrentLevel == 0) {
            // The first start promotes level 0 to 1, so BotInfo and the per-level probability
            // lists below index level 1.
            _managerData.CurrentLevel = 1;
        }

        ManagerData.IsCatchOwlEnabledForCurrentLevel = IsCatchTheOwlFeatureEnabled;
        if (IsCatchTheOwlFeatureEnabled) {
            // Owl state is reset for the new game: the catch-all roll is made once, ":" is an
            // empty catch record for both user and bot, and the bot's owl position is marked as
            // not yet calculated.
            CalculateAllOwlsCatchingProbabilityForBot();
            ManagerData.OwlCatchStatus = ":";
            ToggleOwlPositionCalculatedForBot(false);
        }
        ManagerData.Is5ModeGameplayEnabledForCurrentLevel = Is5ModeGameplayEnabled;
        if (Is5ModeGameplayEnabled) {
            //Reset Data
            ManagerData.RoundNo = 0;
            ToggleRoundInfoSeenState(false);
        }

        // The bot's refid, picture and seeded name become the opponent of the new game on a MINI_9
        // grid.
        Dictionary<string, string> info = BotInfo;
        newGame.CreateNewGame(info["refid"], info["pic"], info["name"], GRIDTYPE.MINI_9, false, 0);
        GameController.currentGame = newGame;
        Util.CurScreen = 8;
        UIController.instance.ShowGameStartScreen(newGame, 2);

        String type = "main";
        // level_up takes priority over rematch when both flags are set; otherwise the start is
        // tracked as "main".
        if (isLevelUpStart) {
            type = "level_up";
        } else if (isRematch) {
            type = "rematch";
        }
        Track.TrackCounter("game", newGame.GameId, "start", "solo_series", type, "solo", info["refid"], "", "");
    }

    public Dictionary<string, string> GetBotInfo(int level) {
        // Level 0 is treated as 1 so a series that has not started still has a valid bot.
        int levelInternal = (level == 0) ? 1 : level;
        Dictionary<string, string> botInfo = GetBaseBotInfo(levelInternal);
        // The base name is always replaced by a name picked from the level and the stored random
        // seed, so the seed keeps the name the same for a given level.
        botInfo["name"] = GetBotName(levelInternal, ManagerData.RandomSeed);
        return botInfo;
    }

    internal static Dictionary<string, string> GetBaseBotInfo(int levelInternal) {
        Dictionary<string, string> botInfo;

        // More than five levels means the ten-level variant. Neighbouring levels share a picture
        // there, e.g. levels 1 and 2 both use solo_1.
        if (NumberOfLevels > 5) {
            switch (levelInternal) {
            case 1:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 1",
                    ["name"] = "Bot1",
                    ["pic"] = "solo_1",
                    ["refid"] = "%SOLOPLAY%1"
                };
                break;
            case 2:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 2",
                    ["name"] = "Bot2",
                    ["pic"] = "solo_1",
                    ["refid"] = "%SOLOPLAY%2"
                };
                break;
            case 3:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 3",
                    ["name"] = "Bot3",
                    ["pic"] = "solo_2",
                    ["refid"] = "%SOLOPLAY%3"
                };
                break;
            case 4:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 4",
                    ["name"] = "Bot4",
                    ["pic"] = "solo_2",
                    ["refid"] = "%SOLOPLAY%4"
                };
                break;
            case 5:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 5",
                    ["name"] = "Bot5",
                    ["pic"] = "solo_3",
                    ["refid"] = "%SOLOPLAY%5"
                };
                break;
            case 6:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 6",
                    ["name"] = "Bot6",
                    ["pic"] = "solo_3",
                    ["refid"] = "%SOLOPLAY%6"
                };
                break;
            case 7:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 7",
                    ["name"] = "Bot7",
                    ["pic"] = "solo_4",
                    ["refid"] = "%SOLOPLAY%7"
                };
                break;
            case 8:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 8",
                    ["name"] = "Bot8",
                    ["pic"] = "solo_4",
                    ["refid"] = "%SOLOPLAY%8"
                };
                break;
            case 9:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 9",
                    ["name"] = "Bot9",
                    ["pic"] = "solo_5",
                    ["refid"] = "%SOLOPLAY%9"
                };
                break;
            case 10:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 10",
                    ["name"] = "Bot10",
                    ["pic"] = "solo_5",
                    ["refid"] = "%SOLOPLAY%10"
                };
                break;
            // Levels above 10 fall here and reuse level 9's bot and refid under the level 10 panel
            // name.
            default:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 10",
                    ["name"] = "Bot9",
                    ["pic"] = "solo_5",
                    ["refid"] = "%SOLOPLAY%9"
                };
                break;
            }
        } else {
            switch (levelInternal) {
            case 1:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 1",
                    ["name"] = "Bot1",
                    ["pic"] = "solo_1",
                    ["refid"] = "%SOLOPLAY%1"
                };
                break;
            case 2:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 2",
                    ["name"] = "Bot2",
                    ["pic"] = "solo_2",
                    ["refid"] = "%SOLOPLAY%2"
                };
                break;
            case 3:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 3",
                    ["name"] = "Bot3",
                    ["pic"] = "solo_3",
                    ["refid"] = "%SOLOPLAY%3"
                };
                break;
            case 4:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 4",
                    ["name"] = "Bot4",
                    ["pic"] = "solo_4",
                    ["refid"] = "%SOLOPLAY%4"
                };
                break;
            // Five-level table: every level from 5 up, and any other unmatched value, gets the
            // level 5 bot.
            default:
                botInfo = new Dictionary<string, string>() {
                    ["panelName"] =  Runtime.SoloSeriesFeatureName + " - Level 5",
                    ["name"] = "Bot5",
                    ["pic"] = "solo_5",
                    ["refid"] = "%SOLOPLAY%5"
                };
                break;
            }
        }

        return botInfo;
    }

    /// <summary>
    /// Name table keyed first by level, then by seed. Seeds 0 to 3 have their own entries; any
    /// other seed takes each level's default. Level 10 and any unmatched level use the last table.
    /// </summary>
    internal static String GetBotName(int lvl, int seed) {
        switch (lvl) {
        case 1:
            switch (seed) {
            case 0:
                return "Robust-tic";
            case 1:
                return "Genie";
            case 2:
                return "Wordator";
            case 3:
                return "Crankster";
            default:
                return "L3RR3R";
            }
        case 2:
            switch (seed) {
            case 0:
                return "Tin-Can";
            case 1:
                return "Crankster";
            case 2:
                return "L3RR3R";
            case 3:
                return "Polka-Bot";
            default:
                return "Tin-Box";
            }
        case 3:
            switch (seed) {
            case 0:
                return "Cavalier";
            case 1:
                return "Buttery";
            case 2:
                return "Turretoid";
            case 3:
                return "Rectifier";
            default:
                return "Word-X";
            }
        case 4:
            switch (seed) {
            case 0:
                return "Tech-Box";
            case 1:
                return "Equalizer";
            case 2:
                return "Tin-Box";
            case 3:
                return "Tile-Tank";
            default:
                return "WordMax";
            }
        case 5:
            switch (seed) {
            case 0:
                return "Obotify";
            case 1:
                return "Rapbot";
            case 2:
                return "Tech-Box";
            case 3:
                return "Piledriver";
            default:
                return "Rectifier";
            }
        case 6:
            switch (seed) {
            case 0:
                return "Die-Odd";
            case 1:
                return "Wordator";
            case 2:
                return "Word X";
            case 3:
                return "Wordpool";
            default:
                return "Equalizer";
            }
        case 7:
            switch (seed) {
            case 0:
                return "Captivator";
            case 1:
                return "Vector";
            case 2:
                return "Terminator";
            case 3:
                return "Terminator";
            default:
                return "Wordpool";
            }
        case 8:
            switch (seed) {
            case 0:
                return "Grid-Radar";
            case 1:
                return "Dominator";
            case 2:
                return "WordMax";
            case 3:
                return "Spellmaster";
            default:
                return "Polka-Bot";
            }
        case 9:
            switch (seed) {
            case 0:
                return "Intelligentia";
            case 1:
                return "Captivator";
            case 2:
                return "Scrabbloid";
            case 3:
                return "Dominator";
            default:
                return "Scrabbloid";
            }
        default:
            switch (seed) {
            case 0:
                return "Project-IQ";
            case 1:
                return "Terminator";
            case 2:
                return "Quick-Hand";
            case 3:
                return "Ultimater";
            default:
                return "Quick-Hand";
            }
        }
    }

    public static bool IsRandomOppSurfacingEnabledForLevel(int level) {
        // Clamps the level into 1..NumberOfLevels before indexing the zero-based runtime list:
        // level 0 reads entry 0, and level 12 with ten levels reads entry 9. It is false whenever
        // round-based play is off.
        level = Mathf.Max(1, level);
        level = Mathf.Min(level, NumberOfLevels);
        return Is5ModeGameplayEnabled && ((Runtime.SoloSeriesRandomOppSurfacing[level - 1] == 1) ? true : false);
    }

    static bool Is5ModeGameplayEnabled {
        // Any nonzero experiment turns on round-based play, so the owl mode (experiment 2) always
        // runs with it.
        get { return (ManagerData.SavedExperiment != 0) ? true : false; }
    }

    bool IsCatchTheOwlFeatureEnabled {
        get {
            return (ManagerData.SavedExperiment == 2) ? true : false;
        }
    }

    /// <summary>
    /// Picks the owl's cell for the next turn and stores it in ManagerData.OwlPosition as row *
    /// GridDim + column, with X as the row and Y as the column. Moves are generated if the list is
    /// empty; with none to play, the position is left unchanged.
    /// </summary>
    public static void CalculateOwlPosition(MultiPlayerGame currGame) {
        if (currGame.PossibleMoves.Count == 0) {
            // The rack is chosen by who moved last: the bot's rack when the user played last,
            // otherwise the user's rack.
            String rackToGenPossMoves = currGame.LastPlayedBy == UserWrapper.SyncId ?
                currGame.BotRack : currGame.Rack;
            currGame.GeneratePossibleMoves(rackToGenPossMoves);
        }

        if (currGame.PossibleMoves.Count == 0) {
            return;
        }

        currGame.PossibleMoves.Sort(GameController.data.SortPossibleMoveListByScore);
        // After sorting, the last move holds the top score; the list is not empty here.
        int maxScore = currGame.PossibleMoves[currGame.PossibleMoves.Count - 1].Score;
        // Only moves scoring at least 70% of the best count, truncated: a best score of 30 gives a
        // threshold of 21, so the best move always qualifies.
        int requiredStrengthWordScore = (int)(0.7f * maxScore);
        List<Move> sortedPossMovesList = new List<Move>();
        try {
            sortedPossMovesList.AddRange(currGame.PossibleMoves.Where<Move>
                (m => m.Score >= requiredStrengthWordScore));
        } catch (Exception ex) {
            // On failure the candidates shrink to the single best move after a fresh sort.
            Debug.LogError("Moves are generating! " + ex.Message);
            currGame.PossibleMoves.Sort(GameController.data.SortPossibleMoveListByScore);
            sortedPossMovesList = new List<Move>() {
                currGame.PossibleMoves[currGame.PossibleMoves.Count - 1]
            };
            
        }

        Move moveFinalized = new Move();
        bool found = false;
        while (!found) {
            // Draws candidates at random. After the first turn any one is accepted; on the first
            // turn a down word must run past row 4.
            int index = PSUtil.getRandomIntInRange(0, sortedPossMovesList.Count);
            moveFinalized = sortedPossMovesList[index];
            if (currGame.TurnCount > 0) {
                found = true;
            } else {
                // Word.Length - 1 is the last row the down word covers when it starts at X.
                if (moveFinalized.IsAcross || moveFinalized.X + moveFinalized.Word.Length - 1 > 4) {
                    found = true;
                }
            }
        }
        // The move the owl sits on is stored as well as the cell.
        ManagerData.OwlCatchingMove = moveFinalized;
        int X = -1, Y = -1;
        // An across word keeps its row and varies the column over its letters; the draw repeats
        // until it lands on a cell that is not already completed.
        if (moveFinalized.IsAcross) {
            X = moveFinalized.X;
            while (Y == -1) {
                int yTillWhere = PSUtil.getRandomIntInRange(0, moveFinalized.Word.Length);
                int completeX = (X * currGame.GridDim) + (moveFinalized.Y + yTillWhere);
                if (!GameController.data.IsBoardSlotCompleted(completeX)) {
                    // On the first turn cell 40 is excluded for across words; for down words every
                    // cell up to 40 is excluded.
                    if (currGame.TurnCount == 0 && (completeX == 40)) {
                    } else {
                        Y = moveFinalized.Y + yTillWhere;
                    }
                }
            }
        } else {
            Y = moveFinalized.Y;
            while (X == -1) {
                int xTillWhere = PSUtil.getRandomIntInRange(0, moveFinalized.Word.Length);
                // A down word keeps its column and varies the row, using the same row * GridDim +
                // column index.
                int completeX = ((moveFinalized.X + xTillWhere) * currGame.GridDim) + Y;
                if (!GameController.data.IsBoardSlotCompleted(completeX)) {
                    if (currGame.TurnCount == 0 && (completeX <= 40)) {
                    } else {
                        X = moveFinalized.X + xTillWhere;
                    }
                }
            }
        }
        ManagerData.OwlPosition = (X * GameController.currentGame.GridDim) + Y;
    }

    private static void CalculateAllOwlsCatchingProbabilityForBot() {
        // Rolls once per game whether the bot catches every owl. The level is mapped from 0 to 1
        // and then made zero-based for the list, e.g. a probability of 30 at the level and a roll
        // of 12 gives catch-all.
        List<int> probabilitiesList = Runtime.SoloSeriesBotOwlCatchingProbability;
        int level = (ManagerData.CurrentLevel == 0) ? 1 : ManagerData.CurrentLevel;
        level -= 1;
        int number = PSUtil.getRandomIntInRange(0, 100);
        ManagerData.CatchAllOwls = (number < probabilitiesList[level]) ? true : false;
    }

    /// <summary>
    /// Per-turn decision for the bot: never when the owl mode was off at game start, always when
    /// catch-all was rolled, otherwise a fresh roll against the per-level turn chance.
    /// </summary>
    public static bool CheckIfBotWillCatchOwlInThisTurn() {
        if (!ManagerData.IsCatchOwlEnabledForCurrentLevel) {
            return false;
        }
        if (ManagerData.CatchAllOwls) {
            return true;
        }
        int number = PSUtil.getRandomIntInRange(0, 100);
        int chances = Runtime.SoloSeriesBotOwlCatchingProbabilityForTurn[ManagerData.CurrentLevel - 1];
        return (number < chances) ? true : false;
    }

    public static void ToggleOwlPositionCalculatedForBot(bool owlAnimShown) {
        ManagerData.BotOwlPosCalculated = owlAnimShown;
    }

    public static void ToggleRoundInfoSeenState(bool roundInfoSeen) {
        ManagerData.RoundInfoPopupSeen = roundInfoSeen;
    }

    /// <summary>
    /// OwlCatchStatus is "user:bot", one '1' (caught) or '0' (missed) per finished round. For
    /// "101:10", user round 2 gives "0" and bot round 3 gives "-1", meaning not yet recorded.
    /// Rounds below 1 read as round 1.
    /// </summary>
    public static string IsOwlCatchedForThisRound(int roundNo, bool userStatus = true) {
        string[] splitValues = ManagerData.OwlCatchStatus.Split(':');
        roundNo = Mathf.Max(roundNo, 1);
        if (userStatus) {
            string userStatusArray = splitValues[0];
            if (userStatusArray.Length >= roundNo) {
                return userStatusArray[(roundNo - 1)].ToString();
            }
            return "-1";
        } else {
            string opponentStatusArray = splitValues[1];
            if (opponentStatusArray.Length >= roundNo) {
                return opponentStatusArray[(roundNo - 1)].ToString();
            }
            return "-1";
        }
    }

    /// <summary>
    /// Appends at most one result per side per round: the side's record must be shorter than
    /// RoundNo, so a second update in the same round is ignored. Tracking fires before the append,
    /// so it sees the catches before this one.
    /// </summary>
    public static void UpdateOwlCatchStatus(bool userTurn = true, bool owlCatched = false) {
        string updateValue = (owlCatched) ? "1" : "0";
        string[] splitValues = ManagerData.OwlCatchStatus.Split(':');
        if (userTurn) {
            if (splitValues[0].Length < ManagerData.RoundNo) {
                FireOwlScoreTracking(true, owlCatched);
                splitValues[0] += updateValue;
            }
        } else {
            if (splitValues[1].Length < ManagerData.RoundNo) {
                FireOwlScoreTracking(false, owlCatched);
                splitValues[1] += updateValue;
            }
        }
        // Both parts are rejoined even when nothing was appended, so the stored string keeps its
        // "user:bot" shape.
        ManagerData.OwlCatchStatus = splitValues[0] + ":" + splitValues[1];
    }

    public static int FetchNoOfOwlsCatched(bool forUser) {
        string[] splitValues = ManagerData.OwlCatchStatus.Split(':');
        string userOrOpponentStr = (forUser) ? splitValues[0] : splitValues[1];
        // Counts catches only; '0' entries for missed rounds are ignored.
        return userOrOpponentStr.Count(state => state == '1');
    }

    public static bool ShowGameOverOwlAnim(MultiPlayerGame game) {
        // The animation needs a finished owl game in which either side caught the owl in all five
        // rounds.
        return (game != null) && game.GameOver && game.isCatchTheOwlGame() && ((FetchNoOfOwlsCatched(true) == NUMBER_OF_ROUNDS) || (FetchNoOfOwlsCatched(false) == NUMBER_OF_ROUNDS));
    }

    static void FireOwlScoreTracking(bool userTurn, bool owlCatched) {
        int noOfOwlsCatched = FetchNoOfOwlsCatched(userTurn);
        // Points per owl come from the first runtime entry. With 2 prior catches and 10 points,
        // score is 20, and 30 if this turn caught one; the turn number is TurnCount + 1.
        int score = noOfOwlsCatched * Runtime.SoloSeriesOwlPoints[0];
        int scoreWithCatchedOwl = (owlCatched) ? (score + Runtime.SoloSeriesOwlPoints[0]) : score;

        if (GameController.currentGame != null) {
            Track.TrackCounter("game", GameController.currentGame.GameId, "owl_score"
            , (GameController.currentGame.TurnCount + 1).ToString(), score.ToString(), scoreWithCatchedOwl.ToString(),
            GameController.currentGame.GetOpponentRefId(), "", "");
        }
    }

    /// <summary>
    /// Counts the distinct possible moves whose letters cover the owl's cell. A move is identified
    /// by word, score, position and direction, so moves equal in all of these count once. Any
    /// exception during the scan gives 0.
    /// </summary>
    public static int FetchAllPossibleOwlCatchingMoves(MultiPlayerGame currGame) {
        HashSet<string> possOwlCatchingWords = new HashSet<string>();
        try {
            foreach (Move m in currGame.PossibleMoves) {
                string moveStr = m.Word + ":" + m.Score + ":" + m.X + ":" + m.Y + ":" + m.IsAcross;
                if (possOwlCatchingWords.Contains(moveStr)) {
                    continue;
                }

                if (m.IsAcross) {
                    int x = m.X;
                    // For an across word, the row stays fixed and the loop stops at the first
                    // letter on the owl cell.
                    for (int yTillWhere = 0; yTillWhere < m.Word.Length; yTillWhere++) {
                        int completeX = (x * currGame.GridDim) + (m.Y + yTillWhere);
                        if (completeX == ManagerData.OwlPosition) {
                            possOwlCatchingWords.Add(moveStr);
                            break;
                        }
                    }
                } else {
                    int y = m.Y;
                    // For a down word, the column stays fixed and the row advances with each
                    // letter.
                    for (int xTillWhere = 0; xTillWhere < m.Word.Length; xTillWhere++) {
                        int completeY = ((m.X + xTillWhere) * currGame.GridDim) + y;
                        if (completeY == ManagerData.OwlPosition) {
                            possOwlCatchingWords.Add(moveStr);
                            break;
                        }
                    }
                }
            }
        } catch (Exception ex) {
            Debug.LogError("Moves are generating! " + ex.Message);
            return 0;
        }
        return possOwlCatchingWords.Count;
    }
}
