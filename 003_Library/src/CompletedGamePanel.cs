/*
 * Renders one finished multiplayer game as a list row showing the opponent's first name and a
 * result line. Call init once per game before the row is shown. It wires the row button and the
 * rematch button to callbacks that receive the game object, then passes the game's numeric status
 * to SetGameStatusText. That method reads each status code from player one's point of view and
 * mirrors it when the local user is the other player. The rematch button stays visible except for
 * the two decline codes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;

public class CompletedGamePanel : BasicMovePanel {

	public Button panelButton;
	public LoadImage loadUserData;
	public string oppRefId = "";
	public Button rematchButton;
	public Text opponentName;
	public Text gameStatus;
	public Image playerImage;
	public Text nameLetter;
	public GameObject partitonLine;

	private string oppFbId = "";
	private string oppName = "";
	private int gameStatusValue = 0;
	private Dictionary<string, string> oppInfo;
	private Dictionary<string, string> userInfo;
	/// <summary>
	/// Read only inside init, so assign it before calling init; otherwise the rematch button is
	/// left with no listener after the clear below.
	/// </summary>
	public delegateFunction rematchCallback;

	public override void init(MultiPlayerGame mObj, delegateFunction callback) {
		transform.localScale = Constants.VECTOR3_ONE;
		// Clearing before adding means a row re-initialised for another game fires only the newest
		// callback instead of stacking handlers.
		panelButton.onClick.RemoveAllListeners();
		panelButton.onClick.AddListener (() => callback(mObj));
		rematchButton.onClick.RemoveAllListeners();
		if (rematchCallback != null)
		{
			rematchButton.onClick.AddListener(() => rematchCallback(mObj));
		}

		oppInfo = mObj.GetOpponentInfo();
        oppName = Util.getFirstName(mObj.GetOpponentName(), true);
        // The Dictionary indexer throws KeyNotFoundException if the opponent info has no "fid"
        // key, so init needs that key present.
        oppFbId = oppInfo ["fid"];
		oppRefId = mObj.GetOpponentRefId ();
		
		gameStatusValue = mObj.GameStatus;
		opponentName.text = oppName;
       SetGameStatusText(gameStatusValue, mObj);
    }

    /// <summary>
    /// Each status code is matched against a fixed list in one of two mirrored tables. The table is
    /// chosen by comparing the local SyncId with the game's Player1RefId.
    /// </summary>
    private void SetGameStatusText(int gameStatusValue, MultiPlayerGame mObj)
    {
        // Reset to visible first, because a row reused from a declined game would otherwise keep
        // the button hidden.
        rematchButton.gameObject.SetActive(true);
        // Local user is player one, so the codes read directly: 1 is a win, -1 means this user
        // declined, -3 means this user resigned, and -5 means this user timed out.
        if (UserWrapper.SyncId == mObj.Player1RefId)
        {
            if (gameStatusValue == -1)
            {
                gameStatus.text = "YOU DECLINED!";
                rematchButton.gameObject.SetActive(false);
            }
            else if (gameStatusValue == -2)
            {
                gameStatus.text = "THEY DECLINED";
                rematchButton.gameObject.SetActive(false);
            }
            else if (gameStatusValue == 1)
            {
                gameStatus.text = "YOU WON!";
            }
            else if (gameStatusValue == 2)
            {
                gameStatus.text = "YOU LOST!";
            }
            else if (gameStatusValue == -3)
            {
                gameStatus.text = "YOU RESIGNED!";
            }
            else if (gameStatusValue == -4)
            {
                gameStatus.text = "THEY RESIGNED!";
            }
            else if (gameStatusValue == 4)
            {
                gameStatus.text = "IT'S A DRAW!";
            }
            else if (gameStatusValue == -5)
            {
                gameStatus.text = "YOU TIMED OUT!";
            }
            else if (gameStatusValue == -6)
            {
                gameStatus.text = "THEY TIMED OUT!";
            }
            else
            {
                // Any code outside the list leaves the previous status text in place and reports
                // the game id through PSUtil.ThrowException.
                PSUtil.ThrowException($"Game status {gameStatusValue} for game id {mObj.GameId}");
            }
        }
        else
        {
            // Mirrored table for the second player. The same code flips meaning, so 1 shows "YOU
            // LOST!" here and -2 shows "YOU DECLINED!". Draw (4) reads the same for both players.
            if (gameStatusValue == -1)
            {
                gameStatus.text = "THEY DECLINED";
                rematchButton.gameObject.SetActive(false);
            }
            else if (gameStatusValue == -2)
            {
                gameStatus.text = "YOU DECLINED!";
                rematchButton.gameObject.SetActive(false);
            }
            else if (gameStatusValue == 1)
            {
                gameStatus.text = "YOU LOST!";
            }
            else if (gameStatusValue == 2)
            {
                gameStatus.text = "YOU WON!";
            }
            else if (gameStatusValue == -3)
            {
                gameStatus.text = "THEY RESIGNED!";
            }
            else if (gameStatusValue == -4)
            {
                gameStatus.text = "YOU RESIGNED!";
            }
            else if (gameStatusValue == 4)
            {
                gameStatus.text = "IT'S A DRAW!";
            }
            else if (gameStatusValue == -5)
            {
                gameStatus.text = "THEY TIMED OUT!";
            }
            else if (gameStatusValue == -6)
            {
                gameStatus.text = "YOU TIMED OUT!";
            }
            else
            {
                PSUtil.ThrowException($"Game status {gameStatusValue} for game id {mObj.GameId}");
            }
        }
    }

    public override void ReloadOpponentImage()
    {

    }
}
