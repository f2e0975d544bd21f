using UnityEngine;
using Xunit;

// Game invites from Facebook app requests: the invite button, a login the player cancels (the test's own
// switch on the stand-in) and the game server's reply to the invite-games fetch.
public class FacebookInviteTests : AppShellTest
{
	public FacebookInviteTests()
	{
		var ui = AppShellTestScene.SleepingController();
		ui.networkAvailable = true;
		UIController.instance = ui;
		SceneKit.Sound();
		new GameObject("FaceBookInitializer").AddComponent<FaceBookInitializer>();
		FacebookRequests.RequestIds = "";
		FacebookRequests.inviteGamesFetched = false;
		FacebookRequests.gamesToHandle = false;
		FacebookRequests.inviteGameToLaunch = null;
		UserWrapper.FbId = "";
		UserWrapper.FbAccessToken = "";
	}

	protected override void PutBack()
	{
		FacebookRequests.RequestIds = "";
		FacebookRequests.inviteGamesFetched = false;
		FacebookRequests.gamesToHandle = false;
		FaceBookInitializer.fbLogInProgress = false;
	}

	[Fact]
	public void InviteWhileLoggedOutAsksForLoginAndACancelledLoginLeavesNoInvitesToFetch()
	{
		Facebook.Unity.TestAccount.CancelNextLogin = true;
		FaceBookInitializer.instance.InviteButtonClicked();
		Assert.True(FaceBookInitializer.fbLogInProgress);

		FrameLoop.RunFrame();   // the player closes the login dialog

		Assert.False(FaceBookInitializer.fbLogInProgress);
		Assert.Equal("", UserWrapper.FbId);
		Assert.Equal("", FacebookRequests.RequestIds);

		// With no app requests the fetch is done at once, without a server call, so the sync chain goes on.
		FacebookRequests.GetGamesFromFacebookRequests();
		Assert.True(FacebookRequests.inviteGamesFetched);
	}

	[Fact]
	public void InviteGamesReplyBeforeOpenGamesSyncIsHeldForLater()
	{
		User.OpenGamesSyncDone = false;
		FacebookRequests.RequestIds = "r1,r2";

		FacebookRequests.ResponseHandler("{\"a\":\"gamesFromInvites\",\"c\":\"fbRequest\",\"d\":{\"mpGames\":\"null\",\"oldGameIds\":\"\"}}");

		Assert.Empty(FacebookRequests.InviteGames);
		Assert.Null(FacebookRequests.inviteGameToLaunch);
		Assert.True(FacebookRequests.gamesToHandle);
		Assert.True(FacebookRequests.inviteGamesFetched);
	}
}
