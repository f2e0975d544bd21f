/*
 * Picks one ad mediation backend at startup from an experiment flag, routes its banner,
 * interstitial and rewarded-video lifecycle events to tracking handlers, and decides when each ad
 * kind may be requested or shown. Start creates and configures the backend, subscribes to its
 * events and starts SDK initialisation; OnSdkInitialized then applies stored consent and requests
 * banner and interstitial ads. Other code reaches the component through the static instance,
 * calling CheckAndShowBannerAd, CheckAndShowInterstitialAd or CheckAndShowRewardedVideo, which
 * check turn counts, subscriptions, ad-free days and cooldowns before calling the backend. Closing
 * an interstitial schedules the post-ad game flow and requests a replacement, while rewarded-video
 * closes and failures schedule a delayed re-request. Static delegates carry the pending reward and
 * any deferred interstitial show between callers and these handlers.
 */
using UnityEngine;
using System;
using Library;
using ZallaVan;
using WellaLor;
using System.Linq;
public class AdNetwork : MonoBehaviour
{
	[SerializeField]
	private AssetBundleReference<AdNetworkConfigScripatableObject> _scripatableObject;
	private AdNetworkConfigScripatableObject scripatableObject;
	private MediationType _mediationType;
	/// <summary>
	/// Assigned once in Start; every backend call dereferences it, so the public request and show
	/// methods rely on the isSdkInitialised guard, which Start sets only after this field is
	/// assigned.
	/// </summary>
	private BaseAdMediation _baseAdMediation;
	public delegate void RewardedVideoWatchSuccessful();
	/// <summary>
	/// Single-shot reward callback: the reward handler, and the interstitial shown or closed
	/// handlers when an interstitial stands in for a rewarded video, invoke it once and then null
	/// it. Closing a rewarded video nulls it without invoking it.
	/// </summary>
	public static RewardedVideoWatchSuccessful rewardedVideoWatchSuccessful;
	public delegate bool ShowInterstitialCallback();
	/// <summary>
	/// ShowInterstitialAd(true) appends ShowInterstitialImmediate here instead of showing at once;
	/// each such call adds one more entry to this multicast delegate.
	/// </summary>
	public static ShowInterstitialCallback showInterstitialCallback;
	private AdNetworkConfigScripatableObject ScripatableObject
	{
		get
		{
			// Uses Unity's overloaded null check, so the asset is fetched from the bundle on first
			// access and again if the cached object has been destroyed.
			if (scripatableObject == null)
			{
				scripatableObject = _scripatableObject.GetAsset();
			}
			return scripatableObject;
		}
	}
	/// <summary>
	/// Total turns that must be exceeded before an interstitial may be requested;
	/// CheckAndShowInterstitialAd also subtracts it from the show threshold so requests start that
	/// many turns before showing.
	/// </summary>
	const int MIN_MOVES_TO_REQUEST_INTERSTITIAL = 5;
	/// <summary>
	/// Total turns (inclusive) before RequestRewardedVideo asks the backend for a rewarded video.
	/// </summary>
	const int MIN_MOVES_TO_REQUEST_REWARDED = 2;
	public const int AD_EXPIRY_MINUTES = 60;
	/// <summary>
	/// Set in Start for the chosen backend: _track_k is the event key passed first to every
	/// lifecycle counter, _track_g is passed only in the rewarded-video completed and fail-to-play
	/// events.
	/// </summary>
	string _track_g = "";
	string _track_k = "";

	/// <summary>
	/// Assigned in Awake; the static helpers such as IsVideoAdLoaded dereference it.
	/// </summary>
	public static AdNetwork instance;
	/// <summary>
	/// Screen whose offset is adjusted when a banner is shown or hidden; the banner show methods
	/// return early while it is null.
	/// </summary>
	public static GameObject curActiveScreen;

	/// <summary>
	/// Counts interstitials shown while the subscription popup was allowed;
	/// PerformActionsAfterAdClosed compares it with Runtime.SubsFirstView.
	/// </summary>
	public static int adViewCount;

	AdUnit mainBanner;
	public AdUnit staticInter;
	public AdUnit videoInter;
	AdUnit rewardVideo1;
	AdUnit rewardVideo2;
	/// <summary>
	/// Set to true by both the interstitial shown and closed handlers.
	/// </summary>
	public static bool adShown = false;

	/// <summary>
	/// Set right after the backend is created and before InitialiseSDK runs, so the guards in the
	/// request and show methods pass once Start has run, without waiting for the backend's
	/// initialised event.
	/// </summary>
	public static bool isSdkInitialised = false;

	public GameObject topAdBannerBG;

	private MoPubBase.MaxAdSize maxBannerSize;

	void Awake()
	{
		instance = this;
		
		// Tablets get the leaderboard size, all other devices the phone size.
		if (Util.IsTablet ())
		{
			maxBannerSize = MoPubBase.MaxAdSize.Leader;
		}
		else
		{
			maxBannerSize = MoPubBase.MaxAdSize.Phone;
		}
	}

	void Start()
	{
		Util.DoBeforeAdNetworkInit();

		// An AdMediation value of 0 selects MoPub and any other value selects IronSource; both use
		// the "staging" config, which GetTrackOFromAdUnit also reads when matching MoPub ad unit
		// ids.
		if (Experiments.AdMediation == 0)
		{
			_mediationType = MediationType.Mopub;
			_baseAdMediation = gameObject.AddComponent<MopubAdMediation>();
			_baseAdMediation.SetupConfig("staging", ScripatableObject.MopubConfig);

			_track_g = "mopub";
			_track_k = "ad_tracking";
		}
		else
		{
			_mediationType = MediationType.Ironsource;
			_baseAdMediation = gameObject.AddComponent<IronSourceAdMediation>();
			_baseAdMediation.SetupConfig("staging", ScripatableObject.IronSourceConfig);

			_track_g = "ironsource";
			_track_k = "ad_tracking_is";
		}

        // Subscribing before InitialiseSDK means an initialised event raised during that call
        // still reaches OnSdkInitialized.
        _baseAdMediation.OnSdkInitialised += OnSdkInitialized;

        isSdkInitialised = true;

        _baseAdMediation.InitialiseSDK();

		// Lifecycle handlers are attached after InitialiseSDK returns, so events raised during
		// that call are not tracked.
		SubscribeToAdLifecycleCallbacks();

		// Impression data arrives as positional strings that FireILRDTracking forwards unchanged
		// to the tracking counter.
		_baseAdMediation.OnSuccessfulAdImpressionTracked += FireILRDTracking;
	}

