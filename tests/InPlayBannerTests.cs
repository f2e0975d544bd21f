/*
 * Gives the UI's notification panel a slider with a Button and a ScrollRect, plus an inactive ad
 * network whose top banner background is off. It then starts the banner 230 units up. Within half
 * a second the banner must be in view at y 0 with its text, two taps must run the callback once,
 * and five more seconds must bring it back to 230.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The in-play banner (UIController.ShowInPlayNotif -> NotifPanel) slides in
// with its message, answers a tap once, and slides back out after its time.
public class InPlayBannerTests : FreshStartTest
{
	[Fact]
	public void ABannerSlidesInWithItsMessageRunsItsTapOnceAndLeavesAfterFiveSeconds()
	{
		var ui = GameWorld.UI();
		var banner = ui.notifPanelComp;
		var slider = GameWorld.Add<RectTransform>(ui.notifPanel, "Slider").gameObject.AddComponent<NotifSliderController>();
		slider.gameObject.AddComponent<Button>();
		slider.scrollRect = slider.gameObject.AddComponent<ScrollRect>();
		banner.notifSliderController = slider;
		var ads = new GameObject("AdNetwork");
		ads.SetActive(false);
		AdNetwork.instance = ads.AddComponent<AdNetwork>();
		GameWorld.Set(AdNetwork.instance, "topAdBannerBG", new GameObject("BannerBG"));
		AdNetwork.instance.topAdBannerBG.SetActive(false);
		// 230 is the hidden position the banner must return to once its time is up.
		banner.notifPanel.anchoredPosition = new Vector2(0, 230);
		int taps = 0;

		ui.ShowInPlayNotif("", "Your reward is ready", () => taps++);
		FrameLoop.Run(30);

		Assert.Equal("Your reward is ready", banner.notifText.text);
		Assert.True(banner.DefaultNotifInView);
		Assert.Equal(0f, banner.notifPanel.anchoredPosition.y);
		banner.scrollView.onClick.Invoke();
		banner.scrollView.onClick.Invoke();
		Assert.Equal(1, taps);

		FrameLoop.Run(5 * 60);
		Assert.False(banner.DefaultNotifInView);
		Assert.Equal(230f, banner.notifPanel.anchoredPosition.y);
	}
}
