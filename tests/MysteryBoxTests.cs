using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A mystery box claimed from the home list, from the host's start with the servers' stand-in.</summary>
public class MysteryBoxTests : Part5Test
{
	// A returning player with a bronze box taps the home list's claim, then the popup to open the box; once its rewards show,
	// the continue in its actions section closes the popup, and the box is used.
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
		Pointer.Press(popup.transform.Find("ScreenTapped").gameObject);
		exceptions += StartTests.RunFrames("the box's rewards and actions", () => popup.buttonActionsSections.activeInHierarchy);
		Pointer.Press(popup.buttonActionsSections);
		exceptions += StartTests.RunFrames("the popup closed", () => popup == null);

		Assert.True(exceptions == "", exceptions);
		Assert.True(popup == null);
		Assert.Equal(new[] { 0, 0, 0 }, Game.MysteryBoxList);
	}
}
