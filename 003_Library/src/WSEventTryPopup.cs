/*
 * Invites the player to a live word-strike event and decides, through static checks, when that
 * invitation may appear. GetCurrentEventId picks the first live event whose mini-game is word
 * strike, or returns -1. The show checks then require that event, that it is not the event last
 * shown for, an empty games list, and CooldownCheck. While open, the popup pauses the game and
 * turns its camera off, and DoBeforeHide undoes both.
 */
using System;
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class WSEventTryPopup : PopupScreen
{
    [SerializeField] public GameObject panel;
    [SerializeField] public Image overlay;

    private int eventId;

    public override BaseScreen Initialize(params object[] parameters)
    {
        Track.TrackCounter("dialog", "", "", "event_start", "view", GetCurrentEventId().ToString(), "word_strike", "", "");
        return base.Initialize();
    }

    public override void PostShow()
    {
        // Recording the id here makes both show checks reject this event from now on.
        LocalSessionDataManager.LastEventIdTryNowPopUpShownFor = GetCurrentEventId();
        if(GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
    }
    public override void DoBeforeHide()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
        base.DoBeforeHide();
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, overlay);
    }
    
    
    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, overlay).OnComplete(new TweenCallback(outroCallback));
    }

    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "event_start", "close", GetCurrentEventId().ToString(), "word_strike", "", "");

        CheckHide();
    }

    public void TryNowButtonClicked()
    {
        SoundController.data.playTap();
        UIController.instance.ShowEventsScreen("event_start");
        Track.TrackCounter("dialog", "", "", "event_start", "play", GetCurrentEventId().ToString(), "word_strike", "", "");
        CheckHide();
    }

    private static int GetCurrentEventId()
    {
        var liveEvents = EventsDataManager.GetLiveEvents();
        foreach (var eventId in liveEvents)
        {
            // Because IsEventsUnlocked is tested for each event, locked events make the method
            // return -1 even when a word-strike event is live.
            if (EventsDataManager.EventsMap[eventId].MiniGameId == (int)MiniGameType.WORD_STRIKE && EventsDataManager.IsEventsUnlocked())
            {
                return eventId;
            }
        }

        return -1;
    }

    /// <summary>
    /// Passes only after the stored cooldown timestamp, and only while EventDataMap holds no entry
    /// for the current event id.
    /// </summary>
    public static bool CooldownCheck() => PSUtil.GetCurrentTimestamp() > LocalSessionDataManager.TryNowEventCooldownTime && !EventsDataManager.EventDataMap.ContainsKey(GetCurrentEventId());

    public static bool CanShowPopupOnMpGameList()
    {
        var eventId = GetCurrentEventId();

        return eventId != -1 && LocalSessionDataManager.LastEventIdTryNowPopUpShownFor != eventId && UIController.GamesInYmList == 0 && CooldownCheck();
    }

    public static bool CanShowPopupOnGameBoard()
    {
        var eventId = GetCurrentEventId();

        // The board variant also requires GameController.IsStartMoreGamesPopupInCd.
        return eventId != -1 && LocalSessionDataManager.LastEventIdTryNowPopUpShownFor != eventId && UIController.GamesInYmList == 0 && GameController.IsStartMoreGamesPopupInCd && CooldownCheck();
    }
}
