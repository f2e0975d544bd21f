/*
 * Fills a small card with the next event's start countdown. NO_EVENT_ID shows a "Coming soon" Word
 * Strike placeholder, mini game 1 counts down to StartTs, and any other mini game hides the card.
 */
using UnityEngine;
using WELREREN;
using TMPro;

public class EventPanelSmall : MonoBehaviour
{
	[SerializeField]
	WELRERENText gameName;
	[SerializeField]
	WELRERENText timeLeftText;
	public const int NO_EVENT_ID = -1;

	
	public void Init(int eId)
	{
		if (eId == NO_EVENT_ID)
		{
			gameName.text = "Word Strike";
			timeLeftText.text = "Coming soon";
			return;
		}
		// Despite its name, eventId holds the mini game id that picks the case below.
		int eventId = EventsDataManager.EventsMap[eId].MiniGameId;
		int tmpInt;
		switch (eventId)
		{
			case 1:
				gameName.text = "Word Strike";
				// For example, 90 seconds to the start gives "Starts in: 1m", since the hours are
				// zero.
				tmpInt = (int)(EventsDataManager.EventsMap[eId].StartTs - Game.ServerTime);
				timeLeftText.text = "Starts in: " + GetTimeLeft(tmpInt);
				break;
			default:
				gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// Same formatting as the large panel: total hours and minutes, with less than a minute shown as
	/// "1m".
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
		if (hrs <= 0 && mins <= 0)
			msg.Append("1m");

		return msg.ToString();
	}
}
