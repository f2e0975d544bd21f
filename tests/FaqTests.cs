/*
 * Writes a help page with .js and .jpg files into streaming assets and opens it through FAQScreen.
 * The screen copies all three into persistent data and shows a web view at the copied page's file
 * URL. The screen id starts at 0 and is updated by a message the page sends through the web view's
 * JavaScript callback.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class FaqTests : GameTest
{
	[Fact]
	public void LocalHelpPageIsCopiedBesideItsFilesAndOpenedAndReportsItsScreen()
	{
		SceneKit.ProfileScene();
		Directory.CreateDirectory(Application.streamingAssetsPath);
		Directory.CreateDirectory(Application.persistentDataPath);
		// The three files share the base name help, so they are copied side by side.
		foreach (string ext in new[] { ".html", ".js", ".jpg" })
			File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "help" + ext), "page part " + ext);
		var faq = new GameObject("FAQScreen").AddComponent<FAQScreen>();

		faq.Initialize(false, "help.html");
		FrameLoop.Run(5);

		var view = faq.GetComponent<WebViewObject>();
		Assert.Equal("file://" + Path.Combine(Application.persistentDataPath, "help.html"), view.url);
		Assert.True(view.visibility);
		foreach (string ext in new[] { ".html", ".js", ".jpg" })
			Assert.Equal("page part " + ext, File.ReadAllText(Path.Combine(Application.persistentDataPath, "help" + ext)));
		Assert.Equal("0", faq.FAQScreenID);

		// The page reports the help topic shown.
		var fromPage = (System.Action<string>)typeof(WebViewObject).GetField("onJS", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
		// The '?'-separated message carries 12 in its second part, which becomes the screen id.
		fromPage("SCREEN?12?topic_open");
		Assert.Equal("12", faq.FAQScreenID);
	}
}
