using UnityEngine;
using WELREREN;
using Xunit;

public class WordStrikePopupTests : Part5Test
{
	// The confirm popup as its prefab lays it out, over a running Word Strike game.
	private static ResignPopUp Popup()
	{
		var managerGo = new GameObject("WordStrikeManager");
		managerGo.SetActive(false);
		var manager = managerGo.AddComponent<WordStrikeManager>();
		Part5Fixture.SetStatic(typeof(WordStrikeManager), "_instance", manager);
		manager.CurrentGame = new WordStrike { GameId = "7" };
		Part5Fixture.Sound();

		var popup = new GameObject("ResignPopUp").AddComponent<ResignPopUp>();
		Part5Fixture.SetField(popup, "subjectText", new GameObject("Subject").AddComponent<WELRERENText>());
		foreach (var button in new[] { "passButton", "yesButton", "noButton", "backToGame" })
			Part5Fixture.SetField(popup, button, new GameObject(button));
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
		Assert.Equal(question, ((WELRERENText)Part5Fixture.GetField(popup, "subjectText")).text);
		Assert.True(((GameObject)Part5Fixture.GetField(popup, confirmButton)).activeSelf);

		if (type == "Pass") popup.PassButtonClicked(); else popup.YesButtonClicked();
		FrameLoop.RunFrame();

		Assert.Equal(raised, seen);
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
		Part5Fixture.SetField(banner, "roundNumber", text);
		Part5Fixture.SetField(banner, "_roundNumber", "Round {}");

		banner.Initialize("3");
		Assert.Equal("Round 3", text.text);
		FrameLoop.Run(60 * RoundInfoPanel.SHOW_TIME - 10);
		Assert.True(banner != null);
		FrameLoop.Run(20);

		Assert.True(banner == null);
	}
}
