/*
 * Builds and maintains a friends screen that lists online and recently active friends, mutual
 * friends, recommended players and invites, and one phone contact, and it routes taps to profile
 * cards, new games, username search and sharing. Each time the object is enabled, OnEnable calls
 * PostShow, which clears the shared sets refIdSet and playerNameSet. It then rebuilds the player
 * lists in a fixed order, so that each later section skips anyone an earlier section already
 * claimed, and PopulateFriendScreeen turns those lists into panels. Panels are cached by key in
 * two dictionaries: they are hidden on disable, shown again if the person is still listed, and
 * destroyed otherwise. Recommended and mutual lists persist through Save and Load, and they are
 * rebuilt from scratch only when their stored timestamp passes the one-day sync check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Fabric.Answers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FriendsScreenV2 : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the most recently awakened instance, so other code can reach this screen
    /// statically.
    /// </summary>
    public static FriendsScreenV2 instance;
    /// <summary>
    /// Static, so it is shared by every instance. Back reads it to pick the next screen: 4 selects
    /// the create-game screen, and any other value, including the initial -1, selects the
    /// multiple-game screen.
    /// </summary>
    static int lastScreen = -1;

    private GameObject screen;

    private List<GameObject> friendPanels;
    private List<Friend2> onlinePlayersList;
    private List<Friend2> activePlayersList;
    /// <summary>
    /// Keys already placed on screen during one PostShow pass. App users are stored by RefId, while
    /// invitable non-app users and the contact are stored by Name. The list builders consult it so
    /// that a person is not added to a second section.
    /// </summary>
    private HashSet<string> refIdSet;
    /// <summary>
    /// Display names already placed during the same pass. An entry whose name is already here is
    /// skipped even when its key differs.
    /// </summary>
    private HashSet<string> playerNameSet;
    /// <summary>
    /// Returns the live set itself rather than a copy, so callers see everything later passes add
    /// or clear.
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

    /// <summary>
    /// Text of the last search submitted through SearchUsername. OnDisable resets it to empty.
    /// </summary>
    public string SearchedName
    {
        get
        {
            return searchedName;
        }
    }

    /// <summary>
    /// Panels of the online and active sections, keyed by RefId. One panel is reused when a friend
    /// moves between online and active, with reformPanel switching its type.
    /// </summary>
    private Dictionary<string, GameObject> refIdPanelActiveMap;
    /// <summary>
    /// Cards of the recommendation section, keyed by RefId for app users, by Name for non-app
    /// invites and by phone number plus ":" plus name for the contact. All three kinds share this
    /// one dictionary.
    /// </summary>
    private Dictionary<string, GameObject> refIdPanelRecommMap;

    [Header("PUBLIC_GAMEOBJECT_REFERENCES")]
    [Space(20)]
    public GameObject activeFriendsHeader;

    public GameObject recommHeader;
    public GameObject recommSection;
    public GameObject randomPanel;
    public GameObject emptyPanel;
    public GameObject backButton;
    public InputField searchInputfield;
    public GameObject searchIconV2;
    public GameObject searchIconSmallV2;
    public GameObject searchBarV2;
    public GameObject activeFriendsListContainer;
    public GameObject recommFriendsListContainer;
    public GameObject messageCenterPanel;
    public Transform content;
    public GameObject friendListPanel;
    public ScrollRect scrollRect;
    public GameObject crossButton;
    public GameObject invitePanel;
    public GameObject fbConnectPanel;

    [Header("PREFAB REFERENCES")]
    [Space(20)]
    private GameObject friendPanelPrefab;

    private GameObject bestMatchPanelPrefab;
    /// <summary>
    /// Loaded from the "screenv2bundle" asset bundle on first access and cached after that. Unity's
    /// overloaded null check also treats a destroyed object as null, so a destroyed prefab is
    /// loaded again.
    /// </summary>
    public GameObject FriendPanelPrefab
    {
        get
        {
            if (friendPanelPrefab == null)
            {
                friendPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(friendPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "FriendPanelV2", "screenv2bundle");
            }

            return friendPanelPrefab;
        }
    }

    /// <summary>
    /// Same lazy-load pattern as FriendPanelPrefab. Used for the mutual, recommended and contact
    /// cards.
    /// </summary>
    public GameObject BestMatchPanelPrefab
    {
        get
        {
            if (bestMatchPanelPrefab == null)
            {
                bestMatchPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(bestMatchPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BestMatchPanelPotraitV2", "screenv2bundle");
            }

            return bestMatchPanelPrefab;
        }
    }

    private GameObject messageCenterPanelPrefab;
    /// <summary>
    /// Lazily loaded like the other prefabs. ShowMessageCenterPanel instantiates it only while
    /// messageCenterPanel holds no live instance.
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
    /// File written by Save and read by Load. It holds only the recommended and mutual lists, their
    /// rebuild timestamps and the invite offset, not the online or active lists.
    /// </summary>
    private const string FILENAME = "fbfriendlist.dat";

    /// <summary>
    /// Timestamp from Util.GetCurrentTimestamp of the last full mutual rebuild. It stays -1 until a
    /// rebuild or Load sets it.
    /// </summary>
    private long lastMutualPopulate = -1;
    private List<Friend2> recommendedPlayersList;
    private List<MutualFriend> mutualPlayerList;
    /// <summary>
    /// Highest-priority phone contact chosen by SetContactToShow, or null when ContactManager
    /// returns none.
    /// </summary>
    private Contact contactToShow;

    /// <summary>
    /// Allocates every collection before OnEnable can run PostShow, and raises the loading overlay.
    /// PostShow sees the overlay active and delays the first population by one second, and
    /// PopulateFriendScreeen lowers the overlay at its end.
    /// </summary>
    private void Awake()
    {
        instance = this;
        screen = gameObject;
        friendPanels = new List<GameObject>();
        refIdSet = new HashSet<string>();
        playerNameSet = new HashSet<string>();
        activePlayersList = new List<Friend2>();
        onlinePlayersList = new List<Friend2>();
        recommendedPlayersList = new List<Friend2>();
        mutualPlayerList = new List<MutualFriend>();
        refIdPanelActiveMap = new Dictionary<string, GameObject>();
        refIdPanelRecommMap = new Dictionary<string, GameObject>();

        UIController.instance.loadingIconScreen.SetActive(true);
        UIController.instance.loadingText.text = "Fetching your friends";
    }

    /// <summary>
    /// Set when a rebuild changes the recommended or mutual list. Save does nothing while it is
    /// false and clears it after writing.
    /// </summary>
    private bool dirtyBit = false;
    private long lastRecommendPopulate = 0; //same timestamp for recommended list
    /// <summary>
    /// Index into Friends.invitableFriends where the next invite scan starts; -1 means no full
    /// rebuild has happened yet. Each full rebuild moves it forward by 4. Example: with 10
    /// invitable friends the scans start at 0, 4, 8, then 12 % 10 = 2.
    /// </summary>
    private int lastInvitableStart = -1;

    /// <summary>
    /// Persists the recommended and mutual picks together with their timestamps and the invite
    /// offset. After Load restores them, the same picks stay on screen until the sync check next
    /// allows a rebuild.
    /// </summary>
    public void Save()
    {
        if ( !dirtyBit )
        {
            return;
        }

        Dictionary<string, object> map = new Dictionary<string, object>();
        map.Add("rList", Friend2.serialize_str(recommendedPlayersList));
        map.Add("rListTime", lastRecommendPopulate);
        map.Add("lInvitableStart", lastInvitableStart);

        map.Add("mList", MutualFriend.SerializeToStringList(mutualPlayerList));
        map.Add("mListTime", lastMutualPopulate);
        Util.WriteToFile(FILENAME, map);

        dirtyBit = false;
    }

    /// <summary>
    /// Restores what Save wrote. A read error is logged and leaves the in-memory values unchanged.
    /// rList, rListTime and lInvitableStart are read without a key check and cast to exact types,
    /// so a saved map must contain them as written by Save. mList and mListTime are optional, and
    /// when absent the current values are kept.
    /// </summary>
    public void Load()
    {
        object data = null;

        try
        {
            data = Util.LoadFromFile(FILENAME);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        if (data != null)
        {
            Dictionary<string, object> map = (Dictionary<string, object>)data;
            recommendedPlayersList = Friend2.deSerialise((List<string>)map["rList"]);
            lastRecommendPopulate = (long)map["rListTime"];
            lastInvitableStart = (int)map["lInvitableStart"];

            if (map.ContainsKey("mList"))
            {
                mutualPlayerList = MutualFriend.DeserializeToMutualFriendList(
                                                        (List<string>)map["mList"]
                                                        );
            }

            if (map.ContainsKey("mListTime"))
            {
                lastMutualPopulate = (long)map["mListTime"];
            }
        }
    }

    /// <summary>
    /// Only activates the object. The rebuild itself happens in OnEnable through PostShow.
    /// </summary>
    public void Show()
    {
        screen.SetActive(true);
    }

    /// <summary>
    /// Routes native edit box submits to SearchUsername, clears the friends tab notification dot,
    /// and then rebuilds the screen through PostShow. The ad call receives the screen object first
    /// through AdNetwork.curActiveScreen.
    /// </summary>
    void OnEnable()
    {
        AdNetwork.curActiveScreen = screen;
        AdNetwork.instance.CheckAndShowBannerAd(7, false);
        NativeEditBox.OnSubmit = null; //remove all the Native edit boxes related subscriptions
        NativeEditBox.OnSubmit += SearchUsername;
        BottomButtonPanel.ShowOrHideFriendsTabNotifDot(false);

        PostShow();
    }

    /// <summary>
    /// Hides every cached panel without destroying it. The next PopulateFriendScreeen shows again
    /// those still listed, and DestroyExtraPanels removes the rest. It also empties the search
    /// text, hides the search bar and hides the clear button.
    /// </summary>
    void OnDisable()
    {
        foreach (KeyValuePair<string, GameObject> entry in refIdPanelActiveMap)
        {
            entry.Value.SetActive(false);
        }
        foreach (KeyValuePair<string, GameObject> entry in refIdPanelRecommMap)
        {
            entry.Value.SetActive(false);
        }

        NativeEditBox.OnSubmit -= null;

        searchedName = string.Empty;
        searchInputfield.text = "";
        ToggleSearchBarV2();
        crossButton.SetActive(false); //clear the cross-button on P2FriendScreen disable
    }

    /// <summary>
    /// Shows the back button only while the bottom panel is hidden.
    /// </summary>
    public void ToggleBackButton()
    {
        if (UIController.instance.BottomPanel.activeSelf == true)
        {
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    /// <summary>
    /// Closes any username result screen, quest description or profile card open over this screen,
    /// then hides the back button and deactivates the screen. Each popup is checked for existence
    /// before its state is read.
    /// </summary>
    public void Hide()
    {
        if (UIController.instance.UserNamePanel != null &&
            UIController.instance.UserNamePanel.activeSelf)
        {
            UIController.instance.HideUserNameScreen();
        }

        if (QuestDescription.instance != null &&
            QuestDescription.instance.gameObject.activeSelf)
        {
            QuestDescription.instance.DismissQuestDescPopup();
        }

        if (ProfileCard.uiControllerInstance != null && ProfileCard.uiControllerCard.activeSelf)
        {
            ProfileCard.uiControllerInstance.Hide();
        }
        backButton.SetActive(false);
        screen.SetActive(false);
    }

    /// <summary>
    /// Clearing both sets first is required, because every list builder skips keys already in them
    /// and stale entries from an earlier show would hide friends. While the loading overlay is up,
    /// population waits one second through Invoke. Invoke finds the method by its string name, so
    /// renaming PopulateFriendScreeen breaks that delayed path.
    /// </summary>
    public void PostShow()
    {
        refIdSet.Clear();
        playerNameSet.Clear();
        CreatePlayersList();
        if (UIController.instance.loadingIconScreen.activeSelf)
        {
            Invoke("PopulateFriendScreeen", 1f);
        }
        else
        {
            PopulateFriendScreeen();
        }
        ToggleBackButton();

        Track.TrackCounter("main", "footer", "friends", "view", "", "", "", "", "");
    }

    /// <summary>
    /// The order is what makes each person appear in only one section: online and active friends
    /// claim keys first, then recommendations, then mutual friends, then the contact. The loops
    /// after each builder make sure every kept recommended and mutual RefId is in refIdSet before
    /// the next step runs.
    /// </summary>
    private void CreatePlayersList()
    {
        CreateOnlineAndActivePlayerList();
        CraeteOrUpdateRecommendedList();
        foreach (Friend2 obj in recommendedPlayersList)
        {
            if (!refIdSet.Contains(obj.RefId))
            {
                refIdSet.Add(obj.RefId);
            }
        }

        CreateOrUpdateMutualList();
        foreach (MutualFriend mf in mutualPlayerList)
        {
            if (!refIdSet.Contains(mf.RefId))
            {
                refIdSet.Add(mf.RefId);
            }
        }
        SetContactToShow();
    }

    /// <summary>
    /// Fills the online and active lists from two sources: every playing friend, then up to five
    /// in-game friends who synced within seven days. Friends with empty names, blocked surfacing or
    /// keys already in refIdSet are skipped, and profileData.isOnline() decides which of the two
    /// lists each one joins.
    /// </summary>
    private void CreateOnlineAndActivePlayerList()
    {
        onlinePlayersList.Clear();
        activePlayersList.Clear();

        //from playing friends
        ProfileData profileData;
        foreach (Friend2 friend2 in Friends.playingFriends)
        {
            // A friend with no stored profile gets a new ProfileData for its RefId, and that
            // object then decides online versus active.
            profileData = ProfileManager.GetProfileData(friend2.RefId) ?? new ProfileData(friend2.RefId);
            if (refIdSet.Contains(friend2.RefId) || 
                friend2.Name == "" ||
                Game.BlockUserSurfacing(friend2.RefId)) //don't have name or is already added or has profanity in name
            {
                continue;
            }

            if (profileData.isOnline())
            {
                if(!onlinePlayersList.Contains(friend2))
                {
                    onlinePlayersList.Add(friend2);
                    refIdSet.Add(friend2.RefId);
                    playerNameSet.Add(friend2.Name);
                }
            }
            else
            {
                if(!activePlayersList.Contains(friend2))
                {
                    activePlayersList.Add(friend2);
                    refIdSet.Add(friend2.RefId);
                    playerNameSet.Add(friend2.Name);
                }
            }
        }

        //from inGameFriends
        int count = 0;
        // The keys are copied into a list so they can be shuffled without touching the dictionary,
        // which gives each show a different sample of in-game friends.
        List<string> inGameFriendKeys = new List<string>(Friends.inGameFriends.Keys);
        Util.Shuffle(inGameFriendKeys); //improves search result
        foreach (string key in inGameFriendKeys)
        {
            Friend2 friend2 = null;
            Friends.inGameFriends.TryGetValue(key, out friend2);

            ProfileData profile = ProfileManager.GetProfileData(friend2.RefId) ?? new ProfileData(friend2.RefId);
            // 7 * 24 * 3600 = 604800 seconds. A friend whose LastSync is older than that is
            // skipped and does not count toward the limit of five.
            if (Util.GetCurrentTimestamp() - profile.LastSync > 7 * 24 * 3600)
            { //if not played in past 7 days
                continue;
            }

            // Unlike playing friends, in-game friends are also skipped when their RefId is in
            // openGameRidMap.
            if (refIdSet.Contains(friend2.RefId) ||
                friend2.Name == "" ||
                UIController.instance.openGameRidMap.Contains(friend2.RefId) ||
                Game.BlockUserSurfacing(friend2.RefId)) //if already added, or has profanity
            {
                continue;
            }
            
            if (profile.isOnline())
            {
                if(!onlinePlayersList.Contains(friend2))
                {
                    onlinePlayersList.Add(friend2);
                    refIdSet.Add(friend2.RefId);
                    playerNameSet.Add(friend2.Name);
                }
            }
            else
            {
                if(!activePlayersList.Contains(friend2))
                {
                    activePlayersList.Add(friend2);
                    refIdSet.Add(friend2.RefId);
                    playerNameSet.Add(friend2.Name);
                }
            }

            // count grows only for friends actually added, so breaking once it passes 4 caps the
            // in-game additions at five, however many friends were skipped before them.
            count++;
            if (count > 4)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Aims for four non-app invite entries (none when Experiments.NonAppUserInvite is 0) and four
    /// app users. When the sync check passes, the saved list is discarded and the invite offset
    /// advances. Otherwise the saved list is kept, conflicting entries are dropped, and only the
    /// freed slots are filled. The result is ordered as kept invites, new invites, kept app users,
    /// new suggested users, then new server players.
    /// </summary>
    private void CraeteOrUpdateRecommendedList()
    {
        int idx = 0;
        int cnt = 0;
        int nonFbCount = 0;
        int neededCnt = 4;
        int neededNonFbCnt = 4;
        List<Friend2> friendRemovalList = new List<Friend2>();

        if(Experiments.NonAppUserInvite == 0)
        { //this is variable will only be 0 for control, where we need not show any invites
            neededNonFbCnt = 0;
        }
        // 86400 seconds is one day. After a full rebuild the kept list is empty, so both needed
        // counts stay at four.
        if (Util.passesBasicSyncChecks(
                                    lastRecommendPopulate,
                                    86400L
                                    ))
        {
            recommendedPlayersList.Clear();
            lastRecommendPopulate = Util.GetCurrentTimestamp();
            if(lastInvitableStart == -1)
            {
                lastInvitableStart = 0;
            }
            else
            {
                lastInvitableStart += 4; //always need to show a fresh list
            }
        }
        else
        {
            //find users which are already in grid and remove them
            foreach (Friend2 friend2 in recommendedPlayersList)
            {
                bool needToDestroy = false;
                // Non-app entries carry an empty RefId, so they are matched by Name against
                // openGameRidMap.
                if ("".Equals(friend2.RefId))
                { //for non app user
                    if(UIController.instance.openGameRidMap.Contains(friend2.Name))
                    {
                        needToDestroy = true;
                    }
                }

                if (UIController.instance.openGameRidMap.Contains(friend2.Name) ||
                    Game.BlockUserSurfacing(friend2.RefId))
                { //if user already has an open game with player or the RefId contains a profanity
                    needToDestroy = true;
                }
                else
                {
                    if(UIController.instance.openGameRidMap.Contains(friend2.RefId) ||
                        refIdSet.Contains(friend2.RefId))
                    {
                        needToDestroy = true;
                    }
                }
                
                if(needToDestroy)
                {
                    friendRemovalList.Add(friend2);
                }
            }
            // Removal happens in a second loop because a List cannot be modified while foreach is
            // enumerating it.
            foreach (Friend2 obj in friendRemovalList)
            { //remove all the users from recomm who already have open games
                recommendedPlayersList.Remove(obj);
            }

            //recalculate the left over spaces
            foreach (Friend2 obj in recommendedPlayersList)
            {
                // Each kept entry fills one slot of its kind. Example: keeping two app users and
                // one invite leaves neededCnt = 2 and neededNonFbCnt = 3. Kept invites have no
                // RefId, so their Name goes into refIdSet instead.
                if (obj.RefId != "")
                {
                    neededCnt--;
                    refIdSet.Add(obj.RefId);
                }
                else
                {
                    neededNonFbCnt--;
                    refIdSet.Add(obj.Name); //to avoid duplicate invites
                }
            }
        }

        //priority to non fb users in first spot
        List<Friend2> recomm = new List<Friend2>();
        foreach (Friend2 f in recommendedPlayersList)
        { //priority to existing non app users
            if (f.RefId == "")
            {
                recomm.Add(f);
            }
        }
        // Remembered so that dirtyBit is set only when the invite scan actually adds someone.
        int currSize = recomm.Count;

        if (neededNonFbCnt > 0)
        {
            // Starting from the rotating offset shows a different invite window after each
            // rebuild, and the modulo keeps the index in range. With an empty invitable list the
            // index is 0 and the loop below never runs.
            idx = Friends.invitableFriends.Count > 0 ? lastInvitableStart % Friends.invitableFriends.Count : 0;
            cnt = 0;
            // cnt bounds the scan to one full pass over the list, so the loop ends even when too
            // few candidates qualify. idx wraps to 0 at the end of the list.
            while (cnt < Friends.invitableFriends.Count && neededNonFbCnt > 0)
            {
                Friend2 nonFbFriend = Friends.invitableFriends[idx];
                if (UIController.instance.openGameRidMap.Contains(nonFbFriend.Name) ||
                    refIdSet.Contains(nonFbFriend.Name) ||
                    playerNameSet.Contains(nonFbFriend.Name))
                { //if user already open game with player
                    cnt++;
                    idx++;
                    if (idx == Friends.invitableFriends.Count)
                    {
                        idx = 0;
                    }
                    continue;
                }

                // Invitable friends are tracked by Name in both sets because they have no RefId.
                refIdSet.Add(nonFbFriend.Name);
                playerNameSet.Add(nonFbFriend.Name);

                // Backslashes are removed from Url; for example, a stored "a\/b" becomes "a/b".
                if (nonFbFriend.Url.IndexOf("\\") != -1)
                {
                    nonFbFriend.Url = nonFbFriend.Url.Replace("\\", "");
                }
                recomm.Add(nonFbFriend);

                neededNonFbCnt--;
                cnt++;
                idx++;
                if (idx == Friends.invitableFriends.Count)
                {
                    idx = 0;
                }
            }
            if (recomm.Count != currSize)
            {
                dirtyBit = true;
            }
        }
        foreach (Friend2 f in recommendedPlayersList)
        { //priority to existing non app users
            if (f.RefId != "")
            {
                recomm.Add(f);
            }
        }
        currSize = recomm.Count;
        // Suggested users are scanned from a random starting index with wraparound and at most one
        // pass. Each accepted one is stored as the dummy Friend2 that FriendListInfo builds from
        // its name, FbId and RefId.
        if (neededCnt > 0)
        {
            //getting psSuggestedFriends from own store
            idx = Util.getRandomIntInRange(0, Friends.psSuggestedFriends.Count);
            cnt = 0;
            while (cnt < Friends.psSuggestedFriends.Count && neededCnt > 0)
            {
                Friend2 psFriend2 = Friends.psSuggestedFriends[idx];
                // Skips the local user, anyone already placed by RefId or name, empty names,
                // players with an open game and users blocked from surfacing.
                if (psFriend2.RefId == User.RefId ||
                    refIdSet.Contains(psFriend2.RefId) ||
                    psFriend2.Name == "" ||
                    playerNameSet.Contains(psFriend2.Name) ||
                    UIController.instance.openGameRidMap.Contains(psFriend2.RefId) ||
                    Game.BlockUserSurfacing(psFriend2.RefId))
                { //if user already has open game
                    //skip
                }
                else
                {
                    neededCnt--;
                    refIdSet.Add(psFriend2.RefId);
                    playerNameSet.Add(psFriend2.Name);
                    recomm.Add(
                            new Library.FriendListInfo(Friends.psSuggestedFriends[idx].Name,
                                Friends.psSuggestedFriends[idx].FbId,
                                Friends.psSuggestedFriends[idx].RefId).GetDummyFriend()
                            );
                }
                idx++;
                cnt++;
                if (idx == Friends.psSuggestedFriends.Count)
                {
                    idx = 0;
                }
            }

            if (recomm.Count != currSize)
            {
                dirtyBit = true;
            }
        }

        //get data from online lanlelix players
        if (neededCnt > 0)
        {
            // Server players are tried only if suggested users left slots open. Each JSON entry
            // supplies "r" as the RefId, "n" as the name and "fb" in the FbId position. RefIds
            // containing "%BOT%" are skipped along with the same checks used for suggested users.
            idx = Util.getRandomIntInRange(0, UIController.instance.randomPlayersFromServer.Count);
            cnt = 0;
            List<JSONObject> onlineLanleLixPlayers = UIController.instance.randomPlayersFromServer.list;
            while (cnt < onlineLanleLixPlayers.Count && neededCnt > 0)
            { //server players
                string refId = onlineLanleLixPlayers[idx].GetField("r").str;
                if (refId == User.RefId ||
                    refIdSet.Contains(refId) ||
                    playerNameSet.Contains(onlineLanleLixPlayers[idx].GetField("n").str) ||
                    onlineLanleLixPlayers[idx].GetField("n").str == "" ||
                    UIController.instance.openGameRidMap.Contains(refId) ||
                    refId.Contains("%BOT%") ||
                    Game.BlockUserSurfacing(refId))
                { //if user already has open game
                    //skip
                }
                else
                {
                    neededCnt--;
                    refIdSet.Add(refId);
                    playerNameSet.Add(
                        onlineLanleLixPlayers[idx].GetField("n").str);
                    recomm.Add(
                        new Library.FriendListInfo(
                            onlineLanleLixPlayers[idx].GetField("n").str,
                            onlineLanleLixPlayers[idx].GetField("fb").str,
                            onlineLanleLixPlayers[idx].GetField("r").str).GetDummyFriend()
                        );
                }
                idx++;
                cnt++;
                if (idx == UIController.instance.randomPlayersFromServer.Count)
                { //restart
                    idx = 0;
                }
            }

            if (recomm.Count != currSize)
            {
                dirtyBit = true;
            }
        }

        // Assigning the rebuilt list to the field is what applies both the removals and the new
        // order.
        recommendedPlayersList = recomm;
    }

    /// <summary>
    /// Keeps up to four mutual friends, using the same keep-or-rebuild rule and one-day window as
    /// recommendations. Candidates come from Friends.psMutualFriends, starting at a random index,
    /// wrapping, and making at most one pass. Every loop iteration sets dirtyBit, whether or not
    /// the candidate is accepted, so Save writes whenever the loop ran.
    /// </summary>
    private void CreateOrUpdateMutualList()
    {
        int idx = Util.getRandomIntInRange(0, Friends.psMutualFriends.Count);
        int cnt = 0;
        int neededCnt = 4;
        if (Util.passesBasicSyncChecks(
                                    lastMutualPopulate,
                                    86400L
                                    ))
        {
            mutualPlayerList.Clear();
            lastMutualPopulate = Util.GetCurrentTimestamp();
        }
        else
        {
            //find users which are already in grid and remove them
            List<MutualFriend> friendRemovalList = new List<MutualFriend>();
            foreach (MutualFriend mf in mutualPlayerList)
            {
                if (UIController.instance.openGameRidMap.Contains(mf.RefId) ||
                    Game.BlockUserSurfacing(mf.RefId))
                {
                    friendRemovalList.Add(mf);
                }
            }
            foreach (MutualFriend obj in friendRemovalList)
            {
                mutualPlayerList.Remove(obj);
            }

            //recalculate the left over spaces
            foreach (MutualFriend obj in mutualPlayerList)
            {
                // Only kept entries with a non-empty RefId count as filled slots.
                if (obj.RefId != "")
                {
                    neededCnt--;
                }
            }
        }

        while (cnt < Friends.psMutualFriends.Count && neededCnt > 0)
        {
            //first, we have mutual friends
            MutualFriend musFriend = Friends.psMutualFriends[idx];
            ProfileData profileData = ProfileManager.GetProfileData(musFriend.RefId) ?? new ProfileData(musFriend.RefId);
            // Read before the filter below, where a count above 2 rejects the candidate.
            int nonPlayingLatestOpenGames = profileData.NonPlayingOpenGames;
            
            if (musFriend.RefId == User.RefId ||
                refIdSet.Contains(musFriend.RefId) ||
                musFriend.Name == "" ||
                UIController.instance.openGameRidMap.Contains(musFriend.RefId) ||
                playerNameSet.Contains(musFriend.Name) ||
                !Util.hasPlayedInLastXDays(musFriend.RefId, 7) ||
                musFriend.RefId == User.RefId ||
                musFriend.Name == "" ||
                musFriend.Name.StartsWith("ww_") ||
                nonPlayingLatestOpenGames > 2 ||
                Game.BlockUserSurfacing(musFriend.RefId))
            {
                //don't show if offline
                //don't show if no name or already added or
                //am mutual friends in last 7 days
                //don't show bots
                //don't show too many open games
            }
            else
            {
                neededCnt--;
                refIdSet.Add(musFriend.RefId);
                playerNameSet.Add(musFriend.Name);
                mutualPlayerList.Add(new Library.FriendListInfo(Friends.psMutualFriends[idx].Name,
                        Friends.psMutualFriends[idx].FbId,
                        Friends.psMutualFriends[idx].RefId).GetMutualObj());
            }
            idx++;
            cnt++;
            if (idx == Friends.psMutualFriends.Count)
            {
                idx = 0;
            }
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Asks ContactManager for one priority contact. Its name is recorded in both sets like any
    /// other placed entry.
    /// </summary>
    private void SetContactToShow()
    {
        List<Contact> priorityContacts = ContactManager.instance.GetPriorityContacts(1);
        if (priorityContacts.Count == 0)
        {
            contactToShow = null;
        }
        else
        {
            contactToShow = priorityContacts[0];
            refIdSet.Add(contactToShow.name);
            playerNameSet.Add(contactToShow.name);
        }
    }

    /// <summary>
    /// Within each container, SetAsLastSibling calls run in the order the Show methods are called,
    /// which fixes the display order. The random and empty panels are moved last.
    /// DestroyExtraPanels must run after every Show method, because it destroys each cached panel
    /// they left inactive.
    /// </summary>
    private void PopulateFriendScreeen()
    {
        if (Util.IsFbLoggedIn())
        {
            fbConnectPanel.SetActive(false);
        }
        else
        {
            fbConnectPanel.SetActive(true);
        }

        //message center
        if (PowerupManager.CheckIfAlliancePowerupUnlocked() && Game.HasSeenFTUE("powall"))
        {
            // Reached only when the alliance powerup is unlocked and Game.HasSeenFTUE("powall") is
            // true.
            ShowMessageCenterPanel();
        }
        else
        {
            if(messageCenterPanel != null && messageCenterPanel.activeSelf)
            {
                // Destroying the instance makes the field compare equal to null under Unity's
                // check, so a later ShowMessageCenterPanel creates a fresh one.
                Destroy(messageCenterPanel);
            }
        }

        activeFriendsHeader.SetActive(false);
        ShowOnlineFriendsPanel();
        ShowActiveFriendsPanel();
        recommHeader.transform.SetAsLastSibling();
        recommSection.transform.SetAsLastSibling(); //override pos change by setting header's position
        ShowMutualFriendsPanel();
        ShowRecommendedPanel();
        ShowContactPanel();

        // Listeners are cleared before one is added, so repeated population leaves exactly one
        // InviteFriends handler.
        invitePanel.GetComponent<Button>().onClick.RemoveAllListeners();
        invitePanel.GetComponent<Button>().onClick.AddListener(() =>
                                            InviteFriends());
        randomPanel.transform.SetAsLastSibling();
        emptyPanel.transform.SetAsLastSibling();

        DestroyExtraPanels();
        UIController.instance.loadingIconScreen.SetActive(false);
    }

    /// <summary>
    /// Creates the panel once under the screen and only reactivates it on later calls. Child 2
    /// holds the button that opens the message center, and the first child of child 0 is the
    /// notification dot driven by showMessageCenterNotifDot. The y position is 165 while the bottom
    /// panel is visible and 0 otherwise.
    /// </summary>
    private void ShowMessageCenterPanel()
    {
        if(messageCenterPanel == null)
        {
            messageCenterPanel = Instantiate(MessageCenterPanelPrefab, screen.transform);
        }
        else
        {
            messageCenterPanel.SetActive(true);
        }
        Transform tf = messageCenterPanel.transform;
        tf.GetChild(2).GetComponent<Button>().onClick.RemoveAllListeners();
        tf.GetChild(2).GetComponent<Button>().onClick.AddListener(ShowMessageCenter);
        tf.localScale = new Vector3(1, 1, 1);
        
        if (UIController.instance.BottomPanel.activeSelf == true)
        {
            messageCenterPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(messageCenterPanel.GetComponent<RectTransform>().anchoredPosition.x, 165);
        }
        else
        {
            messageCenterPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(messageCenterPanel.GetComponent<RectTransform>().anchoredPosition.x, 0f);
        }
        
        if (showMessageCenterNotifDot)
        {
            tf.GetChild(0).GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            tf.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }

        tf.SetAsLastSibling();
    }

    void ShowMessageCenter()
    {        
        UIController.instance.ShowMessageCenter(Util.CurScreen, "friends");
    }

    /// <summary>
    /// Reuses the cached panel when the RefId already has one, and switches its type with
    /// reformPanel if it was last shown as active. init runs only on newly created panels, so
    /// friendType, which is "in_game_friend" for keys in Friends.inGameFriends and "fb_friend"
    /// otherwise, matters only for those.
    /// </summary>
    private void ShowOnlineFriendsPanel()
    {
        if (onlinePlayersList.Count > 0)
        {
            activeFriendsHeader.SetActive(true);
            activeFriendsHeader.transform.SetAsLastSibling();
            FbFriendPanel fbFriendPanel = null;
            bool instantiated;
            foreach (Friend2 friend in onlinePlayersList)
            {
                instantiated = false;
                if (refIdPanelActiveMap.ContainsKey(friend.RefId))
                {
                    fbFriendPanel = refIdPanelActiveMap[friend.RefId].GetComponent<FbFriendPanel>();
                    if (fbFriendPanel.panelType != FriendPanel.Type.Online)
                    {
                        fbFriendPanel.reformPanel(FriendPanel.Type.Online, friend);
                    }
                }
                else
                {
                    fbFriendPanel = Instantiate(FriendPanelPrefab, activeFriendsListContainer.transform).GetComponent<FbFriendPanel>();
                    instantiated = true;
                    refIdPanelActiveMap.Add(friend.RefId, fbFriendPanel.gameObject);
                }

                string friendType = "fb_friend";
                if (Friends.inGameFriends.ContainsKey(friend.RefId))
                {
                    friendType = "in_game_friend";
                }

                if (instantiated)
                {
                    fbFriendPanel.init(friend, friendType, FriendPanel.Type.Online);
                }
                fbFriendPanel.gameObject.SetActive(true);
                fbFriendPanel.partitionLine.SetActive(true);
                fbFriendPanel.transform.SetAsLastSibling();

            }
        }
    }

    /// <summary>
    /// Shows the section header if online friends did not already show it. Each friend's lastPlayed
    /// is refreshed from LastSync and the list is sorted newest first, so panels are placed in that
    /// order.
    /// </summary>
    private void ShowActiveFriendsPanel()
    {
        if (activePlayersList.Count > 0)
        {
            if(!activeFriendsHeader.activeSelf)
            {
                activeFriendsHeader.SetActive(true);
                activeFriendsHeader.transform.SetAsLastSibling();
            }

            ProfileData profileData;
            foreach(Friend2 friend in activePlayersList)
            {
                profileData = ProfileManager.GetProfileData(friend.RefId) ?? new ProfileData(friend.RefId);
                friend.lastPlayed = profileData.LastSync;
            }
            activePlayersList.Sort(compareToDecreasing);

            FbFriendPanel fbFriendPanel = null;
            bool instantiated;
            foreach (Friend2 friend in activePlayersList)
            {
                instantiated = false;
                if (refIdPanelActiveMap.ContainsKey(friend.RefId))
                {
                    fbFriendPanel = refIdPanelActiveMap[friend.RefId].GetComponent<FbFriendPanel>();
                    if (fbFriendPanel.panelType != FriendPanel.Type.Active)
                    {
                        fbFriendPanel.reformPanel(FriendPanel.Type.Active, friend);
                    }
                }
                else
                {
                    fbFriendPanel = Instantiate(FriendPanelPrefab, activeFriendsListContainer.transform).GetComponent<FbFriendPanel>();
                    instantiated = true;
                    refIdPanelActiveMap.Add(friend.RefId, fbFriendPanel.gameObject);
                }

                string friendType = "fb_friend";
                if (Friends.inGameFriends.ContainsKey(friend.RefId))
                {
                    friendType = "in_game_friend";
                }

                if (instantiated)
                {
                    fbFriendPanel.init(friend, friendType, FriendPanel.Type.Active);
                }
                fbFriendPanel.gameObject.SetActive(true);
                fbFriendPanel.partitionLine.SetActive(true);
                fbFriendPanel.transform.SetAsLastSibling();

            }
            // Hides the separator under the last panel. The list is non-empty in this branch, so
            // fbFriendPanel has been set.
            fbFriendPanel.partitionLine.SetActive(false);
        }
    }

    /// <summary>
    /// refId, name and fbId are declared inside the loop, so each click handler captures its own
    /// values. A click opens the profile card, whose play action starts a game tagged "mutual".
    /// Reused cards keep the handler and text from when they were created.
    /// </summary>
    private void ShowMutualFriendsPanel()
    {
        if (mutualPlayerList.Count > 0)
        {
            BestMatchPanel bmPanel = null;
            for (int i = 0; i < mutualPlayerList.Count; i++)
            {
                string refId = mutualPlayerList[i].RefId;
                string name = mutualPlayerList[i].Name;
                string fbId = mutualPlayerList[i].FbId;

                if (refIdPanelRecommMap.ContainsKey(refId))
                {
                    bmPanel = refIdPanelRecommMap[refId].GetComponent<BestMatchPanel>();
                }
                else
                {
                    bmPanel = Instantiate(BestMatchPanelPrefab, recommFriendsListContainer.transform).GetComponent<BestMatchPanel>();
                    bmPanel.Info = new Library.PlayerInfo(name, fbId, refId);
                    bmPanel.init(true);
                    bmPanel.subText.text = "Mutual friend";
                    MutualFriend mf = mutualPlayerList[i];
                    bmPanel.GetComponent<Button>().onClick.AddListener(() => ShowProfileStats(refId, name, () =>
                    UIController.instance.CreateNewGameWithFbFriend(new Library.PlayerInfo(name, fbId, refId), "mutual", "friend_screen")));
                    refIdPanelRecommMap.Add(refId, bmPanel.gameObject);
                }
                bmPanel.gameObject.SetActive(true);
                bmPanel.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Non-app entries have an empty RefId, so their Name becomes the dictionary key. A tap opens
    /// the profile card, whose play action starts a game with the Friend2 object tagged
    /// "recommended".
    /// </summary>
    private void ShowRecommendedPanel()
    {
        if (recommendedPlayersList.Count > 0)
        {
            BestMatchPanel bmPanel = null;
            for (int i = 0; i < recommendedPlayersList.Count; i++)
            {
                Friend2 obj = recommendedPlayersList[i];
                string refId = obj.RefId;
                if (refId == null || refId == "")
                {
                    refId = obj.Name;
                }
                if (refIdPanelRecommMap.ContainsKey(refId))
                {
                    bmPanel = refIdPanelRecommMap[refId].GetComponent<BestMatchPanel>();
                }
                else
                {
                    bmPanel = Instantiate(BestMatchPanelPrefab, recommFriendsListContainer.transform).GetComponent<BestMatchPanel>();
                    bmPanel.Info = new Library.PlayerInfo(obj.Name, obj.FbId, obj.RefId);
                    bmPanel.init(true);
                    bmPanel.GetComponent<Button>().onClick.AddListener(() => ShowProfileStats(obj.RefId, obj.Name, () =>
                    UIController.instance.CreateNewGameWithFbFriend(obj, "recommended", "friend_screen")));
                    refIdPanelRecommMap.Add(refId, bmPanel.gameObject);
                }
                bmPanel.gameObject.SetActive(true);
                bmPanel.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// The contact card is placed at sibling index 3, the fourth slot, when the container holds at
    /// least four children counting the card itself; otherwise it goes last. Example: with six
    /// children it ends up right after the first three.
    /// </summary>
    private void ShowContactPanel()
    {
        if (contactToShow != null)
        {
            BestMatchPanel bmPanel = null;
            string refId = contactToShow.phoneNo + ":" + contactToShow.name;
            if (refIdPanelRecommMap.ContainsKey(refId))
            {
                bmPanel = refIdPanelRecommMap[refId].GetComponent<BestMatchPanel>();
            }
            else
            {
                bmPanel = Instantiate(BestMatchPanelPrefab, recommFriendsListContainer.transform).GetComponent<BestMatchPanel>();
                bmPanel.initContact(contactToShow, CreateNewGameWithContact);
                bmPanel.GetComponent<Button>().onClick.RemoveAllListeners();
                bmPanel.GetComponent<Button>().onClick.AddListener(() => CreateNewGameWithContact());

                refIdPanelRecommMap.Add(refId, bmPanel.gameObject);
            }
            bmPanel.gameObject.SetActive(true);
            if (bmPanel.transform.parent.childCount >= 4)
            {
                bmPanel.transform.SetSiblingIndex(3);
            }
            else
            {
                bmPanel.transform.SetAsLastSibling();
            }
        }
    }

    /// <summary>
    /// Orders by lastPlayed, newest first. With t1 = 100 and t2 = 200, 200.CompareTo(100) returns
    /// 1, so obj1 is placed after obj2. If either side is null it returns -1.
    /// </summary>
    public static int compareToDecreasing(Friend2 obj1, Friend2 obj2)
    {
        if (obj1 == null || obj2 == null)
        {
            return -1;
        }
        long t1 = obj1.lastPlayed;
        long t2 = obj2.lastPlayed;

        return t2.CompareTo(t1);
    }

    /// <summary>
    /// Requires internet access. When the contacts popup is due, that popup is shown instead, and
    /// neither the screen is hidden nor a random game started.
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
        }
        else
        {
            Hide();
            UIController.instance.StartRandomGame("friend_screen", "create", false, false, "random_opponent");
        }
    }

    /// <summary>
    /// Panels still inactive after population belong to people no longer listed, so they are
    /// destroyed. Keys are gathered into a temporary dictionary first because a dictionary cannot
    /// be modified while it is being enumerated.
    /// </summary>
    public void DestroyExtraPanels()
    {
        Dictionary<string, GameObject> extraPanels = new Dictionary<string, GameObject>();
        foreach (KeyValuePair<string, GameObject> entry in refIdPanelActiveMap)
        {
            if (!entry.Value.activeSelf)
            {
                extraPanels.Add(entry.Key, entry.Value);
            }
        }
        foreach (KeyValuePair<string, GameObject> entry in extraPanels)
        {
            refIdPanelActiveMap.Remove(entry.Key);
            Destroy(entry.Value);
        }
        extraPanels.Clear();
        foreach (KeyValuePair<string, GameObject> entry in refIdPanelRecommMap)
        {
            if (!entry.Value.activeSelf)
            {
                extraPanels.Add(entry.Key, entry.Value);
            }
        }
        foreach (KeyValuePair<string, GameObject> entry in extraPanels)
        {
            refIdPanelRecommMap.Remove(entry.Key);
            Destroy(entry.Value);
        }
    }

    /// <summary>
    /// Destroys every cached panel and empties the four player lists. The dedup sets, timestamps
    /// and invite offset are not touched.
    /// </summary>
    public void DestroyAllPanels()
    {
        Dictionary<string, GameObject> extraPanels = new Dictionary<string, GameObject>();
        foreach (KeyValuePair<string, GameObject> entry in refIdPanelActiveMap)
        {
            extraPanels.Add(entry.Key, entry.Value);
        }
        foreach (KeyValuePair<string, GameObject> entry in extraPanels)
        {
            refIdPanelActiveMap.Remove(entry.Key);
            Destroy(entry.Value);
        }
        extraPanels.Clear();
        foreach (KeyValuePair<string, GameObject> entry in refIdPanelRecommMap)
        {
            extraPanels.Add(entry.Key, entry.Value);
        }
        foreach (KeyValuePair<string, GameObject> entry in extraPanels)
        {
            refIdPanelRecommMap.Remove(entry.Key);
            Destroy(entry.Value);
        }

        onlinePlayersList.Clear();
        activePlayersList.Clear();
        recommendedPlayersList.Clear();
        mutualPlayerList.Clear();
    }

    /// <summary>
    /// Works in layers: while a user search is in progress nothing happens. Otherwise the first
    /// open layer among the search bar, mystery box popup, profile card and username results is
    /// closed, and the method returns. Only when none of these is open does it hide the screen and
    /// move on.
    /// </summary>
    public void Back()
    {
        if (Game.userSearchInProgress)
        {
            return;
        }
        if (searchBarV2.activeSelf)
        {
            ToggleSearchBarV2();
            crossButton.SetActive(false);
            ToggleBackButton();
            UIController.instance.HideUserNameScreen();
            return;
        }
        if (MysteryBoxDescPopup.instance != null)
        {
            if (MysteryBoxDescPopup.instance.Screen.activeSelf)
            {
                MysteryBoxDescPopup.instance.CloseMysterBoxPopup();
                return;
            }
        }
        if (ProfileCard.uiControllerInstance != null)
        {
            if (ProfileCard.uiControllerCard.activeSelf)
            {
                ProfileCard.uiControllerInstance.Hide();
                return;
            }
        }
        if (UIController.instance.UserNamePanel != null)
        {
            if (UIController.instance.UserNamePanel.activeSelf)
            {
                UIController.instance.HideUserNameScreen();
                if (UIController.instance.BottomPanel.activeSelf)
                {
                    backButton.SetActive(false);
                }
                return;
            }
        }

        SoundController.data.playTap();
        Hide();

        Track.TrackCounter("main", "footer", "friends", "back", "", "", "", "", "");
        // 4 returns to the create-game screen; 2 and every other value return to the multiple-game
        // screen.
        if (lastScreen == 2)
        {
            UIController.instance.ShowMultipleGameScreen();
        }
        else if (lastScreen == 4)
        {
            UIController.instance.ShowCreateGameScreen();
        }
        else
        {
            UIController.instance.ShowMultipleGameScreen();
        }
    }

    /// <summary>
    /// trackO and trackF go both to the tracking counter and to UIController. When offline it
    /// returns before hiding the screen.
    /// </summary>
    public void CreateNewGameWithNonApp(Friend2 obj, string trackO = "", string trackF = "")
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("main", "footer", "friends", trackO, trackF, "", "", "", "");
        SoundController.data.playTap();
        Hide();
        UIController.instance.CreateNewGameWithNonApp(obj, trackO, trackF);
    }

    /// <summary>
    /// Hides the keyboard first, and starts the login only when internet is available.
    /// </summary>
    public void FbConnectButtonClicked()
    {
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
        foreach (GameObject obj in friendPanels)
        {
            obj.GetComponent<FbFriendPanel>().checkAndShowOnline();
        }
    }

    /// <summary>
    /// Reads the share link from the PlayerPrefs key CONSTANT_DYNAMIC_LINK and shares it with a
    /// fixed message through the iOS bridge or Util.shareText on Android; other platforms share
    /// nothing. Quest progress, the Answers event and tracking run after the platform branch in
    /// every case that passes the internet check.
    /// </summary>
    public void InviteFriends()
    {
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // An empty result from GetString leads to success "0" in the logged event.
        string url = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
        String message;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            message = new StringBuilder().Append("Can you beat me in a game of Word Wars? It's a free multiplayer word game for Android and iOS devices. Tap here to play:").Append("\n").Append(url).ToString();
            IOSBridge.ShareText(message);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Util.shareText(url, "Can you beat me in a game of Word Wars? It's a free multiplayer word game for Android and iOS devices. Tap here to play:", "friend_screen");
        }

        SoundController.data.playTap();
        Dictionary<string, object> eventparams = new Dictionary<string, object>();
        if(String.IsNullOrEmpty(url))
        {
            eventparams.Add("success", "0");
        }
        else
        {
            eventparams.Add("success", "1");
        }
        
        // Both quest updates run before QuestUpdateInProgress is reset to false.
        Game.UpdateWeeklyQuestTaskProgress((int)WeeklyQuestTask.INVITE, null);
        Game.UpdateWeeklyQuestTaskProgress(TaskDescriptions.INVITE_FRNDS, null);
        Game.QuestUpdateInProgress = false;
        Answers.LogCustom("challenge_initiate", eventparams);
        Track.TrackCounter("main", "footer", "friends", "invite", "", "", "", "", "");
    }

    private string searchedName = "";

    /// <summary>
    /// Input that is empty or starts with digits is ignored. The result arrives through
    /// onsuccessfullUsernameFetch. A CheckForSearchResponse call scheduled four seconds later
    /// reports an error if ShowUserNameScreen has not cleared waitingForSearchResponse by then.
    /// </summary>
    public void SearchUsername()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        searchedName = searchInputfield.text;

        if (string.IsNullOrEmpty(searchedName) || Util.stringStartsWithNumbers(searchedName))
        {
            return;
        }

        // Subscribed per search, removed first so only one copy is subscribed at a time.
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

    private bool waitingForSearchResponse = false;

    /// <summary>
    /// Signature of the callback that receives the fetched profile map for a username search.
    /// </summary>
    public delegate void OnSuccessfullUsernameFetch(Dictionary<string, object> usernameProfileMap);

    /// <summary>
    /// Static and subscribed by SearchUsername. ShowUserNameScreen sets it to null, so all
    /// subscribers are dropped after one result.
    /// </summary>
    public static OnSuccessfullUsernameFetch onsuccessfullUsernameFetch;

    /// <summary>
    /// Handles one search result: it hides the friend list, clears the waiting flag so the timeout
    /// stays silent, and lowers the overlay. It then renders the results into content, resets
    /// content's position to zero and disables scrolling until ShowFriendListPanel enables it
    /// again.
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
        DisableScroll();
    }

    /// <summary>
    /// Reattaches the friend list under content as its last child, clears the search text and
    /// re-enables scrolling. HideFriendListPanel reverses this by detaching the panel from the
    /// hierarchy.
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

    public void HideFriendListPanel()
    {
        friendListPanel.SetActive(false);
        friendListPanel.transform.SetParent(null, false);
    }

    public void InputFieldCloseButtonClicked()
    {
        UIController.instance.HideUserNameScreen();
        ResetSearchInputField();
        Track.TrackCounter("dialog", "", "", "search_results", "cancel", "friends", searchInputfield.text, "", "");
    }

    private void ResetSearchInputField()
    {
        searchInputfield.text = "";
    }

    /// <summary>
    /// Shows the clear button only while the search field has text.
    /// </summary>
    public void ToggleCrossButton()
    {
        string txt = searchInputfield.text;
        if (string.IsNullOrEmpty(txt))
        {
            crossButton.SetActive(false);
        }
        else
        {
            crossButton.SetActive(true);
        }
    }

    /// <summary>
    /// Runs four seconds after a search. It shows the error only if no result has arrived, and it
    /// clears the overlay only if the overlay is still up.
    /// </summary>
    private void CheckForSearchResponse()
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

    public void ContactButtonClicked()
    {
        UIController.instance.ContactBookOptionClicked("friends");
    }

    /// <summary>
    /// Opens the search bar with an empty field and shows the back button, whose Back handler
    /// closes the bar first.
    /// </summary>
    public void SearchButtonV2Clicked()
    {
        SoundController.data.playTap();
        searchInputfield.text = "";
        ToggleSearchBarV2(true);
        backButton.SetActive(true);
    }

    /// <summary>
    /// Called with no argument it hides both the bar and the small icon, as OnDisable and Back do.
    /// </summary>
    private void ToggleSearchBarV2(bool state = false)
    {
        searchBarV2.SetActive(state);
        searchIconSmallV2.SetActive(state);
    }

    /// <summary>
    /// playFunction becomes the card's play action. The profile is fetched with
    /// GetProfileData(refId, false), and a new ProfileData for refId is used when none is returned.
    /// </summary>
    public void ShowProfileStats(string refId, string oppName, UnityAction playFunction = null)
    {
        SoundController.data.playTap();
        // The profile card popup is created once and afterwards only re-activated.
        if (ProfileCard.uiControllerInstance == null)
        {
            // The popup is moved to the last sibling when it is first created.
            ProfileCard.uiControllerCard = PSScreenManager.ShowPopupImmediate<ProfileCard>(false).gameObject;
            ProfileCard.uiControllerCard.transform.SetAsLastSibling();
        } else {
            ProfileCard.uiControllerCard.SetActive(true);
        }

        ProfileData profileData = ProfileManager.GetProfileData(refId, false) ?? new ProfileData(refId);
        ProfileCard.uiControllerInstance.Show(profileData, "friend_screen", 0, playFunction, oppName);
    }

    /// <summary>
    /// Uses the contact chosen by SetContactToShow and passes Hide as the callback argument.
    /// </summary>
    private void CreateNewGameWithContact()
    {
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        UIController.instance.CreateNewGameWithContact(contactToShow, "recommended", "friend_screen", "contacts", Hide);
    }
    
    /// <summary>
    /// Static flag read by ShowMessageCenterPanel each time the panel is shown, to switch the
    /// notification dot on or off.
    /// </summary>
    public static bool showMessageCenterNotifDot = false;
}