	void SubscribeToAdLifecycleCallbacks()
	{
		SubscribeToBannerAdCallbacks();
		SubscribeToInterstitialAdCallbacks();
		SubscribeToRewardedAdCallbacks();
	}

	void SubscribeToBannerAdCallbacks()
	{
		_baseAdMediation.OnBannerAdRequested += BannerView_OnAdRequested;
        _baseAdMediation.OnBannerAdLoaded += BannerView_OnAdLoaded;
		_baseAdMediation.OnBannerAdShown += BannerView_OnAdShown;
		_baseAdMediation.OnBannerAdLoadFailed += BannerView_OnAdFailedToLoad;
		_baseAdMediation.OnBannerAdClicked += BannerView_OnAdClicked;
        _baseAdMediation.OnBannerAdCollapsed += BannerView_OnAdCollapsed;
    }

    /// <summary>
    /// OnInterstitialDismissed gets two handlers: Interstitial_OnAdClosed runs the post-ad flow,
    /// destroys the unit and re-requests, then Interstitial_OnAdDismissed records the close event,
    /// in subscription order.
    /// </summary>
    void SubscribeToInterstitialAdCallbacks()
	{
		_baseAdMediation.OnInterstitialRequested += Interstitial_OnAdRequested;
		_baseAdMediation.OnInterstitialLoaded += Interstitial_OnAdLoaded;
		_baseAdMediation.OnInterstitialShown += Interstitial_OnAdShown;
		_baseAdMediation.OnInterstitialAdLoadFailed += Interstitial_OnAdFailedToLoad;
		_baseAdMediation.OnInterstitialDismissed += Interstitial_OnAdClosed;
		_baseAdMediation.OnInterstitialClicked += Interstitial_OnAdClicked;
		_baseAdMediation.OnInterstitialAdShowFailed += Interstitial_OnAdShowFailed;
		_baseAdMediation.OnInterstitialDismissed += Interstitial_OnAdDismissed;
    }

	void SubscribeToRewardedAdCallbacks()
	{
		_baseAdMediation.OnRewardedVideoRequested += RewardedVideo_OnAdRequested;
		_baseAdMediation.OnRewardedVideoLoaded += RewardedVideo_OnAdLoaded;
		_baseAdMediation.OnRewardedVideoShown += RewardedVideo_OnAdShown;
		_baseAdMediation.OnRewardedVideoLoadFailed += RewardedVideo_OnAdLoadFailed;
		_baseAdMediation.OnRewardedVideoClosed += RewardedVideo_OnAdClosed;
		_baseAdMediation.OnRewardedVideoClicked += RewardedVideo_OnAdClicked;
		_baseAdMediation.OnRewardedVideoAdRewarded += RewardedVideo_OnReceivedReward;
		_baseAdMediation.OnRewardedVideoAdShowFailed += RewardedVideo_OnAdFailedToPlay;
		_baseAdMediation.OnRewardedVideoAdEnded += RewardedVideo_OnAdCompleted;
	}

	/// <summary>
	/// Subscribed here and removed only in OnDestroy.
	/// </summary>
	void OnEnable()
	{
		GameEvents.OnUserConsentUpdated += UserConsentUpdated;
	}

    void OnDestroy()
	{
		GameEvents.OnUserConsentUpdated -= UserConsentUpdated;
	}

	/// <summary>
	/// Every parameter is optional and the last two counter slots are always empty.
	/// </summary>
	void FireILRDTracking(string track_k = "", string track_p = "", string track_c = "", string track_o = "", string track_f = "", string track_g = "", string track_s = "")
	{
		Track.TrackCounter(track_k, track_p, track_c, track_o, track_f, track_g, track_s, "", "");
	}

	/// <summary>
	/// Called by name through Invoke 0.1 s after an interstitial is shown or closed; the game flow
	/// runs only on screen 3 with game data loaded, but banners are refreshed with -1 in every
	/// case.
	/// </summary>
	public void NextFrameActionsAfterAdsClosed()
	{
		if (Util.CurScreen == 3 && GameController.data != null)
		{
			PerformActionsAfterAdClosed();
		}

        ScreenManager.RefreshBannerAds (-1);
    }

