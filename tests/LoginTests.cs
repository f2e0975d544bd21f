using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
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
		SceneKit.ProfileScene();
		GameWorld.UI();
		new GameObject("FTUE").AddComponent<FTUE>();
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

		// The stand-in's account: 27 friends, so the friends list comes in two pages of 25 and 2.
		var friends = string.Join(",", Enumerable.Range(1, 27).Select(i => "{\"id\":\"fb" + i + "\",\"name\":\"Pal " + i + "\"}"));
		string account = Path.Combine(Folder, "account.json");
		File.WriteAllText(account, "{\"id\":\"fb0\",\"token\":\"tok0\",\"name\":\"Fay Lin\",\"email\":\"fay@mail.example\",\"friends\":[" + friends + "]}");
		Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", account);
	}

	/// <summary>The screen is left as hiding leaves it: no longer waiting for an invite link.</summary>
	void System.IDisposable.Dispose()
	{
		FirebaseDynamicLink.linkCallback -= screen.ShowInviteLoginFlow;
		Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null);
		UserWrapper.FbId = UserWrapper.FbAccessToken = UserWrapper.Name = "";
		UserWrapper.LoginType = UserWrapper.LoginTypeEnum.LOGIN_TYPE_GUEST;
		Dispose();
	}

	private T Field<T>(string name, T value)
	{
		typeof(FbLogin).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, value);
		return value;
	}

	// The login server on this machine: every request is kept; psfriends/sync2 is answered with the refids of
	// the account's friends who play (Pal 2 by name, fb27 by Facebook id), anything else fails.
	private static ProfileTestServer LoginServer() => new ProfileTestServer(req =>
	{
		if (req.GetField("a").str != "sync2")
			return GameWorld.Reply(req.GetField("c").str, req.GetField("a").str, new JSONObject(), success: false);
		var d = new JSONObject();
		d.AddField("psfriends", "{\\\"Friends\\\":\\\"Pal 2,ref2,fb2;Zed,ref27,fb27;Pal 99,ref99,fb99\\\"}");
		return GameWorld.Reply("psfriends", "sync", d);
	}, new Uri(PSConstants.LOGIN_SERVER_LOGIN).GetLeftPart(UriPartial.Authority) + "/");

	// The last request of that action the server got (a user sync of that login type, if one is given).
	private static JSONObject Sent(ProfileTestServer server, string action, UserWrapper.LoginTypeEnum? loginType = null)
	{
		lock (server.Requests)
			return server.Requests.LastOrDefault(r => r.GetField("a").str == action && (loginType == null || r.GetField("lt").str == ((int)loginType).ToString()));
	}

	[Fact]
	public void FacebookLoginSyncsTheUserWithTheFacebookLoginType()
	{
		using var server = LoginServer();
		screen.FbConnect();
		GameWorld.RunUntil("the Facebook login sent", () => Sent(server, "login2", UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB) != null);

		var login = Sent(server, "login2", UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB);
		Assert.NotNull(login);
		Assert.Equal("fb0", login.GetField("d").GetField("fbId").str);
		Assert.Equal("tok0", login.GetField("d").GetField("fbAccessToken").str);
		Assert.Equal("Fay Lin", login.GetField("d").GetField("name").str);
		Assert.True(UserWrapper.Permission);
	}

	[Fact]
	public void FacebookFriendsWhoPlayAreMappedFromAllPagesOfTheFriendsList()
	{
		using var server = LoginServer();
		screen.FbConnect();
		GameWorld.RunUntil("the Facebook login sent", () => Sent(server, "login2", UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB) != null);
		FriendsDataManager.Reset();   // no friends from earlier tests

		FriendsDataManager.SyncFriendLists(true);   // as the user sync does once logged in
		GameWorld.RunUntil("the two friends who play", () => FriendsDataManager.fbPlayingFriends.Count == 2);

		Assert.Equal("tok0", Sent(server, "sync2").GetField("d").GetField("fbAccessToken").str);
		Assert.Equal(new[] { "ref2", "ref27" }, FriendsDataManager.fbPlayingFriends);
	}

	[Fact]
	public void CancelledFacebookLoginGivesTheButtonsBack()
	{
		TestAccount.CancelNextLogin = true;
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
