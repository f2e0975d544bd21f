/*
 * Gates the interstitial and game-board banner ads through a single instance created on first
 * access. CheckAndShowInterstitial stops for subscribers or ad-free days, requests an interstitial
 * shortly before the turn unlock, and shows one only when both the unlock rule and the turn
 * cooldown pass. A successful show resets the mini-game turn counter.
 */
using UnityEngine;

public class WSAdsManager
{
    private static WSAdsManager instance;

    public static WSAdsManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new WSAdsManager();
            }

            return instance;
        }
    }

    public bool CheckAndShowInterstitial()
    {
        bool result = false;

        if (Subscriptions.IsSubscriptionActive() || Game.AreAdFreeDaysOngoing())
        {
            return false;
        }

        // Requests begin once total turns exceed the unlock count minus 5, which is before
        // CanShowInterstitialAd allows a show. With an unlock count of 20, requests start at turn
        // 16 and showing at turn 21.
        if (Game.TotalTurnCount > Runtime.UnlockTurnCountInterstitial-5 && Experiments.AdsInterstitial != 0)
        {
            AdNetwork.instance.RequestInterstitial();
        }

        if (!CanShowInterstitialAd())
        {
            return false;
        }
        if (RequirementsForAdsSatisfied())
        {
            result = AdNetwork.instance.ShowInterstitialImmediate();
            if(result)
            {
                UpdateParametersPostAdShown();
            }
            else
            {
                Debug.LogError("WSAdManager : Interstitial Not Shown");
            }
        }

        return result;
    }

    private bool RequirementsForAdsSatisfied()
    {
        // Mini-game turns are weighted by the multiplier and added to main-game turns. For
        // example, 3 × 2 + 1 = 7 is still under a cooldown of 8, so no ad is shown.
        var result = WordStrikeManager.Instance.TurnCountSinceLastAd * Runtime.MiniGameInterstitialCooldownMultiplier + Game.TurnCountSinceLastAd < LocalSessionDataManager.GetInterstitialTurnCooldown();
        return !result;
    }

    private void UpdateParametersPostAdShown()
    {
        WordStrikeManager.Instance.TurnCountSinceLastAd = 0;
    }

    private bool CanShowInterstitialAd()
    {
        if(Game.TotalTurnCount <= Runtime.UnlockTurnCountInterstitial || Experiments.AdsInterstitial == 0)
        {
            return false;
        }

        return true;
    }

    public static bool CanShowBannerAdOnWordStrikeGameBoard()
    {
        bool result = false;
        if (Experiments.AdsBannerGameboard != 0 && Screen.currentResolution.height > 1280 && Screen.currentResolution.width >= 720)
        {
            float screenScale = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;
            // A ratio below 0.56 means the screen is taller than 9:16 (0.5625); 1080 × 2340 gives
            // about 0.46 and passes.
            if (screenScale < 0.56)
            {
                result = true;
            }
        }

        result = result && Game.TotalTurnCount > Runtime.UnlockTurnCountBanner && !Subscriptions.IsSubscriptionActive() && !Game.AreAdFreeDaysOngoing();
        return result;
    }
}
