/*
 * Home-screen banner for a timed event. Init stores the event id and fills the banner. For event
 * minigame 1 it shows the time left and, when leaderboard data exists, the user's rank with a
 * medal tile; the art and description are set for any event. A tap logs the rank and time left.
 * For minigame 1 it then prepares the game manager and opens the event leaderboard if one exists,
 * or the intro screen if not.
 */
using System;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using System.Text;
using WELREREN;

public class WSHomeScreenBanner : TweenedScreen
{
    private int               eventId;

    [SerializeField]
    private WELREREN.WELRERENText     description;

    [SerializeField]
    private WELRERENText          endsInText;
    [SerializeField]
    private GameObject        textLb;
    [SerializeField]
    private WELRERENText          rank;
    [SerializeField]
    private GameObject        tile;
    [SerializeField]
    private WELRERENImage         art;

    /// <summary>
    /// Fixed description text shown on every banner.
    /// </summary>
    private string            wsDesc         = "Play quick! Score big!";

    public void Init(int eventId)
    {
        this.eventId          = eventId;
        SetUpData();
    }

    public void WSCarouselClicked()
    {
        SoundController.data.playTap();

        // Seconds until the event ends, measured against server time and logged with the tap.
        var                   timeLeft      = EventsDataManager.EventsMap[eventId].EndTs - Game.ServerTime;
        int                   postion       = 0;
        if (EventsDataManager.EventDataMap.ContainsKey(eventId))
        {
            // Reads the rank back from the label that SetUpData filled; it stays 0 when no
            // leaderboard data exists. Convert.ToInt32 throws if the label is not a number.
            postion                         = Convert.ToInt32(rank.text);
        }
        Track.TrackCounter("main", "footer", "game", "event", eventId.ToString(), timeLeft.ToString(), postion.ToString());

        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
        {
            // The manager is initialised with this event before either screen opens.
            WordStrikeManager.Instance.InitialiseWsManager(eventId);
            if (EventsDataManager.EventDataMap.ContainsKey(eventId))
            {
                PSScreenManager.ShowScreen<WSLeaderboardScreen>(EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(), eventId, MiniGameStatus.LIVE);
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

    private void SetUpData()
    {
        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
        {
            // Remaining seconds are cut to int before formatting, so 7,380 s shows "Ends in: 2h
            // 3m".
            int timeLeft = (int)(EventsDataManager.EventsMap[eventId].EndTs - Game.ServerTime);
            endsInText.text = "Ends in: " + SetTimeLeft(timeLeft);
            
            if (EventsDataManager.EventDataMap.ContainsKey(eventId))
            {
                int       position      = EventsDataManager.EventDataMap[eventId].GetUserRank();
                
                // The rank label and medal appear only when leaderboard data exists for the event;
                // otherwise they stay hidden.
                textLb.SetActive(true);
                rank.text               = position.ToString();
                RankSetUp(position.ToString());
            }
            else
            {
                textLb.SetActive(false);
            }
        }
        
        art.sprite                            = (UnityEngine.Sprite)WarsAssetLoader.LoadAsset(art.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "ws_user_vs_opponent", "wordstrike");
        description.text                      = wsDesc;
    }
    

    /// <summary>
    /// Compares the rank as text. "1", "2" and "3" get the gold, silver and bronze sprites from
    /// popupassetbundle, and any other rank gets the purple one. Each load is passed the tile's
    /// current sprite.
    /// </summary>
    private void RankSetUp(string pos)
    {
        switch (pos)
        {
            case "1":
                tile.GetComponent<WELRERENImage>().sprite = (UnityEngine.Sprite)WarsAssetLoader.LoadAsset(tile.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Gold", "popupassetbundle") ;
                break;
            case "2":
                tile.GetComponent<WELRERENImage>().sprite = (UnityEngine.Sprite)WarsAssetLoader.LoadAsset(tile.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Silver", "popupassetbundle");
                break;
            case "3":
                tile.GetComponent<WELRERENImage>().sprite = (UnityEngine.Sprite)WarsAssetLoader.LoadAsset(tile.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Bronze", "popupassetbundle");
                break;
            default:
                tile.GetComponent<WELRERENImage>().sprite = (UnityEngine.Sprite)WarsAssetLoader.LoadAsset(tile.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Purple", "popupassetbundle");
                break;
        }
    }

    /// <summary>
    /// Formats seconds as hours and minutes, with seconds dropped. Hours are counted in total, past a day.
    /// Example: 3,725 s gives "1h 2m". Under a minute, including a negative value, gives "1m".
    /// </summary>
    static string SetTimeLeft(int time)
    {
        var sb = new StringBuilder();
        // The TimeSpan arguments are days, hours, minutes and seconds, so the whole value is read
        // as seconds.
        var t = new TimeSpan(0, 0, 0, time);
        int hrsLeft = (int)t.TotalHours, minLeft = t.Minutes;
        if (hrsLeft > 0)
        {
            sb.Append(hrsLeft);
            sb.Append("h");
            sb.Append(" ");
        }

        if (minLeft > 0)
        {
            sb.Append(t.Minutes);
            sb.Append("m");
        }

        if (hrsLeft <= 0 && minLeft <= 0)
        {
            sb.Append("1m");
        }

        return sb.ToString();
    }
}
