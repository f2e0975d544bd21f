/*
 * Walks the invite panel through a share tapped before the game has a short link. The tap shows
 * the board's spinner and stores a callback. Calling that callback once the link is set hides the
 * spinner, clears the callback, unpauses the board and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The board's invite panel: a share tapped before the game's short link exists waits for the link, then shares.
public class BoardInvitePanelTests : GameTest, System.IDisposable
{
	[Fact]
	public void ShareTappedBeforeTheLinkExistsWaitsThenSharesAndClosesThePanel()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		Game.LoadGameData();
		SceneKit.SilentConnection();
		SceneKit.Sound();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		var hud = new GameObject("GameBoardBottomHUD").AddComponent<GameBoardBottomHUD>();
		hud.swap = new GameObject("swap").AddComponent<Button>();
		hud.superSwap = new GameObject("superSwap").AddComponent<Button>();
		var board = new GameObject("GameController").AddComponent<GameController>();
		board.spinnerLoadingScreen = new GameObject("spinner");
		board.spinnerLoadingScreen.SetActive(false);
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Opponent");
		GameController.currentGame = game;

		var go = new GameObject("GameBoardMoreInvitePanel", typeof(RectTransform));
		var panel = go.AddComponent<GameBoardMoreInvitePanel>();
		panel.panel = new GameObject("panel", typeof(RectTransform));
		panel.blackOverlay = new GameObject("overlay", typeof(RectTransform)).AddComponent<Image>();
		panel.Init();
		// Init pauses the board, so the later check can show that closing the panel unpauses it.
		Assert.True(board.paused);

		panel.MoreOptionsClicked();          // no short link yet
		Assert.True(board.spinnerLoadingScreen.activeSelf);
		Assert.NotNull(panel.onSuccessfullDynamicLinkGeneration);
		Assert.True(game.InvitePanelOptionClicked);

		// The test acts as the link reply: it sets the link on the game and calls the stored
		// callback itself, then runs 60 frames for the close to finish.
		game.DynamicLink = "https://l.example/abc";
		panel.onSuccessfullDynamicLinkGeneration();   // as the link reply calls it
		FrameLoop.Run(60);

		Assert.False(board.spinnerLoadingScreen.activeSelf);
		Assert.Null(panel.onSuccessfullDynamicLinkGeneration);
		Assert.False(board.paused);
		Assert.True(panel == null);                   // the panel closed before sharing
	}

	/// <summary>
	/// Clears the static current game before the base cleanup, so the next test does not start with
	/// this game on the board.
	/// </summary>
	public new void Dispose()
	{
		GameController.currentGame = null;
		base.Dispose();
	}
}
