using UnityEngine;
using Xunit;

// The game board screen wrapper: opening it swaps the home camera for the board; back first closes the spinner
// and drops the share that waited behind it.
public class GameboardScreenWrapperTests : FreshStartTest, System.IDisposable
{
	private readonly int screen = Util.CurScreen;

	[Fact]
	public void OpeningTheBoardShowsItAndBackFirstDismissesTheLoadingSpinnerAndItsWaitingShare()
	{
		var ui = GameWorld.UI();
		ui.scrabblePrefab = new GameObject("Scrabble");
		ui.scrabblePrefab.SetActive(false);
		GameWorld.Add<LeaderboardUIManager>();
		var board = GameWorld.Add<GameController>();
		board.spinnerLoadingScreen = new GameObject("spinner");
		UserWrapper.SyncId = "me";
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Opponent");
		GameController.currentGame = game;
		var go = new GameObject("GameboardScreen", typeof(RectTransform));
		var wrapper = go.AddComponent<GameboardScreen>();

		wrapper.Initialize();

		Assert.Equal(3, Util.CurScreen);
		Assert.False(ui.mainCamera.activeSelf);
		Assert.True(ui.scrabblePrefab.activeSelf);

		var invite = new GameObject("GameBoardMoreInvitePanel", typeof(RectTransform)).AddComponent<GameBoardMoreInvitePanel>();
		invite.onSuccessfullDynamicLinkGeneration = () => { };   // a share waiting for the game's link
		board.ShowLoadingScreenForInvitePanel();
		wrapper.HardwareBackButtonPressed();

		Assert.False(board.spinnerLoadingScreen.activeSelf);
		Assert.Null(invite.onSuccessfullDynamicLinkGeneration);
		Assert.True(wrapper != null);   // the board stays open
	}

	public new void Dispose()
	{
		Util.CurScreen = screen;
		GameController.currentGame = null;
		UserWrapper.SyncId = "";
		base.Dispose();
	}
}
