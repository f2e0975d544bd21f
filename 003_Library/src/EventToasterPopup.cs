/*
 * Shows a reminder toast for live events at most once per day. CanShowPopup needs the static
 * canShow flag, a passed day boundary and at least one live event missing from EventDataMap.
 * PostShow stores the day's end timestamp and hides the toast by itself after ten seconds unless
 * it was closed first.
 */
using System.Collections.Generic;
using WellaLor;
using UnityEngine;

public class EventToasterPopup : PopupScreen
{
	public static bool canShow = false;

	public override void PostShow()
	{
		Track.TrackCounter("dialog", "", "", "event_reminder", "view", "", "",
			"", "");
		LocalSessionDataManager.LastToasterPopupViewDayEndTs = PSUtil.GetEODTimestamp();
		// Invoked by method name, so renaming HidePopup stops the auto-hide without a compile
		// error.
		Invoke("HidePopup", 10f);
		base.PostShow();
	}

	public override void DoBeforeHide()
	{
		// Clears the pending timer so a manual close is not followed by a second CheckHide.
		CancelInvoke("HidePopup");
		base.DoBeforeHide();
	}

	private void HidePopup()
	{
		CheckHide();
	}
	public void PanelClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "event_reminder", "play", "", "","", "");
		UIController.instance.ShowEventsScreen("event_reminder");
		CheckHide();
	}
	
	public void EventsButtonClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "event_reminder", "play", "", "","", "");
		UIController.instance.ShowEventsScreen("event_reminder");
		CheckHide();
	}

	public void OverlayClicked()
	{
		SoundController.data.playTap();

		Track.TrackCounter("dialog", "", "", "event_reminder", "close", "", "","", "");
		CheckHide();
	}

	public static bool CanShowPopup()
	{
		if (canShow && PSUtil.GetCurrentTimestamp() > LocalSessionDataManager.LastToasterPopupViewDayEndTs)
		{
			List<int> liveEvents = EventsDataManager.GetLiveEvents();
			foreach (var id in liveEvents)
			{
				if (!EventsDataManager.EventDataMap.ContainsKey(id))
				{
					//atleast one live event is not played yet
					return true;
				}
			}
		}
		return false;
	}
}
