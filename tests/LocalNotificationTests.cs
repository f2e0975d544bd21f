/*
 * Reads scheduling calls from console output. CaptureConsole redirects Console.Out while an action
 * runs and restores it in finally, even if the action throws. The tests parse the daily
 * word-of-the-day call, check the randomised delay window, and save two records so a fresh handler
 * can reload them and fire only the due one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LocalNotificationTests : ServerValuesTest
{
	private static string CaptureConsole(Action action)
	{
		var old = Console.Out;
		var writer = new StringWriter();
		Console.SetOut(writer);
		try { action(); } finally { Console.SetOut(old); }
		return writer.ToString();
	}

	[Fact]
	public void WordOfTheDayRepeatsDailyAroundTenOClock()
	{
		var log = CaptureConsole(LocalNotification.ScheduleWordOfTheDayDailyNotif);

		// Group 1 is the delay from now in milliseconds and group 2 is the repeat interval;
		// 86400000 ms is one day.
		var call = Regex.Match(log, @"SetRepeatingNotification\(-6, (\d+), WordWars, WORD OF THE DAY, WORD OF THE DAY, (\d+),");
		Assert.True(call.Success, log);
		var fireAt = DateTime.Now.AddMilliseconds(long.Parse(call.Groups[1].Value));
		var tenOClock = fireAt.Date.AddHours(10);
		// The fire time must fall within 16 minutes either side of 10:00 on its own day.
		Assert.InRange((fireAt - tenOClock).TotalMinutes, -16, 16);
		Assert.Equal(86400000L, long.Parse(call.Groups[2].Value));
	}

	/// <summary>
	/// The minute buffers widen the window around the delay: 3600 s with 15 and 15 gives 2700 to
	/// 4500. For 300 s, 15 minutes before would reach -600, so the floor is 0, and 5 minutes after
	/// gives 600.
	/// </summary>
	[Theory]
	[InlineData(3600, 0, 0, 3600, 3600)]
	[InlineData(3600, 15, 15, 2700, 4500)]
	[InlineData(300, 15, 5, 0, 600)]
	public void DelayIsDrawnInsideTheBufferWindowNeverInThePast(long delay, int pre, int post, long min, long max)
	{
		Assert.InRange(LocalNotification.GetScheduleTimeDelay(delay, pre, post), min, max);
	}

	[Fact]
	public void StoredRecordsSurviveRestartAndOnlyDueOnesFire()
	{
		new GameObject("LocalNotifHandler").AddComponent<LocalNotifHandler>();
		long now = PSUtil.GetCurrentTimestamp();
		LocalNotification.SendNotification(-40, 0L, "WordWars", "due", new Color32(255, 255, 255, 255), dataString: "{\"notifType\":\"FORFEIT_REMINDER_1\"}");
		LocalNotification.SendNotification(-41, 3600 * 1000L, "WordWars", "later", new Color32(255, 255, 255, 255), dataString: "{\"notifType\":\"FORFEIT_REMINDER_2\"}");
		LocalNotifHandler.instance.Save();
		// Resets the frame loop before a second handler is created; that handler must load both
		// saved records, keyed by fire time in seconds.
		FrameLoop.Reset();

		var handler = new GameObject("LocalNotifHandler").AddComponent<LocalNotifHandler>();
		Assert.Equal(new[] { now.ToString(), (now + 3600).ToString() }, handler.LocalNotifInfo.Select(e => e.Key));
		handler.TriggerLocalNotif();

		Assert.Equal(new[] { "{\"notifType\":\"FORFEIT_REMINDER_2\"}" }, handler.LocalNotifInfo.Select(e => e.Value));
	}
}
