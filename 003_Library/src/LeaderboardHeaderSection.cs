/*
 * Shows the leaderboard header's status line: the moves still needed to unlock the leaderboard, a
 * countdown to the active leaderboard's end, or a countdown to the next one's start, and tints the
 * timer background to match. The component subscribes to the leaderboard screen's initialisation
 * event in Awake and unsubscribes in OnDestroy, so each screen initialisation re-runs the check.
 * When the start countdown finishes, the timer refreshes the current leaderboard and then runs the
 * screen's post-show step.
 */
using System.Text;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class LeaderboardHeaderSection : MonoBehaviour {
    /// <summary>
    /// UNLOCKED_COLOR is the default background; both locked branches (not yet unlocked, waiting
    /// for the next start) replace it with LOCKED_COLOR.
    /// </summary>
    private readonly WELRERENColorInPalette UNLOCKED_COLOR = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
    private readonly WELRERENColorInPalette LOCKED_COLOR = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._13);

    [Space][Header("GAMEOBJECT REFERENCES")]
    [SerializeField] TextMeshProUGUI timerTextPrefix;
    [SerializeField] TextMeshProUGUI timerText;
    [SerializeField] Timer leaderboardStartsTimer;
    [SerializeField] Timer leaderboardEndsTimer;
    [SerializeField] WELRERENImage leaderboardTimerBG;

    void Awake () {
        LeaderboardScreen.onLeaderboardScreenInitialised += Init;
    }

    void OnDestroy () {
        LeaderboardScreen.onLeaderboardScreenInitialised -= Init;
    }

    /// <summary>
    /// The event arguments are ignored; every initialisation simply re-evaluates the header.
    /// </summary>
    void Init (params object[] args) {
        CheckAndSetTimerText();
    }

    void CheckAndSetTimerText () {
        StringBuilder sb = new StringBuilder();
        WELRERENColorInPalette colorForBg = UNLOCKED_COLOR;

        // Branches are checked in order: unlock state first, then an active leaderboard, otherwise
        // the next one has not started yet.
        if (!LeaderboardDataManager.IsLeaderboardUnlocked()) {
            timerTextPrefix.text = "Leaderboard unlocks in: ";

            // Example: a minimum of 50 moves with 47 turns played gives 3, shown as "3 MOVES"; a
            // value of 1 or less takes the singular "MOVE".
            int movesLeftToUnlockLB = Runtime.MinMovesToUnlockLeaderboard - Game.TotalTurnCount;
            sb.Append(movesLeftToUnlockLB);
            sb.Append(movesLeftToUnlockLB > 1 ? " MOVES" : " MOVE");
            
            timerText.text = sb.ToString();
            
            colorForBg = LOCKED_COLOR;
        }
        else if (LeaderboardDataManager.IsLeaderBoardActive()) {
            timerTextPrefix.text = "Leaderboard ends in:";
            leaderboardEndsTimer.gameObject.SetActive(true);
            leaderboardEndsTimer.forLeaderboardEnd = true;
            // The end timer counts down to the current leaderboard's active end timestamp.
            leaderboardEndsTimer.finalTime = LeaderboardDataManager.CurrentLeaderboard.LbActiveEndTs;
        }
        else {
            timerTextPrefix.text = "Leaderboard starts in:";
            leaderboardStartsTimer.gameObject.SetActive(true);
            leaderboardStartsTimer.finalTime = LeaderboardDataManager.GetNextLeaderboardStartTime();
            // These handlers are removed before being added on every Init, so repeated screen
            // initialisation keeps a single copy of each on the timer.
            leaderboardStartsTimer.OnTimerEnd -= CheckAndSetCurrentLeaderboard;
            leaderboardStartsTimer.OnTimerEnd -= LeaderboardScreen.OnPostShowCall;
            // Handlers run in the order they were added, so the current leaderboard is refreshed
            // before the screen's post-show call.
            leaderboardStartsTimer.OnTimerEnd += CheckAndSetCurrentLeaderboard;
            leaderboardStartsTimer.OnTimerEnd += LeaderboardScreen.OnPostShowCall;
            
            colorForBg = LOCKED_COLOR;
        }
        
        leaderboardTimerBG.themedColor = colorForBg;
        // The themed colour only takes effect once OnThemedSetup is called after assigning it.
        leaderboardTimerBG.OnThemedSetup();
    }

    void CheckAndSetCurrentLeaderboard () {
        LeaderboardDataManager.CheckAndSetCurrentLeaderboard ("timed_end_header");
    }
}
