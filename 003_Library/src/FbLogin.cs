/*
 * Runs the login screen, which offers Apple, Google, Facebook and guest login, records analytics,
 * and shows an invite banner when the app was installed from an invite. On enable it always shows
 * the Android section and either fills the banner at once or waits on the dynamic-link callback,
 * which it removes again in DoBeforeHide. The login methods share the static loginButtonClick flag
 * and the clickType field. The first accepted tap starts a sign-in, disables the buttons and sets
 * the flag. Any later tap only shows a wait message and fires an event named after the earlier
 * choice. Guest login needs two taps, the first of which opens a confirm popup.
 */
using System;
using WellaLor;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;
using Google;

public class FbLogin : TweenedScreen
{
    public static FbLogin instance;

    /// <summary>
    /// 0 means no login has been started and 1 means one has. It is static, so it is shared by
    /// every instance and outlives the screen. Within this class it is only ever set to 1; only the
    /// public LoginButtonClick setter can clear it.
    /// </summary>
    private static int loginButtonClick = 0;
    public static int LoginButtonClick { get { return loginButtonClick; } set { loginButtonClick = value; } }
    const int CLICK_TYPE_FACEBOOK = 1;
    const int CLICK_TYPE_GUEST = 2;
    const int CLICK_TYPE_IOS = 3;
    const int CLICK_TYPE_GOOGLE = 4;
    /// <summary>
    /// Stays -1 until the first login tap. It is read by repeat taps to build their event suffix.
    /// Only the Facebook, guest and iOS values add a suffix, so after a Google first tap a repeat
    /// guest tap fires plain "guest".
    /// </summary>
    public int clickType = -1;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [SerializeField] Button fbLoginButtonIos;
    [SerializeField] Button guestLoginButtonIos;
    [SerializeField] Button AppleLoginButtonIos;
    [SerializeField] Button googleLoginButtonIos;
    [SerializeField] TMP_Text descTextIos;

    [SerializeField] Button fbLoginButtonAndroid;
    [SerializeField] Button guestLoginButtonAndroid;
    [SerializeField] Button googleLoginButtonAndroid;
    [SerializeField] TMP_Text descTextAndroid;

    [SerializeField] GameObject androidSection;
    [SerializeField] GameObject iosSection;
    [SerializeField] GameObject loseGameIosSection;
    [SerializeField] GameObject loseGameAndroidSection;
    [SerializeField] GameObject introTextSection;
    public GameObject inviteGameObject;
    public GameObject loseGamePopup;

    public TMP_Text nameLetter;
    public TMP_Text inviteMessage;
    public TMP_Text opponentName;
    public Image playerImage;

    [Space]
    [Header("Invite Flow")]
    public GameObject onboardingScreen;
    private GameObject screen;
    private bool hasSeenLosePopup = false;

    /// <summary>
    /// These accessors always return the Android buttons and text, so ToggleLoginButtonStates and
    /// the invite text never touch the iOS fields.
    /// </summary>
    Button fbLoginButton { get { return fbLoginButtonAndroid; } }
    Button guestLoginButton { get { return guestLoginButtonAndroid; } }
    Button googleLoginButton { get { return googleLoginButtonAndroid; } }
    TMP_Text descText { get { return descTextAndroid; } }

    /// <summary>
    /// Sets the singleton used by other code and marks a login as in progress before any button is
    /// tapped. The first-view events fire only while the prefs key is absent.
    /// </summary>
    public void Awake()
    {
        instance = this;
        UserWrapper.CurrentLoginInProgress = true;
        screen = gameObject;

        if (!PlayerPrefs.HasKey("3fpi3f"))
        {
            Util.fireAdjustEvent("3fpi3f", "login_screen_view", null);
            Library.FirebaseEvents.FireFirebaseEvent("login_screen_view", true);
        }
    }

