using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeeklyQuestTests : StateRestoringTest
{
	private readonly string playerName = (string)GameWorld.Get(typeof(Game), "name");

	protected override void CleanUp() => SharedFixture.SetStatic(typeof(Game), "name", playerName);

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

	// What the share's link says after "in=", as far as a share sheet reads it: the game logs the text and link it shares.
	private static string SharedInfo(Action share)
	{
		var console = Console.Out;
		var log = new System.IO.StringWriter();
		Console.SetOut(log);
		try { share(); } finally { Console.SetOut(console); }
		var info = Regex.Match(log.ToString(), @"The url and message to share is: .*[?&]in=(\S*)");
		Assert.True(info.Success, log.ToString());
		return info.Groups[1].Value;
	}

	// This week's quest, done, for the player Sam Smith: the badge he earned is the "Word Wizard".
	private static void CompletedWeek()
	{
		SharedFixture.UIController();
		SharedFixture.Sound();
		GameWorld.Add<WeeklyQuests>();
		Game.Name = "Sam Smith";
		WeeklyQuests.CurrentQuest = new WeeklyQuest(5, "3$1|6$1|16$1", SharedFixture.Now, SharedFixture.Now + 86400, "badge", "This week", "Word Wizard");
		WeeklyQuests.CurrentQuest.QuestCompleted = true;
		Game.CurrentQuestSubId = 2;
	}

	[Fact]
	public void TheQuestCentersShareOfADoneWeekCarriesTheWholeBadgeNameInItsLink()
	{
		CompletedWeek();
		var go = new GameObject("QuestCenterTopPanel", typeof(RectTransform));
		go.SetActive(false);
		var panel = go.AddComponent<QuestCenterTopPanel>();
		GameWorld.Wire(panel);
		GameWorld.Set(panel, "currentSubTaskPointerPositions", new List<Transform> { go.transform, go.transform, go.transform });
		var bar = GameWorld.Add<ProgressBarQuest>(go, "ProgressBar");
		GameWorld.Wire(bar);
		bar.questLevels = new GameObject[0];
		GameWorld.Set(panel, "pbQ", bar);
		go.SetActive(true);

		Assert.Equal("Sam:Word,Wizard", SharedInfo(() => Pointer.Press(((Button)GameWorld.Get(panel, "mainButton")).gameObject)));
	}

	[Fact]
	public void TheQuestPopupsShareOfADoneWeekCarriesTheWholeBadgeNameInItsLink()
	{
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkListScreen), typeof(QuestDescription) }, (type, go) => Prefabs.Blank(go, type));
		PSScreenManager.ShowScreen<ScreenFrameworkListScreen>();
		CompletedWeek();
		UIController.instance.ShowQuestDescriptionPopup(WeeklyQuests.CurrentQuest, true);
		FrameLoop.Run(30);

		Assert.Equal("Sam:Word,Wizard", SharedInfo(() => Pointer.Press(QuestDescription.instance.shareButton.gameObject)));
	}
}
