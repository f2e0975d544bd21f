using System.Linq;
using Xunit;

public class WeeklyQuestTests : AppShellTest
{
	[Fact]
	public void NineFieldQuestTakesSubQuestsFromDetailsSkippingUnsolvableAlternatesAndRoundTrips()
	{
		var quest = new WeeklyQuest("5:3$1|4$1:100:200:badge:Weekly:Champion:Top player:3$10|20$3*6$2");

		Assert.Equal(new[] { 3, 6 }, quest.Quests.Select(q => q.Type));
		Assert.Equal("3$10|6$2", quest.QuestInfo);
		Assert.Equal("Start 10 games", quest.Quests[0].GetReadableInfo());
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
		var quest = new WeeklyQuest("6:3$1|4$2:100:200:badge:Weekly:Champion:Top player");

		Assert.Equal("3$1|4$2", quest.QuestInfo);
		Assert.Equal("Start 1 game", quest.Quests[0].GetReadableInfo());
		Assert.Equal("Send invite to 2 friends", quest.Quests[1].GetReadableInfo());
		Assert.False(quest.isAlternateQuestAvailable(0));
	}
}
