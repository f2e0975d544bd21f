/*
 * Holds the game's app-wide event hub as public static delegate fields, most paired with a Raise
 * method that invokes the field only when at least one handler is attached, so raising with no
 * subscribers does nothing. Senders call the Raise methods and listeners add handlers to the
 * matching field; because the fields are public, any code can also invoke them directly or
 * overwrite them with =. Apart from the events, the class tracks calendar-day changes in static
 * state. CheckForDayChange compares today's day of year with one stored in PlayerPrefs, sets
 * DayChangeFlag and DaysLapsed, and fires DayChangeEvent, and that state stays set until
 * ResetDayChange clears it.
 */
using UnityEngine;

/// <summary>
/// Every member is static, so all scenes and objects share one set of handlers for the life of the
/// app domain; handlers added by objects that are later destroyed stay attached unless they are
/// removed.
/// </summary>
public class GameEvents
{
    /// <summary>
    /// The bool says whether consent was granted and the string carries the reason, both passed
    /// unchanged from RaiseOnUserConsentUpdated.
    /// </summary>
    public static System.Action<bool, string> OnUserConsentUpdated;
    public static System.Action OnRefreshEconomyWithAnim;
    public delegate void OnOpenGameUrlForAdWall(string gameId);
    public static OnOpenGameUrlForAdWall onOpenGameUrlForAdWall;
    public static System.Action OnQuickRefreshEconomy;
    public static System.Action OnTicketCountChanged;
    public static System.Action QuestCenterOpened;
    public static System.Action QuestCenterQuestCompleted;
    public delegate void CrossGameQuestUpdated();
    public static CrossGameQuestUpdated OnCrossGameQuestUpdated;
    public static System.Action DailyQuestCompleted;
    public static System.Action PowerupDailyQuestCompleted;
    /// <summary>
    /// Handlers receive the WeeklyQuest instance passed to RaiseWeeklyQuestRerollCompleted.
    /// </summary>
    public delegate void WeeklyQuestRerollCompleted(WeeklyQuest quest);
    public static WeeklyQuestRerollCompleted onWeeklyQuestRerollCompleted;

    /// <summary>
    /// Handlers get the ftueKey string that RaiseOnFTUECompleted was called with, so one event
    /// serves every key and each handler must check the key itself.
    /// </summary>
    public delegate void FTUECompleted(string ftueKey);
    //GlobalFTUEController Events.
    public static FTUECompleted OnFTUECompleted;

    // Pauses the game when the iPhone is locked and other events
    public static System.Action OnApplicationPaused;

    // Resume the game when the iPhone app is unlocked or put back into focus
    public static System.Action OnApplicationResumed;

    //When the init function is called on the Quest controller
    public static System.Action OnQuestsLoaded;

    //When a move is played
    public static System.Action OnMovePlayed;

    //When first popup is opened
    public static System.Action NoPopupsOpen;

    //When scrabble game scene is fully loaded
    public static System.Action OnGameCreated;

    //When theme list is visible
    public static System.Action OnThemeInventorySeen;


    public static System.Action OnGameInitialised;

    // GameEvent used for when the runtimes are loaded
    public static System.Action OnRuntimesLoaded;
    public static System.Action OnExperimentsAndRuntimesLoaded;

    // On opponent's online status changed
    public static System.Action OnOpponentOnlineStatusChanged;

    //Banner Ad event
    public delegate void OnBannerAdScreenOffsetDelegate(bool setToNormal);
    public static OnBannerAdScreenOffsetDelegate OnBannerAdScreenOffset;


    /// <summary>
    /// Screen, popup and rewarded-video events pass untyped params arrays, so sender and handlers
    /// must agree on the order and types of the entries; a Raise call with no arguments delivers an
    /// empty array, not null.
    /// </summary>
    public delegate void OnScreenChangedDelegate(params object[] args);
    public static OnScreenChangedDelegate OnScreenChanged;

    //Popup is opened
    public delegate void OnPopupOpenedDelegate(params object[] args);
    public static OnPopupOpenedDelegate OnPopupOpened;

    public delegate void OnRewardedVideoShownDelegate(params object[] args);
    public static OnRewardedVideoShownDelegate OnRewardedVideoShown;

    public static System.Action OnHideBubblePopup;

    public static System.Action OnHideXmasBanner;
    public static System.Action OnUpdateCarouselSection;


    // Fills tiles on update of rack
    public static System.Action FillTilesOnUpdate;

    // Plays on tile rack
    public static System.Action OnPlayButtonClick;

    // Tiles placed true / false
    public static System.Action OnTilesPlaced;

