using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The options popup of a profile (UIController.ShowChatOptionsPanel) offers
// blocking on someone else's profile and the account options on one's own.
public class ProfileOptionsPopupTests : AppShellTest
{
	private readonly object blocked = PrivateFields.GetStatic(typeof(Game), "blockedRefids");
	protected override void PutBack() => SharedFixture.SetStatic(typeof(Game), "blockedRefids", blocked);

	private static void Prefab(System.Type type, GameObject go)
	{
		if (type != typeof(ProfileChatOptionsPanel)) return;
		var popup = go.GetComponent<ProfileChatOptionsPanel>();
		foreach (var name in new[] { "manageBlockAccountButton", "shareProfileButton", "contactPermissionButton", "connectFacebook", "friendButton", "blockButton", "optionsParent" })
		{
			var button = AppShellTestScene.Child(go, name);
			AppShellTestScene.Child(button, "Label");
			AppShellTestScene.Child(button, "Divider");
			AppShellTestScene.Set(popup, name, button);
		}
		AppShellTestScene.Set(popup, "blockButtonText", AppShellTestScene.Child(go, "BlockText").AddComponent<TMPro.TextMeshProUGUI>());
		popup.panel = AppShellTestScene.Child(go, "Panel");
		popup.backgroundOverlay = AppShellTestScene.Child(go, "Overlay").AddComponent<UnityEngine.UI.Image>();
	}

	private static GameObject Button(ProfileChatOptionsPanel popup, string name) => (GameObject)SharedFixture.GetField(popup, name);

	[Theory]
	[InlineData("r7", false)]
	[InlineData("me", true)]
	public void OthersProfilesOfferBlockingOwnProfileOffersTheAccountOptions(string refId, bool own)
	{
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(ProfileChatOptionsPanel) }, Prefab);
		var home = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		UserWrapper.SyncId = "me";
		SharedFixture.SetStatic(typeof(Game), "blockedRefids", new HashSet<string> { "x1" });
		var ui = SharedFixture.UIController();

		ui.ShowChatOptionsPanel(new ProfileData(refId) { Name = "Ann Lee" });

		var popup = Assert.IsType<ProfileChatOptionsPanel>(Assert.Single(home.Popups));
		Assert.Equal(!own, Button(popup, "blockButton").activeSelf);
		Assert.Equal(own, Button(popup, "shareProfileButton").activeSelf);
		Assert.Equal(own, Button(popup, "manageBlockAccountButton").activeSelf);
		if (!own) Assert.Equal("Block Ann", ((TMPro.TMP_Text)SharedFixture.GetField(popup, "blockButtonText")).text);
	}
}
