/*
 * Sets a stored bot nudge and checks what UpdateBotNudgeInfo leaves. A nudge 60 seconds overdue
 * adds one to the matching game's NudgeCount and keeps the time; one 600 seconds ahead counts
 * nothing and zeroes it. The stored game id is emptied in both cases.
 */
using System.Collections.Generic;
using Xunit;

public class BotNudgeTests : AppShellTest
{
	[Theory]
	[InlineData(-60, 1, true)]
	[InlineData(600, 0, false)]
	public void ReturningPlayerCountsADueBotNudgeOrDropsAPendingOne(long nudgeIn, int nudges, bool timeKept)
	{
		var game = new MultiPlayerGame { GameId = "bot-7", Player1RefId = "me", Player2RefId = "%BOT%7" };
		var ui = AppShellTestScene.SleepingController();
		ui.mlGameList = new List<MultiPlayerGame> { new MultiPlayerGame { GameId = "other" }, game };
		long due = PSUtil.GetCurrentTimestamp() + nudgeIn;
		Game.BotNudgeGameId = "bot-7";
		Game.BotNudgeTime = due;

		ui.UpdateBotNudgeInfo();

		Assert.Equal(nudges, game.NudgeCount);
		Assert.Equal(timeKept ? due : 0, Game.BotNudgeTime);
		Assert.Equal("", Game.BotNudgeGameId);
	}
}
