/*
 * Fills a Christmas-theme promotion banner and handles its click, choosing one of three offers by
 * comparing server time with timestamps from Runtime. Before the free window, and again after the
 * free window until the first-January timestamp, it shows the coin price offer. Inside the free
 * window, while the free theme is still unclaimed, it shows the free claim offer. In every other
 * case it shows the general new-theme offer. BannerClicked repeats the same time checks, so the
 * action always matches the text that init displayed. init runs on the static OnUpdateXmasBanner
 * event, which each live banner subscribes to in Awake and leaves in OnDestroy.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class ChristmasThemeBanner : MonoBehaviour
{
    public WELRERENText desc;
    public WELRERENText subtitle;
    public WELRERENText buttonText;
    /// <summary>
    /// Analytics context taken from the screen that was on top when init last ran; it stays empty
    /// until then.
    /// </summary>
    private string track_g = string.Empty;

    private const string SUBTITLE_TEXT_1 = "Wish you a Merry Christmas";
    private const string DESC_TEXT_1 = "Get the exclusive Christmas theme at";

    private const string DESC_TEXT_2 = "Claim your Christmas Gift!";
    private const string SUBTITLE_TEXT_2 = "Get your Christmas Theme free for a few days!";
    private const string BUTTON_TEXT_2 = "   Claim Now!";


    private const string SUBTITLE_TEXT_3 = "Get new themes";
    private const string DESC_TEXT_3 = "All new exclusive Christmas theme";

    public static System.Action OnUpdateXmasBanner;
    public static void RaiseOnUpdateXmasBanner()
    {
        OnUpdateXmasBanner?.Invoke();
    }

    private void Awake()
    {
        OnUpdateXmasBanner += init;
    }



    public void init()
    {       
        long current = Game.ServerTime;
        // Example: with a free window from 100 to 200 and a first-January timestamp of 300, a
        // server time of 50 or 250 matches this branch, and 150 matches the next one unless the
        // free theme is already claimed.
        if (current < Runtime.ChristmasThemeFreeStartTime || (current >= Runtime.ChristmasThemeFreeEndTime && current < Runtime.ChristmasThemeFirstJan))
        {
            //Pre free perios message display
            subtitle.text = SUBTITLE_TEXT_1;
            desc.text     = DESC_TEXT_1;
            buttonText.text = Runtime.ChristmasThemeCoinCount.ToString();
            // The button text's first child is shown alongside the coin price and is hidden for
            // the free claim.
            buttonText.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if(current < Runtime.ChristmasThemeFreeEndTime && current >= Runtime.ChristmasThemeFreeStartTime && !LocalSessionDataManager.ChristmasThemeFreeClaimed)
        {
            //Free time and user didnt get free overall it might be before spin or after spin
            subtitle.text   = SUBTITLE_TEXT_2;
            desc.text       = DESC_TEXT_2;
            buttonText.text = BUTTON_TEXT_2;
            buttonText.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            // If free time done or he is taking buy theme option , even after spin if not bought or not free
            subtitle.text = SUBTITLE_TEXT_3;
            desc.text = DESC_TEXT_3;
            buttonText.text = Runtime.ChristmasThemeCoinCount.ToString();
            buttonText.transform.GetChild(0).gameObject.SetActive(true);
        }

        InitTrackG();
    }

    private void InitTrackG()
    {
        // Only the game list and the store set a tag. On any other screen the value from the
        // previous init is kept.
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)))
        {
            track_g = "home";
        }
        else if(PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3)))
        {
            track_g = "store";
        }

        Track.TrackCounter("dialog", "", "", WELRERENThemes.ChristmasTheme.ToString(), "view", track_g);
    }
    public void BannerClicked()
    {
        SoundController.data.playTap();
        long current = Game.ServerTime;
        if (current < Runtime.ChristmasThemeFreeStartTime || (current >= Runtime.ChristmasThemeFreeEndTime && current < Runtime.ChristmasThemeFirstJan))
        {
            //Pre free perios message display
            CoinPurchase();

        }
        else if (current < Runtime.ChristmasThemeFreeEndTime && current >= Runtime.ChristmasThemeFreeStartTime && 
            !LocalSessionDataManager.ChristmasThemeFreeClaimed)
        {
            //Free time and user didnt get free overall it might be before spin or after spin
            FreeClaim();
        }
        else
        {
            // If free time done or he is taking buy theme option , even after spin if not bought or not free
            CoinPurchase();
        }

        Track.TrackCounter("dialog", "", "", WELRERENThemes.ChristmasTheme.ToString(), "click", track_g);
        // Clicks made from the store are also logged with a store-specific counter.
        if(track_g.Equals("store"))
        {
            Track.TrackCounter("dialog", "", "", "store", WELRERENThemes.ChristmasTheme.ToString());
        }
    }

    private void CoinPurchase()
    {
        // The checks run in order: no connection shows a notice, a low balance shows a warning and
        // opens the store, and only then does the buy preview popup open.
        if (!UIController.instance.CheckForInternet())
            UIController.instance.ShowInPlayNotif("", "noInternet");
        else if (Economy.TotalCash < Runtime.ChristmasThemeCoinCount)
        {
            UIController.instance.ShowToaster("Insufficient coins !\nWatch a video or make a purchase.", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "coins_na", "view");
            UIController.instance.ShowStoreScreen();
        }
        else
            PSScreenManager.ShowPopupImmediate<ThemePreviewPopup>(WELRERENThemes.ChristmasTheme, ThemePreviewPopup.ThemePreviewPopupType.BUY);
    }

    /// <summary>
    /// Opens the discovery popup in its free-claim-and-buy mode instead of charging coins.
    /// </summary>
    private void FreeClaim()
    {
        PSScreenManager.ShowPopupImmediate<ChristmasThemeDiscoveryPopup>(ChristmasThemeDiscoveryPopup.ChristmasThemePopupType.FREE_CLAIM_AND_BUY);
    }

    private void OnDestroy()
    {
        OnUpdateXmasBanner -= init;
    }
}
