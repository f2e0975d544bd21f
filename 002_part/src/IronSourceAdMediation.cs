/*
 * Drives the IronSource SDK for banner, interstitial and rewarded ads. SetupConfig must run first
 * to store the IronSourceConfig. InitialiseSDK then adds one AdUnit component per format to this
 * GameObject, initialises the SDK for each format with the app key, marks the SDK ready, lets each
 * unit subscribe to the SDK's static events, and finally subscribes this class to the units' own
 * callbacks. Events thus travel from the SDK to a unit, then to this class, then to the inherited
 * client Actions. A rewarded show falls back to an interstitial when no rewarded video is
 * available.
 */
using System.Collections;
using UnityEngine;

public class IronSourceAdMediation : BaseAdMediation
{
	#region Constants

	/// <summary>
	/// Event name passed as the first argument of the impression callback.
	/// </summary>
	private const string TRACK_IRONSOURCE_ILRD = "ironsource_ilrd";
	/// <summary>
	/// Metadata keys written by UpdateConsent.
	/// </summary>
	private const string KEY_DO_NOT_SELL = "do_not_sell";
	private const string KEY_IS_CHILD_DIRECTED = "is_child_directed";

	#endregion

	#region Private Properties

	/// <summary>
	/// Null until SetupConfig receives an IronSourceConfig. CreateBannerObj and the init calls read
	/// it, so SetupConfig must come before InitialiseSDK.
	/// </summary>
	private IronSourceConfig _ironSourceConfig;
	/// <summary>
	/// The three unit components are created in InitialiseSDK. Only the banner methods check
	/// _isSdkInitialised first, so the interstitial and rewarded calls must not be made before
	/// initialisation.
	/// </summary>
	private IronSourceBannerAd _ironSourceBannerAd;
	private IronSourceInterstitialAd _ironSourceInterstitialAd;
	private IronSourceRewardedAd _ironSourceRewardedAd;

	#endregion

	#region PublicProperties

	public IronSourceInterstitialAd IronSourceInterstitialAd
	{
		get
		{
			return _ironSourceInterstitialAd;
		}
	}

	#endregion

	#region UnityCallbacks

