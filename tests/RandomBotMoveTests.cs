using UnityEngine.UI;
using Xunit;

/// <summary>A random bot's reply, as the game sends it: a local notification scheduled for the bot's move.</summary>
public class RandomBotMoveTests : Part5Test
{
	// A returning player whose random bot game (the bot as the game's table gives it) waits on the bot: the start computes
	// the bot's reply, and the game's board, opened from its panel, schedules it as the bot's thinking ends. The board shows
	// her own last turn, a pass, and no thinking: a random bot answers as a person would.
	[Fact]
	public void ARandomBotsMoveIsScheduledFromItsBoard()
	{
		var bot = Constants.GET_BOT_INFO(4);
		string id = StartTests.SaveReturningPlayer(0, (bot["refid"], g => { g.GetOpponentInfo()["fid"] = bot["pic"]; g.LastPlayedBy = "ann"; g.Player1Info["wl"] = "-1"; g.Player1Info["sl"] = "0"; g.TurnCount = 1; }))[0].GameId;
		string exceptions = StartTests.RunStart("the game's panel on the home list", () => StartTests.Home() && MpGameList.instance.HomePanelMap.ContainsKey(id));
		((Button)Part1World.Get(MpGameList.instance.HomePanelMap[id].GetComponent<TheirMovePanel>(), "panelButton")).onClick.Invoke();
		exceptions += StartTests.RunFrames("the bot's move scheduled", () => LocalNotifHandler.instance.CheckIfGameNotifScheduled(id));

		Assert.True(exceptions == "", exceptions);
		Assert.True(LocalNotifHandler.instance.CheckIfGameNotifScheduled(id));
		Assert.Equal("You Passed your turn", GameBoardTopHUD.instance.lastPlayedWordText.text);
		Assert.False(GameBoardTopHUD.instance.thinkingIndicator.activeSelf);
	}
}
