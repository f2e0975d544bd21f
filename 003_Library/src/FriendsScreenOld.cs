/*
 * Drives a friends tab built on TweenedScreen. Each time it is enabled or refreshed, it rebuilds
 * four groups of players and shows each player as a pooled panel made from one prefab: active and
 * suggested friends, recommended players, mutual friends and one priority phone contact.
 * CreatePlayersList fills the lists and the shared refIdSet and playerNameSet, which stop the
 * recommended and mutual pickers from taking a player already used. PopulateFriendScreeen then
 * lays the panels out, and DestroyExtraPanels removes any panel left inactive. Other code reaches
 * the live instance through static delegates and their Raise methods, which Awake subscribes to
 * and OnDestroy unsubscribes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using Library;
using Firebase.Analytics;
using TMPro;
using UnityEngine.Events;

public class FriendsScreenOld : TweenedScreen
{
    /// <summary>
    /// Callback for a username search result; the map is passed unchanged to
    /// UIController.ShowUserNameScreen.
    /// </summary>
    public delegate void OnSuccessfullUsernameFetch(Dictionary<string, object> usernameProfileMap);
    public delegate void ToggleMessagePanelNotif(bool show);
    public delegate void ShowProfileStatsEvent(string refId, string oppName, UnityAction playFunction, FriendPanel.Type friendPanelType);
    /// <summary>
    /// These static hooks let other code reach the live screen without holding a reference. Each
    /// Raise method below invokes its hook and does nothing when no screen has subscribed.
    /// </summary>
    public static System.Action RefreshFriendsScreenRefreshEvent;
    public static ToggleMessagePanelNotif OnToggleMessagePanelNotif;
    public static System.Action ShowMessageCenterEvent;
    public static System.Action UpdateOpponentOnlineStatusEvent;
    public static System.Action ShowFriendListPanelEvent;
    public static System.Action SendSearchBarTrackingEvent;
    public static ShowProfileStatsEvent OnShowProfileStatsEvent;
    public static OnSuccessfullUsernameFetch onsuccessfullUsernameFetch;
    /// <summary>
    /// Set in Awake to this screen's own GameObject; the message center panel is instantiated under
    /// it.
    /// </summary>
    private GameObject screen;
    /// <summary>
    /// Panels whose online indicator updateOpponentOnlineStatus refreshes with checkAndShowOnline.
    /// </summary>
    List<GameObject> friendPanels;

    /// <summary>
    /// Active friends plus suggested ones, sorted by most recent sync first; CreatePlayersList
    /// replaces it on each build.
    /// </summary>
    List<string> activePlayersList;
    /// <summary>
    /// Ids and names taken during one build. PostShow clears both before CreatePlayersList runs.
    /// The recommended and mutual pickers check and add to them, so the same player or the same
    /// name is not surfaced twice by those pickers.
    /// </summary>
    HashSet<string> refIdSet;
    HashSet<string> playerNameSet;

    /// <summary>
    /// Panel pools keyed by ref id for the active group, and by ref id, profile name or a
    /// phone:name key for the recommendation group. Keeping panels between builds lets the Show
    /// methods reuse and re-type them instead of instantiating again.
    /// </summary>
    Dictionary<string, GameObject> refIdPanelActiveMap;
    Dictionary<string, GameObject> refIdPanelRecommMap;
    /// <summary>
    /// Kept across builds. It is cleared only when the one-day check on lastRecommendPopulate
    /// passes; otherwise its entries are revalidated and topped up.
    /// </summary>
    List<string> recommendedPlayersList;
    /// <summary>
    /// Maps a mutual candidate's ref id to the string stored for that id in
    /// FriendsDataManager.psMutualFriends. It follows the same one-day rule, using
    /// lastMutualPopulate.
    /// </summary>
    Dictionary<string, string> mutualPlayerList;
    /// <summary>
    /// The first contact from GetPriorityContacts(1). CreatePlayersList keeps the earlier value
    /// when that call returns no contacts.
    /// </summary>
    Contact contactToShow;
    public GameObject messageCenterPanel;
    /// <summary>
    /// Static, so the last search text is shared by every instance; OnDisable resets it to empty.
    /// </summary>
    public static string searchedName = "";
    /// <summary>
    /// Timestamps from PSUtil.GetCurrentTimestamp, taken at the last full rebuild of the mutual and
    /// recommended lists; they start at -1 and 0.
    /// </summary>
    private long lastMutualPopulate = -1L;
    /// <summary>
    /// Static so that a dot state set before the message center panel exists is applied when
    /// ShowMessageCenterPanel later creates the panel.
    /// </summary>
    public static bool showMessageCenterNotifDot = false;
    /// <summary>
    /// Set when a search is sent and cleared when its result arrives. The four-second
    /// CheckForSearchResponse therefore reports an error only for a search that got no answer.
    /// </summary>
    bool waitingForSearchResponse = false;
    long lastRecommendPopulate = 0L;
    /// <summary>
    /// Starts at -1, becomes 0 on the first full rebuild of the recommended list, and grows by 4 on
    /// each later rebuild.
    /// </summary>
    int lastInvitableStart = -1;

    [Space]
    [Header("PUBLIC_GAMEOBJECT_REFERENCES")]
    public GameObject activeFriendsSection;
    public GameObject recommSection;
    public GameObject randomPanel;
    public GameObject emptyPanel;
    public GameObject backButton;
    public InputField searchInputfield;
    public GameObject recommFriendsListContainer;
    public Transform content;
    public GameObject friendListPanel;
    public ScrollRect scrollRect;
    public GameObject crossButton;
    public GameObject fbConnectPanel;
    public TMP_Text allFriendsCount;
    public GameObject fbAndInvitePanel;

    [Space]
    [Header("PREFAB REFERENCES")]
    private GameObject friendPanelPrefab;
    GameObject messageCenterPanelPrefab;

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
    /// Loads the asset named FriendScreenPanel from the screenv2bundle bundle on first use and
    /// caches it, so later panel creations skip the loader.
    /// </summary>
    public GameObject FriendPanelPrefab
    {
        get
        {
            if (friendPanelPrefab == null)
            {
                friendPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(friendPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "FriendScreenPanel", "screenv2bundle");
            }

            return friendPanelPrefab;
        }
    }

    /// <summary>
    /// Same lazy load-and-cache pattern as FriendPanelPrefab, for the MessageCenterPanel asset.
    /// </summary>
    public GameObject MessageCenterPanelPrefab
    {
        get
        {
            if (messageCenterPanelPrefab == null)
            {
                messageCenterPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(messageCenterPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "MessageCenterPanel", "screenv2bundle");
            }

            return messageCenterPanelPrefab;
        }
    }

    /// <summary>
    /// Public field that also serves as the cache for AllFriendsScreenPrefab; any non-null value
    /// assigned in the Inspector skips the bundle load.
    /// </summary>
    public GameObject allFriendsScreen;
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
    /// Ids of the players already surfaced in the recommended and mutual panels.
    /// </summary>
    public HashSet<string> RefIdList
    {
        get
        {
            return refIdSet;
        }
    }
    /// <summary>
    /// Static backing value for LastScreen, shared by all instances.
    /// </summary>
    private static int lastScreen = -1;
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
    /// Runs before the first OnEnable, so every collection exists before PostShow clears and fills
    /// it. The loading screen it turns on makes the first PostShow wait one second before
    /// populating.
    /// </summary>
    private void Awake()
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

        //Loading Screen
        UIController.instance.loadingIconScreen.SetActive(true);
        UIController.instance.loadingText.text = "Fetching your friends";
    }

    /// <summary>
    /// Removes each of the seven subscriptions made in Awake. A destroyed screen left subscribed
    /// would still be invoked through the static hooks.
    /// </summary>
    public void OnDestroy()
    {

        RefreshFriendsScreenRefreshEvent -= RefreshFriendsScreen;
        OnToggleMessagePanelNotif -= ShowOrHideMsgCenterPanelNotifDot;
        ShowMessageCenterEvent -= ShowMessageCenter;
        OnShowProfileStatsEvent -= ShowProfileStats;
        UpdateOpponentOnlineStatusEvent -= updateOpponentOnlineStatus;
        ShowFriendListPanelEvent -= ShowFriendListPanel;

        SendSearchBarTrackingEvent -= SendSearhBarTracking;

    }

    /// <summary>
    /// Destroys every pooled panel and clears the lists, then rebuilds through PostShow. Unlike a
    /// plain OnEnable, nothing is reused.
    /// </summary>
    public void RefreshFriendsScreen()
    {
        DestroyAllPanels();
        PostShow();
    }

    /// <summary>
    /// Shows the bottom panel, closes any username search results and logs a view event before the
    /// base initialization runs.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        UIController.instance.ToggleBottomPanel(true);
        UIController.instance.HideUserNameScreen();
        Track.TrackCounter("main", "footer", "friends", "view", "", "", "", "", "");
        return base.Initialize();
    }

    /// <summary>
    /// Rebuilds the panels while hiding, so the next show starts from a fresh build, and then hides
    /// the bottom panel.
    /// </summary>
    public override void DoBeforeHide()
    {
        RefreshFriendsScreen();
        UIController.instance.ToggleBottomPanel(false);
    }

    /// <summary>
    /// Runs on every activation. Setting OnSubmit to null first drops any handler left by other
    /// screens, so the native edit box submits only to SearchUsername. It also clears the friends
    /// tab notification dot before building.
    /// </summary>
    void OnEnable()
    {
        Util.CurScreen = 7;
        NativeEditBox.OnSubmit = null;
        NativeEditBox.OnSubmit += SearchUsername;
        BottomButtonPanel.ShowOrHideFriendsTabNotifDot(false);
        PostShow();
    }

    /// <summary>
    /// Deactivates every pooled panel instead of destroying it. The next PostShow reactivates the
    /// panels still wanted, and DestroyExtraPanels removes the rest. This method also detaches the
    /// submit handler and clears the search state.
    /// </summary>
    void OnDisable()
    {
        DestroyNativeInputfield();
        foreach (KeyValuePair<string, GameObject> pair in refIdPanelActiveMap)
        {
            pair.Value.SetActive(false);
        }

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelRecommMap)
        {
            pair.Value.SetActive(false);
        }

        NativeEditBox.OnSubmit -= SearchUsername;
        searchedName = string.Empty;
        searchInputfield.text = "";
        ToggleSearchBarV2();
        crossButton.SetActive(false);
    }

    /// <summary>
    /// The back button is shown only while the bottom panel is hidden.
    /// </summary>
    void ToggleBackButton()
    {
        if (UIController.instance.BottomPanel.activeSelf)
            backButton.SetActive(false);
        else
            backButton.SetActive(true);
    }

    /// <summary>
    /// Clears the per-build id and name sets before CreatePlayersList refills them. Invoke looks
    /// PopulateFriendScreeen up by its name string, so renaming that method breaks the delayed call
    /// without a compile error.
    /// </summary>
    public override void PostShow()
    {
        refIdSet.Clear();
        playerNameSet.Clear();
        CreatePlayersList();
        if (UIController.instance.loadingIconScreen.activeSelf)
        {
            Invoke("PopulateFriendScreeen", 1);
        }
        else
        {
            PopulateFriendScreeen();
        }
        // Shows the count of all friends, not only the players on screen.
        allFriendsCount.text = FriendsDataManager.GetAllFriends().Count.ToString();
        ToggleBackButton();
        DestroyNativeInputfield();
        RaiseShowFriendListPanelEvent();
    }

    /// <summary>
    /// Builds the lists in a fixed order: active friends plus up to 10 suggested friends (the count
    /// passed to GetSuggestedFriendsList), then recommended, then mutual. Recommended ids are in
    /// refIdSet before the mutual picker runs, so the mutual list skips anyone already recommended.
    /// </summary>
    void CreatePlayersList()
    {
        activePlayersList = FriendsDataManager.GetActiveFriendsList();
        List<string> suggestedList = FriendsDataManager.GetSuggestedFriendsList(activePlayersList, 10);

        // finalList refers to the same List object as activePlayersList, because assigning a
        // reference type does not copy it. AddRange therefore appends the suggested ids to that
        // list, and the sort puts the most recently synced players first.
        List<string> finalList = activePlayersList;
        finalList.AddRange(suggestedList);
        finalList.Sort(ProfileData.SortByLastSyncDecreasing);
        activePlayersList = finalList;

        CraeteOrUpdateRecommendedList();

        foreach (string refId in recommendedPlayersList)
        {
            if (!refIdSet.Contains(refId))
                refIdSet.Add(refId);
        }

        CreateOrUpdateMutualList();

        foreach (KeyValuePair<string, string> pair in mutualPlayerList)
        {
            if (!refIdSet.Contains(pair.Key))
                refIdSet.Add(pair.Key);
        }

        // Only the first priority contact is used.
        List<Contact> contactsList = ContactManager.instance.GetPriorityContacts(1);
        if (contactsList.Count > 0)
        {
            contactToShow = contactsList[0];
        }
    }

    /// <summary>
    /// Picks up to 4 recommended players. When the one-day check on lastRecommendPopulate passes,
    /// the list is cleared; otherwise each entry is revalidated, and every kept non-empty id uses
    /// one of the 4 slots. The remaining slots are drawn from
    /// FriendsDataManager.psRecommendedFriends and then, if still open, from
    /// UIController.randomPlayersFromServer. For example, if 3 entries survive revalidation,
    /// maxLimit ends at 1 and at most one new player is added.
    /// </summary>
    private void CraeteOrUpdateRecommendedList()
    {
        int randomCounter = 0, serverCounter = 0, maxLimit = 4, serverMaxLimit = 0;
        // Entries are collected here and removed after the loop, because a List cannot be changed
        // while foreach is enumerating it.
        List<string> removeList = new List<string>();
        if (Experiments.NonAppUserInvite == 0)
        {
            serverMaxLimit = 0;
        }
        if (PSUtil.passesBasicSyncChecks(lastRecommendPopulate, PSConstants.ONE_DAY_IN_SECONDS))
        {
            recommendedPlayersList.Clear();
            lastRecommendPopulate = PSUtil.GetCurrentTimestamp();
            if (lastInvitableStart == -1)
                lastInvitableStart = 0;
            else
                lastInvitableStart += maxLimit;
        }
        else
        {
            // An entry is dropped when its profile is missing, when its id or profile name is in
            // openGameRidMap, when Game.BlockUserSurfacing rejects it, or when refIdSet already
            // holds it.
            foreach (string refId in recommendedPlayersList)
            {
                ProfileData profile = ProfileManager.GetProfileData(refId);

                bool remove = false;
                if (profile == null)
                {
                    remove = true;
                }
                else if ("".Equals(refId))
                {
                    if (UIController.instance.openGameRidMap.Contains(profile.Name))
                        remove = true;
                }
                if (profile != null && (UIController.instance.openGameRidMap.Contains(profile.Name) || Game.BlockUserSurfacing(refId)))
                {
                    remove = true;
                }
                else if (UIController.instance.openGameRidMap.Contains(refId) || refIdSet.Contains(refId))
                {
                    remove = true;
                }
                if (remove)
                {
                    removeList.Add(refId);
                }
            }

            foreach (string refId in removeList)
            {
                recommendedPlayersList.Remove(refId);
            }

            // Each kept non-empty id uses a slot and is added to refIdSet, so the pickers below do
            // not choose it again.
            foreach (string refId in recommendedPlayersList)
            {
                ProfileData profile = ProfileManager.GetProfileData(refId);
                if (refId != "")
                    maxLimit--;
                else
                    serverCounter--;
                refIdSet.Add(refId);
            }
        }

        // Reorders the list with empty-id entries first and all others after, keeping the original
        // order within each group.
        List<string> orderedRecommendedPlayersList = new List<string>();

        foreach (string refId in recommendedPlayersList)
        {
            if (refId == "")
                orderedRecommendedPlayersList.Add(refId);
        }
        foreach (string refId in recommendedPlayersList)
        {
            if (refId != "")
                orderedRecommendedPlayersList.Add(refId);
        }

        int finalRecommendedFriendsCount = orderedRecommendedPlayersList.Count;

        // Walks psRecommendedFriends from a random start index and wraps around. Resetting
        // randomCounter to -1 at the last index makes the loop's increment land on 0. With 5
        // entries and a start of 3, the visit order is 3, 4, 0, 1, 2. The i counter ends the walk
        // after one pass even if fewer players qualify, and an empty source skips the loop.
        if (maxLimit > 0)
        {
            randomCounter = PSUtil.getRandomIntInRange(0, FriendsDataManager.psRecommendedFriends.Count);
            for (var i = 0; i < FriendsDataManager.psRecommendedFriends.Count && maxLimit > 0; i++, randomCounter++)
            {
                string randomRefId = FriendsDataManager.psRecommendedFriends[randomCounter];
                ProfileData psProfile = ProfileManager.GetProfileData(randomRefId);
                // Skips a missing profile, the current user, an id or name already taken, an empty
                // name, anyone in openGameRidMap by id or by name, and anyone BlockUserSurfacing
                // rejects.
                if (psProfile == null
                    || psProfile.RefId == UserWrapper.RefId
                    || refIdSet.Contains(randomRefId)
                    || psProfile.Name == ""
                    || playerNameSet.Contains(psProfile.Name)
                    || UIController.instance.openGameRidMap.Contains(psProfile.RefId)
                    || UIController.instance.openGameRidMap.Contains(psProfile.Name)
                    || Game.BlockUserSurfacing(psProfile.RefId))
                {
                    // The wrap is repeated on this path because continue bypasses the reset at the
                    // end of the loop body.
                    if (randomCounter == FriendsDataManager.psRecommendedFriends.Count - 1)
                        randomCounter = -1;
                    continue;
                }
                // Accepting a player records both the id and the name, so a later candidate with
                // the same name is skipped.
                maxLimit--;
                refIdSet.Add(randomRefId);
                playerNameSet.Add(psProfile.Name);
                orderedRecommendedPlayersList.Add(randomRefId);
                if (randomCounter == FriendsDataManager.psRecommendedFriends.Count - 1)
                    randomCounter = -1;
            }
        }
        // Used only when psRecommendedFriends did not fill the quota. Each entry carries the ref
        // id in field r and the name in field n, both read with GetField.
        if (maxLimit > 0)
        {
            randomCounter = PSUtil.getRandomIntInRange(0, UIController.instance.randomPlayersFromServer.Count);
            for (var i = 0; i < UIController.instance.randomPlayersFromServer.Count && maxLimit > 0; i++, randomCounter++)
            {
                string randomRefId = UIController.instance.randomPlayersFromServer[randomCounter].GetField("r").str;
                // Same filters as the first source, read from the entry's fields, plus any id that
                // contains %BOT%.
                if (randomRefId == UserWrapper.RefId
                    || refIdSet.Contains(randomRefId)
                    || playerNameSet.Contains(UIController.instance.randomPlayersFromServer[randomCounter].GetField("n").str)
                    || UIController.instance.randomPlayersFromServer[randomCounter].GetField("n").str == ""
                    || UIController.instance.openGameRidMap.Contains(randomRefId)
                    || UIController.instance.openGameRidMap.Contains(UIController.instance.randomPlayersFromServer[randomCounter].GetField("n").str)
                    || randomRefId.Contains("%BOT%")
                    || Game.BlockUserSurfacing(randomRefId))
                {
                    if (randomCounter == UIController.instance.randomPlayersFromServer.Count - 1)
                        randomCounter = -1;
                    continue;
                }
                maxLimit--;
                refIdSet.Add(randomRefId);
                playerNameSet.Add(UIController.instance.randomPlayersFromServer[randomCounter].GetField("n").str);
                orderedRecommendedPlayersList.Add(UIController.instance.randomPlayersFromServer[randomCounter].GetField("r").str);
                
                if (randomCounter == UIController.instance.randomPlayersFromServer.Count - 1)
                    randomCounter = -1;
            }
        }

        recommendedPlayersList = orderedRecommendedPlayersList;
    }

    /// <summary>
    /// Picks up to 4 mutual friends with the same random-start, wrap-around walk as the recommended
    /// picker. A passing one-day check on lastMutualPopulate clears the map. Otherwise, entries now
    /// in openGameRidMap or blocked are dropped, and each remaining non-empty key uses one slot.
    /// </summary>
    void CreateOrUpdateMutualList()
    {
        // The start index is drawn from psMutualFriends.Count before the branch; with an empty
        // source, the loop below does not run.
        int randomCounter = PSUtil.getRandomIntInRange(0, FriendsDataManager.psMutualFriends.Count), counter = 0, maxLimit = 4;


        if (PSUtil.passesBasicSyncChecks(lastMutualPopulate, PSConstants.ONE_DAY_IN_SECONDS))
        {
            mutualPlayerList.Clear();
            lastMutualPopulate = PSUtil.GetCurrentTimestamp();
        }
        else //if player already has some mututal friends, re-add/validate that data.
        {
            List<string> removeList = new List<string>();
            foreach (KeyValuePair<string, string> pair in mutualPlayerList)
            {
                if (UIController.instance.openGameRidMap.Contains(pair.Key) || Game.BlockUserSurfacing(pair.Key))
                {
                    removeList.Add(pair.Key);
                }
            }

            foreach (string refId in removeList)
            {
                mutualPlayerList.Remove(refId);
            }
            foreach (var pair in mutualPlayerList)
            {
                if (pair.Key != "")
                    maxLimit--;
            }
        }


        for (int i = 0; i < FriendsDataManager.psMutualFriends.Count && maxLimit > 0; i++, randomCounter++)
        {
            // ElementAt steps through the dictionary's enumeration order to reach the index, so
            // the key here and the value read on acceptance come from the same entry.
            string randomRefId = FriendsDataManager.psMutualFriends.ElementAt(randomCounter).Key;
            ProfileData psProfile = ProfileManager.GetProfileData(randomRefId);
            // Beyond the recommended filters, a candidate must have played recently according to
            // Util.hasPlayedInLastXDays. Its name must not start with ww_, and it must have at
            // most 2 NonPlayingOpenGames.
            if (psProfile == null
                || psProfile.RefId == UserWrapper.RefId
                || refIdSet.Contains(randomRefId)
                || psProfile.Name == ""
                || UIController.instance.openGameRidMap.Contains(psProfile.RefId)
                || playerNameSet.Contains(psProfile.Name)
                || !Util.hasPlayedInLastXDays(psProfile.RefId)
                || psProfile.RefId == UserWrapper.RefId
                || psProfile.Name == ""
                || psProfile.Name.StartsWith("ww_")
                || psProfile.NonPlayingOpenGames > 2
                || Game.BlockUserSurfacing(psProfile.RefId))
            {
                if (randomCounter == FriendsDataManager.psMutualFriends.Count - 1)
                    randomCounter = -1;
                continue;
            }

            maxLimit--;
            refIdSet.Add(randomRefId);
            playerNameSet.Add(psProfile.Name);
            // Uses indexer assignment rather than Add, so an existing key is overwritten instead
            // of throwing.
            mutualPlayerList[randomRefId] = FriendsDataManager.psMutualFriends.ElementAt(randomCounter).Value;
            if (randomCounter == FriendsDataManager.psMutualFriends.Count - 1)
                randomCounter = -1;
        }
    }

    /// <summary>
    /// Looks up the top priority contact like CreatePlayersList does, but sets contactToShow to
    /// null when there is none. It also records the contact's name in both refIdSet and
    /// playerNameSet.
    /// </summary>
    void SetContactToShow()
    {

        List<Contact> contactsList = ContactManager.instance.GetPriorityContacts(1);
        if (contactsList.Count == 0)
        {
            contactToShow = null;
            return;
        }
        contactToShow = contactsList[0];
        refIdSet.Add(contactToShow.name);
        playerNameSet.Add(contactToShow.name);
    }

    /// <summary>
    /// Lays the screen out from the lists built by CreatePlayersList. Sections and the random and
    /// empty panels are moved to the end with SetAsLastSibling in the order the calls appear here.
    /// DestroyExtraPanels runs after every Show method, so it only removes pooled panels that this
    /// pass did not reactivate.
    /// </summary>
    void PopulateFriendScreeen()
    {

        // The Facebook connect panel shows only when the user is not logged in, and the wrapper's
        // preferred height is set to 210 or 420 to match.
        if (Util.IsFbLoggedIn())
        {
            fbConnectPanel.SetActive(false);
            fbAndInvitePanel.GetComponent<LayoutElement>().preferredHeight = 210f;          
        }
        else
        {
            fbConnectPanel.SetActive(true);
            fbAndInvitePanel.GetComponent<LayoutElement>().preferredHeight = 420f;
            
        }

        // The message center panel appears only once the alliance powerup is unlocked and the
        // powall FTUE has been seen. Otherwise an active instance is destroyed.
        if (PowerupManager.CheckIfAlliancePowerupUnlocked() 
            && Game.HasSeenFTUE("powall"))
            ShowMessageCenterPanel();
        else
        {
            if (messageCenterPanel != null && messageCenterPanel.activeSelf)
                Destroy(messageCenterPanel);
        }

        if (activePlayersList.Count > 0)
        {
            activeFriendsSection.SetActive(true);
            activeFriendsSection.transform.SetAsLastSibling();
            ShowActiveFriendsPanel();
        }
        else
            activeFriendsSection.SetActive(false);


        // Mutual panels go before recommended ones, because each Show call moves its panels to the
        // end of the container in turn.
        if ((recommendedPlayersList.Count + mutualPlayerList.Count) > 0)
        {
            recommSection.SetActive(true);
            recommSection.transform.SetAsLastSibling();
            ShowMutualFriendsPanel();
            ShowRecommendedPanel();
        }
        else
            recommSection.SetActive(false);

        ShowContactPanel();

        randomPanel.transform.SetAsLastSibling();
        emptyPanel.transform.SetAsLastSibling();

        DestroyExtraPanels();
        //Hiding Loading Screen
        UIController.instance.loadingIconScreen.SetActive(false);
        // Places fbAndInvitePanel at three less than friendListPanel's child count; with 8
        // children, it gets index 5.
        fbAndInvitePanel.transform.SetSiblingIndex(friendListPanel.transform.childCount - 3);
    }

    /// <summary>
    /// Creates the panel once under this screen and reactivates it on later calls. Listeners on the
    /// panel button and its third child's button are cleared before being added, because this runs
    /// on every populate and would otherwise stack duplicate ShowMessageCenter calls. Moving it
    /// last makes Unity UI draw it after its siblings.
    /// </summary>
    public void ShowMessageCenterPanel()
    {
        if (messageCenterPanel == null)
        {
            messageCenterPanel = Instantiate(MessageCenterPanelPrefab, screen.transform);
        }
        else
            messageCenterPanel.SetActive(true);
        Transform panelTransform = messageCenterPanel.transform;
        messageCenterPanel.GetComponent<Button>().onClick.RemoveAllListeners();
        messageCenterPanel.GetComponent<Button>().onClick.AddListener(ShowMessageCenter);
        panelTransform.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        panelTransform.GetChild(2).GetComponent<Button>().onClick.AddListener(ShowMessageCenter);
        panelTransform.localScale = new Vector3(1f, 1f, 1f);
        messageCenterPanel.GetComponent<RectTransform>().anchoredPosition
            = new Vector2(messageCenterPanel.GetComponent<RectTransform>().anchoredPosition.x, 135f);

        // The dot follows the static flag, which may have been set while the panel did not exist.
        if (showMessageCenterNotifDot)
            panelTransform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        else
            panelTransform.GetChild(0).GetChild(0).gameObject.SetActive(false);

        panelTransform.SetAsLastSibling();
    }

    void ShowMessageCenter()
    {
        Track.TrackCounter("main", "footer", "friends", "message_center", "", "", "", "", "");
        UIController.instance.ShowMessageCenter(Util.CurScreen, "friends");
    }

    /// <summary>
    /// Reuses a pooled panel when one exists for the id, reforming it only if its panel type
    /// changed; otherwise it instantiates and registers a new panel. Each panel is moved to the
    /// end, so the display follows the sorted order. After the loop, the last panel's partition
    /// line is turned off, so no divider follows the final row.
    /// </summary>
    void ShowActiveFriendsPanel()
    {
        if (activePlayersList.Count > 0)
        {
            activePlayersList.Sort(ProfileData.SortByLastSyncDecreasing);
            FbFriendPanel fbFriendPanelScript = null;
            ProfileData profile;
            PlayerInfo oppDataBeforeBG;
            bool isNewPanel;
            FriendPanel.Type type = FriendPanel.Type.None;

            foreach (string refId in activePlayersList)
            {
                profile = ProfileManager.GetProfileData(refId);
                oppDataBeforeBG = null;
                if (profile != null)
                {
                    oppDataBeforeBG = new PlayerInfo(profile.Name, profile.FbId, profile.RefId);
                    // Suggested profiles get the Suggested panel type; Facebook and in-game
                    // friends get Active.
                    if (profile.FriendType == FriendType.Suggested)
                    {
                        type = FriendPanel.Type.Suggested;
                    }
                    else if (profile.FriendType == FriendType.FbFriend || profile.FriendType == FriendType.InGameFriend)
                    {
                        type = FriendPanel.Type.Active;
                    }
                }

                isNewPanel = false;
                if (refIdPanelActiveMap.ContainsKey(refId))
                {
                    fbFriendPanelScript = refIdPanelActiveMap[refId].GetComponent<FbFriendPanel>();

                    if (fbFriendPanelScript.panelType != type)
                        fbFriendPanelScript.reformPanel(type, oppDataBeforeBG);
                }
                else
                {
                    fbFriendPanelScript = Instantiate(FriendPanelPrefab, activeFriendsSection.transform).GetComponent<FbFriendPanel>();
                    isNewPanel = true;
                    refIdPanelActiveMap.Add(refId, fbFriendPanelScript.gameObject);
                }

                // Tracking label: in_game_friend when FriendsDataManager.IsGameFriend returns
                // true, fb_friend otherwise.
                string subMessage = "fb_friend";
                if (FriendsDataManager.IsGameFriend(refId))
                {
                    subMessage = "in_game_friend";
                }

                // New panels get init with the label; reused panels only refresh their friend and
                // online status.
                if (isNewPanel)
                {
                    fbFriendPanelScript.init(oppDataBeforeBG, subMessage, type);
                }
                else
                {
                    fbFriendPanelScript.UpdateFriendAndOnlineStatus(oppDataBeforeBG, type);
                }

                fbFriendPanelScript.gameObject.SetActive(true);
                fbFriendPanelScript.partitionLine.SetActive(true);
                fbFriendPanelScript.transform.SetAsLastSibling();
            }

            fbFriendPanelScript.partitionLine.SetActive(false);
        }
    }

    /// <summary>
    /// Mutual panels share refIdPanelRecommMap with recommended and contact panels, keyed by ref
    /// id. An entry with no profile is skipped, so its pooled panel is not reactivated in this pass
    /// and DestroyExtraPanels removes it if it is inactive.
    /// </summary>
    void ShowMutualFriendsPanel()
    {
        if (mutualPlayerList.Count > 0)
        {
            FbFriendPanel fbFriendPanelScript = null;
            for (int i = 0; i < mutualPlayerList.Count; i++)
            {
                string refId = mutualPlayerList.ElementAt(i).Key;
                ProfileData profile = ProfileManager.GetProfileData(refId);

                if (profile == null)
                    continue;
                PlayerInfo oppDataBeforeBG = new PlayerInfo(profile.Name, profile.FbId, profile.RefId);
                string oppName = profile.Name;
                string oppFBId = profile.FbId;

                if (refIdPanelRecommMap.ContainsKey(refId))
                {
                    fbFriendPanelScript = refIdPanelRecommMap[refId].GetComponent<FbFriendPanel>();
                    if (fbFriendPanelScript.panelType != FriendPanel.Type.Mutual)
                        fbFriendPanelScript.reformPanel(FriendPanel.Type.Mutual, oppDataBeforeBG);
                }
                else
                {
                    fbFriendPanelScript = Instantiate(FriendPanelPrefab, recommFriendsListContainer.transform).GetComponent<FbFriendPanel>();
                    string subMessage = "mutual";

                    fbFriendPanelScript.init(oppDataBeforeBG, subMessage, FriendPanel.Type.Mutual);
                    fbFriendPanelScript.playerName.text = oppName;
                    fbFriendPanelScript.playerStatus.text = "Mutual friend";

                    refIdPanelRecommMap.Add(refId, fbFriendPanelScript.gameObject);
                }

                fbFriendPanelScript.gameObject.SetActive(true);
                fbFriendPanelScript.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Uses the profile name as the pool key when the ref id is null or empty; otherwise it works
    /// like the mutual panels, with the Recommended type.
    /// </summary>
    void ShowRecommendedPanel()
    {
        if (recommendedPlayersList.Count > 0)
        {
            FbFriendPanel fbFriendPanelScript = null;
            for (int i = 0; i < recommendedPlayersList.Count; i++)
            {
                string refId = recommendedPlayersList[i];
                string key = refId;
                ProfileData profile = ProfileManager.GetProfileData(refId);

                if (profile == null)
                    continue;

                PlayerInfo oppDataBeforeBG = new PlayerInfo(profile.Name, profile.FbId, profile.RefId);
                if (key == null || key == "")
                    key = profile.Name;
                if (refIdPanelRecommMap.ContainsKey(key))
                {
                    fbFriendPanelScript = refIdPanelRecommMap[key].GetComponent<FbFriendPanel>();
                    if (fbFriendPanelScript.panelType != FriendPanel.Type.Recommended)
                        fbFriendPanelScript.reformPanel(FriendPanel.Type.Recommended, oppDataBeforeBG);
                }
                else
                {
                    fbFriendPanelScript = Instantiate(FriendPanelPrefab, recommFriendsListContainer.transform).GetComponent<FbFriendPanel>();
                    string subMessage = "recommended";

                    fbFriendPanelScript.init(new PlayerInfo(profile.Name, profile.FbId, profile.RefId), subMessage, FriendPanel.Type.Recommended);
                    fbFriendPanelScript.playerStatus.text = "Recommended";

                    refIdPanelRecommMap.Add(key, fbFriendPanelScript.gameObject);
                }

                fbFriendPanelScript.gameObject.SetActive(true);
                fbFriendPanelScript.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Contact panels are keyed by the phone number and the name joined with a colon, and the
    /// PlayerInfo carries the phone number plus the literal cna. The click listeners are replaced
    /// only when the panel is created, so a reused panel keeps CreateNewGameWithContact as its only
    /// listener.
    /// </summary>
    void ShowContactPanel()
    {
        if (contactToShow != null)
        {
            PlayerInfo contactPlayerInfo = new PlayerInfo(contactToShow.name, contactToShow.phoneNo, "cna");

            FbFriendPanel fbFriendPanelScript = null;
            string key = contactToShow.phoneNo + ":" + contactToShow.name;
            if (refIdPanelRecommMap.ContainsKey(key))
            {
                fbFriendPanelScript = refIdPanelRecommMap[key].GetComponent<FbFriendPanel>();
                if (fbFriendPanelScript.panelType != FriendPanel.Type.ContactRecommended)
                    fbFriendPanelScript.reformPanel(FriendPanel.Type.ContactRecommended, contactPlayerInfo);
            }
            else
            {
                fbFriendPanelScript = Instantiate(FriendPanelPrefab, recommFriendsListContainer.transform).GetComponent<FbFriendPanel>();
                string subMessage = "contacts";

                fbFriendPanelScript.init(contactPlayerInfo, subMessage, FriendPanel.Type.ContactRecommended);
                fbFriendPanelScript.playerStatus.text = "From Contacts";
                fbFriendPanelScript.onlineImage.SetActive(false);
                fbFriendPanelScript.GetComponent<Button>().onClick.RemoveAllListeners();
                fbFriendPanelScript.GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithContact());
                refIdPanelRecommMap.Add(key, fbFriendPanelScript.gameObject);
            }

            fbFriendPanelScript.gameObject.SetActive(true);
            // Puts the contact panel at index 3 when its parent has at least 4 children, otherwise
            // at the end; with 7 children, it becomes the fourth.
            if (fbFriendPanelScript.transform.parent.childCount >= 4)
                fbFriendPanelScript.transform.SetSiblingIndex(3);
            else
                fbFriendPanelScript.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Checks the internet connection first, then the contacts popup, and only then hides this
    /// screen and starts a random game. Either early exit leaves the screen showing.
    /// </summary>
    public void RandomGameClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("main", "footer", "friends", "random_opponent", "", "", "", "", "");

        if (UIController.instance.CheckForContactsPopup())
        {
            UIController.instance.ShowContactPopup();
            return;
        }

        Hide();
        UIController.instance.StartRandomGame("friend_screen", "create", false, false, "random_opponent", "friend_screen", false);
    }

    /// <summary>
    /// Destroys pooled panels that are still inactive after a populate and removes them from their
    /// map. Entries are first copied to a separate dictionary, because removing from a Dictionary
    /// inside its own foreach throws InvalidOperationException.
    /// </summary>
    public void DestroyExtraPanels()
    {
        Dictionary<string, GameObject> destroyList = new Dictionary<string, GameObject>();

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelActiveMap)
        {
            if (!pair.Value.activeSelf)
                destroyList.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, GameObject> pair in destroyList)
        {
            refIdPanelActiveMap.Remove(pair.Key);
            Destroy(pair.Value);
        }

        destroyList.Clear();

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelRecommMap)
        {
            if (!pair.Value.activeSelf)
                destroyList.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, GameObject> pair in destroyList)
        {
            refIdPanelRecommMap.Remove(pair.Key);
            Destroy(pair.Value);
        }
    }
    /// <summary>
    /// Destroys every pooled panel in both maps and clears the three player lists; refIdSet and
    /// playerNameSet are left for PostShow to clear.
    /// </summary>
    public void DestroyAllPanels()
    {
        Dictionary<string, GameObject> destroyList = new Dictionary<string, GameObject>();

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelActiveMap)
        {
            destroyList.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, GameObject> pair in destroyList)
        {
            refIdPanelActiveMap.Remove(pair.Key);
            Destroy(pair.Value);
        }

        destroyList.Clear();

        foreach (KeyValuePair<string, GameObject> pair in refIdPanelRecommMap)
        {
            destroyList.Add(pair.Key, pair.Value);
        }

        foreach (KeyValuePair<string, GameObject> pair in destroyList)
        {
            refIdPanelRecommMap.Remove(pair.Key);
            Destroy(pair.Value);
        }

        activePlayersList.Clear();
        recommendedPlayersList.Clear();
        mutualPlayerList.Clear();
    }

    /// <summary>
    /// Hides the native keyboard, then clears both the Unity text and the native edit box before
    /// the base hide runs.
    /// </summary>
    public override void Hide()
    {
        if (searchInputfield != null)
        {
            NativeEditBox nativeF = searchInputfield.GetComponent<NativeEditBox>();
            if (nativeF != null)
                nativeF.HideKeyboard();
            searchInputfield.text = "";
            searchInputfield.GetComponent<NativeEditBox>().ClearText();
        }

        base.Hide();
    }

    /// <summary>
    /// Hides the keyboard and checks the internet connection before logging the tap and starting
    /// the Facebook login.
    /// </summary>
    public void FbConnectButtonClicked()
    {
        SoundController.data.playTap();
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Track.TrackCounter("main", "footer", "friends", "fb_connect", "", "", "", "", "");
        FaceBookInitializer.instance.Login();
    }

    public void updateOpponentOnlineStatus()
    {
        foreach (GameObject panel in friendPanels)
        {
            panel.GetComponent<FbFriendPanel>().checkAndShowOnline();
        }
    }

    public void ShowAllFriends()
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "friends", "all_friends", "", "", "", "", "");
        PSScreenManager.ShowScreen<AllFriendsScreen>();
    }

    /// <summary>
    /// Returns without a message when the text is empty or starts with numbers according to
    /// Util.stringStartsWithNumbers. Otherwise it sends the search, shows the loading screen, and
    /// schedules CheckForSearchResponse for 4 seconds later; Invoke finds that method by its name
    /// string.
    /// </summary>
    public void SearchUsername()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        searchedName = searchInputfield.text;
        if (String.IsNullOrEmpty(searchedName) || Util.stringStartsWithNumbers(searchedName))
            return;
        // The handler is removed before it is added, so only one copy is subscribed at a time.
        onsuccessfullUsernameFetch -= ShowUserNameScreen;
        onsuccessfullUsernameFetch += ShowUserNameScreen;
        backButton.SetActive(true);
        Debug.Log("Searched Username is : " + searchedName);

        Game.SearchByUsername(searchedName);

        //Show Loading Screen
        UIController.instance.loadingIconScreen.SetActive(true);
        UIController.instance.loadingText.text = "Searching";
        waitingForSearchResponse = true;
        Invoke("CheckForSearchResponse", 4);
        Track.TrackCounter("dialog", "", "", "search_keyboard", "search", "friends", "", "", "");
    }
    /// <summary>
    /// Search result handler. Setting the static delegate to null drops every subscriber, not only
    /// this one, so no handler runs again until the next SearchUsername subscribes. Clearing
    /// waitingForSearchResponse makes the pending timeout do nothing. The friend list is then
    /// detached, and the results fill content with its anchored position reset to zero and
    /// scrolling turned off.
    /// </summary>
    void ShowUserNameScreen(Dictionary<string, object> usernameProfileMap)
    {
        onsuccessfullUsernameFetch = null;
        if (friendListPanel.activeSelf)
            HideFriendListPanel();
        waitingForSearchResponse = false;


        UIController.instance.loadingIconScreen.SetActive(false);

        UIController.instance.loadingText.text = string.Empty;


        UIController.instance.ShowUserNameScreen(content, usernameProfileMap);
        content.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;

        DisableScroll();
    }


    /// <summary>
    /// Reverses HideFriendListPanel: it reattaches the friend list as the last child of content,
    /// clears the search text and turns scrolling back on. PostShow calls it through the static
    /// hook on every build.
    /// </summary>
    public void ShowFriendListPanel()
    {
        friendListPanel.SetActive(true);
        friendListPanel.transform.SetParent(content, false);
        friendListPanel.transform.SetAsLastSibling();
        searchInputfield.text = "";
        EnableScroll();
    }

    private void DisableScroll()
    {
        scrollRect.enabled = false;
    }

    private void EnableScroll()
    {
        scrollRect.enabled = true;
    }

    /// <summary>
    /// SetParent(null) takes the friend list out of the scroll content, so the search results
    /// occupy it alone.
    /// </summary>
    public void HideFriendListPanel()
    {
        friendListPanel.SetActive(false);
        friendListPanel.transform.SetParent(null, false);
    }

    // Cross button of the Input Field
    public void InputFieldCloseButtonClicked()
    {
        UIController.instance.HideUserNameScreen();
        ResetSearchInputField();
        Track.TrackCounter("dialog", "", "", "search_results", "cancel", "friends", searchInputfield.text, "", "");
    }
    private void ResetSearchInputField()
    {
        searchInputfield.text = String.Empty;
        searchInputfield.GetComponent<NativeEditBox>().ClearText();
    }
    /// <summary>
    /// Shows the cross button only while the field has text.
    /// </summary>
    public void ToggleCrossButton()
    {
        string keyword = searchInputfield.text;
        if (string.IsNullOrEmpty(keyword))
        {
            crossButton.SetActive(false);
            return;
        }
        crossButton.SetActive(true);
    }

    /// <summary>
    /// Timeout for SearchUsername. If no result arrived within the 4 seconds, it shows an error and
    /// hides the loading screen if it is still up.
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

    #region NEW_MODIFICATIONS
    public void ContactButtonClicked()
    {
        SoundController.data.playTap();
        UIController.instance.ContactBookOptionClicked("friends");
    }

    /// <summary>
    /// Opens search with an empty field and shows the back button.
    /// </summary>
    public void SearchButtonV2Clicked()
    {
        SoundController.data.playTap();
        searchInputfield.text = "";
        ToggleSearchBarV2(true);
        backButton.SetActive(true);
    }


    private void ToggleSearchBarV2(bool state = false)
    {
    }
    /// <summary>
    /// Receives OnShowProfileStatsEvent. It needs an internet connection and a cached profile for
    /// refId, and returns silently when there is no profile. The popup receives the caller's play
    /// function and panel type, together with the CREATE button state.
    /// </summary>
    public void ShowProfileStats(string refId, string oppName, UnityAction playFunction = null, FriendPanel.Type friendPanelType = FriendPanel.Type.None)
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        ProfileData profile = ProfileManager.GetProfileData(refId);
        if (profile == null)
            return;
        ProfileCard popUp = PSScreenManager.ShowPopup<ProfileCard>(false);
        popUp.Show(profile, "friend_screen", 0, playFunction, oppName, ProfileScreenV2.BottomButtonState.CREATE, friendPanelType);
    }

    /// <summary>
    /// Reads contactToShow when tapped, so it uses the current contact rather than the one present
    /// when the panel was built.
    /// </summary>
    void CreateNewGameWithContact()
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        UIController.instance.CreateNewGameWithContact(contactToShow, "recommended", "friend_screen", "contacts");
    }

    /// <summary>
    /// Stores the flag even when no panel exists, so ShowMessageCenterPanel can apply it later.
    /// </summary>
    public void ShowOrHideMsgCenterPanelNotifDot(bool show)
    {
        showMessageCenterNotifDot = show;
        if (messageCenterPanel != null)
            messageCenterPanel.transform.GetChild(0).GetChild(0).gameObject.SetActive(show);
    }


    /// <summary>
    /// Shares the dynamic link text, followed by the link stored in PlayerPrefs under
    /// CONSTANT_DYNAMIC_LINK.
    /// </summary>
    public void MysteryBoxInvite()
    {
        Track.TrackCounter("main", "footer", "friends", "invite", "", "", "", "", "");
        Util.OpenNativeShareDialog(Strings.DYNAMIC_LINK_TEXT + " " + PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"), "fb_friends");
        return;
    }

    /// <summary>
    /// Destroys the native text view behind the search field and disables the component; PostShow
    /// and OnDisable both call it.
    /// </summary>
    public void DestroyNativeInputfield()
    {
        searchInputfield.GetComponent<NativeEditBox>().DestroyNative();
        searchInputfield.GetComponent<NativeEditBox>().enabled = false;
    }

    #endregion
    /// <summary>
    /// Open popups are handled first, then the base screen handling when the friend list is
    /// showing. Otherwise search results are on screen, so the back button closes them and clears
    /// the field instead of leaving the screen.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        if (Popups != null && Popups.Count > 0)
        {
            base.HardwareBackButtonPressed();
            return;
        }

        if (friendListPanel.activeSelf)
        {
            base.HardwareBackButtonPressed();
            return;
        }

        InputFieldCloseButtonClicked();
    }
}
