/*
 * Opens the watch-to-earn tile rack popup over a plain screen during a classic game. Watching a
 * loaded ad must replace the rack with one of the special racks without spending cash or drawing
 * from the bag. The popup prefab is built by hand. The test sets up an ad network, a dictionary, a
 * board with a new game, an experiment value and a coin price before showing it. PutBack restores
 * the cash, the SDK flag and the current game, which are static and shared.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using WELREREN;
using Xunit;

// The "watch to earn" special tile rack popup (W2ETileRackGameAccept) over the classic board.
public class SpecialTileRackTests : AppShellTest
{
	private readonly int cash = Economy.TotalCash;
	private readonly bool adsUp = AdNetwork.isSdkInitialised;
	protected override void PutBack()
	{
		AdNetwork.isSdkInitialised = adsUp;
		// Cash is put back by subtracting the whole balance and then adding the saved amount.
		Economy.SubtractCash(Economy.TotalCash);
		Economy.AddCash(cash);
		GameController.currentGame = null;
	}

	private static GameObject Tile(GameObject parent, int i)
	{
		// Each rack tile has a gradient child plus letter and score texts wired into
		// TileImageWithScore's fields.
		var tile = AppShellTestScene.Child(parent, "tile" + i);
		AppShellTestScene.Child(tile, "gradient");
		var t = tile.AddComponent<TileImageWithScore>();
		AppShellTestScene.Set(t, "letterText", AppShellTestScene.Child(tile, "letter").AddComponent<TextMeshProUGUI>());
		AppShellTestScene.Set(t, "letterScore", AppShellTestScene.Child(tile, "score").AddComponent<TextMeshProUGUI>());
		return tile;
	}

	// The popup prefab: seven rack tiles, the coin and watch-ad icons, the timer bar and the hint text.
	private static void Build(GameObject go)
	{
		var popup = go.GetComponent<W2ETileRackGameAccept>();
		// Seven tiles, one per rack letter.
		AppShellTestScene.Set(popup, "tileRackArray", Enumerable.Range(0, 7).Select(i => Tile(go, i)).ToArray());
		AppShellTestScene.Set(popup, "coinIcon", AppShellTestScene.Child(go, "coinIcon"));
		AppShellTestScene.Set(popup, "watchAdIcon", AppShellTestScene.Child(go, "watchAdIcon"));
		AppShellTestScene.Set(popup, "coinValue", AppShellTestScene.Child(go, "coinValue").AddComponent<WELRERENText>());
		AppShellTestScene.Set(popup, "timerBar", AppShellTestScene.Child(go, "timerBar").AddComponent<WELRERENImage>());
		AppShellTestScene.Set(popup, "rackText", AppShellTestScene.Child(go, "rackText").AddComponent<WELRERENText>());
	}

	[Fact]
	public void WatchingTheLoadedAdSwapsInTheSpecialRackForFree()
	{
		var screens = AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkOtherScreen), typeof(W2ETileRackGameAccept) }, (t, go) => { if (t == typeof(W2ETileRackGameAccept)) Build(go); });
		GameWorld.AdNetwork(1);
		UserWrapper.SyncId = "me";
		Game.LoadGameData();
		SceneKit.SilentConnection();
		SceneKit.Dictionary("retains", "cat", "at");
		var board = new GameObject("GameController").AddComponent<GameController>();
		board.letterTileCanvas = new GameObject("letterTileCanvas");
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Opponent");
		GameController.currentGame = game;
		board.UpdateGameBoard(game);
		GameWorld.Experiment("w2e_tile_rack_join", 2);
		AppShellRuntime.Set(("w2e_coins", "20"));
		// Sets the balance to exactly 100 whatever it was (40 gets 60 added), so the final assert
		// shows nothing was spent.
		Economy.AddCash(100 - Economy.TotalCash);
		// The bag size is taken before the swap to show that the special rack draws no letters
		// from it.
		int bagBefore = game.Alphabet.LettersFeed.Count;

		AppShellTestScene.Set(screens, "popupCanvas", new GameObject("PopupCanvas", typeof(RectTransform)).transform);
		AdNetwork.isSdkInitialised = false;    // no banner placed on the plain screen under the popup
		PSScreenManager.ShowScreen<ScreenFrameworkOtherScreen>();
		var popup = PSScreenManager.ShowPopup<W2ETileRackGameAccept>();
		// The flag is turned back on before Init, so the popup shows the watch-ad icon and hides
		// the coin price.
		AdNetwork.isSdkInitialised = true;
		popup.Init(game);
		Assert.True(((GameObject)GameWorld.Get(popup, "watchAdIcon")).activeSelf);
		Assert.False(((GameObject)GameWorld.Get(popup, "coinIcon")).activeSelf);

		// The click starts the ad flow; 30 frames let the ad finish and the rack swap land.
		popup.PopupClick();
		FrameLoop.Run(30);

		Assert.Equal(100, Economy.TotalCash);
		// A fresh instance of the rack asset supplies the list of special racks the new rack must
		// come from.
		Assert.Contains(game.Rack, ScriptableObject.CreateInstance<W2ETileRackScriptableObject>().W2E_TILE_RACKS);
		Assert.Equal(bagBefore, game.Alphabet.LettersFeed.Count);
	}
}
