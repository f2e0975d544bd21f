/*
 * Starts Firebase in a profile scene whose sync id is "fb-user" and checks its crash logs, dynamic
 * links and remote config, each test first resetting the statics it reads. Start-up adds the
 * components and runs frames until FirebaseDynamicLink reports Firebase initialised, and the crash
 * records, the saved mini-game link and the fetched config are read only after that. Link typing
 * and the manual link handler are called directly, without frames.
 */
using Firebase.Crashlytics;
using UnityEngine;
using Xunit;

public class FirebaseTests : GameTest
{
	public FirebaseTests()
	{
		SceneKit.ProfileScene();
		// The crash logs are expected to carry this sync id as their user id.
		UserWrapper.SyncId = "fb-user";
		SceneKit.SilentConnection();
	}

	[Fact]
	public void BootstrapStartsFirebaseAndCrashLogging()
	{
		FirebaseDynamicLink.firebaseInitialized = false;
		// Records is locked both here and where it is read, and it is cleared so that only this
		// test's logs count. The log just below goes out before Firebase is up, and the test
		// expects it to be absent afterwards.
		lock (Crashlytics.Records) Crashlytics.Records.Clear();
		FirebaseCrashlyticsManager.Log("before firebase");

		new GameObject("LocalNotifHandler").AddComponent<LocalNotifHandler>();
		new GameObject("FirebaseNotificationInitializer").AddComponent<FirebaseNotificationInitializer>();
		new GameObject("FirebaseDynamicLink").AddComponent<FirebaseDynamicLink>();
		GameWorld.RunUntil("Firebase initialised", () => FirebaseDynamicLink.firebaseInitialized);
		FrameLoop.RunFrame();

		lock (Crashlytics.Records)
		{
			Assert.DoesNotContain(Crashlytics.Records, r => r.Contains("before firebase"));
			Assert.Contains(Crashlytics.Records, r => r.Contains("Firebase init success"));
		}
		Assert.Equal("fb-user", Crashlytics.UserId);
	}

	// The broadcast carousel asks for its mini game link (type 9) to be saved; its messenger share reads it back by that key.
	[Fact]
	public void MiniGameLinkIsSavedUnderTheKeyTheBroadcastShareReads()
	{
		// The key is deleted first so that a link saved by an earlier run cannot end the wait
		// below.
		PlayerPrefs.DeleteKey("CONSTANT_MINI_9_DYNAMIC_LINK");
		FirebaseDynamicLink.firebaseInitialized = false;
		new GameObject("FirebaseDynamicLink").AddComponent<FirebaseDynamicLink>();
		GameWorld.RunUntil("Firebase initialised", () => FirebaseDynamicLink.firebaseInitialized);

		FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(DeepLinkScreenName.MINI_GAME_9), true, true, DeepLinkScreenName.MINI_GAME_9);
		GameWorld.RunUntil("the mini game link saved", () => PlayerPrefs.GetString("CONSTANT_MINI_9_DYNAMIC_LINK") != "");

		Assert.StartsWith("https://game.example/wpfr?data=", PlayerPrefs.GetString("CONSTANT_MINI_9_DYNAMIC_LINK"));
	}

	/// <summary>
	/// As these cases expect, the type comes from the text after "data=". A leading gna, gfna, gcna
	/// or gbna code picks its invite type; otherwise a fourth field of 6 or 9 picks the dictionary
	/// or mini-game type, and any other fourth field, or fewer than four fields, gives the default.
	/// </summary>
	[Theory]
	[InlineData("https://l.example/?data=gna:g1_x:ref", FirebaseDynamicLink.LINK_TYPE_NON_APP_INVITE)]
	[InlineData("https://l.example/?data=gfna:g1_x:ref", FirebaseDynamicLink.LINK_TYPE_FRIEND_NON_APP_INVITE)]
	[InlineData("https://l.example/?data=gcna:g1_x:ref", FirebaseDynamicLink.LINK_TYPE_CONTACT_NON_APP_INVITE)]
	[InlineData("https://l.example/?data=gbna:g1_x:ref", FirebaseDynamicLink.LINK_TYPE_BROADCAST_GAME)]
	[InlineData("https://l.example/?data=a:b:ref:6&tracker=x", FirebaseDynamicLink.LINK_TYPE_SHARE_DICTIONARY)]
	[InlineData("https://l.example/?data=a:b:ref:9", FirebaseDynamicLink.LINK_TYPE_MINI_9_GAME)]
	[InlineData("https://l.example/?data=a:b:ref:4", FirebaseDynamicLink.LINK_TYPE_DEFAULT)]
	[InlineData("https://l.example/?data=a:b", FirebaseDynamicLink.LINK_TYPE_DEFAULT)]
	public void LinkTypeComesFromItsData(string link, int type)
	{
		Assert.Equal(type, FirebaseDynamicLink.getLinkType(link));
	}

	[Fact]
	public void LinkFromIntentIsHeldUntilTheGameIsReady()
	{
		var links = new GameObject("FirebaseDynamicLink").AddComponent<FirebaseDynamicLink>();
		FirebaseDynamicLink.LinkReceived = false;
		FirebaseDynamicLink.receivedUrl = "";
		int calls = 0;
		FirebaseDynamicLink.voidFunction onLink = () => calls++;
		FirebaseDynamicLink.linkCallback += onLink;
		try
		{
			// Two fields are too few, so no callback runs and LinkReceived stays false.
			links.HandleDynamicLinkReceivedManually("a:b");
			Assert.Equal(0, calls);
			Assert.False(FirebaseDynamicLink.LinkReceived);

			links.HandleDynamicLinkReceivedManually("a:b:inviter:5");
			Assert.Equal(1, calls);
			Assert.True(FirebaseDynamicLink.LinkReceived);
			// The held link is kept with "=" before its data.
			Assert.Equal("=a:b:inviter:5", FirebaseDynamicLink.receivedUrl);
		}
		finally
		{
			// This runs even if an assertion fails, so the static callback and flag do not reach
			// later tests.
			FirebaseDynamicLink.linkCallback -= onLink;
			FirebaseDynamicLink.LinkReceived = false;
		}
	}

	[Fact]
	public void RemoteConfigSetsThePredictionDefaultsAndFetchesOnceFirebaseIsUp()
	{
		FirebaseDynamicLink.firebaseInitialized = true;
		// With lastFetched at -1, the wait below passes only once a fetch has set it. Clearing the
		// private setDefaultValues flag makes sync set the defaults again.
		FirebaseRemoteConfig.lastFetched = -1;
		// As at a fresh start: no defaults set yet.
		typeof(FirebaseRemoteConfig).GetField("setDefaultValues", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);

		FirebaseRemoteConfig.sync();
		GameWorld.RunUntil("the remote config fetched", () => FirebaseRemoteConfig.lastFetched > 0);

		var config = Firebase.RemoteConfig.FirebaseRemoteConfig.DefaultInstance;
		Assert.Equal("0", config.GetValue(FirebasePredictions.d10PlusKey).StringValue);
		Assert.Equal("0", config.GetValue(FirebasePredictions.d3PlusKey).StringValue);
	}
}
