/*
 * Fills a game-over panel from a finished MultiPlayerGame. init reads both players' name, id and
 * score from the game's info dictionaries, picks a status line from the game's numeric status as
 * seen by the current user, rebinds the rematch and close buttons to that game, and logs a view
 * counter for won, lost and resigned results. GetGameStatus does the status mapping and is called
 * only from init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameOverScrabble : MonoBehaviour
{
    public AspectRatioFitter aspectRatioFitter;

    public Button rematchButton, closeButton;

    public TMP_Text p1NameText;
    public Text p1NameLetter;
    public TMP_Text p1Score;
    public Image p1Image;

    public TMP_Text p2NameText;
    public Text p2NameLetter;
    public TMP_Text p2Score;
    public Image p2Image;

    public TMP_Text gameStatusText;

    private string gameStatus = "";

    private string userRefId = "";
    private string userFbId = "";
    private string userName = "";
    private string userScore = "";

    private string oppRefId = "";
    private string oppFbId = "";
    private string oppName = "";
    private string oppScore = "";

    /// <summary>
    /// Set in init; the keys nm, fid and sc are read with the indexer, so a missing key throws
    /// KeyNotFoundException and stops init before the buttons are rebound.
    /// </summary>
    private Dictionary<string, string> userInfo;
    private Dictionary<string, string> oppInfo;

    private void Awake()
    {
    }

    /// <summary>
    /// Can be called again for another game: listeners are cleared before being added, so each
    /// button keeps only the handler that captured the latest currentGame.
    /// </summary>
    public void init(MultiPlayerGame currentGame)
    {
        userInfo = currentGame.GetSelfInfo();
        oppInfo = currentGame.GetOpponentInfo();

        // The user's id comes from UserWrapper.SyncId, while the opponent's is asked of the game.
        userRefId = UserWrapper.SyncId;
        userName = userInfo["nm"];
        userFbId = userInfo["fid"];
        userScore = userInfo["sc"];

        oppRefId = currentGame.GetOpponentRefId();
        oppName = oppInfo["nm"];
        oppFbId = oppInfo["fid"];
        oppScore = oppInfo["sc"];

        gameStatus = GetGameStatus(currentGame);
        gameStatusText.text = gameStatus;

        closeButton.onClick.RemoveAllListeners();
        rematchButton.onClick.RemoveAllListeners();

        rematchButton.onClick.AddListener(() => UIController.instance.RematchButtonClicked(currentGame));
        closeButton.onClick.AddListener(() => GameController.data.CloseButtonPressed());

        p1NameText.text = Util.getFirstName(userName, true);
        p2NameText.text = Util.getFirstName(oppName, true);

        p1Score.text = userScore;
        p2Score.text = oppScore;

        // All three branches send the same counter. A draw, a decline or an unknown code (empty
        // string) matches none of them and sends nothing, while RESIGNED matches both YOU
        // RESIGNED! and THEY RESIGNED!.
        if (gameStatus.Contains("WON"))
        {
            Track.TrackCounter("dialog", currentGame.GameId, "", "game_over", "view", "puzzle", "", "", "");
        }
        else if (gameStatus.Contains("LOST"))
        {
            Track.TrackCounter("dialog", currentGame.GameId, "", "game_over", "view", "puzzle", "", "", "");
        }
        else if (gameStatus.Contains("RESIGNED"))
        {
            Track.TrackCounter("dialog", currentGame.GameId, "", "game_over", "view", "puzzle", "", "", "");
        }
    }


    /// <summary>
    /// Status codes are stored from Player1's side, so when the user is not Player1 each signed
    /// pair is swapped: code 1 reads YOU WON! for Player1 and YOU LOST! for the other player. Codes
    /// not listed, such as 0 or 3, return an empty string and leave the status label blank.
    /// </summary>
    private string GetGameStatus(MultiPlayerGame obj)
    {
        if (UserWrapper.SyncId == obj.Player1RefId)
        {
            switch (obj.GameStatus)
            {
                case -1:
                    return "YOU DECLINED!"; //when user declines the game - user lost
                case -2:
                    return "THEY DECLINED"; //when opp declines the game - user won
                case 1:
                    return "YOU WON!"; //when user wins the game
                case 2:
                    return "YOU LOST!"; //when user loses the game
                case -3:
                    return "YOU RESIGNED!"; //both resign when clicking on three dots on playing game
                case -4:
                    return "THEY RESIGNED!";
                case 4:
                    return "IT'S A DRAW!";
            }
        }
        else
        {
            switch (obj.GameStatus)
            {
                case -1:
                    return "THEY DECLINED"; //when opp declines the game - user won
                case -2:
                    return "YOU DECLINED!"; //when user declines the game - user lost
                case 1:
                    return "YOU LOST!"; //when opp wins the game
                case 2:
                    return "YOU WON!"; //when opp loses the game
                case -3:
                    return "THEY RESIGNED!"; //both resign when clicking on three dots on playing game
                case -4:
                    return "YOU RESIGNED!";
                case 4:
                    return "IT'S A DRAW!";
            }
        }

        return "";
    }
}
