using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class StoreV3Tests : Part5Test
{
	// A coin-pack card of the store screen as its prefab lays it out, with the scene's loading overlay.
	private static Button CoinPackCard(int coins)
	{
		Part5Fixture.Bundles("popupassetbundle", "common");
		var ui = Part5Fixture.UIController();
		ui.loadingIconScreen = new GameObject("LoadingIcon");
		ui.loadingText = new GameObject("LoadingText").AddComponent<WELRERENText>();
		Part5Fixture.Toasters(ui);
		Part5Fixture.Sound();
		new GameObject("Managers").AddComponent<IAPManager>();
		FrameLoop.Run(2);

		var card = new GameObject("StoreV3IAPCard").AddComponent<StoreV3IAPCard>();
		Part5Fixture.SetField(card, "coinsImage", new GameObject("Coins").AddComponent<Image>());
		foreach (var text in new[] { "coinsValue", "coinsPrice", "coinsDescription" })
			Part5Fixture.SetField(card, text, new GameObject(text).AddComponent<WELRERENText>());
		var panelButton = new GameObject("Panel").AddComponent<Button>();
		Part5Fixture.SetField(card, "panelButton", panelButton);
		Part5Fixture.SetField(card, "coinsButton", new GameObject("Buy").AddComponent<Button>());
		var store = new GameObject("StoreScreenV3");
		store.SetActive(false);
		card.Init(new IAPPackage { productId = IAPManager.BUNDLE_ID_2, price = "$1.99", dollarPrice = "$1.99", grantValue = coins, description = "A stack" },
			store.AddComponent<StoreScreenV3>(), new GameObject("Coin"), null, 1);
		return panelButton;
	}

	// The store manager fills its static package lists once a process, as the player starts it once:
	// drop them so a later test's store manager starts as in a new process.
	protected override void CleanUp()
	{
		foreach (var list in new[] { "coinPackagesV2", "coinPackagesV3", "miniStoreCoinIds", "bubblePopIapIds", "subscriptionPackages" })
			((System.Collections.IDictionary)typeof(IAPManager).GetField(list, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		Part5Fixture.SetStatic(typeof(IAPManager), "m_StoreController", null);
	}

	[Fact]
	public void CoinPackIsGrantedOnlyOnceTheStoreCompletesThePayment()
	{
		var buy = CoinPackCard(450);
		int cash = Economy.TotalCash;

		buy.onClick.Invoke();
		FrameLoop.Run(2);
		Assert.Equal(cash, Economy.TotalCash);   // the store answers unpaid

		TestStore.Current.CompletePurchase(IAPManager.BUNDLE_ID_2);

		Assert.Equal(cash + 450, Economy.TotalCash);
	}

	[Fact]
	public void CoinPackOverTheCoinCapIsNotOffered()
	{
		var buy = CoinPackCard(450);
		int cash = Economy.TotalCash;
		Economy.AddCash(49700 - cash);
		IAPManager.packagePurchaseSuccessful = null;

		buy.onClick.Invoke();

		Assert.Null(IAPManager.packagePurchaseSuccessful);
		Assert.Equal("You have reached your limit!", Toaster.instance.toasterText.text);
		Assert.True(Toaster.instance.warning.activeSelf);
		Assert.Equal(49700, Economy.TotalCash);
		Economy.AddCash(cash - 49700);
	}

	[Theory]
	[InlineData(-10, true)]    // the claim window has opened (end of the claimed day passed)
	[InlineData(3600, false)]  // claimed today: next one at the end of the day
	public void FreePowerUpOncePerDay(long opensIn, bool canClaim)
	{
		Game.LastPowerupRewardVideoWatchTime = Part5Fixture.Now + opensIn;

		Assert.Equal(canClaim, StoreV3FreeRewardCard.CanWatchRewardedVideoForPowerups());
	}
}
