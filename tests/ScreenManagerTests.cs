/*
 * Builds a small scene in the constructor. It writes a screen dictionary into the content bundle
 * mapping two screen types to prefab names and registers builders for those prefabs. It also sets
 * up the ad network with its config copied from the build output, sound and animation singletons,
 * and a screen manager whose canvases are set by reflection. Each object stays inactive while its
 * fields are set and is activated afterwards, then one frame runs so startup work is done before
 * the test. The test opens a payment-fail popup over a friends screen and checks that retry closes
 * it.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Screens and popups opened by type through the screen manager, from prefabs named in its dictionary.
/// </summary>
public class ScreenManagerTests : GameRulesTest
{
	ScreenManager screens;

	public ScreenManagerTests()
	{
		// Keys are the assembly-qualified names of the screen types. Values name the prefabs and
		// labels name their bundle, matched by position in the three arrays.
		string Key<T>() => typeof(T).AssemblyQualifiedName;
		File.WriteAllText(Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE, "screenManagerDictionary.asset"),
			"{\"m_Script\":\"WellaLor.ScreenManagerDictionaryScriptableObject\",\"keys\":[\"" + Key<AllFriendsScreen>() + "\",\"" + Key<PaymentFailPopup>() + "\"],"
			+ "\"values\":[\"AllFriendsScreenPrefab\",\"PaymentFailPopupPrefab\"],\"labels\":[\"common\",\"common\"]}");
		Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "common"));
		AssetBundle.RegisterPrefab("AllFriendsScreenPrefab", go => { go.AddComponent<RectTransform>(); go.AddComponent<AllFriendsScreen>(); });
		AssetBundle.RegisterPrefab("PaymentFailPopupPrefab", go =>
		{
			go.AddComponent<RectTransform>();
			var popup = go.AddComponent<PaymentFailPopup>();
			var panel = new GameObject("Panel", typeof(RectTransform));
			panel.transform.SetParent(go.transform, false);
			// The popup's non-public panel field is filled by reflection with a child
			// RectTransform object.
			typeof(PaymentFailPopup).GetField("panel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(popup, panel);
		});
		// The scene's ad network, with its config from the content bundle; it starts on the first frame.
		File.Copy(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets", WarsAssetLoader.CONTENT_ASSET_BUNDLE, "AdNetworkConfig.asset"),
			Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE, "AdNetworkConfig.asset"));
		var adGo = new GameObject("AdNetwork");
		// The ad network object stays inactive until its config reference and banner background
		// are set, so its Unity startup methods run only once they are in place.
		adGo.SetActive(false);
		var ads = adGo.AddComponent<AdNetwork>();
		typeof(AdNetwork).GetField("_scripatableObject", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(ads,
			new ZallaVan.AssetBundleReference<AdNetworkConfigScripatableObject> { BundleName = WarsAssetLoader.CONTENT_ASSET_BUNDLE, AssetName = "AdNetworkConfig" });
		ads.topAdBannerBG = new GameObject("TopAdBannerBG");
		adGo.SetActive(true);
		// AnimationManager is created only when no style is loaded yet, so an instance left from
		// an earlier test is reused.
		if (AnimationManager.Style == null) Single<AnimationManager>();
		var sound = Single<SoundController>();
		sound.soundSource = sound.gameObject.AddComponent<AudioSource>();
		sound.soundSourceBackground = sound.gameObject.AddComponent<AudioSource>();
		sound.tap = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "common", AssetName = "tap" };
		var go2 = new GameObject("ScreenManager", typeof(RectTransform));
		// The manager's object is likewise inactive while the four canvas fields are set by
		// reflection.
		go2.SetActive(false);
		screens = go2.AddComponent<ScreenManager>();
		foreach (var canvas in new[] { "popupCanvas", "tweenedCanvas", "unstrechedtweenedCanvas", "unstrechedPopupCanvas" })
			typeof(PSScreenManager).GetField(canvas, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(screens, new GameObject(canvas, typeof(RectTransform)).transform);
		go2.SetActive(true);
		FrameLoop.RunFrame();
	}

	[Fact]
	public void PaymentRetryAsksTheStoreAgainAndClosesThePopup()
	{
		PSScreenManager.ShowScreen<AllFriendsScreen>();
		var popup = PSScreenManager.ShowPopup<PaymentFailPopup>("monthly_sub");
		// Frames are run so the popup's opening, and later its closing, complete before the next
		// step.
		FrameLoop.Run(60);
		popup.RetryClicked();
		FrameLoop.Run(120);

		// The store is not initialised here, so the retry is refused; the popup has closed.
		Assert.False(PSScreenManager.IsTopBaseScreenOfType(typeof(PaymentFailPopup)));
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(AllFriendsScreen)));
		// The retry leaves a subscription success callback registered on IAPManager.
		Assert.NotNull(IAPManager.subscriptionPurchaseSuccessful);
	}
}
