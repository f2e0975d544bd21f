/*
 * Exercises SubscriptionDataManager's static state. The tests cover the save and load of popup,
 * reward and banner fields, the popup cooldown driven by runtime values, and the once-a-day
 * subscriber reward. Clock, saves and runtimes are set through SharedFixture before the manager is
 * touched, because its results depend on them.
 */
using Xunit;

public class SubscriptionTests : StateRestoringTest
{
	[Fact]
	public void SubscriberStateIsSavedAndLoadedAtStart()
	{
		SharedFixture.FreshSaves();
		SubscriptionDataManager.ResetData();
		SubscriptionDataManager.lastPopupSeenAt = 1234;
		SubscriptionDataManager.popupViews = 1;
		SubscriptionDataManager.AddRewardToList(PowerupTypes.WordRadar, "2");
		// ResetRewardList(3) drops the WordRadar entry added just before and marks day 3 as
		// fetched. Only SuperSwap, added afterwards, survives the reload.
		SubscriptionDataManager.ResetRewardList(3);
		SubscriptionDataManager.AddRewardToList(PowerupTypes.SuperSwap, "1");
		SubscriptionDataManager.LastBannerView = "Y";
		SubscriptionDataManager.Save();

		SubscriptionDataManager.ResetData();
		// The banner value is changed after the reset so that Load has to bring back the saved
		// "Y".
		SubscriptionDataManager.LastBannerView = "M";
		SubscriptionDataManager.Load();

		Assert.Equal(1234, SubscriptionDataManager.lastPopupSeenAt);
		Assert.Equal(1, SubscriptionDataManager.popupViews);
		Assert.True(SubscriptionDataManager.CheckIfDailyRewardFetched(3));
		// A reward reads back as its name and a claimed flag: day 1 holds an unclaimed SuperSwap,
		// while day 2 holds nothing.
		Assert.Equal(new[] { "SuperSwap", "N" }, SubscriptionDataManager.FetchRewardForDay(1));
		Assert.Empty(SubscriptionDataManager.FetchRewardForDay(2));
		Assert.Equal("Y", SubscriptionDataManager.LastBannerView);
	}

	[Fact]
	public void EverySecondPopupViewPushesTheNextOneByTheRuntimeCooldown()
	{
		SharedFixture.SyncRuntimes("sub_cdown,24$12$6");
		SubscriptionDataManager.ResetData();
		Game.IsPayer = false;
		// Both flags are false so the non-payer cooldown value is the one applied.
		Game.IsSubscriber = false;

		SubscriptionDataManager.UpdateSubscriptionPopupViewCooldown();
		long now = SharedFixture.Now;
		// The first view only stamps the current time, with one second of slack.
		Assert.InRange(SubscriptionDataManager.lastPopupSeenAt, now - 1, now);

		SubscriptionDataManager.UpdateSubscriptionPopupViewCooldown();
		// 24 h for a non-payer: the 6 h popup cooldown plus 18 h more.
		Assert.InRange(SubscriptionDataManager.lastPopupSeenAt, now + 18 * 3600 - 1, now + 18 * 3600 + 1);
		// The second view resets the view counter as well as moving the timestamp forward.
		Assert.Equal(0, SubscriptionDataManager.popupViews);
	}

	[Fact]
	public void DailySubscriberRewardIsClaimedOncePerDay()
	{
		SharedFixture.Clock();
		// A zero purchase time and an empty claim date leave today's reward unclaimed.
		Game.SubscriptionPurchaseTime = 0;
		Game.LastSubPowerupClaimDate = "";
		SubscriptionDataManager.ResetRewardList(0);
		SubscriptionDataManager.AddRewardToList(PowerupTypes.SuperSwap, "0");
		Assert.False(SubscriptionDataManager.CheckIfDailyRewardClaimed());

		SubscriptionDataManager.DailyRewardClaimed();

		Assert.True(SubscriptionDataManager.CheckIfDailyRewardClaimed());
		// Claiming flips the day's entry from unclaimed to "Y".
		Assert.Equal(new[] { "SuperSwap", "Y" }, SubscriptionDataManager.FetchRewardForDay(0));
	}
}
