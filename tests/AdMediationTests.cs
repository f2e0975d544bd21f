/*
 * Drives the ad mediation component through its SDK start and checks the order of its callbacks.
 * StartMediation configures and initialises a fresh instance that records into a shared list. Each
 * test then advances frames with FrameLoop before showing an ad.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AdMediationTests : GameTest
{
	/// <summary>
	/// Config is set before InitialiseSDK, and the initialised handler is attached before the call,
	/// so its entry is always first in the list.
	/// </summary>
	private IronSourceAdMediation StartMediation(List<string> seen)
	{
		var mediation = new GameObject("AdNetwork").AddComponent<IronSourceAdMediation>();
		mediation.SetupConfig("staging", new IronSourceConfig { appKey = "key", _bannerAdPosition = "top" });
		mediation.OnSdkInitialised += () => seen.Add("initialised");
		mediation.InitialiseSDK();
		return mediation;
	}

	[Fact]
	public void InterstitialLoadsAfterItsDelayThenShows()
	{
		var seen = new List<string>();
		var mediation = StartMediation(seen);
		mediation.OnInterstitialLoaded += unit => seen.Add("loaded");
		mediation.OnInterstitialShown += unit => seen.Add("shown");
		mediation.OnInterstitialDismissed += unit => seen.Add("dismissed");

		mediation.RequestInterstitalAd();
		// After 300 frames the interstitial has still not loaded. After 360 more it has, so
		// showing it gives the list initialised, loaded, shown, dismissed.
		FrameLoop.Run(60 * 5);
		Assert.DoesNotContain("loaded", seen);
		FrameLoop.Run(60 * 6);
		mediation.ShowInterstitialAd(out bool shown);

		Assert.True(shown);
		Assert.Equal(new[] { "initialised", "loaded", "shown", "dismissed" }, seen);
	}

	[Fact]
	public void RewardedVideoPassesRewardAndImpressionToCallbacks()
	{
		var seen = new List<string>();
		var mediation = StartMediation(seen);
		FrameLoop.RunFrame();
		string reward = null, network = null;
		mediation.OnRewardedVideoAdRewarded += placement => reward = placement;
		mediation.OnSuccessfulAdImpressionTracked += (name, unit, instance, segment, adNetwork, auction, ecpm) => network = adNetwork;

		Assert.True(mediation.CanShowRewardedVideoAd());
		mediation.ShowRewardedVideoAd(out bool shown, out bool backfill);

		Assert.True(shown);
		Assert.False(backfill);
		Assert.Contains("Virtual Item", reward);
		Assert.Equal("ironSource", network);
	}
}
