/*
 * Sets up three games waiting on the opponent, two players and %BOT%, each last played more than
 * half the forfeit period ago. It then builds ExpiringTheirMovePanel over them. Nudge all sends
 * one nudge per real opponent to ProfileTestServer and records the bot as nudged without a
 * request. A panel built afterwards shows only the disabled nudge button.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExpiringGamesTests : GameTest
{
	public ExpiringGamesTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		Game.Name = "Me Myself";
		SceneKit.Sound();
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>().nativeSwitch = false;
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		new GameObject("LoadImage").AddComponent<LoadImage>();
		// The home list as the scene holds it (its start shows the home screen, which this test does not need).
		var home = new GameObject("MpGameListV2");
		home.SetActive(false);
		MpGameListV2.instance = home.AddComponent<MpGameListV2>();
	}

	private static MultiPlayerGame TheirMove(string opponent)
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame(opponent, "", opponent + " Name");
		game.LastPlayedBy = "me";
		// Worked: with DaysToForfeit 7, integer division gives 7 / 2 + 1 = 4 days, times 86400
		// seconds before now.
		game.LastPlayed = Game.ServerTime - (Runtime.DaysToForfeit / 2 + 1) * 86400;
		// The panel's count of 3 comes from the three games added here.
		UIController.tmList.Add(game);
		return game;
	}

	private static ExpiringTheirMovePanel Panel()
	{
		var panel = new GameObject("ExpiringTheirMovePanel").AddComponent<ExpiringTheirMovePanel>();
		panel.moreGamesText = new GameObject("more").AddComponent<TextMeshProUGUI>();
		panel.playerNames = new GameObject("names").AddComponent<TextMeshProUGUI>();
		panel.nameLetter = new GameObject("letter").AddComponent<TextMeshProUGUI>();
		panel.playerImage = new GameObject("image").AddComponent<Image>();
		panel.imageObj = panel.playerImage.gameObject;
		panel.nudgeButton = new GameObject("nudge").AddComponent<Button>();
		panel.nudgeButtonDisabled = new GameObject("nudgeDisabled").AddComponent<Button>();
		// init runs after every field is assigned, since it sets their text and visibility.
		panel.init();
		return panel;
	}

	[Fact]
	public void NudgeAllPushesEachOpponentOnceAndThenWaits()
	{
		// Both static lists are cleared before and after the test so other tests start empty.
		UIController.tmList.Clear();
		Game.nudgedPlayers.Clear();
		TheirMove("slow1");
		TheirMove("slow2");
		TheirMove("%BOT%");
		using (var server = new ProfileTestServer(req => "{\"s\":true,\"c\":\"game\",\"a\":\"nudge\",\"d\":{}}"))
		{
			var panel = Panel();
			Assert.Equal("More games (3)", panel.moreGamesText.text);
			Assert.True(panel.nudgeButton.gameObject.activeSelf);

			panel.NudgeAllClicked();
			// Requests is counted under its lock, the same way it is read below.
			GameWorld.RunUntil("the two nudges sent", () => { lock (server.Requests) return server.Requests.Count(r => r.GetField("a").str == "nudge") >= 2; });
			FrameLoop.Run(60);
			Assert.True(panel.nudgeButtonDisabled.gameObject.activeSelf);

			string[] pushed;
			lock (server.Requests)
				pushed = server.Requests.Where(r => r.GetField("a").str == "nudge").Select(r => r.GetField("d").GetField("push_refid").str).OrderBy(r => r).ToArray();
			Assert.Equal(new[] { "slow1", "slow2" }, pushed);
			// The bot gets no request but is still recorded as nudged.
			Assert.True(Game.WasNudgedRecently("%BOT%"));

			var again = Panel();
			// A panel built after the nudges shows only the disabled button.
			Assert.False(again.nudgeButton.gameObject.activeSelf);
			Assert.True(again.nudgeButtonDisabled.gameObject.activeSelf);
		}
		UIController.tmList.Clear();
		Game.nudgedPlayers.Clear();
	}
}
