using System.Collections;
using System.Reflection;
using Xunit;

/// <summary>The cross-promo "bubble" popups and their daily limits.</summary>
public class BubblePopTests : ServerValuesTest, System.IDisposable
{
	public new void Dispose()
	{
		Game.DaysSinceInstall = -1;   // computed again from the install date
		Bubble.index = -1;
		Quests.AdWallQuests.Clear();
		PrivateFields.SetStatic(typeof(QuestsWrapper), "crossGameProgress", new JSONObject());
		base.Dispose();
	}

	// Sections of the bubble-pop runtime (":" between sections, "$" between coin/w2e/xpromo/iap[/all] values):
	// durations, min days, cooldown seconds, payer group (2 = all), per-day caps (last = all bubbles), xpromo rank,
	// reward multipliers, game view/click caps, w2e check, move triggers (-1 off), time triggers (s), no-bubble days,
	// day gap, totals, sound, min balance, iap days, iap package days, low engaged, low-engaged multipliers, top games...
	private static void BubbleSettings(string timeTriggers, string perDay = "1$1$1$1$3")
	{
		ServerValues.Experiment("pspn_bubble_pop", 3);
		ServerValues.Runtime("pspn_bubble_pop_var3", "4$5$5$5:0$0$0$0:10$10$10$10$10:2$2$2$2:" + perDay +
			":1:1$1$1$1:2:1:0:-1$-1$-1$-1:" + timeTriggers + ":-1$-1$-1$-1:0$0$0$0:0$0$0$0:1:0:30:30:0:1$1$1$1:3:0:1:5:3");
		foreach (var f in typeof(BubblePopDataManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			if (f.GetValue(null) is IList list) list.Clear();   // settings the manager parsed for an earlier test
		BubblePopDataManager.ResetData();
		BubblePopDataManager.lastIapBubbleSeenAt = 0;
		BubblePopDataManager.timeBasedTrigger = false;
		Bubble.index = -1;
		var notif = new UnityEngine.GameObject("NotifPanel");
		notif.SetActive(false);
		NotifPanel.instance = notif.AddComponent<NotifPanel>();
	}

	[Fact]
	public void TimedCoinBubbleShowsOnceThenWaitsForTheNextDay()
	{
		BubbleSettings("60$-1$-1$-1");   // only the coin timer runs
		Game.DaysSinceInstall = 1;

		Assert.True(BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Coin));
		Assert.Equal(BubblePopDataManager.COIN_BUBBLE, Bubble.index);
		Assert.True(BubblePopDataManager.timeBasedTrigger);

		BubblePopDataManager.UpdateDataAfterBubbleView(BubblePopDataManager.COIN_BUBBLE);   // the bubble shows
		Bubble.index = -1;
		Assert.False(BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Coin));
		Assert.Equal(-1, Bubble.index);
	}

	[Theory]
	[InlineData(9, false)]    // the IAP upsell waits for ten days since install
	[InlineData(10, true)]
	public void IapUpsellBubbleNeedsTenDays(int days, bool shown)
	{
		BubbleSettings("-1$-1$-1$60");
		Game.DaysSinceInstall = days;

		Assert.Equal(shown, BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Iap));
	}

	[Fact]
	public void NoBubbleWithoutATriggerOrOverAnotherPopup()
	{
		BubbleSettings("-1$-1$-1$-1");
		Game.DaysSinceInstall = 1;
		Assert.False(BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Coin));

		BubbleSettings("60$-1$-1$-1");
		ServerValues.Experiment("pspn_bubble_pop", 0);   // not in the experiment
		Assert.False(BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.Coin));
	}

	[Theory]
	[InlineData(null, true)]   // install quest not started: the stand-in's platform reports the game not installed
	[InlineData("3", false)]   // install quest already claimed
	public void XpromoBubbleOffersAnAdWallGameWhoseInstallQuestIsOpen(string questStatus, bool shown)
	{
		BubbleSettings("-1$-1$60$-1");
		Game.DaysSinceInstall = 1;
		// The quest center's ad-wall install quests (bucket 121) by priority; game 10 is this game itself.
		Quests.AdWallQuests[1] = new QuestConfigData { Id = "x10", GameHost = 10, Creatives = "bubblePop_creative:c10.png" };
		Quests.AdWallQuests[2] = new QuestConfigData { Id = "x9", GameHost = 9, Creatives = "bubblePop_creative:c9.png" };
		var progress = new JSONObject();
		if (questStatus != null) progress.SetField("x9", new JSONObject("{\"status\":\"" + questStatus + "\"}"));
		PrivateFields.SetStatic(typeof(QuestsWrapper), "crossGameProgress", progress);

		Assert.Equal(shown, BubblePopDataManager.CanShowBubblePopAnimation(BubblePopDataManager.BubblePopTrigger.XPromo));
		Assert.Equal(shown ? 9 : -1, BubblePopDataManager.gameIdToShow);
		if (shown) Assert.Equal("c9.png", BubblePopDataManager.gameCreativeName);
	}
}