    //on backbutton is pressed or pop-ups are closed on back button
    public delegate void UiEventCloseScreen(System.Type baseScreenChild);
    /// <summary>
    /// OnUiEventOnBackButtonPressed below is declared with UiEventCloseScreen rather than this
    /// type; both take a single System.Type, so the same handlers fit either.
    /// </summary>
    public delegate void UiEventOnBackButtonPressed(System.Type baseScreenChild);
    public static UiEventCloseScreen OnUiEventOnBackButtonPressed;
    // Screens close themselves when this names their type.
    public static UiEventCloseScreen OnUiEventCloseScreen;
    /// <summary>
    /// User.UpdateUserConsent runs before the event, so handlers run only after that call returns,
    /// and if it throws, no listener is notified; chosenReason is an empty string when omitted.
    /// </summary>
    public static void RaiseOnUserConsentUpdated(bool consentGranted, string chosenReason = "")
    {
        User.UpdateUserConsent(consentGranted, chosenReason);
        OnUserConsentUpdated?.Invoke(consentGranted, chosenReason);
    }

    public static void RaiseOnRefreshEconomyWithAnim()
    {
        OnRefreshEconomyWithAnim?.Invoke();
    }

    public static void RaiseOnOpenGameUrlForAdWall(string gameId)
    {
        onOpenGameUrlForAdWall?.Invoke(gameId);
    }

    public static void RaiseOnQuickRefreshEconomy()
    {
        OnQuickRefreshEconomy?.Invoke();
    }

    public static void RaiseOnTicketCountChanged()
    {
        OnTicketCountChanged?.Invoke();
    }

    public static void RaiseQuestCenterOpened()
    {
        QuestCenterOpened?.Invoke();
    }

    public static void RaiseQuestCenterQuestCompleted()
    {
        QuestCenterQuestCompleted?.Invoke();
    }

    public static void RaiseCrossGameQuestUpdated()
    {
        OnCrossGameQuestUpdated?.Invoke();
    }

    public static void RaiseDailyQuestCompleted()
    {
        DailyQuestCompleted?.Invoke();
    }

    public static void RaisePowerupDailyQuestCompleted()
    {
        PowerupDailyQuestCompleted?.Invoke();
    }
    public static void RaiseWeeklyQuestRerollCompleted(WeeklyQuest quest)
    {
        onWeeklyQuestRerollCompleted?.Invoke(quest);
    }

    public static void RaiseOnFTUECompleted(string ftueKey)
    {
        OnFTUECompleted?.Invoke(ftueKey);
    }

    public static void RaiseOnAppicationPause()
    {
        OnApplicationPaused?.Invoke();
    }

    public static void RaiseOnAppicationResumed()
    {
        OnApplicationResumed?.Invoke();
    }

    public static void RaiseOnQuestsLoaded()
    {
        OnQuestsLoaded?.Invoke();
    }

    public static void RaiseOnMovePlayed()
    {
        OnMovePlayed?.Invoke();
    }

    public static void RaiseOnNoPopupOpen()
    {
        NoPopupsOpen?.Invoke();
    }

    public static void RaiseOnGameCreated()
    {
        OnGameCreated?.Invoke();
    }

    //when theme inventory screen is visible
    public static void RaiseOnThemeInventorySeen()
    {
        OnThemeInventorySeen?.Invoke();
    }

    public static void RaiseOnGameInitialised()
    {
        OnGameInitialised?.Invoke();
    }

    public static void RaiseOnRuntimesLoaded()
    {
        OnRuntimesLoaded?.Invoke();
    }



    public static void RaiseExperimentsAndRuntimesLoaded()
    {
        OnExperimentsAndRuntimesLoaded?.Invoke();
    }

    public static void RaiseOnOpponentOnlineStatusChanged()
    {
        OnOpponentOnlineStatusChanged?.Invoke();
    }

    //BannerAd
    public static void RaiseOnBannerAdScreenOffset(bool setToNormal)
    {
        OnBannerAdScreenOffset?.Invoke(setToNormal);
    }

    /// <summary>
    /// The same args array is forwarded, not copied, so a handler that changes an entry changes
    /// what later handlers in this invocation see.
    /// </summary>
    public static void RaiseOnScreenChanged(params object[] args)
    {
        OnScreenChanged?.Invoke(args);
    }

    //On Popup Opened
    public static void RaiseOnPopupOpened(params object[] args)
    {
        OnPopupOpened?.Invoke(args);
    }

    public static void RaiseOnRewardedVideoShown(params object[] args)
    {
        OnRewardedVideoShown?.Invoke(args);
    }

    public static void RaiseOnHideBubblePopup()
    {
        OnHideBubblePopup?.Invoke();
    }

    public static void RaiseOnHideXmasBanner()
    {
        OnHideXmasBanner?.Invoke();
    }
    public static void RaiseOnUpdateCarouselSection()
    {
        OnUpdateCarouselSection?.Invoke();
    }

    public static void RaiseFillTiles()
    {
        FillTilesOnUpdate?.Invoke();
    }

    public static void RaiseOnPlayButtonClick()
    {
        OnPlayButtonClick?.Invoke();
    }

    public static void RaiseOnTilesPlaced()
    {
        OnTilesPlaced?.Invoke();
    }

    public static void RaiseUiEventOnBackButtonPressed(System.Type baseScreenChild)
    {
        OnUiEventOnBackButtonPressed?.Invoke(baseScreenChild);
    }

