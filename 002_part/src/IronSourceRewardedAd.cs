/*
 * Wraps IronSource rewarded video as an AdUnit that only shows ads and relays events. It issues no
 * load call and relies on the SDK's availability query and availability-changed event.
 * InitAdHandlers subscribes to the SDK's static rewarded events. Each handler forwards to the
 * matching Action field, converting placement and error objects to strings with ToString. ShowAd
 * shows a video only when one is available and marks it in view until the closed event.
 */
using System;
using UnityEngine;

public class IronSourceRewardedAd : AdUnit
{
	#region EventHandlers

	public Action<string> OnRewardedVideoShown;
	public Action<string> OnRewardedVideoClicked;
	public Action OnRewardedVideoAdOpened;
	public Action<bool> OnRewardedVideoAvailabilityChanged;
	public Action OnRewardedVideoAdEnded;
	public Action<string> OnRewardedVideoAdRewarded;
	public Action<string> OnRewardedVideoAdShowFailed;
	public Action<string> OnRewardedVideoAdLoadFailed;
	public Action<string> OnRewardedVideoClosedEvent;
	public Action OnRewardedVideoAdStarted;

	#endregion

	/// <summary>
	/// Reads availability from the SDK on every access, so the answer can change between
	/// CanShowRewardedVideoAd and ShowAd.
	/// </summary>
	public override bool IsAdReadyToBeShown => IronSource.Agent.isRewardedVideoAvailable();
	/// <summary>
	/// Each call adds another set of subscriptions to the static SDK events, so it must run once,
	/// or every handler would fire repeatedly.
	/// </summary>
	public override void InitAdHandlers()
	{
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onRewardedVideoAdLoadFailedEvent += RewardedVideoAdLoadFailedEvent;
	}


	private void RewardedVideoAdShowFailedEvent(IronSourceError obj)
	{
		if (OnRewardedVideoAdShowFailed != null)
		{
			OnRewardedVideoAdShowFailed.Invoke(obj.ToString());
		}
	}

	private void RewardedVideoAdLoadFailedEvent(IronSourceError obj)
	{
		if (OnRewardedVideoAdLoadFailed != null)
		{
			OnRewardedVideoAdLoadFailed.Invoke(obj.ToString());
		}
	}

	/// <summary>
	/// The placement object is converted with ToString, so listeners receive its text rather than
	/// its fields.
	/// </summary>
	private void RewardedVideoAdRewardedEvent(IronSourcePlacement obj)
	{
		if (OnRewardedVideoAdRewarded != null)
		{
			OnRewardedVideoAdRewarded.Invoke(obj.ToString());
		}
	}

	private void RewardedVideoAdEndedEvent()
	{
		if (OnRewardedVideoAdEnded != null)
		{
			OnRewardedVideoAdEnded.Invoke();
		}
	}

	private void RewardedVideoAdStartedEvent()
	{
		if (OnRewardedVideoAdStarted != null)
		{
			OnRewardedVideoAdStarted.Invoke();
		}
	}

	private void RewardedVideoAvailabilityChangedEvent(bool obj)
	{
		if (OnRewardedVideoAvailabilityChanged != null)
		{
			OnRewardedVideoAvailabilityChanged.Invoke(obj);
		}
	}

	/// <summary>
	/// Only the close event clears IsAdInView; the ended and show-failed events leave it set.
	/// </summary>
	private void RewardedVideoAdClosedEvent()
	{
		if (OnRewardedVideoClosedEvent != null)
		{
			OnRewardedVideoClosedEvent.Invoke("");
		}
		IsAdInView = false;
	}

	private void RewardedVideoAdClickedEvent(IronSourcePlacement obj)
	{
		if (OnRewardedVideoClicked != null)
		{
			OnRewardedVideoClicked.Invoke(obj.ToString());
		}
	}

	private void RewardedVideoAdOpenedEvent()
	{
		if (OnRewardedVideoAdOpened != null)
		{
			OnRewardedVideoAdOpened.Invoke();
		}
	}

	public override void ShowAd()
	{
		ShowRewarded();
	}

	/// <summary>
	/// Does nothing when no video is available, with no request and no callback. The mediation
	/// class checks availability before calling this.
	/// </summary>
	private void ShowRewarded()
	{
		if (IsAdReadyToBeShown)
		{
			IronSource.Agent.showRewardedVideo();
			IsAdInView = true;
		}
	}
}
