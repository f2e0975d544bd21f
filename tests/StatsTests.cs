using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StatsTests : FreshStartTest
{
	static void SetStatic(string field, object value) =>
		typeof(ClassifierDataTracking).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

	[Fact]
	public void NewDayRollsDailyCountersKeepingSevenDays()
	{
		// A week of counters as loaded from the tracker file, last synced two days ago.
		ClassifierDataTracking.CheckForDateChange();
		SetStatic("movesPlayed", new List<int> { 1, 2, 3, 4, 5, 6, 7 });
		SetStatic("lastSyncDay", DateTime.Now.DayOfYear - 2);

		ClassifierDataTracking.UpdateMovesPlayed(2);
		ClassifierDataTracking.CheckForDateChange();
		ClassifierDataTracking.UpdateMovesPlayed(5);

		string[] fields = ClassifierDataTracking.GetDataString().Split('^');
		Assert.Equal("1", fields[1]);
		Assert.Equal("3:4:5:6:9:0:5", fields[8]);
	}

	[Fact]
	public void SwapOnTheDayOfATrackerFileWithoutSwapCountsIsCounted()
	{
		// Today's tracker file as a version that kept no swap counts saved it: every key but "mswap".
		SetStatic("localDataLoaded", false);
		ClassifierDataTracking.CheckForDateChange();
		ClassifierDataTracking.Save();
		var saved = new JSONObject(Util.LoadTextFromFile("classifierDataTracker.dat"));
		saved.RemoveField("mswap");
		Util.WriteTextToFile("classifierDataTracker.dat", saved.Print(false));
		SetStatic("localDataLoaded", false);

		ClassifierDataTracking.UpdateMovesSwapped(1);

		string[] fields = ClassifierDataTracking.GetDataString().Split('^');
		Assert.Equal("0:0:0:0:0:0:1", fields[10]);
	}
}