	/// <summary>
	/// Post-ad popup chain in priority order: level-up, subscription, generic popup check,
	/// dictionary FTUE, then chat suggestions. Each step runs only while no earlier step has shown
	/// something, and all but the first need the local user to have made the last move.
	/// </summary>
	void PerformActionsAfterAdClosed()
	{
		ZoomOut();
		// Bot animation is replayed only for opponents classed as "solo" when the game data still
		// flags it as pending.
		if (Util.CurScreen == 3 && FriendsDataManager.TypeOfFriend(GameController.data.CurrentGame.GetOpponentRefId()) == "solo" && GameController.data.hasToShowBotAnimation) {
			GameController.data.ShowBotAnim();
		}

		// A popup already visible on the current screen counts as shown, so it suppresses every
		// later step.
		bool isPopupShown = PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen();

		// The level-up popup additionally needs the current game to be in progress and the level
		// feature on.
		if (isPopupShown == false && GameController.data.CurrentGame.LastPlayedBy == UserWrapper.SyncId
			&& GameController.IsCurrentGameInProgress)
		{
			if (LevelProgressionManager.ManagerData.ShowLevelUpScreen && LevelProgressionManager.IsFeatureOn) {
				isPopupShown = true;
				PSScreenManager.ShowPopup<LevelUpScreen>();
			}
		}

		if (isPopupShown == false && GameController.data.CurrentGame.LastPlayedBy == UserWrapper.SyncId)
		{
			// SwitchHeaders runs whenever this branch is entered, whether or not the subscription
			// popup follows.
			GameController.data.SwitchHeaders();
			// The popup needs adViewCount to be at least SubsFirstView; with SubsFirstView 3,
			// three counted interstitials are required first.
			if(Util.CurScreen == 3
            && SubscriptionDataManager.CanShowSubscriptionPopup()
            && !(adViewCount < Runtime.SubsFirstView))
			{
				isPopupShown = true;
				PSScreenManager.ShowPopup<SubscriptionPopup>();
			}
		}

		if (isPopupShown == false && GameController.data.CurrentGame.LastPlayedBy == UserWrapper.SyncId)
		{
			// The generic popup check is skipped while an invite panel is pending or a
			// quest-complete popup exists; its result decides whether later steps run.
			if (GameController.data.CheckForInvitePanel() == false && UIController.instance.questCompletePopup == null) 
			{
				isPopupShown = GameController.data.CheckAndShowPopup(false);
			}
		}

		bool isFTUEShown = false;
		if (isPopupShown == false && GameController.data.CurrentGame.LastPlayedBy == UserWrapper.SyncId)
		{
			string lastPlayedWord = "";

			// The shared word map is cleared before the eligibility check, which outputs the last
			// played word for the FTUE trigger.
			OnlineDictionaryManager.wordDataMap.Clear();
			isFTUEShown = GameController.data.IsEligibleForDictionaryFTUE(out lastPlayedWord);

			if (isFTUEShown)
			{
				GameController.data.TriggerDictionaryFtue(lastPlayedWord);
			}
		}

		// Chat suggestions appear only when neither a popup nor the dictionary FTUE was shown.
		if(!isPopupShown && !isFTUEShown)
        {
			GameController.data.CheckAndShowChatSuggestionsPopupVar1(false);
        }
	}

	public void ShowBannerBG()
	{
		topAdBannerBG.SetActive (true);
	}

	void HideBannerBG()
	{
		topAdBannerBG.SetActive (false);
	}

	/// <summary>
	/// Needs turns strictly above UnlockTurnCountBanner, a non-zero banner experiment, no active
	/// subscription and no ad-free days; with an unlock count of 10 the banner is allowed from turn
	/// 11.
	/// </summary>
	public bool CanShowBannerAd()
	{
		var canShowBannerAd = Game.TotalTurnCount > Runtime.UnlockTurnCountBanner &&
							  Experiments.AdsBanner != 0 &&
							  !Subscriptions.IsSubscriptionActive();
		if (!canShowBannerAd || Game.AreAdFreeDaysOngoing() == true)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// After a load the first matching case wins: an allowed screen shows the main banner, screen 3
	/// with gameboard approval shows it without shifting the screen, and the word-strike board
	/// shows the main banner. Otherwise the loaded banner is hidden in the backend.
	/// </summary>
	void BannerView_OnAdLoaded(string adUnitId)
	{
		Track.TrackCounter(_track_k, "banner", "load", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
		if(CanShowInScreen(PSScreenManager.ScreenManagerCurrentScreen) && CanShowBannerAd())
        {
			ShowMainBannerAd();
			return;
        }
		else if(PSScreenManager.ScreenManagerCurrentScreen == 3 && CanShowBannerAdOnGameboard())
        {
			ShowGameboardBannerAd();
			return;
        }
		else if(PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)) && WSAdsManager.CanShowBannerAdOnWordStrikeGameBoard())
		{
			ShowMainBannerAd();
			return;
		}
		_baseAdMediation.HideBannerAd();
	}

