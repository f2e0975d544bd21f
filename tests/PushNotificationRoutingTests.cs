using System.Collections.Generic;
using Firebase.Messaging;
using UnityEngine;
using Xunit;

// Push messages as FCM hands them to FirebaseNotificationInitializer, routed by their message type.
public class PushNotificationRoutingTests : AppShellTest
{
	private readonly UIController ui;
	private readonly FirebaseNotificationInitializer push;

	public PushNotificationRoutingTests()
	{
		AppShellTestScene.FreshFolders();
		AppShellTestScene.Bundle("common");
		AssetBundle.RegisterPrefab("Toaster", go =>
		{
			go.AddComponent<RectTransform>();
			go.AddComponent<CanvasGroup>();
			var toaster = go.AddComponent<Toaster>();
			toaster.toasterText = new GameObject("Text", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
			GameObject Icon(string name) { var icon = new GameObject(name, typeof(RectTransform)); icon.SetActive(false); icon.transform.SetParent(go.transform); return icon; }
			toaster.success = Icon("Success"); toaster.error = Icon("Error"); toaster.warning = Icon("Warning"); toaster.info = Icon("Info");
		});
		Toaster.instance = null;
		ui = AppShellTestScene.SleepingController();
		UIController.instance = ui;
		push = new GameObject("FirebaseNotificationInitializer").AddComponent<FirebaseNotificationInitializer>();
	}

	private static MessageReceivedEventArgs Message(string key, string value)
	{
		var message = new FirebaseMessage();
		message.Data[key] = value;
		return new MessageReceivedEventArgs(message);
	}

	private int Queued => ((List<Dictionary<string, string>>)PrivateFields.Get(push, "notifData")).Count;

	[Fact]
	public void InfoMessageWaitsForTheAppThenShowsAsAToastOnce()
	{
		const string info = "{\"message\":\"Server upkeep at 10\",\"displayType\":\"toaster\"}";
		push.OnMessageReceived(null, Message("infoNotifData", info));
		Assert.Equal(1, Queued);
		Assert.True(Toaster.instance == null);

		ui.Set("appLoaded", true);
		push.HandleAllReceivedNotifs();

		var toaster = Toaster.instance;
		Assert.NotNull(toaster);
		Assert.Equal("Server upkeep at 10", toaster.toasterText.text);
		Assert.True(toaster.error.activeSelf);
		Assert.Equal(0, Queued);

		// The same payload again (the click intent of the same push) is handled once only.
		Object.DestroyImmediate(toaster.gameObject);
		push.OnMessageReceived(null, Message("infoNotifData", info));
		Assert.True(Toaster.instance == null);
	}

	[Theory]
	[InlineData(2, true)]      // within 5 s of the app resuming: kept for the app
	[InlineData(60, false)]    // a stale launch request: dropped
	public void LaunchRequestIsKeptOnlyRightAfterTheAppResumes(long secondsSinceResume, bool kept)
	{
		ui.appResume = PSUtil.GetCurrentTimestamp() - secondsSinceResume;
		AdNetwork.adShown = false;

		push.OnMessageReceived(null, Message("gameToLaunch", "g42"));

		Assert.Equal(kept ? 1 : 0, Queued);
	}
}
