/*
 * Popup that offers up to three opponents for new games, plus an optional invite panel, and starts
 * the games the player picks. Start increments a stored view counter whose parity chooses between
 * two players with the invite panel or three players without it. CreateList then fills panelsList
 * from friends, server players, a mutual friend and online bots, and ShowList reveals the rows and
 * pauses the game. Rows record selection in the static selectedIndexList as child indices of
 * content, which StartGameButtonClicked reads back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using WellaLor;
using Library;

public class StartMoreGames : PopupScreen
{
    /// <summary>
    /// Set in Awake; rows call through it to refresh the start button, so it refers to the popup
    /// that woke most recently.
    /// </summary>
    public static StartMoreGames instance;
    public GameObject Screen
    {
        get { return screen; }
    }

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject content;
    public Button startGameButton;

    public GameObject rectpanel;
    public Image overlay;

    public GameObject invitePanel;

    [Space]
    [Header("VERSION V3 PREFAB REFERENCES")]
    public GameObject friendPanelPrefab;

    private GameObject screen;
    /// <summary>
    /// Set in Start before CreateList runs: 2 when the invite panel is shown, 3 otherwise.
    /// </summary>
    private int MAX_PLAYERS_TO_SHOW;
    /// <summary>
    /// RefIds already placed or considered, so no player is offered twice across the different
    /// sources.
    /// </summary>
    private HashSet<string> refIdSet;
    private List<GameObject> panelsList;
    private bool showInvitePanel;
    private GameObject panel;
    /// <summary>
    /// Shared with the rows. It starts as {0,1,2}, so the first three children of content count as
    /// selected until a checkbox toggles one off.
    /// </summary>
    public static List<int> selectedIndexList;

    private const int MAX_VIEW_COUNT_SMG_POPUP_ON_3RD_D0_GAME = 2;

    void Awake()
    {
        instance = this;
        screen = gameObject;
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(rectpanel, overlay);
    }

    void Start()
    {
        selectedIndexList = new List<int> { 0, 1, 2 };
        // The first view stores 0 and each later view adds 1; views 1, 2 and 3 store 0, 1 and 2,
        // so the invite panel shows on views 1 and 3.
        if (!PlayerPrefs.HasKey("SMG_POPUP_COUNT"))
        {
            PlayerPrefs.SetInt("SMG_POPUP_COUNT", 0);
        }
        else
        {
            PlayerPrefs.SetInt("SMG_POPUP_COUNT", PlayerPrefs.GetInt("SMG_POPUP_COUNT") + 1);
        }

        if (PlayerPrefs.GetInt("SMG_POPUP_COUNT") % 2 == 0)
        {
            showInvitePanel = true;
            MAX_PLAYERS_TO_SHOW = 2;
        }
        else
        {
            showInvitePanel = false;
            MAX_PLAYERS_TO_SHOW = 3;
        }

        CreateList();
        ShowList();

        if (GameController.data != null)
        {
            GameController.data.ignoreTouchLayer.SetActive(false);
        }
    }

    /// <summary>
    /// Fills panelsList in priority order, and each source stops once count reaches
    /// MAX_PLAYERS_TO_SHOW. Among server random players, the first online one with a Facebook id is
    /// added at once; others are held in obj1 (online, no Facebook id), obj2 (offline) or obj3 (any
    /// later candidate, overwritten each time).
    /// </summary>
    private void CreateList()
    {
        refIdSet = new HashSet<string>();
        panelsList = new List<GameObject>();
        var count = 0;

        var hasRecentlyPlayedFrnd = false;
        PlayerInfo obj1 = null, obj2 = null, obj3 = null, recentFbPlayingFriend = null;

        if (FriendsDataManager.fbPlayingFriends.Count > 0)
        {
            var recentTimestamp = 0L;
            for (int i = 0; i < FriendsDataManager.fbPlayingFriends.Count; i++)
            {
                var tempProfile = ProfileManager.GetProfileData(FriendsDataManager.fbPlayingFriends[i], false);
                if (tempProfile == null)
                {
                    continue;
                }

                var recentFbPlayingFriendTmp = new PlayerInfo(tempProfile.Name, tempProfile.FbId, tempProfile.RefId);
                if (recentFbPlayingFriendTmp.Name == "" || refIdSet.Contains(recentFbPlayingFriendTmp.RefId) || UIController.instance.openGameRidMap.Contains(recentFbPlayingFriendTmp.RefId) || Game.BlockUserSurfacing(recentFbPlayingFriendTmp.RefId))
                {
                    continue;
                }

                // recentTimestamp starts at 0, so the first eligible friend is always taken, and a
                // later one replaces it only with a strictly newer LastSync.
                if (recentFbPlayingFriend == null || tempProfile.LastSync > recentTimestamp)
                {
                    recentFbPlayingFriend = recentFbPlayingFriendTmp;
                    recentTimestamp = tempProfile.LastSync;
                }
            }
        }

        if (recentFbPlayingFriend != null)
        {
            CreateAndAddPanel(
                new PlayerInfo(
                    recentFbPlayingFriend.Name,
                    recentFbPlayingFriend.FbId,
                    recentFbPlayingFriend.RefId
                ), "fb_friend");

            refIdSet.Add(recentFbPlayingFriend.RefId);
            count++;
        }

        var randomPlayers = UIController.instance.randomPlayersFromServer.list;
        // The loop also ends once the cap is reached, so later random players are not examined.
        for (int i = 0; i < randomPlayers.Count && count < MAX_PLAYERS_TO_SHOW; i++)
        {
            var refId = randomPlayers[i].GetField("r").str;
            var name = randomPlayers[i].GetField("n").str;
            var fbId = randomPlayers[i].GetField("fb").str;
            ProfileData userProfile = ProfileManager.GetProfileData(refId, false);

            // Rejects entries with an empty name or id, the user themselves, players already
            // recorded, players in openGameRidMap, and blocked players.
            if (name == "" || refId == "" || refId == UserWrapper.SyncId || refIdSet.Contains(refId) || UIController.instance.openGameRidMap.Contains(refId) || Game.BlockUserSurfacing(refId))
            {
                continue;
            }

            if (userProfile != null && userProfile.isOnline())
            {
                if (fbId != "")
                {
                    if (!hasRecentlyPlayedFrnd)
                    {
                        CreateAndAddPanel(new PlayerInfo(name, fbId, refId), "other");
                        hasRecentlyPlayedFrnd = true;
                        count++;
                    }
                    else
                    {
                        obj3 = new PlayerInfo(name, fbId, refId);
                    }
                }
                else
                {
                    if (obj1 == null)
                    {
                        obj1 = new PlayerInfo(name, fbId, refId);
                    }
                    else
                    {
                        obj3 = new PlayerInfo(name, fbId, refId);
                    }
                }
            }
            else
            {
                if (obj2 == null)
                {
                    obj2 = new PlayerInfo(name, fbId, refId);
                }
                else
                {
                    obj3 = new PlayerInfo(name, fbId, refId);
                }
            }

            // Every candidate that passes is recorded, even if it is only held or later dropped,
            // so it cannot reappear as a mutual friend or a bot.
            refIdSet.Add(refId);
        }

        // Held candidates fill the free slots in the order obj1, obj3, obj2; with a cap of 3 and
        // one friend already added, obj1 and obj3 are shown and obj2 is dropped.
        if (obj1 != null && count < MAX_PLAYERS_TO_SHOW)
        {
            CreateAndAddPanel(obj1, "other");
            count++;
        }

        if (obj3 != null && count < MAX_PLAYERS_TO_SHOW)
        {
            CreateAndAddPanel(obj3, "other");
            count++;
        }

        if (obj2 != null && count < MAX_PLAYERS_TO_SHOW)
        {
            CreateAndAddPanel(obj2, "other");
            count++;
        }

        // Only for users past the new-user turn count. At most one mutual friend is added, because
        // the loop breaks after the first match.
        if (Game.TotalTurnCount > Runtime.NewUserPropertyTurnCount && count < MAX_PLAYERS_TO_SHOW)
        {
            if (FriendsDataManager.psMutualFriends.Count > 0)
            {
                for (int i = 0; i < FriendsDataManager.psMutualFriends.Count; i++)
                {
                    var mriendRefId = FriendsDataManager.psMutualFriends.ElementAt(i).Key;
                    var userProfile = ProfileManager.GetProfileData(mriendRefId, false);
                    if (userProfile == null)
                    {
                        continue;
                    }

                    var openGamesCount = userProfile.NonPlayingOpenGames;
                    if (mriendRefId == UserWrapper.SyncId || refIdSet.Contains(mriendRefId) || userProfile.Name == "" || UIController.instance.openGameRidMap.Contains(mriendRefId) || !Util.hasPlayedInLastXDays(mriendRefId, 3) || openGamesCount > 2 || Game.BlockUserSurfacing(mriendRefId))
                    {
                        continue;
                    }

                    // With other rows present, the mutual friend is inserted second (index 1);
                    // otherwise it becomes the first row.
                    if (count > 0)
                    {
                        CreateAndAddPanel(new PlayerInfo(userProfile.Name, userProfile.FbId, userProfile.RefId), "mutual", 1);
                    }
                    else
                    {
                        CreateAndAddPanel(new PlayerInfo(userProfile.Name, userProfile.FbId, userProfile.RefId), "mutual");
                    }

                    count++;
                    break;
                }
            }
        }

        // The new-user test also lets this block run, but botsCount is still the number of free
        // slots, so a full list adds no bots.
        if (Game.TotalTurnCount < Runtime.NewUserPropertyTurnCount || count < MAX_PLAYERS_TO_SHOW)
        {
            var botsCount = MAX_PLAYERS_TO_SHOW - count;

            for (int i = 0; i < botsCount; i++)
            {
                // Retries until the bot is online, unused, unblocked, not the current opponent and
                // not id 56. If no bot qualifies, no more bots are added.
                if (!HasEligibleBot())
                {
                    break;
                }

                var id = PSUtil.getRandomIntInRange(0, 56);
                Dictionary<string, string> info = Constants.GET_BOT_INFO(id);
                var userProfile = ProfileManager.GetProfileData(info["refid"], false);

                // Tests the same conditions as HasEligibleBot, so the loop ends once a random draw
                // lands on an id that method would accept.
                while (id == 56 || Constants.GET_BOT_INFO(id)["refid"] == GameController.data.CurrentGame.GetOpponentRefId() || userProfile == null || !userProfile.isOnline() || refIdSet.Contains(userProfile.RefId) || Game.BlockUserSurfacing(userProfile.RefId))
                {
                    id = PSUtil.getRandomIntInRange(0, 56);
                    info = Constants.GET_BOT_INFO(id);
                    userProfile = ProfileManager.GetProfileData(info["refid"], false);
                }

                // A single bot goes to index 1. With several bots, each is inserted at index 0, so
                // later bots end up ahead of earlier ones and of the other players.
                if (botsCount == 1)
                {
                    CreateAndAddPanel(new PlayerInfo(info["name"], info["pic"], info["refid"]), "multi_bot", 1, true);
                }
                else
                {
                    CreateAndAddPanel(new PlayerInfo(info["name"], info["pic"], info["refid"]), "multi_bot", 0, true);
                }

                refIdSet.Add(userProfile.RefId);
                count++;
            }
        }
    }

    /// <summary>
    /// Scans bot ids 0 to 55 and returns true at the first one that is not the current opponent,
    /// has a profile, is online, is not recorded yet and is not blocked.
    /// </summary>
    private bool HasEligibleBot()
    {
        for (int b = 0; b < 56; b++)
        {
            var bInfo = Constants.GET_BOT_INFO(b);
            var bProfile = ProfileManager.GetProfileData(bInfo["refid"], false);
            if (bInfo["refid"] != GameController.data.CurrentGame.GetOpponentRefId() && bProfile != null && bProfile.isOnline() && !refIdSet.Contains(bProfile.RefId) && !Game.BlockUserSurfacing(bProfile.RefId))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks bots as BotOnline and other players as Online or Active from their stored profile.
    /// With an index, the row goes to that position in both panelsList and content's children,
    /// keeping the two orders aligned; without one, it is appended, which Instantiate's default
    /// last-child placement matches. Every row stays inactive until ShowList runs.
    /// </summary>
    public void CreateAndAddPanel(PlayerInfo obj, string trackG, int insertAtIndex = -1, bool isOnlineBot = false)
    {
        panel = Instantiate(friendPanelPrefab, content.transform);
        FriendPanel.Type playerStatus;
        if (isOnlineBot)
        {
            playerStatus = FriendPanel.Type.BotOnline;
        }
        else
        {
            ProfileData userProfile = ProfileManager.GetProfileData(obj.RefId, false);
            playerStatus = (userProfile != null && userProfile.isOnline())
                ? FriendPanel.Type.Online
                : FriendPanel.Type.Active;
        }

        var friend = panel.GetComponent<StartMoreGamesPanel>();
        friend.initFriendPanel(obj, playerStatus);

        if (insertAtIndex != -1)
        {
            panelsList.Insert(insertAtIndex, panel);
            panel.transform.SetSiblingIndex(insertAtIndex);
        }
        else
        {
            panelsList.Add(panel);
        }

        panel.SetActive(false);
    }

    /// <summary>
    /// The invite panel becomes the last child, so with two player rows it sits at index 2 and is
    /// selected by default. Rows are shown only when at least two were built. The session view
    /// count updated at the end feeds CanShowStartMoreGamesPopup.
    /// </summary>
    public void ShowList()
    {
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "more_games", "view", "", "", "", "");
        if (showInvitePanel)
        {
            invitePanel.transform.SetParent(content.transform);
            invitePanel.SetActive(true);
            invitePanel.transform.SetAsLastSibling();
        }

        if (panelsList.Count >= 2)
        {
            for (int i = 0; i < panelsList.Count; i++)
            {
                panelsList[i].SetActive(true);
            }

            // Without the invite panel, the third player row is the last one, so its divider line
            // is hidden.
            if (!showInvitePanel)
            {
                panelsList[2].GetComponent<StartMoreGamesPanel>().partitionLine.SetActive(false);
            }
        }

        GameController.data.ToggleCamera(false);
        GameController.data.paused = true;
        Game.PrevSMGPopupTime = PSUtil.GetCurrentTimestamp();
        LocalSessionDataManager.SmgPopupViews++;
    }

    public void CloseClicked()
    { 
        CheckHide();
    }

    /// <summary>
    /// Undoes ShowList's pause and camera change before the popup hides.
    /// </summary>
    public override void DoBeforeHide()
    {
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "more_games", "close", "", "", "", "");
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
        GameController.data.CheckAndShowChatSuggestionsPopupVar1(true);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(rectpanel, overlay).OnComplete(outroCallback.Invoke);
    }


    public void NotNowButtonClicked()
    {
        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "more_games", "close", "", "", "", "");
        CheckHide();
    }

    /// <summary>
    /// Switches from the scrabblePrefab view back to the main camera and canvas before starting the
    /// invite flow.
    /// </summary>
    public void StartInviteGame()
    {
        UIController.instance.scrabblePrefab.SetActive(false);
        UIController.instance.mainCamera.SetActive(true);
        UIController.instance.mainCanvas.SetActive(true);
        UIController.instance.StartInviteGame("more_games");
    }

    public void SetStartGameButtonState()
    {
        if (selectedIndexList.Count == 0)
        {
            startGameButton.enabled = false;
        }
        else
        {
            startGameButton.enabled = true;
        }
    }

    /// <summary>
    /// Each selected index resolves to a child of content. An invite row (type None) opens the
    /// invite flow when it is the only selection and otherwise creates an invite game. The first
    /// selected player starts in the foreground through StartNewGame; each later player becomes a
    /// classic game synced to the server. Selection order, not row order, picks the foreground
    /// game.
    /// </summary>
    public void StartGameButtonClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("dialog", GameController.currentGame.GameId, "", "more_games", "start_game", selectedIndexList.Count.ToString(), "", "", "");

        var firstFriendRoundStart = 0;
        for (int i = 0; i < selectedIndexList.Count; i++)
        {
            var tempChild = content.transform.GetChild(selectedIndexList[i]);
            var tempStartMoreGamesPanel = tempChild.GetComponent<StartMoreGamesPanel>();
            if (tempStartMoreGamesPanel.panelType == FriendPanel.Type.None)
            {
                if (selectedIndexList.Count == 1)
                {
                    StartInviteGame();
                }
                else
                {
                    UIController.instance.CreateNewInviteGame("more_games");
                }
            }
            else
            {
                string refId = tempStartMoreGamesPanel.refId;
                string fbId = tempStartMoreGamesPanel.fbId;
                string pName = tempStartMoreGamesPanel.pName;

                if (firstFriendRoundStart == 0)
                {
                    StartNewGame(new PlayerInfo(pName, fbId, refId));
                    firstFriendRoundStart++;
                }
                else
                {
                    var multiPlayerGame = new MultiPlayerGame();
                    multiPlayerGame.CreateNewGame(refId, fbId, pName, GRIDTYPE.CLASSIC);
                    multiPlayerGame.syncToServer(true);
                    multiPlayerGame.StoreGameStartTracking(FriendsDataManager.TypeOfFriend(refId), "more_games", "", refId);
                }
            }
        }

        CheckHide();
    }

    private void StartNewGame(PlayerInfo obj)
    {
        UIController.instance.scrabblePrefab.SetActive(false);
        UIController.instance.mainCamera.SetActive(true);
        UIController.instance.mainCanvas.SetActive(true);

        var typeOfFriend = FriendsDataManager.TypeOfFriend(obj.RefId);
        UIController.instance.CreateNewGame(obj, typeOfFriend, "more_games", "");
    }

    /// <summary>
    /// Passes only with no quest-complete popup, a current game that is neither against %BOT% nor
    /// solo, an empty ymList, and not a D0 FTUE game under D0Ftue 1. Then it needs at least
    /// initialMgTurnCount turns (6 when D0Ftue is 1, else 4) with no cooldown, or install day with
    /// turns at SMGSecondSurfacingTurnCount and fewer than 2 session views.
    /// </summary>
    public static bool CanShowStartMoreGamesPopup()
    {
        var initialMgTurnCount = Experiments.D0Ftue == 1 ? 6 : 4;
        if (
            UIController.instance.questCompletePopup == null
            && GameController.currentGame != null
            && GameController.currentGame.GetOpponentRefId() != "%BOT%"
            && !GameController.currentGame.isSoloPlayGame()
        )
        {
            if (
                UIController.ymList.Count == 0
                && (!GameController.currentGame.isD0FtueGame() || !(Experiments.D0Ftue == 1))
                && (
                    (Game.TotalTurnCount >= initialMgTurnCount && !GameController.IsStartMoreGamesPopupInCd)
                    || (
                        Util.GetDaysSinceInstall() == 0
                        && Game.TotalTurnCount >= Runtime.SMGSecondSurfacingTurnCount
                        && LocalSessionDataManager.SmgPopupViews < MAX_VIEW_COUNT_SMG_POPUP_ON_3RD_D0_GAME
                    )
                )
            )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Defers to GameController to show the panel and does nothing when GameController.data is
    /// null.
    /// </summary>
    public static void PopupManagerAlternateCallback()
    {
        if (GameController.data != null)
        {
            GameController.data.ShowStartMoreGamesPanel();
        }
    }
}
