using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : Part3Test
{
	[Fact]
	public void CoinPackIsGrantedOnlyWhenTheStoreCompletesThePurchase()
	{
		new GameObject("Managers").AddComponent<IAPManager>();
		FrameLoop.Run(2);
		Assert.True(IAPManager.IsInitialized());
		int cash = Economy.TotalCash;

		Assert.True(IAPManager.BuyProductID(IAPManager.BUNDLE_ID_2));
		FrameLoop.Run(2);
		Assert.Equal(cash, Economy.TotalCash);

		TestStore.Current.CompletePurchase(IAPManager.BUNDLE_ID_2);

		Assert.Equal(cash + 450, Economy.TotalCash);
		Assert.True(Game.IsPayer);
		Assert.Contains(IAPManager.BUNDLE_ID_2, LocalSessionDataManager.IapPackagesPurchasedList);
	}
}
