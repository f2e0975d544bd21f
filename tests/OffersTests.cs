/*
 * Sets the server time relative to a fixed Midnight and supplies runtime values, then checks how
 * ChristmasThemeBanner and BerserkModeTimer react. xmas_theme_free gives three times, and the
 * banner's subtitle, button text and coin icon change across them. The berserk window opens
 * lb_berserk_start seconds after Midnight and must raise its start event exactly once.
 */
using System.Reflection;
using UnityEngine;
using WELREREN;
using Xunit;

public class OffersTests : FreshStartTest
{
	const long Midnight = 1_700_006_400;

	/// <summary>
	/// The offsets are measured against the runtime times Midnight, +1000 and +3000: -10 falls
	/// before the free window, 10 inside it, 1010 after it but before the last time, and 3010 after
	/// all three.
	/// </summary>
	[Theory]
	[InlineData(-10, false, "Wish you a Merry Christmas", "250", true)]               // before the free window: buy
	[InlineData(10, false, "Get your Christmas Theme free for a few days!", "   Claim Now!", false)]
	[InlineData(10, true, "Get new themes", "250", true)]                              // free one already claimed
	[InlineData(1010, false, "Wish you a Merry Christmas", "250", true)]              // after the window, before 1 January
	[InlineData(3010, false, "Get new themes", "250", true)]                          // from 1 January
	public void ChristmasBannerOffersByServerTime(long offset, bool claimed, string subtitle, string button, bool coinIcon)
	{
		GameWorld.ServerTime(Midnight + offset);
		GameWorld.Runtime("xmas_theme_free," + Midnight + ":" + (Midnight + 1000) + ":" + (Midnight + 3000), "xmas_theme_coin_count,250");
		LocalSessionDataManager.ChristmasThemeFreeClaimed = claimed;
		var banner = GameWorld.Add<ChristmasThemeBanner>();
		banner.desc = GameWorld.Add<WELRERENText>(banner.gameObject);
		banner.subtitle = GameWorld.Add<WELRERENText>(banner.gameObject);
		banner.buttonText = GameWorld.Add<WELRERENText>(banner.gameObject);
		var coin = new GameObject("Coin");
		// The coin is a child of the button text; it is hidden on the free claim row and shown
		// next to the 250 price.
		coin.transform.SetParent(banner.buttonText.transform, false);

		ChristmasThemeBanner.RaiseOnUpdateXmasBanner();

		Assert.Equal(subtitle, banner.subtitle.text);
		Assert.Equal(button, banner.buttonText.text);
		Assert.Equal(coinIcon, coin.activeSelf);
	}

	[Fact]
	public void BerserkWindowOpensOnServerTimeAndRaisesItsEvent()
	{
		// Three seconds before the 72000 s start, so the window opens a few frames into the run.
		GameWorld.ServerTime(Midnight + 72000 - 3);
		GameWorld.Runtime("lb_berserk_start,72000", "lb_berserk_dur,3600");
		GameWorld.Add<LeaderboardUIManager>();
		// Clears the private _instance so that a timer left over from an earlier test is not
		// reused.
		typeof(BerserkModeTimer).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		int started = 0;
		System.Action onStart = () => started++;
		BerserkModeTimer.OnBerserkModeStarted += onStart;
		try
		{
			var timer = BerserkModeTimer.Instance;
			Assert.False(timer.HasBerserkModeTimeStarted);

			GameWorld.RunFramesUntil("the berserk mode started", 60 * 5, () => started > 0);

			Assert.Equal(1, started);
			Assert.True(timer.HasBerserkModeTimeStarted);
			Assert.False(timer.HasBerserkModeTimeEnded);
		}
		finally { BerserkModeTimer.OnBerserkModeStarted -= onStart; }
	}
}