	/// <summary>
	/// Failures before the banner is destroyed and refreshed; the limit grows by one after each
	/// reset. Starting at limit 2, the refresh happens on the 2nd failure, then after 3 more, then
	/// after 4 more.
	/// </summary>
	int failureRetries = 0;
	int failureRetriesLimit = 2;
	void BannerView_OnAdFailedToLoad(string adUnitId, string error)
	{
        failureRetries ++;

        if ( failureRetries >= failureRetriesLimit )
        {
            failureRetries = 0;
            failureRetriesLimit ++;
            _baseAdMediation.DestroyBannerAd();
            ScreenManager.RefreshBannerAds(-1);
        }

		// Logged after any refresh; the error text takes the slot that otherwise holds the
		// internet status.
		Track.TrackCounter(_track_k, "banner", "load_fail", GetScreen(), error, "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

	void BannerView_OnAdClicked(string adUnitId)
	{
		Track.TrackCounter(_track_k, "banner", "click", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

	void BannerView_OnAdCollapsed(string adUnitId)
	{
		Track.TrackCounter(_track_k, "banner", "close", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
	}

    void BannerView_OnAdRequested(string adUnitId)
	{
		Track.TrackCounter(_track_k, "banner", "request", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

    void BannerView_OnAdShown(string adUnitId)
	{
		Track.TrackCounter(_track_k, "banner", "view", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

    public void CheckAndRefreshBanner()
    {
        ScreenManager.RefreshBannerAds (-1);
    }

	/// <summary>
	/// Fires the banner ad event, shows the background and sets the screen offset with false;
	/// nothing happens while curActiveScreen is null.
	/// </summary>
	public void ShowMainBannerAd()
	{
		if (curActiveScreen == null) 
		{
			return;
		}
		_baseAdMediation.ShowBannerAd();

        AdjustEvents.FireAdEvent("hsy4rw", "banner_view");

		ShowBannerBG ();

		Util.SetScreenOffSet (curActiveScreen , false);
	}

	/// <summary>
	/// Same as ShowMainBannerAd but leaves the screen offset unchanged.
	/// </summary>
	public void ShowGameboardBannerAd()
	{
		if (curActiveScreen == null) 
		{
			return;
		}
		_baseAdMediation.ShowBannerAd();

		AdjustEvents.FireAdEvent("hsy4rw", "banner_view");

		ShowBannerBG ();
	}

    /// <summary>
    /// Unlike the show methods this always hides the background and backend banner; the screen
    /// offset is restored only when a screen is set.
    /// </summary>
    public void HideBannerAd()
	{
		Logger.Log(Logger.Type.FLOW, "HideBannerAd called ");

		HideBannerBG ();
		_baseAdMediation.HideBannerAd();
        
		if (curActiveScreen != null) 
		{
			Util.SetScreenOffSet (curActiveScreen , true);
		}
	}

	/// <summary>
	/// First matching case wins: an allowed screen (unless forceHide), screen 33 on the word-strike
	/// check, screens 3 or 10 with full gameboard approval, then screens 3 or 10 with
	/// background-only approval. forceHide affects only the first case, so the later cases can
	/// still show ads; anything else hides the banner.
	/// </summary>
	public void CheckAndShowBannerAd(int curActiveScreenNo, bool forceHide = false)
	{
		if (isSdkInitialised == false)
			return;

		Logger.Log(Logger.Type.FLOW, "CheckAndShowBannerAd called from screen : " + curActiveScreenNo);
		if (instance == null)
			return;

		if (CanShowInScreen(curActiveScreenNo) && !forceHide && CanShowBannerAd())
        {
			ShowMainBannerAd();
			return;
        }
        else if(curActiveScreenNo == 33 && WSAdsManager.CanShowBannerAdOnWordStrikeGameBoard())
        {
			ShowMainBannerAd();
			return;
		}
        else if((curActiveScreenNo == 3 || curActiveScreenNo == 10) && CanShowBannerAdOnGameboard())
        {
			ShowMainBannerAd();
			return;
        }
        else if((curActiveScreenNo == 3 || curActiveScreenNo == 10) && CanShowBannerAdOnGameboard(true))
        {
            // Background-only case: the backdrop and offset are applied, without a backend banner
            // call.
            ShowBannerBG();
            Util.SetScreenOffSet (curActiveScreen , false);
			return;
        }

		HideBannerAd();
    }

	/// <summary>
	/// True when the screen number is in the constant list, or the topmost tweened screen's type is
	/// in the constant type list.
	/// </summary>
	bool CanShowInScreen(int curActiveScreenNo)
	{
		if(Constants.SHOW_BANNER_AD_SCREEN_LIST.Contains(curActiveScreenNo))
        {
			return true;
        }

		TweenedScreen topTweenedScreen = PSScreenManager.GetTopMostTweenedScreen();
		if(topTweenedScreen != null && Constants.SHOW_BANNER_AD_SCREEN_TYPES.Contains(topTweenedScreen.GetType()))
        {
			return true;
        }

		return false;
    }

    /// <summary>
    /// Mini-games on the gameboard skip the screen-size test: background-only checks return true,
    /// full checks need turns, no subscription and no ad-free days. Other games need the gameboard
    /// experiment on, resolution height above 1280, width at least 720 and width/height below 0.56.
    /// Example: 720x1600 gives 0.45 and qualifies, 1080x1920 gives 0.5625 and does not.
    /// </summary>
    public static bool CanShowBannerAdOnGameboard(bool checkOnlyForBg = false)
	{
		bool canShowAdOnGameboard = false;

		if((PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) || Util.CurScreen == 3) && GameController.currentGame != null && GameController.currentGame.IsMiniGame())
        {
			if(checkOnlyForBg)
            {
				return true;
            }

			return Game.TotalTurnCount > Runtime.UnlockTurnCountBanner &&
						!Subscriptions.IsSubscriptionActive() && 
						!Game.AreAdFreeDaysOngoing();
        }
		bool checkForAspectRatio = false;

		if(Experiments.AdsBannerGameboard != 0 && Screen.currentResolution.height > 1280 && Screen.currentResolution.width >= 720)
        {
			checkForAspectRatio = true;
        }

		if(checkForAspectRatio)
		{
			float aspectRatio = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;

			if(aspectRatio < 0.56)
			{
				canShowAdOnGameboard = true;
			}
		}

		if(checkOnlyForBg)
        {
			return canShowAdOnGameboard;
        }

		return canShowAdOnGameboard &&
						Game.TotalTurnCount > Runtime.UnlockTurnCountBanner &&
						!Subscriptions.IsSubscriptionActive() && 
						!Game.AreAdFreeDaysOngoing();
	}

	/// <summary>
	/// Showing needs total turns strictly above UnlockTurnCountInterstitial and a non-zero
	/// interstitial experiment.
	/// </summary>
	bool CanShowInterstitialAd()
	{
		if (Game.TotalTurnCount <= Runtime.UnlockTurnCountInterstitial
			|| Experiments.AdsInterstitial == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Requesting uses the fixed threshold of 5, so requests start at turn 6 while showing follows
	/// the runtime unlock count.
	/// </summary>
	bool CanRequestInterstitialAd()
	{
		if (Game.TotalTurnCount <= MIN_MOVES_TO_REQUEST_INTERSTITIAL
			|| Experiments.AdsInterstitial == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only MoPub ad unit ids are mapped to short labels, by comparison with the staging config;
	/// IronSource or an unmatched id yields an empty string.
	/// </summary>
	string GetTrackOFromAdUnit(string adUnit)
	{
		string track_o = "";

		if (_mediationType == MediationType.Mopub)
        {
			MopubConfig config = ScripatableObject.MopubConfig;
			MopubAdUnitsConfig adUnitConfigToCheck = config._staging;

			// Mopub
			if (adUnitConfigToCheck._bannerAdUnit.Equals(adUnit))
			{
				track_o = "banner";
			}
			else if (adUnitConfigToCheck._staticInterstitialAdUnit.Equals(adUnit))
			{
				track_o = "it";
			}
			else if (adUnitConfigToCheck._videoInterstitialAdUnit.Equals(adUnit))
			{
				track_o = "vi";
			}
			else if (adUnitConfigToCheck._rewardedV1AdUnit.Equals(adUnit))
			{
				track_o = "rv1";
			}
			else if (adUnitConfigToCheck._rewardedV2AdUnit.Equals(adUnit))
			{
				track_o = "rv2";
			}
		}

		return track_o;
	}

	void Interstitial_OnAdLoaded(string adUnitId)
	{
		Track.TrackCounter(_track_k, "interstitial", "load", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
	}

	void Interstitial_OnAdRequested(string adUnitId)
	{
		Track.TrackCounter(_track_k, "interstitial", "request", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

	void Interstitial_OnAdFailedToLoad(string adUnitId, string error)
	{
		Track.TrackCounter(_track_k, "interstitial", "load_fail", GetScreen(), error, "", GetTrackOFromAdUnit(adUnitId), "", "");
	}

	/// <summary>
	/// When the interstitial stood in for a rewarded video the pending reward is delivered once and
	/// tracked as completed. The unit is then destroyed and a replacement requested, subject to
	/// CanRequestInterstitialAd.
	/// </summary>
	void Interstitial_OnAdClosed(string adUnitId)
	{
		Logger.Log(Logger.Type.FLOW, "Interstitial_OnAdClosed called");

		Invoke("NextFrameActionsAfterAdsClosed", 0.1f);

		adShown = true;
		if (showInterstitialAsRV)
		{
			if (rewardedVideoWatchSuccessful != null)
			{
				rewardedVideoWatchSuccessful();
				rewardedVideoWatchSuccessful = null;
			}
			showInterstitialAsRV = false;
			Logger.Log(Logger.Type.FLOW, "RV : REWARD RECEIVED from Interstitial ");
			Track.TrackCounter(_track_k, "w2e", "completed", GetTrackOFromAdUnit(adUnitId), GetScreen(), _track_g, GetInternetStatus(), "", "");
		}
		_baseAdMediation.DestroyInterstitial(adUnitId);
		RequestInterstitial();
	}

	void Interstitial_OnAdShown(string adUnitId)
	{
		Logger.Log(Logger.Type.FLOW, "Interstitial_OnAdShown called");
        FirebaseCrashlyticsManager.Log("Interstitial Ad Shown");
        Invoke("NextFrameActionsAfterAdsClosed", 0.1f);

		Track.TrackCounter(_track_k, "interstitial", "view", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");

		adShown = true;
		// Reward for an interstitial shown as a rewarded video is granted here on show; clearing
		// the flag makes the close handler skip a second grant.
		if (showInterstitialAsRV)
		{
			if (rewardedVideoWatchSuccessful != null)
			{
				rewardedVideoWatchSuccessful();
				rewardedVideoWatchSuccessful = null;
			}
			showInterstitialAsRV = false;
			Logger.Log(Logger.Type.FLOW, "RV : REWARD RECEIVED from Interstitial ");
			Track.TrackCounter(_track_k, "w2e", "completed", GetTrackOFromAdUnit(adUnitId), GetScreen(), _track_g, GetInternetStatus(), "", "");

		}
	}

	void Interstitial_OnAdClicked(string adUnitId)
	{
		Track.TrackCounter(_track_k, "interstitial", "click", GetScreen(), GetInternetStatus(), "",GetTrackOFromAdUnit(adUnitId), "", "");
    }

    void ZoomOut()
	{
		if (Util.CurScreen == 3 && GameController.data != null) 
		{
			Debug.Log ("Zoom method called");
			CameraScale.instance.ZoomOut ();
		}
    }

	/// <summary>
	/// Sends a request only when the SDK flag is set and CanRequestInterstitialAd passes.
	/// </summary>
	public void RequestInterstitial()
	{
		if (isSdkInitialised == false)
			return;

		if (CanRequestInterstitialAd())
		{
			Logger.Log(Logger.Type.FLOW, "RequestInterstitial called");
			_baseAdMediation.RequestInterstitalAd();
		}
	}

	/// <summary>
	/// Checks in order: SDK flag, moves requirement, subscription or ad-free days, broadcast games,
	/// bot or solo games where the local user moved last, other games where the opponent moved
	/// last, and an active next-game panel.
	/// </summary>
	public bool CheckAndShowInterstitialAd(bool showAfterAnim = false)
	{
		if (isSdkInitialised == false)
			return false;

		if (Requirements.IsMovesConditionForAdsRUXSatisfied == true
		   || Subscriptions.IsSubscriptionActive() == true
		   || Game.AreAdFreeDaysOngoing() == true)
		{
			return false;
		}
		if (GameController.currentGame != null && GameController.currentGame.IsBroadcastInitatedGame())
		{
			return false;
		}
		if (GameController.currentGame != null && GameController.currentGame.GetOpponentRefId() == "%BOT%" && GameController.currentGame.LastPlayedBy == UserWrapper.SyncId)
		{
			return false;
		}
		if (GameController.currentGame != null && GameController.currentGame.isSoloPlayGame() && GameController.currentGame.LastPlayedBy == UserWrapper.SyncId)
		{
			return false;
		}
		if (GameController.currentGame != null && GameController.currentGame.GetOpponentRefId() != "%BOT%" && !GameController.currentGame.isSoloPlayGame() && GameController.currentGame.LastPlayedBy != UserWrapper.SyncId)
		{
			return false;
		}
		if (GameController.data.nextGamePanel != null && 
			GameController.data.nextGamePanel.activeSelf == true)
			return false;

		// Pre-requests before the show threshold: with an unlock count of 20 requests start at
		// turn 16 while showing starts at turn 21.
		bool needToSetUpNewInterstitialAd = Game.TotalTurnCount >
			Runtime.UnlockTurnCountInterstitial - MIN_MOVES_TO_REQUEST_INTERSTITIAL && Experiments.AdsInterstitial != 0;
		if (needToSetUpNewInterstitialAd)
		{
			RequestInterstitial();
		}

        if (CanShowInterstitialAd() == false)
        {
            return false;
        }

		bool isAnyInterstitialShown = false;

		long timePassedSinceLastAd = Game.ServerTime - Game.TimeOfLastAd;
		Logger.Log(Logger.Type.FLOW, "turns played : " + Game.TurnCountSinceLastAd + "; time passed : " + timePassedSinceLastAd);
        LocalSessionDataManager.SendTrackerDebugTracking();
        
		// Shows when the time since the last ad exceeds the maximum cooldown hours in seconds, or
		// when the turn cooldown is met and the time cooldown has elapsed. With a 2-hour maximum,
		// 7200 s always qualifies; otherwise turn and time limits must both be met.
		if (timePassedSinceLastAd > Runtime.InterstitialMaxCooldownHours * 3600
		   || (Game.TurnCountSinceLastAd >= LocalSessionDataManager.GetInterstitialTurnCooldown()
			   && !(timePassedSinceLastAd < LocalSessionDataManager.GetInterstitialTimeCooldownSeconds())))
        {
			Track.TrackCounter(_track_k, "interstitial", "view_request", GetScreen(), GetInternetStatus(), "", "", "", "");
			isAnyInterstitialShown = ShowInterstitialAd(showAfterAnim);

            if(isAnyInterstitialShown)
            {
                // A successful show resets the turn counter, stamps the server time and counts
                // toward the no-ads invite; adViewCount rises only while the subscription popup is
                // allowed.
                Game.TurnCountSinceLastAd = 0;
                Game.TimeOfLastAd = Game.ServerTime;
                LocalSessionDataManager.AdCountSinceLastNoAdsInvitePopup++;
                if (SubscriptionDataManager.CanShowSubscriptionPopup())
                {
                    adViewCount++;
                }
            }
            else
            {
                Logger.Log(Logger.Type.FLOW, "NOT Showing interstitial");
            }
        }
		return isAnyInterstitialShown;
    }

	/// <summary>
	/// The deferred path returns whether any interstitial is ready now, not whether one was shown;
	/// the local adShown hides the static field of the same name.
	/// </summary>
	public bool ShowInterstitialAd(bool showAfterAnim = false)
    {
		bool adShown;
		if (showAfterAnim)
		{
			adShown = IsAnyInterstitialLoaded();
			showInterstitialCallback += ShowInterstitialImmediate;
		}
		else
		{
			adShown = ShowInterstitialImmediate();
		}
		return adShown;
	}

	void Interstitial_OnAdShowFailed(string error)
    {
		Track.TrackCounter(_track_k, "interstitial", "view_fail", GetScreen(), error, "", "", "", "");
	}

	void Interstitial_OnAdDismissed(string adUnitId)
    {
		Track.TrackCounter(_track_k, "interstitial", "close", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
	}

    bool showInterstitialAsRV = false;

	bool ShowInterstitialAsRv()
	{
		// Set before the show so the shown and closed handlers treat this interstitial as a
		// rewarded view and grant the pending reward.
		showInterstitialAsRV = true;
		AdType adType = _mediationType == MediationType.Mopub ? GetInterstitialTypeToShow() : AdType.RV_V1;
		_baseAdMediation.ShowInterstitialAd(out var interstitialShown, adType);
        AdjustEvents.FireAdEvent("tjbjds", "interstitial_view");
		return interstitialShown;
	}

	/// <summary>
	/// MoPub picks the ad type from the stored rotation; IronSource always uses RV_V1. The ad event
	/// fires whether or not the backend reports a show.
	/// </summary>
	public bool ShowInterstitialImmediate()
	{
		AdType adType = _mediationType == MediationType.Mopub ? GetInterstitialTypeToShow() : AdType.RV_V1;
		_baseAdMediation.ShowInterstitialAd(out var interstitialShown, adType);
        AdjustEvents.FireAdEvent("tjbjds", "interstitial_view");
		return interstitialShown;
	}

	/// <summary>
	/// Phase indices stored in the "index:count" preference string.
	/// </summary>
	int staticInterIndex = 0;
	int videoInterIndex = 1;
	
	/// <summary>
	/// Rotation saved as "index:count" in PlayerPrefs and seeded on first use with the video phase
	/// if InterstitialVideoCount is above 0. The video phase returns IS when the MoPub video
	/// interstitial is ready and decrements; when it is not ready it requests one and returns RV_V1
	/// without using up the count. The static phase returns RV_V1 and decrements. With video 1 and
	/// static 2: 1:1 gives IS, then 0:2 and 0:1 give RV_V1, and it returns to 1:1.
	/// </summary>
	AdType GetInterstitialTypeToShow()
	{
		if (!PlayerPrefs.HasKey("VIDEO_STATIC_AD_COUNTER"))
		{
			if (Runtime.InterstitialVideoCount > 0)
				SaveVideoStaticCounterPlayerpref(videoInterIndex, Runtime.InterstitialVideoCount);
			else
				SaveVideoStaticCounterPlayerpref(staticInterIndex, Runtime.InterstitialStaticCount);
		}

		var adTypeToShow = AdType.IS;
		// The cast yields null for non-MoPub backends; ShowInterstitialImmediate calls this method
		// only for MoPub.
		var mopubNativeAdMediation = _baseAdMediation as MopubAdMediation;
		string counter = PlayerPrefs.GetString("VIDEO_STATIC_AD_COUNTER");
		// Parsing assumes the "index:count" format written by SaveVideoStaticCounterPlayerpref.
		int index = Convert.ToInt32(counter.Split(':')[0]);
		int count = Convert.ToInt32(counter.Split(':')[1]);

		Logger.Log(Logger.Type.FLOW, "Interstitial counter : " + counter);
		if (index == videoInterIndex)
		{
			Logger.Log(Logger.Type.FLOW, "Ad to show : VIDEO");
			if (mopubNativeAdMediation.VideoMopubInterstitialAd.IsAdLoaded && mopubNativeAdMediation.VideoMopubInterstitialAd.IsAdReadyToBeShown)
			{
				adTypeToShow = AdType.IS;
				count--;
				if (count == 0)
				{
					if (Runtime.InterstitialStaticCount > 0)
						SaveVideoStaticCounterPlayerpref(staticInterIndex, Runtime.InterstitialStaticCount);
					else
						SaveVideoStaticCounterPlayerpref(videoInterIndex, Runtime.InterstitialVideoCount);
				}
				else
					SaveVideoStaticCounterPlayerpref(videoInterIndex, count);

				Logger.Log(Logger.Type.FLOW, "Showing ad : VIDEO");
			}
			else
			{
				RequestInterstitial();

				adTypeToShow = AdType.RV_V1;
			}
		}
		else if (index == staticInterIndex)
		{
			adTypeToShow = AdType.RV_V1;
			count--;
			if (count <= 0)
			{
				if (Runtime.InterstitialVideoCount > 0)
					SaveVideoStaticCounterPlayerpref(videoInterIndex, Runtime.InterstitialVideoCount);
				else
					SaveVideoStaticCounterPlayerpref(staticInterIndex, Runtime.InterstitialStaticCount);
			}
			else
				SaveVideoStaticCounterPlayerpref(staticInterIndex, count);
		}
		return adTypeToShow;
	}

	void SaveVideoStaticCounterPlayerpref(int index, int count)
	{
		// PlayerPrefs.Save writes the rotation to disk at once instead of waiting for application
		// exit.
		PlayerPrefs.SetString("VIDEO_STATIC_AD_COUNTER", index + ":" + count);
		PlayerPrefs.Save();
	}

	void RewardedVideo_OnAdLoaded(string adUnitId)
	{
		Track.TrackCounter(_track_k, "w2e", "load", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

    void RewardedVideo_OnAdRequested(string adUnitId)
	{
		Track.TrackCounter(_track_k, "w2e", "request", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");

    }

    void RewardedVideo_OnAdLoadFailed(string adUnitId, string error)
	{
		Track.TrackCounter(_track_k, "w2e", "load_fail", GetScreen(), error, "", GetTrackOFromAdUnit(adUnitId), "", "");

        // Load failures retry after 10 s; play failures and closes retry after 3 s.
        CheckAndRequestRewardedVideo (10f);
    }

	void RewardedVideo_OnAdShown(string adUnitId)
	{
		Track.TrackCounter(_track_k, "w2e", "view", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
		GameEvents.RaiseOnRewardedVideoShown(adUnitId);

        AdjustEvents.FireAdEvent("d9r557", "w2e_view");
		GameEvents.RaiseOnW2eWatched();
		Logger.Log(Logger.Type.FLOW, "RV : AD SHOWN");
        FirebaseCrashlyticsManager.Log("Rewarded Ad Shown");
    }

	void RewardedVideo_OnAdFailedToPlay(string adUnitId, string error)
	{		
		Track.TrackCounter(_track_k, "w2e", "fail_to_play", "", GetScreen(), _track_g, GetInternetStatus(), "", "");

        // Besides tracking, the user sees a warning toaster before the 3 s retry.
        UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);

		CheckAndRequestRewardedVideo(3f);
	}

    /// <summary>
    /// The callback is nulled after its first call, so a repeated reward event grants nothing more.
    /// </summary>
    void RewardedVideo_OnReceivedReward(string adUnitId)
	{
        LocalSessionDataManager.W2ESeenCount++;
		if (rewardedVideoWatchSuccessful != null)
		{
			rewardedVideoWatchSuccessful();
			rewardedVideoWatchSuccessful = null;
		}

		Track.TrackCounter(_track_k, "w2e", "grant_approved", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
		AdjustEvents.CheckAndFireW2EEvent();
	}

    /// <summary>
    /// Nulls the callback without calling it, so the reward is delivered only if the reward event
    /// arrived before the close. Force-close events are raised, and a new request follows after 3
    /// s.
    /// </summary>
    void RewardedVideo_OnAdClosed(string adUnitId)
	{
		rewardedVideoWatchSuccessful = null;
		ChooseTileRackScreen.RaiseOnRewardedVideoForceClosed(true);
		W2ETileRackGameAccept.RaiseOnForceClose();

		Track.TrackCounter(_track_k, "w2e", "close", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
		CheckAndRequestRewardedVideo(3f);
    }

	void RewardedVideo_OnAdClicked(string adUnitId)
	{
		Track.TrackCounter(_track_k, "w2e", "click", GetScreen(), GetInternetStatus(), "", GetTrackOFromAdUnit(adUnitId), "", "");
    }

    void RewardedVideo_OnAdCompleted()
	{
		Track.TrackCounter(_track_k, "w2e", "video_completed", GetScreen(), GetInternetStatus(), "", "", "", "");
	}

	/// <summary>
	/// Invoke by method name; the IsInvoking check keeps a single pending request, so the first
	/// delay wins: a 10 s call while a 3 s request is pending is ignored.
	/// </summary>
	public void CheckAndRequestRewardedVideo(float delay = 3f)
	{
		if (!IsInvoking("RequestRewardedVideo")) Invoke("RequestRewardedVideo", delay);
    }

	/// <summary>
	/// Runs through Invoke, so its return value is discarded. Only MoPub sends a rewarded-only
	/// request; other backends return true without requesting, and below 2 turns nothing happens.
	/// </summary>
	bool RequestRewardedVideo()
	{
		if (isSdkInitialised == false)
			return false;

		if (Game.TotalTurnCount >= MIN_MOVES_TO_REQUEST_REWARDED)
		{
			if (_mediationType == MediationType.Mopub
				&& _baseAdMediation is MopubAdMediation mopubAdMediation)
			{
				mopubAdMediation.RequestAds(false, false, true);
			}
			else
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckAndShowRewardedVideo()
	{
		if (isSdkInitialised == false)
			return false;

		// Clearing the flag stops later interstitial events from granting the reward meant for
		// this rewarded video.
		showInterstitialAsRV = false;

		Track.TrackCounter (_track_k, "w2e", "view_request", GetScreen (), GetInternetStatus (), "", "", "", "");
		_baseAdMediation.ShowRewardedVideoAd(out var rewardedShown, out var rewardedVersionShown);
		
		return rewardedShown;
	}

    /// <summary>
    /// Screens 3 and 12 report "puzzle", 26 and 32 report "store", every other screen "main".
    /// </summary>
    string GetScreen()
	{
		string screen = "main";
		if (Util.CurScreen == 3 || Util.CurScreen == 12)
		{
			screen = "puzzle";
		}
		else if (Util.CurScreen == 26 || Util.CurScreen == 32)
		{
			screen = "store";
		}
		return screen;
	}

	string GetInternetStatus()
	{
		string network = "online";
		// Reports "offline" only when the internet check returns false.
		if(UIController.instance.CheckForInternet(false) == false)
        {
			network = "offline";
		}

		return network;
	}

    void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus)
        {
            Debug.LogError("Sdk status when app is paused: " + isSdkInitialised);
        }
        else
        {
            Debug.LogError("Sdk status when app is resumed: " + isSdkInitialised);
        }
    }

	/// <summary>
	/// Static and dereferences instance; when no rewarded video is ready it also schedules a
	/// re-request with the default 3 s delay.
	/// </summary>
	public static bool IsVideoAdLoaded()
	{
		var loaded = instance._baseAdMediation.CanShowRewardedVideoAd();
		if (!loaded)
		{
			instance.CheckAndRequestRewardedVideo();
		}
		return loaded;
	}

	public static bool IsAnyInterstitialLoaded()
	{
		return IsVideoInterstitialLoaded() || IsStaticInterstitialLoaded();
	}

	/// <summary>
	/// MoPub needs the video interstitial both loaded and ready; IronSource has one interstitial
	/// object, so the video and static checks return the same value.
	/// </summary>
	public static bool IsVideoInterstitialLoaded()
	{
		var baseAdMediation = instance._baseAdMediation;
		if (baseAdMediation is MopubAdMediation mopubNativeAdMediation)
		{
			if ((mopubNativeAdMediation.VideoMopubInterstitialAd.IsAdLoaded && mopubNativeAdMediation.VideoMopubInterstitialAd.IsAdReadyToBeShown))
			{
				return true;
			}
		}
		else if (baseAdMediation is IronSourceAdMediation ironSourceAdMediation)
		{
			return ironSourceAdMediation.IronSourceInterstitialAd.IsAdReadyToBeShown;
		}
		return false;
	}

	public static bool IsStaticInterstitialLoaded()
	{
		var baseAdMediation = instance._baseAdMediation;
		if (baseAdMediation is MopubAdMediation mopubNativeAdMediation)
		{
			if ((mopubNativeAdMediation.StaticMopubInterstitialAd.IsAdLoaded && mopubNativeAdMediation.StaticMopubInterstitialAd.IsAdReadyToBeShown))
			{
				return true;
			}
		}
		else if (baseAdMediation is IronSourceAdMediation ironSourceAdMediation)
		{
			return ironSourceAdMediation.IronSourceInterstitialAd.IsAdReadyToBeShown;
		}
		return false;
	}

	public void CheckAndRequestExpiredAds()
	{
        // Each call reaches the backend if the request gates pass.
        RequestInterstitial();
        RequestInterstitial();
		CheckAndRequestRewardedVideo();
	}

	private void UserConsentUpdated(bool consentGranted, string chosenReason = "")
	{
		// The backend is updated only after initialisation; native and tracking updates always
		// run.
		if (isSdkInitialised && _baseAdMediation != null)
		{
			_baseAdMediation.UpdateConsent(consentGranted);
		}
		SendConsentToNativePlatform(consentGranted);
		SendMopubConsentTracking(consentGranted);
		Debug.LogWarning("CONSENT : " + consentGranted);
		Debug.LogWarning(consentGranted ? "CONSENT : Granting Consent" : "CONSENT : Revoking Consent");

		if (_baseAdMediation is MopubAdMediation)
		{
			Debug.LogWarning("CONSENT : " + global::MoPub.CurrentConsentStatus);
		}
	}

	private void SendConsentToNativePlatform(bool consentGranted)
    {
        // Calls a static Java method through JNI; the using block disposes the AndroidJavaClass
        // handle.
        using(AndroidJavaClass gamespecificClass = new AndroidJavaClass("in.obsario.GameSpecific"))
        {
            gamespecificClass.CallStatic("UpdateAdNetworkConsentStatus", consentGranted);
        }
    }

	/// <summary>
	/// Users less than one whole day past install count as "new_user"; an empty or zero install
	/// timestamp falls back to now, which also yields "new_user".
	/// </summary>
	private void SendMopubConsentTracking(bool consentGranted)
	{
		long appInstallTs = 0;
		if (!string.IsNullOrEmpty(Game.Created))
		{
			appInstallTs = Convert.ToInt64(Game.Created);
		}
		long curTs = PSUtil.GetCurrentTimestamp();

		if (appInstallTs == 0)
		{
			appInstallTs = curTs;
		}

		var track_f = "old_user";
		// Whole days since install: 30 hours gives floor(1.25) = 1, so "old_user".
		int tsDifference = (int)Mathf.Floor(((curTs - appInstallTs) / ((float)(PSDateTime.SECONDS_IN_DAY))));
		if (tsDifference == 0)
		{
			track_f = "new_user";
		}

		if (_baseAdMediation is MopubAdMediation)
		{
			Track.TrackCounter("mopub_consent", track_f, consentGranted.ToString());
		}
		else
		{
			Track.TrackCounter("ironsource_consent", track_f, consentGranted.ToString());
		}
	}

	/// <summary>
	/// An empty stored status counts as consented when the current privacy policy is accepted or
	/// acceptance is not required; otherwise only the exact "Consented" string grants consent.
	/// </summary>
	private void CheckAndSetConsent()
	{
		bool consentGranted = false;
		var consentStatus = UserWrapper.ConsentStatus;

		if (string.IsNullOrEmpty(consentStatus) && (Library.PrivacyPolicy.IsCurrentPrivacyAccepted() || !Library.PrivacyPolicy.IsPrivacyAcceptanceRequired()))
		{
			consentStatus = UserWrapper.UserConsentStatus.Consented.ToString();
		}

		if (UserWrapper.UserConsentStatus.Consented.ToString().Equals(consentStatus))
		{
			consentGranted = true;
		}

		UserConsentUpdated(consentGranted);
	}

	/// <summary>
	/// Runs on the backend's initialised event: consent is applied first, then separate banner and
	/// interstitial requests, each gated by its show check rather than the request threshold.
	/// </summary>
	void OnSdkInitialized()
	{
		CheckAndSetConsent();

		if (CanShowBannerAd())
		{
			_baseAdMediation.RequestAds(true, false, false);
		}

		if (CanShowInterstitialAd())
		{
			_baseAdMediation.RequestAds(false, true, false);
		}
	}

}
