/*
 * Tests the Word Strike confirm popup and the round banner. Popup registers an inactive manager
 * with a current game as the singleton, then gives the popup its private text and buttons.
 * Initialize picks the question and which confirm button shows. Confirming raises the board's pass
 * or resign callback and the popup is destroyed within a frame, while No closes it without either.
 * The banner fills its format with the round and destroys itself after SHOW_TIME seconds.
 */
using UnityEngine;
using WELREREN;
using Xunit;

public class WordStrikePopupTests : StateRestoringTest
{
	// The confirm popup as its prefab lays it out, over a running Word Strike game.
	private static ResignPopUp Popup()
	{
		var managerGo = new GameObject("WordStrikeManager");
		// Inactive so that the manager's Awake doesn't run; the singleton is set by hand instead.
		managerGo.SetActive(false);
		var manager = managerGo.AddComponent<WordStrikeManager>();
		SharedFixture.SetStatic(typeof(WordStrikeManager), "_instance", manager);
		manager.CurrentGame = new WordStrike { GameId = "7" };
		SharedFixture.Sound();

		var popup = new GameObject("ResignPopUp").AddComponent<ResignPopUp>();
		SharedFixture.SetField(popup, "subjectText", new GameObject("Subject").AddComponent<WELRERENText>());
		foreach (var button in new[] { "passButton", "yesButton", "noButton", "backToGame" })
			SharedFixture.SetField(popup, button, new GameObject(button));
		return popup;
	}

	[Theory]
	[InlineData("Pass", "pass your move?", "passButton", "pass")]
	[InlineData("Resign", "Resign and Exit the game?", "yesButton", "resign")]
	public void ConfirmingPassOrResignTellsTheBoardAndCloses(string type, string question, string confirmButton, string raised)
	{
		var popup = Popup();
		string seen = null;
		WSGameboardScreen.OnPassClicked = () => seen = "pass";
		WSGameboardScreen.OnResignClicked = () => seen = "resign";

		popup.Initialize(type);
		Assert.Equal(question, ((WELRERENText)SharedFixture.GetField(popup, "subjectText")).text);
		Assert.True(((GameObject)SharedFixture.GetField(popup, confirmButton)).activeSelf);

		if (type == "Pass") popup.PassButtonClicked(); else popup.YesButtonClicked();
		FrameLoop.RunFrame();

		Assert.Equal(raised, seen);
		// Unity's overloaded equality reports a destroyed object as null, which is how the close
		// is checked.
		Assert.True(popup == null);
	}

	[Fact]
	public void SayingNoClosesWithoutAMove()
	{
		var popup = Popup();
		string seen = null;
		WSGameboardScreen.OnPassClicked = () => seen = "pass";
		popup.Initialize("Pass");

		popup.NoButtonClicked();
		FrameLoop.RunFrame();

		Assert.Null(seen);
		Assert.True(popup == null);
	}

	[Fact]
	public void RoundBannerShowsTheRoundAndClosesItself()
	{
		var banner = new GameObject("RoundInfoPanel").AddComponent<RoundInfoPanel>();
		var text = new GameObject("Round").AddComponent<WELRERENText>();
		SharedFixture.SetField(banner, "roundNumber", text);
		SharedFixture.SetField(banner, "_roundNumber", "Round {}");

		banner.Initialize("3");
		Assert.Equal("Round 3", text.text);
		// At 10 frames short of SHOW_TIME seconds at 60 frames each the banner must still exist,
		// and 20 more frames pass the deadline.
		FrameLoop.Run(60 * RoundInfoPanel.SHOW_TIME - 10);
		Assert.True(banner != null);
		FrameLoop.Run(20);

		Assert.True(banner == null);
	}
}
