/*
 * Runs the guest sign-in popup, where the player types a display name and may pick a profile
 * photo. SetProfile re-checks the trimmed name as it changes and sets the alert icon, the colours
 * and whether the submit button is enabled. Login runs on submit and passes the text to
 * AuthenticateAnonymous, which stores the name and starts the session only if the same name checks
 * pass. On success, Login starts a server sync. On failure, it shows a reason.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Library;
using System.IO;
using System.Linq;
using TMPro;

public class AnonymousLogin : WellaLor.PopupScreen {

	/// <summary>
	/// Set in Awake, so it points at the most recently awoken popup.
	/// </summary>
	public static AnonymousLogin instance;
	
	const string TICK_IMAGE = "correct_ico";
	const string CROSS_IMAGE = "textClose_ico";

	[Space]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public WELRERENInputField inputfield;
	public WELRERENGradient inputFieldGradient;
	public WELRERENGradient alertBoxGradient;
	public Image profileImage;
    public GameObject profilePlusImage;
    public Button submitButton;
    public TMP_Text warningText;
    public TMP_Text nameLetter;
    public GameObject alertBox;
	public Image alertImage;

	/// <summary>
	/// Plain colours used in place of palette gradients when either gradient component is
	/// unassigned.
	/// </summary>
	private readonly Color32 invalidColor = new Color32 (0xff, 0x5d, 0x5d, 0xff);
	private readonly Color32 validColor = new Color32 (0x17, 0xc6, 0x00, 0xff);
	private readonly Color32 defaultColor = new Color32 (0x10, 0x98, 0xAA, 0xff);
	private GameObject screen;
	[SerializeField] private Sprite tickImage;
	[SerializeField] private Sprite crossImage;

	public void Awake () {
		instance = this;
		string name = Game.Name;
		// Submitting from the keyboard runs the same Login path as the button. OnDestroy removes
		// this handler.
		inputfield.OnSubmit += Login;
	}

	private void OnDestroy()
	{
		inputfield.OnSubmit -= Login;
	}

	private void OnEnable()
	{
        Track.TrackCounter("home", "login_screen", "view", "", "", "", "", "", "");
        // Only a non-empty name that is not an auto-generated "ww_" guest name is filled in.
        if (Game.Name != "" && !Game.Name.StartsWith("ww_")) {
			// updateUserId only sets a flag here, so the next Update writes Game.Name into the
			// field.
			updateUserId (Game.Name);
		}

		// An empty field keeps the submit button disabled until SetProfile sees a valid name.
		if (string.IsNullOrEmpty(inputfield.text))
		{
			submitButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
		}

		inputfield.interactable = true;
	}

    public override void PostShow() {
        base.PostShow();
        // Invoke finds the method by its string name, so renaming DelayedKeyboardOpen silently
        // stops the input field from being focused half a second after the popup shows.
        Invoke("DelayedKeyboardOpen", 0.5f);
    }


    public void DelayedKeyboardOpen() {
        inputfield.Select();
    }

	/// <summary>
	/// Fills the field only when it is empty, so text the player already typed is never
	/// overwritten.
	/// </summary>
	public void checkAndupdateUserId(string userId) {
		if (inputfield.text == "")
			updateUserId(userId);
	}

	/// <summary>
	/// The flag makes the next Update replace the text with Game.Name, so a userId that differs
	/// from Game.Name shows only until that frame.
	/// </summary>
	public void updateUserId (string userId) {
		inputfield.text = userId;
		userNameUpdated = true;
	}

	private bool userNameUpdated = false;

	/// <summary>
	/// Caches gameObject on first call and reports whether the popup itself is active.
	/// </summary>
	public bool isActive()
	{
		if (screen == null)
			screen = gameObject;
		return screen.activeSelf;
	}

	// Use this for initialization
	public void Start () {
        if (string.IsNullOrEmpty(inputfield.text))
        {
            submitButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
        }

    }

    public void Back () {
		SoundController.data.playTap();
		Track.TrackCounter("home", "login_screen", "back","","","","","","");
		HardwareBackButtonPressed();
	}

	public override void HardwareBackButtonPressed()
	{
		// Resets the parent login screen's click state and re-enables its buttons before the field
		// is cleared and the base class closes the popup. The cast is null-safe when the parent is
		// not an FbLogin.
		FbLogin.LoginButtonClick = 0;
		(ParentScreen as FbLogin)?.ToggleLoginButtonStates(true);
		inputfield.text = string.Empty;
		base.HardwareBackButtonPressed();
	}

	public void SetProfile () {
		// Trimming means a name of only spaces counts as empty, and the button stays disabled.
		string newName = inputfield.text.Trim ();

        // Theming needs both gradients. If either is missing, every branch falls back to plain
        // Image colours.
        bool isThemeSupported = inputFieldGradient != null && alertBoxGradient != null;
        if (newName == "") {
            submitButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
            alertBox.SetActive (false);

            if (isThemeSupported)
            {
                inputFieldGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
                inputFieldGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
                inputFieldGradient.OnThemedSetup();
            }
            else
            {
                inputfield.GetComponent<Image>().color = defaultColor;
            }

        } else if (Util.isNameValid (newName) && !Util.hasSpecialCharacters (newName)) {
            alertBox.SetActive (true);
            alertImage.sprite = tickImage;
            warningText.gameObject.SetActive (false);

            submitButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.ENABLE;

            if (isThemeSupported)
            {
                inputFieldGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
                inputFieldGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
                inputFieldGradient.OnThemedSetup();

                alertBoxGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
                alertBoxGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
                alertBoxGradient.OnThemedSetup();
            }
            else
            {
                alertBox.GetComponent<Image>().color = validColor;
                inputfield.GetComponent<Image>().color = validColor;
            }
        } else {
            alertBox.SetActive(true);
            alertImage.sprite = crossImage;
            warningText.gameObject.SetActive(true);
            // This live check always shows "Invalid Word". Only Login tells special characters
            // apart.
            warningText.text = "Invalid Word";
            warningText.color = invalidColor;
            submitButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;

            if (isThemeSupported)
            {
                inputFieldGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
                inputFieldGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._8);
                inputFieldGradient.OnThemedSetup();

                alertBoxGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
                alertBoxGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._8);
                alertBoxGradient.OnThemedSetup();
            }
            else
            {
                alertBox.GetComponent<Image>().color = invalidColor;
                inputfield.GetComponent<Image>().color = invalidColor;
            }
        }
    }

    /// <summary>
    /// Applies a pending name update on the main loop, then clears the flag so it happens once.
    /// </summary>
    void Update() {
		if (userNameUpdated) {
			inputfield.text = Game.Name;
			userNameUpdated = false;
		}
	}

    public void Login()
    {
        // With no connection, Login returns before AuthenticateAnonymous runs, so nothing is
        // stored and the final "login" counter is not sent.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
            return;
        }

        bool isSuccess = AuthenticateAnonymous(inputfield.text);

        if (isSuccess)
        {
			// A first-time user with no INITIAL_DATA key and no sync in progress gets a full user
			// sync. Otherwise a game sync runs only when a sync id already exists.
			if (!PlayerPrefs.HasKey("INITIAL_DATA") && !User.syncInProgress)
            {
                UserWrapper.syncToServer();
            } else if (UserWrapper.SyncId != "")
            {
                Game.syncToServer(true);
            }
            Track.TrackCounter("user", "guest", "success", "", "login_screen", "", "", "", "");
        }
        else
        {
            bool isThemeSupported = inputFieldGradient != null && alertBoxGradient != null;
            warningText.gameObject.SetActive(true);
            alertBox.gameObject.SetActive(true);
            if (isThemeSupported)
            {
                inputFieldGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
                inputFieldGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._8);
                inputFieldGradient.OnThemedSetup();

                alertBoxGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
                alertBoxGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._8);
                alertBoxGradient.OnThemedSetup();

                WELRERENText themedWarningText = warningText as WELRERENText;
                if (themedWarningText != null)
                {
                    themedWarningText.textColor = WELRERENTextColors.Error;
                    themedWarningText.OnThemedSetup();
                }

                WELRERENImage themedInputImage = inputfield.GetComponent<Image>() as WELRERENImage;
                if (themedInputImage != null)
                {
                    themedInputImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
                    themedInputImage.OnThemedSetup();
                }

            }
            else
            {
                alertBox.GetComponent<Image>().color = invalidColor;
                inputfield.GetComponent<Image>().color = invalidColor;
                warningText.GetComponent<TMP_Text>().color = invalidColor;
            }
            alertImage.sprite = crossImage;

            // The untrimmed text picks the message: names that fail isNameValid but have no
            // special characters get "Invalid Word".
            if (!Util.hasSpecialCharacters(inputfield.text))
            {
                warningText.GetComponent<TMP_Text>().text = "Invalid Word";
                Track.TrackCounter("home", "login_screen", "invalid", "", "", "", "", "", "");
            }
            else
            {
                warningText.GetComponent<TMP_Text>().text = "Special characters are not allowed";
                Track.TrackCounter("home", "login_screen", "special_character", "", "", "", "", "", "");
            }

        }
        // Sent after both success and failure, but not on the no-internet return.
        Track.TrackCounter("home", "login_screen", "login", "", "", "", "", "", "");

    }

    // Authenticate anonymous user.
    public bool AuthenticateAnonymous(string name)
    {
        name = name.Trim();
        if (Util.isNameValid(name) && !Util.hasSpecialCharacters(name))
        {
			Game.Name = name;
			PlayerPrefs.SetInt ("FIRST_LAUNCH", 1);
            PlayerPrefs.SetString("LAUNCH_TIME", PSUtil.GetCurrentTimestamp().ToString());
            PlayerPrefs.Save ();
			UserWrapper.CurrentLoginInProgress = false;
			UIController.instance.ShowLoadingAnimation (true);
			if (User.DataSyncDone) {
				User.TriggerNextSync ();
			}
            return true;
		}
        return false;
	}

	public void SelectPhoto() {
        Util.ChoosePhotoFromGallery ("login_screen");
		Track.TrackCounter("home", "login_screen", "picture","","","","","","");
    }

	/// <summary>
	/// A null filename means no photo. In that case the file move is skipped, the placeholder and
	/// plus icon come back and the image becomes transparent.
	/// </summary>
	public void NewImageLoaded (string filename) {
		Debug.Log ("Loading image = " + filename);
		LoadImage.instance.LoadLocalImage (profileImage, nameLetter, UserWrapper.SyncId, null, null, null, filename);
		string src = Application.persistentDataPath + "/" + filename;
		string des = Application.persistentDataPath + "/mypic.jpeg";
		if (filename != null && src != des) {
			// File.Move throws when the destination exists, so the old picture is deleted first.
			// Every chosen photo ends up as mypic.jpeg.
			if (File.Exists (des)) {
				File.Delete (des);
			}
			File.Move (src, des);
		}
        // Without a sync id and a finished game sync, the picture is only flagged in PlayerPrefs
        // instead of being set as the profile path.
        if (!string.IsNullOrEmpty(UserWrapper.SyncId) && User.GameSyncDone) {
			Game.LocalProfilePicPath = "mypic.jpeg";
		} else {
			PlayerPrefs.SetString ("anonymousImageUpload", "true");
			PlayerPrefs.Save ();
		}
		if (filename != null) {
			profileImage.transform.GetChild(0).gameObject.SetActive(false);
            profilePlusImage.SetActive(false);

			if (profileImage as WELRERENImage != null)
			{
				(profileImage as WELRERENImage).themedColor = Constants.WELREREN_COLOR_WHITE;
				(profileImage as WELRERENImage).OnThemedSetup();
			}
			else
			{
				profileImage.color = Constants.COLOR_TEXT_WHITE;
			}
		}
        else {
            if (profileImage as WELRERENImage)
			{
				(profileImage as WELRERENImage).themedColor = Constants.WELREREN_COLOR_TRANSPARENT;
				(profileImage as WELRERENImage).OnThemedSetup();
			}
			else
			{
            profileImage.color = new Color32 (0, 0, 0, 0);
			}
            profileImage.transform.GetChild(0).gameObject.SetActive(true);
            profilePlusImage.SetActive(true);
        }
        // The upload runs in both branches, always naming the fixed file mypic.jpeg.
        UIController.instance.uploadPhotoToServer ("mypic.jpeg");
	}
}