    /// <summary>
    /// Handlers receive the id alongside the Sprite, so one event serves every badge and each
    /// handler has to check the id to know whether the sprite is one it wants.
    /// </summary>
    public delegate void SuccessfullBadgeDownload(int id, Sprite s);
    public static SuccessfullBadgeDownload OnSuccessfullBadgeDownload;

    public static void RaiseSuccessfullBadgeDownload(int id, Sprite s)
    {
        OnSuccessfullBadgeDownload?.Invoke(id, s);
    }

    /// <summary>
    /// Shared day-change state; the public properties are read-only, so only CheckForDayChange sets
    /// it and only ResetDayChange clears it.
    /// </summary>
    private static bool dayChangeFlag = false;
    public static bool DayChangeFlag { get { return dayChangeFlag; } }

    private static int daysLapsed = 0;
    public static int DaysLapsed { get { return daysLapsed; } }

    /// <summary>
    /// Compares today's day of year (1 to 366) with the one saved under LAST_SYNC_DAY. On a change
    /// it records the number of days passed, saves today, then fires DayChangeEvent. On the same
    /// day nothing is touched, so a flag set earlier stays set until ResetDayChange.
    /// </summary>
    public static void CheckForDayChange()
    {
        // With nothing saved yet the default 0 is used, so the first run always counts as a
        // change; on day 45 that gives DaysLapsed 45.
        int lastDay = PlayerPrefs.GetInt("LAST_SYNC_DAY", 0);
        // DateTime.Now is local time, so the day boundary follows the device clock and time zone.
        int currentDay = System.DateTime.Now.DayOfYear;

        if (lastDay != currentDay)
        {
            dayChangeFlag = true;
            if (lastDay < currentDay)
            {
                // Same-year case, e.g. last 100 and now 103 gives 3.
                daysLapsed = currentDay - lastDay;
            }
            else //Changing Year from Dec to Jan
            {
                // A smaller current day is taken as a year rollover, with the previous year's
                // length chosen by whether it divides by 4: last 360, now 5, previous year not
                // divisible by 4 gives 5 - 360 + 365 = 10.
                int lastYear = System.DateTime.Now.Year - 1;
                if (lastYear % 4 == 0)
                {
                    daysLapsed = currentDay - lastDay + 366;
                }
                else
                {
                    daysLapsed = currentDay - lastDay + 365;
                }
            }
            // Today is saved before the event fires, so a handler that calls CheckForDayChange
            // again sees no change and does not fire the event a second time.
            PlayerPrefs.SetInt("LAST_SYNC_DAY", currentDay);
            PlayerPrefs.Save();
            // Fires once per detected change; by now DayChangeFlag and DaysLapsed already hold the
            // new values for handlers to read.
            DayChangeEvent?.Invoke();
        }
    }

    /// <summary>
    /// Callers clear the state after using it; a later CheckForDayChange on the same day will not
    /// set it again, because that day is already saved.
    /// </summary>
    public static void ResetDayChange()
    {
        dayChangeFlag = false;
        daysLapsed = 0;
    }

    public static System.Action DayChangeEvent;

    public static System.Action<string> OnSequenceComplete;
    /// <summary>
    /// Handlers receive the action string exactly as passed in.
    /// </summary>
    public static void RaiseOnSequenceComplete(string action)
    {
        OnSequenceComplete?.Invoke(action);
    }

    public static System.Action<Constants.GameActionType> OnGameActionRaised;

    /// <summary>
    /// The raiser's name differs from the event's, but it forwards the Constants.GameActionType
    /// value to OnGameActionRaised unchanged.
    /// </summary>
    public static void RaiseGameActionComplete(Constants.GameActionType param)
    {
        OnGameActionRaised?.Invoke(param);
    }

    // Block and Unblock Events
    public static System.Action<string> OnUserBlocked;
    /// <summary>
    /// Both block events pass handlers the refId given to their Raise method.
    /// </summary>
    public static System.Action<string> OnUserUnblocked;

    public static void RaiseOnUserBlocked(string refId)
    {
        OnUserBlocked?.Invoke(refId);
    }

    public static void RaiseOnUserUnblocked(string refId)
    {
        OnUserUnblocked?.Invoke(refId);
    }

    // Event to track user interaction with Tiles
    public static System.Action HasInteractedWithTileRack;
    public static void RaiseTileInteraction()
    {
        HasInteractedWithTileRack?.Invoke();
    }

    public static System.Action OnW2eWatched;

    public static void RaiseOnW2eWatched()
    {
        OnW2eWatched?.Invoke();
    }

    public static System.Action OnRealPlayersFetched;
    /// <summary>
    /// Expression-bodied, but it behaves like the other Raise methods: a null-checked invoke with
    /// no arguments.
    /// </summary>
    public static void RaiseOnRealPlayersFetched() => OnRealPlayersFetched?.Invoke();
    
    public static System.Action OnLevelUp;
    public static void RaiseOnLevelUp()
    {
        OnLevelUp?.Invoke();
    }
}