    private void OnEnable()
    {
        Track.TrackCounter("home", "view", Util.getCountry(), "", "", "", "", "", "");

        // If the link has already arrived, the banner is filled now. Otherwise ShowInviteLoginFlow
        // is subscribed to run when the link arrives.
        if (FirebaseDynamicLink.LinkReceived)
        {
            ShowInviteLoginFlow();
        }
        else
        {
            FirebaseDynamicLink.linkCallback += ShowInviteLoginFlow;
        }

        // Section visibility is fixed to the Android layout here, whatever the platform.
        androidSection.SetActive(true);
        iosSection.SetActive(false);
        loseGameIosSection.SetActive(false);
        loseGameAndroidSection.SetActive(true);

        ToggleLoginButtonStates(true);
        // Pulses the Facebook button between scale 1 and 1.1, half a second each way, with no end
        // (-1 loops).
        fbLoginButton.transform.DOScale(new Vector3(1.1f, 1.1f, 1), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Fills the invite banner from whichever invite-install flag is set, checked in order:
    /// dynamic-link invite, default link, then quest centre. If none is set, the name falls back to
    /// "Your friend".
    /// </summary>
    public void ShowInviteLoginFlow()
    {
        if (onboardingScreen != null)
        {
            PrepareLoginScreen();
        }

        inviteGameObject.SetActive(true);

        descText.text = PSUtil.getRandomIntInRange(80, 90) + "% players are playing with friends";

        string nameOfOpponent = string.Empty;
        string fbIdOfOpponent = string.Empty;
        string refId = string.Empty;

        var receivedUrl = FirebaseDynamicLink.receivedUrl;

        // Any failure here, such as a missing dictionary key or a link with too few ':' parts, is
        // caught and falls back to the generic name. The fields already set keep their values.
        try
        {
            if (UIController.isDLinkInviteInstall && !string.IsNullOrEmpty(receivedUrl))
            {
                var dataDict = MultiPlayerGame.DecodeDataForNewGameStart(FirebaseDynamicLink.receivedUrl);
                nameOfOpponent = dataDict[Constants.ModelGameMemberName];
                fbIdOfOpponent = dataDict[Constants.ModelGameMemberFbId];
            }
            else if (UIController.isDefaultDLinkInstall && !string.IsNullOrEmpty(receivedUrl))
            {
                // Uses the text after the first '='. For example, "...?d=123:Sam:r9" yields fbId
                // "123", name "Sam" and refId "r9".
                receivedUrl = receivedUrl.Split('=')[1];
                var arr = receivedUrl.Split(':');
                fbIdOfOpponent = arr[0];
                nameOfOpponent = arr[1];
                refId = arr[2];
            }
            else if (UIController.isQuestCenterInviteInstall)
            {
                var dict = Quests.GetInviterInfo();
                nameOfOpponent = dict["name"];
                refId = dict["refid"];
                // The quest inviter's "pic" value is passed to the image loader in the Facebook-id
                // slot.
                fbIdOfOpponent = dict["pic"];
            }
            else
            {
                nameOfOpponent = "Your friend";
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception while Showing invite login " + e.Message);
            nameOfOpponent = "Your friend";
        }


        string inviteMessageTemp = "%N% is waiting for you to play!";
        inviteMessageTemp = inviteMessageTemp.Replace("%N%", nameOfOpponent);

        opponentName.text = nameOfOpponent;
        inviteMessage.text = inviteMessageTemp;

        // refId stays empty for dynamic-link invites, and the Facebook id stays empty in the
        // fallback case.
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, refId, fbIdOfOpponent, nameOfOpponent, "");
    }

    public override void PostShow()
    {
        UIController.QueueIdfaV3Flows();
    }

    /// <summary>
    /// Forwards the back press only to the topmost popup. With no popups open it does nothing.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (Popups != null && Popups.Count > 0)
        {
            Popups[Popups.Count - 1].HardwareBackButtonPressed();
        }
    }

    public override void DoBeforeHide()
    {
        FirebaseDynamicLink.linkCallback -= ShowInviteLoginFlow;
    }

    #region LOGIN METHODS
    /// <summary>
    /// On a repeat tap it only shows the wait message and fires, for example,
    /// "apple_login_fb_login" when Facebook was tapped first. On the first tap it starts Apple
    /// sign-in.
    /// </summary>
    public void AppleConnect()
    {
        if (loginButtonClick == 1)
        {
            Util.ShowMessage("Please wait while we log you in!", null, 0);
            var logEvent = "apple_login";
            if (clickType == CLICK_TYPE_FACEBOOK)
                logEvent += "_fb_login";

            else if (clickType == CLICK_TYPE_GUEST)
                logEvent += "_guest";

            else if (clickType == CLICK_TYPE_IOS)
                logEvent += "_apple_login";

            Library.FirebaseEvents.FireFirebaseEvent(logEvent, false);
        }
        else
        {
            // Returning here leaves the flag at 0, so the user can tap again once online.
            if (!UIController.instance.CheckForInternet(false))
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                return;
            }

            var inviteSource = "";
            if (UIController.isFbInviteInstall || UIController.isDLinkInviteInstall)
            {
                inviteSource = "invite";
            }

            Track.TrackCounter("home", "apple_login", inviteSource, PSUtil.GetInternetSource(), "", "", "", "", "");
            AppleSignIn.AttemptAppleSignIn();
            ToggleLoginButtonStates(false);

            // On platform 1 or -1 the buttons come back after 3 seconds. CancelInvoke keeps just
            // one re-enable pending. The flag stays 1, so later taps still take the wait path.
            var platform = PSUtil.GetPlatform();
            if (platform == 1 || platform == -1)
            {
                CancelInvoke("EnableLoginButtons");

                Invoke("EnableLoginButtons", 3f);
            }

            Util.fireAdjustEvent("b9t21g", "apple_login", null);
            Library.FirebaseEvents.FireFirebaseEvent("apple_login", true);

            loginButtonClick = 1;
            clickType = CLICK_TYPE_IOS;
        }
    }

