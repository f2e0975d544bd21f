/*
 * Tests for the iOS tracking-permission flow and its source survey, driven through server-set
 * experiment and runtime values. Each test first clears the cached statics on IosIdfaV3, so the
 * next read reloads the values the test has just set. The survey theory varies the days since
 * install and the seen flag. The follow-up test runs a real screen manager with wired prefabs,
 * taps yes, and reads the tracking events that were queued.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class IdfaAndSurveyTests : ServerValuesTest
{
	/// <summary>
	/// With this runtime value, day 1 and day 5 fall outside the range, day 2 shows the survey, and
	/// day 4 is hidden because the survey was already seen.
	/// </summary>
	[Theory]
	[InlineData(1, false, false)]
	[InlineData(2, false, true)]
	[InlineData(4, true, false)]
	[InlineData(5, false, false)]
	public void SourceSurveyShowsInsideItsDayRangeUntilSeen(int days, bool seen, bool shown)
	{
		ServerValues.Experiment("source_survey", 1);
		ServerValues.Runtime("source_survey_android", "2:5:0:0:150:Where did you hear of us?^Thanks");
		// Both caches are cleared so the runtime string and the saved record set below are read
		// again.
		PrivateFields.SetStatic(typeof(IosIdfaV3), "sourceSurveyData", null);
		PrivateFields.SetStatic(typeof(IosIdfaV3), "_gameData", null);
		Game.IosIdfaV3Data = new IosIdfaV3.IosIdfaV3Data { SeenSurvey = seen }.ToString();
		Game.DaysSinceInstall = days;
		// The first read of GameData hands out a blank record and loads the saved one on the next read.
		_ = IosIdfaV3.GameData;

		Assert.Equal(shown, IosIdfaV3.CheckAndShowSourceSurvey());
	}

	[Fact]
	public void AttPromptStaysOffOffIos()
	{
		ServerValues.Experiment("idfa_attstatus", 1);

		Assert.False(IosIdfaV3.IsEnabled());
		Assert.False(IosIdfaV3.CheckAndShowPopup());
	}

	// Ann says no thanks, then yes on the follow-up screen: it opens the system prompt under its own variant "2",
	// and the prompt's view is counted under "2" as its answer is.
	[Fact]
	public void PromptOpenedFromTheFollowUpCountsItsViewUnderTheFollowUpsVariant()
	{
		ServerValues.Experiment("idfa_attstatus", 1);
		PrivateFields.SetStatic(typeof(IosIdfaV3), "_gameData", null);
		Game.IosIdfaV3Data = new IosIdfaV3.IosIdfaV3Data().ToString();
		_ = IosIdfaV3.GameData;
		_ = IosIdfaV3.GameData;
		// The tracking list is emptied so only the events from this test are counted.
		AppShellTestScene.ClearStatic(typeof(Track), "trackingData");
		// The callback wires each prefab's serialized fields to child objects, so the popups can
		// animate without a scene.
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(IosIdfaV3Var1Popup3), typeof(IosIdfaV3Var1AttPopup) }, (type, go) =>
		{
			var screen = go.GetComponent(type);
			if (type == typeof(IosIdfaV3Var1Popup3))
			{
				AppShellTestScene.Set(screen, "panel", AppShellTestScene.Child(go, "Panel").GetComponent<RectTransform>());
				AppShellTestScene.Set(screen, "blackOverlay", AppShellTestScene.Child(go, "Overlay").AddComponent<UnityEngine.UI.Image>());
				var bar = AppShellTestScene.Child(go, "Progress");
				bar.AddComponent<UnityEngine.UI.Slider>();
				AppShellTestScene.Set(screen, "progressBar", bar);
				AppShellTestScene.Set(screen, "noCtaTransparency", AppShellTestScene.Child(go, "No").AddComponent<CanvasGroup>());
			}
			else if (type == typeof(IosIdfaV3Var1AttPopup))
			{
				AppShellTestScene.Set(screen, "ipadGo", AppShellTestScene.Child(go, "Ipad"));
				AppShellTestScene.Set(screen, "iphoneGo", AppShellTestScene.Child(go, "Iphone"));
				AppShellTestScene.Set(screen, "backgroundOverlay", AppShellTestScene.Child(go, "Overlay").AddComponent<WELREREN.WELRERENImage>());
			}
		});
		PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		SharedFixture.Sound();
		var followUp = PSScreenManager.ShowPopup<IosIdfaV3Var1Popup3>();
		FrameLoop.Run(30);

		followUp.YesCtaClicked();
		FrameLoop.Run(120);

		// Only events for the native prompt are kept, each written as its F and C fields joined by
		// a colon.
		var counted = ((System.Collections.Generic.List<Tracking>)PrivateFields.GetStatic(typeof(Track), "trackingData"))
			.Where(t => t.O == "att_track_native").Select(t => t.F + ":" + t.C);
		Assert.Equal(new[] { "view:2", "not_allow:2" }, counted);
	}
}
