/*
 * Checks that IntentReceiver puts lines saved in firebaseInfo.dat, in the persistent data folder,
 * ahead of the live click data and then deletes the file. It also checks that a dynamic link is
 * stored in the static dynamicLinkData.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class IntentIntakeTests : ServerValuesTest
{
	[Fact]
	public void NotificationClickTakesSavedLinesFirstThenDeletesFile()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		var file = Path.Combine(Application.persistentDataPath, "firebaseInfo.dat");
		File.WriteAllLines(file, new[] { "saved-1", "saved-2" });
		var receiver = new GameObject("IntentReceiver").AddComponent<IntentReceiver>();

		receiver.NotifClickReceiver("tap");

		// Handling the click also registers the receiver as the static instance.
		Assert.Same(receiver, IntentReceiver.instance);
		Assert.Equal(new[] { "saved-1", "saved-2", "tap" }, receiver.notifData);
		Assert.False(File.Exists(file));
	}

	[Fact]
	public void DynamicLinkIsKeptUntilTheAppHasLoaded()
	{
		var receiver = new GameObject("IntentReceiver").AddComponent<IntentReceiver>();

		receiver.HandleDynamicLinkReceivedFromIntent("https://link.example/x");

		Assert.Equal("https://link.example/x", IntentReceiver.dynamicLinkData);
	}
}
