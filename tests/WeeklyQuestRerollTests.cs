/*
 * Sets up the reroll popup over a quest whose first task has an alternate, with a reroll price
 * from runtime values and a chosen coin balance. With enough coins, confirming spends the price,
 * swaps the task for its alternate, resets progress and raises the reroll-completed event with the
 * current quest. Without enough coins the popup offers a rewarded video, and with the ad SDK not
 * initialised it shows a toast and keeps the task.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeeklyQuestRerollTests : StateRestoringTest
{
	// The re-roll popup as its prefab lays it out, for this week's quest whose first task has an alternate.
	private static RerollPopup Reroll(int coins)
	{
		// The wqrc runtime value of 30 is the price that the coin button later shows.
		SharedFixture.SyncRuntimes("wqrc,30");
		SharedFixture.Bundles("common");
		var ui = SharedFixture.UIController();
		SharedFixture.Toasters(ui);
		SharedFixture.Sound();
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		var ads = new GameObject("AdNetwork");
		ads.SetActive(false);
		AdNetwork.instance = ads.AddComponent<AdNetwork>();
		AdNetwork.isSdkInitialised = false;
		Util.CurScreen = 2;
		// Adds the difference so the balance ends at exactly coins whatever it was before; for
		// example, going from 40 to 100 adds 60.
		Economy.AddCash(coins - Economy.TotalCash);
		// The asterisk gives slot 0 the alternate 6$1, which a coin reroll swaps in.
		WeeklyQuests.CurrentQuest = new WeeklyQuest(1, "3$2*6$1|16$1", SharedFixture.Now, SharedFixture.Now + 86400, "badge", "This week");
		Game.CurrentQuestSubId = 0;

		var go = new GameObject("RerollPopup");
		// Inactive while the serialized references are filled, so the popup's start-up sees all of
		// them when it is activated below.
		go.SetActive(false);
		var popup = go.AddComponent<RerollPopup>();
		popup.panel = new GameObject("Panel");
		popup.panel.AddComponent<RectTransform>().SetParent(go.transform);
		popup.blackOverlay = new GameObject("Overlay").AddComponent<Image>();
		SharedFixture.SetField(popup, "videoIcon", new GameObject("Video"));
		SharedFixture.SetField(popup, "coinsIcon", new GameObject("Coins"));
		SharedFixture.SetField(popup, "coinsText", new GameObject("CoinsText").AddComponent<TMPro.TextMeshProUGUI>());
		go.SetActive(true);
		return popup;
	}

	[Fact]
	public void RerollWithCoinsSwapsTheTaskForItsAlternate()
	{
		var popup = Reroll(100);
		WeeklyQuest rerolled = null;
		GameEvents.onWeeklyQuestRerollCompleted = quest => rerolled = quest;
		Assert.Equal("SPEND 30 COINS", ((TMPro.TMP_Text)SharedFixture.GetField(popup, "coinsText")).text);

		popup.YesButtonClicked();

		// 100 minus the price of 30.
		Assert.Equal(70, Economy.TotalCash);
		Assert.Same(WeeklyQuests.CurrentQuest, rerolled);
		Assert.Equal(6, rerolled.Quests[0].Type);
		Assert.Equal("Complete 1 game", rerolled.Quests[0].GetReadableInfo());
		Assert.Equal("0", Game.CurrentQuestProgress);
	}

	[Fact]
	public void WithoutEnoughCoinsItAsksForAVideoAndKeepsTheTaskWhenNoneIsAvailable()
	{
		var popup = Reroll(10);
		Assert.True(((GameObject)SharedFixture.GetField(popup, "videoIcon")).activeSelf);

		popup.YesButtonClicked();

		Assert.Equal(10, Economy.TotalCash);
		Assert.Equal(3, WeeklyQuests.CurrentQuest.Quests[0].Type);
		Assert.Equal("Videos unavailable.Please try again later!", Toaster.instance.toasterText.text);
		// The rewarded-video callback stays unset when no video can be shown.
		Assert.Null(AdNetwork.rewardedVideoWatchSuccessful);
	}
}
