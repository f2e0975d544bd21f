// Stand-in for the ironSource mediation SDK (IronSource, IronSourceEvents and their data types).
// No ads are fetched or drawn: each request raises the SDK events that a real load or show would,
// at once (a banner's load in a frame to come), so the game's ad units see the same sequence of callbacks.
using System;
using System.Collections.Generic;

public static class IronSourceAdUnits
{
	public const string REWARDED_VIDEO = "rewardedvideo";
	public const string INTERSTITIAL = "interstitial";
	public const string BANNER = "banner";
}

public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }

public class IronSourceBannerSize
{
	public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize("SMART");
	private readonly string _description;
	private IronSourceBannerSize(string description) { _description = description; }
	public override string ToString() { return _description; }
}

public class IronSourceError
{
	private readonly int _code;
	private readonly string _description;
	public IronSourceError(int code, string description) { _code = code; _description = description; }
	public override string ToString() { return _code + " : " + _description; }
}

public class IronSourcePlacement
{
	private readonly string _placementName;
	private readonly string _rewardName;
	private readonly int _rewardAmount;
	public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
	{
		_placementName = placementName;
		_rewardName = rewardName;
		_rewardAmount = rewardAmount;
	}
	public override string ToString() { return _placementName + " : " + _rewardName + " : " + _rewardAmount; }
}

public class IronSourceImpressionData
{
	public string instanceId;
	public string instanceName;
	public string segmentName;
	public string adNetwork;
	public string auctionId;
	public string encryptedCPM;
	public double? revenue;
}

public static class IronSourceEvents
{
	public static event Action<IronSourceImpressionData> onImpressionSuccessEvent;
	public static event Action onBannerAdLoadedEvent;
	public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
	public static event Action onBannerAdClickedEvent;
	public static event Action onBannerAdScreenPresentedEvent;
	public static event Action onBannerAdScreenDismissedEvent;
	public static event Action onBannerAdLeftApplicationEvent;
	public static event Action onInterstitialAdReadyEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action onInterstitialAdShowSucceededEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdClickedEvent;
	public static event Action onInterstitialAdOpenedEvent;
	public static event Action onInterstitialAdClosedEvent;
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdLoadFailedEvent;

	// The SDK lives as long as the app: a new frame loop (a test's) starts it afresh.
	static IronSourceEvents() { UnityEngine.FrameLoop.OnReset += Clear; }

	static void Clear()
	{
		onImpressionSuccessEvent = null;
		onBannerAdLoadedEvent = null;
		onBannerAdLoadFailedEvent = null;
		onBannerAdClickedEvent = null;
		onBannerAdScreenPresentedEvent = null;
		onBannerAdScreenDismissedEvent = null;
		onBannerAdLeftApplicationEvent = null;
		onInterstitialAdReadyEvent = null;
		onInterstitialAdLoadFailedEvent = null;
		onInterstitialAdShowSucceededEvent = null;
		onInterstitialAdShowFailedEvent = null;
		onInterstitialAdClickedEvent = null;
		onInterstitialAdOpenedEvent = null;
		onInterstitialAdClosedEvent = null;
		onRewardedVideoAdOpenedEvent = null;
		onRewardedVideoAdClickedEvent = null;
		onRewardedVideoAdClosedEvent = null;
		onRewardedVideoAvailabilityChangedEvent = null;
		onRewardedVideoAdStartedEvent = null;
		onRewardedVideoAdEndedEvent = null;
		onRewardedVideoAdRewardedEvent = null;
		onRewardedVideoAdShowFailedEvent = null;
		onRewardedVideoAdLoadFailedEvent = null;
		IronSource.ResetAgent();
	}

	internal static void BannerLoaded() { onBannerAdLoadedEvent?.Invoke(); }
	internal static void BannerLoadFailed(IronSourceError error) { onBannerAdLoadFailedEvent?.Invoke(error); }

	internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
	internal static void InterstitialLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }

	internal static void InterstitialShown(IronSourceImpressionData impression)
	{
		onInterstitialAdOpenedEvent?.Invoke();
		onInterstitialAdShowSucceededEvent?.Invoke();
		onImpressionSuccessEvent?.Invoke(impression);
		onInterstitialAdClosedEvent?.Invoke();
	}

	internal static void InterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }

	internal static void RewardedAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }

	internal static void RewardedShown(IronSourcePlacement placement, IronSourceImpressionData impression)
	{
		onRewardedVideoAdOpenedEvent?.Invoke();
		onRewardedVideoAdStartedEvent?.Invoke();
		onImpressionSuccessEvent?.Invoke(impression);
		onRewardedVideoAdEndedEvent?.Invoke();
		// In this stub the rewarded callback always comes before the closed one. In the SDK these
		// two can arrive in either order, so a reward may be granted after the ad has closed.
		onRewardedVideoAdRewardedEvent?.Invoke(placement);
		onRewardedVideoAdClosedEvent?.Invoke();
	}

	internal static void RewardedShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
}

