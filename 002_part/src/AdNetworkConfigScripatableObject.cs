/*
 * Holds the ad network settings as a Unity asset: a serialized MopubConfig and IronSourceConfig,
 * filled in from the inspector and read through get-only properties.
 */
using UnityEngine;

public class AdNetworkConfigScripatableObject : ScriptableObject
{

	[SerializeField] private MopubConfig _mopubConfig;
	[SerializeField] private IronSourceConfig _ironSourceConfig;

	public MopubConfig MopubConfig
	{
		get { return _mopubConfig; }
	}

	public IronSourceConfig IronSourceConfig
	{
		get { return _ironSourceConfig; }
	}


	/// <summary>
	/// Writes through the ref parameter, so the caller's variable sees the changes to the staging
	/// and prod ad unit fields and the account and banner position fields; SetupIronSourceConfig
	/// below does the same for the IronSource fields.
	/// </summary>
	private static void SetupMopubConfig(ref MopubConfig mopubConfig)
	{
		mopubConfig._staging._bannerAdUnit = "";
		mopubConfig._staging._rewardedV1AdUnit = "";
		mopubConfig._staging._rewardedV2AdUnit = "";
		mopubConfig._staging._staticInterstitialAdUnit = "";
		mopubConfig._staging._videoInterstitialAdUnit = "";

		mopubConfig._prod._bannerAdUnit = "";
		mopubConfig._prod._rewardedV1AdUnit = "";
		mopubConfig._prod._rewardedV2AdUnit = "";
		mopubConfig._prod._staticInterstitialAdUnit = "";
		mopubConfig._prod._videoInterstitialAdUnit = "";

		mopubConfig._fyberAppId = "";
		mopubConfig._inMobiAccountId = "";
		mopubConfig._bannerAdPosition = "";

	}

	private static void SetupIronSourceConfig(ref IronSourceConfig ironSourceConfig)
	{
		ironSourceConfig.appKey = "";
		ironSourceConfig._bannerAdPosition = "";
	}
}
