/*
 * Decides when to offer a rate popup, shows it, and records the player's answer in Game state.
 * CheckForRateUsPopup returns true only when no popup is showing and the device is online, judging
 * by the Rated and RateCoolDown flags, RateCoolDownTime and the stored build version. ShowRateUs
 * instantiates the prefab. Both answer buttons stamp RateCoolDownTime; rating sets Rated and
 * closes at once, while Later sets RateCoolDown and closes through the animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePopup : MonoBehaviour
{
    /// <summary>
    /// Static handle to the shown popup, cleared by HideWithoutAnim.
    /// </summary>
    public static GameObject screen;
    public static RatePopup instance;

    void Awake()
    {
        instance = this;
    }

    public void OpenRateStore()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }
        Track.TrackDialog("rate_us", "rate");
        Game.Rated = true;
        Game.RateCoolDownTime = Util.GetCurrentTimestamp();
        Application.OpenURL("market://details?id=com.eldavex.wordpal");
        HideWithoutAnim();
    }

    public void LaterButtonPressed()
    {
        Track.TrackDialog("rate_us", "later");
        Game.RateCoolDown = true;
        Game.Rated = false;
        Game.RateCoolDownTime = Util.GetCurrentTimestamp();
        gameObject.GetComponent<Animator>().SetBool("closePopup", true);
    }

    public static bool CheckForRateUsPopup()
    {
        // Proceeds when there is no instance, no held popup, or the held popup is inactive.
        if (instance == null || screen == null || screen.activeSelf == false)
        {
            if (UIController.instance.CheckForInternet(false))
            {
                long todaysTimeStamp = Util.GetCurrentTimestamp();
                if (Game.Rated == true)
                {
                    // After rating, the popup returns only for a newer build once more than 259200
                    // has passed since RateCoolDownTime, and Rated is reset.
                    if (Game.OldbuildVersion < Util.GetVersionCode() && (todaysTimeStamp - Game.RateCoolDownTime > 259200))
                    {
                        Game.Rated = false;
                        return true;
                    }
                    else
                        return false;
                }
                else
                {
                    int viewCount = PlayerPrefs.GetInt("VIEW");
                    // An elapsed cooldown is cleared, but this call still returns false, so the
                    // popup can appear only on a later check.
                    if (Game.RateCoolDown == true)
                    {
                        if (Game.OldbuildVersion < Util.GetVersionCode() && (todaysTimeStamp - Game.RateCoolDownTime > 259200))
                        {
                            Game.RateCoolDown = false;
                        }
                        else if (todaysTimeStamp - Game.RateCoolDownTime > 259200)
                        {
                            Game.RateCoolDown = false;
                            Debug.Log("Rate us popup will be shown");
                        }
                    }
                    else
                    {
                        // Without a cooldown, the popup shows when both session count and VIEW
                        // count are even, e.g. 4 and 2; session 3 gives false. The build version
                        // is stored for the check above.
                        if (Game.SessionCount % 2 == 0 && viewCount % 2 == 0)
                        {
                            Debug.Log("Show Rate Over PopUp");
                            Game.OldbuildVersion = Util.GetVersionCode();
                            return true;
                        }
                    }
                    return false;
                }
            }
        }
        return false;
    }

    public static void ShowRateUs()
    {
        Track.TrackDialog("rate_us", "view");
        screen = Instantiate(MpGameList.instance.RateGamePrefab, UIController.instance.animatingCanvas.transform);
        screen.transform.SetAsLastSibling();
        screen.SetActive(true);
        // Layer -1 lets the animator find the state by name, and time 0 starts it from the
        // beginning.
        screen.GetComponent<Animator>().Play("PopupSlideUp", -1, 0);
    }

    public void Hide()
    {
        gameObject.GetComponent<Animator>().SetBool("closePopup", true);
    }

    public void HideWithoutAnim()
    {
        // Nulling the static reference lets CheckForRateUsPopup proceed again.
        screen.SetActive(false);
        Destroy(screen);
        screen = null;
    }
}
