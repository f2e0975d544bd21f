using UnityEngine;
using Xunit;

// Forced upgrade: the blocking store popup (its check is for phone builds only) and its upgrade button.
public class ForcedUpgradeTests : FreshStartTest
{
	[Fact]
	public void DesktopBuildIsNeverForcedAndTheUpgradeButtonNeedsAConnection()
	{
		var ui = GameWorld.UI();
		WarsAssetLoader.mainAtlas = new UnityEngine.U2D.SpriteAtlas();
		GameWorld.Runtime("afun,999999", "ifun,999999");   // every older build must upgrade

		Assert.False(ui.CheckAndShowForceUpgradePopup());   // this desktop player has no store build to check

		var popup = new GameObject("ForceUpgrade", typeof(RectTransform)).AddComponent<ForceUpgrade>();
		ui.networkAvailable = false;
		ui.CheckForInternet(true);                 // the connection drops (its notice shown)
		ui.notifPanel.SetActive(false);
		ui.notifPanelComp.notifText.text = "";
		popup.UpgradebuttonClicked();

		Assert.True(ui.notifPanel.activeSelf);   // the no-internet notice instead of the store
		Assert.Equal("No internet detected", ui.notifPanelComp.notifText.text);
	}
}
