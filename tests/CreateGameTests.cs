/*
 * Builds a CreateScreen with its search field, buttons and panel, then checks a username search
 * that gets no reply. The loading screen shows and is still up after three seconds. By five
 * seconds it is gone, the back button is shown, and a "Please try again" notice appears with the
 * loading text emptied. A name starting with a digit starts no search at all.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class CreateGameTests : FreshStartTest
{
	static CreateScreen Screen(UIController ui)
	{
		ui.loadingText = GameWorld.Add<WELRERENText>(ui.loadingIconScreen, "LoadingText");
		ui.loadingIconScreen.SetActive(false);
		// Kept inactive so the fields are assigned before the component's Awake runs on
		// activation.
		var go = new GameObject("CreateScreen", typeof(RectTransform));
		go.SetActive(false);
		var screen = go.AddComponent<CreateScreen>();
		screen.searchInputfield = GameWorld.Add<WELRERENInputField>(go, "Search");
		screen.backButton = new GameObject("Back");
		screen.backButton.SetActive(false);
		screen.crossButton = new GameObject("Cross");
		screen.content = GameWorld.Add<RectTransform>(go, "Content");
		screen.createGamePanel = new GameObject("CreateGamePanel");
		go.SetActive(true);
		return screen;
	}

	[Theory]
	[InlineData("wordsmith", true)]
	[InlineData("42smith", false)]     // names starting with digits are not searched
	public void UsernameSearchWithNoReplyGivesUpAfterFourSeconds(string name, bool searched)
	{
		var ui = GameWorld.UI();
		var screen = Screen(ui);
		screen.searchInputfield.text = name;

		screen.SearchUsername();
		bool loadingShown = ui.loadingIconScreen.activeSelf;
		FrameLoop.Run(60 * 3);
		bool stillWaiting = ui.loadingIconScreen.activeSelf;
		FrameLoop.Run(60 * 2);

		Assert.Equal(searched, loadingShown);
		Assert.Equal(searched, stillWaiting);
		Assert.Equal(searched, screen.backButton.activeSelf);
		Assert.False(ui.loadingIconScreen.activeSelf);
		if (searched)
		{
			Assert.Equal("", ui.loadingText.text);
			Assert.Contains("Please try again", ui.notifPanelComp.notifText.text);
		}
	}
}
