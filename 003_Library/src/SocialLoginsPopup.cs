using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using WellaLor;

/// <summary>
/// Lists Facebook, Google and Apple login options and shows a connected marker instead of a button
/// for each service already linked; both Apple items are always hidden. Each connect handler closes
/// the popup through the back-button path, plays a tap sound, stops with a no-internet notice when
/// offline, starts that service's sign-in, and then sends an Adjust event, a Firebase event and a
/// tracking counter. The popup slides up on opening and calls the outro callback only after its
/// closing tween completes.
/// </summary>
public class SocialLoginsPopup : PopupScreen
{

    [SerializeField] private Image blackOverlay;
    [SerializeField] private RectTransform panel;
    [SerializeField] private GameObject appleButton;
    [SerializeField] private GameObject googleButton;
    [SerializeField] private GameObject fbButton;

    [SerializeField] private GameObject appleConnected;
    [SerializeField] private GameObject googleConnected;
    [SerializeField] private GameObject fbConnected;


    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        Sequence sequence = AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay);
        sequence.OnComplete(() => outroCallback());
    }


    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "social_login_popup", "view");

        // Each service shows either its connect button or its connected marker, never both.
        if (Util.IsFbLoggedIn())
        {
            fbButton.SetActive(false);
            fbConnected.SetActive(true);
        }
        else  
        {
            fbButton.SetActive(true);
            fbConnected.SetActive(false);
        }

        if (Google.GoogleSignIn.GoogleIdConnected)
        {
            googleButton.SetActive(false);
            googleConnected.SetActive(true);
        }
        else
        {
            googleButton.SetActive(true);
            googleConnected.SetActive(false);
        }

        appleButton.SetActive(false);
        appleConnected.SetActive(false);
    }

    public void FbConnect()
    {
        // The popup is closed before the connectivity check, so it is already gone when the
        // no-internet notice appears.
        HardwareBackButtonPressed();

        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        FaceBookInitializer.instance.Login();

        // All three handlers pass the same Adjust token string and differ only in the event name.
        Util.fireAdjustEvent("ADJUST_EVENT_TOKEN", "fb_login", null);
        Library.FirebaseEvents.FireFirebaseEvent("fb_login");
        Track.TrackCounter("dialog", "", "", "social_login_popup", "fb_connect");
    }

    public void AppleConnect()
    {
        HardwareBackButtonPressed();

        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        AppleSignIn.AttemptAppleSignIn();

        Util.fireAdjustEvent("ADJUST_EVENT_TOKEN", "apple_login", null);
        Library.FirebaseEvents.FireFirebaseEvent("apple_login");
        Track.TrackCounter("dialog", "", "", "social_login_popup", "apple_login");
    }

    public void GoogleConnect()
    {
        HardwareBackButtonPressed();

        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Google.GoogleSignIn.AttemptSignIn();

        Util.fireAdjustEvent("ADJUST_EVENT_TOKEN", "google_login", null);
        Library.FirebaseEvents.FireFirebaseEvent("google_login");
        Track.TrackCounter("dialog", "", "", "social_login_popup", "google_login");
    }

    public void CloseClicked()
    {
        Track.TrackCounter("dialog", "", "", "social_login_popup", "closed");
        // Closing counts as a tracked dismissal before the popup goes through the normal
        // back-button close.
        HardwareBackButtonPressed();
    }
}
