/*
 * Chooses which carousel pages to show, either a Christmas theme banner, a subscription panel, or
 * both, and sets their sort order. Init decides visibility, page indicators and whether the
 * carousel itself stays active, then calls SetPriority. A hide-banner game event can later remove
 * the Christmas page, but nothing here shows it again.
 */
using UnityEngine;
using WELREREN;
using DG.Tweening;

public class StoreCarousel : MonoBehaviour
{
    [SerializeField]
    private ScrollElement subscriptionPage;
    [SerializeField]
    private ScrollElement christmasThemePage;
    [SerializeField]
    private GameObject indicators;

    private void Awake()
    {
        GameEvents.OnHideXmasBanner += CheckAndShowChristmasBanner;
    }

    public void Init()
    {
        // This repeats the ShowChristmasBannerReq check and, when the banner is shown, records
        // that it has been seen.
        if (Experiments.ChristmasTheme == 1 && !LocalSessionDataManager.IsChristmasThemePurchased() && Runtime.ShowChristmasBannerInStoreScreen)
        {
            christmasThemePage.gameObject.SetActive(true);
            christmasThemePage.transform.GetChild(0).GetComponent<ChristmasThemeBanner>().init();
            LocalSessionDataManager.StoreXmasBannerSeen = true;
        }
        else
        {
            christmasThemePage.gameObject.SetActive(false);
        }

        if (!Subscriptions.IsSubscriptionActive())
        {
            subscriptionPage.gameObject.SetActive(true);
            subscriptionPage.transform.GetChild(0).GetComponent<SubscriptionPanel>().init();
        }else
        {
            subscriptionPage.gameObject.SetActive(false);
        }

        // Indicators are reset first so they only appear when both pages are visible.
        indicators.SetActive(false);
        if (subscriptionPage.gameObject.activeSelf && christmasThemePage.gameObject.activeSelf)
        {
            indicators.SetActive(true);
        }

        // With neither page visible the carousel disables itself, and StoreScreenV3 then uses the
        // scroll offsets for a store without a carousel.
        if (!subscriptionPage.gameObject.activeSelf && !christmasThemePage.gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }

        SetPriority();
    }

    public void SetPriority(bool fromProfile = false)
    { 
        long timeStampNow = Game.ServerTime;

        // The Christmas page gets order 1 while the experiment is on and server time is before
        // Runtime.ChristmasThemeFirstJan, or whenever the store is opened from the profile.
        // Otherwise the subscription page gets order 1.
        if ((Experiments.ChristmasTheme == 1 && timeStampNow < Runtime.ChristmasThemeFirstJan) || fromProfile)
        {
            christmasThemePage.elementSortOrder = 1;
            subscriptionPage.elementSortOrder = 2;
        }
        else
        {
            christmasThemePage.elementSortOrder = 2;
            subscriptionPage.elementSortOrder = 1;
        }
    }

    private void CheckAndShowChristmasBanner()
    {
        // This only hides the page, so indicators go off even if the subscription page remains.
        if(!ShowChristmasBannerReq())
        {
            christmasThemePage.gameObject.SetActive(false);
            indicators.SetActive(false);
        }        
    }

    public static bool ShowChristmasBannerReq()
    {
        if (Experiments.ChristmasTheme == 1 && !LocalSessionDataManager.IsChristmasThemePurchased() && Runtime.ShowChristmasBannerInStoreScreen)
        {
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        GameEvents.OnHideXmasBanner -= CheckAndShowChristmasBanner;
    }
}
