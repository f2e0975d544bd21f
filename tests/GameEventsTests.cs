/*
 * Checks that the day-change check compares today's day of the year with the one stored under
 * LAST_SYNC_DAY. It should raise its event once and report how many days have lapsed, including
 * across a year's end.
 */
using System;
using UnityEngine;
using Xunit;

public class GameEventsTests : GameTest
{
	[Theory]
	[InlineData(3)]
	[InlineData(-5)]
	public void DayChangeIsRaisedOnceWithTheDaysLapsed(int daysBack)
	{
		int today = DateTime.Now.DayOfYear;
		int lastDay = today - daysBack;
		int expected = daysBack;
		// For daysBack -5 the stored day is five days ahead. The gap becomes -5 + 365 = 360, or
		// 361 when last year was a leap year.
		if (daysBack < 0)
		{
			// A later day of the year was last year's: the gap wraps over the year's end.
			expected = today - lastDay + ((DateTime.Now.Year - 1) % 4 == 0 ? 366 : 365);
		}
		PlayerPrefs.SetInt("LAST_SYNC_DAY", lastDay);
		int raised = 0;
		Action onDay = () => raised++;
		GameEvents.DayChangeEvent += onDay;
		try
		{
			GameEvents.CheckForDayChange();
			Assert.Equal(1, raised);
			Assert.True(GameEvents.DayChangeFlag);
			Assert.Equal(expected, GameEvents.DaysLapsed);

			// A second check in the same run raises nothing more.
			GameEvents.CheckForDayChange();
			Assert.Equal(1, raised);
		}
		finally
		{
			GameEvents.DayChangeEvent -= onDay;
			// Resetting in finally keeps the day-change flag from leaking into other tests.
			GameEvents.ResetDayChange();
		}
	}
}
