/*
 * Runs the right-side settings panel. Initialize fills in the profile header, shows or hides
 * option buttons from experiment, platform, debug and CCPA state, and picks one bottom promo
 * button, Facebook or Instagram. The promo choice rotates using a "button:timestamp:count" string
 * kept in Game.SettingsPanelButtonString, which SetButtonViewFields reads before the choice and
 * IncrementButtonViewFields writes afterwards. The sound toggle mirrors the PlayerPrefs key SOUND.
 * Most button handlers play a tap sound, stop with a no-internet notice when offline, record a
 * tracking counter and close the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Library;
using TMPro;
using WellaLor;

public class SettingsPanel : PopupScreen
{
	public static SettingsPanel instance;

	public RectTransform header;

	public static GameObject screen;

	public Image soundSprite;

	public GameObject panel;

	public Image overlay;

	public WELRERENToggleSwitch soundToggle;

    [SerializeField] private QuestPanelProfileImage profileImage;
    [SerializeField] private WELREREN.WELRERENText username;
    [SerializeField] private TMP_Text joinedOnText;
    [SerializeField] private TMP_Text RefIDObject;
    [SerializeField] private GameObject adwallButton;
	[SerializeField] private GameObject debugOption;
	[SerializeField] private GameObject instaButton;
	[SerializeField] private TMP_Text instaButtonText;
	[SerializeField] private GameObject instaButtonScroll;
	[SerializeField] private TMP_Text instaButtonScrollText;
	[SerializeField] private GameObject largeProfileButton;
	[SerializeField] private GameObject smallProfileButton;
	[SerializeField] private GameObject loginButton;
	[SerializeField] private GameObject restorePurchasesButton;
    [SerializeField] private GameObject ccpaJewelNotif;
    private const float OFFSET = 170.0f;

    private const string DELIM = ":";
	private const int BUTTON_FB = 1;
	private const int BUTTON_INSTA = 2;
	private const int DAYS_TO_SHOW = 7;
	private const int MAX_VIEW_COUNT = 5;

	/// <summary>
	/// Rotation state loaded from Game.SettingsPanelButtonString; 0 means no promo button has been
	/// shown yet.
	/// </summary>
	private int lastButtonViewed = 0;
	private long lastButtonViewTime = 0;
	private int lastButtonViewCount = 0;

    private void Awake()
    {
        instance = this;
        // The login button appears unless both Facebook and Google are connected; only then does
        // the large profile button replace the small one.
        bool showLoginButton = !Util.IsFbLoggedIn() || !Google.GoogleSignIn.GoogleIdConnected;
        largeProfileButton.SetActive(!showLoginButton);
        smallProfileButton.SetActive(showLoginButton);
        loginButton.SetActive(showLoginButton);
        screen = gameObject;
    }

	public override void IntroAnimation()
	{
        AnimationManager.Style.OpenRightPanel(panel.GetComponent<RectTransform>(), overlay, null, 85);
	}

	public override BaseScreen Initialize(params object[] parameters)
    {
        // Offsets shift the panel one screen width to the left, and its top matches the game list
        // screen's top offset. If the anchors stretch across the parent, the panel ends up OFFSET
        // narrower than the parent; OutroAnimation keeps the same width but shifts it right
        // instead.
        panel.GetComponent<RectTransform>().offsetMin = new Vector2(OFFSET - UnityEngine.Screen.width, 0);
        panel.GetComponent<RectTransform>().offsetMax = new Vector2(-UnityEngine.Screen.width, MpGameList.instance.Screen.GetComponent<RectTransform>().offsetMax.y);
        
        if (profileImage != null)
        {
            ProfileData pd = ProfileManager.GetProfileData(UserWrapper.SyncId);
            if (pd != null)
            {
                bool hasSubscription = Experiments.Subscriptions != 0;
                profileImage.Setup(pd, false, "", false);
                // The displayed name comes from Game.Name, reduced to the first name and trimmed
                // to 12.
                username.text = Util.GetTrimmedName(Util.getFirstName(Game.Name), 12);
                if (pd.JoinedOn > 0)
                {
                    // A JoinedOn of zero or less hides the joined-on text instead.
                    joinedOnText.text = "Since %date%".Replace("%date%", PSUtil.ConvertTimestampToDateString(pd.JoinedOn) ?? "");
                }
                else
                {
                    joinedOnText.gameObject.SetActive(false);
                }
            }
        }

        SetupBottomButton();
        SoundController.data.playMoreOpen();
        Track.TrackCounter("main", "footer", "game", "settings");
        Track.TrackCounter("dialog", "", "", "settings", "view");
        SetSoundState();

		bool isDebug = UIController.showDebugOnSettings;
		debugOption.SetActive(isDebug);

        string refId = UserWrapper.SyncId + ", " + UserWrapper.TrackingId;
        // The sync and tracking ids are shown only in debug mode, next to the debug option.
        RefIDObject.gameObject.SetActive(isDebug);
        RefIDObject.text = refId;

        // Rebuilds the header layout now so its size reflects the text changed above.
        LayoutRebuilder.ForceRebuildLayoutImmediate(header);

        adwallButton.SetActive(false);
        if (Experiments.AdWall == 1)
        {
            adwallButton.SetActive(true);
        }

        restorePurchasesButton.SetActive(false);
        if (PSUtil.GetPlatform() == PlatformControl.IOS)
        {
            restorePurchasesButton.SetActive(true);
        }

        ccpaJewelNotif.SetActive(commonInfra.Unity.CCPAv3.ShowJewelNotifForHelpCenter);

        return base.Initialize(parameters);
	}

	private void SetupBottomButton()
	{
		int showButton = 0;
	    // Stored rotation state has to be loaded before GetButtonToShow reads it.
	    SetButtonViewFields();

	    // Users already logged in to Facebook always get the Instagram button, and that view still
	    // counts toward the rotation.
	    if (Util.IsFbLoggedIn())
	    {
	        showButton = BUTTON_INSTA;
	    }
	    else
	    {
	        showButton = GetButtonToShow();
	    }

        // GetButtonToShow returns only 1 or 2, so one of these branches always runs.
        if (showButton == BUTTON_FB)
		{
			instaButton.SetActive(false);
			IncrementButtonViewFields(BUTTON_FB);
		} 
		else if (showButton == BUTTON_INSTA)
		{
			SetupInstagramButton();
			IncrementButtonViewFields(BUTTON_INSTA);
		}
	}

	private void SetupInstagramButton()
	{
		instaButton.SetActive(true);
		// A reward badge is shown only when the quest reward can be given and is positive.
		// InstagramButtonClicked checks this badge to decide whether to complete the quest.
		if (InstagramQuestManager.CanShowReward() && InstagramQuestManager.GetRewardValue() > 0)
		{
			instaButtonScroll.SetActive(true);
            instaButtonScrollText.text = "+" + InstagramQuestManager.GetRewardValue().ToString();
            // Only the letter case of the label depends on the Apple sign-in state.
            if (AppleSignIn.ShowAppleSignInOption && !AppleSignIn.AppleIdConnected)
            {
                instaButtonText.text = "Follow us";
            }
            else
            {
                instaButtonText.text = "FOLLOW US";
            }
            
        }
		else
		{
			instaButtonScroll.SetActive(false);
			instaButtonText.text = "@ourgame_example";
		}
	}

	private int GetButtonToShow()
	{
	    // With no history, the button is chosen by install age: Instagram after more than 7 days,
	    // Facebook otherwise.
	    if (lastButtonViewed == 0)
	    {
            //First time showing
            if (Util.GetDaysSinceInstall() > DAYS_TO_SHOW)
	        {
	            return BUTTON_INSTA;
	        }
	        else
	        {
	            return BUTTON_FB;
	        }
	    }
	    else if (Util.GetDayDiffBetweenTimestamps(lastButtonViewTime, PSUtil.GetCurrentTimestamp()) <= DAYS_TO_SHOW && lastButtonViewCount < MAX_VIEW_COUNT)
	    {
            // Still within the day window and view counter is less than 5, show same button
            return lastButtonViewed;
        }
	    else
	    {
	        // Day window passed or view counter reached, show alternate button
            if (lastButtonViewed == BUTTON_INSTA)
	        {
	            return BUTTON_FB;
	        }
	        else
	        {
	            return BUTTON_INSTA;
	        }
	    }
	}

	private void IncrementButtonViewFields(int buttonViewed)
	{
	    // Switching buttons restarts the window at now and the count at zero, so the first view of
	    // a new button stores count 1, such as "2:<timestamp>:1".
	    if (lastButtonViewed != buttonViewed)
	    {
	        lastButtonViewed = buttonViewed;
	        lastButtonViewTime = PSUtil.GetCurrentTimestamp();
	        lastButtonViewCount = 0;
	    }

	    lastButtonViewCount++;

	    string buttonViewString = lastButtonViewed + DELIM + lastButtonViewTime + DELIM + lastButtonViewCount;
	    Game.SettingsPanelButtonString = buttonViewString;
	}

	private void SetButtonViewFields()
	{
	    string saveString = Game.SettingsPanelButtonString;
	    string[] splitString = saveString.Split(new[] { DELIM }, StringSplitOptions.None);

	    // A missing or short string leaves all three fields at their defaults, which
	    // GetButtonToShow treats as the first showing.
	    if (splitString.Length < 3)
	    {
            // first time return
	        return;
	    }

        // A part that fails TryParse sets its field to 0.
        int.TryParse(splitString[0], out lastButtonViewed);
	    long.TryParse(splitString[1], out lastButtonViewTime);
	    int.TryParse(splitString[2], out lastButtonViewCount);
	}

    public override void OutroAnimation(Action outroCallback)
	{
		Sequence sequence = AnimationManager.Style.CloseRightPanel(panel.GetComponent<RectTransform>(), overlay, null, 85);
		// Moves the panel to its closed position before calling outroCallback, so the screen
		// manager continues only after the tween completes.
		sequence.OnComplete(() => {
            panel.GetComponent<RectTransform>().offsetMin = new Vector2(OFFSET + UnityEngine.Screen.width, 0);
            panel.GetComponent<RectTransform>().offsetMax = new Vector2(UnityEngine.Screen.width, panel.GetComponent<RectTransform>().offsetMax.y);
            outroCallback();
        });

        // Re-enables user input when the tween is killed, so input is not left disabled.
        sequence.OnKill(() => {
             UnityEngine.Debug.LogError("Tween was killed");
             Util.EnableUserInputs(true);
        });
    }

	public void Close()
	{
		SoundController.data.playMoreClose();
		// Closes through the back-button path of the popup base class.
		HardwareBackButtonPressed();
	}

	public void DictionaryButtonClicked()
	{
		CheckHide();

		UIController.instance.ShowWotdScreen(false);
		Track.TrackCounter("dialog", "", "", "settings", "dictionary");
	}

	public void OpenIngameDashboard()
	{
		PSScreenManager.ShowPopupImmediate<IngameDashboardPopup>();
	}

	public void SetSoundState()
	{
		// A missing SOUND key reads as 0 and is treated as sound off.
		int sound = PlayerPrefs.GetInt("SOUND");

		if (sound == 1)
		{
			soundSprite.sprite = WarsAssetLoader.mainAtlas.GetSprite("Sound on");
			soundToggle.SetState(true);
		}
		else
		{
			soundSprite.sprite = WarsAssetLoader.mainAtlas.GetSprite("Sound off");
			soundToggle.SetState(false);
		}
	}


	public void SoundButtonClicked()
	{
		SoundController.data.playTap(); 

		int sound = PlayerPrefs.GetInt("SOUND");

		if(sound == 1)
		{
			soundToggle.ToggleState(false);
			soundSprite.sprite = WarsAssetLoader.mainAtlas.GetSprite("Sound off");
			sound = 0;
			PlayerPrefs.SetInt("SOUND", sound);
		}
		else
		{
			soundSprite.sprite = WarsAssetLoader.mainAtlas.GetSprite("Sound on");
			soundToggle.ToggleState(true);
			sound = 1;
			PlayerPrefs.SetInt("SOUND", sound);
		}

		// Re-reads SOUND so the sprite and toggle match the saved value; Save then writes it to
		// disk before SoundController switches state.
		SetSoundState();
		PlayerPrefs.Save();

		SoundController.data.ChangeSoundState(sound);

		Track.TrackCounter("dialog", "", "", "settings","sound");
	}

	public void LearnToPlayButtonClicked()
	{
		SoundController.data.playTap();
		CheckHide();

		UIController.instance.ShowHowToPlayScreen(Util.CurScreen, true);
	}

	public void SupportButtonClicked()
	{
		SoundController.data.playTap();

		Util.SendSupportEmail(false);
		Track.TrackCounter("dialog", "", "", "settings", "support");

		CheckHide();
	}

	public void FAQButtonClicked()
	{
		SoundController.data.playTap();

		if (!UIController.instance.CheckForInternet()) {
			UIController.instance.ShowInPlayNotif ("", "noInternet");
			return;
		}

        // Clears the help-center jewel flag and refreshes the game list's jewel before the help
        // center opens, so both views stop showing it.
        commonInfra.Unity.CCPAv3.ShowJewelNotifForHelpCenter = false;
        if (MpGameListV2.instance != null)
            MpGameListV2.instance.RefreshCcpaJewelNotif();
        Util.ShowHelpCenter(false);
		Track.TrackCounter("dialog", "", "", "settings", "faq");

		CheckHide();
	}

	public void AdwallButtonClicked()
	{
		SoundController.data.playTap();

		if (!UIController.instance.CheckForInternet()) {
			UIController.instance.ShowInPlayNotif ("", "noInternet");
			return;
		}

		Util.ShowAdwall();

		CheckHide();
	}

    public void OnLoginClick()
	{
		Track.TrackCounter("dialog", "", "", "settings", "login");
		Close();
		PSScreenManager.ShowPopupImmediate<SocialLoginsPopup>();
    }

    public void OnProfileRedirect()
	{
		Track.TrackCounter("dialog", "", "", "settings", "profile");
		Close();
		UIController.instance.ShowProfileScreen(null, false, "side_nav", false);
    }

	public void AppleLoginButtonClicked()
    {
		SoundController.data.playTap();

		if (!UIController.instance.CheckForInternet()) {
			UIController.instance.ShowInPlayNotif ("", "noInternet");
			return;
		}

		AppleSignIn.AttemptAppleSignIn();
		Track.TrackCounter("dialog", "", "", "settings", "apple_login");
		Close();
    }

	public void FbLoginButtonClicked()
	{
		SoundController.data.playTap();

		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		FaceBookInitializer.Instance.Login();
		Track.TrackCounter("dialog", "", "", "settings", "fb_connect");
		Close();
	}

	public void InstagramButtonClicked()
	{
		SoundController.data.playTap();

		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		// The reward badge marks the quest as offered, so following completes it and is tracked
		// separately from a plain visit.
		if (instaButtonScroll.activeSelf)
		{
			Track.TrackCounter("dialog", "", "", "settings", "ig_follow");
			InstagramQuestManager.UpdateInstagramQuestToCompleted();
		}
		else
		{
			Track.TrackCounter("dialog", "", "", "settings", "ig");
		}

		InstagramQuestManager.OpenWordwarsInstagramPage();
		Close();
	}

    public void RestorePurchasesClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("dialog", "", "", "settings", "restore_purchase");
        IAPManager.RestorePurchases();
        Close();
    }

}
