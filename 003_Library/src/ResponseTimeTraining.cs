/*
 * Tracks a player's response-time training points in multiplayer games, turns the running total
 * into a tiered level and limits how many points count per day. Unlocking and the daily window
 * come first, through CheckAndUnlockResponseTimeTraining and GetStartAndEndTime. After that, each
 * move goes through UpdateDailyProgress, which asks GetProgressMultiplier for a signed point
 * change, checks the two CanModify gates, updates totalProgress and dailyProgress, recomputes the
 * next and current level, and sends tracking. Points are mirrored into Game's stored values so
 * UpdateUserProgress can reload them. Level thresholds and penalties come from Runtime. One shared
 * instance, set in Awake, serves the static badge and reset helpers and the popup-close callbacks.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResponseTimeTraining : MonoBehaviour {
    
    /// <summary>
    /// Tiers in ascending order. The code indexes Enum.GetValues by position and compares int
    /// values, so NONE stays first, Bonus last, and the order matches the point thresholds.
    /// </summary>
    public enum PlayerLevel {
        NONE = 0,
        Speedy,
        Flashy,
        Supersonic,
        Bonus
    };

    /// <summary>
    /// Cap on dailyProgress: once it reaches this value, gains count toward neither the daily nor
    /// the total points, while penalties still apply.
    /// </summary>
    public const int MAX_PROGRESS_ALLOWED_IN_DAY = 10; 
    /// <summary>
    /// Values stored under RESPONSE_TIME_IN_GAME_NOTIF. CheckAndShowInGameNotif shows the
    /// notification only when the stored value equals SHOW_IN_GAME_NOTIF.
    /// </summary>
    public const int SHOW_IN_GAME_NOTIF = 1;
    public const int DONT_SHOW_IN_GAME_NOTIF = 0;
    /// <summary>
    /// Compared against Game.TotalTurnCount; unlocking waits until the player has at least this
    /// many turns.
    /// </summary>
    public const int MIN_MOVES_TO_UNLOCK_RTT = 30;
    private const int MIN_PROGRESS_ALLOWED_IN_DAY = 0;
    /// <summary>
    /// Shares of the bot pool for stored bot levels 0 to 3 in SetMultiBotResponseTimeLevels. They
    /// sum to 1.0, but truncation over 56 bots assigns only 55.
    /// </summary>
    private const float BOT_LEVEL_0_CHANCE = 0.2f;
    private const float BOT_LEVEL_1_CHANCE = 0.5f;
    private const float BOT_LEVEL_2_CHANCE = 0.2f;
    private const float BOT_LEVEL_3_CHANCE = 0.1f;
    /// <summary>
    /// Sprite names loaded from the popup asset bundle for the three badge tiers.
    /// </summary>
    private const string BOLT_LEVEL_SPEEDY = "Bolt 1";
    private const string BOLT_LEVEL_FLASHY = "Bolt 2";
    private const string BOLT_LEVEL_SUPERSONIC = "Bolt 3";
    
    /// <summary>
    /// End of the current daily window in seconds, copied from or written to
    /// Game.EndResponseTimeTs; GetTimeLeft counts down to it.
    /// </summary>
    private long endTs = 0L; 
    /// <summary>
    /// Running total and today's count, mirrors of Game.TotalResponseTimePoints and
    /// Game.DailyResponseTimePoints. Both are clamped at zero whenever they are changed here.
    /// </summary>
    private int totalProgress = 0; 
    private int dailyProgress = 0; 
    private bool featureUnlocked = false; 
    private bool showFtue = false; 
    /// <summary>
    /// Set by a rewarded level rise in SetPlayerCurrentLevel; cleared by later recalculations or by
    /// SetLevelUpdatedFalse.
    /// </summary>
    private bool levelUpdated = false; 
    /// <summary>
    /// Result of the last CanShowGemIcon call. CanShowGemIconAnim refuses to animate unless it is
    /// true, so CanShowGemIcon has to run first.
    /// </summary>
    private bool gemShownInGameBoard = false; 
    

    /// <summary>
    /// Set in Awake. The static helpers and popup callbacks go through it, so they need this
    /// component to have awoken.
    /// </summary>
    public static ResponseTimeTraining instance;

    private const string PLAYERPREF_RESPONSE_TIME_INTRO = "RESPONSE_TIME_INTRO";
    public const string PLAYEPREF_KEY_FOR_FTUE_VAR_1 = "RESP_TIME_FTUE_VAR_1";

    /// <summary>
    /// Turn threshold a game must pass to count: the progress checks need more than this, the gem
    /// icon check at least this.
    /// </summary>
    private const int MIN_MPGAME_TURNCOUNT_FOR_RESP_TIME = 2;
    
    private const int DAILY_PROGRSS_TO_SHOW_FTUE_VAR_1 = 4;

    public GameObject responseTimeFtuePrefab;
    public GameObject responseTimeCongratsPrefab;
    public GameObject responseTimeIntroScreenPrefab;
    public GameObject responseTimeFtuePrefabVar1;

    private PlayerLevel currentLevel;
    private PlayerLevel nextLevel;
    /// <summary>
    /// Raised by SetPlayerCurrentLevel when the total reaches the bonus threshold.
    /// ResetProgressFromBonusLevel acts only while it is set, and clears it.
    /// </summary>
    public static bool bonusLevelUpdated = false;

    private GameObject responseTimePanel;
    private GameObject responseTimeFtue;
    private GameObject responseTimeCongrats;
    private GameObject responseTimeIntroScreen;
    private GameObject rippleEffect;

    public const string PLAYERPREF_KEY_RESP_MBOX_BRONZE = "RESP_MBOX_BRNOZE";
    public const string PLAYERPREF_KEY_RESP_MBOX_SILVER = "RESP_MBOX_SILVER";
    public const string PLAYERPREF_KEY_RESP_MBOX_GOLDEN = "RESP_MBOX_GOLDEN";
    
    public const int RESP_MBOX_GRANTED = 1;
    public const int RESP_MBOX_NOT_GRANTED = 0; 

    public bool ShowFtue
    {
        get
        {
            return showFtue;
        }
    }

    public PlayerLevel CurrentLevel
    {
        get
        {
            return currentLevel;
        }
    }
    
    public PlayerLevel NextLevel
    {
        get
        {
            return nextLevel;
        }
    }
    
    public bool FeatureUnlocked
    {
        get
        {
            return featureUnlocked;
        }
    }
    
    public bool LevelUpdated
    {
        get
        {
            return levelUpdated;
        }
    }

    void Awake()
    {
        // The most recently awakened component becomes the shared instance.
        instance = this;
    }

    /// <summary>
    /// Runs at most once per install. An existing RESPONSE_TIME_TRAINING key restores the unlocked
    /// flag with no further work. Otherwise, the first call with enough total turns writes the key
    /// and starts the feature.
    /// </summary>
    public void CheckAndUnlockResponseTimeTraining()
    {
        if(featureUnlocked)
        {
            return;
        }

        if(PlayerPrefs.HasKey("RESPONSE_TIME_TRAINING"))
        {
            featureUnlocked = true;
            Logger.Log("Feature is already unlocked");
            return;
        }
        
        if(Game.TotalTurnCount < ResponseTimeTraining.MIN_MOVES_TO_UNLOCK_RTT)
        {
            return;
        }

        // featureUnlocked is set before GetStartAndEndTime because that method returns early while
        // it is false. The level calls pass false, so the starting level is computed without
        // queuing the panel.
        PlayerPrefs.SetInt("RESPONSE_TIME_TRAINING", 0);
        PlayerPrefs.Save();
        featureUnlocked = true;
        GetStartAndEndTime();
        SetPlayerNextLevel();
        SetPlayerCurrentLevel(false);
        Logger.Log("Feature is now unlocked");
    }

    /// <summary>
    /// Decides showFtue. A leftover RESPONSE_TIME_TRAINING_FTUE key is moved into the seen list
    /// under both ids and then deleted, so the HasSeenFTUE check below sees it.
    /// </summary>
    public void CheckForFtue()
    {
        if(!featureUnlocked)
        {
            return;
        }
        
        if(PlayerPrefs.HasKey("RESPONSE_TIME_TRAINING_FTUE"))
        {
            Game.AddToFtueSeenList("rt");
            Game.AddToFtueSeenList("rtV2");
            PlayerPrefs.DeleteKey("RESPONSE_TIME_TRAINING_FTUE");
            PlayerPrefs.Save();
        }

        // The last enum value is Bonus, so players already at Bonus are not offered the FTUE. When
        // neither branch applies, showFtue keeps its previous value.
        Array levels = GetEnumAsArray();
        PlayerLevel maxLevel = (PlayerLevel)levels.GetValue(levels.Length - 1);
        if(Game.HasSeenFTUE("rt") || Game.HasSeenFTUE("rtV2"))
        {
            Logger.Log("Has seen the FTUE");
            showFtue = false;
        }
        else if(Game.TotalTurnCount >= 31 && currentLevel != maxLevel)
        {
            showFtue = true;
            Logger.Log("Will now see the FTUE");
        }
    }
    
    public void ShowRespTimeTrainingFtueForCurrentGame()
    {
        // Unsubscribes itself first, so as a popup-close handler it runs once per subscription.
        BingoPopup.DoOnClose -= instance.ShowRespTimeTrainingFtueForCurrentGame;
        if(GameController.data != null)
        {
            ShowRespTimeTrainingFtue(GameController.currentGame);
        }
    }

    public void ShowRespTimeTrainingFtue(MultiPlayerGame mpGame)
    {
        if(CanShowRespTimeTrainingFtue(mpGame))
        {
            // showFtue is cleared before the screen check, so even when the current screen is not
            // 3 the FTUE is not offered again until CheckForFtue sets the flag.
            showFtue = false;
            var ftuePrefab = responseTimeFtuePrefab;
            if(Util.CurScreen == 3 && GameController.data != null)
            {
                // The FTUE object is created once under the letter tile canvas and then reused;
                // SetAsLastSibling draws it above the canvas's other children.
                if(responseTimeFtue == null)
                {
                    responseTimeFtue = (GameObject)Instantiate(ftuePrefab, GameController.data.letterTileCanvas.transform);
                }
                responseTimeFtue.SetActive(true);
                responseTimeFtue.transform.SetAsLastSibling();
                responseTimeFtue.GetComponent<ResponseTimeFtue>().Init();
                Game.AddToFtueSeenList("rtV2");
                Track.TrackCounter("dialog", "", "", "rt_ftue", "view");
            }
        }
    }

    /// <summary>
    /// Excludes mini games, bot games whose opponent id is %BOT%, and players holding the variant-1
    /// key. Otherwise it needs showFtue plus the same conditions that show the gem icon.
    /// </summary>
    public bool CanShowRespTimeTrainingFtue(MultiPlayerGame mpGame)
    {
        if(mpGame == null || mpGame.IsMiniGame())
        {
            return false;
        }

        if(mpGame.Bot && mpGame.GetOpponentRefId() == "%BOT%")
        {
            return false;
        }
        
        if(PlayerPrefs.HasKey(PLAYEPREF_KEY_FOR_FTUE_VAR_1))
        {
            return false;
        }
        return showFtue && CanShowGemIcon(mpGame);
    }

    /// <summary>
    /// Opens or keeps the daily window; bot levels are refreshed first in every case. If a stored
    /// end time exists and server time has not passed it, nothing else changes. If it has passed,
    /// daily progress is zeroed and a new window begins. A stored end time of 0, as after
    /// ResetData, also begins a new window.
    /// </summary>
    public void GetStartAndEndTime()
    {

        if (!featureUnlocked)
        {
            return;
        }

        // Set Bot reponse Time Levels to see the bot response time levels
        SetMultiBotResponseTimeLevels();

        long currentTimestamp = Game.ServerTime;
        if (Game.EndResponseTimeTs > 0)
        {
            endTs = Game.EndResponseTimeTs;
            if (currentTimestamp > endTs)
            {
                dailyProgress = 0;
                Game.DailyResponseTimePoints = dailyProgress;
            }
            else
            {
                return;
            }
        }
        System.DateTime Today = System.DateTime.Today;
        // DateTime.Today is local midnight, so TimeOfDay is zero and TimeToComplete is 24 hours;
        // EndTime is therefore the next local midnight, expressed in UTC.
        System.TimeSpan TimeToComplete = TimeSpan.FromHours(24) - Today.TimeOfDay;

        // Calculate end of 24 hours period
        System.DateTime EndTime = Today.Add(TimeToComplete).ToUniversalTime();
        int value = 1;
        endTs = PSUtil.ConvertToTimestamp(EndTime) - 1; // To get hh:mm:59 instead of hh:mm:00
        Game.StartResponseTimeTs = currentTimestamp;
        Game.EndResponseTimeTs = endTs;
        // The in-game notification is enabled for the new window unless the player is at Bonus, in
        // which case 0 is stored.
        Array levels = GetEnumAsArray();
        PlayerLevel maxLevel = (PlayerLevel)levels.GetValue(levels.Length - 1);
        if (currentLevel == maxLevel)
        {
            value = 0;
        }
        SetPlayerPrefValueForIngameNotif(value);
    }

    public void SetPlayerPrefValueForIngameNotif(int value = SHOW_IN_GAME_NOTIF)
    {
        PlayerPrefs.SetInt("RESPONSE_TIME_IN_GAME_NOTIF", value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Adds the signed change, clamps at zero, then persists. For example, a total of 3 with a
    /// change of -5 stores 0, not -2.
    /// </summary>
    public void UpdateTotalProgress(int progressMultiplier)
    {
        int tempTotalProgress = totalProgress;
        totalProgress = totalProgress + progressMultiplier;
        if (totalProgress < 0)
        {
            totalProgress = 0;
        }
        Game.TotalResponseTimePoints = totalProgress;
    }

    /// <summary>
    /// Entry point for each move; the multiplier is computed once and shared by both gates. Daily
    /// progress is touched only when the total gate passes. Levels are recomputed with rewards on,
    /// so a level rise here queues the panel for popup close. Tracking receives the total from
    /// before the change so it can report the difference.
    /// </summary>
    public void UpdateDailyProgress(MultiPlayerGame mpGame, int moveType = -10)
    {
        if(!featureUnlocked || mpGame == null || mpGame.IsMiniGame())
        {
            return;
        }
        
        #region Update total resp points
        int progressMultiplier = GetProgressMultiplier(mpGame,moveType);
        if(featureUnlocked)
        {
            if (CanModifyUsersTotalProgress(mpGame, progressMultiplier))
            {
                int tempTotalProgress = totalProgress;
                UpdateTotalProgress(progressMultiplier);
                
                #region Daily resp. points 
                if(CanModifyUsersDailyProgress(mpGame, progressMultiplier))
                {
                    dailyProgress = dailyProgress + progressMultiplier;
                    if (dailyProgress < 0)
                    {
                        dailyProgress = 0;
                    }
                    Game.DailyResponseTimePoints = dailyProgress;
                }
                #endregion
                
                SetPlayerNextLevel();
                SetPlayerCurrentLevel(true);
                SendTrackingForUpdatingProgress(progressMultiplier, moveType,tempTotalProgress );
            }
        }
        #endregion 
    }

    /// <summary>
    /// Maps a point total to a tier without touching any state. Unlike SetPlayerCurrentLevel it
    /// never returns Bonus, so totals past the gold threshold stay Supersonic. Used when deciding
    /// badges.
    /// </summary>
    public PlayerLevel GetPlayerCurrentLevelFromProgress(int totalProgress)
    {
        PlayerLevel playerLevel = PlayerLevel.NONE;
        if (totalProgress >= Runtime.RespTimeGoldPoints)
        {
            playerLevel = PlayerLevel.Supersonic;
        }
        else if (totalProgress >= Runtime.RespTimeSilverPoints)
        {
            playerLevel = PlayerLevel.Flashy;
        }

        else if (totalProgress >= Runtime.RespTimeBronzePoints)
        {
            playerLevel = PlayerLevel.Speedy;
        }

        return playerLevel;
    }

    /// <summary>
    /// Recomputes currentLevel from totalProgress, checking the highest threshold first, so each
    /// tier runs from its own threshold up to the next one. For example, with bronze at 20 and
    /// silver at 50, a total of 49 gives Speedy and 50 gives Flashy.
    /// </summary>
    public void SetPlayerCurrentLevel(bool rewardMysteryBox = true)
    {
        int prevLevel = (int)currentLevel;
        if(totalProgress >= Runtime.RespTimeBonusLevelPoints)
        {
            bonusLevelUpdated = true;
            currentLevel = PlayerLevel.Bonus;
        }
        else if (totalProgress >= Runtime.RespTimeGoldPoints)
        {
            currentLevel = PlayerLevel.Supersonic;
        }
        else if (totalProgress >= Runtime.RespTimeSilverPoints)
        {
            currentLevel = PlayerLevel.Flashy;
        }

        else if (totalProgress >= Runtime.RespTimeBronzePoints)
        {
            currentLevel = PlayerLevel.Speedy;
        }
        else
        {
            currentLevel = PlayerLevel.NONE;
        }
        
        // Only a rise with rewards on flags levelUpdated and makes ShowResponseTimePanel the
        // popup-close action. An equal or lower level clears the flag and removes that handler.
        if(prevLevel < (int)currentLevel && rewardMysteryBox)
        {
            levelUpdated = true;

            BingoPopup.DoOnClose -= ShowResponseTimePanel;
            BingoPopup.DoOnClose = ShowResponseTimePanel;
        }
        else if(prevLevel == (int)currentLevel)
        {
            levelUpdated = false;
            BingoPopup.DoOnClose -= ShowResponseTimePanel;
        }
        else
        {
            levelUpdated = false;
            BingoPopup.DoOnClose -= ShowResponseTimePanel;
        }
    }

    /// <summary>
    /// Clears the static callback on ResponseTimeCongrats before showing the reward popup for the
    /// given box type.
    /// </summary>
    void ShowMysteryBoxRewardPopup(MysteryBox.Mbox mBoxType)
    {
        ResponseTimeCongrats.showMysteryBoxRewardPopup = null;
        UIController.instance.ShowMysteryBoxRewardPopup(mBoxType, true, true, false);
    }

    /// <summary>
    /// Moves a player down from Bonus by removing the points between the gold and bonus thresholds.
    /// For example, with gold at 100 and bonus at 150, a total of 155 becomes 105, stored as both
    /// the total and the last-viewed value. The recomputed level is then Supersonic, without a
    /// reward, and an open panel is reinitialised.
    /// </summary>
    public void ResetProgressFromBonusLevel()
    {
        if(!bonusLevelUpdated)
        {
            return;
        }
        this.currentLevel = PlayerLevel.Supersonic;
        totalProgress = totalProgress - (Runtime.RespTimeBonusLevelPoints - Runtime.RespTimeGoldPoints);
        Game.TotalResponseTimePoints = totalProgress;
        Game.LastPanelViewResponseTimePoints = totalProgress;
        bonusLevelUpdated = false;
        SetPlayerCurrentLevel(false);
        SetPlayerNextLevel();
        if(ResponseTimePanel.instance != null)
        {
            ResponseTimePanel.instance.Init();
        }
    }

    /// <summary>
    /// The next tier is the first threshold not yet reached. At or below the bonus points the next
    /// tier is Bonus; above them, nextLevel keeps its old value. For example, a total equal to the
    /// gold threshold gives Bonus.
    /// </summary>
    public void SetPlayerNextLevel()
    {
        if (totalProgress < Runtime.RespTimeBronzePoints)
        {
            nextLevel = PlayerLevel.Speedy;
        }
        else if (totalProgress < Runtime.RespTimeSilverPoints)
        {
            nextLevel = PlayerLevel.Flashy;
        }
        else if (totalProgress < Runtime.RespTimeGoldPoints)
        {
            nextLevel = PlayerLevel.Supersonic;
        }
        else if(totalProgress <= Runtime.RespTimeBonusLevelPoints)
        {
            nextLevel = PlayerLevel.Bonus;
        }
    }

    /// <summary>
    /// Returns the threshold of nextLevel, or, when an index is given, of tier index+1 in enum
    /// order, so 0 means Speedy and 3 means Bonus. Index 4 falls outside the array and GetValue
    /// throws. NONE yields 0.
    /// </summary>
    public int GetTargetPoints(int index=-1)
    {
        int points = 0;
        PlayerLevel level = nextLevel;

        if(index!=-1)
        {
            index = index+1;
            level = (PlayerLevel)GetEnumAsArray().GetValue(index);
        }

        switch (level)
        {
            case PlayerLevel.Speedy:
                points = Runtime.RespTimeBronzePoints;
                break;
            case PlayerLevel.Flashy:
                points = Runtime.RespTimeSilverPoints;
                break;
            case PlayerLevel.Supersonic:
                points = Runtime.RespTimeGoldPoints;
                break;
            case PlayerLevel.Bonus:
                points = Runtime.RespTimeBonusLevelPoints;
                break;
            default:
                Logger.LogWarning("reached max plalevel");
                break;
        }
        return points;
    }

    /// <summary>
    /// Uses the same index rule as GetTargetPoints but returns the width of the tier's point band.
    /// For example, with bronze at 20 and silver at 50, Flashy gives 30; NONE gives 0.
    /// </summary>
    public int GetLevelTargetPoints(int index=-1)
    {
        int points = 0;
        PlayerLevel level = nextLevel;

        if(index!=-1)
        {
            index = index+1;
            level = (PlayerLevel)GetEnumAsArray().GetValue(index);
        }

        int lowerLimit =0;
        int upperLimit = 0;
        
        switch (level)
        {
            case PlayerLevel.Speedy:
                lowerLimit = 0;
                upperLimit = Runtime.RespTimeBronzePoints;
                break;
            case PlayerLevel.Flashy:
                lowerLimit = Runtime.RespTimeBronzePoints;
                upperLimit = Runtime.RespTimeSilverPoints;
                break;
            case PlayerLevel.Supersonic:
                lowerLimit = Runtime.RespTimeSilverPoints;
                upperLimit = Runtime.RespTimeGoldPoints;
                break;
            case PlayerLevel.Bonus:
                lowerLimit = Runtime.RespTimeGoldPoints;
                upperLimit = Runtime.RespTimeBonusLevelPoints;
                break;
            default:
                Logger.LogWarning("reached max plalevel");
                break;
        }

        points = upperLimit - lowerLimit;
        return points;
    }

    /// <summary>
    /// Penalty size for a tier. By default it uses nextLevel, or Bonus if the player is already
    /// there. An index maps to index+1, except the last index 4, which stays Bonus, so 3 and 4 both
    /// give the bonus penalty. NONE shares the Speedy penalty.
    /// </summary>
    public int GetPenalty(int index=-1)
    {
        int points = 0;
        Array levels = GetEnumAsArray();
        int maxLevelLength = levels.Length;
        PlayerLevel level = nextLevel;
        if(currentLevel == (PlayerLevel)levels.GetValue(maxLevelLength -1))
        {
            level = (PlayerLevel)levels.GetValue(maxLevelLength -1);
        }
        if(index!=-1)
        {
            if(index != maxLevelLength - 1)
            {
                index = index + 1;
            }
            level = (PlayerLevel)levels.GetValue(index);
        }
        switch (level)
        {
            case PlayerLevel.NONE:
            case PlayerLevel.Speedy:
                points = Runtime.RespTimePenaltyBronzePoints;
                break;
            case PlayerLevel.Flashy:
                points = Runtime.RespTimePenaltySilverPoints;
                break;
            case PlayerLevel.Supersonic:
                points = Runtime.RespTimePenaltyGoldPoints;
                break;
            case PlayerLevel.Bonus:
                points = Runtime.RespTimePenaltyBonusLevel;
                break;
            default:
                Logger.LogWarning("reached max plalevel");
                break;
        }

        return points;
    }

    /// <summary>
    /// Reloads both counters from Game's stored values and recomputes levels without queuing a
    /// reward panel; ResetData relies on this after zeroing the values.
    /// </summary>
    public void UpdateUserProgress()
    {
        dailyProgress = Game.DailyResponseTimePoints;
        totalProgress = Game.TotalResponseTimePoints;
        SetPlayerNextLevel();
        SetPlayerCurrentLevel(false);
    }

    /// <summary>
    /// Method to decide the reward/penalty  of resptime progress for user based on the move type.
    /// </summary>
    /// <param name="mpGame"> Obj for MultiPlayer game of type MultiPlayerGame</param>
    /// <param name="moveType"> moveType tells about the type of move user has played</param>
    /// <returns></returns>
    public int GetProgressMultiplier(MultiPlayerGame mpGame , int moveType = -10)
    {
        int progressMultiplier = 1;
        if(mpGame == null)
        {
            return 0;
        }

        // multiplier holds the final signed change; progressMultiplier stays 1 and only scales it.
        int multiplier = 0;
        bool forfeitLossAlreadyAdded = false;

        //Reward & Penalty for move done by user 
        if(moveType == 0 || moveType == -1 || moveType == -2 || moveType == -3)
        {
            multiplier = 1;
        }
        else
        {
            //Penalty for Forfeiting Game
            if(UserWrapper.SyncId == mpGame.Player1RefId)
            {
                if(mpGame.GameStatus == -5)
                {
                    multiplier = -1 * Runtime.RespTimePenaltyForfeitGame;
                    forfeitLossAlreadyAdded = true;
                }
            }
            else if(UserWrapper.SyncId == mpGame.Player2RefId)
            {
                if(mpGame.GameStatus == -6)
                {
                    multiplier = -1 * Runtime.RespTimePenaltyForfeitGame;
                    forfeitLossAlreadyAdded = true;
                }
            }
        }
        
        // When this check on LastPlayed with 86400 seconds (one day) passes and no forfeit was
        // recorded, the result is the negative tier penalty, replacing any earned point. Otherwise
        // move type -3 yields 0, neither earning nor losing. For example, move type 0 with the
        // check failing returns 1.
        if(PSUtil.passesBasicSyncChecks(mpGame.LastPlayed, 86400) && !forfeitLossAlreadyAdded)
        {
            multiplier = -1 * GetPenalty();
        }
        else
        {
            if(moveType == -3)
            {
                multiplier = 0;
            }
        }
        progressMultiplier = progressMultiplier * multiplier;
        return progressMultiplier;
    }

    /// <summary>
    /// Method to decide if user progress should be modified. </br>
    /// (1) For Reward it checks whether if the user has unlocked the feature, and is not a nextLevel </br>
    /// (2) For Penalty it just checks player has unlocked the feature
    /// </summary>
    /// <param name="mpGame"> Obj for MultiPlayer game of type MultiPlayerGame</param>
    /// <param name="progressMultiplier"> </param>
    /// <returns></returns>
    public bool CanModifyUsersDailyProgress(MultiPlayerGame mpGame, int progressMultiplier)
    {
        // The daily count only grows: negative changes are rejected here even though they can
        // still lower the total.
        if(mpGame == null || (mpGame.Bot && mpGame.GetOpponentRefId() == "%BOT%"))
        {
            return false;
        }

        if(progressMultiplier < 0)
        {
            return false;
        }

        // Enum order NONE, Speedy, Flashy, Supersonic, Bonus makes Length - 2 Supersonic, so
        // players at Supersonic earn no daily points. The cap is checked before adding, and
        // positive changes are always 1, so dailyProgress stops at 10.
        Array levels = GetEnumAsArray();
        int secondBestLevelPosition = 2;
        PlayerLevel levelsBelowMax = (PlayerLevel)levels.GetValue(levels.Length - secondBestLevelPosition);
        if(featureUnlocked && mpGame.TurnCount > MIN_MPGAME_TURNCOUNT_FOR_RESP_TIME && currentLevel != levelsBelowMax && (dailyProgress < MAX_PROGRESS_ALLOWED_IN_DAY && dailyProgress >=0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gate for the total. It needs a game that is not a %BOT% game and has passed the turn
    /// threshold. A gain also needs the daily count inside 0 to 9 and a level other than
    /// Supersonic; any negative change passes without those two conditions.
    /// </summary>
    public bool CanModifyUsersTotalProgress(MultiPlayerGame mpGame = null, int progressMultiplier = 0)
    {
        if(mpGame == null || (mpGame.Bot && mpGame.GetOpponentRefId() == "%BOT%"))
        {
            return false;
        }

        Array levels = GetEnumAsArray();
        int secondBestLevelPosition = 2;
        PlayerLevel levelsBelowMax = (PlayerLevel)levels.GetValue(levels.Length - secondBestLevelPosition);
        if (featureUnlocked && mpGame.TurnCount > MIN_MPGAME_TURNCOUNT_FOR_RESP_TIME && (!(dailyProgress >= MAX_PROGRESS_ALLOWED_IN_DAY || dailyProgress < 0 || currentLevel == levelsBelowMax) || progressMultiplier < 0))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also stores its result in gemShownInGameBoard for CanShowGemIconAnim. The icon shows when
    /// the game is live, has at least the minimum turns and the level is not Supersonic. The
    /// LastPlayed check must also fail, so no tier penalty would apply, and the daily cap must not
    /// be reached.
    /// </summary>
    public bool CanShowGemIcon(MultiPlayerGame mpGame)
    {
        if(mpGame == null || (mpGame.Bot && mpGame.GetOpponentRefId() == "%BOT%") || mpGame.GameOver)
        {
            gemShownInGameBoard = false;
            return gemShownInGameBoard;
        }

        Array levels = GetEnumAsArray();
        int secondBestLevelPosition = 2;
        PlayerLevel levelsBelowMax = (PlayerLevel)levels.GetValue(levels.Length - secondBestLevelPosition);

        gemShownInGameBoard = false;
        if(featureUnlocked && mpGame.TurnCount >= ResponseTimeTraining.MIN_MPGAME_TURNCOUNT_FOR_RESP_TIME && !PSUtil.passesBasicSyncChecks(mpGame.LastPlayed, 86400) && currentLevel != levelsBelowMax && (dailyProgress < ResponseTimeTraining.MAX_PROGRESS_ALLOWED_IN_DAY && dailyProgress >= 0))
        {
            gemShownInGameBoard = true;
        }
        return gemShownInGameBoard;
    }

    /// <summary>
    /// Animation needs the icon flagged by the last CanShowGemIcon call and a stricter turn count.
    /// It also allows Supersonic when the total exactly equals the gold threshold, and it accepts a
    /// daily count of 10.
    /// </summary>
    public bool CanShowGemIconAnim(MultiPlayerGame mpGame)
    {
        if (mpGame == null || (mpGame.Bot && mpGame.GetOpponentRefId() == "%BOT%") || mpGame.GameOver)
        {
            return false;
        }

        if(!gemShownInGameBoard)
        {
            return false;
        }

        Array levels = GetEnumAsArray();
        int secondBestLevelPosition = 2;
        int firstBestLevelPosition = Runtime.RespTimeGoldPoints;
        PlayerLevel levelsBelowMax = (PlayerLevel)levels.GetValue(levels.Length - secondBestLevelPosition);
        
        if (featureUnlocked && mpGame.TurnCount > MIN_MPGAME_TURNCOUNT_FOR_RESP_TIME && !PSUtil.passesBasicSyncChecks(mpGame.LastPlayed, 86400) && (currentLevel != levelsBelowMax || totalProgress == firstBestLevelPosition) && (dailyProgress <= MAX_PROGRESS_ALLOWED_IN_DAY && dailyProgress >= 0))
        {
            return true;
        }
        return false;
    }

    public void ShowResponseTimePanel()
    {
        PSScreenManager.ShowPopupImmediate<ResponseTimePanel>();
    }

    /// <summary>
    /// Formats the time until endTs using the two largest units. For example, 90061 seconds gives
    /// "1d 1h" and 3700 gives "1h 1m". Under a minute, or up to a day past the end, it returns
    /// "24h"; more than a day past, an empty string.
    /// </summary>
    public string GetTimeLeft()
    {
        long currentTimestamp = PSUtil.GetCurrentTimestamp();
        long timeLeft = endTs - currentTimestamp;
        System.TimeSpan t = TimeSpan.FromSeconds(timeLeft);
        int days = t.Days;
        int hours = t.Hours;
        int minutes = t.Minutes;
        if(days > 0)
        {
            return days.ToString() + "d " + hours.ToString() + "h";
        }
        else
        {
            if(hours > 0)
            {
                return hours.ToString() + "h " + minutes.ToString() + "m";
            }
            else
            {
                if(minutes > 0)
                    return minutes.ToString() + "m";
                else
                {
                    if(days == 0)
                        return "24h";
                    return "";
                }
            }
        }
    }

    /// <summary>
    /// Resolves a level for refId, defaulting to the local user. Multi bots use the stored random
    /// bot levels, and everyone else is leveled from the given points. The out value is set on
    /// every path, but the badge is allowed only when the feature is unlocked and the level is
    /// above NONE.
    /// </summary>
    public bool CanShowResponseTimeBadge(int totalProgress, out PlayerLevel playerLevel, string refId, bool fromBestMatch = false)
    {
        bool response = false;
        if(string.IsNullOrEmpty(refId))
        {
            refId = UserWrapper.SyncId;
        }
        string friendType = FriendsDataManager.TypeOfFriend(refId);
        if(friendType == "multi_bot")
        {
            // We need to get resp time levls for only multi bots that can refresh after random days between 3-15. On refreshing
            // we need to reset random distribution of resp time levels for a bot
            playerLevel = GetBotResponseTimeLevel(refId);
        }
        else
        {
            playerLevel = GetPlayerCurrentLevelFromProgress(totalProgress);
        }
        
        if(featureUnlocked && playerLevel != PlayerLevel.NONE)
        {
            response = true;
        }
        return response;
    }

    /// <summary>
    /// Removes the pending panel handler before showing the congrats popup, so
    /// ShowResponseTimePanel is no longer called on popup close.
    /// </summary>
    public void ShowResponseTimeCongratsPanel()
    {
        BingoPopup.DoOnClose -= ShowResponseTimePanel;
        PSScreenManager.ShowPopup<ResponseTimeCongrats>();
    }

    public string GetPlayerLevelString()
    {
        return currentLevel.ToString();
    }

    /// <summary>
    /// GetInt returns 0 for a missing key, which equals DONT_SHOW_IN_GAME_NOTIF, so nothing shows
    /// before GetStartAndEndTime writes the key. Players at Supersonic, and players who have seen
    /// neither FTUE, get no notification.
    /// </summary>
    public void CheckAndShowInGameNotif()
    {
        int showNotif = PlayerPrefs.GetInt("RESPONSE_TIME_IN_GAME_NOTIF");
        Array levels = GetEnumAsArray();
        int secondBestLevelPosition = 2;
        PlayerLevel levelsBelowMax = (PlayerLevel)levels.GetValue(levels.Length - secondBestLevelPosition);
        if(showNotif == SHOW_IN_GAME_NOTIF && levelsBelowMax != this.currentLevel  && (Game.HasSeenFTUE("rt") || Game.HasSeenFTUE("rtV2")))
        {
            UIController.instance.ShowInPlayNotif(string.Empty, string.Empty, null, 2);
        }
    }

    /// <summary>
    /// Reassigns random levels across the multi bot pool when the check on the last refresh time
    /// and the stored day count passes. The counts are truncated shares of 56: 11, 28, 11 and 5 for
    /// stored levels 0 to 3. That leaves one bot without an entry, and a missing entry reads as
    /// NONE.
    /// </summary>
    public void SetMultiBotResponseTimeLevels()
    {
        long lastSetTimestamp = Game.LastBotResponseTimeRefreshTs;
        int numDays = Game.BotResponseTimeDaysToRefresh;

        if(PSUtil.passesBasicSyncChecks(lastSetTimestamp, numDays* 24 * 60 * 60))
        {
            Dictionary<string, int> botlevelDict = new Dictionary<string, int>();
            
            int totalMuliBots = 56;
            int bronzeBots = (int)(totalMuliBots * BOT_LEVEL_0_CHANCE);
            int silverBots = (int)(totalMuliBots * BOT_LEVEL_1_CHANCE);
            int greenBots = (int)(totalMuliBots * BOT_LEVEL_2_CHANCE);
            int blueBots = (int)(totalMuliBots * BOT_LEVEL_3_CHANCE);
            int botLevel = 0;
            
            // The enum has five names, so the loop runs for i from 0 to 3 and never reaches the
            // default branch.
            int maxPlayerLevels = Enum.GetNames(typeof(PlayerLevel)).Length -1;
            HashSet<int> checkForDuplicateIndexes = new HashSet<int>();
            int randomIndex = 0;

            for(int i = 0 ; i < maxPlayerLevels;i++)
            {   
                switch(i)
                {
                    case 0:
                        botLevel = bronzeBots;
                        break;
                        
                    case 1:
                        botLevel = silverBots;
                        break;
                        
                    case 2:
                        botLevel = greenBots;
                        break;
                        
                    case 3:
                        botLevel = blueBots;
                        break;
                        
                    default:
                        Logger.LogError("ENUM LENGTH IS GREATER ");
                        break;
                }
                
                // cnt advances only when a new index is also added to the dictionary, so drawing
                // continues until the tier has its count. A repeated index is skipped. An index
                // whose Add throws is logged and stays in the set, so it is not drawn into a tier
                // again.
                for(int cnt = 0; cnt < botLevel;)
                {
                    randomIndex = PSUtil.getRandomIntInRange(0,totalMuliBots);

                    try
                    {
                        bool isUnique = checkForDuplicateIndexes.Add(randomIndex);
                        if (isUnique == true)
                        {
                            botlevelDict.Add(Constants.GET_BOT_INFO(randomIndex)["refid"], i);
                            cnt++;
                        }
                    }
                    catch(Exception e)
                    {
                        Logger.LogWarning("Random Index is:"+ randomIndex);
                    }
                }
            }
            
            // The whole map is replaced rather than merged. The interval and timestamp are stored
            // so the check above can decide when the next refresh happens.
            Game.BotResponseTimeLevelDict = botlevelDict;
            Game.BotResponseTimeDaysToRefresh = PSUtil.getRandomIntInRange(3 , 16);
            Game.LastBotResponseTimeRefreshTs = PSUtil.GetCurrentTimestamp();
        }
    }

    /// <summary>
    /// Stored bot values are positions in Enum.GetValues: 0 maps to NONE, 1 to Speedy, 2 to Flashy,
    /// 3 to Supersonic. An empty map or an unknown bot yields NONE.
    /// </summary>
    PlayerLevel GetBotResponseTimeLevel(string refId)
    {
        ResponseTimeTraining.PlayerLevel playerLevel = ResponseTimeTraining.PlayerLevel.NONE;

        if(Game.BotResponseTimeLevelDict == null || Game.BotResponseTimeLevelDict.Count == 0)
        {
            playerLevel = ResponseTimeTraining.PlayerLevel.NONE;
        }
        else if(Game.BotResponseTimeLevelDict.ContainsKey(refId))
        {
            playerLevel = (ResponseTimeTraining.PlayerLevel)Enum.GetValues(typeof(ResponseTimeTraining.PlayerLevel)).GetValue(Game.BotResponseTimeLevelDict[refId]);
        }

        return playerLevel;
    }

    /// <summary>
    /// Values come back in numeric order, NONE through Bonus, and callers index this array by
    /// position.
    /// </summary>
    public Array GetEnumAsArray()
    {
        return Enum.GetValues(typeof(PlayerLevel));
    }

    public void SetLevelUpdatedFalse()
    {
        levelUpdated = false;
    }

    /// <summary>
    /// Tracking for progress updated 
    /// </summary>
    /// <param name="progressMultiplier"></param>
    /// <param name="moveType"></param>
    /// <param name="tempTotalProgress"></param>
    void SendTrackingForUpdatingProgress(int progressMultiplier, int moveType, int tempTotalProgress)
    {
        string category = string.Empty;
        string value = string.Empty;

        if(progressMultiplier < 0)
        {
            category = "loss";
            
            if(progressMultiplier == Runtime.RespTimePenaltyForfeitGame)
            {
                value = "time_out";
            }
            else if(moveType == -3)
            {
                value = "resign";
            }
        }
        else
        {
            category = "earn";
            value = this.NextLevel.ToString();
        }

        var change = this.totalProgress - tempTotalProgress;
        Track.TrackCounter("gem", category, "play", value, this.totalProgress.ToString(), change.ToString(), dailyProgress.ToString());
    }

    /// <summary>
    /// Static helper that hides the badge image when the feature is locked and otherwise picks a
    /// sprite by tier. With showNextLevelBadge the tier moves one step up unless it is Supersonic,
    /// so Speedy shows the Flashy bolt, and a player without a tier shows the Speedy bolt. Outside
    /// the in-game notification, each tier also sets its own position and scale on the image.
    /// </summary>
    public static void CheckAndShowResponseTimeBadge(string refId, int totalResponseTimePoints, Image bolt, bool showNextLevelBadge = false, bool fromIngameNotif = false)
    {
        if(!instance.FeatureUnlocked)
        {
            if(bolt != null)
            {
                bolt.gameObject.SetActive(false);
            }
            return;
        }

        ResponseTimeTraining.PlayerLevel playerLevel ;
        if(instance.CanShowResponseTimeBadge(totalResponseTimePoints, out playerLevel, refId))
        {
            string assetName = string.Empty;
            if (showNextLevelBadge == true && playerLevel != PlayerLevel.Supersonic)
            {
                int maxLevel = (int)playerLevel + 1;
                Array levels = instance.GetEnumAsArray();
                playerLevel = (PlayerLevel)levels.GetValue(maxLevel);
            }
            if(playerLevel == PlayerLevel.Speedy)
            {
                assetName = BOLT_LEVEL_SPEEDY;
                if(fromIngameNotif == false)
                {
                    var rectTransform = bolt.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(-73f, -44f);
                    rectTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                }
            }
            else if(playerLevel == PlayerLevel.Flashy)
            {
                assetName = BOLT_LEVEL_FLASHY;
                if(fromIngameNotif == false)
                {
                    var rectTransform = bolt.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(-42f, -20f);
                    rectTransform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                }
            }
            else if(playerLevel == PlayerLevel.Supersonic)
            {
                assetName = BOLT_LEVEL_SUPERSONIC;
                if(fromIngameNotif == false)
                {
                    var rectTransform = bolt.GetComponent<RectTransform>();
                    rectTransform.anchoredPosition = new Vector2(-30f, -20f);
                    rectTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
            }
            bolt.sprite = (Sprite)WarsAssetLoader.LoadAsset(bolt.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, assetName, "popupassetbundle");
            bolt.gameObject.SetActive(true);
        }
        else if(showNextLevelBadge == true)
        {
            bolt.sprite = (Sprite)WarsAssetLoader.LoadAsset(bolt.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, BOLT_LEVEL_SPEEDY, "popupassetbundle");
                bolt.gameObject.SetActive(true);
        }
        else
        {
            bolt.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Method for resetting points
    /// </summary>
    public static void ResetData()
    {
        Game.TotalResponseTimePoints = 0;
        Game.DailyResponseTimePoints = 0;
        // Zeroing the end time makes the next GetStartAndEndTime open a fresh daily window.
        Game.EndResponseTimeTs = 0L;
        ResponseTimeTraining.instance.UpdateUserProgress();
    }
}
