/*
 * Checks the game-over dialog's result wording from the viewer's seat, with names and scores
 * always shown self first. It fills a dialog's texts and buttons and calls init with a game whose
 * seats vary.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameOverDialogTests : ServerValuesTest
{
	private static GameOverScrabble MakeDialog()
	{
		var dialog = new GameObject("GameOverScrabble").AddComponent<GameOverScrabble>();
		TMP_Text Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();
		dialog.p1NameText = Text("p1"); dialog.p2NameText = Text("p2");
		dialog.p1Score = Text("p1s"); dialog.p2Score = Text("p2s");
		dialog.gameStatusText = Text("status");
		dialog.rematchButton = new GameObject("rematch").AddComponent<Button>();
		dialog.closeButton = new GameObject("close").AddComponent<Button>();
		return dialog;
	}

	/// <summary>
	/// With the user as player 1, code 1 reads as a win, -2 as the rival declining, -3 as the user
	/// resigning and 4 as a draw, while 3 gives no label. Seen from player 2, 1 becomes a loss, -2
	/// "YOU DECLINED!" and -4 the user resigning.
	/// </summary>
	[Theory]
	[InlineData("me", 1, "YOU WON!")]
	[InlineData("me", -2, "THEY DECLINED")]
	[InlineData("me", -3, "YOU RESIGNED!")]
	[InlineData("me", 4, "IT'S A DRAW!")]
	[InlineData("me", 3, "")]
	[InlineData("opp", 1, "YOU LOST!")]
	[InlineData("opp", -2, "YOU DECLINED!")]
	[InlineData("opp", -4, "YOU RESIGNED!")]
	public void ShowsResultFromTheViewersSide(string player1, int status, string expected)
	{
		UserWrapper.SyncId = "me";
		var game = new MultiPlayerGame { Player1RefId = player1, Player2RefId = player1 == "me" ? "opp" : "me", GameStatus = status };
		// Writing through GetSelfInfo and GetOpponentInfo puts the user's name and 120 on
		// whichever seat the user holds. The dialog should show first names only, self on the
		// left.
		game.GetSelfInfo()["nm"] = "Ann Lee"; game.GetSelfInfo()["sc"] = "120";
		game.GetOpponentInfo()["nm"] = "Bob Ray"; game.GetOpponentInfo()["sc"] = "95";
		var dialog = MakeDialog();

		dialog.init(game);

		Assert.Equal(expected, dialog.gameStatusText.text);
		Assert.Equal("Ann", dialog.p1NameText.text);
		Assert.Equal("Bob", dialog.p2NameText.text);
		Assert.Equal("120", dialog.p1Score.text);
		Assert.Equal("95", dialog.p2Score.text);
	}
}
