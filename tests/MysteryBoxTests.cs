using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A mystery box claimed from the home list, from the host's start with the servers' stand-in.</summary>
public class MysteryBoxTests : StateRestoringTest
{
	// A returning player with a bronze box taps the home list's claim, then the popup to open the box; once its rewards show,
	// the continue in its actions section closes the popup, and the box is used, its coins and power-ups paid once: the tap
	// that opens the box before its own open drops that pending open.
	[Fact]
	public void AnOpenedBoxsContinueClosesItsPopup()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		StartTests.SaveReturningPlayer();
		Game.MysteryBoxList = new List<int> { 1, 0, 0 };
		Game.SaveGameData();
		string exceptions = StartTests.RunStart("the home list's box claim", () => StartTests.Home() && MysteryBoxClaimPanel.instance != null && MysteryBoxClaimPanel.instance.gameObject.activeInHierarchy);
		Pointer.Press(MysteryBoxClaimPanel.instance.claimButton.gameObject);
		exceptions += StartTests.RunFrames("the box's popup", () => Object.FindObjectOfType<MysteryBoxRewardPopup>() != null);
		var popup = Object.FindObjectOfType<MysteryBoxRewardPopup>();
		int coins = Economy.TotalCash, powerups = Game.PowerupWordRadarCount + Game.PowerupSuperSwapCount;
		Pointer.Press(popup.transform.Find("ScreenTapped").gameObject);
		exceptions += StartTests.RunFrames("the box's rewards and actions", () => popup.buttonActionsSections.activeInHierarchy);
		var fx = popup.currentMysteryBoxFx.GetComponent<MysteryBoxFX>();
		int shown = int.Parse(fx.wordradarcount.text) + int.Parse(fx.superswapcount.text);
		Pointer.Press(popup.buttonActionsSections);
		exceptions += StartTests.RunFrames("the popup closed", () => popup == null);

		Assert.True(exceptions == "", exceptions);
		Assert.True(popup == null);
		Assert.Equal(new[] { 0, 0, 0 }, Game.MysteryBoxList);
		Assert.Equal(coins + Runtime.CoinsEarnedFromMysteryBox, Economy.TotalCash);
		Assert.Equal(powerups + shown, Game.PowerupWordRadarCount + Game.PowerupSuperSwapCount);
	}
}
