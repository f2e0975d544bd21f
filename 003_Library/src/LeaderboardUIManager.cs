/*
 * Leaderboard UI entry points and the checks that decide which leaderboard notification dots, FTUE
 * and rank-up animation to show. Awake stores the static instance and hooks move-played events to
 * the data manager's user allocation, which OnDestroy unhooks. The checks read
 * LeaderboardDataManager, Game and Runtime state and drive BottomButtonPanel dots.
 * ShouldShowRankAnimationPopup also writes the player's position and a cooldown turn back to the
 * data manager.
 */
using System;
using UnityEngine;

public class LeaderboardUIManager : MonoBehaviour
{
    /// <summary>
    /// Set by the last manager to run Awake; static members such as DestoryBerskModeTimer depend on
    /// it existing.
    /// </summary>
    public static LeaderboardUIManager instance;

    private GameObject gameboardLbScorePrefab;

    public GameObject GameboardLbScorePrefabGetter
    {
        get
        {
            // Loaded on first access and then cached; if the load yields null, the next read tries
            // again.
            if (gameboardLbScorePrefab == null)
            {
                gameboardLbScorePrefab = (GameObject)WarsAssetLoader.LoadAsset(gameboardLbScorePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "GameboardLbScore", "gameboard");
            }
            return gameboardLbScorePrefab;
        }
    }

    [SerializeField]
    private Transform leaderboardScreenParent;

    private void Awake()
    {
        instance = this;
        // Paired with the removal in OnDestroy so re-created managers don't stack subscriptions
        // and run the handler several times per move.
        GameEvents.OnMovePlayed += LeaderboardDataManager.CheckAndAllocateUser;
    }

    #region PSScreenManager Show Screen reference methods
    /// <summary>
    /// Called from BottomPanel directly
    /// </summary>
    public void ShowLeaderboardScreen()
    {
        PSScreenManager.ShowScreen<LeaderboardScreen>();
        Track.TrackCounter("main", "footer", "leaderboard", "view", "", "", "", "", "");
    }

    #endregion

    /// <summary>
    /// Called 1 minute before boosted leaderboard ends
    /// </summary>
    public void ShowLeaderboardBoosterEndInGameNotif()
    {
        // Removes itself from the popup's close event first, so when registered there it runs
        // once; the notification gets empty strings.
        BingoPopup.DoOnClose -= instance.ShowLeaderboardBoosterEndInGameNotif;
        UIController.instance.ShowInPlayNotif("", "");
    }

    /// <summary>
    /// Called when Lbs ends to remove the timer
    /// </summary>
    public static void DestoryBerskModeTimer()
    {
        // Throws if no instance exists; only the Timer component is removed, not the manager.
        Timer timer = instance.GetComponent<Timer>();
        Destroy(timer);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        BerserkModeTimer.Instance.OnApplicationPause(pauseStatus);
    }

