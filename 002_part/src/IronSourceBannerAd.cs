/*
 * Wraps the IronSource banner as an AdUnit. It stores the screen position, subscribes to the SDK's
 * static banner events, and turns them into its own Action fields for the mediation class.
 * IsAdLoaded and IsAdInView decide whether ShowAd loads, redisplays or does nothing. A successful
 * load marks the banner both loaded and in view. HideAd clears the view flag, and DestroyBanner
 * clears the fetch, load and view flags so the next ShowAd loads afresh.
 */
using System;
using UnityEngine;

#region IronSourceBanner

public class IronSourceBannerAd : AdUnit
{
	#region EventHandlers

	public Action<string> OnAdLoadedEvent;
	public Action<string> OnAdFailedEvent;
	public Action<string> OnAdClickedEvent;
	public Action OnAdScreenPresented;
	public Action OnAdScreenDismissed;
	public Action OnAdLeftApplication;
	public Action<string> OnAdShownEvent;

	#endregion
	#region PublicProperties

    private IronSourceBannerPosition _adPosition;
	public IronSourceBannerPosition ADPosition { get => _adPosition; set => _adPosition = value; }

	#endregion
    #region PublicAPI

	public void InitBannerAdUnit(string id, AdType adType, float adRequestDelay, IronSourceBannerPosition adPosition)
	{
        // The base call leaves the expiry interval at its default of 0.
        base.InitAdUnit(id, adType, adRequestDelay);
        ADPosition = adPosition;
	}

	public override void InitAdHandlers()
	{
		IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
		IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
		IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
		IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
		IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
		IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
	}

	#region PrivateMethods

	private void BannerAdLeftApplicationEvent()
	{
		if (OnAdLeftApplication != null)
		{
			OnAdLeftApplication.Invoke();
		}
	}

	private void BannerAdScreenDismissedEvent()
	{
		if (OnAdScreenDismissed != null)
		{
			OnAdScreenDismissed.Invoke();
		}
	}

	private void BannerAdScreenPresentedEvent()
	{
		if (OnAdScreenPresented != null)
		{
			OnAdScreenPresented.Invoke();
		}
	}

	private void BannerAdClickedEvent()
	{
		if (OnAdClickedEvent != null)
		{
			OnAdClickedEvent.Invoke("");
		}
	}

	/// <summary>
	/// Passes the error's text to listeners, then marks the banner as not loaded so the next ShowAd
	/// requests a new load.
	/// </summary>
	private void BannerAdLoadFailedEvent(IronSourceError obj)
	{
		if (OnAdFailedEvent != null)
		{
			OnAdFailedEvent.Invoke(obj.ToString());
		}
		IsAdLoaded = false;
	}

	/// <summary>
	/// The loaded event also sets IsAdInView, so ShowAd does nothing until HideAd clears it.
	/// </summary>
	private void BannerAdLoadedEvent()
	{
		if (OnAdLoadedEvent != null)
		{
			OnAdLoadedEvent.Invoke("");
		}
		IsAdLoaded = true;
		IsAdInView = true;
	}
	#endregion

	#endregion

	public override void HideAd()
	{
		if (IsAdInView)
		{
			IronSource.Agent.hideBanner();
			IsAdInView = false;
		}
	}

	public void DestroyBanner()
	{
		IronSource.Agent.destroyBanner();
		IsAdInView = false;
		IsAdFetchInProgress = false;
		IsAdLoaded = false;
	}

	/// <summary>
	/// There are three cases. Neither loaded nor in view: request a smart-size banner at
	/// ADPosition. Loaded but hidden: redisplay it and raise OnAdShownEvent. In view: do nothing.
	/// IsAdFetchInProgress is not consulted, so each call before the loaded event issues another
	/// loadBanner.
	/// </summary>
	public override void ShowAd()
	{

		if (!IsAdLoaded && !IsAdInView)
		{
			IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, ADPosition);
		}
		else if (!IsAdInView)
		{
			IronSource.Agent.displayBanner();
			IsAdInView = true;
			if (OnAdShownEvent != null)
			{
				OnAdShownEvent.Invoke("");
			}
		}
	}

}

#endregion
