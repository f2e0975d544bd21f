using UnityEngine.UI;
using Xunit;

/// <summary>A random bot's reply, as the game sends it: a local notification scheduled for the bot's move.</summary>
public class RandomBotMoveTests : Part5Test
{
	// A returning player whose random bot game (the bot as the game's table gives it) waits on the bot: the start computes
	// the bot's reply, and the game's board, opened from its panel, schedules it as the bot's thinking ends.
	[Fact]
	public void ARandomBotsMoveIsScheduledFromItsBoard()
	{
		var bot = Constants.GET_BOT_INFO(4);
		string id = StartTests.SaveReturningPlayer(0, (bot["refid"], g => { g.GetOpponentInfo()["fid"] = bot["pic"]; g.LastPlayedBy = "ann"; }))[0].GameId;
		string exceptions = StartTests.RunStart("the game's panel on the home list", () => StartTests.Home() && MpGameList.instance.HomePanelMap.ContainsKey(id));
		((Button)Part1World.Get(MpGameList.instance.HomePanelMap[id].GetComponent<TheirMovePanel>(), "panelButton")).onClick.Invoke();
		exceptions += StartTests.RunFrames("the bot's move scheduled", () => LocalNotifHandler.instance.CheckIfGameNotifScheduled(id));

		Assert.True(exceptions == "", exceptions);
		Assert.True(LocalNotifHandler.instance.CheckIfGameNotifScheduled(id));
	}
}
