using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The social and event screens as the host builds them: from the host's start, with the servers' stand-in and a
/// returning player on the home list, each opens through the game's own call, comes into focus and logs no exception.
/// </summary>
public class EventAndSocialScreensTests : Part5Test
{
	[Fact]
	public void MessageCenterChatWordStrikeProfileAndDictionaryOpenFromTheHomeList()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		StartTests.SaveReturningPlayer();
		string exceptions = StartTests.RunStart(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		void Until(System.Func<bool> done)
		{
			exceptions += StartTests.RunFrames(done);
			Assert.True(done(), exceptions);
		}

		// The message center: on a first visit a bot asks for help and the tutorial points at its row; helping fills the
		// bar, and its reward flies into the coins.
		UIController.instance.ShowMessageCenter(Util.CurScreen);
		Until(() => PSScreenManager.IsTopBaseScreenOfType(typeof(MessageCenter)) && MessageCenter.instance.contextualFtuePanel.activeSelf);
		var help = MessageCenter.instance.helpTokenUserObjects.Single();
		Assert.Equal(help.transform, MessageCenter.instance.contextualFtuePanel.transform.parent);
		int coins = Economy.TotalCash;
		help.action.onClick.Invoke();
		Until(() => Economy.TotalCash > coins);
		Assert.Equal(coins + (int)Mathf.Floor(Runtime.AlliancePowerupPrice / 3), Economy.TotalCash);
		// The device's back key (Escape, on the console the engine reads) closes it.
		exceptions += StartTests.Escape(() => PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)));
		Assert.True(PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)), exceptions);

		// Bob's game from its panel, then the chat from the board: the suggestions show once the chat has slid in, and a
		// tap on one sends it as a bubble.
		var panel = MpGameList.instance.HomePanelMap[UIController.ymList.Find(g => g.GetOpponentRefId() == "bob").GameId].GetComponent<YourMovePanel>();
		((Button)Part1World.Get(panel, "button")).onClick.Invoke();
		Until(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)));
		Pointer.Press(GameBoardTopHUD.instance.transform.Find("ChatButtonClicked").gameObject);
		Until(() => PSScreenManager.IsTopBaseScreenOfType(typeof(ChatScreen)) && Suggestion() != "");
		Assert.Equal(ChatScreen.instance.chatPanel, ChatPanel.instance.gameObject);
		string suggestion = Suggestion();
		ChatScreen.instance.chatSuggestion_1.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(suggestion, ChatScreen.instance.chatPanelContainer.GetComponentInChildren<ChatBubble>(true).chatText.text.Trim());

		// Word Strike: the events (fetched by the game's own request), the live event's intro, and its board once paid.
		EventsDataManager.FetchEventsConfig();
		Until(() => EventsDataManager.EventsMap.Values.Any(e => e.IsLive()));
		UIController.instance.ShowEventsScreen();
		Until(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(EventScreen)) && Object.FindObjectOfType<EventPanelLarge>() != null);
		Object.FindObjectOfType<EventPanelLarge>().GetComponent<Button>().onClick.Invoke();
		Until(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameIntroScreen)));
		((Button)Part1World.Get(Object.FindObjectOfType<WSGameIntroScreen>(), "playNow")).onClick.Invoke();
		Until(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)));
		var board = Object.FindObjectOfType<WSGameboardScreen>();
		Assert.Equal(((WordStrike)Part1World.Get(board, "associatedGame")).Player1TileRack, string.Concat(board._uiTiles.Select(t => t.Ch)));

		// The player's profile and its edit popup, then the word of the day in the dictionary.
		UIController.instance.ShowProfileScreen(null, true, "footer");
		Until(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(ProfileScreenV3)));
		Pointer.Press(Object.FindObjectOfType<ProfileScreenV3>().transform.Find("TopNavEditClicked").gameObject);
		Until(() => PSScreenManager.IsTopBaseScreenOfType(typeof(EditProfileV2)));
		UIController.instance.ShowWotdScreen();
		Until(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(DictionaryScreen)));
		Assert.True(exceptions == "", exceptions);
	}

	static string Suggestion() => ChatScreen.instance.chatSuggestion_1.GetComponentInChildren<TMPro.TMP_Text>().text;
}
