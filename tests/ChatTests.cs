/*
 * Sends chat messages through Chat on the Firebase root reference and reads the opponent's inbox
 * node back. A sent message lands there once, in its encoded minimal form, and is also kept in
 * MsgList, where Load can recover it; blocked and bot chats stay local. ChatScreenTests opens the
 * chat popup from the board's chat button, sends two messages, and checks the inbox count and the
 * weekly chat record. It also checks that quick chat replies appear once a move is played.
 */
using Firebase.Database;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChatTests : GameTest
{
	/// <summary>
	/// Each test runs as "me" with a quiet connection; the LoadImage object and the database
	/// reference are set up before any Chat is made.
	/// </summary>
	public ChatTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		new GameObject("LoadImage").AddComponent<LoadImage>();
		Chat.setDatabaseRef(FirebaseDatabase.DefaultInstance.RootReference);
	}

	/// <summary>
	/// Reads the inbox node under chats/chat_st for the id given; a missing node counts as an empty
	/// inbox.
	/// </summary>
	private static List<Dictionary<string, object>> Inbox(string refid)
	{
		var node = SceneKit.DatabaseNode("chats/chat_st/" + refid) as Dictionary<string, object>;
		return node == null ? new List<Dictionary<string, object>>() : node.Values.Cast<Dictionary<string, object>>().ToList();
	}

	[Fact]
	public void MessageGoesToTheOpponentsInboxAndIsKeptLocally()
	{
		var chat = new Chat("chat-opp");
		chat.addChatMessage(new Message("me", "good move", 1700000123));

		// MsgList is keyed by each message's timestamp.
		Assert.Equal("good move", chat.MsgList[1700000123].msg);
		var inbox = Inbox("chat-opp");
		Assert.Single(inbox);
		// Besides the "encoded" string, the inbox entry's "st" holds a positive number.
		Assert.True(System.Convert.ToInt64(inbox[0]["st"]) > 0);
		// The opponent's client rebuilds the message from its minimal form.
		Message received = Message.decodeAndConstructMessage((string)inbox[0]["encoded"]);
		Assert.Equal("good move", received.msg);
		Assert.Equal("me", received.refId);
		Assert.Equal(1700000123, received.Ts);
		Assert.Equal(chat.ChatId, received.ChatId);

		// A fresh Chat with the same id starts empty and gets the message back only through Load.
		var reloaded = new Chat("chat-opp");
		Assert.True(reloaded.Load());
		Assert.Equal("good move", reloaded.MsgList[1700000123].msg);
	}

	[Fact]
	public void BlockedOrBotChatsAreKeptLocallyOnly()
	{
		// The set is static, so the finally block empties it again for the tests that follow.
		Game.BlockedByRefids = new HashSet<string> { "chat-blocker" };
		try
		{
			var blocked = new Chat("chat-blocker");
			blocked.addChatMessage(new Message("me", "hi", 1700000200));
			// The "%BOT%" id is treated like a blocker's id: the message is kept, but no inbox
			// entry is written.
			var bot = new Chat("%BOT%");
			bot.addChatMessage(new Message("me", "hi bot", 1700000300));

			Assert.Empty(Inbox("chat-blocker"));
			Assert.Empty(Inbox("%BOT%"));
			Assert.True(blocked.MsgList.ContainsKey(1700000200));
			Assert.True(bot.MsgList.ContainsKey(1700000300));
		}
		finally
		{
			Game.BlockedByRefids = new HashSet<string>();
		}
	}

	/// <summary>
	/// With percent-led ids, the first part ("x" here) ends up in neither id; splitting on "%"
	/// gives six or eight parts, and the sender may hold percents as well.
	/// </summary>
	[Theory]
	[InlineData("me_opp%hi there%me%1700000001", "me_opp", "hi there", "me", 1700000001L)]
	[InlineData("x%a%b%text%uid%99", "%a%b", "text", "uid", 99L)]
	[InlineData("x%a%b%text%x%c%d%42", "%a%b", "text", "%c%d", 42L)]
	public void MinimalMessageIsReadBackWhateverTheIdsHold(string encoded, string chatId, string text, string sender, long ts)
	{
		Message m = Message.decodeAndConstructMessage(encoded);

		Assert.Equal(chatId, m.ChatId);
		Assert.Equal(text, m.msg);
		Assert.Equal(sender, m.refId);
		Assert.Equal(ts, m.Ts);
	}
}

