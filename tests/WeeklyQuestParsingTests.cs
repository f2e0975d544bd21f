/*
 * Parses weekly quests from their colon-separated saved form and from a downloaded quest file. The
 * parsing tests show sub-quests as type$count items split on the pipe character, an optional ninth
 * field holding alternates, and an encoded string that reads back the same. The download tests set
 * days since install, the BGQ_COMPLETE flag and blank weekly totals, then check which quest
 * becomes current and which comma-separated task list its cohort gets. PutBack clears those
 * statics afterwards.
 */
using UnityEngine;
using System.Linq;
using Xunit;

public class WeeklyQuestParsingTests : AppShellTest
{
	[Fact]
	public void NineFieldQuestKeepsItsSavedSubQuestsAndReadsAlternatesFromDetailsAndRoundTrips()
	{
		// Field 2 holds the saved sub-quests, fields 3 and 4 the start and end, and field 7 the
		// badge name. In the ninth field a pipe separates task slots and an asterisk gives a slot
		// its alternate, so only slot 1 has one; saved 3$1 reads as type 3, count 1.
		var quest = new WeeklyQuest("5:3$1|4$1:100:200:badge:Weekly:Champion:Top player:3$10|20$3*6$2");

		Assert.Equal(new[] { 3, 4 }, quest.Quests.Select(q => q.Type));
		Assert.Equal("3$1|4$1", quest.QuestInfo);
		Assert.Equal("Start 1 game", quest.Quests[0].GetReadableInfo());
		Assert.False(quest.isAlternateQuestAvailable(0));
		Assert.True(quest.isAlternateQuestAvailable(1));
		Assert.True(quest.IsAlternateQuestAlreadyInUse(1));

		var reloaded = new WeeklyQuest(quest.GetEncodedString());
		Assert.Equal(quest.QuestInfo, reloaded.QuestInfo);
		Assert.Equal("Champion", reloaded.BadgeName);
		Assert.Equal(200, reloaded.EndTs);
	}

	[Fact]
	public void EightFieldQuestTakesSubQuestsFromItsQuestField()
	{
		// With no ninth field, slot 0 is expected to have no alternate; 4$2 is type 4 with count
		// 2.
		var quest = new WeeklyQuest("6:3$1|4$2:100:200:badge:Weekly:Champion:Top player");

		Assert.Equal("3$1|4$2", quest.QuestInfo);
		Assert.Equal("Start 1 game", quest.Quests[0].GetReadableInfo());
		Assert.Equal("Send invite to 2 friends", quest.Quests[1].GetReadableInfo());
		Assert.False(quest.isAlternateQuestAvailable(0));
	}
}

public class WeeklyQuestDownloadTests : AppShellTest
{
	[Theory]
	[InlineData(0, "3$5")]
	[InlineData(10, "6$1")]
	public void DownloadedQuestFileMakesTheQuestRunningNowCurrentWithTheCohortsTasks(int daysSinceInstall, string tasks)
	{
		Game.DaysSinceInstall = daysSinceInstall;
		PlayerPrefs.SetInt("BGQ_COMPLETE", 1);
		// The player's game data: no weekly moves or points recorded yet.
		WeeklyTotals("");
		long now = PSUtil.GetCurrentTimestamp();
		var quests = new GameObject("WeeklyQuests").AddComponent<WeeklyQuests>();

		// After the --QUEST_INFO-- marker, each quest is id:tasks:start:end:image:title ended by a
		// semicolon. Quest 7 spans now, so it becomes current; quest 8 starts later but can still
		// be looked up by id. Its comma list holds one task list per cohort: day 0 gets the first,
		// 3$5, and day 10 gets the third, 6$1.
		quests.HandleDownloadedQuestData("header\n--QUEST_INFO--\n7:3$5,4$2,6$1:" + (now - 100) + ":" + (now + 100) + ":q7.png:Play more;8:3$1:" + (now + 200) + ":" + (now + 300) + ":q8.png:Later;");

		Assert.Equal(7, WeeklyQuests.CurrentQuest.Id);
		Assert.Equal(tasks, WeeklyQuests.CurrentQuest.QuestInfo);
		Assert.Equal(8, WeeklyQuests.GetQuestForId(8).Id);
	}

	[Fact]
	public void AnEarlierQuestWithOneTaskListLeavesTheCurrentQuestWithThePlayersCohortsTasks()
	{
		Game.DaysSinceInstall = 10;
		PlayerPrefs.SetInt("BGQ_COMPLETE", 1);
		WeeklyTotals("");
		long now = PSUtil.GetCurrentTimestamp();
		var quests = new GameObject("WeeklyQuests").AddComponent<WeeklyQuests>();

		// Quest 6 ended 200 seconds ago and has a single task list, which must not disturb the
		// cohort choice made for quest 7.
		quests.HandleDownloadedQuestData("header\n--QUEST_INFO--\n6:3$9:" + (now - 300) + ":" + (now - 200) + ":q6.png:Earlier;7:3$5,4$2,6$1:" + (now - 100) + ":" + (now + 100) + ":q7.png:Play more;");

		Assert.Equal(7, WeeklyQuests.CurrentQuest.Id);
		Assert.Equal("6$1", WeeklyQuests.CurrentQuest.QuestInfo);
	}

	[Fact]
	public void AnEmptyQuestFileStartsTheNewPlayersBeginnersQuest()
	{
		// A new player, as the first launch leaves the quest state.
		Game.CurrentQuestId = -1;
		WeeklyTotals("");
		var quests = new GameObject("WeeklyQuests").AddComponent<WeeklyQuests>();

		// With CurrentQuestId at -1, an empty download is expected to fall back to quest 0, the
		// beginners quest.
		quests.HandleDownloadedQuestData("");

		Assert.Equal(0, WeeklyQuests.CurrentQuest.Id);
		Assert.Equal("Beginner's Quest", WeeklyQuests.CurrentQuest.BadgeName);
	}

	/// <summary>
	/// Sets both private weekly totals through reflection. An empty string means nothing is
	/// recorded, and PutBack sets them back to null.
	/// </summary>
	private static void WeeklyTotals(string value)
	{
		foreach (var field in new[] { "weeklyTotalMovesPlayed", "weeklyTotalPointsScored" })
			typeof(Game).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, value);
	}

	protected override void PutBack()
	{
		WeeklyTotals(null);
		Game.DaysSinceInstall = -1;
		Game.CurrentQuestId = 0;
		WeeklyQuests.CurrentQuest = null;
		Game.CurrentQuestInfo = null;
	}
}