    /// <summary>
    /// Same flow as AppleConnect, but starts Google sign-in and records the Google click type.
    /// </summary>
    public void GoogleConnect()
    {
        if (loginButtonClick == 1)
        {
            Util.ShowMessage("Please wait while we log you in!", null, 0);
            var logEvent = "google_login";
            if (clickType == CLICK_TYPE_FACEBOOK)
                logEvent += "_fb_login";

            else if (clickType == CLICK_TYPE_GUEST)
                logEvent += "_guest";

            else if (clickType == CLICK_TYPE_IOS)
                logEvent += "_apple_login";

            Library.FirebaseEvents.FireFirebaseEvent(logEvent, false);
        }
        else
        {
            if (!UIController.instance.CheckForInternet(false))
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                return;
            }

            // If Google is picked from the open guest confirm popup, the popup is closed and the
            // choice is counted as a dialog answer.
            if (loseGamePopup != null && loseGamePopup.activeSelf)
            {
                HideLosePopup();
                Track.TrackCounter("dialog", "", "", "guest_confirm", "google_login", "", "", "", "");
            }

            var inviteSource = "";
            if (UIController.isFbInviteInstall || UIController.isDLinkInviteInstall)
            {
                inviteSource = "invite";
            }

            Track.TrackCounter("home", "google_login", inviteSource, PSUtil.GetInternetSource(), "", "", "", "", "");
            GoogleSignIn.AttemptSignIn();
            ToggleLoginButtonStates(false);

            var platform = PSUtil.GetPlatform();
            if (platform == 1 || platform == -1)
            {
                CancelInvoke("EnableLoginButtons");

                Invoke("EnableLoginButtons", 3f);
            }

            Util.fireAdjustEvent("b9t21g", "google_login", null);
            Library.FirebaseEvents.FireFirebaseEvent("google_login", true);

            loginButtonClick = 1;
            clickType = CLICK_TYPE_GOOGLE;
        }
    }

    /// <summary>
    /// Same flow as the other providers. Unlike them, the timed re-enable is scheduled only on
    /// platform 1.
    /// </summary>
    public void FbConnect()
    {
        if (loginButtonClick == 1)
        {
            Util.ShowMessage("Please wait while we log you in!", null, 0);
            var logEvent = "fb_login";
            if (clickType == CLICK_TYPE_FACEBOOK)
                logEvent += "_fb_login";

            else if (clickType == CLICK_TYPE_GUEST)
                logEvent += "_guest";

            else if (clickType == CLICK_TYPE_IOS)
                logEvent += "_apple_login";

            Library.FirebaseEvents.FireFirebaseEvent(logEvent, false);
        }
        else
        {
            if (!UIController.instance.CheckForInternet(false))
            {
                UIController.instance.ShowInPlayNotif("", "noInternet");
                return;
            }

            if (loseGamePopup != null && loseGamePopup.activeSelf)
            {
                HideLosePopup();
                Track.TrackCounter("dialog", "", "", "guest_confirm", "fb_connect", "", "", "", "");
            }

            var inviteSource = "";
            if (UIController.isFbInviteInstall || UIController.isDLinkInviteInstall)
            {
                inviteSource = "invite";
            }

            Track.TrackCounter("home", "fb_login_play", inviteSource, PSUtil.GetInternetSource(), "", "", "", "", "");
            FaceBookInitializer.instance.Login();
            // Set right after Login is called, telling the initializer not to grant coins on a
            // successful login.
            FaceBookInitializer.GrantCoinsOnSuccess = false;
            ToggleLoginButtonStates(false);

            if (PSUtil.GetPlatform() == 1)
            {
                CancelInvoke("EnableLoginButtons");

                Invoke("EnableLoginButtons", 3f);
            }

            Util.fireAdjustEvent("b9t21g", "fb_login", null);
            Library.FirebaseEvents.FireFirebaseEvent("fb_login", true);

            loginButtonClick = 1;
            clickType = CLICK_TYPE_FACEBOOK;
        }
    }

    /// <summary>
    /// The first tap only opens the confirm popup. hasSeenLosePopup is per instance, so a new
    /// screen instance asks again. A later tap, from the popup or the main button, proceeds to
    /// anonymous login.
    /// </summary>
    public void GuestLogin()
    {
        if (loginButtonClick == 1)
        {
            var logEvent = "guest";
            if (clickType == CLICK_TYPE_FACEBOOK)
                logEvent += "_fb_login";

            else if (clickType == CLICK_TYPE_GUEST)
                logEvent += "_guest";

            else if (clickType == CLICK_TYPE_IOS)
                logEvent += "_apple_login";

            Library.FirebaseEvents.FireFirebaseEvent(logEvent, false);
            Util.ShowMessage("Please wait while we log you in!", null, 0);

            return;
        }

        var inviteSource = "";
        if (UIController.isFbInviteInstall || UIController.isDLinkInviteInstall)
        {
            inviteSource = "invite";
        }

        if (!hasSeenLosePopup)
        {
            Track.TrackCounter("home", "play_guest",
                    inviteSource, PSUtil.GetInternetSource(), "", "", "", "", "");
            ShowLoseGamePopup();
        }
        else
        {
            //track guest confirm
            if (loseGamePopup.activeSelf)
            {
                HideLosePopup();
                Track.TrackCounter("dialog", "", "", "guest_confirm", "guest", "", "", "", "");
            }
            else
            {
                Track.TrackCounter("home", "play_guest",
                    inviteSource, PSUtil.GetInternetSource(), "", "", "", "", "");
            }

            // No timed re-enable is scheduled here, so the buttons stay disabled after a guest
            // login.
            UIController.instance.ShowAnonymousLoginScreen();
            ToggleLoginButtonStates(false);
            Util.fireAdjustEvent("b9t21g", "guest", null);
            Library.FirebaseEvents.FireFirebaseEvent("guest", false);
            loginButtonClick = 1;
            clickType = CLICK_TYPE_GUEST;
        }
    }
    #endregion

    #region HELPER METHODS
    /// <summary>
    /// Disabling the Button component stops it from taking clicks while it stays visible. Only the
    /// three Android buttons are affected.
    /// </summary>
    public void ToggleLoginButtonStates(bool value)
    {
        fbLoginButton.enabled = value;
        guestLoginButton.enabled = value;
        googleLoginButton.enabled = value;
    }

    private void HideLosePopup()
    {
        loseGamePopup.SetActive(false);
    }

    private void ShowLoseGamePopup()
    {
        Track.TrackCounter("dialog", "", "", "guest_confirm", "view", "", "", "", "");
        loseGamePopup.SetActive(true);
        // Needs the popup to have at least one child and an Image component. The first child
        // slides up over the Image backdrop in 0.25 seconds.
        AnimationManager.Style.AnimateSlideupPanel(0f, loseGamePopup.transform.GetChild(0).gameObject, loseGamePopup.GetComponent<Image>(), null, 0.25f);
        hasSeenLosePopup = true;
    }

    /// <summary>
    /// Any of the four invite-install flags hides the onboarding and intro text so the invite
    /// banner stands alone.
    /// </summary>
    private void PrepareLoginScreen()
    {
        if (UIController.isFbInviteInstall || UIController.isDLinkInviteInstall
                || UIController.isDefaultDLinkInstall || UIController.isQuestCenterInviteInstall)
        {
            onboardingScreen.SetActive(false);
            introTextSection.SetActive(false);
        }
        else
        {
            onboardingScreen.SetActive(true);
            introTextSection.SetActive(true);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it silently stops the timed re-enable.
    /// </summary>
    private void EnableLoginButtons()
    {
        ToggleLoginButtonStates(true);
    }
    #endregion
}
