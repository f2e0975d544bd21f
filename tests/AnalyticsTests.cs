/*
 * Checks that the retention event fires once for the day count since install. An account created
 * two days and a minute ago yields only the d2 event, and its PlayerPrefs key is set. The second
 * call sends nothing more.
 */
using com.adjust.sdk;
using Library;
using System.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests : ServerValuesTest
{
	[Fact]
	public void RetentionEventGoesOutOnceForTheDaySinceInstall()
	{
		UserWrapper.SyncId = "me";
		Game.Created = (PSUtil.GetCurrentTimestamp() - 2 * 86400 - 60).ToString();
		int before = Adjust.TrackedEvents.Count;

		AdjustEvents.FireRetentionEvent();
		AdjustEvents.FireRetentionEvent();

		var sent = Adjust.TrackedEvents.Skip(before).ToList();
		Assert.Single(sent);
		Assert.Equal("d2_retained_users", sent[0].PartnerParameters["eventName"]);
		Assert.True(PlayerPrefs.HasKey("d2_retained_users"));
		Assert.False(PlayerPrefs.HasKey("d1_retained_users"));
	}
}
