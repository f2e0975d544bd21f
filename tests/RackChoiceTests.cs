/*
 * Checks the pre-match choice between the dealt rack and an upgraded one. Game clears the screen's
 * static events, sets the experiment variants and creates a new game, which deals the rack. Screen
 * builds the screen with its two racks by hand and keeps it in shown so that Dispose can destroy
 * it. Each test calls Init with the game, then PlaySelectedClicked. It then checks the game's
 * rack, the letter bag, cash and the saved default toggle, which starts at 1 and becomes 2 once
 * the upgraded rack is taken.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class RackChoiceTests : FreshStartTest, System.IDisposable
{
	ChooseTileRackScreen shown;

	/// <summary>The screen closes after the test, unhooking its static events as it does in the game.</summary>
	public new void Dispose()
	{
		if (shown != null) Object.Destroy(shown.gameObject);
		// Unity carries out Destroy at the end of a frame, so one frame runs before the base
		// disposal to let the screen close and unhook its events.
		FrameLoop.RunFrame();
		base.Dispose();
	}

	static TileRack Rack(GameObject parent, string name, bool special)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		// Built inactive so that its fields are set before the component's enable-time code runs
		// at SetActive(true).
		go.SetActive(false);
		var rack = go.AddComponent<TileRack>();
		GameWorld.Set(rack, "tiles", new GameObject[0]);
		GameWorld.Set(rack, "radioButton", new GameObject("Radio"));
		GameWorld.Set(rack, "toggle", go.AddComponent<Toggle>());
		var field = typeof(TileRack).GetField("_tileRackModel", BindingFlags.NonPublic | BindingFlags.Instance);
		// The model is read, changed and written back; the write-back is what keeps the change if
		// the model is a value type.
		var model = (TileRack.TileRackModel)field.GetValue(rack);
		model.isSpecialTileRack = special;
		field.SetValue(rack, model);
		go.SetActive(true);
		return rack;
	}

	/// <summary>The pre-match screen as its prefab holds it: the dealt rack and the upgraded rack, a play button.</summary>
	ChooseTileRackScreen Screen(out TileRack dealt, out TileRack upgraded)
	{
		var go = new GameObject("ChooseTileRackScreen", typeof(RectTransform));
		go.SetActive(false);
		var screen = go.AddComponent<ChooseTileRackScreen>();
		var container = GameWorld.Add<RectTransform>(go, "Racks").gameObject;
		container.AddComponent<CanvasGroup>();
		dealt = Rack(container, "Dealt", false);
		upgraded = Rack(container, "Upgraded", true);
		var play = GameWorld.Add<Button>(go, "Play").gameObject;
		GameWorld.Add<WELRERENText>(play, "Label");
		GameWorld.Set(screen, "tileRackContainerObj", container);
		GameWorld.Set(screen, "tileRackObjArr", new[] { dealt.gameObject, upgraded.gameObject });
		GameWorld.Set(screen, "playButton", play);
		GameWorld.Set(screen, "coinTextOnButton", GameWorld.Add<WELRERENText>(play, "Coins"));
		GameWorld.Wire(screen);
		go.SetActive(true);
		return shown = screen;
	}

	static MultiPlayerGame Game()
	{
		// Static events of the screen and its racks, as a fresh start of the game has them.
		TileRack.onToggleButtonClicked = null;
		ChooseTileRackScreen.AnimationCompleteCallback = null;
		ChooseTileRackScreen.onRewardedVideoForceClosed = null;
		ChooseTileRackScreen.OnSpecialTilRackClicked = null;
		GameWorld.Bundle("gameboard", "ScrabblePrefab");
		GameWorld.Experiment("w2e_tile_rack_v2", 3);
		GameWorld.Experiment("w2e_tile_rack_join", 2);
		LocalSessionDataManager.DefaultTileRackToggle = 1;
		var game = new MultiPlayerGame();
		game.CreateNewGame("p1_rack_rival", "", "Rival", GRIDTYPE.WxW, false, 0);
		return game;
	}

	static int InBag(MultiPlayerGame game) => game.LetterBag.Sum();

	[Fact]
	public void UpgradedRackTakenForAVideoReplacesTheDealtOne()
	{
		var ads = GameWorld.AdNetwork(1);
		var game = Game();
		var screen = Screen(out var dealt, out var upgraded);
		string dealtRack = game.Rack;
		int bag = InBag(game);

		screen.Init(game);
		string offered = upgraded.TileRackModelGetter.assignedTileRack;
		// The toggle is switched on before ToggleButtonClicked, which selects the upgraded rack.
		// The frames after play let the video reward and the rack swap finish.
		upgraded.TileRackModelGetter.toggle.isOn = true;
		upgraded.ToggleButtonClicked();
		screen.PlaySelectedClicked();
		FrameLoop.Run(5);

		Assert.Equal(dealtRack, dealt.TileRackModelGetter.assignedTileRack);
		Assert.NotEqual(dealtRack, offered);
		Assert.Equal(7, offered.Length);
		Assert.Equal(offered, game.Rack);
		Assert.Equal(bag, InBag(game));   // the dealt letters went back, the upgraded ones came out
		Assert.Equal(2, LocalSessionDataManager.DefaultTileRackToggle);
	}

	[Fact]
	public void KeepingTheDealtRackLeavesItAndCostsNothing()
	{
		GameWorld.AdNetwork(1);
		var game = Game();
		var screen = Screen(out var dealt, out var upgraded);
		string dealtRack = game.Rack;
		int cash = Economy.TotalCash;

		screen.Init(game);
		// Play with no rack toggled, so the dealt rack stays.
		screen.PlaySelectedClicked();

		Assert.Equal(dealtRack, game.Rack);
		Assert.Equal(cash, Economy.TotalCash);
		Assert.Equal(1, LocalSessionDataManager.DefaultTileRackToggle);
	}
}
