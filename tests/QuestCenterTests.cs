/*
 * Checks the in-game quest flow starting from what a session saved. SavedQuests writes the
 * progress file and one quest config into both quest files, then loads them through
 * QuestsWrapper.Load, so each test starts from disk rather than from in-memory state. The tests
 * then ask Quests which quests are offered, what one pays, and how its status moves under progress
 * increments and a newer quest download. In these files status "1" is started, "2" completed and
 * "3" claimed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Quests;

public class QuestCenterTests : StateRestoringTest
{
	// The saved quest state and quest configs as a previous session left them (dollar value 10).
	private static void SavedQuests(string currentQuests, string inGameProgress = "{}")
	{
		// Cleared before the files are written so that Load builds the quest dictionaries from
		// these files alone.
		SharedFixture.FreshSaves();
		Quests.Reset();
		QuestsWrapper.CurrQuestsDict.Clear();
		QuestsWrapper.AllQuestsDict.Clear();
		UserWrapper.SyncId = "me";
		PlayerPrefs.SetInt("D0_FTUE_FLOW", 0);
		string dir = Application.persistentDataPath;
		Directory.CreateDirectory(dir);
		// dollarValue 10 turns a quest's dollar reward re into coins: re 1.5 pays 15.
		File.WriteAllText(Path.Combine(dir, "wp_quests2.json"),
			"{\"curQuestsVersion\":\"1\",\"allQuestsVersion\":\"1\",\"dollarValue\":10,\"inGameProgress\":" + inGameProgress +
			",\"crossGameProgress\":{},\"lastVersionFetch\":0,\"lastDollarFetch\":0,\"lastInGameFetch\":0,\"lastInGameUpdate\":0," +
			"\"lastCrossGameFetch\":0,\"lastCrossGameUpdate\":0,\"inGameLastUpdate\":0,\"crossGameLastUpdate\":0," +
			"\"inGameLastLocalUpdate\":0,\"crossGameLastLocalUpdate\":0}");
		// The same JSON goes to the current and the full quest list, so every quest given is both
		// known and current.
		File.WriteAllText(Path.Combine(dir, "cur_quests2.json"), currentQuests);
		File.WriteAllText(Path.Combine(dir, "all_quests.json"), currentQuests);
		QuestsWrapper.Load();
	}

	private const string PlayMoves = "\"q1\":{\"qt\":\"playMoves\",\"pa\":\"3\",\"re\":1.5,\"gh\":10,\"b\":1,\"p\":1,\"cg\":-1,\"d\":\"Play 3 moves\"}";

	[Fact]
	public void PlayingMovesCompletesTheMovesQuestWithItsReward()
	{
		SavedQuests("{" + PlayMoves + "}");

		Assert.Equal("q1", Quests.GetAvailableInGameQuests().Single().Id);
		Assert.Equal(15, Quests.GetRewardValueForQuestId("q1"));   // 1.5 dollars at 10 coins a dollar
		Assert.Equal("1", Progress("q1").GetField("status").str);   // started

		Quests.IncrementProgressOfQuestType("playMoves");
		Quests.IncrementProgressOfQuestType("startGames");   // another quest type: no progress here
		Quests.IncrementProgressOfQuestType("playMoves");
		// Two playMoves steps count; the startGames step between them adds nothing, which leaves
		// q1 at 2 of its target 3 and still started.
		Assert.Equal("2", Progress("q1").GetField("params")[0].str);
		Assert.Equal("1", Progress("q1").GetField("status").str);
		Quests.IncrementProgressOfQuestType("playMoves");

		Assert.Equal("2", Progress("q1").GetField("status").str);   // completed, waiting to be collected
	}

	private static JSONObject Progress(string id) => Quests.GetInGameProgressFromProgressMap(id);

	[Fact]
	public void OneQuestABucketByPriorityAndClaimedQuestsAreGone()
	{
		SavedQuests("{" + PlayMoves + "," +
			"\"q2\":{\"qt\":\"startChats\",\"pa\":\"2\",\"re\":1,\"gh\":10,\"b\":1,\"p\":2,\"cg\":-1,\"d\":\"Chat twice\"}," +
			"\"q3\":{\"qt\":\"useRadar\",\"pa\":\"1\",\"re\":1,\"gh\":10,\"b\":2,\"p\":1,\"cg\":-1,\"d\":\"Use a radar\"}," +
			"\"q4\":{\"qt\":\"playMoves\",\"pa\":\"5\",\"re\":1,\"gh\":7,\"b\":3,\"p\":1,\"cg\":-1,\"d\":\"Hosted elsewhere\"}}",
			"{\"q3\":{\"id\":\"q3\",\"status\":\"3\",\"params\":[\"1\",\"0\"]}}");

		// q1 and q2 share bucket 1, and q1 has the lower p value. q3 is in bucket 2 but its saved
		// status is 3. q4 names game 7, not 10.
		var shown = Quests.GetAvailableInGameQuests().Select(q => q.Id).ToList();

		Assert.Equal(new[] { "q1" }, shown);   // bucket 1 shows its first by priority, not q2
		Assert.DoesNotContain("q3", shown);   // already claimed
		Assert.DoesNotContain("q4", shown);   // not this game's quest
	}

	[Fact]
	public void AQuestDroppedFromTheNewerQuestsIsNoLongerShown()
	{
		SavedQuests("{" + PlayMoves + "," +
			"\"q3\":{\"qt\":\"useRadar\",\"pa\":\"1\",\"re\":1,\"gh\":10,\"b\":2,\"p\":1,\"cg\":-1,\"d\":\"Use a radar\"}}");
		// Sorted so that the check does not depend on the order in which the quests come back.
		Assert.Equal(new[] { "q1", "q3" }, Quests.GetAvailableInGameQuests().Select(q => q.Id).OrderBy(id => id));

		// Version 2 replaces the saved version 1 list with one that no longer holds q3.
		QuestsWrapper.DownloadCurQuestsComplete("{" + PlayMoves + "}", "2");

		Assert.Equal(new[] { "q1" }, Quests.GetAvailableInGameQuests().Select(q => q.Id));
	}
}
