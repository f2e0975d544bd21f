/*
 * Declares what an ad mediation must offer: settable callbacks for each stage of banner,
 * interstitial and rewarded video ads, plus methods to configure, initialise, request, show, hide
 * and destroy those ads. Most callbacks take one string, and the load and show failures take a
 * second string. Callers subscribe by assigning these properties. A show method reports through
 * its out parameters rather than a return value, so the caller reads whether anything appeared
 * from those.
 */
using System;

/// <summary>
/// What AdNetwork asks of an ad mediation, whichever network is behind it.
/// </summary>
public interface IBaseAdMediation
{
	Action OnSdkInitialised { get; set; }
	Action<string, string, string, string, string, string, string> OnSuccessfulAdImpressionTracked { get; set; }
	Action<string> OnBannerAdRequested { get; set; }
	Action<string> OnBannerAdLoaded { get; set; }
	Action<string> OnBannerAdShown { get; set; }
	Action<string, string> OnBannerAdLoadFailed { get; set; }
	Action<string> OnBannerAdClicked { get; set; }
	Action<string> OnBannerAdCollapsed { get; set; }
	Action<string> OnInterstitialRequested { get; set; }
	Action<string> OnInterstitialLoaded { get; set; }
	Action<string> OnInterstitialShown { get; set; }
	Action<string, string> OnInterstitialAdLoadFailed { get; set; }
	Action<string> OnInterstitialDismissed { get; set; }
	Action<string> OnInterstitialClicked { get; set; }
	Action<string> OnInterstitialAdShowFailed { get; set; }
	Action<string> OnRewardedVideoRequested { get; set; }
	Action<string> OnRewardedVideoLoaded { get; set; }
	Action<string> OnRewardedVideoShown { get; set; }
	Action<string, string> OnRewardedVideoLoadFailed { get; set; }
	Action<string> OnRewardedVideoClosed { get; set; }
	Action<string> OnRewardedVideoClicked { get; set; }
	Action<string> OnRewardedVideoAdRewarded { get; set; }
	Action<string, string> OnRewardedVideoAdShowFailed { get; set; }
	Action OnRewardedVideoAdEnded { get; set; }

	/// <summary>
	/// config is optional and defaults to null, so a caller may pass only the environment string.
	/// </summary>
	void SetupConfig(string env, BaseAdMediationConfig config = null);
	void InitialiseSDK();
	/// <summary>
	/// All three flags default to false, so the caller must name each ad format it wants requested.
	/// </summary>
	void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false, bool sendRewardedRequest = false);
	void UpdateConsent(bool consentGranted);
	void ShowBannerAd();
	void HideBannerAd();
	void DestroyBannerAd();
	void RequestInterstitalAd();
	void DestroyInterstitial(string adUnit);
	/// <summary>
	/// Every implementation must assign adShown before returning, as C# requires of out parameters;
	/// the ad kind defaults to AdType.StaticInterstitial.
	/// </summary>
	void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial);
	bool CanShowRewardedVideoAd();
	void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool backfillUsed);
}
