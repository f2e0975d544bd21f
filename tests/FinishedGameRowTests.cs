/*
 * Builds a finished-game row by hand as the game list lays it out, then checks what it shows for
 * each result code from both seats of one game. Picture makes a profile picture with its image,
 * letter and name texts. Row wires every field the row reads while its object is inactive and only
 * then activates it, so the row's components wake with all references in place. The theory data
 * gives each case's expected label, which panel shows and, for a win, whose picture the status
 * label ends up under.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FinishedGameRowTests : FreshStartTest
{
	/// <summary>
	/// The RectTransform lets the picture hold UI children. The row moves its status label under
	/// the winner's picture, and the test reads that picture's name through the label's parent.
	/// </summary>
	static QuestPanelProfileImage Picture(GameObject parent, string name)
	{
		var pic = GameWorld.Add<QuestPanelProfileImage>(parent, name);
		pic.gameObject.AddComponent<RectTransform>();
		GameWorld.Set(pic, "playerImage", GameWorld.Add<Image>(pic.gameObject, "Image"));
		GameWorld.Set(pic, "nameLetter", GameWorld.Add<TextMeshProUGUI>(pic.gameObject, "Letter"));
		GameWorld.Set(pic, "nameDisplay", GameWorld.Add<TextMeshProUGUI>(pic.gameObject, "Name"));
		return pic;
	}

	/// <summary>A finished-game row as the game list makes it from its prefab.</summary>
	static CompletedGamePanelV2 Row()
	{
		var go = new GameObject("CompletedGamePanel", typeof(RectTransform));
		go.SetActive(false);
		var row = go.AddComponent<CompletedGamePanelV2>();
		row.wonLosePanel = GameWorld.Add<Button>(go, "WonLose").gameObject;
		row.timedOutPanel = GameWorld.Add<Button>(go, "TimedOut").gameObject;
		row.gameStatus = GameWorld.Add<TextMeshProUGUI>(row.wonLosePanel, "Status");
		// This is the status label's own RectTransform. The row reparents it, and its parent's
		// name shows who won.
		row.gameStatusRT = row.gameStatus.GetComponent<RectTransform>();
		row.to_gameStatus = GameWorld.Add<TextMeshProUGUI>(row.timedOutPanel, "Status");
		row.finalScore = GameWorld.Add<TextMeshProUGUI>(row.wonLosePanel, "Score");
		row.oppProfileImage = Picture(row.wonLosePanel, "Opponent");
		row.userProfileImage = Picture(row.wonLosePanel, "User");
		row.to_oppProfileImage = Picture(row.timedOutPanel, "Opponent");
		row.rematchButton = GameWorld.Add<Button>(go, "Rematch");
		row.broadcastIcon = new GameObject("BroadcastIcon");
		row.layoutElement = go.AddComponent<LayoutElement>();
		go.SetActive(true);
		return row;
	}

	/// <summary>
	/// Code 1 means player 1 won. That is the user when userIsPlayer1 is true and the rival
	/// otherwise, hence "User" against "Opponent". The negative codes show the timed-out panel
	/// instead.
	/// </summary>
	[Theory]
	[InlineData(true, 1, "WINNER", true, "User")]
	[InlineData(false, 1, "WINNER", true, "Opponent")]      // status codes read from player 1's side
	[InlineData(true, -1, "YOU DECLINED!", false, null)]
	[InlineData(false, -1, "THEY DECLINED", false, null)]
	[InlineData(true, -5, "YOU TIMED OUT!", false, null)]
	public void FinishedGameRowTellsResultFromPlayersSide(bool userIsPlayer1, int status, string text, bool wonLosePanel, string winnerPicture)
	{
		GameWorld.UI();
		var game = new MultiPlayerGame();
		// The user holds player 1's seat here. Player 1 scores 120 and player 2 scores 95.
		game.CreateNewGame("p1_rival", "", "Rival", GRIDTYPE.WxW, false, 0);
		game.Player1Info["sc"] = "120";
		game.Player2Info["sc"] = "95";
		// Swapping only the two ref ids seats the rival as player 1 and leaves the scores on their
		// slots. The user then holds 95, so the row should read "95 vs 120", with the user's score
		// first.
		if (!userIsPlayer1)
		{
			// The same game as the rival's client holds it: the rival is player 1.
			var flags = BindingFlags.NonPublic | BindingFlags.Instance;
			// These fields are non-public, so they are reached through reflection.
			var f1 = typeof(MultiPlayerGame).GetField("player1RefId", flags);
			var f2 = typeof(MultiPlayerGame).GetField("player2RefId", flags);
			object p1 = f1.GetValue(game);
			f1.SetValue(game, f2.GetValue(game));
			f2.SetValue(game, p1);
		}
		game.GameStatus = status;
		var row = Row();
		row.selfGame = game;
		// Counts how often the open-game callback given to init is called. Clicking whichever
		// panel is visible should call it exactly once.
		int opened = 0;

		row.init(game, g => opened++);
		(wonLosePanel ? row.wonLosePanel : row.timedOutPanel).GetComponent<Button>().onClick.Invoke();

		Assert.Equal(wonLosePanel, row.wonLosePanel.activeSelf);
		Assert.Equal(!wonLosePanel, row.timedOutPanel.activeSelf);
		Assert.Equal(text, (wonLosePanel ? row.gameStatus : row.to_gameStatus).text);
		Assert.Equal(1, opened);
		if (winnerPicture != null)
		{
			Assert.Equal(winnerPicture, row.gameStatusRT.parent.name);
			Assert.Equal(userIsPlayer1 ? "120 vs 95" : "95 vs 120", row.finalScore.text);
		}
		// Code -1, a declined game, hides the rematch button from both seats.
		if (status == -1)
			Assert.False(row.rematchButton.gameObject.activeSelf);
	}
}
