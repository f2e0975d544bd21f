/*
 * Shows the popup for a live Word Strike event and sends the player into it. Each show bumps a
 * view counter and logs a view. Closing logs and hides the popup. Playing initialises the Word
 * Strike manager for the event, then opens its leaderboard when data for the event exists, or
 * otherwise its intro screen. Panel and overlay drive the slide-up open and close tweens.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class EventPopupGbNormal : PopupScreen
{
	[SerializeField] private RectTransform panel;
	[SerializeField] private Image blackOverlay;

	public override void PostShow()
	{
		EventsDataManager.EventsPopupViewForTheDay++;
		Track.TrackCounter("dialog", GameController.currentGame.GameIdForTracking,"", "play_mini", "view", "word_strike", EventsDataManager.GetLiveEventEndingFirstId.ToString(), "", "");
	}


	public void CloseButtonClicked()
	{
		Track.TrackCounter("dialog", GameController.currentGame.GameIdForTracking,"", "play_mini", "close", "word_strike", EventsDataManager.GetLiveEventEndingFirstId.ToString(), "", "");
		SoundController.data.playTap();
		CheckHide();
	}

	public void PlayNowClicked()
	{
		SoundController.data.playTap();
		// The id is read once so that the tracking call, the manager and the chosen screen all use
		// the same event.
		int eventId = EventsDataManager.GetLiveEventEndingFirstId;
		Track.TrackCounter("dialog", GameController.currentGame.GameIdForTracking, "", "play_mini", "play", "word_strike", eventId.ToString(), "", "");
		WordStrikeManager.Instance.InitialiseWsManager(eventId);
		if (EventsDataManager.EventDataMap.ContainsKey(eventId))
		{
			PSScreenManager.ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(),
				eventId, MiniGameStatus.LIVE);
		}
		else
		{
			PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
		}
	}

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
	}
	
	public override void OutroAnimation(System.Action outroCallback)
	{
		AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(()=>outroCallback());
	}
}
