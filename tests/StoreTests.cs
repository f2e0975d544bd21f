/*
 * Tests the in-app purchase flow against a test store. Each test starts by wiping the purchase
 * manager's static state through reflection. It then adds the manager to a game object and runs
 * frames until it reports initialised. A coin pack request alone must leave cash unchanged. Only
 * when the test store completes the purchase are the coins granted, the player marked a payer and
 * the pack recorded.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : ServerValuesTest, System.IDisposable
{
	/// <summary>The store is set up once per process in the game; each test gets a fresh one.</summary>
	private static void ResetStore()
	{
		// These static fields outlive a single test, so they are nulled and the init flag is
		// cleared. Otherwise IsInitialized could report a store left over from an earlier test.
		foreach (var field in new[] { "m_StoreController", "m_StoreExtensionProvider", "currentActiveSubscription" })
			PrivateFields.SetStatic(typeof(IAPManager), field, null);
		PrivateFields.SetStatic(typeof(IAPManager), "initInProgress", false);
		// The dictionaries are cleared in place, so any reference the manager already holds to
		// them sees them empty.
		foreach (var packs in new[] { "coinPackagesV2", "coinPackagesV3", "miniStoreCoinIds", "bubblePopIapIds" })
			((System.Collections.IDictionary)PrivateFields.GetStatic(typeof(IAPManager), packs)).Clear();
		((System.Collections.IDictionary)PrivateFields.GetStatic(typeof(IAPManager), "subscriptionPackages")).Clear();
	}

	public StoreTests() => ResetStore();

	/// <summary>
	/// This hides the base Dispose with new, so the store is reset before the base tear-down runs.
	/// </summary>
	public new void Dispose()
	{
		ResetStore();
		base.Dispose();
	}

	[Fact]
	public void CoinPackIsGrantedOnlyWhenTheStoreCompletesThePurchase()
	{
		new GameObject("Managers").AddComponent<IAPManager>();
		FrameLoop.Run(2);
		Assert.True(IAPManager.IsInitialized());
		int cash = Economy.TotalCash;

		Assert.True(IAPManager.BuyProductID(IAPManager.BUNDLE_ID_2));
		FrameLoop.Run(2);
		// Two frames after the request, the cash total must still equal the snapshot taken before
		// buying.
		Assert.Equal(cash, Economy.TotalCash);

		TestStore.Current.CompletePurchase(IAPManager.BUNDLE_ID_2);

		Assert.Equal(cash + 450, Economy.TotalCash);
		Assert.True(Game.IsPayer);
		Assert.Contains(IAPManager.BUNDLE_ID_2, LocalSessionDataManager.IapPackagesPurchasedList);
	}
}
