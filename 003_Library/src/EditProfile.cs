/*
 * Lets the player edit their profile. PostShow copies the stored Game values into the input
 * fields, and edits stay in those fields and in genderSelected until SaveClicked validates them,
 * SaveFields writes them back and a chosen picture is moved into place. Back and BackButtonClicked
 * close open popups first, then either hide at once when nothing differs from the stored values or
 * open the save popup, whose buttons lead to SaveClicked or DontSaveClicked.
 * Experiments.NewUILayout picks between the single gender label with its popup and the row of
 * gender toggles with a Done button.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditProfile : MonoBehaviour
{
	private void Awake()
	{
		// Stores the single instance and its GameObject, which OnEnable and Hide hand to AdNetwork
		// as the active screen.
		instance = this;
		this.screen = gameObject;
	}

	private void OnEnable()
	{
		AdNetwork.curActiveScreen = this.screen;
		// Runs the banner check with screen id 18 each time the screen is enabled, the same id
		// PostShow puts in Util.CurScreen.
		AdNetwork.instance.CheckAndShowBannerAd(18, false);
	}

	public void PostShow()
	{
		Util.CurScreen = 18;
		Track.TrackCounter("dialog", "", "", "edit_profile", "view", "", "", "", "");
		// Fills an empty first name, last name, email or gender from other stored data before the
		// fields are read, so the form shows known values.
		CheckAndFillGameData();
		if (!string.IsNullOrEmpty(Game.FirstName))
		{
			this.firstName.text = Game.FirstName;
			// Done starts enabled only when a stored first name exists; ToggleDoneButton does
			// nothing outside the new layout.
			ToggleDoneButton(true);
		}
		else
		{
			ToggleDoneButton(false);
		}
		if (!string.IsNullOrEmpty(Game.LastName))
		{
			this.lastName.text = Game.LastName;
		}
		if (!string.IsNullOrEmpty(Game.Email))
		{
			this.email.text = Game.Email;
		}
		this.phoneNumber.text = Game.PhoneNumber;
		this.genderSelected = Game.Gender;
		if (Experiments.NewUILayout != 1)
		{
			// In the old layout a placeholder or empty gender is written to Game.Gender as
			// "Gender" and shown as the label text.
			if (this.genderSelected == "Gender" || this.genderSelected == "")
			{
				TMP_Text tmp_Text = this.gender;
				string text = "Gender";
				Game.Gender = text;
				tmp_Text.text = text;
				this.gender.color = Constants.COLOR_TEXT_WHITE;
			}
			else
			{
				this.gender.text = this.genderSelected;
				this.gender.color = Constants.COLOR_TEXT_WHITE;
			}
		}
		// Reset on every showing, so Update reports the first focus of each field once per visit.
		this.firstNameTrackSent = false;
		this.lastNameTrackSent = false;
		this.emailTrackSent = false;
		this.phoneTrackSent = false;
		LoadUserImage(null);
		if (Experiments.NewUILayout == 1)
		{
			// Under the new layout each edit of the first name enables or disables Done, so
			// clearing the field to "" disables it.
			this.firstName.onValueChanged.AddListener(delegate(string _)
			{
				string text2 = firstName.text;
				if (!string.IsNullOrEmpty(text2))
				{
					ToggleDoneButton(true);
				}
				else
				{
					ToggleDoneButton(false);
				}
			});
			for (int i = 0; i < this.toggle.Length; i++)
			{
				// Copies the loop index so each listener keeps its own toggle index rather than
				// the final value of i.
				int index = i;
				this.toggle[index].onValueChanged.AddListener(delegate(bool _)
				{
					HandleGenderOptionChange(index);
				});
			}
		}
	}

	private void Update()
	{
		// Polls focus every frame; the flag turns the first focus of a field into a single
		// tracking event.
		if (!this.firstNameTrackSent && this.firstName.isFocused)
		{
			Track.TrackCounter("dialog", "", "", "edit_profile", "first_name", "", "", "", "");
			this.firstNameTrackSent = true;
		}
		if (!this.lastNameTrackSent && this.lastName.isFocused)
		{
			Track.TrackCounter("dialog", "", "", "edit_profile", "last_name", "", "", "", "");
			this.lastNameTrackSent = true;
		}
		if (!this.emailTrackSent && this.email.isFocused)
		{
			Track.TrackCounter("dialog", "", "", "edit_profile", "email", "", "", "", "");
			this.emailTrackSent = true;
		}
		if (!this.phoneTrackSent && this.phoneNumber.isFocused)
		{
			Track.TrackCounter("dialog", "", "", "edit_profile", "phone", "", "", "", "");
			this.phoneTrackSent = true;
		}
	}

	public void BackButtonClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "edit_profile", "back", "", "", "", "");
		// Hides without a prompt only if no picture change is pending and every field equals its
		// stored value; any difference goes through validation first.
		if (!this.newImageUploaded && !this.imageChangedTOFB && this.firstName.text == Game.FirstName && this.lastName.text == Game.LastName && this.email.text == Game.Email && this.phoneNumber.text == Game.PhoneNumber && this.genderSelected == Game.Gender)
		{
			Hide();
			return;
		}
		// When validation fails, ValidateInputFields has already reverted the bad field and shown
		// a notice, and the save popup stays closed.
		if (ValidateInputFields())
		{
			HideKeyboardDestroy();
			this.savePopup.SetActive(true);
			Track.TrackCounter("dialog", "", "", "save_profile", "view", "", "", "", "");
		}
	}

	public bool ValidateInputFields()
	{
		// Only fields that differ from their stored value are checked, so an unchanged stored
		// value always passes.
		bool result = true;
		// Only one problem is reported per call: last name and email are checked only when the
		// first name passes, and email only when the last name passes too.
		if (this.firstName.text != Game.FirstName)
		{
			if (this.firstName.text.Trim() == string.Empty)
			{
				UIController.instance.ShowInPlayNotif(string.Empty, "First name can not be empty", null, 0, Array.Empty<object>());
				// The rejected entry is replaced by the stored value, so the next call passes for
				// this field.
				this.firstName.text = Game.FirstName;
				result = false;
			}
			else if (!Util.isNameValid(this.firstName.text))
			{
				UIController.instance.ShowInPlayNotif(string.Empty, "Invalid name", null, 0, Array.Empty<object>());
				this.firstName.text = Game.FirstName;
				result = false;
			}
		}
		if (result && this.lastName.text != Game.LastName && !Util.isNameValid(this.lastName.text))
		{
			UIController.instance.ShowInPlayNotif("", "Invalid name", null, 0, Array.Empty<object>());
			this.lastName.text = Game.LastName;
			result = false;
		}
		else if (result && this.email.text != Game.Email && !Util.isEmailValid(this.email.text))
		{
			UIController.instance.ShowInPlayNotif(string.Empty, "Invalid email", null, 0, Array.Empty<object>());
			this.email.text = Game.Email;
			result = false;
		}
		return result;
	}

	public void Hide()
	{
		// Deactivates rather than destroys the screen. It clears pending picture state so the next
		// visit starts without it, then restores screen id 5 and that screen's banner.
		this.screen.SetActive(false);
		Util.CurScreen = 5;
		this.newImageUploaded = false;
		this.imageFilePath = null;
		this.imageChangedTOFB = false;
		AdNetwork.curActiveScreen = this.screen;
		AdNetwork.instance.CheckAndShowBannerAd(5, false);
	}

	public void ShowGenderPopup()
	{
		HideKeyboardDestroy();
		this.genderPopup.SetActive(true);
		Track.TrackCounter("dialog", "", "", "edit_profile", "gender", "", "", "", "");
	}

	public void GenderOptionClicked(int option)
	{
		HideKeyboardDestroy();
		this.gender.color = Constants.COLOR_TEXT_WHITE;
		// Option 1 shows Male and option 2 Female; any other value resets to the "Gender"
		// placeholder. The label text then becomes genderSelected.
		if (option == 1)
		{
			this.gender.text = "Male";
		}
		else if (option == 2)
		{
			this.gender.text = "Female";
		}
		else
		{
			this.gender.text = "Gender";
			this.gender.color = Constants.COLOR_TEXT_WHITE;
		}
		this.genderSelected = this.gender.text;
		this.genderPopup.SetActive(false);
	}

	public void SaveClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "save_profile", "save", "", "", "", "");
		// If validation fails, nothing is saved and the save popup stays open.
		if (!ValidateInputFields())
		{
			return;
		}
		SaveFields();
		this.savePopup.SetActive(false);
		if (this.newImageUploaded)
		{
			// The picked image sits under persistentDataPath by the relative name from
			// LoadUserImage and is moved to the fixed name mypic.jpeg. Any older copy is deleted
			// first, because File.Move throws when the target exists.
			string text = Application.persistentDataPath + "/" + this.imageFilePath;
			string text2 = Application.persistentDataPath + "/mypic.jpeg";
			if (System.IO.File.Exists(text2))
			{
				System.IO.File.Delete(text2);
			}
			System.IO.File.Move(text, text2);
			ProfileScreen.instance.LoadUserImage("mypic.jpeg");
			UIController.instance.uploadPhotoToServer("mypic.jpeg");
			if (Experiments.NewUILayout != 0 && ProfilePanelV2.instance != null)
			{
				ProfilePanelV2.instance.UpdatePlayerProfilePic("mypic.jpeg");
			}
		}
		if (this.imageChangedTOFB)
		{
			// Choosing the Facebook picture clears the local path and ProfilePic, then stores the
			// displayed sprite as JPEG bytes, Base64-encoded, under the user's ref id.
			Game.LocalProfilePicPath = "";
			Game.ProfilePic = 0;
			byte[] array = playerImage.sprite.texture.EncodeToJPG();
			LoadImage.instance.updateSpriteMapAndImageDictionary(User.RefId, playerImage.sprite, Convert.ToBase64String(array));
			ProfileScreen.instance.LoadUserImage(null);
			if (Experiments.NewUILayout != 0 && ProfilePanelV2.instance != null)
			{
				ProfilePanelV2.instance.UpdatePlayerProfilePic("mypic.jpeg");
			}
		}
		// Name and classifier data are refreshed on every save, even when only the picture
		// changed.
		ProfileScreen.instance.UpdatePlayerName();
		if (Experiments.NewUILayout != 0 && ProfilePanelV2.instance != null)
		{
			ProfilePanelV2.instance.UpdatePlayerName();
		}
		ClassifierDataTracking.UpdateGender();
		ClassifierDataTracking.UpdateProfilePicture();
		Hide();
	}

	public void DontSaveClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "save_profile", "discard", "", "", "", "");
		ResetFields();
		this.savePopup.SetActive(false);
		Hide();
	}

	public void ResetFields()
	{
		// Restores the stored values, turns every toggle off and restyles it, then turns on the
		// toggle matching the stored gender. A gender other than the three labels leaves all
		// toggles off.
		this.firstName.text = Game.FirstName;
		this.lastName.text = Game.LastName;
		this.email.text = Game.Email;
		this.phoneNumber.text = Game.PhoneNumber;
		this.genderSelected = Game.Gender;
		this.toggle[0].isOn = false;
		HandleGenderOptionChange(0);
		this.toggle[1].isOn = false;
		HandleGenderOptionChange(1);
		this.toggle[2].isOn = false;
		HandleGenderOptionChange(2);
		if (this.genderSelected == "Male")
		{
			this.toggle[0].isOn = true;
			HandleGenderOptionChange(0);
			return;
		}
		if (this.genderSelected == "Female")
		{
			this.toggle[1].isOn = true;
			HandleGenderOptionChange(1);
			return;
		}
		if (this.genderSelected == "Do not share")
		{
			this.toggle[2].isOn = true;
			HandleGenderOptionChange(2);
		}
	}

	public void SaveFields()
	{
		// The tracking source is "fb" when logged in with Facebook, otherwise "guest".
		string text = "guest";
		if (Util.IsFbLoggedIn())
		{
			text = "fb";
		}
		if (this.firstName.text != Game.FirstName || this.lastName.text != Game.LastName)
		{
			Game.FirstName = this.firstName.text;
			Game.LastName = this.lastName.text;
			// Joins both parts with a space and trims, so first "Ann" with an empty last name
			// gives "Ann", not "Ann ".
			Game.Name = (Game.FirstName + " " + Game.LastName).Trim();
			Track.TrackCounter("user", text, "success", "", "name", "", "", "", "");
		}
		if (this.email.text != Game.Email)
		{
			Game.Email = this.email.text;
			Track.TrackCounter("user", text, "success", "", "email", "", "", "", "");
		}
		if (this.phoneNumber.text != Game.PhoneNumber)
		{
			Game.PhoneNumber = this.phoneNumber.text;
			Track.TrackCounter("user", text, "success", "", "phone", "", "", "", "");
		}
		// When the label is assigned, its text replaces genderSelected before the comparison.
		if (this.gender != null)
		{
			this.genderSelected = this.gender.text;
		}
		if (this.genderSelected != Game.Gender)
		{
			// A placeholder or empty gender is saved as is but tracked as dont_share.
			if (this.genderSelected == "Gender" || this.genderSelected == "")
			{
				Game.Gender = this.genderSelected;
				Track.TrackCounter("user", text, "success", "dont_share", "gender", "", "", "", "");
				return;
			}
			Game.Gender = this.genderSelected;
			Track.TrackCounter("user", text, "success", this.genderSelected, "gender", "", "", "", "");
		}
	}

	public void LoadUserImage(string filename = null)
	{
		Debug.Log("Loading image = " + filename);
		// Shows the stored or named image. A non-empty filename also marks a pending upload, which
		// SaveClicked moves into place and Hide discards.
		LoadImage.instance.LoadLocalImage(this.playerImage.GetComponent<Image>(), this.nameLetter, User.RefId, User.FbId, Game.Name, null, filename, false, 0, null, 0);
		if (!string.IsNullOrEmpty(filename))
		{
			this.newImageUploaded = true;
			this.imageFilePath = filename;
		}
	}

	public void SelectPhoto()
	{
		HideKeyboardDestroy();
		// Facebook users first choose between their Facebook picture and the gallery; others go
		// straight to the gallery.
		if (Util.IsFbLoggedIn())
		{
			this.choosePic.SetActive(true);
			return;
		}
		ChoosePhotoFromGallery();
	}

	public void ChoosePhotoFromGallery()
	{
		if (this.choosePic.activeSelf)
		{
			this.choosePic.SetActive(false);
		}
		Util.ChoosePhotoFromGallery("profile");
	}

	public void ChooseFBPic()
	{
		if (this.choosePic.activeSelf)
		{
			this.choosePic.SetActive(false);
		}
		// Loads the Facebook picture into playerImage in a coroutine and sets the flag, so
		// SaveClicked later stores whatever sprite is displayed.
		base.StartCoroutine(LoadImage.instance.LoadImageFromFB(this.playerImage, User.FbId, this.nameLetter, Game.Name));
		this.imageChangedTOFB = true;
	}

	public void CheckAndFillGameData()
	{
		// Splits the full name only when both parts are empty and a full name exists.
		if (Game.FirstName == "" && Game.LastName == "" && Game.Name != "")
		{
			Game.SetFirstAndLastName(Game.Name);
		}
		if (Game.Email == "" && User.Email != "")
		{
			Game.Email = User.Email;
		}
		if (Game.Gender == "" && User.Gender != "")
		{
			Game.Gender = User.Gender;
		}
	}

	public void Back()
	{
		HideKeyboardDestroy();
		// Each press closes the gender popup first, then the picture chooser, and runs the
		// back-button flow only when neither is open.
		if (instance.genderPopup.activeSelf)
		{
			this.genderPopup.SetActive(false);
			return;
		}
		if (instance.choosePic.activeSelf)
		{
			this.choosePic.SetActive(false);
			return;
		}
		BackButtonClicked();
	}

	public void HideKeyboardDestroy()
	{
		// Closes the native keyboard of all four fields before a popup opens or the screen is
		// left.
		this.firstName.GetComponent<NativeEditBox>().HideKeyboard();
		this.lastName.GetComponent<NativeEditBox>().HideKeyboard();
		this.email.GetComponent<NativeEditBox>().HideKeyboard();
		this.phoneNumber.GetComponent<NativeEditBox>().HideKeyboard();
	}

	public void ToggleDoneButton(bool enable)
	{
		// Only the new layout uses the Done button; the checks write interactable only when it
		// changes.
		if (Experiments.NewUILayout == 1)
		{
			if (enable && !this.doneButton.interactable)
			{
				this.doneButton.interactable = true;
				return;
			}
			if (!enable && this.doneButton.interactable)
			{
				this.doneButton.interactable = false;
			}
		}
	}

	public void HandleGenderOptionChange(int toggleIndex)
	{
		// An enabled toggle gets the filled green style and its label becomes genderSelected,
		// while every other toggle gets the outlined style. A disabled toggle only restyles itself
		// and leaves genderSelected unchanged.
		if (this.toggle[toggleIndex].isOn)
		{
			for (int i = 0; i < this.toggle.Length; i++)
			{
				if (i == toggleIndex)
				{
					this.toggleImage[i].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvelBtn_noshadow");
					this.toggleImage[i].color = EditProfile.COLOR_GREEN;
					this.toggleText[i].color = EditProfile.COLOR_WHITE;
				}
				else
				{
					this.toggleImage[i].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalOutlined");
					this.toggleImage[i].color = EditProfile.COLOR_BLACK;
					this.toggleText[i].color = EditProfile.COLOR_BLACK;
				}
			}
			this.genderSelected = this.toggleText[toggleIndex].text;
			return;
		}
		this.toggleText[toggleIndex].color = EditProfile.COLOR_BLACK;
		this.toggleImage[toggleIndex].sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalOutlined");
		this.toggleImage[toggleIndex].color = EditProfile.COLOR_BLACK;
	}

	public static EditProfile instance;

	[Space]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public InputField firstName;

	public InputField lastName;

	public InputField email;

	public InputField phoneNumber;

	public TMP_Text gender;

	public GameObject genderPopup;

	public GameObject savePopup;

	public GameObject choosePic;

	public Image playerImage;

	public TMP_Text nameLetter;

	/// <summary>
	/// The pending gender, compared with Game.Gender to detect a change.
	/// </summary>
	private string genderSelected = "";

	private bool firstNameTrackSent;

	private bool lastNameTrackSent;

	private bool emailTrackSent;

	private bool phoneTrackSent;

	/// <summary>
	/// Set when the Facebook picture is chosen; SaveClicked then stores the displayed sprite.
	/// </summary>
	private bool imageChangedTOFB = false;

	private bool newImageUploaded = false;

	/// <summary>
	/// Name, relative to persistentDataPath, of a picked image awaiting save.
	/// </summary>
	private string imageFilePath = null;

	private GameObject screen;

	private static Color32 COLOR_BLACK = new Color32(40, 40, 40, byte.MaxValue);

	private static Color32 COLOR_GREEN = new Color32(23, 198, 0, byte.MaxValue);

	private static Color32 COLOR_WHITE = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue);

	private static Color32 COLOR_WHITE_DISABLED = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 77);

	[Space]
	[Header("NEW UI REFEREENCES")]
	public Button doneButton;

	/// <summary>
	/// Parallel arrays: toggle i is styled through toggleImage[i] and toggleText[i]. ResetFields
	/// expects at least three toggles, in the order Male, Female, Do not share.
	/// </summary>
	public Toggle[] toggle;

	public Image[] toggleImage;

	public TMP_Text[] toggleText;
}