	/// <summary>
	/// Unity calls this with true when the app pauses and with false when it resumes; both states
	/// are relayed to the SDK.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			OnAppPause();
		}
		else
		{
			OnAppResume();
		}
	}

	private void Start()
	{
		// Subscribed in Start rather than InitialiseSDK, so impression forwarding does not depend
		// on the ad units having been created.
		IronSourceEvents.onImpressionSuccessEvent += GetImpressionLevelData;  
	}
	
	/// <summary>
	/// Flattens the SDK's impression data into the seven strings that
	/// OnSuccessfulAdImpressionTracked expects.
	/// </summary>
	private void GetImpressionLevelData(IronSourceImpressionData obj)
	{
		string rawEvent = TRACK_IRONSOURCE_ILRD;
		string adUnitId = obj.instanceId;
		string instanceName = obj.instanceName;
		string segmentName = obj.segmentName;
		string adNetwork = obj.adNetwork;
		string auctionId = obj.auctionId;
		string ecpm = obj.encryptedCPM;

		// When the encrypted CPM is null or empty, the nullable revenue is used as text instead.
		// If both are missing, the last argument stays null or empty.
		if(string.IsNullOrEmpty(ecpm) && obj.revenue.HasValue)
		{
			ecpm = obj.revenue.ToString();
		}
		this.OnSuccessfulAdImpressionTracked?.Invoke(rawEvent, adUnitId, instanceName, segmentName, adNetwork, auctionId, ecpm);
	}

	#endregion

	#region Public API

	/// <summary>
	/// The order matters. The ad objects are created first because CreateBannerObj reads the banner
	/// position and the units must exist before their events are wired. Next come the SDK init
	/// calls for each format, then the ready flag and OnSdkInitialised, and last the unit-to-SDK
	/// and client-to-unit subscriptions. The flag is set as soon as the init calls return, not on
	/// an SDK callback.
	/// </summary>
	public override void InitialiseSDK()
	{
		CreateDifferentAdObjects();
		base.InitialiseSDK();
		IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.REWARDED_VIDEO);
		IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.INTERSTITIAL);
		IronSource.Agent.init(_ironSourceConfig.appKey, IronSourceAdUnits.BANNER);

		_isSdkInitialised = true;
		OnSdkInitialised?.Invoke();
		_ironSourceBannerAd.InitAdHandlers();
		_ironSourceInterstitialAd.InitAdHandlers();
		_ironSourceRewardedAd.InitAdHandlers();
		InitAdNetworkCallbacksForClient();
	}

	/// <summary>
	/// Runs through a coroutine started on this component, so this GameObject must be active for
	/// the request to run.
	/// </summary>
	public override void RequestAds(bool sendBannerRequest = false, bool sendInterstitialRequest = false, bool sendRewardedRequest = false)
	{
		StartCoroutine(RequestAdsCoroutine(sendBannerRequest, sendInterstitialRequest, sendRewardedRequest));
	}

	#endregion

	#region EventHandlers
	
	/// <summary>
	/// Must run after the units exist, because it adds handlers to the units' Action fields.
	/// </summary>
	private void InitAdNetworkCallbacksForClient()
	{
		InitBannerEvents();
		InitInterstitialEvents();
		InitRewardedEvents();
	}

	/// <summary>
	/// The unit events are plain Action fields; += keeps any handlers that were already subscribed.
	/// </summary>
	private void InitBannerEvents()
	{
		_ironSourceBannerAd.OnAdClickedEvent += BannerAdClicked;
		_ironSourceBannerAd.OnAdFailedEvent += BannerAdFailed;
		_ironSourceBannerAd.OnAdLeftApplication += BannerAdLeftApplication;
		_ironSourceBannerAd.OnAdLoadedEvent += BannerAdLoaded;
		_ironSourceBannerAd.OnAdScreenDismissed += BannerAdScreenDismissed;
		_ironSourceBannerAd.OnAdScreenPresented += BannerAdScreenPresented;
		_ironSourceBannerAd.OnAdShownEvent += BannerAdShown;
	}

	private void BannerAdClicked(string obj)
	{
		if (this.OnBannerAdClicked != null)
		{
			this.OnBannerAdClicked.Invoke(obj);
		}
	}

	/// <summary>
	/// The two-argument client callback gets an empty first string and the unit's error text
	/// second. The interstitial load-failure relay and both rewarded failure relays below do the
	/// same.
	/// </summary>
	private void BannerAdFailed(string obj)
	{
		if (this.OnBannerAdLoadFailed != null)
		{
			this.OnBannerAdLoadFailed.Invoke("", obj);
		}
	}

	private void BannerAdLeftApplication()
	{
		if (this.OnBannerAdLeftApplication != null)
		{
			this.OnBannerAdLeftApplication.Invoke();
		}
	}

	private void BannerAdLoaded(string obj)
	{
		if (this.OnBannerAdLoaded != null)
		{
			this.OnBannerAdLoaded.Invoke(obj);
		}
	}

	private void BannerAdScreenDismissed()
	{
		if (this.OnBannerAdScreenDismissed != null)
		{
			this.OnBannerAdScreenDismissed.Invoke();
		}
	}

	private void BannerAdScreenPresented()
	{
		if (this.OnBannerAdScreenPresented != null)
		{
			this.OnBannerAdScreenPresented.Invoke();
		}
	}

	private void BannerAdShown(string obj)
	{
		if (this.OnBannerAdShown != null)
		{
			this.OnBannerAdShown.Invoke(obj);
		}
	}

	private void InitInterstitialEvents()
	{
		_ironSourceInterstitialAd.OnInterstitialRequested += InterstitialRequested;
		_ironSourceInterstitialAd.OnInterstitialLoaded += InterstitialLoaded;
		_ironSourceInterstitialAd.OnInterstitialShown += InterstitialShown;
		_ironSourceInterstitialAd.OnInterstitialAdLoadFailed += InterstitialAdLoadFailed;
		_ironSourceInterstitialAd.OnInterstitialDismissed += InterstitialDismissed;
		_ironSourceInterstitialAd.OnInterstitialClicked += InterstitialClicked;
		_ironSourceInterstitialAd.OnInterstitialAdOpened += InterstitialAdOpened;
		_ironSourceInterstitialAd.OnInterstitialAdShowFailed += InterstitialAdShowFailed;
	}

	private void InterstitialRequested(string obj)
	{
		if (this.OnInterstitialRequested != null)
		{
			this.OnInterstitialRequested.Invoke(obj);
		}
	}

	private void InterstitialLoaded(string obj)
	{
		if (this.OnInterstitialLoaded != null)
		{
			this.OnInterstitialLoaded.Invoke(obj);
		}
	}

	private void InterstitialShown(string obj)
	{
		if (this.OnInterstitialShown != null)
		{
			this.OnInterstitialShown.Invoke(obj);
		}
	}

	private void InterstitialAdLoadFailed(string obj)
	{
		if (this.OnInterstitialAdLoadFailed != null)
		{
			this.OnInterstitialAdLoadFailed.Invoke("", obj);
		}
	}

	private void InterstitialDismissed(string obj)
	{
		if (this.OnInterstitialDismissed != null)
		{
			this.OnInterstitialDismissed.Invoke(obj);
		}
	}

	private void InterstitialClicked(string obj)
	{
		if (this.OnInterstitialClicked != null)
		{
			this.OnInterstitialClicked.Invoke(obj);
		}
	}

	/// <summary>
	/// The unit supplies a string, but the client callback takes no arguments, so the string is
	/// dropped.
	/// </summary>
	private void InterstitialAdOpened(string obj)
	{
		if (this.OnInterstitialAdOpened != null)
		{
			this.OnInterstitialAdOpened.Invoke();
		}
	}

	private void InterstitialAdShowFailed(string obj)
	{
		if (this.OnInterstitialAdShowFailed != null)
		{
			this.OnInterstitialAdShowFailed.Invoke(obj);
		}
	}

	private void InitRewardedEvents()
	{
		_ironSourceRewardedAd.OnRewardedVideoClicked += RewardedVideoClicked;
		_ironSourceRewardedAd.OnRewardedVideoShown += RewardedVideoShown;
		_ironSourceRewardedAd.OnRewardedVideoAdEnded += RewardedVideoAdEnded;
		_ironSourceRewardedAd.OnRewardedVideoAdOpened += RewardedAdOpened;
		_ironSourceRewardedAd.OnRewardedVideoAdRewarded += RewardedVideoAdRewarded;
		_ironSourceRewardedAd.OnRewardedVideoAvailabilityChanged += RewardedVideoAvailablityChanged;
		_ironSourceRewardedAd.OnRewardedVideoClosedEvent += RewardedVideoClosed;
		_ironSourceRewardedAd.OnRewardedVideoAdStarted += RewardedVideoStarted;
		_ironSourceRewardedAd.OnRewardedVideoAdLoadFailed += RewardedVideoLoadFailed;
		_ironSourceRewardedAd.OnRewardedVideoAdShowFailed += RewardedVideoShowFailed;
	}

	private void RewardedVideoClicked(string obj)
	{
		if (this.OnRewardedVideoClicked != null)
		{
			this.OnRewardedVideoClicked.Invoke(obj);
		}
	}

	private void RewardedVideoShown(string obj)
	{
		if (this.OnRewardedVideoShown != null)
		{
			this.OnRewardedVideoShown.Invoke(obj);
		}
	}

	private void RewardedVideoAdEnded()
	{
		if (this.OnRewardedVideoAdEnded != null)
		{
			this.OnRewardedVideoAdEnded.Invoke();
		}
	}

	private void RewardedAdOpened()
	{
		if (this.OnRewardedVideoAdOpened != null)
		{
			this.OnRewardedVideoAdOpened.Invoke();
		}
	}

	private void RewardedVideoAdRewarded(string obj)
	{
		if (this.OnRewardedVideoAdRewarded != null)
		{
			this.OnRewardedVideoAdRewarded.Invoke(obj);
		}
	}

	/// <summary>
	/// Forwards the SDK's availability flag unchanged, so clients can enable or disable rewarded
	/// offers as it changes.
	/// </summary>
	private void RewardedVideoAvailablityChanged(bool adAvailaibilityChanged)
	{
		if (this.OnRewardedVideoAvailabilityChanged != null)
		{
			this.OnRewardedVideoAvailabilityChanged.Invoke(adAvailaibilityChanged);
		}
	}

	private void RewardedVideoClosed(string obj)
	{
		if (this.OnRewardedVideoClosed != null)
		{
			this.OnRewardedVideoClosed.Invoke(obj);
		}
	}

	private void RewardedVideoLoadFailed(string obj)
	{
		if (this.OnRewardedVideoLoadFailed != null)
		{
			this.OnRewardedVideoLoadFailed.Invoke("", obj);
		}
	}

	private void RewardedVideoShowFailed(string obj)
	{
		if (this.OnRewardedVideoAdShowFailed != null)
		{
			this.OnRewardedVideoAdShowFailed.Invoke("", obj);
		}
	}

	private void RewardedVideoStarted()
	{
		if (this.OnRewardedVideoAdStarted != null)
		{
			this.OnRewardedVideoAdStarted.Invoke();
		}
	}
	#endregion

	#region IEnumarators
	/// <summary>
	/// Only sendInterstitialRequest leads to a call here. The interstitial unit applies its own
	/// delay and its own guard against duplicate or premature requests, and the coroutine ends
	/// after one frame.
	/// </summary>
	private IEnumerator RequestAdsCoroutine(bool sendBannerRequest = false, bool sendInterstitialRequest = false, bool sendRewardedRequest = false)
	{
		if (sendInterstitialRequest)
		{
			_ironSourceInterstitialAd.RequestInterstitial();
		}

		yield return null;
	}

	#endregion

	#region PrivateMethods

	/// <summary>
	/// Each Create method adds a new component with AddComponent, so calling InitialiseSDK again
	/// adds another set of units and another round of subscriptions.
	/// </summary>
	private void CreateDifferentAdObjects()
	{
		CreateBannerObj();
		CreateInterObj();
		CreateRewardedObj();
	}

	private void CreateBannerObj()
	{
		_ironSourceBannerAd = this.gameObject.AddComponent<IronSourceBannerAd>();
		// Only an exact match with "top" selects the top position; any other value, including
		// null, falls back to the bottom.
		var bannerAdPosition = _ironSourceConfig._bannerAdPosition == BANNER_AD_POSITION_TOP ? IronSourceBannerPosition.TOP : IronSourceBannerPosition.BOTTOM;
		// No expiry interval is given here, so the banner keeps the default of 0.
		_ironSourceBannerAd.InitBannerAdUnit("", AdType.Banner, BANNER_AD_REQUEST_DELAY_TIME, bannerAdPosition);
	}

	private void CreateInterObj()
	{
		_ironSourceInterstitialAd = this.gameObject.AddComponent<IronSourceInterstitialAd>();
		// Interstitial with a 10-second request delay and a 3600-second expiry: a loaded
		// interstitial prevents reloading for an hour unless it is shown or fails.
		_ironSourceInterstitialAd.InitAdUnit("", AdType.StaticInterstitial, INTERSTITAIL_AD_REQUEST_DELAY_TIME, INTERSTITIAL_AD_EXPIRE_INTERVAL);
	}

	private void CreateRewardedObj()
	{
		_ironSourceRewardedAd = this.gameObject.AddComponent<IronSourceRewardedAd>();
		// The rewarded unit stores a delay and no expiry, but its readiness comes from the SDK's
		// availability query, not from these values.
		_ironSourceRewardedAd.InitAdUnit("", AdType.Rewarded, REWARDED_AD_REQUEST_DELAY_TIME, 0);
	}
	private void OnAppPause()
	{
		IronSource.Agent.onApplicationPause(true);
	}

	private void OnAppResume()
	{
		IronSource.Agent.onApplicationPause(false);
	}

	/// <summary>
	/// Public helper that asks the SDK to check its integration; it does not depend on the
	/// initialised flag.
	/// </summary>
	public void ValidateInitialisation()
	{
		IronSource.Agent.validateIntegration();
	}

	#endregion

	#region HandleAdViewCallbacks

	#endregion

	/// <summary>
	/// Matches ShowRewardedVideoAd: true when either a rewarded video or an interstitial backfill
	/// is ready.
	/// </summary>
	public override bool CanShowRewardedVideoAd()
	{
		return _ironSourceRewardedAd.IsAdReadyToBeShown || _ironSourceInterstitialAd.IsAdReadyToBeShown;
	}

	/// <summary>
	/// Prefers the rewarded video. If none is available, it shows an interstitial and sets
	/// rewardedBackFillUsed, so the caller can tell that a backfill was used. The interstitial
	/// raises none of the rewarded events.
	/// </summary>
	public override void ShowRewardedVideoAd(out bool rewardedVideoShown, out bool rewardedBackFillUsed)
	{
		rewardedBackFillUsed = false;
		if (_ironSourceRewardedAd.IsAdReadyToBeShown)
		{
			_ironSourceRewardedAd.ShowAd();
			rewardedVideoShown = true;
		}
		else if (_ironSourceInterstitialAd.IsAdReadyToBeShown)
		{
			_ironSourceInterstitialAd.ShowAd();
			rewardedVideoShown = true;
			rewardedBackFillUsed = true;
		}
		else
		{
			rewardedVideoShown = false;
		}
	}

	public override void SetupConfig(string env, BaseAdMediationConfig config = null)
	{
		base.SetupConfig(env, null);
		// The as-cast yields null for any config that is not an IronSourceConfig, including the
		// default null. The base class always receives null as its config.
		_ironSourceConfig = (config as IronSourceConfig);
	}

	public override void UpdateConsent(bool consentGranted)
	{
		IronSource.Agent.setConsent(consentGranted);
		// Sends "False" when consentGranted is true and "True" when it is false. The child-directed flag is always sent
		// as "False".
		IronSource.Agent.setMetaData(KEY_DO_NOT_SELL, consentGranted ? false.ToString() : true.ToString());
		IronSource.Agent.setMetaData(KEY_IS_CHILD_DIRECTED, false.ToString());
	}

	/// <summary>
	/// The banner calls do nothing before InitialiseSDK has set the flag, because the banner
	/// component does not exist until then.
	/// </summary>
	public override void ShowBannerAd()
	{
		if (!_isSdkInitialised)
		{
			return;
		}
		_ironSourceBannerAd.ShowAd();
	}

	public override void HideBannerAd()
	{
		if (!_isSdkInitialised)
		{
			return;
		}
		_ironSourceBannerAd.HideAd();
	}

	public override void DestroyBannerAd()
	{
		if (!_isSdkInitialised)
		{
			return;
		}

		_ironSourceBannerAd.DestroyBanner();
	}

	public override void RequestInterstitalAd()
	{
		_ironSourceInterstitialAd.RequestInterstitial();
	}

	/// <summary>
	/// When no interstitial is ready, this reports false and starts a new request. The interstitial
	/// unit skips that request if a fetch is already running or a fresh ad is loaded.
	/// </summary>
	public override void ShowInterstitialAd(out bool adShown, AdType adTypeToShow = AdType.StaticInterstitial)
	{
		if (_ironSourceInterstitialAd.IsAdReadyToBeShown)
		{
			_ironSourceInterstitialAd.ShowAd();
			adShown = true;
		}
		else
		{
			adShown = false;
			_ironSourceInterstitialAd.RequestInterstitial();
		}

	}

	/// <summary>
	/// Switches the SDK's adapter debug logging; it is off unless true is passed.
	/// </summary>
	private void ToggleDebugLogForAdapters(bool showAdapterDebugLogs = false)
    {
		IronSource.Agent.setAdaptersDebug(showAdapterDebugLogs);
    }
}