    public void CheckAndShowLeaderboardTabNotifDot()
    {
        // Stays false unless the boosted-leaderboard check below sets it, and is applied only in
        // the second branch.
        bool showJewelDot = false;
        //showing Lb unlocked ftue
        if (LevelProgressionManager.IsFeatureOn && LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockClassicLB)
            && !LevelProgressionManager.CheckIfFtueSeenForLevel(6) && LevelProgressionManager.ShowUnlockFtue != LevelFtue.Leaderboard
            && !PSScreenManager.IsScreenAlive(typeof(LpFeatureUnlockPopup)))
        {
            // Unlock FTUE case: only the jewel dot is turned on; the tab dot is left as it is.
            BottomButtonPanel.ToggleLeaderboardJewelNotifDot(true);
        }
        //not showing gameboard tab dot and lb Jewel dot during Lb Unlock Ftue
        else if (!PSScreenManager.IsTopBaseScreenOfType(typeof(LpFeatureUnlockPopup)) && LeaderboardDataManager.IsLeaderboardUnlocked() && LeaderboardDataManager.CanViewLeaderboard())
        {
            //Leaderboard live, OR Leaderboard Ended during the Session
            if (LeaderboardDataManager.IsLeaderBoardActive())
            {
                BottomButtonPanel.ShowOrHideLeaderboardTabNotifDot(true);

                // Boost start is midnight of the server day plus the configured offset; e.g. 72000
                // seconds gives 20:00, so a screen last opened at 18:00 that day counts as unseen.
                DateTime lbDay = PSUtil.ConvertTimestampToDateTime(Game.ServerTime).Date;
                DateTime lbBoostTime = lbDay.AddSeconds(Runtime.LeaderboardBerserkModeStartTimeSeconds);
                DateTime lastScreenOpenedTime = PSUtil.ConvertTimestampToDateTime(LeaderboardDataManager.LastLeaderboardScreenOpened);

                //Lb is boosted, and leaderboard has not been opened after the boost started
                if (Game.IsBerserkModeActive() && lbBoostTime > lastScreenOpenedTime)
                {
                    showJewelDot = true;
                }
            }
            //Leaderboard Ended, 
            else if (LeaderboardDataManager.LastLeaderboardScreenOpened < LeaderboardDataManager.CurrentLeaderboard.LbActiveEndTs && Game.ServerTime > LeaderboardDataManager.CurrentLeaderboard.LbActiveEndTs)
            {
                // Ended case, passing the extra true flag: the screen was last opened before the
                // leaderboard's end time and server time is already past it.
                BottomButtonPanel.ShowOrHideLeaderboardTabNotifDot(true, true);
            }
            BottomButtonPanel.ToggleLeaderboardJewelNotifDot(showJewelDot);
        }
    }

    public void CheckAndHideLeaderboardTabNotifDot()
    {
        // The tab dot is hidden only when the button exists and shows either dot state; the jewel
        // dot is hidden on every call.
        if (BottomButtonPanel.instance != null && (BottomButtonPanel.instance.LeaderboardSingleButton.IsNotifDotEnabled() || BottomButtonPanel.instance.LeaderboardSingleButton.IsNotifDotAlternateActive()))
        {
            BottomButtonPanel.ShowOrHideLeaderboardTabNotifDot(false);
        }
        BottomButtonPanel.ToggleLeaderboardJewelNotifDot(false);
    }

    /// <summary>
    /// Checks if lb has not been initialized (FTUE won't be shown for new guest). Show ftue if it has not been player yet (while an instance of lb is active)
    /// </summary>
    public bool CheckAndShowLeaderboardFTUE()
    {
        // Only reports: true when the "lb" FTUE is unseen and the leaderboard is both unlocked and
        // active; nothing is shown or recorded here.
        bool isLeaderboardFTUEShown = false;
        if (!Game.HasSeenFTUE("lb"))
        {
            if (LeaderboardDataManager.IsLeaderboardUnlocked() && LeaderboardDataManager.IsLeaderBoardActive())
            {
                isLeaderboardFTUEShown = true;
            }
        }
        return isLeaderboardFTUEShown;
    }

    public static bool ShouldShowRankAnimationPopup()
    {
        // CurPlayerPos is refreshed whenever the leaderboard is active, even when false is
        // returned.
        if (LeaderboardDataManager.IsLeaderBoardActive())
        {
            //Check if last leaderboard position is valid
            LeaderboardDataManager.CurPlayerPos = LeaderboardDataManager.GetPlayerPosInCurrentLeaderboard();

            // A smaller position number than the stored last one means the player climbed.
            if (LeaderboardDataManager.CurPlayerPos < LeaderboardDataManager.LastPlayerPos)
            {
                // Any active boost or a used booster skips the turn cooldown.
                if (Game.IsBerserkModeActive() || Game.IsBoosterActive() || LeaderboardDataManager.BoosterUsed)
                {
                    return true;
                }
                else
                {
                    // E.g. session turn 12, tracking start 5 and cooldown 5 give 7 passed turns,
                    // enough to show, and the tracking start then resets to 12.
                    int rankAnimationPassedTurns = Game.SessionTurnCount - LeaderboardDataManager.RankAnimationStartTrackingTurn;

                    if (!LeaderboardIntroPopupGameboardV2.firstRankUpAnimationInSessionPlayed || rankAnimationPassedTurns >= Runtime.LeaderboardRankAnimationTurnCooldown)
                    {
                        LeaderboardDataManager.RankAnimationStartTrackingTurn = Game.SessionTurnCount;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        GameEvents.OnMovePlayed -= LeaderboardDataManager.CheckAndAllocateUser;
    }
}