/// <summary>The chat as the board's chat button opens it over the board, two messages typed and sent.</summary>
public class ChatScreenTests : GameRulesTest
{
	// The chat popup's prefab: each part a child carrying the part's component, and a bubble prefab.
	private static void Prefab(System.Type type, GameObject go)
	{
		// Other screen types in the list are built with no parts.
		if (type != typeof(ChatScreen)) return;
		// Each named field gets a child of the same name; the messages container also gets a
		// vertical layout so the bubbles stack.
		var chat = Parts(go.GetComponent<ChatScreen>(), "chatInputfield", "profile", "chatInputPanel", "chatButtonWELRERENImage", "chatButtonWELRERENGradient", "chatText", "allChatsContainer");
		((GameObject)GameWorld.Get(chat, "allChatsContainer")).AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
		var bubble = new GameObject("ChatBubble", typeof(RectTransform));
		bubble.SetActive(false);
		Parts(bubble.AddComponent<ChatBubble>(), "chatText", "timeText", "chatBubbleImage");
		chat.chatPrefab = bubble;
	}

	// The screen manager with a screen on show, over which the popup given opens.
	private static void Screens(System.Type popup, System.Action<System.Type, GameObject> build)
	{
		// The list screen is shown first so the popup has a screen to open over, and the popup
		// canvas is set before any popup opens.
		var screens = AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), popup }, build);
		AppShellTestScene.Set(screens, "popupCanvas", new GameObject("PopupCanvas", typeof(RectTransform)).transform);
		PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
	}

	/// <summary>
	/// For each name, finds the field on T and makes a child with that name. A GameObject field
	/// gets the child itself; any other field gets a new component of the field's type on the
	/// child. Every name must be a field of T. Wire then runs on the filled target.
	/// </summary>
	private static T Parts<T>(T target, params string[] fields) where T : Component
	{
		foreach (var name in fields)
		{
			var f = typeof(T).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			var part = AppShellTestScene.Child(target.gameObject, name);
			f.SetValue(target, f.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(f.FieldType));
		}
		GameWorld.Wire(target);
		return target;
	}

	[Fact]
	public void TwoMessagesSentFromTheBoardsChatReachTheOpponentAndCountForTheQuestCenter()
	{
		NewGame("CATSXYZ");
		board.letterTileCanvas = new GameObject("LetterTileCanvas", typeof(RectTransform));
		UIController.instance.messenger = Messenger.getMessenger();
		UIController.instance.networkAvailable = true;
		UIController.instance.eventSystem = new GameObject("EventSystem");
		FirebaseDB.InitializeDBRefs();
		Screens(typeof(ChatScreen), Prefab);
		SharedFixture.Sound();
		// Opens the popup as a player would; thirty frames let it finish opening.
		Object.FindObjectOfType<GameBoardTopHUD>().ChatButtonClicked();
		FrameLoop.Run(30);

		foreach (var text in new[] { "Hello, good luck!", "Nice move" })
		{
			ChatScreen.instance.chatInputfield.text = text;
			ChatScreen.instance.SendChatMessage();
		}

		// Each sent message is one entry in the opponent's inbox node.
		Assert.Equal(2, ((Dictionary<string, object>)SceneKit.DatabaseNode("chats/chat_st/" + Opp)).Count);
		Assert.True(Game.DidChatWithUserThisWeek(Opp, true));   // the quest center's chat count
	}

	[Fact]
	public void QuickChatRepliesAreOfferedOnceAMoveAgainstAPersonIsPlayed()
	{
		NewGame("CATSXYZ");
		Place("CAT", 7, 6);
		// The suggestions box stays hidden while the move is only placed and shows once it is
		// played.
		Assert.False(board.chatSuggestionsBox.activeSelf);

		Play();

		Assert.True(board.chatSuggestionsBox.activeSelf);
	}
}
