/*
 * Checks when the board offers the notification permission popup and what showing it records. Game
 * builds a game against a given opponent id. Prefab fills the popup's private fields when the
 * screen manager creates it, so the popup can be shown through PSScreenManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The board's notification-permission prompt is offered only in games
// against people, and showing it starts its cooldown.
public class BoardNotifPermissionPromptTests : GameRulesTest
{
	private static void Prefab(System.Type type, GameObject go)
	{
		if (type != typeof(NotifPermissionGameboardPopup)) return;
		var popup = go.GetComponent<NotifPermissionGameboardPopup>();
		AppShellTestScene.Set(popup, "panel", AppShellTestScene.Child(go, "Panel").GetComponent<RectTransform>());
		AppShellTestScene.Set(popup, "blackOverlay", AppShellTestScene.Child(go, "Overlay").AddComponent<Image>());
		var profile = AppShellTestScene.Child(go, "Profile").AddComponent<QuestPanelProfileImage>();
		GameWorld.Wire(profile);
		AppShellTestScene.Set(popup, "playerProfile", profile);
		AppShellTestScene.Set(popup, "botGameLogo", AppShellTestScene.Child(go, "BotLogo"));
		AppShellTestScene.Set(popup, "popupBodyText", AppShellTestScene.Child(go, "Body").AddComponent<TMPro.TextMeshProUGUI>());
	}

	private static MultiPlayerGame Game(string opp)
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame(opp, "", "Opponent");
		return game;
	}

	[Fact]
	public void OfferedInGamesAgainstPeopleOnlyAndShowingItStartsTheCooldown()
	{
		long now = SharedFixture.Now;
		SharedFixture.SetTotalTurnCount(15);
		// Both seen markers start at 0 and the first launch is a minute ago, so only the opponent
		// changes between the checks below.
		global::Game.LastMoveNotifPermissionPopupSeenAt = 0;
		global::Game.LastSeenNotifPermissionPopupTimeStamp = 0;
		global::Game.FirstLaunchTime = now - 60;
		var people = Game(Opp);
		// The bot and solo-play opponent ids are both refused, while the game against a person is
		// accepted.
		foreach (var opp in new[] { "%BOT%", "%SOLOPLAY%1" })
		{
			GameController.currentGame = Game(opp);
			Assert.False(NotifPermissionGameboardPopup.CanShowPopupOnGameboard);
		}
		GameController.currentGame = people;
		Assert.True(NotifPermissionGameboardPopup.CanShowPopupOnGameboard);

		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(NotifPermissionGameboardPopup) }, Prefab);
		var home = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		var popup = PSScreenManager.ShowPopup<NotifPermissionGameboardPopup>(people);
		FrameLoop.Run(30);

		Assert.Equal("Get notified when they play their move!", ((TMPro.TMP_Text)SharedFixture.GetField(popup, "popupBodyText")).text);
		// Showing the popup stores the turn count, 15, as the last seen turn, which makes it
		// unavailable again right away. Pressing yes then leaves the home screen with no popups.
		Assert.Equal(15, global::Game.LastMoveNotifPermissionPopupSeenAt);
		Assert.False(NotifPermissionGameboardPopup.CanShowPopupOnGameboard);
		popup.YesButtonPressed();
		FrameLoop.Run(60);
		Assert.Empty(home.Popups);
	}
}
