using System.Reflection;
using Xunit;

public class DailyLoginRewardsTests : FreshStartTest
{
	const long Day = 86400;
	const long Today = 1_700_049_600; // a server time at midday (UTC)

	/// <summary>A fresh rewards manager (its singleton and once-a-day flags are static) with the given streak and last claim.</summary>
	static DailyLoginRewardsManager Start(int streak, long lastClaim, int calendarDay = 3)
	{
		GameWorld.Scene();
		GameWorld.ServerTime(Today);
		GameWorld.Runtime("dbca,100", "dbic,20");
		GameWorld.Experiment("daily_login_rewards", (int)DailyLoginRewardsManager.RewardsCalender.MONTHLY);
		foreach (var flag in new[] { "_instance", "loginSteakUpdated", "calenderDaysUpdated" })
		{
			var f = typeof(DailyLoginRewardsManager).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static);
			f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
		}
		var dlr = DailyLoginRewardsManager.Instance;
		var fields = new JSONObject();
		fields.AddField("dlrcd", calendarDay.ToString());
		fields.AddField("dlrlcts", lastClaim.ToString());
		fields.AddField("dlrcst", (Today - calendarDay * Day).ToString());
		dlr.SetGameDataFields(fields);
		dlr.LoginStreak = 1;
		dlr.LoginStreak = streak;
		return dlr;
	}

	[Fact]
	public void ResumingNextDayAdvancesStreakAndGrantsThatDaysCoinsOnce()
	{
		var dlr = Start(streak: 3, lastClaim: Today - Day);
		int cash = Economy.TotalCash;

		dlr.PerformApplicationPauseTasks();
		int afterFirst = Economy.TotalCash;
		dlr.PerformApplicationPauseTasks();

		Assert.Equal(4, dlr.LoginStreak);
		Assert.Equal(100 + 3 * 20, afterFirst - cash);
		Assert.Equal(afterFirst, Economy.TotalCash);
		Assert.False(dlr.CanClaimTodaysRewards());
		Assert.Equal(4, dlr.CalenderDays);
	}

	[Theory]
	[InlineData(3, 1, 4, 4)]     // next day: the streak goes on, the calendar day too
	[InlineData(3, 2, 1, 1)]     // a day missed: the streak starts again
	[InlineData(7, 1, 8, 1)]     // day 8 starts a new week: slot 1
	public void StreakFollowsDaysSinceLastClaim(int streak, int daysSinceClaim, int newStreak, int loginDay)
	{
		var dlr = Start(streak, Today - daysSinceClaim * Day);

		dlr.CheckAndSetResetLoginStreak();

		Assert.Equal(newStreak, dlr.LoginStreak);
		Assert.Equal(loginDay, dlr.CurrentLoginDay);
		Assert.False(DailyLoginRewardsManager.rewardsData[loginDay].ClaimStatus);
	}

	// A subscriber whose subscription experiment has ended (variant 0) comes back after a missed day: the new week's
	// rewards are power-ups, one a day, as when no per-variant subscriber bonus is set.
	[Fact]
	public void SubscriberOutsideTheSubscriptionExperimentGetsOnePowerupADay()
	{
		var dlr = Start(streak: 3, lastClaim: Today - 2 * Day);
		GameWorld.Runtime("dbca,100", "dbic,20", "sub_dbonus,2#3$4#5");
		GameWorld.Experiment("sub", 0);
		SharedFixture.SetStatic(typeof(Subscriptions), "activeOnServer", true);
		try
		{
			dlr.CheckAndSetResetLoginStreak();

			Assert.Equal(1, dlr.LoginStreak);
			Assert.NotEqual(DailyLoginRewardType.COIN, DailyLoginRewardsManager.rewardsData[1].Type);
			Assert.Equal(1, DailyLoginRewardsManager.rewardsData[1].RewardCount);
		}
		finally
		{
			SharedFixture.SetStatic(typeof(Subscriptions), "activeOnServer", false);
			GameWorld.Runtime("dbca,100", "dbic,20", "sub_dbonus,");
		}
	}

	[Theory]
	[InlineData(27, 28)]
	[InlineData(28, 1)]      // the 28-day calendar wraps
	public void CalendarDayAdvancesAndWrapsAfterDay28(int calendarDay, int next)
	{
		var dlr = Start(streak: 3, lastClaim: Today - Day, calendarDay: calendarDay);
		typeof(DailyLoginRewardsManager).GetField("loginRewardsCalenderStartTimeStamp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dlr, Today - 10 * Day);

		dlr.CheckAndUpdateCalenderDays();

		Assert.Equal(next, dlr.CalenderDays);
	}
}