/// <summary>
/// The SDK's agent. Ad units become available only for the formats that init named; a load of a
/// format that was never initialised fails, as the SDK's does.
/// </summary>
public class IronSource
{
	private const string NETWORK = "ironSource";
	private static IronSource _agent;
	public static IronSource Agent => _agent ?? (_agent = new IronSource());
	internal static void ResetAgent() { _agent = null; }

	private readonly HashSet<string> _initialisedUnits = new HashSet<string>();
	private string _appKey;
	private bool _interstitialReady;
	private bool _rewardedAvailable;
	private bool _bannerLoaded;
	private bool _bannerVisible;
	private int _impressions;

	public void init(string appKey, string adUnit)
	{
		_appKey = appKey;
		_initialisedUnits.Add(adUnit);
		Console.WriteLine("[IronSource] init " + adUnit);
		if (adUnit == IronSourceAdUnits.REWARDED_VIDEO && !_rewardedAvailable)
		{
			// Rewarded videos are fetched by the SDK itself once their unit is initialised.
			_rewardedAvailable = true;
			IronSourceEvents.RewardedAvailabilityChanged(true);
		}
	}

	/// <summary>
	/// The stub only logs this call. The SDK uses it to follow the app's pause and resume.
	/// </summary>
	public void onApplicationPause(bool isPaused) { Console.WriteLine("[IronSource] pause " + isPaused); }

	public void validateIntegration() { Console.WriteLine("[IronSource] integration: app key " + (string.IsNullOrEmpty(_appKey) ? "missing" : "set")); }

	public void setAdaptersDebug(bool enabled) { Console.WriteLine("[IronSource] adapters debug " + enabled); }

	/// <summary>
	/// The stub only logs the consent. The SDK passes it on to the mediated ad networks.
	/// </summary>
	public void setConsent(bool consent) { Console.WriteLine("[IronSource] consent " + consent); }

	public void setMetaData(string key, string value) { Console.WriteLine("[IronSource] meta data " + key + " = " + value); }

	public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
	{
		if (!_initialisedUnits.Contains(IronSourceAdUnits.BANNER))
		{
			IronSourceEvents.BannerLoadFailed(new IronSourceError(508, "banner not initialised"));
			return;
		}
		Console.WriteLine("[IronSource] banner " + size + " at " + position);
		_bannerLoaded = true;
		_bannerVisible = true;
		// The loaded banner's callback comes from the SDK after the call, in a frame to come.
		UnityEngine.FrameLoop.Post(IronSourceEvents.BannerLoaded);
	}

	public void displayBanner() { _bannerVisible = _bannerLoaded; }

	public void hideBanner() { _bannerVisible = false; }

	public void destroyBanner() { _bannerLoaded = false; _bannerVisible = false; }

	public void loadInterstitial()
	{
		if (!_initialisedUnits.Contains(IronSourceAdUnits.INTERSTITIAL))
		{
			IronSourceEvents.InterstitialLoadFailed(new IronSourceError(510, "interstitial not initialised"));
			return;
		}
		_interstitialReady = true;
		IronSourceEvents.InterstitialReady();
	}

	public bool isInterstitialReady() { return _interstitialReady; }

	public void showInterstitial()
	{
		if (!_interstitialReady)
		{
			IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "no interstitial loaded"));
			return;
		}
		_interstitialReady = false;
		IronSourceEvents.InterstitialShown(Impression(IronSourceAdUnits.INTERSTITIAL));
	}

	public bool isRewardedVideoAvailable() { return _rewardedAvailable; }

	public void showRewardedVideo()
	{
		if (!_rewardedAvailable)
		{
			IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "no rewarded video available"));
			return;
		}
		_rewardedAvailable = false;
		IronSourceEvents.RewardedAvailabilityChanged(false);
		IronSourceEvents.RewardedShown(new IronSourcePlacement("DefaultRewardedVideo", "Virtual Item", 1), Impression(IronSourceAdUnits.REWARDED_VIDEO));
		// The SDK fetches the next video after one is watched.
		_rewardedAvailable = true;
		IronSourceEvents.RewardedAvailabilityChanged(true);
	}

	private IronSourceImpressionData Impression(string adUnit)
	{
		_impressions++;
		// revenue and encryptedCPM are always left null here. The SDK fills them from the auction
		// that served the ad.
		return new IronSourceImpressionData
		{
			instanceId = "0",
			instanceName = adUnit,
			segmentName = "",
			adNetwork = NETWORK,
			auctionId = _appKey + "-" + _impressions,
		};
	}
}
