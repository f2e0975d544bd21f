/*
 * Checks that the ad wall callback on UIController starts only the matching cross-game quest. Two
 * saved quests, both not started, are written to the files QuestsWrapper.Load reads. The callback
 * is then invoked with one quest's value.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The ad wall glue the native module calls back by name (UIController.UpdateQuestStautusForAdwall).
public class AdwallGlueTests : StateRestoringTest
{
	private const string Quest = "{\"qt\":\"installGame\",\"pa\":\"com.other.game\",\"re\":1,\"gh\":{0},\"b\":1,\"p\":1,\"cg\":1,\"d\":\"Install\"}";

	[Fact]
	public void AdwallStartsTheNotStartedCrossGameQuestOfTheOpenedGameOnly()
	{
		var ui = GameWorld.UI();
		SharedFixture.FreshSaves();
		Quests.Reset();
		QuestsWrapper.CurrQuestsDict.Clear();
		QuestsWrapper.AllQuestsDict.Clear();
		UserWrapper.SyncId = "me";
		// x7 and x8 come from the same quest template and differ only in the value put in place of
		// {0}. So only that value can decide which one the callback starts.
		string quests = "{\"x7\":" + Quest.Replace("{0}", "7") + ",\"x8\":" + Quest.Replace("{0}", "8") + "}";
		string dir = Application.persistentDataPath;
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "wp_quests2.json"),
			"{\"curQuestsVersion\":\"1\",\"allQuestsVersion\":\"1\",\"dollarValue\":10,\"inGameProgress\":{}," +
			"\"crossGameProgress\":{\"x7\":{\"id\":\"x7\",\"status\":\"0\",\"params\":[\"0\"]},\"x8\":{\"id\":\"x8\",\"status\":\"0\",\"params\":[\"0\"]}}," +
			"\"lastVersionFetch\":0,\"lastDollarFetch\":0,\"lastInGameFetch\":0,\"lastInGameUpdate\":0,\"lastCrossGameFetch\":0,\"lastCrossGameUpdate\":0," +
			"\"inGameLastUpdate\":0,\"crossGameLastUpdate\":0,\"inGameLastLocalUpdate\":0,\"crossGameLastLocalUpdate\":0}");
		File.WriteAllText(Path.Combine(dir, "cur_quests2.json"), quests);
		File.WriteAllText(Path.Combine(dir, "all_quests.json"), quests);
		QuestsWrapper.Load();

		ui.UpdateQuestStautusForAdwall("7");

		// The callback with "7" must move x7's status from "0" to "1" and leave x8 at "0".
		Assert.Equal("1", Quests.GetCrossGameProgressFromProgressMap("x7").GetField("status").str);
		Assert.Equal("0", Quests.GetCrossGameProgressFromProgressMap("x8").GetField("status").str);
	}
}
