/*
 * Builds the EditProfileV2 popup by hand, each field on its own GameObject, for a player named Old
 * Name. A valid save splits the name into first and last name and stores email, about and the
 * dirty flag. If any field is invalid, nothing in the profile changes. The last test uses the
 * older EditProfile screen, whose back button turns down a bad email.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class EditProfileTests : GameTest, System.IDisposable
{
	private readonly EditProfileV2 popup;

	public EditProfileTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		SceneKit.Sound();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		new GameObject("LoadImage").AddComponent<LoadImage>();
		// Both calls are needed: first name Old and last name Name are the baseline the invalid
		// cases check against.
		Game.SetFirstAndLastName("Old Name");
		Game.Name = "Old Name";
		Game.Email = "old@mail.test";
		Game.About = "";

		// The popup as the profile screen's prefab holds it.
		popup = new GameObject("EditProfileV2").AddComponent<EditProfileV2>();
		popup.playerName = Input("name");
		popup.about = Input("about");
		popup.email = Input("email");
		popup.phoneNumber = Input("phone");
		popup.dateOfBirth = new GameObject("dob").AddComponent<TextMeshProUGUI>();
		popup.savePopup = new GameObject("savePopup");
		popup.choosePic = new GameObject("choosePic");
		popup.choosePic.SetActive(false);
		popup.playerImage = new GameObject("image").AddComponent<Image>();
		popup.nameLetter = new GameObject("letter").AddComponent<TextMeshProUGUI>();
		popup.doneButton = new GameObject("done").AddComponent<Button>();
		popup.doneButton.gameObject.AddComponent<WELRERENText>();
		popup.cancelButton = new GameObject("cancel").AddComponent<Button>();
		popup.cancelButton.gameObject.AddComponent<WELRERENText>();
		popup.playerName.text = "Old Name";
		popup.email.text = Game.Email;
		popup.phoneNumber.text = Game.PhoneNumber;
		// Fields start from the stored values, so fields the test leaves alone save what is
		// already there.
		popup.dateOfBirth.text = Game.DateOfBirth;
	}

	/// <summary>The popup is destroyed as closing the profile screen does, which drops its profile-picture handler.</summary>
	void System.IDisposable.Dispose()
	{
		Object.DestroyImmediate(popup.gameObject);
		Dispose();
	}

	private static WELRERENInputField Input(string name)
	{
		return new GameObject(name).AddComponent<WELRERENInputField>();
	}

	[Fact]
	public void SavedProfileUpdatesThePlayer()
	{
		popup.playerName.text = "Ada Lovelace";
		popup.email.text = "ada@mail.test";
		popup.about.text = "likes long words";

		popup.SaveClicked();

		// The name is split at the space; the full text is also kept as Name.
		Assert.Equal("Ada", Game.FirstName);
		Assert.Equal("Lovelace", Game.LastName);
		Assert.Equal("Ada Lovelace", Game.Name);
		Assert.Equal("ada@mail.test", Game.Email);
		Assert.Equal("likes long words", Game.About);
		Assert.True(Game.dirtyBit);
	}

	/// <summary>
	/// The cases are: a symbol in the name, a 17-letter first name, an empty first name (leading
	/// space), and an email without @. Each must leave first name, last name and email unchanged.
	/// </summary>
	[Theory]
	[InlineData("Ad@m Smith", "new@mail.test")]
	[InlineData("Bartholomewxxxxxx Smith", "new@mail.test")]
	[InlineData(" Smith", "new@mail.test")]
	[InlineData("New Name", "not-an-email")]
	public void InvalidFieldKeepsTheWholeProfile(string name, string email)
	{
		popup.playerName.text = name;
		popup.email.text = email;

		popup.SaveClicked();

		// Even when only the email is bad, the valid new name is not stored either.
		Assert.Equal("Old", Game.FirstName);
		Assert.Equal("Name", Game.LastName);
		Assert.Equal("old@mail.test", Game.Email);
	}

	// The older edit profile screen (EditProfile): a new first name does not let a bad email through to the save.
	[Fact]
	public void OlderEditProfileTurnsDownABadEmailBesideANewFirstName()
	{
		var go = new GameObject("EditProfile");
		// Inactive, so Unity holds back the screen's Awake and Start.
		go.SetActive(false);
		var edit = go.AddComponent<EditProfile>();
		// Each field gets a NativeEditBox beside the InputField and starts with the given text.
		InputField Field(string name, string text)
		{
			var field = new GameObject(name).AddComponent<InputField>();
			field.gameObject.AddComponent<NativeEditBox>();
			field.text = text;
			return field;
		}
		edit.firstName = Field("first", "Ada");
		// Last name and phone match the stored profile; only first name and email differ.
		edit.lastName = Field("last", Game.LastName);
		edit.email = Field("email", "not-an-email");
		edit.phoneNumber = Field("phone", Game.PhoneNumber);
		edit.savePopup = new GameObject("savePopup");
		edit.savePopup.SetActive(false);

		edit.BackButtonClicked();

		// The bad email is turned down: the save popup stays hidden and the field goes back to the
		// stored email.
		Assert.False(edit.savePopup.activeSelf);
		Assert.Equal("old@mail.test", edit.email.text);
	}
}
