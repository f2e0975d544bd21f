/// <summary>
/// MoPub mediation, the default of Experiments.AdMediation. The SDK's ad loading is not reachable here (the MoPub
/// stand-in offers consent only), so the ad units are set up from MopubConfig and asked for, but stay unloaded:
/// nothing is shown and AdNetwork falls back as it does when no ad is ready.
/// </summary>
public class MopubAdMediation : BaseAdMediation
{
	private MopubAdUnitsConfig _adUnits;

	public AdUnit StaticMopubInterstitialAd { get; private set; }
	public AdUnit VideoMopubInterstitialAd { get; private set; }

	public override void SetupConfig(string env, BaseAdMediationConfig config = null)
	{
		base.SetupConfig(env, config);
		MopubConfig mopubConfig = config as MopubConfig;
		if (mopubConfig != null)
			_adUnits = env == PROD ? mopubConfig._prod : mopubConfig._staging;
	}

	public override void InitialiseSDK()
	{
		base.InitialiseSDK();
		StaticMopubInterstitialAd = gameObject.AddComponent<AdUnit>();
		StaticMopubInterstitialAd.InitAdUnit(_adUnits?._staticInterstitialAdUnit, AdType.StaticInterstitial, INTERSTITAIL_AD_REQUEST_DELAY_TIME, INTERSTITIAL_AD_EXPIRE_INTERVAL);
		VideoMopubInterstitialAd = gameObject.AddComponent<AdUnit>();
		VideoMopubInterstitialAd.InitAdUnit(_adUnits?._videoInterstitialAdUnit, AdType.IS, INTERSTITAIL_AD_REQUEST_DELAY_TIME, INTERSTITIAL_AD_EXPIRE_INTERVAL);
		_isSdkInitialised = true;
		OnSdkInitialised?.Invoke();
	}

	/// <summary>Reports each request to AdNetwork; no answer follows, as nothing loads.</summary>
	public override void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false, bool sendRewardedRequest = false)
	{
		if (!_isSdkInitialised) return;
		if (sendBannerRequest) OnBannerAdRequested?.Invoke(_adUnits?._bannerAdUnit);
		if (sendInterstitialRequest)
		{
			OnInterstitialRequested?.Invoke(StaticMopubInterstitialAd.ID);
			OnInterstitialRequested?.Invoke(VideoMopubInterstitialAd.ID);
		}
		if (sendRewardedRequest) OnRewardedVideoRequested?.Invoke(_adUnits?._rewardedV1AdUnit);
	}

	public override void RequestInterstitalAd()
	{
		RequestAds(false, true, false);
	}

	public override void UpdateConsent(bool consentGranted)
	{
		if (consentGranted) MoPub.PartnerApi.GrantConsent();
		else MoPub.PartnerApi.RevokeConsent();
	}
}
