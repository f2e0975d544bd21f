/*
 * Checks the day-zero quick drop-off and day-one returner checks in Segmentation, which work
 * through PlayerPrefs keys and the UI controller's session start time. NewPlayer stores an install
 * time some seconds in the past, turns the quick drop-off watch on and empties the game lists.
 * That lets each test control how long the player has been installed and has played. The asserts
 * then read which keys were written, deleted or kept, and what the notification handler stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RetentionNotificationTests : StateRestoringTest
{
	private static UIController NewPlayer(long installedAgo)
	{
		var ui = SharedFixture.UIController();
		UIController.ymList = new List<MultiPlayerGame>();
		UIController.tmList = new List<MultiPlayerGame>();
		new GameObject("LocalNotifHandler").AddComponent<LocalNotifHandler>();
		FTUE.FtueGameStarted = false;
		// The login time is stored as a string of seconds, so the install age is simply Now minus
		// installedAgo.
		PlayerPrefs.SetString("NEW_USER_LOGIN_TIME", (SharedFixture.Now - installedAgo).ToString());
		PlayerPrefs.SetInt("CHECK_D0_QUICK_DROP_OFF", 1);
		return ui;
	}

	[Fact]
	public void ShortFirstSessionsScheduleTheQuickDropOffNotification()
	{
		var ui = NewPlayer(100);
		PlayerPrefs.SetInt("TOTAL_SESSION_TIME", 100);
		Segmentation.CheckAndResetD0QuickDropOffNotifPrefs();
		// Moving the session start 50 s back makes the current session 50 s long. Added to the
		// stored 100, this gives the 150 checked below, with one second of slack for the clock
		// ticking.
		ui.sessionStartTime -= 50;

		Segmentation.CheckAndScheduleD0QuickDropOffNotif();

		Assert.InRange(PlayerPrefs.GetInt("TOTAL_SESSION_TIME"), 150, 151);
		long at = long.Parse(PlayerPrefs.GetString("D0_QUICK_DROP_OFF_NOTIF_TIME"));
		// The drop-off notification is due about one minute after now.
		Assert.InRange(at, SharedFixture.Now + 59, SharedFixture.Now + 60);
	}

	[Theory]
	[InlineData(100, 200)]   // over 240 s of play in all
	[InlineData(700, 0)]     // over ten minutes since the first login
	public void WatchEndsAfterEnoughPlayOrTime(long installedAgo, int playedBefore)
	{
		// Traced cases: 200 s stored plus the 50 s session gives 250 played; an install 700 s ago
		// is past the ten-minute mark. Either way all three watch keys are deleted rather than a
		// notification being scheduled.
		var ui = NewPlayer(installedAgo);
		PlayerPrefs.SetInt("TOTAL_SESSION_TIME", playedBefore);
		ui.sessionStartTime = SharedFixture.Now - 50;

		Segmentation.CheckAndScheduleD0QuickDropOffNotif();

		Assert.False(PlayerPrefs.HasKey("CHECK_D0_QUICK_DROP_OFF"));
		Assert.False(PlayerPrefs.HasKey("TOTAL_SESSION_TIME"));
		Assert.False(PlayerPrefs.HasKey("D0_QUICK_DROP_OFF_NOTIF_TIME"));
	}

	[Fact]
	public void AFiredNotificationEndsTheWatchAndSessionsAreNoLongerTimed()
	{
		var ui = NewPlayer(100);
		PlayerPrefs.SetInt("TOTAL_SESSION_TIME", 100);
		// A notification time 5 s in the past counts as already fired.
		PlayerPrefs.SetString("D0_QUICK_DROP_OFF_NOTIF_TIME", (SharedFixture.Now - 5).ToString());
		// A zero session start means the session is not being timed, and the reset must leave it
		// at zero.
		ui.sessionStartTime = 0;

		Segmentation.CheckAndResetD0QuickDropOffNotifPrefs();

		Assert.False(PlayerPrefs.HasKey("CHECK_D0_QUICK_DROP_OFF"));
		Assert.False(PlayerPrefs.HasKey("TOTAL_SESSION_TIME"));
		Assert.False(PlayerPrefs.HasKey("D0_QUICK_DROP_OFF_NOTIF_TIME"));
		Assert.Equal(0, ui.sessionStartTime);
	}

	[Theory]
	[InlineData(0, true)]            // install day: wait for tomorrow
	[InlineData(3 * 86400, false)]   // days later: the day-one window has passed
	public void DayOneReturnerCheckKeepsItsFlagOnlyUntilDayOneIsOver(long installedAgo, bool flagKept)
	{
		NewPlayer(installedAgo);
		PlayerPrefs.SetInt("CHECK_D1_NON_RETURNER", 1);

		Segmentation.CheckAndStartD1ReturnerBotGames();

		Assert.Equal(flagKept, PlayerPrefs.HasKey("CHECK_D1_NON_RETURNER"));
	}

	[Fact]
	public void InstallDayPlayersGetABotGameNotificationForElevenTomorrow()
	{
		var ui = NewPlayer(0);
		PlayerPrefs.SetInt("CHECK_D1_NON_RETURNER", 1);
		var handler = LocalNotifHandler.instance;
		// The handler keeps scheduled notifications in a non-public list of time/payload pairs. It
		// is read by reflection and emptied, so only this call's entry is counted.
		var stored = (List<KeyValuePair<string, string>>)SharedFixture.GetField(handler, "localNotifInfo");
		stored.Clear();

		Segmentation.CheckAndScheduleD1NonReturnerNotif();

		var entry = Assert.Single(stored);
		Assert.Contains("MP_BOT_GAME_START", entry.Value);
		// The expected due time is the seconds from now until 11:00 tomorrow local time, added to
		// the fixture clock. The ±2 s range absorbs the gap between the call and this computation.
		long due = SharedFixture.Now + (long)(System.DateTime.Now.Date.AddDays(1).AddHours(11) - System.DateTime.Now).TotalSeconds;
		Assert.InRange(long.Parse(entry.Key), due - 2, due + 2);
		// Scheduling the notification leaves the day-one flag in place.
		Assert.True(PlayerPrefs.HasKey("CHECK_D1_NON_RETURNER"));
	}
}
