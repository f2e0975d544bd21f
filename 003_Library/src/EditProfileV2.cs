/*
 * Lets the player edit name, about text, email, phone, date of birth, gender and picture, and
 * compares every field with the stored Game values to decide how the done and cancel buttons are
 * styled. PostShow fills gaps in Game from UserWrapper, copies Game into the fields and resets the
 * per-showing state; nothing is written back until SaveFields runs. SaveButtonClicked validates
 * and opens the confirmation popup, and SaveClicked validates again, saves, moves any picked
 * picture into place and raises the ProfileScreenV2 events. DontSaveClicked restores the fields
 * from Game instead. Picture changes are kept only in the newImageUploaded and imageChangedTOFB
 * flags, which DoBeforeHide clears.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using WELREREN;
using WellaLor;

public class EditProfileV2 : PopupScreen
{
	[Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public WELRERENInputField playerName;
    public WELRERENInputField about;
    public WELRERENInputField email;
    public TMP_Text dateOfBirth;
    public WELRERENInputField phoneNumber;
    public GameObject savePopup;
    public GameObject choosePic;
    public Image playerImage;
    public TMP_Text nameLetter;
    public TMP_Text aboutLetterCount;
    public TMP_Text datePlaceholder;

    /// <summary>
    /// Current gender choice as text. HandleGenderOptionChange takes it from the selected toggle's
    /// label, so PostShow and ResetFields can only restore a selection when the labels match
    /// "Male", "Female" and "Do not share".
    /// </summary>
    string genderSelected = "";
    /// <summary>
    /// Set by splitting playerName in ValidateInputFields and SaveFields. Until one of those runs,
    /// both stay empty and Update sends no name tracking.
    /// </summary>
    string firstName = "";
    string lastName = "";
    /// <summary>
    /// Set once the Facebook picture is chosen. SaveClicked then clears the stored local picture
    /// and registers the shown sprite instead. It counts as a change until DoBeforeHide clears it.
    /// </summary>
    bool imageChangedTOFB = false;

    private bool firstNameTrackSent;
    private bool lastNameTrackSent;
    private bool emailTrackSent;
    private bool phoneTrackSent;
    /// <summary>
    /// newImageUploaded marks a pending picture, and imageFilePath is its file name relative to
    /// Application.persistentDataPath; SaveClicked moves that file to mypic.jpeg.
    /// </summary>
    private bool newImageUploaded = false;
    private string imageFilePath = null;

    GameObject screen;
    /// <summary>
    /// Character budget for the about text, shown as a remainder: 12 characters typed gives "28
    /// more".
    /// </summary>
    private const int aboutFeildLimit = 40;

    /// <summary>
    /// Toggle colours: dark grey for unselected ovals and labels, green for the selected oval and
    /// white for the selected label.
    /// </summary>
    static UnityEngine.Color32 COLOR_BLACK = new UnityEngine.Color32(Byte.Parse("40"), Byte.Parse("40"), Byte.Parse("40"), Byte.Parse("255"));
    static UnityEngine.Color32 COLOR_GREEN = new UnityEngine.Color32(Byte.Parse("23"), Byte.Parse("198"), Byte.Parse("0"), Byte.Parse("255"));

    static UnityEngine.Color32 COLOR_WHITE = new UnityEngine.Color32(Byte.Parse("255"), Byte.Parse("255"), Byte.Parse("255"), Byte.Parse("255"));
    static UnityEngine.Color32 COLOR_WHITE_DISABLED = new UnityEngine.Color32(Byte.Parse("255"), Byte.Parse("255"), Byte.Parse("255"), Byte.Parse("77"));

    [Space]
    [Header("NEW UI REFEREENCES")]
    public UnityEngine.UI.Button doneButton;
    public UnityEngine.UI.Button cancelButton;
    public Toggle[] toggle;
    public Image[] toggleImage;
    public TMP_Text[] toggleText;

    /// <summary>
    /// Static so that a caller without an instance, RaiseDateOfBirthSetterFromDroid, can hand a
    /// date string to whichever EditProfileV2 subscribed in Awake.
    /// </summary>
    public delegate void OnDateOfBirthSetterFromDroid(string dob);
    public static OnDateOfBirthSetterFromDroid onDateOfBirthSetterFromDroid;

    /// <summary>
    /// Subscriptions follow the object's lifetime rather than its showing, so a new picture or date
    /// still reaches a hidden popup. OnDestroy removes them so the static events stop calling a
    /// destroyed object.
    /// </summary>
    void Awake()
    {
        ProfileScreenV2.OnUpdatedProfilePic += LoadUsersImage;

        onDateOfBirthSetterFromDroid += DateOfBirthSetter;
    }

    void OnDestroy()
    {
        ProfileScreenV2.OnUpdatedProfilePic -= LoadUsersImage;

        onDateOfBirthSetterFromDroid -= DateOfBirthSetter;
    }

    public override void PostShow()
    {
        Util.CurScreen = 18;
        Track.TrackCounter("dialog", "", "", "edit_profile", "view","","","","");

        // Runs first so that Game has name, email and gender filled from UserWrapper before they
        // are copied into the fields below.
        CheckAndFillGameData();

        if (string.IsNullOrEmpty(Game.FirstName) == false)
        {
            // Trimmed so that an empty last name gives "Ann" rather than "Ann ". IsAnyFieldChanged
            // compares the same trimmed form, so the freshly filled field reads as unchanged.
            playerName.text = (Game.FirstName + " " + Game.LastName).Trim();
        }

        if (string.IsNullOrEmpty(Game.Email) == false)
        {
            email.text = Game.Email;
        }
        if (string.IsNullOrEmpty(Game.About) == false)
        {
            about.text = Game.About;
        }
        if (string.IsNullOrEmpty(Game.DateOfBirth) == false)
        {
            dateOfBirth.text = Game.DateOfBirth;
            datePlaceholder.gameObject.SetActive(false);
        }
        // Copied even when empty, unlike the fields above, which keep their current text when Game
        // has nothing.
        phoneNumber.text = Game.PhoneNumber;

        genderSelected = Game.Gender;

        if (genderSelected == "Male")
        {
            toggle[0].isOn = true;
            HandleGenderOptionChange(0);
        }
        else if (genderSelected == "Female")
        {
            toggle[1].isOn = true;
            HandleGenderOptionChange(1);
        }
        else if (genderSelected == "Do not share")
        {
            toggle[2].isOn = true;
            HandleGenderOptionChange(2);
        }

        firstNameTrackSent = false;
        lastNameTrackSent = false;
        emailTrackSent = false;
        phoneTrackSent = false;

        // No file name is passed, so the stored picture is shown and newImageUploaded is left
        // alone.
        LoadUserImage();

        ToggleSaveButton(false);

        // Listeners are added after the toggles are restored, so on a first showing the restore
        // above does not run CheckAndToggleSaveButton.
        SetupGenderToggle();
        DestroyNativeInputfields();
    }

    void SetupGenderToggle()
    {
        for (int i = 0; i < toggle.Length; i++)
        {
            // Copy of the loop index so that each listener captures its own value. A for-loop
            // variable is shared by all iterations, so capturing i would hand every listener
            // toggle.Length.
            int tmp = i;
            toggle[tmp].onValueChanged.AddListener(delegate 
            {
                HandleGenderOptionChange(tmp);
                CheckAndToggleSaveButton();
            });
        }
    }

    public void CheckAndToggleSaveButton()
    {
        if (IsAnyFieldChanged())
        {
            ToggleSaveButton(true);
        }
        else
        {
            ToggleSaveButton(false);
        }
    }

    void UpdateAboutLetterCount()
    {
        aboutLetterCount.text = (aboutFeildLimit - about.text.Length).ToString() + " more";
    }

    /// <summary>
    /// Either picture flag counts as a change even if the picture looks the same. The name is
    /// compared in the same joined, trimmed form that PostShow writes.
    /// </summary>
    bool IsAnyFieldChanged()
    {
        if (newImageUploaded || imageChangedTOFB ||
            playerName.text != (Game.FirstName + " " + Game.LastName).Trim() ||
            email.text != Game.Email ||
            phoneNumber.text != Game.PhoneNumber ||
            genderSelected != Game.Gender ||
            dateOfBirth.text != Game.DateOfBirth ||
            about.text != Game.About)
            return true;

        return false;
    }

    /// <summary>
    /// Polls focus every frame and sends one tracking event per field. Name events also need
    /// firstName or lastName to be non-empty, which only happens after a validation or save has
    /// split the name.
    /// </summary>
    void Update()
    {
        if (firstNameTrackSent == false)
        {
            if (playerName.Selected == true)
            {
                if (firstName != "")
                {
                    Track.TrackCounter("dialog", "", "", "edit_profile", "first_name","","","","");
                    firstNameTrackSent = true;
                }
                if (lastName != "")
                {
                    Track.TrackCounter("dialog", "", "", "edit_profile", "last_name", "", "", "", "");
                    lastNameTrackSent = true;
                }
            }
        }
        if (emailTrackSent == false)
        {
            if (email.Selected == true)
            {
                Track.TrackCounter("dialog", "", "", "edit_profile", "email", "", "", "", "");
                emailTrackSent = true;
            }
        }
        if (phoneTrackSent == false)
        {
            if (phoneNumber.Selected == true)
            {
                Track.TrackCounter("dialog", "", "", "edit_profile", "phone","","","","");
                phoneTrackSent = true;
            }
        }
    }

    /// <summary>
    /// Checks only the name parts and fields that differ from Game. It keeps going after a failure,
    /// so several notifications can show at once, and returns false if any check failed. A failed
    /// name part is reset in firstName or lastName but not in the input field. A failed email is
    /// reset in the field, and a failed about text is left as typed.
    /// </summary>
    public bool ValidateInputFields()
    {
        bool valid = true;

        // Splits at the first space only: "Ann Marie Lee" gives first "Ann" and last "Marie Lee",
        // while " Ann" gives an empty first name that fails the empty check below.
        string[] names = playerName.text.Split(new char[] { ' ' }, 2);
        firstName = names[0];
        if (names.Length > 1)
        {
            lastName = names[1];
        }
        else
        {
            lastName = "";
        }

        if (firstName != Game.FirstName)
        {
            bool invalidWord = Util.hasSpecialCharacters(firstName);
            if (firstName.Trim() == string.Empty)
            {
                UIController.instance.ShowInPlayNotif(string.Empty, "Name can not be empty");
                firstName = Game.FirstName;
                valid = false;
            }
            else if ((Util.isNameValid(firstName) == false) | invalidWord)
            {
                UIController.instance.ShowInPlayNotif(string.Empty, "Invalid name");
                firstName = Game.FirstName;
                valid = false;
            }
            else if (firstName.Trim().Length > 16)
            {
                UIController.instance.ShowInPlayNotif(string.Empty, "Maximum character limit reached");
                firstName = Game.FirstName;
                valid = false;
            }
        }

        // Unlike the first name, the last name has no empty check of its own.
        if (lastName != Game.LastName)
        {
            bool invalidWord = Util.hasSpecialCharacters(lastName);
            if ((Util.isNameValid(lastName) == false) | invalidWord)
            {
                UIController.instance.ShowInPlayNotif("", "Invalid name");
                lastName = Game.LastName;
                valid = false;
            }
            else if (lastName.Trim().Length > 16)
            {
                UIController.instance.ShowInPlayNotif(string.Empty, "Maximum character limit reached");
                lastName = Game.LastName;
                valid = false;
            }
        }

        if (email.text != Game.Email)
        {
            if (Util.isEmailValid(email.text) == false)
            {
                UIController.instance.ShowInPlayNotif(string.Empty, "Invalid email");
                email.text = Game.Email;
                valid = false;
            }
        }

        if (about.text != Game.About)
        {
            if (Util.isNameValid(about.text) == false)
            {
                UIController.instance.ShowInPlayNotif(string.Empty, "Invalid word");
                valid = false;
            }
        }

        return valid;
    }

    /// <summary>
    /// Validates again and returns on failure, which leaves the confirmation popup open. SaveFields
    /// runs before the picture handling and the ProfileScreenV2 events, so Game already holds the
    /// new values when they fire.
    /// </summary>
    public void SaveClicked()
    {
        Track.TrackCounter("dialog", "", "", "edit_profile", "save","","","","");

        bool valid = ValidateInputFields();
        if (valid == false)
        {
            return;
        }
        SaveFields();
        savePopup.SetActive(false);

        if (newImageUploaded == true)
        {
            // The picked file replaces mypic.jpeg. The old file is deleted first because File.Move
            // throws when the destination exists.
            string tmpLocation = Application.persistentDataPath + "/" + imageFilePath;
            string destLocation = Application.persistentDataPath + "/mypic.jpeg";
            if (System.IO.File.Exists(destLocation))
            {
                System.IO.File.Delete(destLocation);
            }
            System.IO.File.Move(tmpLocation, destLocation);
            // LoadUsersImage sets newImageUploaded again, now with "mypic.jpeg". The flags are
            // only cleared in DoBeforeHide.
            LoadUsersImage("mypic.jpeg");

            UIController.instance.uploadPhotoToServer("mypic.jpeg");
            if (ProfilePanelV2.instance != null)
            {
                ProfilePanelV2.instance.UpdatePlayerProfilePic("mypic.jpeg");
            }

        }

        if (imageChangedTOFB == true)
        {
            // Clears the stored local picture path and picture index. It then registers the sprite
            // shown in playerImage with LoadImage under the player's sync id, together with its
            // JPEG bytes as base64.
            Game.LocalProfilePicPath = "";
            Game.ProfilePic = 0;

            byte[] imageBytes = playerImage.sprite.texture.EncodeToJPG();
            LoadImage.instance.updateSpriteMapAndImageDictionary(UserWrapper.SyncId, playerImage.sprite, Convert.ToBase64String(imageBytes));
            LoadUserImage();

            if (ProfilePanelV2.instance != null)
            {
                ProfilePanelV2.instance.UpdatePlayerProfilePic("mypic.jpeg");
            }
        }

        // Raised on every save, whichever fields changed.
        ProfileScreenV2.RaiseUpdatedPlayerName();

        ProfileScreenV2.RaiseUpdatedAbout();

        ProfileScreenV2.RaiseUpdatedProfilePic("");

        if (ProfilePanelV2.instance != null)
        {
            ProfilePanelV2.instance.UpdatePlayerName();
        }

        ClassifierDataTracking.UpdateGender();
        ClassifierDataTracking.UpdateProfilePicture();
		CheckHide();
	}
    /// <summary>
    /// Discards the edits: the fields go back to Game, and LoadImage's image for the player's sync
    /// id is removed before the picture-updated event is raised.
    /// </summary>
    public void DontSaveClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "save_profile", "discard", "", "", "", "");

        ResetFields();

        savePopup.SetActive(false);

        LoadImage.instance.removeImageForRefId(UserWrapper.SyncId);
        ProfileScreenV2.RaiseUpdatedProfilePic("");
        CheckHide();
    }

    /// <summary>
    /// All three toggles are first switched off and repainted as outlined, then the stored gender
    /// is switched back on. Setting isOn also fires the SetupGenderToggle listeners when the value
    /// changes. Switching a toggle off never changes genderSelected, so the value set here
    /// survives.
    /// </summary>
    public void ResetFields()
    {
        playerName.text = Game.FirstName + " " + Game.LastName;
        email.text = Game.Email;
        about.text = Game.About;
        phoneNumber.text = Game.PhoneNumber;
        dateOfBirth.text = Game.DateOfBirth;
        genderSelected = Game.Gender;
        toggle[0].isOn = false;
        HandleGenderOptionChange(0);
        toggle[1].isOn = false;
        HandleGenderOptionChange(1);
        toggle[2].isOn = false;
        HandleGenderOptionChange(2);
        if (genderSelected == "Male")
        {
            toggle[0].isOn = true;
            HandleGenderOptionChange(0);
        }
        else if (genderSelected == "Female")
        {
            toggle[1].isOn = true;
            HandleGenderOptionChange(1);
        }
        else if (genderSelected == "Do not share")
        {
            toggle[2].isOn = true;
            HandleGenderOptionChange(2);
        }
    }

    /// <summary>
    /// Writes back only the values that differ from Game. Name, email, phone and gender changes are
    /// tracked under "fb" or "guest", depending on the Facebook login, while about text and date of
    /// birth are stored without tracking.
    /// </summary>
    public void SaveFields()
    {
        string[] names = playerName.text.Split(new char[] { ' ' }, 2);
        firstName = names[0];
        if (names.Length > 1)
        {
            lastName = names[1];
        }
        else
        {
            lastName = "";
        }

        string loginChannel = "guest";
        if (Util.IsFbLoggedIn())
        {
            loginChannel = "fb";
        }

        if (firstName != Game.FirstName || lastName != Game.LastName)
        {
            Game.FirstName = firstName;
            Game.LastName = lastName;
            Game.Name = (Game.FirstName + " " + Game.LastName).Trim();

            Track.TrackCounter("user", loginChannel, "success", "", "name","","","","");
        }
        if (email.text != Game.Email)
        {
            Game.Email = email.text;
            Track.TrackCounter("user", loginChannel, "success", "", "email","","","","");
        }
        if (phoneNumber.text != Game.PhoneNumber)
        {
            Game.PhoneNumber = phoneNumber.text;
            Track.TrackCounter("user", loginChannel, "success", "", "phone","","","","");
        }
        if (about.text != Game.About)
        {
            Game.About = about.text;     
        }
        if (dateOfBirth.text != Game.DateOfBirth)
        {
            Game.DateOfBirth = dateOfBirth.text;
        }
        if (genderSelected != Game.Gender)
        {
            // Both branches store the same value; only the tracking differs, with a "Gender" or
            // empty choice logged as "dont_share".
            if ((genderSelected == "Gender") || (genderSelected == ""))
            {
                Game.Gender = genderSelected;
                Track.TrackCounter("user", loginChannel, "success", "dont_share", "gender","","","","");
            }
            else
            {
                Game.Gender = genderSelected;
                Track.TrackCounter("user", loginChannel, "success", "", "gender","","","","");
            }
        }
    }

    /// <summary>
    /// With a file name, the loaded picture is marked as a pending upload to be moved on save.
    /// Without one, only the stored picture is shown.
    /// </summary>
    public void LoadUserImage(string filename = null)
    {
        Debug.Log("Loading image = " + filename);
        LoadImage.instance.LoadLocalImage(playerImage.GetComponent<Image>(), nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, null, filename);
        if (string.IsNullOrEmpty(filename) == false)
        {
            newImageUploaded = true;
            imageFilePath = filename;
        }
    }

    /// <summary>
    /// Reached through ProfileScreenV2.OnUpdatedProfilePic and from SaveClicked. It removes
    /// LoadImage's image for the sync id before loading filename, and it marks the picture as
    /// changed every time, even for an empty name.
    /// </summary>
    public void LoadUsersImage(string filename = "")
    {
        LoadImage.instance.removeImageForRefId(UserWrapper.SyncId);
        LoadImage.instance.LoadLocalImage(playerImage.GetComponent<Image>(), nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name,"", filename, true);
        newImageUploaded = true;
        imageFilePath = filename;

        CheckAndToggleSaveButton();
    }

    public void SelectPhoto()
    {
        HideKeyboardDestroy();

        // Facebook users get the choosePic panel to pick between the gallery and their Facebook
        // picture; everyone else goes straight to the gallery.
        if (Util.IsFbLoggedIn())
        {
            choosePic.SetActive(true);
        }
        else
        {
            ChoosePhotoFromGallery();
        }
    }

    public void ChoosePhotoFromGallery()
    {
        if (choosePic.activeSelf == true)
        {
            choosePic.SetActive(false);
        }
        Util.ChoosePhotoFromGallery("profile");
    }

    public void ChooseFBPic()
    {
        if (choosePic.activeSelf == true)
        {
            choosePic.SetActive(false);
        }
        // The flag is set as soon as the download coroutine starts, not when it finishes.
        StartCoroutine(LoadImage.instance.LoadImageFromFB(playerImage, UserWrapper.FbId, nameLetter, Game.Name));
        imageChangedTOFB = true;
        CheckAndToggleSaveButton();
    }

    /// <summary>
    /// Only fills blanks in Game itself and never overwrites a value. A non-empty Name with both
    /// name parts empty goes to SetFirstAndLastName, and an empty email or gender is taken from
    /// UserWrapper.
    /// </summary>
    public void CheckAndFillGameData()
    {
        if (Game.FirstName == "" && Game.LastName == "" && Game.Name != "")
        {
            Game.SetFirstAndLastName(Game.Name);
        }
        if (Game.Email == "" && UserWrapper.Email != "")
        {
            Game.Email = UserWrapper.Email;
        }
        if (Game.Gender == "" && UserWrapper.Gender != "")
        {
            Game.Gender = UserWrapper.Gender;
        }
    }

    // ---------------------------------------
    // BACK / DONE
    // ---------------------------------------
    public void OnBackButtonPressed()
    {
        CheckHide();
    }

    /// <summary>
    /// An open picture choice panel is closed without the tap sound and cancel tracking; otherwise
    /// both run. Either way the popup is deactivated and the picture flags are cleared, so the next
    /// showing starts with no pending picture.
    /// </summary>
    public override void DoBeforeHide()
    {
        HideKeyboardDestroy();
        if (choosePic.activeSelf == true)
        {
            choosePic.SetActive(false);
        }
        else
        {
            SoundController.data.playTap();
            Track.TrackCounter("dialog", "", "", "edit_profile", "cancel", "", "", "", "");

        }
        gameObject.SetActive(false);
        Util.CurScreen = 5;

        newImageUploaded = false;
        imageFilePath = null;

        imageChangedTOFB = false;
    }

    public void HideKeyboardDestroy()
    {
    }

    public void DateOfBirthPicker()
    {
        Util.ShowDatePicker();
    }

    public static void RaiseDateOfBirthSetterFromDroid (string dob)
    {
        if (onDateOfBirthSetterFromDroid != null)
        {
            onDateOfBirthSetterFromDroid(dob);
        }
    }

    /// <summary>
    /// Hides the placeholder because a date now shows, then restyles the buttons against the stored
    /// date.
    /// </summary>
    public void DateOfBirthSetter (string dateOfBirthdob)
    {
        dateOfBirth.text = dateOfBirthdob;
        datePlaceholder.gameObject.SetActive(false);

        CheckAndToggleSaveButton();
    }

    /// <summary>
    /// Only text colours change: with changes the done label is full white and cancel is dimmed,
    /// and without changes it is the reverse. OnThemedSetup follows each colour so that it is
    /// applied, and the buttons' interactable state is not touched.
    /// </summary>
    public void ToggleSaveButton(bool enable)
    {
        if (enable)
        {
            doneButton.gameObject.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysWhiteMax;
            doneButton.gameObject.GetComponent<WELRERENText>().OnThemedSetup();
            cancelButton.gameObject.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysWhiteMed;
            cancelButton.gameObject.GetComponent<WELRERENText>().OnThemedSetup();
        }
        else if (!enable)
        {
            doneButton.gameObject.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysWhiteMed;
            doneButton.gameObject.GetComponent<WELRERENText>().OnThemedSetup();
            cancelButton.gameObject.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysWhiteMax;
            cancelButton.gameObject.GetComponent<WELRERENText>().OnThemedSetup();
        }
    }

    /// <summary>
    /// When the toggle is on, every toggle is repainted. For example, index 1 on gives toggle 1 a
    /// green filled oval with white text and toggles 0 and 2 black outlined ovals, and
    /// genderSelected takes the label text. When the toggle is off, only that toggle is repainted
    /// and genderSelected is kept.
    /// </summary>
    public void HandleGenderOptionChange(int toggleIndex)
    {     
        if (toggle[toggleIndex].isOn)
        {
            for (int i = 0; i < toggle.Length; i++)
            {
                if (i == toggleIndex)
                {
                    toggleImage[i].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalFull");
                    toggleImage[i].color = COLOR_GREEN;
                    toggleText[i].color = COLOR_WHITE;
                }
                else
                {
                    toggleImage[i].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalOutlined");
                    toggleImage[i].color = COLOR_BLACK;
                    toggleText[i].color = COLOR_BLACK;
                }
            }

            genderSelected = toggleText[toggleIndex].text;
        }
        else
        {
            toggleText[toggleIndex].color = COLOR_BLACK;
            toggleImage[toggleIndex].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalOutlined");
            toggleImage[toggleIndex].color = COLOR_BLACK;
        }
    }   

    public void DestroyNativeInputfields()
    {
    }

    /// <summary>
    /// With no change it behaves like back. With changes it opens the confirmation popup only if
    /// validation passes; otherwise the validation notifications are all the player sees.
    /// </summary>
    public void SaveButtonClicked() 
    {
        if (IsAnyFieldChanged())
        {
            if (ValidateInputFields())
            {
                savePopup.SetActive(true);
                DestroyNativeInputfields();
                Track.TrackCounter("dialog", "", "", "save_profile", "view","","","","");
            }
        }
        else
        {
            OnBackButtonPressed();
        }
    }
}
