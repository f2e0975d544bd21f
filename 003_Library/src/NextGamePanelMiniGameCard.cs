/*
 * Shows and handles one live-event card in the next-game panel. Init stores the event id, and when
 * that event's MiniGameId is 1, it applies the Word Strike name, icon and gradient colors. A click
 * logs an event and then opens the Word Strike leaderboard or the intro screen for that event.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class NextGamePanelMiniGameCard : MonoBehaviour
{
    [SerializeField]
    private WELRERENText gameName;
    [SerializeField]
    private WELRERENImage gameIcon;
    [SerializeField]
    private WELRERENGradient backgroundColorGradient;

    /// <summary>
    /// Key into EventsDataManager's maps, set by Init.
    /// </summary>
    private int eventId;

    private const string WORD_STRIKE_NAME = "Word Strike";
    private const string WORD_STRIKE_ASSET_NAME = "WordStrikeLogoSmall";


    private readonly Color32 WORD_STRIKE_COLOR1 = new Color32(249, 229,157, 255); 
    private readonly Color32 WORD_STRIKE_COLOR2 = new Color32(237, 209, 114, 255);

    public void Init(int eventId)
    {
        this.eventId = eventId;
        Show();
    }

    /// <summary>
    /// Events with any other MiniGameId keep whatever the card already shows.
    /// </summary>
    private void Show()
    {
        if(EventsDataManager.EventsMap[eventId].MiniGameId == 1)
        {
            gameName.text = WORD_STRIKE_NAME;
            gameIcon.sprite = (Sprite) WarsAssetLoader.LoadAsset(gameIcon.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, WORD_STRIKE_ASSET_NAME,
                "popupassetbundle");
            backgroundColorGradient.color1 = WORD_STRIKE_COLOR1;
            backgroundColorGradient.color2 = WORD_STRIKE_COLOR2;
        }
    }


    public void CardClicked()
    {
        Track.TrackCounter("game", GameController.currentGame.GameId, "next_game", eventId.ToString(), "word_strike",
            GameController.currentGame.GetOpponentRefId());
        // Getting the leaderboard list if the tournament is already played.
        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
        {
            // The Word Strike manager is set up for this event before either screen opens.
            WordStrikeManager.Instance.InitialiseWsManager(eventId);
            if (EventsDataManager.EventDataMap.ContainsKey(eventId))
            {
                PSScreenManager
                    .ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(), eventId, MiniGameStatus.LIVE);
            }
            else
            {
                if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
                {
                    PSScreenManager.ShowScreen<WSGameIntroScreen>(eventId);
                }
            }
        }
    }
}
