/*
 * Opens EventPopupGb over a multiplayer game with no tickets and no views today. It runs the intro
 * and PostShow across 90 frames. Opening grants one ticket, counts one view and blocks a second
 * showing today. The fields keep the earlier values for Dispose to restore.
 */
using UnityEngine;
using Xunit;

// Events UI on the game board: the free-ticket popup that sends the player into the live event.
public class EventsBoardPopupTests : FreshStartTest, System.IDisposable
{
	/// <summary>
	/// Read when xUnit builds the test instance, before the test zeroes both values.
	/// </summary>
	private readonly int tickets = Economy.Tickets, views = EventsDataManager.EventsPopupViewForTheDay;

	[Fact]
	public void FreeTicketPopupGrantsOneTicketAsItOpensAndCountsTodaysView()
	{
		GameWorld.Scene();
		GameController.currentGame = new MultiPlayerGame();
		Economy.Tickets = 0;
		EventsDataManager.EventsPopupViewForTheDay = 0;
		var go = new GameObject("EventPopupGb", typeof(RectTransform));
		go.SetActive(false);
		var popup = go.AddComponent<EventPopupGb>();
		GameWorld.Wire(popup);
		// Each animated part gets a CanvasGroup. A part may be a GameObject or a Component, hence
		// the as/cast.
		foreach (var f in new[] { "panel", "rays", "header", "ticket", "tiles", "subHead1", "miniGameLogo", "subHead2", "playButton", "closeButton", "shine" })
		{
			var part = GameWorld.Get(popup, f);
			(part as GameObject ?? ((Component)part).gameObject).AddComponent<CanvasGroup>();
		}
		go.SetActive(true);

		popup.IntroAnimation();
		popup.PostShow();
		// Ninety frames let the intro animation finish.
		FrameLoop.Run(90);

		Assert.Equal(1, Economy.Tickets);
		Assert.Equal(1, EventsDataManager.EventsPopupViewForTheDay);
		Assert.False(EventPopupGb.CanShowPopupOnGameBoard());    // shown once today
		Assert.True(((GameObject)GameWorld.Get(popup, "ticket")).activeSelf);
	}

	public new void Dispose()
	{
		Economy.Tickets = tickets;
		EventsDataManager.EventsPopupViewForTheDay = views;
		GameController.currentGame = null;
		base.Dispose();
	}
}
