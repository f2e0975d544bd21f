using Library;
using System.IO;
using UnityEngine;
using Xunit;

// The GDPR/CCPA consent popup the home popup table opens while consent is
// owed; accepting records consent and closes it, the back button does not.
public class PrivacyConsentPopupTests : AppShellTest
{
	private static void Prefab(System.Type type, GameObject go)
	{
		if (type != typeof(PrivacyPolicyPopup)) return;
		var popup = go.GetComponent<PrivacyPolicyPopup>();
		AppShellTestScene.Set(popup, "privacyAcceptDescriptionText", AppShellTestScene.Child(go, "Description").AddComponent<TMPro.TextMeshProUGUI>());
		AppShellTestScene.Set(popup, "countrySelectionFooter", AppShellTestScene.Child(go, "Country"));
		AppShellTestScene.Set(popup, "ageSelectionFooter", AppShellTestScene.Child(go, "Age"));
		var accept = AppShellTestScene.Child(go, "Accept");
		AppShellTestScene.Child(accept, "Link").AddComponent<TMP_HyperLink>();
		AppShellTestScene.Set(popup, "privacyAcceptFooter", accept);
	}

	[Fact]
	public void OwedConsentOpensOnTheAcceptFooterAndAcceptingClosesItForGood()
	{
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(PrivacyPolicyPopup) }, Prefab);
		var home = PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "countryConfig.txt"), "de");
		PrivateFields.SetStatic(typeof(UserWrapper), "privacyPolicyState", "");
		UserWrapper.ConsentStatus = "none";
		PrivacyPolicy.PrivacyPolicyAcceptedVersion = 0;
		PrivacyPolicy.ApplicablePrivacyLaw = "gdpr";
		ServerValues.Controller();
		Assert.True(PrivacyPolicy.RecheckAndTriggerPrivacyPolicy());

		var popup = PSScreenManager.ShowPopup<PrivacyPolicyPopup>();
		FrameLoop.Run(30);
		var accept = (GameObject)SharedFixture.GetField(popup, "privacyAcceptFooter");
		Assert.True(accept.activeSelf);
		Assert.False(((GameObject)SharedFixture.GetField(popup, "ageSelectionFooter")).activeSelf);
		popup.HardwareBackButtonPressed();
		FrameLoop.Run(60);
		Assert.Single(home.Popups);

		popup.AcceptPrivacyPolicy();
		FrameLoop.Run(60);

		Assert.True(PrivacyPolicy.IsCurrentPrivacyAccepted());
		Assert.False(PrivacyPolicy.RecheckAndTriggerPrivacyPolicy());
		Assert.Empty(home.Popups);
	}
}
