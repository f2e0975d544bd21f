/*
 * Drives the screen manager through four screen and popup types that AppShellTestScene loads as
 * prefabs. The tests cover opening and closing screens, the back key, popups over a screen, the
 * per-screen popup queue, and work queued before the manager starts. Most steps take effect only
 * after a frame, so FrameLoop.RunFrame runs between an action and its assert. The static hooks and
 * Requirements.PopupConfigsMap entries are shared across tests, which is why they are removed in
 * finally blocks or in PutBack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using WellaLor;
using Xunit;
using ZallaVan;

// Screens and popups as the prefabs of the screen bundle would hold them.
public class ScreenFrameworkListScreen : TweenedScreen
{
	/// <summary>
	/// Counts Show calls so a test can prove the manager showed the screen exactly once.
	/// </summary>
	public int shown;
	public override void Show() { shown++; base.Show(); }
}
public class ScreenFrameworkOtherScreen : TweenedScreen { }
public class ScreenFrameworkPopupA : PopupScreen { }
public class ScreenFrameworkPopupB : PopupScreen { }

public class ScreenFrameworkTests : AppShellTest
{
	/// <summary>
	/// Only these types get prefabs, passed to the scene helper that registers them.
	/// </summary>
	private static readonly Type[] Screens = { typeof(ScreenFrameworkListScreen), typeof(ScreenFrameworkOtherScreen), typeof(ScreenFrameworkPopupA), typeof(ScreenFrameworkPopupB) };

	private static ScreenManager StartScreenManager() => AppShellTestScene.StartScreenManager(Screens);

	[Fact]
	public void ScreenOpensThroughScreenManagerAndCloses()
	{
		StartScreenManager();
		var opened = new List<Type>();
		PSScreenManager.OnScreenManagerScreenOpened = t => opened.Add(t);

		var screen = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		FrameLoop.RunFrame();

		Assert.Equal(1, screen.shown);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(ScreenFrameworkListScreen)));
		Assert.Equal(new[] { typeof(ScreenFrameworkListScreen) }, opened);

		PSScreenManager.CloseActionOnFocus();
		FrameLoop.RunFrame();
		// After the frame the destroyed screen compares equal to null through Unity's object
		// equality, even though the reference is still held.
		Assert.True(screen == null);
	}

	// The device back key is Escape on the console the game runs on; here the console's input is a reader that holds the ESC a terminal sends.
	[Fact]
	public void BackKeyTakesTheScreenInFocusBack()
	{
		StartScreenManager();
		PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		var other = PSScreenManager.ShowScreen<ScreenFrameworkOtherScreen>();
		FrameLoop.RunFrame();
		var console = Console.In;
		// Console input is swapped for a reader holding one ESC, and the real input is restored in
		// finally even if the wait throws.
		Console.SetIn(new StringReader("\u001b"));
		try { GameWorld.RunUntil("the other screen closed", () => other == null); }
		finally { Console.SetIn(console); }

		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(ScreenFrameworkListScreen)));
	}

	[Fact]
	public void PopupOpensOverScreenAndBackClosesItFirst()
	{
		StartScreenManager();
		var screen = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		int closed = 0;
		screen.PopupClosedAction = () => closed++;

		var popup = PSScreenManager.ShowPopup<ScreenFrameworkPopupA>();
		// The popup attaches to the screen in focus and becomes the top base screen, so back acts
		// on it before the screen.
		Assert.Same(screen, popup.ParentScreen);
		Assert.Same(popup, PSScreenManager.GetTopMostBaseScreen());
		Assert.True(PSScreenManager.IsScreenAlive(typeof(ScreenFrameworkPopupA)));

		PSScreenManager.BackActionOnFocus();
		FrameLoop.RunFrame();

		Assert.True(popup == null);
		Assert.Empty(screen.Popups);
		// Closing the popup runs the parent's PopupClosedAction exactly once and leaves the screen
		// alive.
		Assert.Equal(1, closed);
		Assert.True(screen != null);
	}

	[Fact]
	public void QueuedPopupsShowByPriorityOneAtATimeSkippingUnmetRequirements()
	{
		StartScreenManager();
		// There are three candidates: B with priority 5, A with priority 1, and a third whose
		// requirement fails. A shows first, so the lower number wins. Hiding A lets B take its
		// place, and the failing one never appears.
		var configs = new Dictionary<Type, PopupConfigData>
		{
			[typeof(ScreenFrameworkPopupB)] = new PopupConfigData { requirements = () => true, priority = () => 5 },
			[typeof(ScreenFrameworkPopupA)] = new PopupConfigData { requirements = () => true, priority = () => 1 },
			[typeof(ScreenFrameworkOtherScreen)] = new PopupConfigData { requirements = () => false, priority = () => 0 },
		};
		// The map is static and shared, so the entry is removed in finally.
		Requirements.PopupConfigsMap[typeof(ScreenFrameworkListScreen)] = configs;
		try
		{
			var screen = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
			screen.CheckAndQueuePopups();

			var first = Assert.Single(screen.Popups);
			Assert.IsType<ScreenFrameworkPopupA>(first);
			first.CheckHide();

			Assert.IsType<ScreenFrameworkPopupB>(Assert.Single(screen.Popups));
		}
		finally
		{
			Requirements.PopupConfigsMap.Remove(typeof(ScreenFrameworkListScreen));
		}
	}

	[Fact]
	public void PopupWithAlternateCallbackRunsTheCallbackInstead()
	{
		StartScreenManager();
		bool called = false;
		Requirements.PopupConfigsMap[typeof(ScreenFrameworkListScreen)] = new Dictionary<Type, PopupConfigData>
		{
			[typeof(ScreenFrameworkPopupA)] = new PopupConfigData { requirements = () => true, priority = () => 1, alternateCallback = () => called = true },
		};
		try
		{
			var screen = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
			// With alternateCallback set, queuing runs the callback in place of showing the popup,
			// leaving the popup list empty.
			screen.CheckAndQueuePopups();

			Assert.True(called);
			Assert.Empty(screen.Popups);
		}
		finally
		{
			Requirements.PopupConfigsMap.Remove(typeof(ScreenFrameworkListScreen));
		}
	}

	[Fact]
	public void WorkQueuedForStartRunsOnTheManagersFirstTickNewestFirst()
	{
		var ui = AppShellTestScene.SleepingController();
		// The controller is set as the static instance so the manager's first tick can parent it
		// under the main canvas, as the last assert checks.
		UIController.instance = ui;
		var manager = StartScreenManager();
		var ran = new List<string>();
		PSScreenManager.DoOnStart(() => ran.Add("home list"));
		PSScreenManager.DoOnStart(() => ran.Add("login check"));

		FrameLoop.RunFrame();

		// Callbacks queued before the first tick run in reverse order of queuing, so the later
		// "login check" runs first.
		Assert.Equal(new[] { "login check", "home list" }, ran);
		Assert.Same(ui.mainCanvas.transform, manager.transform.parent);
		UIController.instance = null;
	}

	/// <summary>
	/// Clears the static opened-screen hook and controller instance so later tests start without
	/// them.
	/// </summary>
	protected override void PutBack()
	{
		PSScreenManager.OnScreenManagerScreenOpened = null;
		UIController.instance = null;
	}
}
