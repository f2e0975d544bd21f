using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class StoreV3Tests : StateRestoringTest
{
	// A coin-pack card of the store screen as its prefab lays it out, with the scene's loading overlay, for the game's
	// own 450-coin package at the price the store gives it (a store manager started as in a new process).
	private Button CoinPackCard()
	{
		CleanUp();
		TestStore.Prices[IAPManager.BUNDLE_ID_2] = "$1.99";
		SharedFixture.Bundles("popupassetbundle", "common");
		var ui = SharedFixture.UIController();
		ui.loadingIconScreen = new GameObject("LoadingIcon");
		ui.loadingText = new GameObject("LoadingText").AddComponent<WELRERENText>();
		SharedFixture.Toasters(ui);
		SharedFixture.Sound();
		new GameObject("Managers").AddComponent<IAPManager>();
		FrameLoop.Run(2);

		var card = new GameObject("StoreV3IAPCard").AddComponent<StoreV3IAPCard>();
		SharedFixture.SetField(card, "coinsImage", new GameObject("Coins").AddComponent<Image>());
		foreach (var text in new[] { "coinsValue", "coinsPrice", "coinsDescription" })
			SharedFixture.SetField(card, text, new GameObject(text).AddComponent<WELRERENText>());
		var panelButton = new GameObject("Panel").AddComponent<Button>();
		SharedFixture.SetField(card, "panelButton", panelButton);
		SharedFixture.SetField(card, "coinsButton", new GameObject("Buy").AddComponent<Button>());
		var store = new GameObject("StoreScreenV3");
		store.SetActive(false);
		card.Init(IAPManager.CoinPackages[IAPManager.BUNDLE_ID_2], store.AddComponent<StoreScreenV3>(), new GameObject("Coin"), null, 1);
		return panelButton;
	}

	// The store manager fills its static package lists once a process, as the player starts it once:
	// drop them so a later test's store manager starts as in a new process.
	protected override void CleanUp()
	{
		foreach (var list in new[] { "coinPackagesV2", "coinPackagesV3", "miniStoreCoinIds", "bubblePopIapIds", "subscriptionPackages" })
			((System.Collections.IDictionary)typeof(IAPManager).GetField(list, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		SharedFixture.SetStatic(typeof(IAPManager), "m_StoreController", null);
		TestStore.Prices.Clear();
	}

	[Fact]
	public void CoinPackIsGrantedOnlyOnceTheStoreCompletesThePayment()
	{
		var buy = CoinPackCard();
		int cash = Economy.TotalCash;

		buy.onClick.Invoke();
		FrameLoop.Run(2);
		Assert.Equal(cash, Economy.TotalCash);   // the store answers unpaid

		TestStore.Current.CompletePurchase(IAPManager.BUNDLE_ID_2);

		Assert.Equal(cash + 450, Economy.TotalCash);
		Assert.True(Game.IsPayer);
	}

	[Fact]
	public void CoinPackOverTheCoinCapIsNotOffered()
	{
		var buy = CoinPackCard();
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
		Game.LastPowerupRewardVideoWatchTime = SharedFixture.Now + opensIn;

		Assert.Equal(canClaim, StoreV3FreeRewardCard.CanWatchRewardedVideoForPowerups());
	}

	// A power-up card of the store screen with the power-up counters above it, as the prefab lays them out.
	private static StoreScreenV3Card PowerupCard(PowerupTypes type)
	{
		SharedFixture.Bundles("popupassetbundle", "common");
		var ui = SharedFixture.UIController();
		SharedFixture.Toasters(ui);
		SharedFixture.Sound();
		var countersGo = new GameObject("PowerupsContainer");
		countersGo.SetActive(false);
		var counters = countersGo.AddComponent<PowerupsContainer>();
		foreach (var pos in new[] { "wordRadarPowerup", "superSwapPowerup", "alliancePowerUp" })
		{
			var go = new GameObject(pos);
			go.AddComponent<RectTransform>();
			SharedFixture.SetField(counters, pos, go);
		}
		var card = new GameObject("StoreScreenV3Card").AddComponent<StoreScreenV3Card>();
		card.panelAction = new GameObject("Panel").AddComponent<Button>();
		card.action = new GameObject("Buy").AddComponent<Button>();
		card.actionText = new GameObject("Price").AddComponent<WELRERENText>();
		card.art = new GameObject("Art").AddComponent<WELRERENImage>();
		card.title = new GameObject("Title").AddComponent<WELRERENText>();
		card.info = new GameObject("Info").AddComponent<WELRERENText>();
		var store = new GameObject("StoreScreenV3");
		store.SetActive(false);
		card.Init(type, store.AddComponent<StoreScreenV3>(), counters);
		return card;
	}

	[Fact]
	public void PowerUpsAreBoughtWithCoinsAtTheShownPrice()
	{
		var card = PowerupCard(PowerupTypes.WordRadar);
		int price = int.Parse(card.actionText.text);
		Economy.AddCash(price + 5 - Economy.TotalCash);
		int radars = Game.PowerupWordRadarCount;
		Assert.Equal("Word Radar", card.title.text);

		card.action.onClick.Invoke();

		Assert.Equal(5, Economy.TotalCash);
		Assert.Equal(radars + 3, Game.PowerupWordRadarCount);
	}

	[Fact]
	public void PowerUpsNeedEnoughCoins()
	{
		var card = PowerupCard(PowerupTypes.SuperSwap);
		int price = int.Parse(card.actionText.text);
		Economy.AddCash(price - 1 - Economy.TotalCash);
		int swaps = Game.PowerupSuperSwapCount;

		card.panelAction.onClick.Invoke();

		Assert.Equal(price - 1, Economy.TotalCash);
		Assert.Equal(swaps, Game.PowerupSuperSwapCount);
		Assert.StartsWith("Insufficient coins", Toaster.instance.toasterText.text);
	}
}
