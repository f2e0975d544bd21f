/*
 * A game-board popup that grants a free ticket and invites the player into Word Strike for the
 * live event ending first. IntroAnimation starts PlayAnimation, which awards the ticket and
 * staggers fades and scale pops; OutroAnimation slides the panel away and then calls back.
 * PostShow raises the day's view counter and sends tracking, and CanShowPopupOnGameBoard allows
 * the popup only while that counter is zero. Play opens the Word Strike leaderboard when data
 * exists for the event, and otherwise its intro screen.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;

public class EventPopupGb : PopupScreen
{
	[SerializeField]
	private RectTransform panel;
	[SerializeField]
	private Image blackOverlay;
	[SerializeField]
	private GameObject header;
	[Space]
	[SerializeField]
	private GameObject rays;
	[SerializeField]
	private GameObject ticket;
	[SerializeField]
	private GameObject subHead1;
	[SerializeField]
	private GameObject miniGameLogo;
	[SerializeField]
	private GameObject subHead2;
	[SerializeField]
	private GameObject playButton;
	[SerializeField]
	private GameObject closeButton;
	[SerializeField]
	private GameObject tiles;
	[SerializeField]
	private GameObject shine;
	public const int TICKETS_TO_SHOW_NORMAL_POPUP = 1;
	/// <summary>
	/// Tickets granted by each intro run and reported in the earn tracking.
	/// </summary>
	private const int freeTickets = 1;
	public override void IntroAnimation()
	{
		Play();
	}

	public override void OutroAnimation(System.Action outroCallback)
	{
		AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(() => outroCallback());
	}

	private void Play()
	{
		StartCoroutine(PlayAnimation());
	}

	public void CloseButtonClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog",GameController.currentGame.GameIdForTracking, "ticket", "play_mini", "close", "word_strike", EventsDataManager.GetLiveEventEndingFirstId.ToString());
		CheckHide();
	}

	public override void PostShow()
	{
		EventsDataManager.EventsPopupViewForTheDay++;
		Track.TrackCounter("ticket", "earn", "game_board", "", Economy.Tickets.ToString(), freeTickets.ToString());
		Track.TrackCounter("dialog", GameController.currentGame.GameIdForTracking, "ticket", "play_mini", "view", "word_strike", EventsDataManager.GetLiveEventEndingFirstId.ToString());
	}

	public void PlayNowClicked()
	{
		SoundController.data.playTap();
		int eventId = EventsDataManager.GetLiveEventEndingFirstId;
		Track.TrackCounter("dialog", GameController.currentGame.GameIdForTracking, "ticket", "play_mini", "play", "word_strike", eventId.ToString());
		// The manager is initialised for the event before either screen is shown.
		WordStrikeManager.Instance.InitialiseWsManager(eventId);
		if (EventsDataManager.EventDataMap.ContainsKey(eventId))
			PSScreenManager.ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(), eventId, MiniGameStatus.LIVE);
		else
			PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
	}

	private IEnumerator PlayAnimation()
	{
		// Granted as soon as the intro starts, not on a button press.
		Economy.RewardTicket(freeTickets);
		// Timeline: waits of 0.15, 0.15, 0.2 and 0.25 s bring the buttons in at about 0.75 s. The
		// ticket pops to 4.5 and settles at 3.5, the logo pops to 1.5 and settles at 1.4, and the
		// close button fades in 0.3 s after the play button starts.
		panel.GetComponent<CanvasGroup>().DOFade(1, 0.1f).OnComplete(() =>
		rays.GetComponent<CanvasGroup>().DOFade(1, 0.15f));
		yield return new WaitForSeconds(0.15f);
		header.GetComponent<CanvasGroup>().DOFade(1, 0.1f);
		yield return new WaitForSeconds(0.15f);
		ticket.SetActive(true);
		ticket.GetComponent<RectTransform>().DOScale(new Vector3(4.5f, 4.5f), 0.2f).OnComplete(()=>
		{
			tiles.GetComponent<CanvasGroup>().DOFade(1, 0.4f);
			ticket.GetComponent<RectTransform>().DOScale(new Vector3(3.5f, 3.5f), 0.15f);
		});
		subHead1.GetComponent<CanvasGroup>().DOFade(1, 0.1f).SetDelay(0.15f);
		yield return new WaitForSeconds(0.2f);
		miniGameLogo.GetComponent<CanvasGroup>().DOFade(1, 0.15f);
		miniGameLogo.GetComponent<RectTransform>().DOScale(new Vector3(1.5f, 1.5f), 0.2f).OnComplete(() =>
		{
			subHead2.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
			miniGameLogo.GetComponent<RectTransform>().DOScale(new Vector3(1.4f, 1.4f), 0.2f);
		});
		yield return new WaitForSeconds(0.25f);
		playButton.GetComponent<CanvasGroup>().DOFade(1, 0.2f);
		closeButton.GetComponent<CanvasGroup>().DOFade(1, 0.1f).SetDelay(0.3f);
		shine.GetComponent<RectTransform>().DOLocalMove(new Vector3(100,0), 0.8f);
	}

	public static bool CanShowPopupOnGameBoard()
	{
		// Every condition must hold: DaysSinceInstall at least the configured minimum, events
		// unlocked and surfacing, GamesInYmList below 2, a live event id other than -1, and a zero
		// view counter. Once PostShow increments the counter, this returns false for as long as
		// the counter stays nonzero.
		return Runtime.EventsSurfacingOnGameBoardMinDays <= Game.DaysSinceInstall
			&& EventsDataManager.IsEventsUnlocked()
			&& EventsDataManager.CheckEventSurfacingInYmpAndGameBoard()
			&& UIController.GamesInYmList < 2
			&& EventsDataManager.GetLiveEventEndingFirstId != -1
			&& EventsDataManager.EventsPopupViewForTheDay == 0;
	}
}
