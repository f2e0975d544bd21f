/*
 * Checks that the player's ids, name and privacy-law reply survive a save and reload, and that a
 * player with nothing saved gets a generated tracking id that is also stored in player prefs. Each
 * test starts from fresh folders with isOldUser cleared, and PutBack blanks the shared static name
 * and privacy law afterwards.
 */
using Library;
using UnityEngine;
using Xunit;

public class UserDataTests : AppShellTest
{
	public UserDataTests()
	{
		AppShellTestScene.FreshFolders();
		UIController.isOldUser = false;
	}

	[Fact]
	public void PrivacyReplyIsSavedWithThePlayerAndLoadedBackOnNextStart()
	{
		UserWrapper.PsId = "ps-1";
		UserWrapper.SyncId = "sync-1";
		UserWrapper.Name = "Ann Lee";

		// The privacy reply is expected to save the player data too, so the fields are blanked
		// afterwards to prove that LoadUserData restores them from storage rather than from
		// memory.
		UserWrapper.responseHandler("{\"a\":\"privacy\",\"c\":\"user\",\"s\":true,\"d\":{\"v\":\"7\",\"p\":\"gdpr\"}}", "");
		UserWrapper.PsId = "";
		UserWrapper.SyncId = "";
		UserWrapper.Name = "";
		PrivacyPolicy.ApplicablePrivacyLaw = "";

		Assert.True(UserWrapper.LoadUserData());
		Assert.Equal("ps-1", UserWrapper.PsId);
		Assert.Equal("sync-1", UserWrapper.SyncId);
		Assert.Equal("Ann Lee", UserWrapper.Name);
		Assert.Equal("gdpr", PrivacyPolicy.ApplicablePrivacyLaw);
	}

	[Fact]
	public void NewPlayerHasNoSavedDataAndGetsAKeptTrackingId()
	{
		// Clears the private cached tracking id so that reading TrackingId has to make a new one,
		// which must be two alphanumeric runs joined by a hyphen.
		typeof(UserWrapper).GetField("trackingId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");

		Assert.False(UserWrapper.LoadUserData());
		Assert.Matches("^[0-9A-Za-z]+-[0-9A-Za-z]+$", UserWrapper.TrackingId);
		Assert.Equal(UserWrapper.TrackingId, PlayerPrefs.GetString("PREF_TRACKING_ID"));
	}

	protected override void PutBack()
	{
		UserWrapper.Name = "";
		PrivacyPolicy.ApplicablePrivacyLaw = "";
	}
}
