using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A random bot's reply, as the game sends it: a local notification scheduled for the bot's move.</summary>
public class RandomBotMoveTests : StateRestoringTest
{
	// A returning player whose random bot game (the bot as the game's table gives it) waits on her after the bot's pass opens
	// its board from its panel and passes (the more panel's pass and the pass popup's): her tap leaves her own line on the
	// header and no thinking, as a random bot answers as a person would. Her next start computes the bot's reply, and the
	// board opened from the game's panel schedules it as a notification, its header her pass.
	[Fact]
	public void ARandomBotsMoveIsScheduledFromItsBoard()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		var bot = Constants.GET_BOT_INFO(4);
		var game = StartTests.SaveReturningPlayer(0, (bot["refid"], g => { g.GetOpponentInfo()["fid"] = bot["pic"]; g.LastPlayedBy = bot["refid"]; g.Player2Info["wl"] = "-1"; g.Player2Info["sl"] = "0"; g.TurnCount = 1; }))[0];
		string exceptions = StartTests.RunStart("the home list", StartTests.Home) + HomeListAndBoardTests.OpenBoard(game);
		Pointer.Press(GameController.data.transform.Find("MoreButtonClicked").gameObject);
		exceptions += StartTests.RunFrames("the more panel", () => Object.FindObjectOfType<GameBoardMorePanel>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardMorePanel>().passButton);
		exceptions += StartTests.RunFrames("the pass popup", () => Object.FindObjectOfType<GameBoardPassPopup>() != null);
		Pointer.Press(Object.FindObjectOfType<GameBoardPassPopup>().transform.Find("PassButtonClicked").gameObject);
		Assert.Equal("You Passed your turn", GameBoardTopHUD.instance.lastPlayedWordText.text);
		Assert.False(GameBoardTopHUD.instance.thinkingIndicator.activeSelf);
		var played = GameController.currentGame;
		exceptions += StartTests.RunFrames("the pass synced", () => played.GameId != game.GameId);
		exceptions += StartTests.StartAgain("the game's panel on the home list", () => StartTests.Home() && MpGameList.instance.HomePanelMap.ContainsKey(played.GameId));
		((Button)GameWorld.Get(MpGameList.instance.HomePanelMap[played.GameId].GetComponent<TheirMovePanel>(), "panelButton")).onClick.Invoke();
		exceptions += StartTests.RunFrames("the bot's move scheduled", () => LocalNotifHandler.instance.CheckIfGameNotifScheduled(played.GameId));

		Assert.True(exceptions == "", exceptions);
		Assert.Equal("You Passed your turn", GameBoardTopHUD.instance.lastPlayedWordText.text);
	}
}
