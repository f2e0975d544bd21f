/*
 * Opens real screen types from a test bundle through the screen manager. It checks history, focus,
 * popup refusal, the popup queue and its cooldown, and a tutorial action that shows and hides a
 * popup. Scene writes the screen dictionary from one type list, so keys, prefab names and bundle
 * labels line up by index. It then registers a prefab per type and starts a manager whose canvases
 * are set by reflection before activation. ScreenHistory is static and each entry keeps the
 * parameters a screen was opened with, which most asserts read.
 */
using System;
using System.IO;
using UnityEngine;
using WellaLor;
using Xunit;

public class ScreenNavigationTests : StateRestoringTest
{
	private const string Bundle = "navscreens";

	/// <summary>
	/// Registers a prefab named after the type, holding a RectTransform, the component and any
	/// extra setup given.
	/// </summary>
	private static void Prefab<T>(Action<GameObject> more = null) where T : Component
	{
		AssetBundle.RegisterPrefab(typeof(T).Name, go => { go.AddComponent<RectTransform>(); go.AddComponent<T>(); more?.Invoke(go); });
	}

	// The login scene's screen manager with its canvases, and the screens' dictionary and prefabs as the bundles ship them.
	private static ScreenManager Scene()
	{
		SharedFixture.Bundles("contentassetbundle", Bundle);
		// History is static and survives between tests, so it is emptied before each scene.
		PSScreenManager.ScreenHistory.Clear();
		string content = Path.Combine(Application.streamingAssetsPath, "contentassetbundle");
		Type[] screens = { typeof(AllFriendsScreen), typeof(HomeScreenInfo), typeof(D0ftueNextMoveIntro), typeof(IosIdfaEmptyPopup) };
		string Quote(string s) => "\"" + s + "\"";
		// For the four types this writes keys, values and labels arrays of equal length, every
		// label the navscreens bundle.
		File.WriteAllText(Path.Combine(content, "screenManagerDictionary.asset"),
			"{\"m_Script\":\"WellaLor.ScreenManagerDictionaryScriptableObject\",\"keys\":[" +
			string.Join(",", Array.ConvertAll(screens, t => Quote(t.AssemblyQualifiedName))) + "],\"values\":[" +
			string.Join(",", Array.ConvertAll(screens, t => Quote(t.Name))) + "],\"labels\":[" +
			string.Join(",", Array.ConvertAll(screens, t => Quote(Bundle))) + "]}");
		Prefab<AllFriendsScreen>();
		Prefab<HomeScreenInfo>();
		Prefab<D0ftueNextMoveIntro>();
		Prefab<IosIdfaEmptyPopup>();

		var ui = SharedFixture.UIController();
		ui.mainCanvas = new GameObject("Canvas");
		var ads = new GameObject("AdNetwork");
		ads.SetActive(false);
		// The ad network object is never activated here, so its Unity startup methods do not run.
		// Only the static instance and the SDK flag matter.
		AdNetwork.instance = ads.AddComponent<AdNetwork>();
		AdNetwork.isSdkInitialised = false;   // the ads SDK is not up yet: no banner work
		SharedFixture.Sound();

		var go = new GameObject("ScreenManager");
		go.SetActive(false);
		var manager = go.AddComponent<ScreenManager>();
		foreach (var canvas in new[] { "popupCanvas", "tweenedCanvas", "unstrechedtweenedCanvas" })
			typeof(PSScreenManager).GetField(canvas, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(manager, new GameObject(canvas).AddComponent<RectTransform>());
		// The manager is activated only after its three canvases are set, and one frame lets its
		// startup finish.
		go.SetActive(true);
		FrameLoop.RunFrame();
		return manager;
	}

	[Fact]
	public void ScreensOpenFromTheBundleAndBackReturnsToThePreviousOne()
	{
		var manager = Scene();

		var friends = PSScreenManager.ShowScreen<AllFriendsScreen>("friends");
		Assert.NotNull(friends);
		Assert.Same(friends, manager.Focus);
		// AllFriendsScreen is parented to the unstretched canvas.
		Assert.Same(manager.UnstrechtedCanvas, friends.transform.parent);

		var search = PSScreenManager.ShowScreen<AllFriendsScreen>("search");
		FrameLoop.RunFrame();
		Assert.True(friends == null);   // the screen it replaced is closed
		// The first open stored "friends" and the second "search", one history entry each.
		Assert.Equal(new object[] { "friends" }, PSScreenManager.ScreenHistory[0].Parameters);
		Assert.Equal(new object[] { "search" }, PSScreenManager.ScreenHistory[1].Parameters);

		// Going back closes the top screen and drops its history entry, leaving a focused screen
		// and only the "friends" entry.
		PSScreenManager.ClosePopupsAndBackOnFocus();
		FrameLoop.RunFrame();

		Assert.True(search == null);
		Assert.NotNull(manager.Focus);
		Assert.Single(PSScreenManager.ScreenHistory);
		Assert.Equal(new object[] { "friends" }, PSScreenManager.ScreenHistory[0].Parameters);
	}

	[Fact]
	public void ReopeningAScreenMovesItToTheTopOfTheHistory()
	{
		Scene();
		PSScreenManager.ShowScreen<AllFriendsScreen>("friends");
		PSScreenManager.ShowScreen<AllFriendsScreen>("search");

		// Reopening with parameters already in the history moves that entry to the end instead of
		// adding a third: [friends, search] becomes [search, friends].
		PSScreenManager.ShowScreen<AllFriendsScreen>("friends");

		Assert.Equal(2, PSScreenManager.ScreenHistory.Count);
		Assert.Equal(new object[] { "search" }, PSScreenManager.ScreenHistory[0].Parameters);
		Assert.Equal(new object[] { "friends" }, PSScreenManager.ScreenHistory[1].Parameters);
	}

	[Fact]
	public void APopupIsRefusedWithoutAScreenInFocus()
	{
		Scene();

		// With no screen shown, ShowPopup returns null rather than a popup.
		Assert.Null(PSScreenManager.ShowPopup<HomeScreenInfo>());
	}

	[Fact]
	public void TutorialActionShowsItsPopupAndLaterHidesIt()
	{
		var manager = Scene();
		PSScreenManager.ShowScreen<AllFriendsScreen>();
		var sequencesGo = new GameObject("ActionSequenceManager");
		sequencesGo.SetActive(false);
		// The sequence manager's object is left inactive; only its static instance is used, to
		// record the popup the action shows.
		ActionSequenceManager.instance = sequencesGo.AddComponent<ActionSequenceManager>();
		var runner = new GameObject("GameActionsExecutor").AddComponent<GameActionExecutor>();

		var show = ScriptableObject.CreateInstance<ShowPopupScreenAction>();
		show.param1 = ShowPopupScreenAction.D0FTUE_NEXT_MOVE_POPUP;
		show.param2 = ShowPopupScreenAction.SHOW;
		bool done = false;
		show.GameActionCompleted += () => done = true;
		// The show action completes within StartCoroutine, without a frame being run, and its
		// popup is recorded as currently shown and is the top base screen.
		runner.StartCoroutine(show.GameActionLogicEnumerator());

		Assert.True(done);
		var popup = Assert.IsType<D0ftueNextMoveIntro>(ActionSequenceManager.instance.CurrentlyShownPopupScreen);
		Assert.Same(popup, PSScreenManager.GetTopMostBaseScreen());

		var hide = ScriptableObject.CreateInstance<ShowPopupScreenAction>();
		hide.param1 = ShowPopupScreenAction.D0FTUE_NEXT_MOVE_POPUP;
		// The hide action is given the plain string "hide". One frame later the popup is destroyed
		// and none is visible on the screen.
		hide.param2 = "hide";
		runner.StartCoroutine(hide.GameActionLogicEnumerator());
		FrameLoop.RunFrame();

		Assert.True(popup == null);
		Assert.False(manager.IsAnyPopupVisibleOnCurrentScreen());
	}

	[Fact]
	public void QueuedPopupsShowOneAtATimeInOrder()
	{
		var manager = Scene();
		var screen = PSScreenManager.ShowScreen<AllFriendsScreen>();
		// Each popup is created on an inactive GameObject so its Unity startup methods do not run
		// before the queue shows it.
		PopupScreen Kind<T>() where T : PopupScreen { var go = new GameObject(typeof(T).Name); go.SetActive(false); return go.AddComponent<T>(); }

		screen.AddPopupInQueue(Kind<HomeScreenInfo>(), null, true, false);
		screen.AddPopupInQueue(Kind<D0ftueNextMoveIntro>(), null, true, true);
		// Only one queued popup is visible at a time: HomeScreenInfo, queued first, shows while
		// D0ftueNextMoveIntro waits until it is hidden.
		var first = Assert.Single(screen.Popups);
		Assert.IsType<HomeScreenInfo>(first);

		first.CheckHide();
		FrameLoop.RunFrame();

		var second = Assert.Single(screen.Popups);
		Assert.IsType<D0ftueNextMoveIntro>(second);
		second.CheckHide();
		FrameLoop.RunFrame();
		Assert.Empty(screen.Popups);
	}

	[Theory]
	[InlineData(true, typeof(HomeScreenInfo))]      // a cooldown popup was just seen: the listed one is dropped
	[InlineData(false, typeof(IosIdfaEmptyPopup))]  // cooldown over: it shows
	public void QueuedPopupUnderTheGlobalCooldownIsDroppedWhileItRuns(bool cooling, Type shown)
	{
		Scene();
		var screen = PSScreenManager.ShowScreen<AllFriendsScreen>();
		PopupScreen Kind<T>() where T : PopupScreen { var go = new GameObject(typeof(T).Name); go.SetActive(false); return go.AddComponent<T>(); }
		// A last-seen time of now keeps the global cooldown running; 0 puts it long past.
		PSScreenManager.lastPopupSeenAt = cooling ? SharedFixture.Now : 0;

		screen.AddPopupInQueue(Kind<IosIdfaEmptyPopup>(), null, true, false);
		screen.AddPopupInQueue(Kind<HomeScreenInfo>(), null, true, true);

		// While cooling, the first-queued IosIdfaEmptyPopup is dropped and HomeScreenInfo, queued
		// with the last argument true, is the one shown.
		Assert.IsType(shown, Assert.Single(screen.Popups));
		// The last-seen time is static, so it is reset for later tests.
		PSScreenManager.lastPopupSeenAt = 0;
	}
}
