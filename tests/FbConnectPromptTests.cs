using UnityEngine;
using Xunit;

public class FbConnectPromptTests : GameTest
{
	public FbConnectPromptTests()
	{
		Part2Kit.ProfileScene();
		UserWrapper.SyncId = "me";
		Part2Kit.SilentConnection();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		PlayerPrefs.SetString("first_initiate_id", "install-1");
		Game.TotalTurnCount = Runtime.FbPopupUnlockTurnCount;
		Game.FbPopupCount = 0;
		Game.FbPopupMoveIndex = 0;
		Game.PrevFbPopupTime = 0;
		FbLoginPopup.firstTimePopupShown = false;
	}

	private static void OnBoardAgainst(string opponent)
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame(opponent, "", "Opponent");
		GameController.currentGame = game;
	}

	[Fact]
	public void PromptShowsOnceUnlockedAndThenWaitsForMovesAndHours()
	{
		OnBoardAgainst("pal");
		Assert.True(FbLoginPopup.CanShowPopupOnGameboard());

		// As the prompt's PostShow leaves it: shown now, no moves since.
		FbLoginPopup.firstTimePopupShown = true;
		Game.FbPopupCount = 1;
		Game.PrevFbPopupTime = PSUtil.GetCurrentTimestamp();
		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());

		Game.FbPopupMoveIndex = Runtime.FbPopupMoves;
		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());
		Game.PrevFbPopupTime = PSUtil.GetCurrentTimestamp() - Runtime.FbPopupHours * 3600 - 1;
		Assert.True(FbLoginPopup.CanShowPopupOnGameboard());

		Game.FbPopupCount = FbLoginPopup.MAX_POPUP_COUNT;
		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());
	}

	[Theory]
	[InlineData("%BOT%", 0, true)]
	[InlineData("pal", -1, true)]
	[InlineData("pal", 0, false)]
	public void PromptIsNotShownAgainstTheBotBeforeUnlockOrWithoutAnInstallId(string opponent, int turnsShort, bool hasInstallId)
	{
		OnBoardAgainst(opponent);
		Game.TotalTurnCount = Runtime.FbPopupUnlockTurnCount + turnsShort;
		if (!hasInstallId) PlayerPrefs.DeleteKey("first_initiate_id");

		Assert.False(FbLoginPopup.CanShowPopupOnGameboard());
	}
}
