/*
 * Tests the sleeping smart-bot popup. SleepingBot builds the scene with an ads SDK that is not
 * initialised and the bot asleep for an hour. The tests then check that a watched video wakes the
 * bot, and that a click with no video only shows a toast.
 */
using UnityEngine;
using Xunit;

public class SmartBotPopupTests : StateRestoringTest
{
	// The sleeping-bot popup as its prefab lays it out, over a scene whose ads SDK has no video to show.
	private static (SmartBotAnimationPopup popup, Timer timer, UIController ui) SleepingBot()
	{
		SharedFixture.Bundles("common");
		var ui = SharedFixture.UIController();
		SharedFixture.Toasters(ui);
		SharedFixture.Sound();
		var ads = new GameObject("AdNetwork");
		// Adding the component while its object is inactive keeps the component's Awake from
		// running.
		ads.SetActive(false);
		AdNetwork.instance = ads.AddComponent<AdNetwork>();
		AdNetwork.isSdkInitialised = false;
		SharedFixture.SetStatic(typeof(SoloPlayManager), "_instance", null);

		var popup = new GameObject("SmartBotAnimationPopup").AddComponent<SmartBotAnimationPopup>();
		var timer = new GameObject("SleepingTimer").AddComponent<Timer>();
		SharedFixture.SetField(popup, "sleepingTimer", timer);
		// The timer and the last wake-up check start off nonzero, so the asserts can tell they
		// were reset.
		Game.SmartBotWakeupTime = SharedFixture.Now + 3600;
		timer.finalTime = Game.SmartBotWakeupTime;
		ui.lastCheckAndWakeUpSmartBotTime = SharedFixture.Now + 5;
		return (popup, timer, ui);
	}

	[Fact]
	public void WatchingTheVideoWakesTheBot()
	{
		var (popup, timer, ui) = SleepingBot();

		// What the ads SDK calls once the rewarded video has been watched.
		popup.SuccessfulRewardedVideoWatched();

		Assert.Equal(1, Game.SmartBotWakeupTime);
		Assert.Equal(1, timer.finalTime);
		Assert.Equal(0, ui.lastCheckAndWakeUpSmartBotTime);
	}

	[Fact]
	public void WithNoVideoTheBotSleepsOnAndThePlayerIsTold()
	{
		var (popup, timer, _) = SleepingBot();
		long wakeUp = Game.SmartBotWakeupTime;

		popup.WakeUpButtonClicked();

		Assert.Equal("Fetching your video. Please try again later!", Toaster.instance.toasterText.text);
		// No reward callback is left pending, because no video was played.
		Assert.Null(AdNetwork.rewardedVideoWatchSuccessful);
		Assert.Equal(wakeUp, Game.SmartBotWakeupTime);
	}
}
