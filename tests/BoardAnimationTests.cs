using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The board's play-button animation after a move shrinks the fill, shows
// the tick, and gives the button back only when the whole sequence has run.
public class BoardAnimationTests : FreshStartTest
{
	[Fact]
	public void PlayButtonIsBlockedWhileItsTickAnimationRunsAndRestoredAfter()
	{
		var hud = GameWorld.Add<GameBoardBottomHUD>(null, "GameBoardBottomHUD");
		GameWorld.Wire(hud);
		var go = new GameObject("PlayButton", typeof(RectTransform));
		go.SetActive(false);
		var button = go.AddComponent<PlayButton>();
		GameWorld.Wire(button);
		button.fill.gameObject.AddComponent<Image>();
		button.tick.gameObject.AddComponent<Image>();
		button.fill.sizeDelta = new Vector2(302, 128);
		go.SetActive(true);

		button.PlayGenericButtonAnimation();
		FrameLoop.Run(15);

		Assert.False(button.playButton.interactable);
		Assert.True(button.animationInProgress);
		Assert.True(button.fill.sizeDelta.x < 302);
		FrameLoop.Run(60);

		Assert.True(button.playButton.interactable);
		Assert.False(button.animationInProgress);
		Assert.Equal(302f, button.fill.sizeDelta.x, 1);
		Assert.Equal(1f, button.tick.GetComponent<Image>().fillAmount);
		Assert.Equal("PLAY", hud.playButtonTextEnabled.text);
	}
}
