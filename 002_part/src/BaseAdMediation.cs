/*
 * Defines the common shape of an ad mediation component: shared constants, an SDK-initialised
 * flag, an environment string, and settable Action callbacks through which a network subclass
 * relays banner, interstitial, rewarded and impression events to the game. Apart from SetupConfig,
 * which stores the environment, the public API methods here do nothing or report false, so a
 * subclass supplies the real behaviour. SetupConfig is meant to run before InitialiseSDK, so the
 * subclass has its settings when it builds its ad objects.
 */
using System;
using UnityEngine;

public class BaseAdMediation : MonoBehaviour, IBaseAdMediation
{
	#region Constants

	protected const string PROD = "production";
	protected const string STAGING = "staging";
	protected const string BANNER_AD_POSITION_TOP = "top";
	protected const string BANNER_AD_POSITION_BOTTOM = "bottom";
	/// <summary>
	/// These delays are in seconds. The subclass passes them to its units as ADRequestDelay, and
	/// the interstitial unit waits that long with WaitForSeconds before each load.
	/// </summary>
	protected const int REWARDED_AD_REQUEST_DELAY_TIME = 10;
	protected const int BANNER_AD_REQUEST_DELAY_TIME = 5;
	protected const int INTERSTITAIL_AD_REQUEST_DELAY_TIME = 10;
	/// <summary>
	/// 60 * 60 = 3600 seconds, compared against Unix-second timestamps by AdUnit.IsAdExpired. A
	/// loaded interstitial therefore blocks a new load for up to an hour.
	/// </summary>
	protected const int REWARDED_AD_EXPIRE_INTERVAL = 60 * 60;
	protected const int INTERSTITIAL_AD_EXPIRE_INTERVAL = 60 * 60;

	#endregion

	#region UnityCallBacks

	#endregion

	#region InternalProperties

	protected bool _isSdkInitialised;
	protected string _env { get; private set; }

	#endregion

	#region PublicProperties

	public bool IsSdkInitialised
	{
		get
		{
			return _isSdkInitialised;
		}
	}

	#endregion

	#region Events

	public Action OnSdkInitialised { get; set; }
	/// <summary>
	/// The IronSource subclass passes these arguments in this order: event name, ad unit ID,
	/// instance name, segment name, ad network, auction ID, and the eCPM or revenue text.
	/// </summary>
	public Action<string, string, string, string, string, string, string> OnSuccessfulAdImpressionTracked { get; set; }
	public Action<string> OnBannerAdRequested { get; set; }
	public Action<string> OnBannerAdLoaded { get; set; }
	/// <summary>
	/// Failure callbacks take two strings. The IronSource subclass passes an empty string first and
	/// the error text second.
	/// </summary>
	public Action<string, string> OnBannerAdLoadFailed { get; set; }
	public Action<string> OnBannerAdClicked { get; set; }
	public Action<string> OnBannerAdCollapsed { get; set; }
	public Action<string> OnBannerAdExpanded { get; set; }
	public Action OnBannerAdScreenPresented { get; set; }
	public Action OnBannerAdScreenDismissed { get; set; }
	public Action OnBannerAdLeftApplication { get; set; }
	public Action<string> OnBannerAdShown { get; set; }
	public Action<string> OnInterstitialRequested { get; set; }
	public Action<string> OnInterstitialLoaded { get; set; }
	public Action<string> OnInterstitialShown { get; set; }
	public Action<string, string> OnInterstitialAdLoadFailed { get; set; }
	public Action<string> OnInterstitialDismissed { get; set; }
	public Action<string> OnInterstitialClicked { get; set; }
	public Action<string> OnInterstitialAdShowFailed { get; set; }
	public Action OnInterstitialAdOpened { get; set; }
	public Action<string> OnRewardedVideoRequested { get; set; }
	public Action<string> OnRewardedVideoLoaded { get; set; }
	public Action<string> OnRewardedVideoShown { get; set; }
	public Action<string, string> OnRewardedVideoLoadFailed { get; set; }
	public Action<string> OnRewardedVideoClosed { get; set; }
	public Action<string> OnRewardedVideoClicked { get; set; }
	public Action OnRewardedVideoAdOpened { get; set; }
	public Action<bool> OnRewardedVideoAvailabilityChanged { get; set; }
	public Action OnRewardedVideoAdStarted { get; set; }
	public Action OnRewardedVideoAdEnded { get; set; }
	public Action<string> OnRewardedVideoAdRewarded { get; set; }
	public Action<string, string> OnRewardedVideoAdShowFailed { get; set; }

	#endregion

	#region PublicAPI

	public virtual void SetupConfig(string env, BaseAdMediationConfig config = null)
	{
		_env = env;
	}

	/// <summary>
	/// Because adShown is an out parameter it must be assigned on every path; this default reports
	/// that nothing was shown.
	/// </summary>
	public virtual void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
	{
		adShown = false;
	}

	/// <summary>
	/// This default reports that neither a rewarded video nor an interstitial backfill was shown.
	/// </summary>
	public virtual void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool backfillUsed)
	{
		rewardedVideoShown = false;
		backfillUsed = false;
	}

	public virtual void ShowBannerAd()
	{
	}

	public virtual void InitialiseSDK()
	{
	}

	public virtual void HideBannerAd()
	{

	}

	public virtual void DestroyBannerAd()
	{

	}

	public virtual void UpdateConsent(bool consentGranted)
	{

	}

	public virtual void RequestInterstitalAd()
	{

	}

	public virtual void DestroyInterstitial(string adUnit)
	{

	}

	/// <summary>
	/// Reports false so callers never attempt a rewarded show through a mediation that has no
	/// override.
	/// </summary>
	public virtual bool CanShowRewardedVideoAd()
	{
		return false;
	}

	public virtual void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false, bool sendRewardedRequest = false)
	{
	}
	#endregion
}
