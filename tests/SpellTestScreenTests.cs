/*
 * Plays spell-test rounds on a hand-built game screen. StartRound registers prefabs for the game
 * screen and its three popups, writes empty sound clips, sets the ad_mini runtime and clears the
 * manager's static instance. It then opens the screen with "start" and runs frames until the round
 * timer appears after the intro. The tests tap rack tiles into answer slots, press Play, and read
 * the message, puzzle number, round status and which popup is alive.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using WELREREN;
using Xunit;

/// <summary>The spell-test game screen, tiles tapped into the answer slots and the Play check.</summary>
public class SpellTestScreenTests : AppShellTest
{
	/// <summary>
	/// Adds a component of type T on a new child named name under parent and returns it.
	/// </summary>
	private static T Ui<T>(GameObject parent, string name) where T : Component => AppShellTestScene.Child(parent, name).AddComponent<T>();

	// The game screen prefab: four spelling options, six answer slots, a seven-tile rack, Play and Recall.
	private static void BuildScreen(GameObject go)
	{
		// Public fields are assigned directly and the others through AppShellTestScene.Set. There
		// are seven each of tiles, rack slots and tile parents.
		var s = go.GetComponent<SpellTestGameScreen>();
		var timer = AppShellTestScene.Child(go, "Timer");
		AppShellTestScene.Set(s, "timerRectTransform", timer.GetComponent<RectTransform>());
		AppShellTestScene.Set(s, "timerAnimationAlpha", Ui<WELRERENImage>(timer, "Alpha"));
		AppShellTestScene.Set(s, "timerFill", Ui<WELRERENImage>(timer, "Fill"));
		AppShellTestScene.Set(s, "timerLabel", Ui<TextMeshProUGUI>(timer, "Label"));
		AppShellTestScene.Set(s, "options", Enumerable.Range(0, 4).Select(i =>
		{
			var o = Ui<SpellTestOption>(go, "Option" + i);
			AppShellTestScene.Set(o, "label", Ui<WELRERENText>(o.gameObject, "Label"));
			AppShellTestScene.Set(o, "animator", o.gameObject.AddComponent<Animator>());
			return o;
		}).ToArray());
		AppShellTestScene.Set(s, "gridSlots", Enumerable.Range(0, 6).Select(i => Ui<STGridSlot>(go, "Grid" + i)).ToArray());
		s.tileRackSlots = Enumerable.Range(0, 7).Select(i => Ui<STTileSlot>(go, "Rack" + i)).ToArray();
		s.tilesParents = Enumerable.Range(0, 7).Select(i => AppShellTestScene.Child(go, "Parent" + i).transform).ToArray();
		s.tiles = Enumerable.Range(0, 7).Select(i =>
		{
			var t = Ui<STTile>(go, "Tile" + i);
			AppShellTestScene.Set(t, "letter", Ui<WELRERENText>(t.gameObject, "Letter"));
			// Each tile gets its own CanvasGroup in _canvasGroup.
			t._canvasGroup = t.gameObject.AddComponent<CanvasGroup>();
			return t;
		}).ToArray();
		s.dragThreshold = AppShellTestScene.Child(go, "Drag").transform;
		s.playButtonEnabled = AppShellTestScene.Child(go, "PlayOn");
		s.playButtonDisabled = AppShellTestScene.Child(go, "PlayOff");
		s.recallDisablePanel = AppShellTestScene.Child(go, "RecallOff");
		s.message = Ui<WELRERENText>(go, "Message");
		s.puzzleText = Ui<WELRERENText>(go, "PuzzleNo");
		AppShellTestScene.Set(s, "animator", go.AddComponent<Animator>());
	}

	private static void BuildTimerPopup(GameObject go)
	{
		var p = go.GetComponent<SpellTestTimerPopup>();
		AppShellTestScene.Set(p, "counterText", Ui<WELRERENText>(go, "Counter"));
		AppShellTestScene.Set(p, "circleFill", Ui<WELRERENImage>(go, "Fill"));
		var circle = AppShellTestScene.Child(go, "Circle");
		circle.AddComponent<CanvasGroup>();
		AppShellTestScene.Set(p, "circleContainer", circle.GetComponent<RectTransform>());
		AppShellTestScene.Set(p, "popupCanvasGroup", go.AddComponent<CanvasGroup>());
		AppShellTestScene.Set(p, "background", Ui<WELRERENImage>(go, "Background"));
	}

	private static void BuildTimeUpPopup(GameObject go)
	{
		var p = go.GetComponent<SpellTestTimeUpPopup>();
		AppShellTestScene.Set(p, "overlay", Ui<WELRERENImage>(go, "Overlay"));
		AppShellTestScene.Set(p, "buttonPanel", Ui<CanvasGroup>(go, "Buttons"));
		var timerBg = Ui<CanvasGroup>(go, "TimerBg");
		// The timer background gets a Holder child under it.
		AppShellTestScene.Child(timerBg.gameObject, "Holder");
		AppShellTestScene.Set(p, "timerBg", timerBg);
		AppShellTestScene.Set(p, "timerFill", AppShellTestScene.Child(go, "TimerFill").transform);
		AppShellTestScene.Set(p, "tryAgainButton", Ui<DG.Tweening.DOTweenAnimation>(go, "TryAgain"));
	}

	private static void Tap(SpellTestGameScreen screen, string letter) =>
		screen.tiles.First(t => t.TileLetter == letter && t.StGridSlot == null).OnPointerClick(new PointerEventData(null));

	// The home screen's spell-test intro opens the game screen with "start"; the round starts after the 3-2-1 popup.
	private static SpellTestGameScreen StartRound()
	{
		AppShellTestScene.StartScreenManager(new[] { typeof(SpellTestGameScreen), typeof(SpellTestTimerPopup), typeof(SpellTestHardLuckPopup), typeof(SpellTestTimeUpPopup) }, (type, go) =>
		{
			// The last branch covers the hard-luck popup, which only needs its panel and overlay.
			if (type == typeof(SpellTestGameScreen)) BuildScreen(go);
			else if (type == typeof(SpellTestTimerPopup)) BuildTimerPopup(go);
			else if (type == typeof(SpellTestTimeUpPopup)) BuildTimeUpPopup(go);
			else { AppShellTestScene.Set(go.GetComponent<SpellTestHardLuckPopup>(), "panel", go.transform); AppShellTestScene.Set(go.GetComponent<SpellTestHardLuckPopup>(), "overlay", Ui<WELRERENImage>(go, "Overlay")); }
		});
		// The tap and tile-pick clips from the sounds bundle.
		var sounds = AppShellTestScene.Bundle("sounds");
		// An empty file per clip name is written into the sounds bundle so the tap and tile-pick
		// references have files to load.
		foreach (var clip in new[] { "tap", "tilePick" }) System.IO.File.WriteAllText(System.IO.Path.Combine(sounds, clip + ".wav"), "");
		SoundController.data.tap = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "sounds", AssetName = "tap" };
		SoundController.data.tilePick = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "sounds", AssetName = "tilePick" };
		// ad_mini: show-all:gaps:puzzles per round:seconds:auto-popup:quest rewards:campaigns:creatives:networks:expiry hours.
		AppShellRuntime.Set(("ad_mini", "1:2$5$5:3:40:3:-2$-1$-30::::36"));
		// The manager's static instance is cleared so the round starts from fresh data rather than
		// a previous test's.
		typeof(SpellTestManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

		var screen = PSScreenManager.ShowScreen<SpellTestGameScreen>("start");
		// The timer exists only once the intro hands over, so its appearance marks the round's
		// start; 300 frames is the limit.
		GameWorld.RunFramesUntil("the 3-2-1 intro's hand over to the round timer", 300, () => screen.GetComponentInChildren<Timer>() != null);
		Assert.Equal("1/3", screen.puzzleText.text);
		return screen;
	}

	[Fact]
	public void TappedTilesSpellingTheRightWordArePlayedAndTheNextPuzzleComes()
	{
		var screen = StartRound();
		// First puzzle: THUMB among TUHMB, THAMB, THUMN, rack BUMHATN.
		Assert.Equal("BUMHATN", string.Concat(screen.tiles.Select(t => t.TileLetter)));

		// Four of THUMB's five letters fill the slots but match no offered spelling, so Play stays
		// off while recall is enabled.
		foreach (var letter in new[] { "T", "H", "U", "M" }) Tap(screen, letter);
		FrameLoop.Run(20);
		Assert.False(screen.playButtonEnabled.activeSelf);   // "THUM" is none of the spellings
		Assert.False(screen.recallDisablePanel.activeSelf);
		Tap(screen, "B");
		FrameLoop.Run(20);
		Assert.True(screen.playButtonEnabled.activeSelf);

		screen.PlayButtonClicked();
		Assert.Equal("CORRECT answer", screen.message.text);
		// The right word advances CurrentPuzzle to 2 at once, but the next rack loads only when
		// OnPuzzleOutroComplete is called.
		Assert.Equal(2, SpellTestManager.ManagerData.CurrentPuzzle);
		screen.OnPuzzleOutroComplete();   // the outro animation's end event
		Assert.Equal("2/3", screen.puzzleText.text);
		Assert.Equal("RGAEUYT", string.Concat(screen.tiles.Select(t => t.TileLetter)));
		// No tile of the new rack is placed yet, so the recall disable panel is back on.
		Assert.True(screen.recallDisablePanel.activeSelf);
	}

	[Fact]
	public void AWrongSpellingIsPlayedAndLosesTheRound()
	{
		var screen = StartRound();
		foreach (var letter in new[] { "T", "H", "A", "M", "B" }) Tap(screen, letter);
		FrameLoop.Run(20);
		Assert.True(screen.playButtonEnabled.activeSelf);   // THAMB is one of the offered spellings

		screen.PlayButtonClicked();
		Assert.Equal("WRONG answer", screen.message.text);
		// 70 frames let the wrong-answer message run before the round ends with status 2, the
		// hard-luck popup open and the timer removed.
		FrameLoop.Run(70);

		Assert.Equal(2, SpellTestManager.ManagerData.CurrentRoundStatus);
		Assert.True(PSScreenManager.IsScreenAlive(typeof(SpellTestHardLuckPopup)));
		Assert.Null(screen.GetComponentInChildren<Timer>());
	}

	[Fact]
	public void AWrongSpellingPlayedAsTheTimeRunsOutEndsTheRoundOnTimeUp()
	{
		var screen = StartRound();
		foreach (var letter in new[] { "T", "H", "A", "M", "B" }) Tap(screen, letter);
		var timer = screen.GetComponentInChildren<Timer>();
		// Runs until less than half a second is left, reading the timer's private curTime by
		// reflection.
		GameWorld.RunFramesUntil("the round's last half second", 3000, () => timer.finalTime - (double)GameWorld.Get(timer, "curTime") < 0.5);

		screen.PlayButtonClicked();
		int frames = 0;
		// RunFrames returns any exceptions thrown during those 70 frames as text, empty when none,
		// and the assert prints it on failure.
		string exceptions = StartTests.RunFrames("the wrong answer's second", () => ++frames > 70);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(2, SpellTestManager.ManagerData.CurrentRoundStatus);
		// The wrong answer and the timeout overlap, and the round ends through time-up: only the
		// time-up popup is alive.
		Assert.True(PSScreenManager.IsScreenAlive(typeof(SpellTestTimeUpPopup)));
		Assert.False(PSScreenManager.IsScreenAlive(typeof(SpellTestHardLuckPopup)));
	}
}
