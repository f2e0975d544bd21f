/*
 * Exercises the friend bookkeeping. Each request is followed by a hand-built server reply carrying
 * the action code, and bots are recognised by markers in their refids and kept out of the friend
 * lists.
 */
using UnityEngine;
using Xunit;

public class FriendsTests : GameTest
{
	public FriendsTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		// Stored data is loaded and then reset, so every test starts from the reset state.
		FriendsDataManager.Load();
		FriendsDataManager.Reset();
	}

	/// <summary>
	/// Builds the success reply of the friend category. The action code ("af" after an add, "rf"
	/// after a remove) and the refid go under d.data.
	/// </summary>
	private static void Reply(string action, string refid)
	{
		FriendsDataManager.ResponseHandler("{\"s\":true,\"c\":\"friend\",\"a\":\"" + action + "\",\"d\":{\"data\":\"" + refid + "\"}}");
	}

	[Fact]
	public void AddedFriendCountsAsFriendUntilRemoved()
	{
		FriendsDataManager.AddAsSuggestedFriend("pal");
		Assert.True(FriendsDataManager.IsSuggestedFriend("pal"));
		Assert.Equal("random", FriendsDataManager.TypeOfFriend("pal"));

		FriendsDataManager.AddAsGameFriend("pal");
		Reply("af", "pal");

		// After the confirming reply the player counts as a game friend and is no longer
		// suggested.
		Assert.True(FriendsDataManager.IsGameFriend("pal"));
		Assert.False(FriendsDataManager.IsSuggestedFriend("pal"));
		Assert.Equal("friends", FriendsDataManager.TypeOfFriend("pal"));
		Assert.Contains("pal", FriendsDataManager.GetAllFriends());

		FriendsDataManager.RemoveFriend("pal");
		Reply("rf", "pal");

		// Once removed, the player falls back to "random" rather than to suggested.
		Assert.False(FriendsDataManager.IsGameFriend("pal"));
		Assert.Equal("random", FriendsDataManager.TypeOfFriend("pal"));
	}

	/// <summary>
	/// Each marker maps to its own kind, and a suffix after the marker (_B7, 3, 12) keeps the same
	/// kind.
	/// </summary>
	[Theory]
	[InlineData("%BOT%", "solo")]
	[InlineData("%BOT%_B7", "broadcast_bot")]
	[InlineData("%SOLOPLAY%3", "solo_series")]
	[InlineData("%D0FTUEBOT%", "d0_ftue_bot")]
	[InlineData("%MB%12", "multi_bot")]
	public void BotMarkersNameTheOpponentKind(string refid, string type)
	{
		Assert.Equal(type, FriendsDataManager.TypeOfFriend(refid));
		Assert.True(FriendsDataManager.CheckIfFriendBot(refid));
	}

	[Fact]
	public void BotsAreNeverAddedAsFriends()
	{
		// Both calls are expected to leave no trace: the bot is not suggested, and it is absent
		// even from GetAllFriends(true).
		FriendsDataManager.AddAsSuggestedFriend("%BOT%");
		FriendsDataManager.AddAsGameFriend("%D0FTUEBOT%");

		Assert.False(FriendsDataManager.IsSuggestedFriend("%BOT%"));
		Assert.DoesNotContain("%D0FTUEBOT%", FriendsDataManager.GetAllFriends(true));
	}
}
