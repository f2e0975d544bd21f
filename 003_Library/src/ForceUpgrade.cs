/*
 * Force-upgrade popup that counts its view on Start and, when online, opens the store page and
 * counts the upgrade tap; the hardware back handler is overridden with an empty body, so back does
 * not close it.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ForceUpgrade : PopupScreen
{

    public TMP_Text displayText;

    void Start()
    {
        Track.TrackCounter("dialog", "", "", "force_upgrade", "view", "", "", "", "");
    }


    public void UpgradebuttonClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Application.OpenURL("market://details?id=com.eldavex.wordpal");
        Track.TrackCounter("dialog", "", "", "force_upgrade", "upgrade", "", "", "", "");
    }

    public override void HardwareBackButtonPressed()
    {
    }
}
