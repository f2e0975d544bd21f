/*
 * Builds and refreshes the events list screen. It sets up the ticket bar, the refill timer and the
 * coin counter, then fills listContainer with panels for live, viewable completed and
 * soon-upcoming mini-game events taken from EventsDataManager. PostShow does the full build.
 * RefreshScreen removes every panel tagged UIPanel and calls PostShow again; this happens when
 * TimeManager reports fresh server time or when a clicked live event has already ended. Each panel
 * is appended with SetAsLastSibling, so the order of the setup calls sets the on-screen order.
 * Clicks route to leaderboard or intro screens, and PostShow also grants one pending top-10 reward
 * through a popup.
 */
using WellaLor;
using System;
using System.Collections.Generic;
using DG.Tweening;
using frame8.Logic.Misc.Other.Extensions;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class EventScreen : TweenedScreen
{
    [SerializeField]
    private TicketProgressBar ticketProgressBar;
    [SerializeField]
    private Timer ticketRefillTime;
    [SerializeField]
    private CoinsCounterObj coinsCounter;
    [SerializeField]
    private GameObject listContainer;
    [SerializeField]
    private GameObject completedEventsTitle;
    [SerializeField]
    private GameObject upcomingEventsTitle;
    [SerializeField]
    private Transform bottomPadding;

    /// <summary>
    /// These backing fields stay null until their property is first read. After that the loaded
    /// prefab is cached, so later panels reuse it without loading it again.
    /// </summary>
    private GameObject eventPanelLargePrefab;
    private GameObject eventPanelSmallPrefab;
    private GameObject leaderboardPanelLargePrefab;
    private GameObject leaderboardPanelSmallPrefab;

    /// <summary>
    /// Loads the prefab only when the field is null and keeps the result. The event panel getters
    /// pass "wordstrike" to the loader, and the leaderboard getters pass "eventscreen".
    /// </summary>
    private GameObject EventPanelLargePrefab
    {
        get
        {
            if (eventPanelLargePrefab == null)
            {
                eventPanelLargePrefab = (GameObject)WarsAssetLoader.LoadAsset(eventPanelLargePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, WORD_STRIKE_EVENT_PANEL_LARGE, "wordstrike");
            }
            return eventPanelLargePrefab;
        }
    }
    private GameObject EventPanelSmallPrefab
    {
        get
        {
            if (eventPanelSmallPrefab == null)
            {
                eventPanelSmallPrefab = (GameObject)WarsAssetLoader.LoadAsset(eventPanelSmallPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, WORD_STRIKE_EVENT_PANEL_SMALL, "wordstrike");
            }
            return eventPanelSmallPrefab;
        }
    }
    private GameObject LeaderboardPanelLargePrefab
    {
        get
        {
            if (leaderboardPanelLargePrefab == null)
            {
                leaderboardPanelLargePrefab = (GameObject)WarsAssetLoader.LoadAsset(leaderboardPanelLargePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, LEADERBOARD_PANEL_LARGE, "eventscreen");
            }
            return leaderboardPanelLargePrefab;
        }
    }
    private GameObject LeaderboardPanelSmallPrefab
    {
        get
        {
            if (leaderboardPanelSmallPrefab == null)
            {
                leaderboardPanelSmallPrefab = (GameObject)WarsAssetLoader.LoadAsset(leaderboardPanelSmallPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, LEADERBOARD_PANEL_SMALL, "eventscreen");
            }
            return leaderboardPanelSmallPrefab;
        }
    }

    /// <summary>
    /// Counts the live, completed and upcoming panels built in the current PostShow pass.
    /// SetupUpcomingEvents reads it to decide whether the placeholder panel is needed, so PostShow
    /// must reset it before any setup call.
    /// </summary>
    private int totalPanelCount = 0;

    /// <summary>
    /// Caps for the completed and upcoming sections. Live events have no cap.
    /// </summary>
    private const int MAX_COMPLETED_COUNT = 4;
    private const int MAX_UPCOMING_COUNT = 4;
    /// <summary>
    /// Tag put on every instantiated panel so that RefreshScreen can tell panels apart from the
    /// titles and the padding, which share the same container.
    /// </summary>
    private const string PANEL = "UIPanel";
    private const string WORD_STRIKE_EVENT_PANEL_LARGE = "WSEventPanelLarge";
    private const string WORD_STRIKE_EVENT_PANEL_SMALL = "WSEventPanelSmall";
    private const string LEADERBOARD_PANEL_LARGE = "LeaderboardPanelLarge";
    private const string LEADERBOARD_PANEL_SMALL = "LeaderboardPanelSmall";

    private const int EVENT_INTRO_POPUP_CD_IN_MINS = 12 * 60; // 12 hours
    [SerializeField] private GameObject ticketsTooltip;
    [SerializeField] private CanvasGroup ticketsTooltipCanvasGroup;
    [SerializeField] private WELRERENText ticketsTooltipText;
    /// <summary>
    /// True from the moment the tooltip opens until its fade-out finishes. It blocks repeated
    /// button presses during that time.
    /// </summary>
    private bool _tooltipAnimationInProgress;
    
    /// <summary>
    /// Shows the bottom panel, clears the events tab notification dots, and records the view along
    /// with the tab the user came from.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        UIController.instance.ToggleBottomPanel(true);

        //Hide all labels
        CheckAndHideEventTabNotifDot();

        //Track the event button click
        string previousTab = "";
        if(parameters.Length > 0)
        {
            // The "as" cast gives null when the first parameter is not a string, so a non-string
            // argument is tracked as a null tab rather than throwing.
            previousTab = parameters[0] as string;
        }
        Track.TrackCounter("main", "footer", "events", "view", previousTab, "", "", "", "");

        // The parameters are not passed on to the base initializer.
        return base.Initialize();
    }

	public override void DoBeforeHide()
	{
        UIController.instance.ToggleBottomPanel(false);
    }

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable. Keep them paired so a disabled
	/// screen does not rebuild its list or refill tickets from a stale handler.
	/// </summary>
	private void OnEnable()
    {
        GameEvents.OnTicketCountChanged += SetTicketRefillText;
        TimeManager.OnServerTimeFetched += RefreshScreen;
        ticketRefillTime.OnTimerEnd += Economy.CheckAndRefillTickets;
    }

    private void OnDisable()
    {
        GameEvents.OnTicketCountChanged -= SetTicketRefillText;
        TimeManager.OnServerTimeFetched -= RefreshScreen;
        ticketRefillTime.OnTimerEnd -= Economy.CheckAndRefillTickets;
    }

    /// <summary>
    /// Gathers the tagged panels first and destroys them afterwards, leaving untagged children such
    /// as the section titles and bottomPadding in place to be reordered by PostShow.
    /// </summary>
    private void RefreshScreen()
    {
        List<Transform> itemsToDestroy = new List<Transform>();
        foreach (Transform t in listContainer.transform.GetChildren())
        {
            if (t.gameObject.CompareTag(PANEL))
            {
                itemsToDestroy.Add(t);
            }
        }

        //Destroy previous instantiated
        foreach (Transform t in itemsToDestroy)
        {
            // Unity defers Destroy to the end of the frame, so the old panels stay children for
            // the rest of this frame while PostShow appends the new ones after them.
            Destroy(t.gameObject);
        }

        //Show new items again
        PostShow();
    }

    /// <summary>
    /// The build order is live, then completed, then upcoming. Each section moves its title and
    /// panels to the end of the container, and bottomPadding is moved last so it stays below
    /// everything.
    /// </summary>
    public override void PostShow()
    {
        //Setup ticket progress bar
        ticketProgressBar.Setup();

        //Set text for Tickets :- Tickets will be refilled in (time left) 
        SetTicketRefillText();

        //Setup cash
        coinsCounter.Init();

        //Init total panel count
        totalPanelCount = 0;

        //Setup live events
        SetupLiveEvents();

        //Setup completed events
        SetupCompletedEvents();

        //Setup upcoming events
        SetupUpcomingEvents();

        //Set bottom padding last sibiling
        bottomPadding.SetAsLastSibling();

        //Check and show event reward grant popup
        CheckAndShowRewardPopup();

        EventToasterPopup.canShow = true;
        // The intro popup cooldown is set to the current timestamp plus 720 × 60 = 43200 seconds.
        LocalSessionDataManager.TryNowEventCooldownTime = PSUtil.GetCurrentTimestamp() + EVENT_INTRO_POPUP_CD_IN_MINS * 60;
        
        if (LevelProgressionManager.IsFeatureOn) LevelProgressionManager.ToggleFtueSeenList(8, true);
        
    }

    /// <summary>
    /// Hides the countdown by default and shows it only while the ticket count is below the runtime
    /// maximum. When the countdown ends, it calls Economy.CheckAndRefillTickets through the
    /// OnEnable subscription.
    /// </summary>
    private void SetTicketRefillText()
    {
        ticketRefillTime.gameObject.SetActive(false);

        if (Economy.Tickets < Runtime.MaxTicketLimit)
        {
            ticketRefillTime.gameObject.SetActive(true);
            ticketRefillTime.SetToUseServerTime();
            ticketRefillTime.enabled = true;
            ticketRefillTime.finalTime = Economy.GetNextTicketRefillTime();
        }
    }

    /// <summary>
    /// Collects every event that is both live and showable, paired with its end time. Sorting
    /// ascending puts the event that ends soonest at the top, and every live event gets a large
    /// panel.
    /// </summary>
    private void SetupLiveEvents()
    {
        List<KeyValuePair<int, long>> keyValPairList = new List<KeyValuePair<int, long>>();
        Dictionary<int, MiniGameEvent> eventMap = EventsDataManager.EventsMap;
        foreach (KeyValuePair<int, MiniGameEvent> keyVal in eventMap)
        {
            int eventId = keyVal.Key;
            if(eventMap[eventId].IsLive() && eventMap[eventId].CanShowEvent())
            {
                keyValPairList.Add(new KeyValuePair<int, long>(eventId, eventMap[eventId].EndTs));
            }
        }

        if(keyValPairList.Count > 0)
        {
            //Sort ascending in order of endTs
            keyValPairList = SortListByValue(keyValPairList, true);
            foreach (KeyValuePair<int, long> keyValPair in keyValPairList)
            {
                //Instantiate event panel large
                GameObject instantiatedObj = Instantiate(EventPanelLargePrefab, listContainer.transform);
                instantiatedObj.GetComponent<EventPanelLarge>().Init(keyValPair.Key, MiniGameStatus.LIVE);
                // Since C# 5 the foreach variable is fresh on each iteration, so each listener
                // keeps its own event id.
                instantiatedObj.GetComponent<Button>().onClick.AddListener(() => LiveEventPanelClicked(keyValPair.Key));
                instantiatedObj.transform.SetAsLastSibling();
                instantiatedObj.tag = PANEL;
                totalPanelCount++;
            }
        }
    }

    private void SetupCompletedEvents()
    {
        // Completed events are ordered by end time descending, so the most recently ended event
        // comes first, and only the first MAX_COMPLETED_COUNT get panels.
        List<int> completedEventsList = EventsDataManager.GetViewableCompletedEvents();
        List<KeyValuePair<int, long>> keyValPairList = new List<KeyValuePair<int, long>>();

        foreach (int eventId in completedEventsList)
        {
            keyValPairList.Add(new KeyValuePair<int, long>(eventId, EventsDataManager.EventsMap[eventId].EndTs));
        }

        // The title is hidden first and shown again only when there is at least one completed
        // event, so a rebuild with none leaves it hidden.
        completedEventsTitle.SetActive(false);
        if (keyValPairList.Count > 0)
        {
            completedEventsTitle.SetActive(true);
            completedEventsTitle.transform.SetAsLastSibling();

            //Sort descending on the basis of end time
            keyValPairList = SortListByValue(keyValPairList, false);

            //Instantiate event panels
            int counter = 0;
            foreach (KeyValuePair<int, long> keyValPair in keyValPairList)
            {
                // Example: with six viewable completed events, only the four with the latest EndTs
                // are built.
                if (counter >= MAX_COMPLETED_COUNT)
                {
                    break;
                }

                //Instantiate event panel large
                GameObject instantiatedObj = Instantiate(EventPanelLargePrefab, listContainer.transform);
                instantiatedObj.GetComponent<EventPanelLarge>().Init(keyValPair.Key, MiniGameStatus.COMPLETED);
                instantiatedObj.GetComponent<Button>().onClick.AddListener(() => CompletedEventPanelClicked(keyValPair.Key));
                instantiatedObj.transform.SetAsLastSibling();
                instantiatedObj.tag = PANEL;
                totalPanelCount++;
                counter++;
            }
        }
    }

    private void SetupUpcomingEvents()
    {
        // Upcoming events are keyed by StartTs rather than EndTs, so the ascending sort puts the
        // event that starts soonest first.
        List<KeyValuePair<int, long>> keyValPairList = new List<KeyValuePair<int, long>>();
        foreach (KeyValuePair<int, MiniGameEvent> keyVal in EventsDataManager.EventsMap)
        {
            int eventId = keyVal.Key;
            if(CanShowUpcomingEvent(eventId))
            {
                keyValPairList.Add(new KeyValuePair<int, long>(eventId, EventsDataManager.EventsMap[eventId].StartTs));
            }
        }

        upcomingEventsTitle.SetActive(false);
        if(keyValPairList.Count > 0)
        {
            upcomingEventsTitle.SetActive(true);
            upcomingEventsTitle.transform.SetAsLastSibling();

            //Sort ascending on the basis of start time
            keyValPairList = SortListByValue(keyValPairList, true);


            //Instantiate event panels
            int counter = 0;
            foreach (KeyValuePair<int, long> keyValPair in keyValPairList)
            {
                if (counter >= MAX_UPCOMING_COUNT)
                {
                    break;
                }

                GameObject instantiatedObj = Instantiate(EventPanelSmallPrefab, listContainer.transform);
                // Small panels get no click listener, unlike the large live and completed panels.
                instantiatedObj.GetComponent<EventPanelSmall>().Init(keyValPair.Key);
                instantiatedObj.transform.SetAsLastSibling();
                instantiatedObj.tag = PANEL;
                totalPanelCount++;
                counter++;
            }
        }
        // With no live, completed or upcoming panels, one placeholder with id -1 fills the list.
        // It is tagged UIPanel, so RefreshScreen removes it.
        if (totalPanelCount == 0)
        {
            upcomingEventsTitle.SetActive(true);
            upcomingEventsTitle.transform.SetAsLastSibling();
            GameObject instantiatedObj = Instantiate(EventPanelSmallPrefab, listContainer.transform);

            //Fill with dummy values
            instantiatedObj.GetComponent<EventPanelSmall>().Init(-1);
            instantiatedObj.transform.SetAsLastSibling();
            instantiatedObj.tag = PANEL;
        }
    }

    /// <summary>
    /// Returns true only for a showable event whose start lies in the future and within the
    /// surfacing window.
    /// </summary>
    public static bool CanShowUpcomingEvent(int eventId)
    {
        if(!EventsDataManager.EventsMap[eventId].CanShowEvent())
        {
            return false;
        }

        // The runtime value is multiplied by 3600 before it is compared with the server-time gap.
        // Example: with a value of 24, the window is 86400; an event 36000 ahead is shown, and one
        // 108000 ahead is not.
        long startTs = EventsDataManager.EventsMap[eventId].StartTs;
        //Show event if its start time is greater than current time 
        //and difference between the event start time and current time is less than the EventSurfacingTime set in runtime params
        if (startTs > Game.ServerTime && startTs - Game.ServerTime < Runtime.UpcomingEventSurfacingTime * 3600d)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Handles a tap on a live event panel. It checks the connection, rejects events that have
    /// already ended, tracks the tap, and opens a screen only for mini-game id 1.
    /// </summary>
    private void LiveEventPanelClicked(int eventId)
    {
        Debug.Log("Event panel clicked for event ID : " + eventId);
        SoundController.data.playTap();

        //If to check for net connection
        if (!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

        //Return if end time is lesser than current server time
        if(EventsDataManager.EventsMap[eventId].EndTs < Game.ServerTime)
        {
            // The event ended after the list was built, so the list is rebuilt instead of opening
            // the event.
            RefreshScreen();
            return;
        }

        //Time remaining for the event to end
        long timeRemaining = EventsDataManager.EventsMap[eventId].EndTs - Game.ServerTime;
        // Stays 0 in the tracking call when no per-user data exists for the event.
        int currentUserRank = 0;
        if (EventsDataManager.EventDataMap.ContainsKey(eventId))
        {
            currentUserRank = EventsDataManager.EventDataMap[eventId].GetUserRank();
        }
        //Event tracking with eventId, time remaining and user's rank
        Track.TrackCounter("main", "footer", "events", "live_event", eventId.ToString(), timeRemaining.ToString(), currentUserRank.ToString(), "", "");

        // If user data for the event exists, the player has joined, so the leaderboard opens.
        // Otherwise the intro screen opens. Other mini-game ids open nothing.
        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1)
        {
            WordStrikeManager.Instance.InitialiseWsManager(eventId);
            //Init leaderboard data
            if (EventsDataManager.EventDataMap.ContainsKey(eventId))
            {
                PSScreenManager.ShowScreen<WSLeaderboardScreen>(new object[] { EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(), eventId, MiniGameStatus.LIVE, "events" });
            }
            else
            {
                PSScreenManager.ShowScreen<WSGameIntroScreen>(new object[] { eventId});
            }
        }
    }

    /// <summary>
    /// Shows the final leaderboard for a completed event. It then marks the result as seen and
    /// updates its surfacing end time, which hides the results jewel.
    /// </summary>
    private void CompletedEventPanelClicked(int eventId)
    {
        Debug.Log("Event panel clicked for event ID : " + eventId);
        SoundController.data.playTap();

        //If to check for net connection
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        //Track event
        int currentUserRank = EventsDataManager.EventDataMap[eventId].GetUserRank();
        Track.TrackCounter("main", "footer", "events", "completed_event", eventId.ToString(), "", currentUserRank.ToString(), "", "");

        //Show the leaderboard screen on top of current event screen
        PSScreenManager.ShowScreen<WSLeaderboardScreen>(new object[] { EventsDataManager.EventDataMap[eventId].GetSortedLeaderboardList(), eventId, MiniGameStatus.COMPLETED, "events" });

        EventsDataManager.EventDataMap[eventId].ResultSeen = true;
        EventsDataManager.EventDataMap[eventId].SetCompletedSurfaceEndTime(true);
        BottomButtonPanel.HideEventsResultsJewel();
    }

    /// <summary>
    /// Sorts the list in place and returns the same instance. List.Sort is not stable, so entries
    /// with equal timestamps may come out in either order.
    /// </summary>
    public static List<KeyValuePair<int, long>> SortListByValue(List<KeyValuePair<int, long>> keyValList, bool ascending)
    {
        if(ascending)
        {
            keyValList.Sort((x, y) => x.Value.CompareTo(y.Value));
        }
        else
        {
            keyValList.Sort((x, y) => y.Value.CompareTo(x.Value));
        }
        return keyValList;
    }

    /// <summary>
    /// Scans every event with user data that has ended and whose reward is not yet granted. Ranks
    /// above 10 are marked as granted with no payout.
    /// </summary>
    private void CheckAndShowRewardPopup()
    {
        //We will consider the latest event in case there are multiple events which have not been seen yet
        int eventToGrantId = -1;
        int userRank = -1;
        foreach (int key in EventsDataManager.EventDataMap.Keys)
        {
            if (!EventsDataManager.EventDataMap[key].RewardGranted && EventsDataManager.EventsMap[key].IsEnded())
            {
                int currUserRank = EventsDataManager.EventDataMap[key].GetUserRank();
                // Each further qualifying key in enumeration order replaces the earlier pick. Only
                // the final pick is paid in this call, and any other qualifying events stay
                // ungranted until a later call.
                if (currUserRank <= 10)
                {
                    eventToGrantId = key;
                    userRank = currUserRank;
                }
                else
                {
                    EventsDataManager.EventDataMap[key].RewardGranted = true;
                }
            }
        }

        // The popup appears only when the reward is positive. The cash is still added, the earning
        // is tracked, and the event is marked granted, even for a reward of 0.
        if (eventToGrantId != -1)
        {
            int reward = EventsDataManager.GetRewardValue(userRank);
            if (reward > 0)
            {
                PSScreenManager.ShowPopup<EventRewardGrantPopup>(new object[] { transform, coinsCounter, userRank, reward, eventToGrantId });
            }

            Economy.AddCash(reward);
            Track.TrackCounter("cash", "earn", "events", eventToGrantId.ToString(), Economy.TotalCash.ToString(), reward.ToString(), "", "", "");
            EventsDataManager.EventDataMap[eventToGrantId].RewardGranted = true;
        }
    }

    public override void HardwareBackButtonPressed()
    {
        ScreenManager.instance.ShowHomeScreen();
    }

    /// <summary>
    /// Fills in the refill interval, fades the tooltip in over 0.5 seconds, and schedules it to
    /// close after 5 seconds.
    /// </summary>
    public void TicketsTooltipButtonPressed()
    {
        if (_tooltipAnimationInProgress)
            return;

        // Replaces every "X" in the current text with the refill interval in minutes.
        ticketsTooltipText.text = ticketsTooltipText.text.Replace("X", Runtime.TicketRefillIntervalMinutes.ToString());
        _tooltipAnimationInProgress = true;
        ticketsTooltip.SetActive(true);
        ticketsTooltipCanvasGroup.DOFade(1, .5f);
        Invoke(nameof(DisableToolTip), 5);
    }

    void DisableToolTip()
    {
        // Fades out over 0.5 seconds. Only then are the tooltip disabled and the flag cleared, so
        // the button accepts a press again about 5.5 seconds after it opened.
        ticketsTooltipCanvasGroup.DOFade(0, .5f).OnComplete(() =>
        {
            ticketsTooltip.SetActive(false);
            _tooltipAnimationInProgress = false;
        });
    }

    /// <summary>
    /// Clears the live and notification jewels on the bottom bar, only when that bar exists.
    /// </summary>
    public void CheckAndHideEventTabNotifDot()
    {
        if(BottomButtonPanel.instance != null)
        {
            BottomButtonPanel.HideEventsLiveJewel();
            BottomButtonPanel.HideEventsJewelNotif();
        }
    }
}
