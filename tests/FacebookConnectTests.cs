using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A returning player's Facebook connect from inside the game, with the servers' and Facebook's stand-ins.</summary>
public class FacebookConnectTests : StateRestoringTest
{
	// From the home list, the friends screen: a name searched there shows a row for each player found, bob, who plays on a
	// device of his own, and no other. Its Facebook connect: the login signs the stand-in's account in, the player has the
	// connect's coins, and the quests downloaded after the login's sync mark the connect quest claimed.
	[Fact]
	public void FromTheFriendsScreenANameSearchListsItsPlayersAndAFacebookConnectCompletes()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		FurtherOnScreensTests.Device("user", "login2", "{\"syncId\":\"bob\",\"name\":\"Bob Stone\"}");
		StartTests.SaveReturningPlayer();
		string exceptions = StartTests.RunStart("the home list", StartTests.Home);
		int coins = Economy.TotalCash;
		Pointer.Press(((BottomPanelSingleButton)GameWorld.Get(BottomButtonPanel.instance, "friendsSingleButton")).ThisButton.gameObject);
		exceptions += StartTests.RunFrames("the friends screen", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(FriendsScreen)));
		Object.FindObjectOfType<FriendsScreen>().searchInputfield.Select();
		exceptions += WiredTapsTests.Type("Bob\r", "the name search's rows", () => Object.FindObjectOfType<UsernameScreen>()?.panelContainer.activeSelf == true);
		var rows = Object.FindObjectOfType<UsernameScreen>().GetComponentsInChildren<FriendPanel>().Select(row => row.playerName.text).ToArray();
		Pointer.Press(Object.FindObjectOfType<FriendsScreen>().transform.Find("FbConnectButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the connect quest claimed", Claimed);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(new[] { "Bob" }, rows);
		Assert.True(Util.IsFbLoggedIn() && Claimed());
		Assert.Equal(coins + FaceBookInitializer.FB_CONNECT_COINS_COUNT, Economy.TotalCash);
	}

	static bool Claimed()
	{
		string id = Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.fbConnect);
		return id != "" && Quests.GetInGameProgressFromProgressMap(id).GetField("status").str == "3";
	}
}
