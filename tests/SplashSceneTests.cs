using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SplashSceneTests : StateRestoringTest
{
	// The splash scene's handler stays subscribed to the static completion event: drop it with the scene.
	protected override void CleanUp() => Scene.animationComplete = null;

	// Builds the splash scene as it is laid out: Scene on the root, a tips text, a hidden splash panel.
	private static Scene BuildSplash(bool staticSplash)
	{
		Scene.animationComplete = null;
		var root = new GameObject("Splash");
		root.SetActive(false);
		var scene = root.AddComponent<Scene>();
		scene.tipsText = new GameObject("TipsText").AddComponent<TMPro.TextMeshProUGUI>();
		scene.tipsText.transform.SetParent(root.transform);
		var panel = new GameObject("SplashAnimationPanel");
		panel.SetActive(false);
		panel.transform.SetParent(root.transform);
		if (staticSplash) panel.AddComponent<SplashAnimationStatic>();
		typeof(Scene).GetField("splashAnimationPanel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(scene, panel);
		root.SetActive(true);
		return scene;
	}

	[Fact]
	public void SplashChoosesQualityAndLoadsLoginSceneWhenAnimationCompletes()
	{
		int loginBuilt = 0;
		SceneManager.Register("LoginScene", 1, () => loginBuilt++);
		BuildSplash(true);

		FrameLoop.Run(5);

		// The desktop screen (1080x1920) is taller than 1280: the high-resolution path.
		Assert.Equal("HIGH_RES", PlayerPrefs.GetString("UI_QUALITY"));
		Assert.Equal(1, loginBuilt);
	}

	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 6)]
	public void TipsRotateEveryIntervalThroughTheListForThisLaunch(bool launchedBefore, int tipCount)
	{
		if (launchedBefore) PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
		var scene = BuildSplash(false);
		int interval = (int)(Constants.LOADING_TIPS_TIME_INTERVAL * 60) + 10;
		FrameLoop.Run(interval);
		var seen = new List<string> { scene.tipsText.text };
		while (seen.Count < tipCount * 2)
		{
			GameWorld.RunFramesUntil("the next tip", interval, () => scene.tipsText.text != seen[seen.Count - 1]);
			seen.Add(scene.tipsText.text);
		}

		var expected = new HashSet<string>(Constants.LOADING_TIPS_LIST_FIRST_LAUNCH);
		if (launchedBefore) expected.UnionWith(Constants.LOADING_TIPS_LIST);
		Assert.Equal(expected, new HashSet<string>(seen.GetRange(0, tipCount)));
		// After the whole list the tips start again in the same order.
		Assert.Equal(seen.GetRange(0, tipCount), seen.GetRange(tipCount, tipCount));
	}
}
