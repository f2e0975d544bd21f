/*
 * Builds a Toaster prefab in the common bundle and shows toasts through a sleeping UIController.
 * The tests check the text and the icon for the message type, and the fade in, hold and fade out
 * that ends with the toaster destroyed. They also check how a second toast treats one still
 * showing or already fading out.
 */
using UnityEngine;
using Xunit;

public class ToasterTests : AppShellTest
{
	// The "Toaster" prefab of the common bundle: a fading panel with one icon per kind of message.
	private static void ToasterPrefab()
	{
		AppShellTestScene.FreshFolders();
		AppShellTestScene.Bundle("common");
		// The prefab gets a CanvasGroup, whose alpha is the fade, a text child and four icons that
		// start inactive. Showing a toast turns on only the icon for its type.
		AssetBundle.RegisterPrefab("Toaster", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<CanvasGroup>();
			var toaster = go.AddComponent<Toaster>();
			toaster.toasterText = new GameObject("Text", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
			toaster.toasterText.transform.SetParent(go.transform);
			GameObject Icon(string name) { var icon = new GameObject(name, typeof(RectTransform)); icon.SetActive(false); icon.transform.SetParent(go.transform); return icon; }
			toaster.success = Icon("Success"); toaster.error = Icon("Error"); toaster.warning = Icon("Warning"); toaster.info = Icon("Info");
		});
	}

	[Fact]
	public void ToastShowsWithItsIconThenGoesAway()
	{
		ToasterPrefab();
		var ui = AppShellTestScene.SleepingController();

		ui.ShowToaster("Insufficient coins", Toaster.Type.WARNING);
		var toaster = Toaster.instance;
		// 40 frames is about 0.67 s, by which time the fade in has reached full alpha.
		FrameLoop.Run(40);

		Assert.Equal("Insufficient coins", toaster.toasterText.text);
		Assert.True(toaster.warning.activeSelf);
		Assert.False(toaster.success.activeSelf);
		Assert.Equal(1f, toaster.GetComponent<CanvasGroup>().alpha, 2);

		FrameLoop.Run(60);
		// Unity's overloaded == reports a destroyed object as null, so == is used rather than
		// Assert.Null.
		Assert.True(toaster != null);
		FrameLoop.Run(60);
		// The toaster is still alive at about 1.67 s and gone by about 2.67 s.
		Assert.True(toaster == null);
	}

	[Fact]
	public void NewToastReplacesOneStillShowing()
	{
		ToasterPrefab();
		var ui = AppShellTestScene.SleepingController();
		ui.ShowToaster("first", Toaster.Type.INFO);
		var first = Toaster.instance;

		ui.ShowToaster("second", Toaster.Type.SUCCESS);
		// One frame lets the replaced toaster's destruction take effect.
		FrameLoop.RunFrame();

		Assert.True(first == null);
		Assert.Equal("second", Toaster.instance.toasterText.text);
	}

	[Fact]
	public void ToastShownWhileTheLastOneFadesOutStaysAndTheLastOneGoes()
	{
		ToasterPrefab();
		var ui = AppShellTestScene.SleepingController();
		ui.ShowToaster("first", Toaster.Type.INFO);
		var first = Toaster.instance;
		FrameLoop.Run(135);   // 2.25 s: the first is fading out

		ui.ShowToaster("second", Toaster.Type.SUCCESS);
		var second = Toaster.instance;
		// 30 frames is half a second, enough for the first toaster's fade out to finish.
		FrameLoop.Run(30);   // the first's fade has ended

		Assert.True(first == null);
		// The end of the first fade must not take the new toaster down with it.
		Assert.True(second != null && second.gameObject.activeSelf);
		Assert.Equal("second", second.toasterText.text);
	}
}
