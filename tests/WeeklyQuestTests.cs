using System;
using Xunit;

public class WeeklyQuestTests : StateRestoringTest
{
	private static long ThisWeek() => Util.GetCurWeekMondayTimestamp(new DateTime(1970, 1, 1).AddSeconds(Game.ServerTime));

	// The history holds "weekStart:total$..."; this week's entry first, last week's next.
	[Theory]
	[InlineData("1$100", 700, 0, 1, "300", "Score 300 points")]   // 3/7 of last week's 700 points beats 100
	[InlineData("1$100", 70, 0, 1, "100", "Score 100 points")]    // 3/7 of 70 is less: the quest's own target
	[InlineData("2$20", 0, 140, 2, "60", "Play 60 moves")]       // moves: 3/7 of 140
	[InlineData("2$1", 0, 0, 2, "1", "Play 1 move")]            // singular text
	[InlineData("24$5*3$2", 0, 0, 3, "2", "Start 2 games")]      // an unknown type is skipped for the next one
	public void SubQuestTargetsGrowWithLastWeek(string data, int lastWeekPoints, int lastWeekMoves, int type, string target, string text)
	{
		SharedFixture.Clock();
		long week = ThisWeek();
		Game.WeeklyTotalPointsScored = week + ":10$" + (week - 7 * 86400) + ":" + lastWeekPoints;
		Game.WeeklyTotalMovesPlayed = week + ":10$" + (week - 7 * 86400) + ":" + lastWeekMoves;

		var quest = new SubQuest(data);

		Assert.Equal(type, quest.Type);
		Assert.Equal(target, quest.QuestInfo);
		Assert.Equal(text, quest.GetReadableInfo());
	}
}
