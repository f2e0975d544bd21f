/*
 * Checks that a deletion-request message sent through NativeCallbackManager locks the account and
 * shows a countdown popup over the home screen, and that a later user-cancelled message unlocks
 * the account and destroys the popup. The screen manager is started with a prefab hook that fills
 * the popup's private fields with child objects.
 */
using commonInfra.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountDeletionTests : AppShellTest
{
	/// <summary>
	/// Runs for each prefab type and returns early for every type except the popup.
	/// </summary>
	private static void LockPopupPrefab(System.Type type, GameObject go)
	{
		if (type != typeof(CCPAv3DeleteOrCancelPopup)) return;
		var popup = go.GetComponent<CCPAv3DeleteOrCancelPopup>();
		AppShellTestScene.Set(popup, "blackOverlay", AppShellTestScene.Child(go, "Overlay").AddComponent<Image>());
		AppShellTestScene.Set(popup, "panel", AppShellTestScene.Child(go, "Panel").GetComponent<RectTransform>());
		AppShellTestScene.Set(popup, "timerText", AppShellTestScene.Child(go, "Timer").AddComponent<TMPro.TextMeshProUGUI>());
		AppShellTestScene.Set(popup, "deleteButtonGo", AppShellTestScene.Child(go, "Delete"));
	}

	[Fact]
	public void DeletionRequestLocksTheAccountWithCancelOptionUntilUserCancels()
	{
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(CCPAv3DeleteOrCancelPopup) }, LockPopupPrefab);
		var home = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		var native = new GameObject("NativeCallbackManager").AddComponent<NativeCallbackManager>();
		// Elapsed time is 1 day, 1 hour and 30 s, so the remaining time ends in 30 s. The extra
		// seconds keep the asserted minute stable if the test runs a second or two late.
		long received = PSUtil.GetCurrentTimestamp() - 86400 - 3600 - 30;

		native.SendDataToCCPAv3("{\"deletionRequestStatus\":\"requested\",\"deletionRequestReceivedTime\":\"" + received + "\"}");

		Assert.True(CCPAv3.StaticIsAccountLocked);
		var popup = Assert.IsType<CCPAv3DeleteOrCancelPopup>(Assert.Single(home.Popups));
		Assert.StartsWith("You have - 5 days: 22 hrs : 59 min", ((TMPro.TMP_Text)popup.GetType().GetField("timerText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(popup)).text);

		native.SendDataToCCPAv3("{\"deletionRequestStatus\":\"user-cancelled\"}");
		// Destroy is only queued, so frames must run before the popup is gone.
		FrameLoop.Run(60);

		Assert.False(CCPAv3.StaticIsAccountLocked);
		Assert.Empty(home.Popups);
		// Unity-style == treats a destroyed object as equal to null.
		Assert.True(popup == null);
	}
}
