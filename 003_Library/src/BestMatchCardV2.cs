/*
 * Shows one suggested opponent with their name and average word score, and starts a new game
 * against them when either of two buttons is pressed. StartGame checks the connection, starts the
 * game, and then records tracking events tagged with the card's position.
 */
using Library;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BestMatchCardV2 : MonoBehaviour
{
    [SerializeField]
    private WELRERENImage profilePic;
    [SerializeField]
    private WELRERENText Name;
    [SerializeField]
    private WELRERENText Score;
    [SerializeField]
    private GameObject ProfileImage;
    [SerializeField]
    private Button StartGame11;
    [SerializeField]
    private Button BgStartGame;
    public const string BEST_MATCH_CARD_1 = "bm_1";
    public const string BEST_MATCH_CARD_2 = "bm_2";
    public const string RANDOM_CARD = "random";
    string refid = "";
    public void Init(BestMatchObj temp,int order)
    {
        this.Name.text = temp.name;
        this.Score.text = "Avg Score : " + temp.avgWordScore.ToString();
        this.ProfileImage.GetComponent<QuestPanelProfileImage>().Setup(temp.refId);
        // The button and the card background both call the same handler, which captures this
        // card's data and position.
        this.StartGame11.onClick.AddListener(()=>StartGame(temp,order));
        this.BgStartGame.onClick.AddListener(() => StartGame(temp,order));
    }
    public static void StartGame(BestMatchObj temp,int order)
    {
        // Read before StartNewGame, so the tracking below can pair the earlier game id with the
        // current one if starting a game replaces currentGame.
        string gameId = GameController.currentGame.GameId;
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0, new object[0]);
            return;
        }
        UIController.instance.CheckAndDisableGameBoard();
        UIController.instance.StartNewGame(new PlayerInfo(temp.name,temp.fbId, temp.refId), false, "", "", false);
        string currentCardAppType = "";
        // Order 0 maps to bm_1, order 1 to bm_2, and any other value, such as 2 or -1, to random.
        if (order == 0)
        {
            currentCardAppType = BEST_MATCH_CARD_1;
        }
        else if (order == 1)
        {
            currentCardAppType = BEST_MATCH_CARD_2;
        }
        else
        {
            currentCardAppType = RANDOM_CARD;
        }
        Track.TrackCounter("dialog", "", "", "next_game", currentCardAppType, NewNextGamePanel.trackG, NewNextGamePanel.trackS, "", "");
        Track.TrackCounter("game", gameId, "next_game", GameController.currentGame.GameId, "", currentCardAppType, GameController.currentGame.GetOpponentRefId(), "", "");
        
    }
}
