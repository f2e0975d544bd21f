using System;
using System.Linq;
using Firebase.Database;
using Xunit;

public class Part1ChatTests : Part1Test
{
	[Theory]
	[InlineData(false, 2)]
	[InlineData(true, 0)]    // blocked by the opponent: kept here, not pushed to their inbox
	public void MessagesAreKeptNewestFirstSavedAndPushedToOpponentsInbox(bool blocked, int pushed)
	{
		Part1World.UI();
		string opponent = "p1_chat_" + Guid.NewGuid().ToString("N");
		if (blocked) Game.BlockedByRefids.Add(opponent);
		var root = FirebaseDatabase.DefaultInstance.RootReference;
		Chat.setDatabaseRef(root);
		var chat = new Chat(opponent);
		chat.loadAndStartMonitoring();

		chat.addChatMessage(new Message(UserWrapper.SyncId, "first", 1000));
		chat.addChatMessage(new Message(UserWrapper.SyncId, "second", 2000));
		chat.addChatMessage(new Message(UserWrapper.SyncId, "same time", 2000));

		Assert.Equal(new[] { "second", "first" }, chat.MsgList.Values.Select(m => m.msg));
		var inbox = root.Child("chats/chat_st/").Child(opponent).GetValueAsync().Result;
		Assert.Equal(pushed, inbox.Children.Count());

		var reloaded = new Chat(opponent);
		Assert.True(reloaded.Load());
		Assert.Equal(new[] { "second", "first" }, reloaded.MsgList.Values.Select(m => m.msg));
		Assert.Equal(2000, reloaded.getMaxTimestampInMessageList());
	}
}
