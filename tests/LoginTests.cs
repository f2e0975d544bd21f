using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests : GameTest, System.IDisposable
{
	private readonly FbLogin screen;
	private readonly Button facebook, guest, google;

	public LoginTests()
	{
		Part2Kit.ProfileScene();
		Part2Kit.SilentConnection();
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		new GameObject("FaceBookInitializer").AddComponent<FaceBookInitializer>();
		FbLogin.LoginButtonClick = 0;

		// The login screen as the scene holds it.
		var go = new GameObject("FbLogin");
		go.SetActive(false);
		screen = go.AddComponent<FbLogin>();
		facebook = Field<Button>("fbLoginButtonAndroid", new GameObject("fb").AddComponent<Button>());
		guest = Field<Button>("guestLoginButtonAndroid", new GameObject("guest").AddComponent<Button>());
		google = Field<Button>("googleLoginButtonAndroid", new GameObject("google").AddComponent<Button>());
		foreach (string section in new[] { "androidSection", "iosSection", "loseGameIosSection", "loseGameAndroidSection", "introTextSection" })
			Field<GameObject>(section, new GameObject(section));
		screen.loseGamePopup = new GameObject("loseGamePopup");
		screen.loseGamePopup.AddComponent<Image>();
		new GameObject("panel").AddComponent<RectTransform>().transform.SetParent(screen.loseGamePopup.transform);
		screen.loseGamePopup.SetActive(false);
		go.SetActive(true);
	}

	/// <summary>The screen is left as hiding leaves it: no longer waiting for an invite link.</summary>
	void System.IDisposable.Dispose()
	{
		FirebaseDynamicLink.linkCallback -= screen.ShowInviteLoginFlow;
		Dispose();
	}

	private T Field<T>(string name, T value)
	{
		typeof(FbLogin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, value);
		return value;
	}

	[Fact]
	public void CancelledFacebookLoginGivesTheButtonsBack()
	{
		screen.FbConnect();
		Assert.False(facebook.enabled);
		Assert.Equal(1, FbLogin.LoginButtonClick);

		FrameLoop.Run(2);

		Assert.True(facebook.enabled && guest.enabled && google.enabled);
		Assert.Equal(0, FbLogin.LoginButtonClick);
		Assert.False(FaceBookInitializer.fbLogInProgress);
		Assert.False(Util.IsFbLoggedIn());
	}

	[Fact]
	public void FirstGuestTapWarnsAboutLosingProgress()
	{
		screen.GuestLogin();

		Assert.True(screen.loseGamePopup.activeSelf);
		Assert.Equal(0, FbLogin.LoginButtonClick);
		Assert.True(guest.enabled);
	}
}
