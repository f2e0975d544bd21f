using UnityEngine;
using Xunit;

/// <summary>A returning player's Facebook connect from inside the game, with the servers' and Facebook's stand-ins.</summary>
public class FacebookConnectTests : Part5Test
{
	// From the home list, the friends screen's Facebook connect: the login signs the stand-in's account in, the player has
	// the connect's coins, and the quests downloaded after the login's sync mark the connect quest claimed.
	[Fact]
	public void AFacebookConnectFromTheFriendsScreenCompletes()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		StartTests.SaveReturningPlayer();
		string exceptions = StartTests.RunStart("the home list", StartTests.Home);
		int coins = Economy.TotalCash;
		Pointer.Press(((BottomPanelSingleButton)Part1World.Get(BottomButtonPanel.instance, "friendsSingleButton")).ThisButton.gameObject);
		exceptions += StartTests.RunFrames("the friends screen", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)));
		Pointer.Press(Object.FindObjectOfType<FriendsScreen>().transform.Find("FbConnectButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the connect quest claimed", Claimed);

		Assert.True(exceptions == "", exceptions);
		Assert.True(Util.IsFbLoggedIn() && Claimed());
		Assert.Equal(coins + FaceBookInitializer.FB_CONNECT_COINS_COUNT, Economy.TotalCash);
	}

	static bool Claimed()
	{
		string id = Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.fbConnect);
		return id != "" && Quests.GetInGameProgressFromProgressMap(id).GetField("status").str == "3";
	}
}
