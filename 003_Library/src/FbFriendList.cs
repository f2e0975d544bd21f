/*
 * Drives the friends screen. Each time the screen becomes active it rebuilds several candidate
 * lists and lays out one reusable panel per entry under section headers in a fixed order. The
 * lists are online and recently active friends, a recommended mix of invitable friends, suggested
 * and server-supplied players and phone contacts, and mutual friends. The refIdSet and
 * playerNameSet collections are shared by every list builder, so a person placed in an earlier
 * section is skipped by later ones, and build order decides which section wins. The recommended
 * and mutual lists persist through Save and Load; they are rebuilt from scratch only when
 * Util.passesBasicSyncChecks accepts their timestamps, otherwise stale entries are purged and the
 * gaps refilled. The screen also handles username search with a four-second timeout, sharing an
 * invite link, starting a random game and back navigation.
 */
using DG.Tweening;
using Fabric.Answers;
using Facebook.Unity;
using Firebase.Database;
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FbFriendList : MonoBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake, so it refers to the most recently awakened instance.
    /// </summary>
    public static FbFriendList instance;
    private GameObject screen;
    /// <summary>
    /// Screen that opened this one. Back goes to the create-game screen when it is 4 and to the
    /// multiple-game screen for any other value, including the initial -1. Being static, it keeps
    /// its value across instances.
    /// </summary>
    private static int lastScreen = -1;
    private List<GameObject> friendPanels;
    private List<Friend2> onlinePlayersList;
    private List<Friend2> activePlayersList;
    /// <summary>
    /// Dedup key set shared by every list builder. It mostly holds RefIds, but for entries without
    /// a usable RefId (invitable friends and contacts) it holds their Name instead. PostShow clears
    /// it at the start of each show.
    /// </summary>
    private HashSet<string> refIdSet;
    /// <summary>
    /// Names already placed on the screen during this show. It is checked alongside refIdSet so the
    /// same person reached through a different id is not listed twice.
    /// </summary>
    private HashSet<string> playerNameSet;
    /// <summary>
    /// Timestamp of the last full mutual-list rebuild, saved as mListTime. It stays -1 until the
    /// first build or load.
    /// </summary>
    private long lastMutualPopulate = -1;
    private GameObject inviteButtonPanel;
    private GameObject fbConnectPanel;
    private GameObject guestInvitePanel;
    private GameObject randomOppPanel;
    /// <summary>
    /// Maps each shown entry's key to its panel: the RefId, or the Name for recommended entries
    /// without a real RefId. Panels are reused across shows instead of re-instantiated, and
    /// DestroyExtraPanels prunes keys whose panel stayed inactive.
    /// </summary>
    private Dictionary<string, GameObject> refIdPanelMap;
    /// <summary>
    /// SearchUsername sets this when a request goes out, and ShowUserNameScreen clears it. If it is
    /// still set when CheckForSearchResponse runs four seconds later, the search is treated as
    /// failed.
    /// </summary>
    private bool waitingForSearchResponse = false;
    private string searchedName = "";
    private bool loadingDone = true;
    /// <summary>
    /// File name passed to Util by both Save and Load.
    /// </summary>
    private const string FILENAME = "fbfriendlist.dat";
    /// <summary>
    /// Set whenever the recommended or mutual list gains entries, so Save writes only when
    /// something changed.
    /// </summary>
    private bool dirtyBit = false;
    private List<Friend2> recommendedPlayersList;
    /// <summary>
    /// Timestamp of the last full recommended-list rebuild, saved as rListTime.
    /// </summary>
    private long lastRecommendPopulate = 0;
    /// <summary>
    /// Rotating offset into Friends.invitableFriends. Each full rebuild advances it by 4 so
    /// successive rebuilds start at different friends. Saved as lInvitableStart.
    /// </summary>
    private int lastInvitableStart = -1;
    /// <summary>
    /// Matching rotation for contacts, stepped by 2 on each full rebuild. Save does not write it.
    /// </summary>
    private int lastContactStartIndex = -1;
    private const int MAX_CONTACTS_FRIENDS_ALLOWED = 2;
    private List<MutualFriend> mutualPlayerList;

    [Space]
    [Header("PUBLIC_GAMEOBJECT_REFERENCES")]
    public GameObject activeFriendsHeader;
    public GameObject backButton;
    public GameObject emptyPanel;
    public GameObject fbConnectButton;
    public GameObject friendListContainer;
    public GameObject inviteButton;
    public RectTransform fbScroll;
    public Transform content;
    public InputField searchInputfield;
    public GameObject friendListPanel;
    public ScrollRect scrollRect;
    public GameObject crossButton;
    public GameObject findFriendsHeader;
    public GameObject mutualFriendsHeader;
    public GameObject onlineFriendsHeader;
    public GameObject recommFriendsHeader;
    public GameObject randomFriendsHeader;
    public GameObject randomFriendsHeaderOutline;

    /// <summary>
    /// Loads the panel prefab through WarsAssetLoader on first access and caches it, so later reads
    /// return the same object. The three properties below follow the same pattern, each with its
    /// own asset name.
    /// </summary>
    public GameObject FriendListPrefab
    {
        get
        {
            if (this.friendListPrefab == null)
            {
                this.friendListPrefab = (GameObject)WarsAssetLoader.LoadAsset(this.friendListPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "FbFriendPanel2", null);
            }
            return this.friendListPrefab;
        }
    }
    public GameObject FindFriendsPanel
    {
        get
        {
            if (this.findFriendsPanel == null)
            {
                this.findFriendsPanel = (GameObject)WarsAssetLoader.LoadAsset(this.findFriendsPanel, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "FriendScreenFbPanel", null);
            }
            return this.findFriendsPanel;
        }
    }
    public GameObject GuestInvitePrefab
    {
        get
        {
            if (this.guestInvitePrefab == null)
            {
                this.guestInvitePrefab = (GameObject)WarsAssetLoader.LoadAsset(this.guestInvitePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "GuestInvitePanel", null);
            }
            return this.guestInvitePrefab;
        }
    }

    public GameObject RandomOpponentPanel
    {
        get
        {
            if (this.randomOpponentPanel == null)
            {
                this.randomOpponentPanel = (GameObject)WarsAssetLoader.LoadAsset(this.randomOpponentPanel, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "FriendScreenRandomOppPanel", null);
            }
            return this.randomOpponentPanel;
        }
    }
    [Space]
    [Header("PREFAB REFERENCES")]
    GameObject friendListPrefab;
    GameObject findFriendsPanel;
    GameObject guestInvitePrefab;
    GameObject randomOpponentPanel;

    /// <summary>
    /// Exposes the shared dedup set, which may contain names as well as RefIds.
    /// </summary>
    public HashSet<String> RefIdList { get { return refIdSet; } }
    /// <summary>
    /// Invoked with the profile map from a username search. SearchUsername subscribes
    /// ShowUserNameScreen, and that handler clears the delegate when it runs.
    /// </summary>
    public static FbFriendList.OnSuccessfullUsernameFetch onsuccessfullUsernameFetch;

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

    public delegate void OnSuccessfullUsernameFetch(Dictionary<string, object> usernameProfileMap);

	#region UNITY_CALLBACKS
    /// <summary>
    /// Allocates every collection before OnEnable calls PostShow. It also raises the loading
    /// overlay, which makes PostShow delay the first populate by one second.
    /// </summary>
    void Awake()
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

        refIdPanelMap = new Dictionary<string, GameObject>();

        loadingDone = false;
        UIController.instance.loadingIconScreen.SetActive(true);
        UIController.instance.loadingText.text = "Fetching your friends";

    }

    /// <summary>
    /// Writes the recommended and mutual lists with their timestamps and the invitable offset. It
    /// does nothing unless dirtyBit is set, and clears the flag after writing.
    /// </summary>
    public void Save()
    {
        if (!dirtyBit)
        {
            return;
        }

        Dictionary<string, object> obj = new Dictionary<string, object>();
        obj.Add("rList", Friend2.serialize_str(recommendedPlayersList));
        obj.Add("rListTime", lastRecommendPopulate);
        obj.Add("lInvitableStart", lastInvitableStart);
        obj.Add("mList", MutualFriend.SerializeToStringList(mutualPlayerList));
        obj.Add("mListTime", lastMutualPopulate);

        Util.WriteToFile(FILENAME, obj);
        dirtyBit = false;
    }

    /// <summary>
    /// Restores the state written by Save. A read error is logged and leaves the current fields
    /// unchanged. rList, rListTime and lInvitableStart are cast without a key check; mList and
    /// mListTime are checked with ContainsKey, so files saved without mutual data still load.
    /// </summary>
    public void Load()
    {
        object ret = null;
        try
        {
            ret = Util.LoadFromFile(FILENAME);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        if (ret != null)
        {

            Dictionary<string, object> d = (Dictionary<string, object>)ret;
            this.recommendedPlayersList = Friend2.deSerialise((List<string>)d["rList"]);
            this.lastRecommendPopulate = (long)d["rListTime"];
            this.lastInvitableStart = (int)d["lInvitableStart"];

            if (d.ContainsKey("mList"))
            {
                this.mutualPlayerList = MutualFriend.DeserializeToMutualFriendList((List<string>)d["mList"]);
            }
            if (d.ContainsKey("mListTime"))
            {
                this.lastMutualPopulate = (long)d["mListTime"];
            }
        }

    }

    /// <summary>
    /// Show the friend list screen
    /// </summary>
    public void Show()
    {
        screen.SetActive(true);
    }

    private void OnEnable()
    {
        // Tell the ad layer which screen is current before requesting the banner.
        AdNetwork.curActiveScreen = screen;

        AdNetwork.instance.CheckAndShowBannerAd(7, false);

        // Assigning null first drops any handler other screens attached, so only SearchUsername
        // answers the native keyboard's submit. OnDisable unsubscribes it again.
        NativeEditBox.OnSubmit = null;
        NativeEditBox.OnSubmit += SearchUsername;
        PostShow();
    }

    /// <summary>
    /// The back button shows only while the bottom navigation panel is hidden.
    /// </summary>
    public void ToggleBackButton()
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
    /// Hide the friend list screen
    /// </summary>
    public void Hide()
    {
        // Close any overlay opened from this screen (username results, quest description, profile
        // card) before deactivating it, since each would otherwise stay up.
        if (UIController.instance.UserNamePanel != null && UIController.instance.UserNamePanel.activeSelf)
        {
            UIController.instance.HideUserNameScreen();
        }
        if (QuestDescription.instance != null && QuestDescription.instance.gameObject.activeSelf)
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
    /// Order matters here: the dedup sets must be emptied before the lists are rebuilt, and every
    /// list must exist before PopulateFriendScreeen lays out panels.
    /// </summary>
    public void PostShow()
    {
        refIdSet.Clear();
        playerNameSet.Clear();

        CreateOnlineAndActivePlayerList();

        if (UIController.instance.loadingIconScreen.activeSelf)
        {
            // Invoke finds the method by its string name, so renaming PopulateFriendScreeen breaks
            // this delayed call without a compile error.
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
    /// Fills the lists in priority order: playing friends, then a capped set of in-game friends,
    /// then recommendations, then mutual friends. Each stage skips anyone already in refIdSet, so
    /// earlier stages take precedence over later ones.
    /// </summary>
    private void CreateOnlineAndActivePlayerList()
    {
        onlinePlayersList.Clear();
        activePlayersList.Clear();
        // Each playing friend goes to the online or active list depending on the profile's
        // isOnline. Entries that have an empty name, are already seen, or are blocked by
        // Game.BlockUserSurfacing are skipped. A missing profile falls back to a fresh
        // ProfileData.
        foreach (Friend2 player in Friends.playingFriends)
        {
            ProfileData pd = ProfileManager.GetProfileData(player.RefId) ?? new ProfileData(player.RefId);
            if (refIdSet.Contains(player.RefId) || player.Name == "" || Game.BlockUserSurfacing(player.RefId))
            {
                continue;
            }

            if (CheckAndShowOnline(pd))
            {
                if (!onlinePlayersList.Contains(player))
                {
                    onlinePlayersList.Add(player);
                    refIdSet.Add(player.RefId);
                    playerNameSet.Add(player.Name);
                }
            }
            else
            {
                if (!activePlayersList.Contains(player))
                {
                    activePlayersList.Add(player);
                    refIdSet.Add(player.RefId);
                    playerNameSet.Add(player.Name);
                }
            }
        }
        // cc counts in-game friends that pass both filters. The break fires when cc reaches 5,
        // capping this stage at five entries whether or not each one was newly added.
        int cc = 0;
        List<string> nonPlayingFbFriends = new List<string>(Friends.inGameFriends.Keys);
        // Shuffled so the capped selection of in-game friends varies between shows.
        Util.Shuffle(nonPlayingFbFriends);
        foreach (string refId in nonPlayingFbFriends)
        {
            Friend2 player = null;
            Friends.inGameFriends.TryGetValue(refId, out player);
            ProfileData pd = ProfileManager.GetProfileData(player.RefId) ?? new ProfileData(player.RefId);
            // Skip in-game friends whose last sync is older than 604800, which is seven times the
            // 86400 interval used by the daily rebuild checks.
            if (Util.GetCurrentTimestamp() - pd.LastSync > 604800)
            {
                continue;
            }
            // Unlike the playing-friends pass, this one also skips anyone who already has an open
            // game in openGameRidMap.
            if (refIdSet.Contains(player.RefId) || player.Name == "" || UIController.instance.openGameRidMap.Contains(player.RefId) || Game.BlockUserSurfacing(player.RefId))
            {
                continue;
            }
            if (CheckAndShowOnline(pd))
            {
                if (!onlinePlayersList.Contains(player))
                {
                    onlinePlayersList.Add(player);
                    refIdSet.Add(player.RefId);
                    playerNameSet.Add(player.Name);
                }
            }
            else
            {
                if (!activePlayersList.Contains(player))
                {
                    activePlayersList.Add(player);
                    refIdSet.Add(player.RefId);
                    playerNameSet.Add(player.Name);
                }
            }
            cc++;
            if (cc > 4)
            {
                break;
            }
        }

        CraeteOrUpdateRecommendedList();

        // Recommendations and mutual friends are registered in refIdSet afterwards, so later
        // lookups treat them as already surfaced.
        foreach (Friend2 rec in recommendedPlayersList)
        {
            if (!refIdSet.Contains(rec.RefId))
            {
                refIdSet.Add(rec.RefId);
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

    }

    /// <summary>
    /// Builds recommendedPlayersList from four sources with quotas ma, mb and mq. On a full rebuild
    /// the old list is dropped and every quota starts full. Otherwise invalid entries are purged
    /// and each kept entry uses one slot of its kind, so only the gaps are refilled. An entry's
    /// kind is encoded in RefId: empty for an invitable friend, "cna" for a contact, anything else
    /// for a player.
    /// </summary>
    private void CraeteOrUpdateRecommendedList()
    {
        int startIndex = 0;
        int i = 0;
        int ma = 4;//weekly suggestions
        int mb = 4;//invitables
        int mq = 2;//contacts
        List<Friend2> purge = new List<Friend2>();
        // While this experiment is off, the invitable quota is zero and no invitable friends are
        // added.
        if (Experiments.NonAppUserInvite == 0)
        {
            mb = 0;
        }
        if (Util.passesBasicSyncChecks(lastRecommendPopulate, 86400L))
        {
            recommendedPlayersList.Clear();
            lastRecommendPopulate = Util.GetCurrentTimestamp();
            // Advance both rotation offsets on each full rebuild. Example: with 10 invitable
            // friends and lastInvitableStart at 8, the next rebuild sets 12 and the scan starts at
            // 12 % 10 = 2.
            if (lastInvitableStart == -1)
            {
                lastInvitableStart = 0;
            }
            else
            {
                lastInvitableStart += 4;
            }

            if (lastContactStartIndex == -1)
            {
                lastContactStartIndex = 0;
            }
            else
            {
                lastContactStartIndex += 2;
            }
        }
        else
        {
            // opporUrlsNull marks an entry for removal when it has an open game, is blocked, or
            // was already surfaced by an earlier stage. Removal happens in a second loop because a
            // List cannot be changed while it is being enumerated.
            bool opporUrlsNull = false;
            foreach (Friend2 player in recommendedPlayersList)
            {
                opporUrlsNull = false;
                if ("".Equals(player.RefId))
                {
                    if (UIController.instance.openGameRidMap.Contains(player.Name))
                    {
                        opporUrlsNull = true;
                    }
                    else if (Game.BlockUserSurfacing(player.Name))
                    {
                        opporUrlsNull = true;
                    }
                }

                if (UIController.instance.openGameRidMap.Contains(player.Name))
                {
                    opporUrlsNull = true;
                }
                else if (Game.BlockUserSurfacing(player.RefId))
                {
                    opporUrlsNull = true;
                }
                else if (UIController.instance.openGameRidMap.Contains(player.RefId) || refIdSet.Contains(player.RefId))
                {
                    opporUrlsNull = true;
                }

                if (opporUrlsNull)
                {
                    purge.Add(player);
                }
            }
            foreach (Friend2 p in purge)
            {
                recommendedPlayersList.Remove(p);
            }
            // Count kept entries against their quota and register them in refIdSet, using Name for
            // contacts and invitables because those lack a usable RefId. Example: two kept players
            // and one kept contact leave ma = 2 and mq = 1.
            foreach (Friend2 player in recommendedPlayersList)
            {
                if (player.RefId == "cna")
                {
                    mq--;
                    refIdSet.Add(player.Name);
                }
                else if (player.RefId != "")
                {
                    ma--;
                    refIdSet.Add(player.RefId);
                }
                else
                {
                    mb--;
                    refIdSet.Add(player.Name);
                }
            }
        }

        // tempList becomes the new list: kept invitables first, then new invitables, then kept
        // players and contacts, then new suggestions, server players and contacts.
        List<Friend2> tempList = new List<Friend2>();
        foreach (Friend2 player in recommendedPlayersList)
        {
            if (player.RefId == "")
            {
                tempList.Add(player);
            }
        }

        // count snapshots the size so dirtyBit is set only if this stage actually added an entry.
        int count = tempList.Count;
        if (mb > 0)
        {
            // The modulo keeps the rotated start inside the list. With an empty list the start is
            // 0 and the loop below never runs.
            startIndex = Friends.invitableFriends.Count > 0 ? lastInvitableStart % Friends.invitableFriends.Count : 0;
            i = 0;
            // Walks at most once around the list from startIndex, wrapping to 0, until the mb
            // slots are filled. i bounds the walk, so a list with too few eligible friends still
            // ends.
            while (i < Friends.invitableFriends.Count && mb > 0)
            {
                Friend2 player = Friends.invitableFriends[startIndex];
                if (UIController.instance.openGameRidMap.Contains(player.Name) || refIdSet.Contains(player.Name) || playerNameSet.Contains(player.Name))
                {
                    i++;
                    startIndex++;
                    if (startIndex == Friends.invitableFriends.Count)
                    {
                        startIndex = 0;
                    }
                    continue;
                }
                refIdSet.Add(player.Name);
                playerNameSet.Add(player.Name);
                // Backslashes are stripped from the Url before the entry is stored.
                if (player.Url.IndexOf("\\") != -1)
                {
                    player.Url = player.Url.Replace("\\", "");
                }
                tempList.Add(player);
                mb--;
                i++;
                startIndex++;
                if (startIndex == Friends.invitableFriends.Count)
                {
                    startIndex = 0;
                }
            }
            if (tempList.Count != count)
            {
                dirtyBit = true;
            }
        }

        // Kept entries with a non-empty RefId, which include "cna" contacts, are placed after the
        // invitables.
        foreach (Friend2 t in recommendedPlayersList)
        {
            if (t.RefId != "")
            {
                tempList.Add(t);
            }
        }

        count = tempList.Count;
        if (ma > 0)
        {
            // Suggested friends use the same wrap-around walk from a random start. It skips the
            // user, duplicates by RefId or name, empty names, open games and blocked users.
            startIndex = UnityEngine.Random.Range(0, Friends.psSuggestedFriends.Count);
            i = 0;
            while (i < Friends.psSuggestedFriends.Count && ma > 0)
            {
                Friend2 twuu = Friends.psSuggestedFriends[startIndex];
                if (twuu.RefId == User.RefId || refIdSet.Contains(twuu.RefId) || twuu.Name == "" || playerNameSet.Contains(twuu.Name) || UIController.instance.openGameRidMap.Contains(twuu.RefId) || Game.BlockUserSurfacing(twuu.RefId))
                {
                }
                else
                {
                    ma--;
                    refIdSet.Add(twuu.RefId);
                    playerNameSet.Add(twuu.Name);
                    tempList.Add((new Library.FriendListInfo(Friends.psSuggestedFriends[startIndex].Name, Friends.psSuggestedFriends[startIndex].FbId, Friends.psSuggestedFriends[startIndex].RefId)).GetDummyFriend());
                }
                startIndex++;
                i++;
                if (startIndex == Friends.psSuggestedFriends.Count)
                {
                    startIndex = 0;
                }
            }
            if (tempList.Count != count)
            {
                dirtyBit = true;
            }
        }

        List<JSONObject> serverPlayers;
        string curRefId = null;
        // Any ma slots still open are filled from the server's random player list. Fields r, n and
        // fb supply the RefId, name and FbId in the order FriendListInfo takes them, and RefIds
        // containing %BOT% are skipped.
        if (ma > 0)
        {
            startIndex = UnityEngine.Random.Range(0, UIController.instance.randomPlayersFromServer.Count);
            i = 0;
            serverPlayers = UIController.instance.randomPlayersFromServer.list;
            while (i < serverPlayers.Count && ma > 0)
            {
                curRefId = serverPlayers[startIndex].GetField("r").str;
                if (curRefId == User.RefId || refIdSet.Contains(curRefId) || playerNameSet.Contains(serverPlayers[startIndex].GetField("n").str) || serverPlayers[startIndex].GetField("n").str == "" || UIController.instance.openGameRidMap.Contains(curRefId) || curRefId.Contains("%BOT%") || Game.BlockUserSurfacing(curRefId))
                {
                }
                else
                {
                    ma--;
                    refIdSet.Add(curRefId);
                    playerNameSet.Add(serverPlayers[startIndex].GetField("n").str);
                    tempList.Add((new Library.FriendListInfo(serverPlayers[startIndex].GetField("n").str, serverPlayers[startIndex].GetField("fb").str, serverPlayers[startIndex].GetField("r").str)).GetDummyFriend());
                }
                i++;
                startIndex++;
                if (startIndex == UIController.instance.randomPlayersFromServer.Count)
                {
                    startIndex = 0;
                }
            }
            if (tempList.Count != count)
            {
                dirtyBit = true;
            }
        }

        // Each contact gets "cna" as its RefId and its phone number in the position other calls
        // use for the FbId. ShowRecommendedPanel keys these entries by Name.
        List<Contact> contacts = ContactManager.instance.GetPriorityContacts(mq);
        foreach (Contact c in contacts)
        {
            refIdSet.Add(c.name);
            playerNameSet.Add(c.name);
            tempList.Add((new Library.FriendListInfo(c.name, c.phoneNo, "cna").GetDummyFriend()));
        }


        recommendedPlayersList = tempList;
    }

    /// <summary>
    /// Maintains up to four mutual friends, counted by mc. A full rebuild clears the list.
    /// Otherwise entries with open games or blocked users are purged, and each remaining entry with
    /// a RefId uses one slot. The fill loop starts at a random index into Friends.psMutualFriends
    /// and wraps, visiting each candidate at most once.
    /// </summary>
    private void CreateOrUpdateMutualList()
    {
        int startIndex = Util.getRandomIntInRange(0, Friends.psMutualFriends.Count);
        int i = 0;
        int mc = 4;
        if (Util.passesBasicSyncChecks(lastMutualPopulate, 86400L))
        {
            mutualPlayerList.Clear();
            lastMutualPopulate = Util.GetCurrentTimestamp();
        }
        else
        {
            List<MutualFriend> purge = new List<MutualFriend>();
            foreach (MutualFriend player in mutualPlayerList)
            {
                if (UIController.instance.openGameRidMap.Contains(player.RefId) || Game.BlockUserSurfacing(player.RefId))
                {
                    purge.Add(player);
                }
            }
            foreach (MutualFriend p in purge)
            {
                mutualPlayerList.Remove((MutualFriend) p);
            }

            foreach (MutualFriend player in mutualPlayerList)
            {
                if (player.RefId != "")
                {
                    mc--;
                }
            }
        }

        while (i < Friends.psMutualFriends.Count && mc > 0)
        {
            MutualFriend twuu = Friends.psMutualFriends[startIndex];
            ProfileData pdTwuu = ProfileManager.GetProfileData(twuu.RefId) ?? new ProfileData(twuu.RefId);
            int openGames = pdTwuu.NonPlayingOpenGames;
            // A candidate is accepted only if all of these hold: it is not the user; it is not
            // already surfaced by RefId or name; its name is non-empty and does not start with
            // "ww_"; it has played within the last 7 days; it has no more than 2 non-playing open
            // games; and it is not blocked.
            if (twuu.RefId == User.RefId || refIdSet.Contains(twuu.RefId) || twuu.Name == "" || UIController.instance.openGameRidMap.Contains(twuu.RefId) || playerNameSet.Contains(twuu.Name) || !Util.hasPlayedInLastXDays(twuu.RefId, 7) || twuu.RefId == User.RefId || twuu.Name == "" || twuu.Name.StartsWith("ww_") || openGames > 2 || Game.BlockUserSurfacing(twuu.RefId))
            {
            }
            else
            {
                mc--;
                refIdSet.Add(twuu.RefId);
                playerNameSet.Add(twuu.Name);
                mutualPlayerList.Add((new Library.FriendListInfo(Friends.psMutualFriends[startIndex].Name, Friends.psMutualFriends[startIndex].FbId, Friends.psMutualFriends[startIndex].RefId)).GetMutualObj());
            }
            startIndex++;
            i++;
            if (startIndex == Friends.psMutualFriends.Count)
            {
                startIndex = 0;
            }
            // Set on every iteration, so any pass through this loop makes the next Save write,
            // even when nothing was accepted.
            dirtyBit = true;
        }
    }

    /// <summary>
    /// Populate the friend list with the same friends on Facebook that are currently playing the game.
    /// </summary>
    void PopulateFriendScreeen()
    {
        //Populating friend list
        ShowInviteButtonPanel();
        // Each Show method below appends its header and panels with SetAsLastSibling, so the
        // sequence of calls here is the order on screen.
        if (Util.IsFbLoggedIn())
        {
            if (findFriendsHeader.activeSelf)
                findFriendsHeader.SetActive(false);
            if (fbConnectPanel != null)
                Destroy(fbConnectPanel);
        }
        else
        {
            ShowFindFriendsPanel();
        }
        ShowOnlineFriendsPanel();
        // show guest invite
        bool showGuestInvitePanel = false;
        if (Experiments.HomeScreenInvite != 0)
        {
            showGuestInvitePanel = true;
        }
        // Logged-in users see active friends before recommendations only when they have playing
        // friends. Other users get that order only when activePlayersList is non-empty. In every
        // other case recommendations come first.
        if (Util.IsFbLoggedIn())
        {
            if (Friends.playingFriends.Count > 0)
            {
                ShowActiveFriendsPanel();
                ShowRecommendedPanel(showGuestInvitePanel);
            }
            else
            {
                ShowRecommendedPanel(showGuestInvitePanel);
                ShowActiveFriendsPanel();
            }
        }
        else
        {
            if (activePlayersList.Count > 0)
            {
                ShowActiveFriendsPanel();
                ShowRecommendedPanel(showGuestInvitePanel);
            }
            else
            {
                ShowRecommendedPanel(showGuestInvitePanel);
                ShowActiveFriendsPanel();
            }
        }
        ShowMutualFriendsPanel();
        ShowRandomOpponentPanel();
        // The empty panel is moved after every section.
        emptyPanel.SetActive(true);
        emptyPanel.transform.SetAsLastSibling();
        // Panels OnDisable hid and this pass did not reactivate are destroyed here.
        DestroyExtraPanels();
        UIController.instance.loadingIconScreen.SetActive(false);
    }

    void ShowInviteButtonPanel()
    {
        inviteButton.SetActive(true);
    }

    void ShowFindFriendsPanel()
    {
        findFriendsHeader.SetActive(true);
        findFriendsHeader.transform.SetAsLastSibling();
        if (fbConnectPanel == null)
            fbConnectPanel = Instantiate(FindFriendsPanel, friendListContainer.transform);
        else
            fbConnectPanel.SetActive(true);
        // Listeners are cleared before adding, so repeated shows do not stack handlers. Both the
        // panel and its child at index 3 start the login.
        fbConnectPanel.GetComponent<Button>().onClick.RemoveAllListeners();
        fbConnectPanel.GetComponent<Button>().onClick.AddListener(FbConnectButtonClicked);
        fbConnectPanel.transform.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
        fbConnectPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(FbConnectButtonClicked);
        fbConnectPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        fbConnectPanel.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Reuses a mapped panel when one exists, calling reformPanel if that panel last served another
    /// section. init runs only on freshly instantiated panels. The last panel's partition line is
    /// hidden so the section has no trailing divider.
    /// </summary>
    void ShowOnlineFriendsPanel()
    {
        if (onlinePlayersList.Count > 0)
        {
            onlineFriendsHeader.SetActive(true);
            onlineFriendsHeader.transform.SetAsLastSibling();
            FbFriendPanel fbFriendPanelComponent = null;
            bool newPrefabLoaded;

            foreach (Friend2 tempFriend in onlinePlayersList)
            {
                newPrefabLoaded = false;
                if (refIdPanelMap.ContainsKey(tempFriend.RefId))
                {
                    fbFriendPanelComponent = refIdPanelMap[tempFriend.RefId].GetComponent<FbFriendPanel>();
                    if (fbFriendPanelComponent.panelType != FriendPanel.Type.Online)
                    {
                        fbFriendPanelComponent.reformPanel(FriendPanel.Type.Online, tempFriend);
                    }

                }
                else
                {
                    fbFriendPanelComponent = Instantiate(FriendListPrefab, friendListContainer.transform).GetComponent<FbFriendPanel>();
                    newPrefabLoaded = true;
                    refIdPanelMap.Add(tempFriend.RefId, fbFriendPanelComponent.gameObject);
                }

                // The type is "in_game_friend" when the RefId is in Friends.inGameFriends,
                // otherwise "fb_friend".
                string fbFriendType = "fb_friend";

                if (Friends.inGameFriends.ContainsKey(tempFriend.RefId))
                {
                    fbFriendType = "in_game_friend";
                }
                if (newPrefabLoaded)
                {
                    fbFriendPanelComponent.init(tempFriend, fbFriendType, FriendPanel.Type.Online);
                }
                fbFriendPanelComponent.gameObject.SetActive(true);
                fbFriendPanelComponent.partitionLine.SetActive(true);
                fbFriendPanelComponent.transform.SetAsLastSibling();
            }
            // fbFriendPanelComponent is non-null here because the list was checked to be
            // non-empty.
            fbFriendPanelComponent.partitionLine.SetActive(false);
        }
        else
        {
            onlineFriendsHeader.SetActive(false);
        }
    }

    /// <summary>
    /// Comparison for List.Sort that orders by lastPlayed, newest first. Example: lastPlayed values
    /// 200 and 100 give 100.CompareTo(200), which is negative, so the 200 entry sorts first. A null
    /// argument returns -1.
    /// </summary>
    public static int compareToDecreasing(Friend2 obj1, Friend2 obj2)
    {
        // Make sure the objects are not null(optional).
        if (obj1 == null || obj2 == null)
        {
            return -1;
        }
        else
        {
            long firstValue = obj1.lastPlayed;
            long secondValue = obj2.lastPlayed;
            return secondValue.CompareTo(firstValue);
        }
    }

    void ShowActiveFriendsPanel()
    {
        if (activePlayersList.Count > 0)
        {
            activeFriendsHeader.SetActive(true);
            activeFriendsHeader.transform.SetAsLastSibling();

            foreach (Friend2 p in activePlayersList)
            {
                // lastPlayed is refreshed from the profile's LastSync so the sort uses current
                // data.
                ProfileData pd = ProfileManager.GetProfileData(p.RefId) ?? new ProfileData(p.RefId);
                p.lastPlayed = pd.LastSync;
            }

            activePlayersList.Sort(compareToDecreasing);
            FbFriendPanel fbFriendPanelComponent = null;
            bool newPrefabLoaded;
            foreach (Friend2 tempFriend in activePlayersList)
            {
                newPrefabLoaded = false;
                if (refIdPanelMap.ContainsKey(tempFriend.RefId))
                {
                    fbFriendPanelComponent = refIdPanelMap[tempFriend.RefId].GetComponent<FbFriendPanel>();
                    if (fbFriendPanelComponent.panelType != FriendPanel.Type.Active)
                    {
                        fbFriendPanelComponent.reformPanel(FriendPanel.Type.Active, tempFriend);
                    }

                }
                else
                {
                    fbFriendPanelComponent = Instantiate(FriendListPrefab, friendListContainer.transform).GetComponent<FbFriendPanel>();
                    newPrefabLoaded = true;
                    refIdPanelMap.Add(tempFriend.RefId, fbFriendPanelComponent.gameObject);
                }

                string fbFriendType = "fb_friend";

                if (Friends.inGameFriends.ContainsKey(tempFriend.RefId))
                {
                    fbFriendType = "in_game_friend";
                }
                if (newPrefabLoaded)
                {
                    fbFriendPanelComponent.init(tempFriend, fbFriendType, FriendPanel.Type.Active);
                }
                fbFriendPanelComponent.gameObject.SetActive(true);
                fbFriendPanelComponent.partitionLine.SetActive(true);
                fbFriendPanelComponent.transform.SetAsLastSibling();
            }
            fbFriendPanelComponent.partitionLine.SetActive(false);
        }
        else
        {
            activeFriendsHeader.SetActive(false);
        }
    }

    void ShowMutualFriendsPanel()
    {
        if (mutualPlayerList.Count > 0)
        {
            mutualFriendsHeader.SetActive(true);
            mutualFriendsHeader.transform.SetAsLastSibling();
            FbFriendPanel fbFriendPanelComponent = null;
            for (int i = 0; i < mutualPlayerList.Count; i++)
            {
                string refId = mutualPlayerList[i].RefId;
                string nam = mutualPlayerList[i].Name;
                string fbId = mutualPlayerList[i].FbId;

                // A mapped panel is reused as it is, without calling reformPanel.
                if (refIdPanelMap.ContainsKey(refId))
                {
                    fbFriendPanelComponent = refIdPanelMap[refId].GetComponent<FbFriendPanel>();
                }
                else
                {
                    fbFriendPanelComponent = Instantiate(FriendListPrefab, friendListContainer.transform).GetComponent<FbFriendPanel>();
                    fbFriendPanelComponent.init(new Library.PlayerInfo(nam, fbId, refId), "", FriendPanel.Type.Mutual);
                    refIdPanelMap.Add(refId, fbFriendPanelComponent.gameObject);
                }

                fbFriendPanelComponent.gameObject.SetActive(true);
                fbFriendPanelComponent.partitionLine.SetActive(true);
                fbFriendPanelComponent.transform.SetAsLastSibling();
            }
            fbFriendPanelComponent.partitionLine.SetActive(false);
        }
        else
        {
            mutualFriendsHeader.SetActive(false);
        }
    }

    /// <summary>
    /// Recommended entries use numeric panel types: 1 for a player with a RefId, 5 when RefId is
    /// null or empty, and 8 for the "cna" marker. For types 5 and 8, Name replaces RefId as the map
    /// key.
    /// </summary>
    void ShowRecommendedPanel(bool showGuestInvitePanel = false)
    {
        if (recommendedPlayersList.Count > 0)
        {
            recommFriendsHeader.SetActive(true);
            recommFriendsHeader.transform.SetAsLastSibling();
            // The guest invite panel goes directly under the recommended header, and the header
            // outline shows only while that panel is absent.
            if (showGuestInvitePanel)
            {
                CheckAndShowGuestInvitePanel(friendListContainer.transform);
                randomFriendsHeaderOutline.SetActive(false);
            }
            else
            {
                if (guestInvitePanel != null)
                {
                    Destroy(guestInvitePanel);
                    randomFriendsHeaderOutline.SetActive(true);
                }
            }
            FbFriendPanel fbFriendPanelComponent = null;
            for (int i = 0; i < recommendedPlayersList.Count; i++)
            {
                Friend2 p = recommendedPlayersList[i];
                int typeOfPanel = 1;
                string refId = p.RefId;
                if (refId == null || refId == "")
                {
                    refId = p.Name;
                    typeOfPanel = 5;
                }
                else if (refId == "cna")
                {
                    refId = p.Name;
                    typeOfPanel = 8;
                }

                if (refIdPanelMap.ContainsKey(refId))
                {
                    fbFriendPanelComponent = refIdPanelMap[refId].GetComponent<FbFriendPanel>();
                }
                else
                {
                    fbFriendPanelComponent = Instantiate(FriendListPrefab, friendListContainer.transform).GetComponent<FbFriendPanel>();
                    fbFriendPanelComponent.init(p, null, (FriendPanel.Type)typeOfPanel);
                    refIdPanelMap.Add(refId, fbFriendPanelComponent.gameObject);
                }

                fbFriendPanelComponent.gameObject.SetActive(true);
                fbFriendPanelComponent.partitionLine.SetActive(true);
                fbFriendPanelComponent.transform.SetAsLastSibling();
            }
            fbFriendPanelComponent.partitionLine.SetActive(false);

        }
    }

    /// <summary>
    /// Always shown. The panel is instantiated once and then reused, and both the panel and its
    /// child at index 3 start a random game.
    /// </summary>
    void ShowRandomOpponentPanel()
    {
        randomFriendsHeader.SetActive(true);
        randomFriendsHeader.transform.SetAsLastSibling();
        if (randomOppPanel == null)
            randomOppPanel = Instantiate(RandomOpponentPanel, friendListContainer.transform);
        randomOppPanel.transform.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
        randomOppPanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => RandomGameClicked());
        randomOppPanel.GetComponent<Button>().onClick.RemoveAllListeners();
        randomOppPanel.GetComponent<Button>().onClick.AddListener(() => RandomGameClicked());
        randomOppPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        randomOppPanel.transform.SetAsLastSibling();
    }


    /// <summary>
    /// Checks run in order: connectivity first, then the contacts prompt, which takes priority over
    /// starting a game.
    /// </summary>
    public void RandomGameClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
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
        UIController.instance.StartRandomGame("friend_screen", "create", false, false, "random_opponent", "friend_screen");
    }

    /// <summary>
    /// Wrapper over ProfileData.isOnline.
    /// </summary>
    private bool CheckAndShowOnline(ProfileData pd)
    {
        return pd.isOnline();
    }

    /// <summary>
    /// Collects inactive panels first and removes them in a second loop, because a Dictionary
    /// cannot be modified while it is being enumerated.
    /// </summary>
    public void DestroyExtraPanels()
    {
        Dictionary<string, GameObject> newPanelMap = new Dictionary<string, GameObject>();
        foreach (KeyValuePair<string, GameObject> kvp in refIdPanelMap)
        {
            if (!kvp.Value.activeSelf)
            {
                newPanelMap.Add(kvp.Key, kvp.Value);
            }
        }

        foreach (KeyValuePair<string, GameObject> kvp in newPanelMap)
        {
            refIdPanelMap.Remove(kvp.Key);
            Destroy(kvp.Value);
        }
    }

    /// <summary>
    /// Back to the previous screen, which is Find or Create game screen
    /// </summary>
    public void Back()
    {
        // Each check below closes one overlay and returns, so repeated presses close overlays one
        // at a time before leaving the screen. Nothing happens while a username search is in
        // progress.
        if (Game.userSearchInProgress == true)
        {
            return;
        }
        if (MysteryBoxDescPopup.instance != null && MysteryBoxDescPopup.instance.Screen.activeSelf)
        {
            MysteryBoxDescPopup.instance.CloseMysterBoxPopup();
            return;
        }

        if (ProfileCard.uiControllerInstance != null && ProfileCard.uiControllerCard.activeSelf)
        {
            ProfileCard.uiControllerInstance.Hide();
            return;
        }

        if (UIController.instance.UserNamePanel != null && UIController.instance.UserNamePanel.activeSelf)
        {
            UIController.instance.HideUserNameScreen();
            if (UIController.instance.BottomPanel.activeSelf)
            {
                backButton.SetActive(false);
            }
            return;
        }
        SoundController.data.playTap();
        Hide();
        Track.TrackCounter("main", "footer", "friends", "back", "", "", "", "", "");
        if (FbFriendList.lastScreen == 2)
        {
            UIController.instance.ShowMultipleGameScreen();
        }
        else if (FbFriendList.lastScreen == 4)
        {
            UIController.instance.ShowCreateGameScreen();
        }
        else
        {
            UIController.instance.ShowMultipleGameScreen();
        }
    }

    /// <summary>
    /// Jump to the team select screen without taking external invites
    /// </summary>
    /// <param name="obj">Friend</param>
    public void CreateNewGameWithNonApp(Friend2 obj, string trackO = "", string trackF = "")
    {
        // When offline, the method notifies the player and stops before tracking or hiding the
        // screen.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Track.TrackCounter("main", "footer", "friends", trackO, trackF, "", "", "", "");
        SoundController.data.playTap();
        Hide();
        UIController.instance.CreateNewGameWithNonApp(obj, trackO, trackF, "");
    }

    /// <summary>
    /// Connect with Facebook
    /// </summary>
    public void FbConnectButtonClicked()
    {
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Track.TrackCounter("main", "footer", "friends", "fb_connect", "", "", "", "", "");
        FaceBookInitializer.instance.Login();
    }

    /// <summary>
    /// Update the opponent online status
    /// </summary>
    public void updateOpponentOnlineStatus()
    {
        // Refreshes the online indicator on each panel held in friendPanels.
        foreach (GameObject f in friendPanels)
        {
            f.GetComponent<FbFriendPanel>().checkAndShowOnline();
        }
    }

    /// <summary>
    /// Hides every section header and the connect panel and clears the online, active and mutual
    /// lists. The recommended list and the panel map are left unchanged.
    /// </summary>
    public void RefreshFriendScreenPanels()
    {
        findFriendsHeader.SetActive(false);
        onlineFriendsHeader.SetActive(false);
        activeFriendsHeader.SetActive(false);
        mutualFriendsHeader.SetActive(false);
        recommFriendsHeader.SetActive(false);
        randomFriendsHeader.SetActive(false);
        if (fbConnectPanel != null)
            fbConnectPanel.SetActive(false);

        activePlayersList.Clear();
        onlinePlayersList.Clear();
        mutualPlayerList.Clear();
    }

    private string GetMutualFriendName(string refId)
    {
        // Falls back to a new ProfileData when no profile is cached.
        ProfileData pd = ProfileManager.GetProfileData(refId) ?? new ProfileData(refId);
        return pd.Name;
    }

    /// <summary>
    /// Called when the screen is getting disabled
    /// </summary>
    void OnDisable()
    {
        // Panels are only deactivated here. On the next show, those still listed are reactivated
        // and DestroyExtraPanels removes the rest.
        foreach (var kvp in refIdPanelMap)
        {
            kvp.Value.SetActive(false);
        }
        NativeEditBox.OnSubmit -= SearchUsername;
        searchedName = string.Empty;
        searchInputfield.text = "";
    }

    /// <summary>
    /// Reuses the guest invite panel if it exists, otherwise instantiates it without a parent and
    /// attaches it below. localScale is reset after reparenting.
    /// </summary>
    void CheckAndShowGuestInvitePanel(Transform parent)
    {
        if (Experiments.HomeScreenInvite != 0)
        {
            if (guestInvitePanel != null)
                guestInvitePanel.SetActive(true);
            else
                guestInvitePanel = Instantiate(GuestInvitePrefab);

            guestInvitePanel.transform.SetParent(parent);
            guestInvitePanel.transform.localScale = Constants.VECTOR3_ONE;
            guestInvitePanel.transform.SetAsLastSibling();

            guestInvitePanel.transform.GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();
            guestInvitePanel.GetComponent<Button>().onClick.RemoveAllListeners();
            guestInvitePanel.transform.GetChild(3).GetComponent<Button>().onClick.AddListener(() => InviteFriends());
            guestInvitePanel.GetComponent<Button>().onClick.AddListener(() => InviteFriends());
        }
    }

    public void InviteFriends()
    {
        UIController.instance.HideKeyboard();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // The shared link comes from PlayerPrefs. On platforms other than iPhone and Android
        // nothing is shared, but sound, quest updates and tracking still run.
        string link = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Can you beat me in a game of Word Wars? It's a free multiplayer word game for Android and iOS devices. Tap here to play:").Append("\n").Append(link);
            IOSBridge.ShareText(builder.ToString());
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Util.shareText(link, "Can you beat me in a game of Word Wars? It's a free multiplayer word game for Android and iOS devices. Tap here to play:", "friend_screen");
        }
        SoundController.data.playTap();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // success records only whether a link was available, not whether sharing completed.
        if (string.IsNullOrEmpty(link))
        {
            parameters.Add("success", "0");
        }
        else
        {
            parameters.Add("success", "1");
        }
        Game.UpdateWeeklyQuestTaskProgress(4, null);
        Game.UpdateWeeklyQuestTaskProgress(14, null);
        Game.QuestUpdateInProgress = false;
        Answers.LogCustom("challenge_initiate", parameters);
        Track.TrackCounter("main", "footer", "friends", "invite", "", "", "", "", "");
    }

    /// <summary>
    /// Validates the text, sends the request, shows the loading overlay and schedules
    /// CheckForSearchResponse four seconds later. A reply through onsuccessfullUsernameFetch clears
    /// waitingForSearchResponse before then.
    /// </summary>
    public void SearchUsername()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
		searchedName = searchInputfield.text;
		// Empty text, or text that Util.stringStartsWithNumbers flags, is ignored without any
		// message.
		if (string.IsNullOrEmpty(searchedName) || Util.stringStartsWithNumbers(searchedName))
		{
			return;
		}
		// The handler is removed before it is added, so only one copy is subscribed at a time.
		onsuccessfullUsernameFetch -= this.ShowUserNameScreen;
		onsuccessfullUsernameFetch += this.ShowUserNameScreen;
		backButton.SetActive(true);
		Debug.Log("Searched Username is : " + searchedName);
		Game.SearchByUsername(searchedName);
		UIController.instance.loadingIconScreen.SetActive(true);
		UIController.instance.loadingText.text = "Searching";
		waitingForSearchResponse = true;
		// Invoke resolves the method by name, so CheckForSearchResponse must keep this exact
		// spelling.
		Invoke("CheckForSearchResponse", 4f);
		Track.TrackCounter("dialog", "", "", "search_keyboard", "search", "friends", "", "", "");
    }

    /// <summary>
    /// Handler for a search reply. It sets the delegate to null so it runs once per search, swaps
    /// the friend list for the results inside content, resets the content position and locks
    /// scrolling until ShowFriendListPanel runs.
    /// </summary>
    void ShowUserNameScreen(Dictionary<string, object> usernameProfileMap)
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
        this.content.GetComponent<RectTransform>().anchoredPosition = Constants.VECTOR3_ZERO;
        DisableScroll();
    }

    public void ShowFriendListPanel()
    {
        friendListPanel.SetActive(true);
        // Reattached under content with worldPositionStays false, since HideFriendListPanel
        // detaches it.
        friendListPanel.transform.SetParent(content, false);
        friendListPanel.transform.SetAsLastSibling();
        this.searchInputfield.text = "";
        EnableScroll();
    }

    void DisableScroll()
    {
        this.scrollRect.enabled = false;
    }
    void EnableScroll()
    {
        this.scrollRect.enabled = true;
    }

    public void HideFriendListPanel()
    {
        friendListPanel.SetActive(false);
        // Detached from its parent, so the results ShowUserNameScreen places in content are shown
        // without it.
        friendListPanel.transform.SetParent(null, false);
    }

    public void InputFieldCloseButtonClicked()
    {
        UIController.instance.HideUserNameScreen();
        ResetSearchInputField();
        Track.TrackCounter("dialog", "", "", "search_results", "cancel", "friends", this.searchInputfield.text, "", "");
    }

    void ResetSearchInputField()
    {
        this.searchInputfield.text = "";
    }

    public void ToggleCrossButton()
    {
        string str = this.searchInputfield.text;
        if (string.IsNullOrEmpty(str))
        {
            this.crossButton.SetActive(false);
        }
        else
        {
            this.crossButton.SetActive(true);
        }
    }
    /// <summary>
    /// Runs four seconds after a search. If no reply has cleared the flag, it shows an error
    /// message and hides the loading overlay if that is still up.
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
	#endregion
}
