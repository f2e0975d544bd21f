/*
 * Builds a minimal scene by hand: an inactive screen manager, a current game against an opponent,
 * and the screen's wired children. It then drives the show animation with the frame loop. Show
 * first hides the body and fills the header texts, and after 90 frames the body, footer and
 * full-size badge appear. Dispose puts back the screen, game, manager and sync id so that later
 * tests see the earlier static state.
 */
using UnityEngine;
using Xunit;

// The match start ("versus") screen: a new game request shows both players, then offers accept and decline.
public class VersusScreenTests : FreshStartTest, System.IDisposable
{
	/// <summary>
	/// Saved at construction so that Dispose can restore it.
	/// </summary>
	private readonly int screen = Util.CurScreen;

	[Fact]
	public void GameRequestShowsBothPlayersThenOffersAcceptAndDecline()
	{
		GameWorld.AdNetwork(1);
		var manager = new GameObject("ScreenManager", typeof(RectTransform));
		// Inactive, so Awake doesn't run when the component is added.
		manager.SetActive(false);
		PSScreenManager._instance = manager.AddComponent<ScreenManager>();
		UserWrapper.SyncId = "me";
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Olga Petrova");
		GameController.currentGame = game;
		Util.CurScreen = 9;   // an incoming request

		var go = new GameObject("GameStartScreen", typeof(RectTransform));
		go.SetActive(false);
		var versus = go.AddComponent<GameStartScreen>();
		GameWorld.Wire(versus);
		versus.header = GameWorld.Add<WELREREN.WELRERENGradient>(go, "header");
		versus.body.SetActive(true);
		var word = versus.wordPlayedContainer.AddComponent<LetterTileDisplay>();
		GameWorld.Wire(word);
		word.tileImage.SetActive(false);
		GameWorld.Wire(word.tileImage.AddComponent<LetterTileDisplayTile>());

		versus.Show(game);
		Assert.False(versus.body.activeSelf);
		Assert.Equal("NEW GAME REQUEST", versus.title.text);
		// Only the first word of the opponent's name is expected in the header.
		Assert.Equal("Olga", versus.opponentNameText.text);
		Assert.Equal("0", versus.opponentTotalScore.text);   // no earlier games with her
		Assert.False(versus.rematchTag.activeSelf);

		FrameLoop.Run(90);

		Assert.True(GameStartScreen.challenger);
		Assert.True(versus.body.activeSelf);
		Assert.True(versus.footer.activeSelf);
		Assert.Equal(Vector3.one, versus.vsBadge.transform.localScale);
	}

	public new void Dispose()
	{
		Util.CurScreen = screen;
		GameController.currentGame = null;
		PSScreenManager._instance = null;
		UserWrapper.SyncId = "";
		base.Dispose();
	}
}
