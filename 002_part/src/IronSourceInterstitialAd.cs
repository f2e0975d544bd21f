/*
 * Manages one IronSource interstitial. RequestInterstitial starts a delayed load coroutine guarded
 * by the fetch and load flags; SDK callbacks update those flags and stamp the load time; ShowAd
 * either shows a loaded ad or requests one. After a close or a load failure a new request starts
 * at once, so a fresh interstitial is always being prepared. Readiness is read from the SDK on
 * each access.
 */
using System;
using System.Collections;
using UnityEngine;

#region Interstitials

public class IronSourceInterstitialAd : AdUnit
{
	#region EventHandlers
	public Action<string> OnInterstitialRequested;
	public Action<string> OnInterstitialLoaded;
	public Action<string> OnInterstitialShown;
	public Action<string> OnInterstitialAdLoadFailed;
	public Action<string> OnInterstitialDismissed;
	public Action<string> OnInterstitialClicked;
	public Action<string> OnInterstitialAdShowFailed;
	public Action<string> OnInterstitialAdOpened;

	#endregion

	#region PublicProperties
	/// <summary>
	/// Queried live from the SDK on each access rather than taken from the base field.
	/// </summary>
	public override bool IsAdReadyToBeShown => IronSource.Agent.isInterstitialReady();

	#endregion

	#region PublicAPI

	public override void InitAdHandlers()
	{
		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
		IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
	}

	#region PrivateMethods

	/// <summary>
	/// Resets the flags and immediately queues the next load, so a new ad is prepared for the next
	/// show.
	/// </summary>
	private void InterstitialAdClosedEvent()
	{
		if (OnInterstitialDismissed != null)
		{
			OnInterstitialDismissed.Invoke("");
		}
		IsAdInView = false;
		IsAdFetchInProgress = false;
		IsAdLoaded = false;
		RequestInterstitial();
	}

	private void InterstitialAdOpenedEvent()
	{
		IsAdInView = true;
		if (OnInterstitialAdOpened != null)
		{
			OnInterstitialAdOpened.Invoke("");
		}
	}

	private void InterstitialAdClickedEvent()
	{
		if (OnInterstitialClicked != null)
		{
			OnInterstitialClicked.Invoke("");
		}
	}

	private void InterstitialAdShowFailedEvent(IronSourceError obj)
	{
		if (OnInterstitialAdShowFailed != null)
		{
			OnInterstitialAdShowFailed.Invoke(obj.ToString());
		}
	}

	private void InterstitialAdShowSucceededEvent()
	{
		if (OnInterstitialShown != null)
		{
			OnInterstitialShown.Invoke("");
		}
		IsAdInView = true;
	}

	/// <summary>
	/// Retries after every failure. The request delay passed to InitAdUnit, 10 seconds from the
	/// mediation class, spaces the attempts out.
	/// </summary>
	private void InterstitialAdLoadFailedEvent(IronSourceError obj)
	{
		IsAdFetchInProgress = false;
		IsAdLoaded = false;
		if (OnInterstitialAdLoadFailed != null)
		{
			OnInterstitialAdLoadFailed.Invoke(obj.ToString());
		}
		RequestInterstitial();
	}

	/// <summary>
	/// The timestamp drives IsAdExpired. For example, an ad loaded at 1000 with a 3600-second
	/// window makes LoadAdAfterDelay skip requests until 4600.
	/// </summary>
	private void InterstitialAdReadyEvent()
	{
		if (OnInterstitialLoaded != null)
		{
			OnInterstitialLoaded.Invoke("");
		}
		IsAdLoaded = true;
		IsAdFetchInProgress = false;
		ADLoadTime = AdUtils.GetCurrentTimestamp();
	}
	#endregion

	public override IEnumerator LoadAdAfterDelay()
    {
        // && binds tighter than ||, so this reads IsAdFetchInProgress || (IsAdLoaded &&
        // !IsAdExpired()): skip while a fetch is running or while a loaded ad is still fresh.
        if (IsAdFetchInProgress || IsAdLoaded && !IsAdExpired())
        {
            yield break;
        }
        // Set before the wait, so requests arriving during the delay see a fetch in progress and
        // return without starting another.
        IsAdFetchInProgress = true;
        yield return new WaitForSeconds(ADRequestDelay);
		if (OnInterstitialRequested != null)
		{
			OnInterstitialRequested.Invoke(ID);
		}
        IronSource.Agent.loadInterstitial();
    }

	public void RequestInterstitial()
	{
		StartCoroutine(LoadAdAfterDelay());
	}

	public override void ShowAd()
	{
		ShowInterstitial();
	}

    #endregion

    #region PrivateMethods

    private void ShowInterstitial()
	{
		// Requires both the local loaded flag and the SDK's readiness; otherwise it requests a
		// load instead of showing.
		if (IsAdLoaded && IsAdReadyToBeShown)
		{
			IronSource.Agent.showInterstitial();
		}
		else
		{
			RequestInterstitial();
		}
	}

	#endregion
}
#endregion
