/*
 * Covers guest login and Apple sign-in. GuestScreen builds the guest screen's name field, warning
 * text and alert box. The guest tests check the refusal reasons, the clearing of a made-up name
 * when the screen opens, and trimming. The Apple test starts a sign-in that gets no answer and
 * clears its static callbacks afterwards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class GuestAndAppleLoginTests : FreshStartTest
{
	static AnonymousLogin GuestScreen()
	{
		GameWorld.UI();
		var screen = GameWorld.Add<AnonymousLogin>();
		screen.inputfield = GameWorld.Add<WELRERENInputField>(screen.gameObject, "NameInput");
		screen.inputfield.gameObject.AddComponent<Image>();
		screen.warningText = GameWorld.Add<TextMeshProUGUI>(screen.gameObject, "Warning");
		screen.alertBox = GameWorld.Add<Image>(screen.gameObject, "AlertBox").gameObject;
		screen.alertImage = GameWorld.Add<Image>(screen.alertBox, "AlertImage");
		return screen;
	}

	/// <summary>
	/// Each refused name shows its reason and the alert box, and leaves both the profile name and
	/// FIRST_LAUNCH untouched.
	/// </summary>
	[Theory]
	[InlineData("you idiot", "Invalid Word")]
	[InlineData("Bob$", "Special characters are not allowed")]
	public void GuestNameIsRefusedWithItsReason(string name, string warning)
	{
		var screen = GuestScreen();
		string before = Game.Name;
		screen.inputfield.text = name;

		screen.Login();

		Assert.Equal(warning, screen.warningText.text);
		Assert.True(screen.alertBox.activeSelf);
		Assert.Equal(before, Game.Name);
		Assert.False(PlayerPrefs.HasKey("FIRST_LAUNCH"));
	}

	// A guest whose name is still the one the game made up ("ww_" and digits) finds the name field empty when the guest
	// login popup opens again, as one who has not chosen a name yet.
	[Fact]
	public void MadeUpGuestNameIsNotOfferedInTheNameField()
	{
		var screen = GuestScreen();
		// The submit button is built inactive, so its ButtonController is wired before it wakes.
		var submit = new GameObject("Submit", typeof(RectTransform));
		submit.SetActive(false);
		submit.transform.SetParent(screen.transform, false);
		screen.submitButton = submit.AddComponent<Button>();
		GameWorld.Wire(submit.AddComponent<ButtonController>());
		submit.SetActive(true);
		Game.Name = "ww_48213";
		screen.gameObject.SetActive(false);

		// Turning the screen off and on again reruns its enable step, which should leave the field
		// empty for a made-up name.
		screen.gameObject.SetActive(true);

		Assert.Equal("", screen.inputfield.text);
	}

	[Fact]
	public void ValidGuestNameBecomesProfileNameAndMarksFirstLaunch()
	{
		var screen = GuestScreen();

		// The name is trimmed at both ends before it becomes the profile name.
		Assert.True(screen.AuthenticateAnonymous("  Alice Smith "));

		Assert.Equal("Alice Smith", Game.Name);
		Assert.Equal(1, PlayerPrefs.GetInt("FIRST_LAUNCH"));
	}

	[Fact]
	public void AppleSignInAsksTheNativeSignInAndLeavesPlayerSignedOut()
	{
		var ui = GameWorld.UI();
		GameWorld.Add<AppleSignIn>();
		FirebaseAuthManager.Init();
		// Kept so the test can show the unanswered sign-in leaves the Apple id as it was.
		string appleId = UserWrapper.AppleId;
		try
		{
			AppleSignIn.AttemptAppleSignIn();
			GameWorld.RunUntil("the native sign-in asked for", () => GameWorld.Get(typeof(AppleSignIn), "s_LoginCompletedCallback") != null);

			// The credential check got no answer within 1.5 s, so the native sign-in was asked for; it answers nobody.
			Assert.NotNull(GameWorld.Get(typeof(AppleSignIn), "s_LoginCompletedCallback"));
			Assert.Equal(appleId, UserWrapper.AppleId);
			Assert.False(AppleSignIn.AppleIdConnected);
		}
		finally
		{
			// Both static callbacks are cleared so a later test does not meet a pending sign-in.
			typeof(AppleSignIn).GetField("s_LoginCompletedCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			typeof(AppleSignIn).GetField("s_CredentialStateCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}
	}
}
