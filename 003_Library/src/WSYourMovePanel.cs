/*
 * A footer panel for one live event: Init stores the event id and shows the time left, and a tap
 * opens the event's leaderboard or intro screen.
 */
using UnityEngine;
using TMPro;
using WELREREN;

public class WSYourMovePanel : MonoBehaviour
{
    [SerializeField] private WELRERENText timeLeftText;
    private int _eventId;

    #region On Click Functions

    /// <summary>
    /// Requires Init to have stored an id present in EventsMap. Only events whose MiniGameId is 1
    /// react. The leaderboard opens when event data exists for the id, otherwise the intro screen.
    /// </summary>
    public void PanelClickedCallback()
    {
        Track.TrackCounter("main", "footer", "game", "events", "your_move", "", "", "", "");
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        if (EventsDataManager.EventsMap[_eventId].MiniGameId == 1)
        {
            WordStrikeManager.Instance.InitialiseWsManager(_eventId);
            if(EventsDataManager.EventDataMap.ContainsKey(_eventId))
            {
                PSScreenManager.ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[_eventId].GetSortedLeaderboardList(), _eventId, MiniGameStatus.LIVE);
            }
            else
            {
                if (EventsDataManager.EventsMap[_eventId].MiniGameId == 1)
                {
                    PSScreenManager.ShowScreen<WSGameIntroScreen>(_eventId);
                }
            }
        }
    }

    #endregion

    public void Init(int eId)
    {
        transform.localScale = Constants.VECTOR3_ONE;
        _eventId = eId;
        // Negative or under-a-minute values make GetTimeLeft return an empty string, which shows
        // "Ends soon".
        int timeLeft = (int)(EventsDataManager.EventsMap[_eventId].EndTs - Game.ServerTime);
        string timeLeftString = GetTimeLeft(timeLeft);
        timeLeftText.text = string.IsNullOrEmpty(timeLeftString) ? "Ends soon" : "Ends in: " + timeLeftString;
    }

    private static string GetTimeLeft(int time)
    {
        var friendlyTime = new System.Text.StringBuilder();
        // Days are counted as hours and seconds are dropped. Example: 90061s (1d 1h 1m 1s) shows "25h 1m". Anything
        // under 60s shows "Ends soon".
        var t = new System.TimeSpan(0, 0, 0, time);
        var hr = (int)t.TotalHours;
        var min = t.Minutes;
        if (hr > 0)
        {
            friendlyTime.Append(hr);
            friendlyTime.Append("h");
            friendlyTime.Append(" ");
        }
        if (min > 0)
        {
            friendlyTime.Append(t.Minutes);
            friendlyTime.Append("m");
        }
        return friendlyTime.ToString();
    }
}
