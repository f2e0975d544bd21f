/*
 * Builds the friends tab: on each show it gathers active friends, up to four recommended players,
 * up to four mutual friends and one priority contact, then turns them into reusable FriendPanel
 * cards in two sections. PostShow drives the flow: CreatePlayersList fills the lists, with
 * refIdSet and playerNameSet stopping a refId or name from being picked twice, and
 * PopulateFriendScreen reuses cards keyed by refId in two dictionaries and destroys any card left
 * inactive. Static delegates with Raise methods let other code refresh the screen, toggle the
 * message center dot or open a profile card. A username search replaces the list with results and
 * shows an error if no response arrives within four seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using WELREREN;
using WellaLor;

public class FriendsScreen: TweenedScreen{
    
    /// <summary>
    /// Signature for OnToggleMessagePanelNotif; the bool is the new visibility of the message
    /// center dot.
    /// </summary>
    public delegate void ToggleMessagePanelNotif(bool show);
    /// <summary>
    /// Static, so any code can request a rebuild through RaiseFriendsScreenRefreshEvent without
    /// holding the screen; the instance hooks RefreshFriendsScreen onto it in Awake.
    /// </summary>
    public static Action RefreshFriendsScreenRefreshEvent;
    public static ToggleMessagePanelNotif OnToggleMessagePanelNotif;
    public static Action ShowMessageCenterEvent;
    public static Action UpdateOpponentOnlineStatusEvent;
    public static Action ShowFriendListPanelEvent;
    public static Action SendSearchBarTrackingEvent;
    /// <summary>
    /// The arguments are forwarded unchanged to ShowProfileStats, which looks up the profile by
    /// refId and hands the rest to the ProfileCard popup.
    /// </summary>
    public delegate void ShowProfileStatsEvent(string refId, string oppName, UnityAction playFunction, FriendPanel.Type friendPanelType);
    public static ShowProfileStatsEvent OnShowProfileStatsEvent;
    GameObject screen;
    /// <summary>
    /// Walked by updateOpponentOnlineStatus, which calls checkAndShowOnline on each entry's
    /// FriendPanel.
    /// </summary>
    List<GameObject> friendPanels;
    /// <summary>
    /// RefIds of active and suggested friends, sorted newest last sync first; a non-empty list is
    /// what makes activeFriendsSection visible.
    /// </summary>
    List<string> activePlayersList;
    /// <summary>
    /// RefIds picked in the current build, plus profile names for recommended entries whose refId
    /// is empty; the recommended and mutual pickers skip anything found here, so one player cannot
    /// fill two slots.
    /// </summary>
    HashSet<string> refIdSet;
    /// <summary>
    /// Names picked in the current build, checked alongside refIdSet so two refIds that share a
    /// display name are not both shown.
    /// </summary>
    HashSet<string> playerNameSet;
    /// <summary>
    /// Card per active friend refId, kept across refreshes so a friend who stays in the list reuses
    /// the same card.
    /// </summary>
    Dictionary<string, GameObject> refIdPanelActiveMap;
    /// <summary>
    /// Cards of the recommendation section: mutual cards keyed by refId, recommended cards by refId
    /// or by name when the refId is empty, and the contact card by phone number and name.
    /// </summary>
    Dictionary<string, GameObject> refIdPanelRecommMap;
    /// <summary>
    /// After a rebuild, entries with an empty refId come first, then the kept non-empty ones in
    /// their old order, then newly picked ones.
    /// </summary>
    List<string> recommendedPlayersList;
    /// <summary>
    /// Maps a mutual friend's refId to the value stored for it in
    /// FriendsDataManager.psMutualFriends.
    /// </summary>
    Dictionary<string, string> mutualPlayerList;
    /// <summary>
    /// Starts at -1 and is passed to PSUtil.passesBasicSyncChecks to choose between clearing the
    /// mutual list and pruning it.
    /// </summary>
    long lastMutualPopulate = -1;
    /// <summary>
    /// First entry from GetPriorityContacts(1); CreatePlayersList leaves it unchanged when no
    /// contact comes back.
    /// </summary>
    Contact contactToShow;
    /// <summary>
    /// Set by SearchUsername and cleared by ShowUserNameScreen; CheckForSearchResponse shows its
    /// error only while this is still true.
    /// </summary>
    bool waitingForSearchResponse = false;
    /// <summary>
    /// Timestamp of the last full rebuild of recommendedPlayersList, starting at 0.
    /// </summary>
    long lastRecommendPopulate = 0;
    /// <summary>
    /// Stays -1 until the first full rebuild, becomes 0 then, and grows by 4 with each later full
    /// rebuild.
    /// </summary>
    int lastInvitableStart = -1;
    /// <summary>
    /// Created by ShowMessageCenterPanel under the screen root on first need and reused after that.
    /// </summary>
    public GameObject messageCenterPanel;

    [Space]
    [Header ("PUBLIC_GAMEOBJECT_REFERENCES")]
    public GameObject activeFriendsSection;
    public GameObject recommSection;
    public GameObject emptyPanel;
    public GameObject backButton;
    /// <summary>
    /// Its OnSubmit and OnTextChanged handlers are attached in OnEnable and changed back in
    /// OnDisable.
    /// </summary>
    public WELRERENInputField searchInputfield;
    public GameObject activeFriendsListContainer;
    public GameObject recommFriendsListContainer;
    /// <summary>
    /// Parent of friendListPanel while the list is shown and the container given to UIController
    /// for search results; its position is reset to zero when results arrive.
    /// </summary>
    public Transform content;
    /// <summary>
    /// Moved under content when shown and detached to no parent when hidden, so search results can
    /// occupy content instead.
    /// </summary>
    public GameObject friendListPanel;
    public ScrollRect scrollRect;
    public GameObject crossButton;
    public GameObject fbConnectPanel;
    /// <summary>
    /// Set on every PostShow to the count returned by FriendsDataManager.GetAllFriends.
    /// </summary>
    public TMP_Text allFriendsCount;
    public GameObject miscSection;

    [Space]
    [Header ("PREFAB REFERENCES")]
    GameObject friendPanelPrefab;
    GameObject messageCenterPanelPrefab;
    /// <summary>
    /// AllFriendsScreenPrefab loads this from the "screenv2bundle" bundle only while it is null.
    /// </summary>
    public GameObject allFriendsScreen;
    /// <summary>
    /// Static, so the value outlives any single screen instance; read and written through
    /// LastScreen.
    /// </summary>
    static int lastScreen = -1;
    /// <summary>
    /// Static and shared by every instance; set from the input field on submit and emptied in
    /// OnDisable.
    /// </summary>
    public static string searchedName = "";

    /// <summary>
    /// Static, so a dot request made before the panel exists is applied when ShowMessageCenterPanel
    /// creates it.
    /// </summary>
    public static bool showMessageCenterNotifDot = false;
    /// <summary>
    /// Each Raise method uses ?. and is a no-op while nothing is subscribed, for example before any
    /// FriendsScreen has run Awake.
    /// </summary>
    public static void RaiseFriendsScreenRefreshEvent()
    {
        RefreshFriendsScreenRefreshEvent?.Invoke();
    }

    public static void RaiseSendSearchBarTrackingEvent()
    {
        SendSearchBarTrackingEvent?.Invoke();
    }

    public static void RaiseShowFriendListPanelEvent()
    {
        ShowFriendListPanelEvent?.Invoke();
    }

    public static void RaiseShowMessageCenterEvent()
    {
        ShowMessageCenterEvent?.Invoke();
    }

    public static void RaiseOnToggleMessagePanelNotif(bool show)
    {
        OnToggleMessagePanelNotif?.Invoke(show);
    }
    
    public static void RaiseUpdateOpponentOnlineStatus()
    {
        UpdateOpponentOnlineStatusEvent?.Invoke();
    }

    public static void RaiseOnShowProfileStatsEvent(string refId, string oppName, UnityAction playFunction, FriendPanel.Type friendPanelType)
    {
        OnShowProfileStatsEvent?.Invoke(refId, oppName, playFunction, friendPanelType);
    }
    
    /// <summary>
    /// Loads "GenericPlayerCardWithOutlineButton" from the "common" bundle on first access and
    /// caches it in the private field, so later calls skip the loader while the field is non-null.
    /// </summary>
    public GameObject FriendPanelPrefab
    {
        get
        {
            if (friendPanelPrefab == null)
            {
                friendPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(friendPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "GenericPlayerCardWithOutlineButton", "common");
            }
            return friendPanelPrefab;
        }
    }


    /// <summary>
    /// Same lazy load and cache as FriendPanelPrefab, using "MessageCenterPanel" from the "home"
    /// bundle.
    /// </summary>
    public GameObject MessageCenterPanelPrefab
    {
        get
        {
            if (messageCenterPanelPrefab == null)
            {
                messageCenterPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(messageCenterPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "MessageCenterPanel", "home");
            }
            return messageCenterPanelPrefab;
        }
    }

     public GameObject AllFriendsScreenPrefab
    {
        get
        {
            if (allFriendsScreen == null)
            {
                allFriendsScreen = (GameObject)WarsAssetLoader.LoadAsset(allFriendsScreen, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "AllFriendsScreen", "screenv2bundle");
            }
            return allFriendsScreen;
        }
    }

    /// <summary>
    /// Returns the live set rather than a copy, so callers see it emptied and refilled on every
    /// PostShow.
    /// </summary>
    public HashSet<string> RefIdList
    {
        get
        {
            return refIdSet;
        }
    }

    public static int LastScreen
    {
        get
        {
            return lastScreen;
        }
        set
        {
            lastScreen = value;
        }
    }

    public string SearchedName
    {
        get
        {
            return searchedName;
        }
    }

    /// <summary>
    /// Every handler added to a static delegate here is removed in OnDestroy; because the delegates
    /// are static, they would otherwise keep calling into a destroyed screen.
    /// </summary>
    void Awake()
    {
        RefreshFriendsScreenRefreshEvent += RefreshFriendsScreen;
        ShowMessageCenterEvent += ShowMessageCenter;
        screen = this.gameObject;
        OnToggleMessagePanelNotif += ShowOrHideMsgCenterPanelNotifDot;
        OnShowProfileStatsEvent += ShowProfileStats;
        UpdateOpponentOnlineStatusEvent += updateOpponentOnlineStatus;
        ShowFriendListPanelEvent += ShowFriendListPanel;
        SendSearchBarTrackingEvent += SendSearhBarTracking;
        friendPanels = new List<GameObject>();
        refIdSet = new HashSet<string>();
        playerNameSet = new HashSet<string>();
        activePlayersList = new List<string>();
        recommendedPlayersList = new List<string>();
        mutualPlayerList = new Dictionary<string, string>();
        refIdPanelActiveMap = new Dictionary<string, GameObject>();
        refIdPanelRecommMap = new Dictionary<string, GameObject>();
        // This loading overlay stays up until PopulateFriendScreen ends, and while it is up
        // PostShow delays population by one second.
        UIController.instance.loadingIconScreen.SetActive(true);
        UIController.instance.loadingText.text = "Fetching your friends";
    }

    public void OnDestroy()
    {
        RefreshFriendsScreenRefreshEvent -= RefreshFriendsScreen;
        OnToggleMessagePanelNotif -= ShowOrHideMsgCenterPanelNotifDot;
        ShowMessageCenterEvent -= ShowMessageCenter;
        OnShowProfileStatsEvent -= ShowProfileStats;
        UpdateOpponentOnlineStatusEvent -= updateOpponentOnlineStatus;
        ShowFriendListPanelEvent -= ShowFriendListPanel;
        SendSearchBarTrackingEvent -= SendSearhBarTracking;
        // Assigning null drops every subscriber of this static delegate, not only this screen's
        // ShowUserNameScreen.
        onsuccessfullUsernameFetch = null;
        // Cancels this component's pending Invoke calls: a delayed PopulateFriendScreen and the
        // four-second CheckForSearchResponse.
        CancelInvoke();
    }

    /// <summary>
    /// DestroyAllPanels destroys every card and empties the three player lists, so the following
    /// PostShow creates all cards fresh with init instead of reusing them.
    /// </summary>
    public void RefreshFriendsScreen()
    {
        DestroyAllPanels();
        PostShow();
    }

    /// <summary>
    /// The bottom panel is shown only when Experiments.Subscriptions is 0; ToggleBackButton in
    /// PostShow then shows the back button exactly when the bottom panel is hidden.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (Experiments.Subscriptions == 0)
        {
            UIController.instance.ToggleBottomPanel(true);
        }
        else
        {
            UIController.instance.ToggleBottomPanel(false);
        }
        UIController.instance.HideUserNameScreen();
        Track.TrackCounter("main", "footer", "friends", "view", "", "", "", "", "");
        return base.Initialize();
    }

    /// <summary>
    /// Rebuilds the screen's contents as it hides, then hides the bottom panel.
    /// </summary>
    public override void DoBeforeHide()
    {
        RefreshFriendsScreen();
        UIController.instance.ToggleBottomPanel(false);
    }

    private void OnEnable()
    {
        // Stores 7 in Util.CurScreen, the value ShowMessageCenter later passes to UIController.
        Util.CurScreen = 7; 
        // Setting OnSubmit to null first drops any handlers left from an earlier enable, so
        // SearchUsername is attached once.
        searchInputfield.OnSubmit = null;
        searchInputfield.OnSubmit += SearchUsername;
        searchInputfield.OnTextChanged += ToggleCrossButton;
        BottomButtonPanel.ShowOrHideFriendsTabNotifDot(false);
        searchInputfield.interactable = true;
    }

    private void OnDisable()
    {
        DestroyNativeInputfield();

        // Hides every card; cards that the next PopulateFriendScreen does not reactivate are then
        // destroyed by DestroyExtraPanels.
        foreach(KeyValuePair<string,GameObject> pair in refIdPanelActiveMap)
        {
            pair.Value.SetActive(false);
        }

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelRecommMap)
        {
            pair.Value.SetActive(false);
        }

        searchInputfield.OnSubmit -= null;
        searchInputfield.OnTextChanged -= ToggleCrossButton;
        // Clearing the static searchedName and the field means the next visit starts with an empty
        // search.
        searchedName = string.Empty;
        searchInputfield.text = "";
        ToggleSearchBarV2(false);
        crossButton.SetActive(false);
    }

    void ToggleBackButton()
    {
        if (UIController.instance.BottomPanel.activeSelf)
        {
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    /// <summary>
    /// Both sets are emptied before CreatePlayersList so earlier picks do not block players in this
    /// build; the lists must be built before PopulateFriendScreen reads them.
    /// </summary>
    public override void PostShow()
    {
        refIdSet.Clear();
        playerNameSet.Clear();
        CreatePlayersList();

        // On the first show after Awake the overlay is still up, so population runs one second
        // later through Invoke, which finds the method by this exact name string.
        if (UIController.instance.loadingIconScreen.activeSelf)
        {
            Invoke("PopulateFriendScreen", 1);
        }
        else
        {
            PopulateFriendScreen();
        }

        allFriendsCount.text = FriendsDataManager.GetAllFriends().Count.ToString();
        ToggleBackButton();
        DestroyNativeInputfield();
        // Puts friendListPanel back under content and turns scrolling on, undoing any search
        // result view.
        RaiseShowFriendListPanelEvent();
    }

    /// <summary>
    /// Recommended players are picked before mutual friends, so anyone taken as recommended is
    /// skipped by the mutual picker through refIdSet.
    /// </summary>
    void CreatePlayersList()
    {
        activePlayersList = FriendsDataManager.GetActiveFriendsList(20);

        List<string> recentFriends = FriendsDataManager.GetSuggestedFriendsList(activePlayersList);

        // tempList is the same list object as activePlayersList, so AddRange and Sort change
        // activePlayersList directly and the later assignment keeps that same reference.
        List<string> tempList = activePlayersList;
        tempList.AddRange(recentFriends);
        tempList.Sort(ProfileData.SortByLastSyncDecreasing);
        activePlayersList = tempList;
        

        CraeteOrUpdateRecommendedList();
        
        // Makes sure every recommended refId is in refIdSet before the mutual picker runs,
        // including entries kept from the previous build.
        foreach(string refId in recommendedPlayersList)
        {
            if (!refIdSet.Contains(refId))
            {
                refIdSet.Add(refId);
            }
        }

        CreateOrUpdateMutualList();

        foreach (KeyValuePair<string, string> kv in mutualPlayerList)
        {
            if (!refIdSet.Contains(kv.Key))
            {
                refIdSet.Add(kv.Key);
            }
        }


        // Only the first priority contact is used; with no contacts, contactToShow keeps whatever
        // it held before.
        List<Contact> contacts = ContactManager.instance.GetPriorityContacts(1);
        if(contacts.Count > 0)
        {
            contactToShow = contacts[0];
        }
    }

    /// <summary>
    /// Keeps up to four recommended entries with a non-empty refId. When the sync check passes, the
    /// list is cleared; otherwise existing entries are pruned and each one kept uses a slot. Free
    /// slots are then filled from FriendsDataManager.psRecommendedFriends and, if still short, from
    /// UIController.randomPlayersFromServer.
    /// </summary>
    void CraeteOrUpdateRecommendedList()
    {
        int random = 0;
        int i = 0;
        int left = 4;
        int invitableCount = 0;
        List<string> removeables = new List<string>();

        // Passing the check against lastRecommendPopulate with 86400L causes a full rebuild and
        // restamps lastRecommendPopulate with the current time.
        if(PSUtil.passesBasicSyncChecks(lastRecommendPopulate, 86400L))
        {
            recommendedPlayersList.Clear();
            lastRecommendPopulate = PSUtil.GetCurrentTimestamp();
            if (lastInvitableStart == -1)
            {
                lastInvitableStart = 0;
            }
            else
            {
                lastInvitableStart += 4;
            }
        }
        else
        {
            // An entry is dropped when its profile is missing, its name or refId has an open game
            // in openGameRidMap, Game.BlockUserSurfacing returns true for it, or it is already in
            // refIdSet; removals are collected first because a List cannot change during foreach.
            foreach(string refId in recommendedPlayersList)
            {
                ProfileData pd = ProfileManager.GetProfileData(refId, false);
                bool remove = false;
                if(pd == null)
                {
                    remove = true;
                }
                else
                {
                    if ("".Equals(refId))
                    {
                        if (UIController.instance.openGameRidMap.Contains(pd.Name))
                        {
                            remove = true;
                        }
                    }

                    if (UIController.instance.openGameRidMap.Contains(pd.Name) || Game.BlockUserSurfacing(refId))
                    {//open game or played
                        remove = true;
                    }
                    else
                    {
                        if (UIController.instance.openGameRidMap.Contains(refId) || refIdSet.Contains(refId))
                        {//open game or played
                            remove = true;
                        }
                    }
                }

                if(remove)
                {
                    removeables.Add(refId);
                }
            }

            foreach(string toRemove in removeables)
            {
                recommendedPlayersList.Remove(toRemove);
            }

            // Each kept non-empty refId uses one of the four slots: with three kept, left falls
            // from 4 to 1 and only one new player is added. An entry with an empty refId records
            // its profile name in refIdSet instead.
            foreach (string refId in recommendedPlayersList)
            {
                ProfileData pd = ProfileManager.GetProfileData(refId, false);
                if(!refId.Equals(""))
                {
                    left--;
                    refIdSet.Add(refId);
                }
                else
                {
                    invitableCount--;
                    refIdSet.Add(pd.Name);
                }
            }
        }

        // Rebuilds the order with empty-refId entries first; new picks below are appended after
        // the kept ones.
        List<string> newRecommendedList = new List<string>();

        foreach (string refId in recommendedPlayersList)
        {
            if (refId == "")
            {
                newRecommendedList.Add(refId);
            }
        }

        foreach (string refId in recommendedPlayersList)
        {
            if (refId != "")
            {
                newRecommendedList.Add(refId);
            }
        }

        // Walks psRecommendedFriends from a random start and wraps to 0, visiting each index at
        // most once: with 5 entries and a start of 3, the order is 3, 4, 0, 1, 2, stopping early
        // once left reaches 0.
        if (left > 0)
        {
            random = PSUtil.getRandomIntInRange(0, FriendsDataManager.psRecommendedFriends.Count);
            i = 0;
            while (i < FriendsDataManager.psRecommendedFriends.Count && left > 0)
            {
                string refId = FriendsDataManager.psRecommendedFriends[random];
                ProfileData pd = ProfileManager.GetProfileData(refId, false);
                // A candidate needs a profile with a non-empty, unused name, must not be the
                // user's own UserWrapper.SyncId, must not already be in refIdSet, and must have no
                // open game and not be blocked.
                if (pd != null && refId != UserWrapper.SyncId && !refIdSet.Contains(refId) && pd.Name != "" && !playerNameSet.Contains(pd.Name) &&
                    !UIController.instance.openGameRidMap.Contains(refId) && !Game.BlockUserSurfacing(refId))
                {
                    left--;
                    refIdSet.Add(refId);
                    playerNameSet.Add(pd.Name);
                    newRecommendedList.Add(refId);
                }
                random++;
                i++;
                if (random == FriendsDataManager.psRecommendedFriends.Count)
                {
                    random = 0;
                }
            }
        }

        // Runs only while slots remain; each server entry supplies its refId from field "r" and
        // its name from field "n", and refIds containing "%BOT%" are skipped along with the same
        // checks as above.
        if (left > 0)
        {
            random = PSUtil.getRandomIntInRange(0, UIController.instance.randomPlayersFromServer.Count);
            i = 0;
            List<JSONObject> randomPlayers = UIController.instance.randomPlayersFromServer.list;
            while (i < randomPlayers.Count && left > 0)
            {
                string refId = randomPlayers[random].GetField("r").str;
                string playerName = randomPlayers[random].GetField("n").str;
                if (refId != UserWrapper.SyncId && !refIdSet.Contains(refId) && !playerNameSet.Contains(playerName) && playerName != "" &&
                    !UIController.instance.openGameRidMap.Contains(refId) && !refId.Contains("%BOT%") && !Game.BlockUserSurfacing(refId))
                {
                    left--;
                    refIdSet.Add(refId);
                    playerNameSet.Add(playerName);
                    newRecommendedList.Add(refId);
                }
                i++;
                random++;
                if (random == UIController.instance.randomPlayersFromServer.Count)
                {
                    random = 0;
                }
            }
        }

        // Replaces the list as a whole, so every later reader sees the new order.
        recommendedPlayersList = newRecommendedList;
    }

    /// <summary>
    /// Keeps up to four mutual friends using the same approach: a cleared list when the sync check
    /// on lastMutualPopulate passes, otherwise pruning, then a wrapping walk over psMutualFriends
    /// from a random start.
    /// </summary>
    void CreateOrUpdateMutualList()
    {
        int random = PSUtil.getRandomIntInRange(0, FriendsDataManager.psMutualFriends.Count);
        int i = 0;
        int left = 4;

        if (PSUtil.passesBasicSyncChecks(lastMutualPopulate, 86400L))
        {
            mutualPlayerList.Clear();
            lastMutualPopulate = PSUtil.GetCurrentTimestamp();
        }
        else
        {
            List<string> removeables = new List<string>();
            foreach(KeyValuePair<string,string> refIdNamePair in mutualPlayerList)
            {
                // Kept entries are dropped only for an open game or Game.BlockUserSurfacing; other
                // filters apply only to new picks.
                if(UIController.instance.openGameRidMap.Contains(refIdNamePair.Key) || Game.BlockUserSurfacing(refIdNamePair.Key))
                {
                    removeables.Add(refIdNamePair.Key);
                }
            }

            foreach(string refId in removeables)
            {
                mutualPlayerList.Remove(refId);
            }

            // Each remaining entry with a non-empty key uses one of the four slots.
            foreach (KeyValuePair<string, string> refIdNamePair in mutualPlayerList)
            {
                if (!refIdNamePair.Key.Equals(""))
                {
                    left--;
                }
            }
        }

        // A candidate is rejected when it has no profile, is the user, is already picked by refId
        // or name, has an empty name or one starting with "ww_", has an open game, is blocked,
        // fails Util.hasPlayedInLastXDays, or has NonPlayingOpenGames above 2.
        while (i < FriendsDataManager.psMutualFriends.Count && left > 0)
        {
            string refId = FriendsDataManager.psMutualFriends.ElementAt(random).Key;
            ProfileData pd = ProfileManager.GetProfileData(refId, false);
            if (pd == null || refId.Equals(UserWrapper.SyncId) || refIdSet.Contains(refId) || pd.Name.Equals("") || UIController.instance.openGameRidMap.Contains(refId) || playerNameSet.Contains(pd.Name) || 
                !Util.hasPlayedInLastXDays(refId) || refId == UserWrapper.SyncId || pd.Name == "" ||  pd.Name.StartsWith("ww_") || pd.NonPlayingOpenGames > 2 || Game.BlockUserSurfacing(refId))
            {
            }
            else
            {
                left--;
                refIdSet.Add(refId);
                playerNameSet.Add(pd.Name);
                // The stored value is taken from the same psMutualFriends index as the key, so key
                // and value stay paired.
                mutualPlayerList[refId] = FriendsDataManager.psMutualFriends.ElementAt(random).Value;
            }
            random++;
            i++;
            if (random == FriendsDataManager.psMutualFriends.Count)
            {
                random = 0;
            }
        }
    }

    /// <summary>
    /// Same lookup as in CreatePlayersList, but it clears contactToShow when no contact comes back
    /// and records the contact's name in both refIdSet and playerNameSet.
    /// </summary>
    void SetContactToShow()
    {
        List<Contact> contacts = ContactManager.instance.GetPriorityContacts(1);
        if(contacts.Count == 0)
        {
            contactToShow = null;
        }
        else
        {
            contactToShow = contacts[0];
            refIdSet.Add(contactToShow.name);
            playerNameSet.Add(contactToShow.name);
        }
    }

    /// <summary>
    /// Turns the lists built by CreatePlayersList into visible cards and sections; it runs either
    /// directly from PostShow or one second later through Invoke.
    /// </summary>
    void PopulateFriendScreen()
    {
        if (Util.IsFbLoggedIn())
        {
            fbConnectPanel.SetActive(false);
        }
        else
        {
            fbConnectPanel.SetActive(true);
        }

        // The message center panel appears only when the alliance powerup is unlocked and the
        // "powall" FTUE has been seen; otherwise an active panel is destroyed.
        if (PowerupManager.CheckIfAlliancePowerupUnlocked() && Game.HasSeenFTUE("powall"))
        {
            ShowMessageCenterPanel();
        }
        else
        {
            if (messageCenterPanel != null && messageCenterPanel.activeSelf)
            {
                Destroy(messageCenterPanel);
            }
        }

        // Sections are moved last in turn, so the final order is active friends, recommendations,
        // misc section, then empty panel.
        if (activePlayersList.Count > 0)
        {
            activeFriendsSection.SetActive(true);
            activeFriendsSection.transform.SetAsLastSibling();
            ShowActiveFriendsPanel();
        }
        else
        {
            activeFriendsSection.SetActive(false);
        }

        if ((recommendedPlayersList.Count + mutualPlayerList.Count) > 0)
        {
            recommSection.SetActive(true);
            recommSection.transform.SetAsLastSibling();
            ShowMutualFriendsPanel();
            ShowRecommendedPanel();

            // The last card's partition line is hidden here, before ShowContactPanel adds the
            // contact card to the same container.
            int recommChildCount = recommFriendsListContainer.transform.childCount;
            if (recommChildCount > 0)
            {
                recommFriendsListContainer.transform.GetChild(recommChildCount - 1).GetComponent<FriendPanel>().HidePartitionLine();
            }
        }
        else
        {
            recommSection.SetActive(false);
        }

        ShowContactPanel();

        miscSection.transform.SetAsLastSibling();
        emptyPanel.transform.SetAsLastSibling();
        // Runs after every Show method has activated the cards it wants, so only cards hidden in
        // OnDisable and not reused this time are destroyed.
        DestroyExtraPanels();

        // Hides the overlay turned on in Awake, which is what stops PostShow from delaying later
        // populations.
        UIController.instance.loadingIconScreen.SetActive(false);
    }

    /// <summary>
    /// Creates the panel once and reuses it after that. Listeners are removed before each add so
    /// repeated calls leave one handler on the panel and on its child at index 2; child 0 holds the
    /// icon, with the notification dot as its first child, and child 1 holds the text.
    /// </summary>
    public void ShowMessageCenterPanel()
    {
        if(messageCenterPanel == null)
        {
            messageCenterPanel = Instantiate(MessageCenterPanelPrefab, screen.transform);
        }
        else
        {
            messageCenterPanel.SetActive(true);
        }

        Transform panelTransform = messageCenterPanel.transform;

        messageCenterPanel.GetComponent<Button>().onClick.RemoveAllListeners();
        messageCenterPanel.GetComponent<Button>().onClick.AddListener(ShowMessageCenter);

        panelTransform.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        panelTransform.GetChild(2).GetComponent<Button>().onClick.AddListener(ShowMessageCenter);

        panelTransform.localScale = Vector3.one;
        panelTransform.GetComponent<WELRERENGradient>().m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._3);
        panelTransform.GetComponent<WELRERENGradient>().m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._4);
        panelTransform.GetComponent<WELRERENGradient>().OnThemedSetup();
        panelTransform.GetChild(0).GetComponent<WELRERENImage>().sprite = WarsAssetLoader.mainAtlas.GetSprite("Coin");
        panelTransform.GetChild(1).GetComponent<WELRERENText>().text = "Help friends and earn coins for free";
        // Keeps the current x and pins the panel's anchored y to -30.
        messageCenterPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(messageCenterPanel.GetComponent<RectTransform>().anchoredPosition.x, -30);

        if (showMessageCenterNotifDot)
        {
            panelTransform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            panelTransform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        panelTransform.SetAsLastSibling();
    }

    void ShowMessageCenter()
    {
        Track.TrackCounter("main", "footer", "friends", "message_center", "", "", "", "", "");
        UIController.instance.ShowMessageCenter(Util.CurScreen, "friends");
    }

    /// <summary>
    /// Shows one card per active friend in last-sync order, reusing the card from
    /// refIdPanelActiveMap when present and creating one otherwise.
    /// </summary>
    void ShowActiveFriendsPanel()
    {
        if(activePlayersList.Count > 0)
        {
            activePlayersList.Sort(ProfileData.SortByLastSyncDecreasing);
            FriendPanel panel = null;
            bool isNewPanel;
            // Declared outside the loop, so a friend whose profile is null or whose FriendType is
            // none of the three listed keeps the previous friend's type, or None for the first
            // friend.
            FriendPanel.Type type = FriendPanel.Type.None;
            foreach(string refId in activePlayersList)
            {

                ProfileData friendProfile = ProfileManager.GetProfileData(refId, false);
                Library.PlayerInfo friendPlayer = null;
                if(friendProfile != null)
                {
                    friendPlayer = new Library.PlayerInfo(friendProfile.Name, friendProfile.FbId, friendProfile.RefId);
                    if(friendProfile.FriendType == FriendType.Suggested)
                    {
                        type = FriendPanel.Type.Suggested;
                    }
                    else if(friendProfile.FriendType == FriendType.FbFriend || friendProfile.FriendType == FriendType.InGameFriend)
                    {
                        type = FriendPanel.Type.Active;
                    }
                }
                
                isNewPanel = false;
                // An existing card is reformed only when its type changed and is then updated in
                // place; a new card gets init instead.
                if (refIdPanelActiveMap.ContainsKey(refId))
                {
                    panel = refIdPanelActiveMap[refId].GetComponent<FriendPanel>();
                    if (panel.panelType != type)
                    {
                        panel.reformPanel(type, friendPlayer);
                    }
                }
                else
                {
                    GameObject panelObj = Instantiate(FriendPanelPrefab, activeFriendsListContainer.transform);
                    panel = panelObj.GetComponent<FriendPanel>();
                    isNewPanel = true;
                    refIdPanelActiveMap.Add(refId, panel.gameObject);
                }

                // Passed to init for new cards: "in_game_friend" when
                // FriendsDataManager.IsGameFriend is true, otherwise "fb_friend".
                string friendType = "fb_friend";
                if (FriendsDataManager.IsGameFriend(refId))
                {
                    friendType = "in_game_friend";
                }

                if (isNewPanel)
                    panel.init(friendPlayer, friendType, type);
                else
                    panel.UpdateFriendAndOnlineStatus(friendPlayer, type);

                panel.gameObject.SetActive(true);
                // Moving each card last in loop order leaves the container in the sorted order.
                panel.transform.SetAsLastSibling();
            }

            // Hides the partition line under the last active card.
            int activeChildCount = activeFriendsListContainer.transform.childCount;
            if (activeChildCount > 0)
            {
                activeFriendsListContainer.transform.GetChild(activeChildCount - 1).GetComponent<FriendPanel>().HidePartitionLine();
            }
        }
    }

    /// <summary>
    /// Adds or reuses a card in refIdPanelRecommMap for each mutual friend, skipping refIds without
    /// a profile; new cards show the name and "Mutual friend".
    /// </summary>
    void ShowMutualFriendsPanel()
    {
        if(mutualPlayerList.Count > 0)
        {
            FriendPanel panel = null;
            for(int i = 0; i < mutualPlayerList.Count; i++)
            {
                string refId = mutualPlayerList.ElementAt(i).Key;
                ProfileData pd = ProfileManager.GetProfileData(refId, false);
                if(pd == null)
                {
                    continue;
                }

                Library.PlayerInfo player = new Library.PlayerInfo(pd.Name, pd.FbId, pd.RefId);
                string name = pd.Name;
                string fbId = pd.FbId;
                if (refIdPanelRecommMap.ContainsKey(refId))
                {
                    panel = refIdPanelRecommMap[refId].GetComponent<FriendPanel>();
                    if (panel.panelType != FriendPanel.Type.Mutual)
                    {
                        panel.reformPanel(FriendPanel.Type.Mutual, player);
                    }
                }
                else
                {
                    GameObject panelObj = Instantiate(FriendPanelPrefab, recommFriendsListContainer.transform);
                    panel = panelObj.GetComponent<FriendPanel>();

                    string friendType = "mutual";
                    panel.init(player, friendType, FriendPanel.Type.Mutual);
                    panel.playerName.text = name;
                    panel.playerStatus.text = "Mutual friend";
                    refIdPanelRecommMap.Add(refId, panel.gameObject);
                }
                panel.gameObject.SetActive(true);
                panel.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Runs after ShowMutualFriendsPanel, so recommended cards sit below the mutual ones. The card
    /// key is the refId, or the profile name when the refId is empty, matching what
    /// CraeteOrUpdateRecommendedList records in refIdSet.
    /// </summary>
    void ShowRecommendedPanel()
    {
        if(recommendedPlayersList.Count > 0)
        {
            FriendPanel panel = null;
            for(int i = 0; i < recommendedPlayersList.Count; i++)
            {
                string refId = recommendedPlayersList[i];
                string fbId = refId;
                ProfileData pd = ProfileManager.GetProfileData(refId, false);
                if (pd == null)
                {
                    continue;
                }

                Library.PlayerInfo player = new Library.PlayerInfo(pd.Name, pd.FbId, pd.RefId);
                if(fbId == null || fbId == "")
                {
                    fbId = pd.Name;
                }
                
                if(refIdPanelRecommMap.ContainsKey(fbId))
                {
                    panel = refIdPanelRecommMap[fbId].GetComponent<FriendPanel>();
                    if (panel.panelType != FriendPanel.Type.Recommended)
                    {
                        panel.reformPanel(FriendPanel.Type.Recommended, player);
                    }
                }
                else
                {
                    GameObject panelObj = Instantiate(FriendPanelPrefab, recommFriendsListContainer.transform);
                    panel = panelObj.GetComponent<FriendPanel>();

                    string friendType = "recommended";
                    panel.init(new Library.PlayerInfo(pd.Name, pd.FbId, pd.RefId), friendType, FriendPanel.Type.Recommended);
                    panel.playerStatus.text = "Recommended";
                    refIdPanelRecommMap.Add(fbId, panel.gameObject);
                }
                
                panel.gameObject.SetActive(true);
                panel.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Shows the single priority contact card, keyed by phone number and name joined with a colon,
    /// so phoneNo "123" and name "A" give "123:A"; its PlayerInfo carries the phone number in the
    /// second slot and "cna" as refId.
    /// </summary>
    void ShowContactPanel()
    {
        if (contactToShow != null)
        {
            Library.PlayerInfo player = new Library.PlayerInfo(contactToShow.name, contactToShow.phoneNo, "cna");
            FriendPanel panel = null;
            string refId = contactToShow.phoneNo + ":" + contactToShow.name;
            
            if (refIdPanelRecommMap.ContainsKey(refId))
            {
                panel = refIdPanelRecommMap[refId].GetComponent<FriendPanel>();
                if (panel.panelType != FriendPanel.Type.ContactRecommended)
                {
                    panel.reformPanel(FriendPanel.Type.ContactRecommended, player);
                }
            }
            else
            {
                GameObject panelObj = Instantiate(FriendPanelPrefab, recommFriendsListContainer.transform);
                panel = panelObj.GetComponent<FriendPanel>();

                string friendType = "contacts";
                panel.init(player, friendType, FriendPanel.Type.ContactRecommended);
                panel.playerStatus.text = "From Contacts";
                panel.onlineImage.SetActive(false);
                panel.GetComponent<Button>().onClick.RemoveAllListeners();
                // The card's click is replaced with CreateNewGameWithContact, which reads
                // contactToShow when clicked rather than when the card is created.
                panel.GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithContact());
                refIdPanelRecommMap.Add(refId, panel.gameObject);
            }
            panel.gameObject.SetActive(true);
            // With at least four cards in the container, the contact becomes the fourth card; with
            // 6 cards it moves to index 3, while with 2 it goes last.
            if (panel.transform.parent.childCount >= 4)
            {
                panel.transform.SetSiblingIndex(3);
            }
            else
            {
                panel.transform.SetAsLastSibling();
            }
        }
    }
    /// <summary>
    /// With no internet it only shows the no-internet notice; otherwise a pending contacts popup
    /// takes priority over starting a random game, and the screen hides before the game starts.
    /// </summary>
    public void RandomGameClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
    {
        Track.TrackCounter("main", "footer", "friends", "random_opponent", "", "", "", "", "");
        if (UIController.instance.CheckForContactsPopup())
        {
            UIController.instance.ShowContactPopup();
        } else {
            Hide();
            UIController.instance.StartRandomGame("friend_screen", "create", false, false, "random_opponent", "friend_screen", false);
        }
        }        
    }

    /// <summary>
    /// Destroys cards left inactive after a populate. Keys are copied into toDelete first because a
    /// Dictionary cannot be changed while it is enumerated.
    /// </summary>
    public void DestroyExtraPanels()
    {
        Dictionary<string, GameObject> toDelete = new Dictionary<string, GameObject>();
        foreach(KeyValuePair<string, GameObject> pair in refIdPanelActiveMap)
        {
            if (!pair.Value.activeSelf)
            {
                toDelete.Add(pair.Key, pair.Value);
            }
        }

        foreach(KeyValuePair<string,GameObject> pair in toDelete)
        {
            refIdPanelActiveMap.Remove(pair.Key);
            Destroy(pair.Value);
        }
        toDelete.Clear();

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelRecommMap)
        {
            if (!pair.Value.activeSelf)
            {
                toDelete.Add(pair.Key, pair.Value);
            }
        }

        foreach (KeyValuePair<string, GameObject> pair in toDelete)
        {
            refIdPanelRecommMap.Remove(pair.Key);
            Destroy(pair.Value);
        }
    }
    /// <summary>
    /// Destroys every card in both maps and empties the active, recommended and mutual lists, so
    /// the next PostShow starts with no kept entries.
    /// </summary>
    public void DestroyAllPanels()
    {
        Dictionary<string, GameObject> toDelete = new Dictionary<string, GameObject>();
        foreach (KeyValuePair<string, GameObject> pair in refIdPanelActiveMap)
        {
            toDelete.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, GameObject> pair in toDelete)
        {
            refIdPanelActiveMap.Remove(pair.Key);
            Destroy(pair.Value);
        }
        toDelete.Clear();

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelRecommMap)
        {
            toDelete.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, GameObject> pair in toDelete)
        {
            refIdPanelRecommMap.Remove(pair.Key);
            Destroy(pair.Value);
        }
        activePlayersList.Clear();
        recommendedPlayersList.Clear();
        mutualPlayerList.Clear();
    }

    /// <summary>
    /// Clears the search text before the base hide runs.
    /// </summary>
    public override void Hide()
    {
        if(searchInputfield != null)
        {
            searchInputfield.text = "";
        }
        base.Hide();
    }

    //--------------Searching-----------
    public static OnSuccessfullUsernameFetch onsuccessfullUsernameFetch;
    /// <summary>
    /// Receives the map that ShowUserNameScreen passes on to UIController.ShowUserNameScreen.
    /// </summary>
    public delegate void OnSuccessfullUsernameFetch(Dictionary<string, object> usernameProfileMap);

    /// <summary>
    /// Hides the keyboard first; without internet it only shows the notice, otherwise it starts the
    /// FaceBookInitializer login.
    /// </summary>
    public void FbConnectButtonClicked()
    {
        SoundController.data.playTap();
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("main", "footer", "friends", "fb_connect", "", "", "", "", "");
            FaceBookInitializer.instance.Login();
        }
    }

    /// <summary>
    /// Refreshes the online indicator on each card in friendPanels.
    /// </summary>
    public void updateOpponentOnlineStatus()
    {
        foreach (GameObject friend in friendPanels)
        {
            friend.GetComponent<FriendPanel>().checkAndShowOnline();
        }
    }

    public void ShowAllFriends()
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "friends", "all_friends", "", "", "", "", "");
        // Opens AllFriendsScreen through PSScreenManager after hiding the keyboard.
        PSScreenManager.ShowScreen<AllFriendsScreen>();
    }
    
    /// <summary>
    /// Starts a username search: it subscribes ShowUserNameScreen for the result, shows the loading
    /// overlay, and arms a four-second timeout through CheckForSearchResponse.
    /// </summary>
    public void SearchUsername()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            searchedName = searchInputfield.text;
        // Empty names and names for which Util.stringStartsWithNumbers is true return silently,
        // before any overlay or timeout is set up.
        if (string.IsNullOrEmpty(searchedName) || Util.stringStartsWithNumbers(searchedName))
        {
            return;
        }
        // The handler is removed before it is added, so only one copy is subscribed at a time.
        onsuccessfullUsernameFetch -= ShowUserNameScreen;
        onsuccessfullUsernameFetch += ShowUserNameScreen;
        backButton.SetActive(true);
        Debug.Log("Searched Username is : " + searchedName);
        Game.SearchByUsername(searchedName);
        UIController.instance.loadingIconScreen.SetActive(true);
        UIController.instance.loadingText.text = "Searching";
        waitingForSearchResponse = true;
        Invoke("CheckForSearchResponse", 4);
        Track.TrackCounter("dialog", "", "", "search_keyboard", "search", "friends", "", "", "");
    }
    }

    /// <summary>
    /// Setting the delegate to null makes this handler run once per search; clearing
    /// waitingForSearchResponse turns the pending timeout check into a no-op.
    /// </summary>
    private void ShowUserNameScreen(Dictionary<string, object> usernameProfileMap)
    {
        onsuccessfullUsernameFetch = null;
        if (friendListPanel.activeSelf)
        {
            HideFriendListPanel();
        }
        waitingForSearchResponse = false;
        UIController.instance.loadingIconScreen.SetActive(false);
        UIController.instance.loadingText.text = "";
        UIController.instance.ShowUserNameScreen(content, usernameProfileMap);
        content.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
        // Scrolling is turned off while results occupy content and turned back on by
        // ShowFriendListPanel.
        DisableScroll();
    }

    /// <summary>
    /// Puts the list back under content as its last child, clears the search text and re-enables
    /// scrolling.
    /// </summary>
    public void ShowFriendListPanel()
    {
        friendListPanel.SetActive(true);
        friendListPanel.transform.SetParent(content, false);
        friendListPanel.transform.SetAsLastSibling();
        searchInputfield.text = "";
        EnableScroll();
    }

    void DisableScroll()
    {
        scrollRect.enabled = false;
    }

    void EnableScroll()
    {
        scrollRect.enabled = true;
    }

    /// <summary>
    /// Detaching the list from content lets the search results take its place.
    /// </summary>
    public void HideFriendListPanel()
    {
        friendListPanel.SetActive(false);
        friendListPanel.transform.SetParent(null, false);
    }

    /// <summary>
    /// Closes the results view and empties the field before the tracking call reads
    /// searchInputfield.text.
    /// </summary>
    public void InputFieldCloseButtonClicked()
    {
        UIController.instance.HideUserNameScreen();
        ResetSearchInputField();
        Track.TrackCounter("dialog", "", "", "search_results", "cancel", "friends", searchInputfield.text, "", "");
    }

    void ResetSearchInputField()
    {
        searchInputfield.text = string.Empty;
    }

    /// <summary>
    /// Reads the field's current text rather than the argument; the cross button shows only while
    /// the text is non-empty.
    /// </summary>
    public void ToggleCrossButton(string text)
    {
        string searchInputText = searchInputfield.text;

        if (string.IsNullOrEmpty(searchInputText))
        {
            crossButton.SetActive(false);
        }
        else
        {
            crossButton.SetActive(true);
        }
    }

    /// <summary>
    /// Fires four seconds after SearchUsername; if no result has cleared the flag, it shows an
    /// error and hides the overlay.
    /// </summary>
    void CheckForSearchResponse()
    {
        if (waitingForSearchResponse)
        {
            waitingForSearchResponse = false;
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
            if (UIController.instance.loadingIconScreen.activeSelf)
            {
                UIController.instance.loadingIconScreen.SetActive(false);
                UIController.instance.loadingText.text = string.Empty;
            }
        }
    }

    public void SendSearhBarTracking()
    {
        Track.TrackCounter("main", "footer", "friends", "search", "", "", "", "", "");
    }

    /// <summary>
    /// Hands the contact book action to UIController with the "friends" source.
    /// </summary>
    public void ContactButtonClicked()
    {
        SoundController.data.playTap();
        UIController.instance.ContactBookOptionClicked("friends");
    }

    /// <summary>
    /// Empties the field and shows the back button before toggling the search bar.
    /// </summary>
    public void SearchButtonV2Clicked()
    {
        SoundController.data.playTap();
        searchInputfield.text = "";
        ToggleSearchBarV2(true);
        backButton.SetActive(true);
    }

    void ToggleSearchBarV2(bool state = false)
    {
    }

    /// <summary>
    /// Without internet it only shows the notice; a refId with no profile returns silently,
    /// otherwise the ProfileCard popup opens with the given play action and panel type.
    /// </summary>
    public void ShowProfileStats(string refId, string oppName, UnityAction playFunction = null, FriendPanel.Type friendPanelType = FriendPanel.Type.None)
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            ProfileData pd = ProfileManager.GetProfileData(refId, false);
            if(pd == null)
            {
                return;
            }
            ProfileCard popup = PSScreenManager.ShowPopupImmediate<ProfileCard>(false);
            popup.Show(pd, "friend_screen", 0, playFunction, oppName, ProfileScreenV2.BottomButtonState.CREATE, friendPanelType);
        }
    }

    /// <summary>
    /// Uses contactToShow as it stands when clicked, with the "recommended", "friend_screen" and
    /// "contacts" labels.
    /// </summary>
    void CreateNewGameWithContact()
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        UIController.instance.CreateNewGameWithContact(contactToShow, "recommended", "friend_screen", "contacts");
    }

    /// <summary>
    /// Stores the flag statically, so a panel created later picks it up, and updates the dot on an
    /// existing panel.
    /// </summary>
    public void ShowOrHideMsgCenterPanelNotifDot(bool show)
    {
        showMessageCenterNotifDot = show;
        if (messageCenterPanel != null)
        {
            messageCenterPanel.transform.GetChild(0).GetChild(0).gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Shares Library.Strings.DYNAMIC_LINK_TEXT followed by the link saved in PlayerPrefs under
    /// "CONSTANT_DYNAMIC_LINK".
    /// </summary>
    public void MysteryBoxInvite()
    {
        Track.TrackCounter("main", "footer", "friends", "invite", "", "", "", "", "");
        Util.OpenNativeShareDialog(Library.Strings.DYNAMIC_LINK_TEXT + " " + PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"), "fb_friends");
    }

    public void DestroyNativeInputfield()
    {
    }

    /// <summary>
    /// Open popups and the visible friend list both go to the base handling; otherwise the search
    /// results view is up, and back closes it.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (Popups != null && Popups.Count > 0)
        {
            base.HardwareBackButtonPressed();
        }
        else if (friendListPanel.activeSelf)
        {
            base.HardwareBackButtonPressed();
        }
        else
        {
            InputFieldCloseButtonClicked();
        }
    }

}
