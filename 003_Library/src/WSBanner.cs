/*
 * Shows a mini-game event's status line. A live event gets an "Ends in:" countdown built from the
 * event's end timestamp and the server time, and a completed one gets the ended text.
 */
using System;
using System.Text;
using WELREREN;
using UnityEngine;

public class WSBanner : MonoBehaviour
{
    [SerializeField] private GameObject timeLeft;
    [SerializeField] private WELRERENText timeLeftText;
    private const string EVENT_ENDED = "Event Ended";
    private int eventId;
    private MiniGameStatus miniGameStatus;

    public void Init(int eId, MiniGameStatus mgStatus)
    {
        this.eventId = eId;
        miniGameStatus = mgStatus;

        if (miniGameStatus == MiniGameStatus.LIVE)
        {
            timeLeft.SetActive(true);
            // Seconds left are the end timestamp minus server time. If this is zero or negative,
            // GetTimeLeft finds no positive hours or minutes and returns an empty string.
            var remaining = (int)(EventsDataManager.EventsMap[eId].EndTs - Game.ServerTime);

            timeLeftText.text = "Ends in: " + GetTimeLeft(remaining);
        }
        else if (miniGameStatus == MiniGameStatus.COMPLETED)
        {
            // Statuses other than live and completed change nothing. For a completed event, the
            // first child of the time-left object is hidden and the text is still set.
            timeLeft.transform.GetChild(0).gameObject.SetActive(false);
            timeLeftText.text = EVENT_ENDED;
        }
    }
    
    /// <summary>
    /// Formats seconds as total hours and minutes, dropping zero parts; e.g. 5400 gives "1h 30m".
    /// Days are counted as hours and under a minute yields an empty string.
    /// </summary>
    private static string GetTimeLeft(int time)
    {
        StringBuilder result = new StringBuilder();
        TimeSpan span = new TimeSpan(0, 0, 0, time);

        var hour = (int)span.TotalHours;
        var min = span.Minutes;

        if (hour > 0)
        {
            result.Append(hour);
            result.Append("h");
            result.Append(" ");
        }
        if (min > 0)
        {
            result.Append(span.Minutes);
            result.Append("m");
        }

        return result.ToString();
    }
    
}
