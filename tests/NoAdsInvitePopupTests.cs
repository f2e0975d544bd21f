using UnityEngine;
using WELREREN;
using Xunit;

// The popup that offers ad-free days for an invite, shown from the board's
// popup table when the ad count is reached and its cooldown has passed.
public class NoAdsInvitePopupTests : AppShellTest
{
	private readonly bool payer = Game.IsPayer, subscriber = Game.IsSubscriber;
	private readonly long dau = Game.DauDays;

	protected override void PutBack()
	{
		Game.IsPayer = payer;
		Game.IsSubscriber = subscriber;
		Game.DauDays = dau;
		LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo = 0;
		LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup = 0;
	}

	private static void Prefab(System.Type type, GameObject go)
	{
		if (type != typeof(NoAdsOnInvitePopup)) return;
		var popup = go.GetComponent<NoAdsOnInvitePopup>();
		AppShellTestScene.Set(popup, "panel", AppShellTestScene.Child(go, "Panel"));
		AppShellTestScene.Set(popup, "dayText", AppShellTestScene.Child(go, "Days").AddComponent<WELRERENText>());
		AppShellTestScene.Set(popup, "getPositionY", AppShellTestScene.Child(go, "Y"));
	}

	[Theory]
	[InlineData(false, 6)]   // closing: the cooldown grows by a day (from 5)
	[InlineData(true, 3)]    // inviting, even offline: the cooldown is set back to 3 days
	public void ShowingThePopupRestartsTheAdCountAndItsButtonsSetTheCooldown(bool invite, int cooldownDays)
	{
		AppShellRuntime.Set(("pii", "4"), ("nadc", "5"));
		typeof(LocalSessionDataManager).GetField("cooldownInDays", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 5L);
		Game.IsPayer = false;
		Game.IsSubscriber = false;
		Game.DauDays = 20;
		LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo = 0;
		LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup = 4;
		Assert.True(LocalSessionDataManager.CanShowNoAdsInvitePopup());
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(NoAdsOnInvitePopup) }, Prefab);
		PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		SharedFixture.UIController().networkAvailable = false;
		SharedFixture.Sound();

		var popup = PSScreenManager.ShowPopup<NoAdsOnInvitePopup>();
		FrameLoop.Run(30);

		Assert.Equal("For 5 days", ((WELRERENText)SharedFixture.GetField(popup, "dayText")).text);
		Assert.Equal(20, LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo);
		Assert.Equal(0, LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup);
		if (invite) popup.InviteNowClicked(); else popup.CloseButtonClicked();
		FrameLoop.Run(90);

		LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup = 4;
		Game.DauDays = 20 + cooldownDays - 1;
		Assert.False(LocalSessionDataManager.CanShowNoAdsInvitePopup());
		Game.DauDays = 20 + cooldownDays;
		Assert.True(LocalSessionDataManager.CanShowNoAdsInvitePopup());
		Game.IsPayer = true;
		Assert.False(LocalSessionDataManager.CanShowNoAdsInvitePopup());
	}
}

/// <summary>The no-ads popup on the board, from the host's start with the servers' stand-in.</summary>
public class NoAdsInvitePopupOnTheBoardTests : StateRestoringTest
{
	protected override void CleanUp()
	{
		LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo = 0;
		LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup = 0;
		Game.MiniPowerupCardSeen = false;
	}

	// Ann, who does not pay and has seen the power-up card, has seen two interstitials since the popup last showed (never).
	// She plays a move on bob's board by taps: the popup comes up after it, from the host's screen dictionary and prefab, and
	// restarts her ad count; its close takes it away.
	[Fact]
	public void ThePopupComesAfterAMoveOnTheBoard()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		// A popup an earlier test showed in this process does not hold this one back.
		PSScreenManager.lastPopupSeenAt = 0;
		string exceptions = HomeListAndBoardTests.Start(15, "the home list and Firebase", () => StartTests.Home() && FirebaseDynamicLink.firebaseInitialized);
		Game.MiniPowerupCardSeen = true;
		LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup = Runtime.AdCountToShowPopup;
		exceptions += HomeListAndBoardTests.Play(StartTests.GameWith("bob"));
		exceptions += StartTests.RunFrames("the no-ads popup after the move", () => PSScreenManager.IsTopBaseScreenOfType(typeof(NoAdsOnInvitePopup)) && GameWorld.Shown(PSScreenManager.GetTopMostBaseScreen()));
		Assert.Equal(0, LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup);
		Pointer.Press(Object.FindObjectOfType<NoAdsOnInvitePopup>().transform.Find(nameof(NoAdsOnInvitePopup.CloseButtonClicked)).gameObject);
		exceptions += StartTests.RunFrames("the popup closed", () => !PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen());

		Assert.True(exceptions == "", exceptions);
	}
}
