/*
 * Configures a leaderboard summary panel showing the player's rank and a countdown, using
 * LeaderboardDataManager for state, timestamps and position. When the leaderboard cannot be
 * viewed, only the time until the next start is shown and the view button is hidden. When it can
 * be viewed, the rank block is shown and either the start countdown (inactive board) or the end
 * countdown (running board) is filled. A medal is picked from the player's position. The profile
 * image is always set up for the current user.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class ClassicLeaderboardPanel : MonoBehaviour
{
    [SerializeField] private QuestPanelProfileImage profileImage;
    [SerializeField] private GameObject viewButton;
    [SerializeField] private GameObject rankObject;
    [SerializeField] private GameObject rankGold;
    [SerializeField] private GameObject rankSilver;
    [SerializeField] private GameObject rankBronze;
    [SerializeField] private GameObject rankOther;
    [SerializeField] private WELRERENText rankText;

    [SerializeField] private GameObject startTimer;
    [SerializeField] private WELRERENText startInText;

    [SerializeField] private GameObject endTimer;
    [SerializeField] private WELRERENText endsInText;

    public void Setup()
    {
        viewButton.SetActive(true);
        rankObject.SetActive(false);

        var isSoon = false;

        // The start countdown is computed up front because both the inactive-board branch and the
        // cannot-view branch display it.
        var startTime = LeaderboardDataManager.GetNextLeaderboardStartTime();
        var timeLeft = Util.GetTimeLeft(startTime, true);

        if (LeaderboardDataManager.CanViewLeaderboard())
        {
            // All medal objects are hidden first, so that exactly one is turned on by the position
            // switch below.
            rankGold.SetActive(false);
            rankSilver.SetActive(false);
            rankBronze.SetActive(false);
            rankOther.SetActive(false);
            rankObject.SetActive(true);
            
            if (LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE)
            {
                viewButton.SetActive(false);
                startTimer.SetActive(true);
                startInText.text = $"Starts in: {timeLeft}";               
            }
            else
            {
                var endTime = LeaderboardDataManager.CurrentLeaderboard.LbActiveEndTs;
                var endTimeLeft = Util.GetTimeLeft(endTime, false);
                viewButton.SetActive(true);
                endTimer.SetActive(true);
                endsInText.text = $"Ends in: {endTimeLeft}";
            }
            
            var pos = LeaderboardDataManager.GetPlayerPosInCurrentLeaderboard();
            rankText.text = pos.ToString();
            switch (pos)
            {
                // gold
                case 1:
                    rankGold.SetActive(true);
                    break;
                case 2: 
                    rankSilver.SetActive(true);
                    break;
                // bronze
                case 3: 
                    rankBronze.SetActive(true);
                    break;
                // Every position other than 1, 2 or 3, including any non-positive value, uses the
                // generic rank badge.
                default: 
                    rankOther.SetActive(true);
                    break;
            }
        }
        else
        {
            viewButton.SetActive(false);
            startTimer.SetActive(true);
            startInText.text = $"Starts in: {timeLeft}";                       
        }

        profileImage.Setup(UserWrapper.SyncId);
    }

    public void ShowLeaderboardScreen()
    {
        Track.TrackCounter("main","footer","events","leaderboard");
        // Clears the stored game before opening the leaderboard, so the screen does not keep a
        // game from an earlier visit.
        LeaderboardScreen.prevOpenMpGame = null;
        UIController.instance.LeaderboardButtonClicked();
    }
}
