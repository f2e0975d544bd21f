/*
 * Fills a large event card from EventsDataManager for one event id and status. A live event shows
 * a countdown to EndTs, the live tag, a "GO" label and the player's rank when leaderboard data
 * exists. A completed one hides the countdown, shows "RESULT" with the rank and calls
 * SetCompletedSurfaceEndTime(false). A MiniGameId of 1 swaps in the Word Strike description,
 * whatever the status.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class EventPanelLarge : MonoBehaviour
{
	[SerializeField]
	WELRERENText desc;
	[SerializeField]
	GameObject timeLeft;
	[SerializeField]
	WELRERENText timeLeftText;
	[SerializeField]
	WELRERENText buttonText;
	[SerializeField]
	GameObject liveTag;
	[SerializeField]
	GameObject lbRank;
	[SerializeField]
	WELRERENText lbRankText;

	const string DESC_WORD_STRIKE = "Play quick! Score big!";

	int eventId;
	MiniGameStatus miniGameStatus;

	public void Init(int eId, MiniGameStatus mgStatus)
	{
		eventId = eId;
		miniGameStatus = mgStatus;
		if (miniGameStatus == MiniGameStatus.LIVE)
		{
			timeLeft.SetActive(true);
			// Seconds from server time to the event end; for example, 7260 gives "Ends in: 2h 1m".
			int timeLeftInSeconds = (int)(EventsDataManager.EventsMap[eId].EndTs - Game.ServerTime);
			timeLeftText.text = "Ends in: " + GetTimeLeft(timeLeftInSeconds);
			liveTag.SetActive(true);
			buttonText.text = "GO";

			if (EventsDataManager.EventDataMap.ContainsKey(eventId))
			{
				lbRank.SetActive(true);
				lbRankText.text = EventsDataManager.EventDataMap[eventId].GetUserRank().ToString();
			}
			else
				lbRank.SetActive(false);
		}
		else if (miniGameStatus == MiniGameStatus.COMPLETED)
		{
			timeLeft.SetActive(false);
			liveTag.SetActive(false);
			buttonText.text = "RESULT";
			lbRank.SetActive(true);
			// Read without the ContainsKey check used in the live branch, so a completed event
			// needs an EventDataMap entry.
			lbRankText.text = EventsDataManager.EventDataMap[eventId].GetUserRank().ToString();
			
			EventsDataManager.EventDataMap[eId].SetCompletedSurfaceEndTime(false);
		}
		if (EventsDataManager.EventsMap[eId].MiniGameId == 1)
			desc.text = DESC_WORD_STRIKE;
	}

	/// <summary>
	/// Shows total hours and minutes, for example 5400 s as "1h 30m" and 3600 s as "1h ". Days are
	/// counted as hours, and anything under a minute shows "1m".
	/// </summary>
	static string GetTimeLeft(int time)
	{
		System.Text.StringBuilder msg = new System.Text.StringBuilder();

		System.TimeSpan t = new System.TimeSpan(0, 0, 0, time);

		int hrs = (int)t.TotalHours;
		int mins = t.Minutes;

		if (hrs > 0)
		{
			msg.Append(hrs);
			msg.Append("h");
			msg.Append(" ");
		}
		if (mins > 0)
		{
			msg.Append(t.Minutes);
			msg.Append("m");
		}
		// A zero or negative count, as when the time is already behind server time, also lands
		// here.
		if (hrs <= 0 && mins <= 0)
			msg.Append("1m");

		return msg.ToString();
	}
}
