/*
 * Runs the open-challenge ("broadcast") mini game. It creates the player's own game through
 * UIController, joins a game picked from BroadcastDataManager's list, shows and hides the
 * broadcast HUD and popups, shares a game's dynamic link, and grants a fresh game after a rewarded
 * video. Awake stores the component in the static instance, and the panel and FTUE reach it
 * through that field. A join either finishes at once for a bot game or sets a waiting flag and
 * checks it on a timer. The video path goes from AdNetwork's callback to ShowLoadingScreen, then
 * to a two-second coroutine, and ends with a single firing of onLoadingComplete.
 */
using DG.Tweening;
using frame8.Logic.Misc.Other.Extensions;
using WellaLor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BroadcastController : MonoBehaviour
{
    #region constants
    /// <summary>
    /// Used as the opponent refid when StartBroadcastGame creates a game, and searched for inside
    /// GameType when collecting joined players.
    /// </summary>
    public const string BRODCAST_USER_REFID = "mbna";
    public const string BRODCAST_USER_REFID_OLD = "bna";
    public const string PLAYPREF_KEY_BROADCAST_FTUE = "PLAYERPREF_KEY_BROADCAST_FTUE";
    public const string BROADCAST_COOLDOWN_NOTIF_TITLE = "Open Challenge available now!";
    public const string BROADCAST_COOLDOWN_NOTIF_MESSAGE = "Come back and start a new one to find more matches!";
    private const string BROADCAST_MINI_GAME_LOAD_TEXT = "Loading mini game now!";
    public const string BROADCAST_MINI_GAME_REMINDER = "1 hour left before you lose the game against <Player name>. Play Now!";
    public const int USER_PANEL_INDEX = 0;
    /// <summary>Start positions in the broadcast panel: the player's own (create) entry, then the first game to join.</summary>
    public enum BroadcastItemIndex { CreateBroadcast = USER_PANEL_INDEX, JoinBroadcast }
    public const int MAX_GAMES_CREATED_ALLOWED = 3;

    private const string INVOKE_HIDE_LOADING_SCREEN = "HideLoadingScreen";
    /// <summary>
    /// Seconds that the HideLoadingScreen coroutine waits before removing the overlay and firing
    /// onLoadingComplete.
    /// </summary>
    private const float TIME_TO_INVOKE_HIDE_LOADING_SCREEN = 2f;
    #endregion


    #region properties
    /// <summary>
    /// Assigned in Awake, so it points at whichever controller woke last.
    /// </summary>
    public static BroadcastController instance;

    [NonSerialized] public static string botBroadcastGameId = "";
    
    /// <summary>
    /// Loads the prefab on first read and caches it in the backing field, so later reads skip the
    /// loader; ShowBroadcastGameTopHUD only reads it while no HUD instance exists.
    /// </summary>
    public GameObject BroadcastGameTopHUDPrefabGetter
    {
        get
        {
            if (broadcastGameTopHUDPrefab == null)
            {
                broadcastGameTopHUDPrefab = (GameObject)WarsAssetLoader.LoadAsset(broadcastGameTopHUDPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BroadcastTopHUD", "broadcast");
            }
            return broadcastGameTopHUDPrefab;
        }
    }
    
    /// <summary>
    /// Same lazy load and cache as the top HUD getter, for the asset named BroadcastBottomHUD.
    /// </summary>
    public GameObject BroadcastGameBottomHudPrefabGetter
    {
        get
        {
            if (broadcastGameBottomHudPrefab == null)
            {
                broadcastGameBottomHudPrefab = (GameObject)WarsAssetLoader.LoadAsset(broadcastGameBottomHudPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "BroadcastBottomHUD", "broadcast");
            }
            return broadcastGameBottomHudPrefab;
        }
    }
    

    private GameObject broadcastFtuePrefab;
    private GameObject broadcastGameTopHUDPrefab;
    private GameObject broadcastGameBottomHudPrefab;
    private GameObject broadcastGameBoardPopupPrefab;
    private GameObject broadcastCarouselPrefab;
    private GameObject broadcastScrollPanelPrefab;
    private GameObject broadcastCreatePopupPrefab;
    private GameObject broadcastStartMoreGamesPopupPrefab;

    public GameObject broadcastFtue;
    private GameObject broadcastGameTopHud;
    private GameObject broadcastGameBottomHud;
    private GameObject broadcastGameboardPopup;
    private GameObject broadcastCarousel;
    private GameObject broadcastScrollPanel;
    private GameObject broadcastCreatePopup;
    private GameObject broadcastStartMoreGamesPopup;

	public GameObject BroadcastScrollPanel { get => broadcastScrollPanel;}

    public GameObject BroadcastCarousel { get => broadcastCarousel; }


    #region callbacks


    public delegate void OnSuccessfullBroadcastGameFetchComplete(MultiPlayerGame mpGame);
    public static OnSuccessfullBroadcastGameFetchComplete onSuccessfullBroadcastGameFetchComplete;
    public delegate void OnFtueShown(bool ftueShown);
    /// <summary>
    /// Raised by BroadcastFtue with true after the FTUE is shown and with false just before it
    /// hides.
    /// </summary>
    public static OnFtueShown onftueShown;
    /// <summary>
    /// Set by WatchVideo and invoked by ResetBroadcastDataAndStartNewBroadcast; it is not cleared
    /// afterwards.
    /// </summary>
    private Action onVideoSuccessfullWatched;
    /// <summary>
    /// Fired once at the end of HideLoadingScreen and then set to null, so any subscriber must
    /// subscribe again for the next loading screen.
    /// </summary>
    public static Action onLoadingComplete;
    /// <summary>
    /// Set by JoinRandomBroadcast; it is invoked and cleared when a bot join finishes or when the
    /// timed check sees success, and cleared without a call on timeout.
    /// </summary>
    private Action onBroadcastJoinComplete;

    #endregion
    #endregion
    /// <summary>
    /// True from ShowLoadingScreen until the HideLoadingScreen coroutine finishes.
    /// </summary>
    private static bool showingLoadingScreen = false;
    public static bool showBroadcastScrollPanel = false;
    public static bool ShowingLoadingScreen { get => showingLoadingScreen; }
    public GameObject BroadcastCreatePopup { get => broadcastCreatePopup; }

    public static void RaiseOnFtueShown(bool ftueShown) => (onftueShown)?.Invoke(ftueShown);




    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// BroadcastFtue.PostShow adds "mbc" to the seen list, so this returns true only until the FTUE
    /// has been shown once.
    /// </summary>
    public bool CanShowBroadcastFtue()
    {
        if (BroadcastDataManager.CheckIfBroadcastUnlocked() && !Game.HasSeenFTUE("mbc"))
        {
            return true;
        }
        else return false;
    }

    #region core methods

    /// <summary>
    /// Switching on gives the carousel its own Canvas with overrideSorting and sortingOrder 2, plus
    /// a GraphicRaycaster so it still takes clicks. Switching off removes both. In each direction
    /// the children are turned off before the change and back on after it, so each one passes
    /// through disable and enable with the new canvas setup in place.
    /// </summary>
    public void CheckAndSwitchBroadcastCanvas(bool switchOn)
    {
        if (broadcastCarousel != null)
        {
            if (switchOn)
            {
                foreach (Transform child in broadcastCarousel.transform.GetChildren())
                {
                    child.gameObject.SetActive(false);
                }
                broadcastCarousel.AddComponent<Canvas>();
                broadcastCarousel.AddComponent<GraphicRaycaster>();
                broadcastCarousel.GetComponent<Canvas>().overrideSorting = true;
                broadcastCarousel.GetComponent<Canvas>().sortingOrder = 2;
                foreach (Transform child in broadcastCarousel.transform.GetChildren())
                {
                    child.gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (Transform child in broadcastCarousel.transform.GetChildren())
                {
                    child.gameObject.SetActive(false);
                }
                // The raycaster is destroyed before the Canvas because GraphicRaycaster requires a
                // Canvas on the same object.
                Destroy(broadcastCarousel.GetComponent<GraphicRaycaster>());
                Destroy(broadcastCarousel.GetComponent<Canvas>());
                foreach (Transform child in broadcastCarousel.transform.GetChildren())
                {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Only reaches FTUE instances that have subscribed in Awake; with none alive, the call does
    /// nothing.
    /// </summary>
    public void HideBroadcastFtue()
    {
        BroadcastFtue.RaiseOnHideBroadcastFtue();
    }

    /// <summary>
    /// Without internet it shows the no-internet notice; otherwise it creates a MINI_9 game against
    /// the broadcast refid and opens it through ContinueGame.
    /// </summary>
    public void StartBroadcastGame(bool hideMpGameListScreen = false)
    {
        if (!UIController.instance.CheckForInternet())
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        else
        {
            MultiPlayerGame mpGame = new MultiPlayerGame();
            mpGame.CreateNewGame(BRODCAST_USER_REFID, "", "Broadcast", GRIDTYPE.MINI_9);
            UIController.instance.ContinueGame(mpGame);
        }
    }

    /// <summary>
    /// The parent is used only when the HUD is first created; later calls reuse the instance, move
    /// it to the last sibling so it draws on top, and run Init again.
    /// </summary>
    public void ShowBroadcastGameTopHUD(Transform parent)
    {
        if (broadcastGameTopHud == null)
        {
            broadcastGameTopHud = Instantiate(BroadcastGameTopHUDPrefabGetter, parent);
        }
        broadcastGameTopHud.transform.SetAsLastSibling();
        broadcastGameTopHud.SetActive(true);
        broadcastGameTopHud.GetComponent<BroadcastTopHUD>().Init();
    }

    /// <summary>
    /// Same reuse and ordering as the top HUD, but no Init call is made.
    /// </summary>
    public void ShowBroadcastGameBottomHUD(Transform parent)
    {
        if (broadcastGameBottomHud == null)
        {
            broadcastGameBottomHud = Instantiate(BroadcastGameBottomHudPrefabGetter, parent);
        }
        broadcastGameBottomHud.transform.SetAsLastSibling();
        broadcastGameBottomHud.SetActive(true);

    }

    public void ShowBroadcastGameBoardPopup(Transform parent, MultiPlayerGame broadCastGame)
    {
        PSScreenManager.ShowPopup<BroadcastGameboardPopup>(broadCastGame);
    }

    /// <summary>
    /// Each popup that is open is closed through its own static instance rather than through the
    /// stored GameObject.
    /// </summary>
    public void CheckAndHideBroadcastElementsFromGameBoard()
    {
        if (broadcastGameboardPopup != null && broadcastGameboardPopup.activeSelf) {
            BroadcastGameboardPopup.instance.CheckHide();
        }
        if(broadcastCreatePopup != null && broadcastCreatePopup.activeSelf)
        {
            CreateBroadcastPopup.instance.HideCalled(false);
        }
        if (broadcastStartMoreGamesPopup != null && broadcastStartMoreGamesPopup.activeSelf)
        {
            BroadcastStartMoreGamesPopup.instance.CheckHide();
        }
        
    }

    public bool IsAnyBroadcastPopupActive()
    {
        return ((broadcastGameboardPopup != null && broadcastGameboardPopup.activeSelf)
            || (broadcastCreatePopup != null && broadcastCreatePopup.activeSelf)
            || (broadcastStartMoreGamesPopup != null && broadcastStartMoreGamesPopup.activeSelf));
    }

    public bool IsBroadcastGameboardHudActive()
    {
        return ((broadcastGameTopHud != null && broadcastGameTopHud.activeSelf)
            || (broadcastGameBottomHud != null && broadcastGameBottomHud.activeSelf));

    }

    /// <summary>
    /// Each active HUD hides through its class's static instance.
    /// </summary>
    public void HideBroadcastGameboardHud()
    {
        if (broadcastGameTopHud != null && broadcastGameTopHud.activeSelf)
        {
            BroadcastTopHUD.instance.Hide();
        }
        if (broadcastGameBottomHud != null && broadcastGameBottomHud.activeSelf)
        {
            BroadcastBottomHUD.instance.Hide();
        }



    }

    /// <summary>
    /// Nothing is instantiated here: the given object is moved to anchored position (0, -586),
    /// activated, initialised and stored as broadcastCarousel. While broadcast is locked, nothing
    /// changes and any earlier carousel reference stays.
    /// </summary>
    public void ShowBroadcastCarousel(Transform parent, GameObject prefabToSpawn)
	{
        if (BroadcastDataManager.CheckIfBroadcastUnlocked())
        {
            prefabToSpawn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -586f);
            prefabToSpawn.gameObject.SetActive(true);
            prefabToSpawn.GetComponent<BroadcastCarouselPanel>().Init();
            broadcastCarousel = prefabToSpawn;

        }


	}

    /// <summary>
    /// The popup receives the number of games to show, the optional user object and the start
    /// index, for example BroadcastItemIndex.JoinBroadcast to start at the first joinable game.
    /// </summary>
    public void ShowBroadcastScrollPanel(int index, RectTransform userObject = null)
    {
        PSScreenManager.ShowPopup<BroadcastPanel>(BroadcastDataManager.BroadcastGamesToShow.Count, userObject, index);

    }

    /// <summary>
    /// Does nothing when no panel is stored. Detaching before Destroy takes the panel out of its
    /// parent at once, because Unity only destroys the object at the end of the frame; the field is
    /// then nulled.
    /// </summary>
    public void HideBroadcastScrollPanel()
    {
        if (broadcastScrollPanel == null)
            return;
        else
        {
            if (broadcastScrollPanel.activeSelf)
            {
                broadcastScrollPanel.SetActive(false);
            }
            broadcastScrollPanel.transform.SetParent(null);
            Destroy(broadcastScrollPanel);
            broadcastScrollPanel = null;

        }

    }

    /// <summary>
    /// A null game is ignored. Otherwise the game's JSON becomes the new CreatedBroadcast, the
    /// stored game data is updated, and dirtyBit is set.
    /// </summary>
    public void UpdatebroadcastCreatedObject(MultiPlayerGame mpGame, string userInfoText)
    {
        if(mpGame == null)
        {
            return;
        }
        JSONObject broadcastGameJson = new JSONObject();
        broadcastGameJson = GetBrodcastGameInfoJSON(mpGame, broadcastGameJson, userInfoText);
        BroadcastDataManager.CreatedBroadcast = new BroadcastGameInfo(broadcastGameJson);
        BroadcastDataManager.UpdateBroadcastGameData();
        BroadcastDataManager.dirtyBit = true;
    }

    /// <summary>
    /// Writes the fields into the given obj and returns the same object. The last-turn word goes
    /// under "wp" and its score under "ws", and gcc is written under "cc" with 0 as the default.
    /// </summary>
    public JSONObject GetBrodcastGameInfoJSON(MultiPlayerGame mpGame, JSONObject obj, string userInfoText, int gcc = 0)
    {
        KeyValuePair<string, string> keyValues = mpGame.GetWordScoreForLastPlayedTurn(mpGame.Player1Info);
        int score = 0;
        // If the value does not parse, TryParse sets score to 0; for example "abc" gives 0.
        int.TryParse(keyValues.Value, out score);
        obj.SetField("id", mpGame.GameId);
        obj.SetField("st", mpGame.LastPlayed);
        obj.SetField("pid", mpGame.Player1RefId);
        obj.SetField("pname", Game.Name);
        obj.SetField("pfbid", UserWrapper.FbId);
        obj.SetField("ppid", Game.ProfilePic);
        obj.SetField("aws", Game.GetAverageWordScore());
        // RoundToInt rounds halves to the even number, so 66.5 gives 66 and 67.5 gives 68.
        obj.SetField("wr", Mathf.RoundToInt(Game.WinPercentage));
        obj.SetField("wp", keyValues.Key);
        obj.SetField("ws", score);
        obj.SetField("ut", userInfoText);
        obj.SetField("cc", gcc);
        obj.SetField("bg", mpGame.Bot);


        return obj;

    }

    /// <summary>
    /// Sets the current game before the start screen opens, then advances weekly quest task 21 and
    /// the join-mini-game daily quest by 1.
    /// </summary>
    public void ShowGameStartScreen(MultiPlayerGame mpGame)
    {
        // Hide the loading screen
        UIController.instance.ToggleLoadingIconScreen(false, UIController.instance.animatingCanvas.transform, "");
        GameController.currentGame = mpGame;
        UIController.instance.ShowGameStartScreen(mpGame);
        Game.UpdateWeeklyQuestTaskProgress(21);
        Game.QuestUpdateInProgress = false;

        // Update the Daily Quest progress
        DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsJoinMiniGame, 1, "");
    }

    /// <summary>
    /// A null game falls back to the player's own created broadcast, and a visible loading icon
    /// screen is turned off before the game opens.
    /// </summary>
    public void ContinueBroadcastGame(MultiPlayerGame mpGame)
    {
        if(mpGame == null)
        {
            mpGame = UIController.instance.GetSelfCreatedBroadcastGame();
        }
        if (UIController.instance.loadingIconScreen.activeSelf)
        {
            UIController.instance.loadingIconScreen.SetActive(false);
        }
        UIController.instance.ContinueGame(mpGame);

    }

    /// <summary>
    /// Collects opponents from both game lists whose GameType contains the broadcast refid, that
    /// have at least 2 turns, whose opponent is not the broadcast refid itself, and whose own first
    /// word matches the created broadcast's word. The HashSet keeps an opponent found in both lists
    /// only once.
    /// </summary>
    public HashSet<string> GetJoindPlayersRefid()
    {
        HashSet<string> refids = new HashSet<string>();
        {
            MultiPlayerGame mp = null;
            List<MultiPlayerGame> l = UIController.ymList;
            int len = l.Count;
            for (int i = 0; i < len; ++i)
            {
                mp = l[i];
                if (mp.GameType.Contains(BRODCAST_USER_REFID) && mp.TurnCount >= 2 && mp.GetOpponentRefId() != BRODCAST_USER_REFID && ValidateWordFormedWithBroadcastWord(mp))
                {
                    refids.Add(mp.GetOpponentRefId());
                }
            }

            l = UIController.tmList;
            len = l.Count;
            for (int i = 0; i < len; ++i)
            {
                mp = l[i];
                if (mp.GameType.Contains(BRODCAST_USER_REFID) && mp.TurnCount >= 2 && mp.GetOpponentRefId() != BRODCAST_USER_REFID && ValidateWordFormedWithBroadcastWord(mp))
                {
                    refids.Add(mp.GetOpponentRefId());
                }
                
            }

        }
        return refids;
    }

    /// <summary>
    /// Returns false while no created broadcast is loaded. The player's word is the first
    /// comma-separated entry of "wl" read as a word index; for example "12,40" gives index 12, and
    /// a value that does not parse gives 0, because TryParse overwrites the -1. The broadcast word
    /// may be stored as text or as an index, and it is turned into text only when it parses as an
    /// int. The two words are compared ignoring case.
    /// </summary>
    private bool ValidateWordFormedWithBroadcastWord(MultiPlayerGame mpGame) {
        bool checkWordFormedWithBroadcastWord = false;
        if (BroadcastDataManager.CreatedBroadcast == null)
            return checkWordFormedWithBroadcastWord;
        Dictionary<string, string> turnInfo = mpGame.GetSelfInfo();
        var selfWordPlayed = turnInfo["wl"].Split(',');
        int parsedNumber = -1;
        int.TryParse(selfWordPlayed[0], out parsedNumber);
        
        string selfWord = WordListManager.GetWordForIndex(parsedNumber);
        string broadcastWord = BroadcastDataManager.CreatedBroadcast.WordPlayed;
        int parsedNumberBC = -1;
        bool isIntBC = int.TryParse(broadcastWord, out parsedNumberBC);
        if (isIntBC) {
            broadcastWord = WordListManager.GetWordForIndex(parsedNumberBC);
        }

        if (broadcastWord.ToLower() == selfWord.ToLower()) {
            checkWordFormedWithBroadcastWord = true;
        }

        return checkWordFormedWithBroadcastWord;
    }

    /// <summary>
    /// Seconds left are cut down to an int. For example, 90061 s is 1d 1h 1m 1s and gives "1d 1h
    /// left", 3700 s gives "1h ", and 300 s gives "5m ". Under a minute, or once the cooldown has
    /// passed (all parts negative), the result is "".
    /// </summary>
    public string GetCooldownTimeString()
    {
        int secsLeft = (int)(BroadcastDataManager.BroadcastGameCoolDownTime - Game.ServerTime);
        TimeSpan timeSpan = TimeSpan.FromSeconds(secsLeft);
        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        if (days > 0)
            return days.ToString() + "d " + hours.ToString() + "h left";
        else if (hours > 0)
            return hours.ToString() + "h ";
        else if (minutes > 0)
            return minutes.ToString() + "m ";
        return "";

    }



    #region sharing methods

    public void ShareOnWhatsApp(MultiPlayerGame mpGame)
    {
        SoundController.data.playTap();

        // The message is the broadcast share text followed directly by the game's dynamic link.
        Util.SendWhatsAppMessage(Library.Strings.BROADCAST_SHARE_MESSAGE + mpGame.DynamicLink);
        Util.ShowCustomToast("Share your game as Whatsapp status!", "Playing with friends is more fun", 1000);

    }

    public void ShareOnMessenger(MultiPlayerGame mpGame)
    {
        SoundController.data.playTap();
        // Shares the dynamic link with the share text to the Facebook Messenger app package.
        Util.ShareTo("com.facebook.orca", mpGame.DynamicLink, Library.Strings.BROADCAST_SHARE_MESSAGE, "", "");
    }

    public void ShareOnFacebook(MultiPlayerGame mpGame)
    {
        SoundController.data.playTap();
        FaceBookInitializer.instance.FbShareClicked(mpGame.DynamicLink);
    }

    public void ShareOnOthers(MultiPlayerGame mpGame)
    {
        SoundController.data.playTap();

        Util.OpenNativeShareDialog(Library.Strings.BROADCAST_SHARE_MESSAGE + mpGame.DynamicLink, "broadcast");
    }
    #endregion
    #endregion

    #region utility methods
    /// <summary>
    /// Reapplies the screen offset only while the FTUE object exists and is active.
    /// </summary>
    public void CheckAndSetOffsetToFtue()
    {
        if (broadcastFtue != null && broadcastFtue.activeSelf)
        {
            Util.SetScreenOffSet(broadcastFtue, false);
        }
    }

    /// <summary>
    /// The expiry setting is counted in hours; for example, start 1000 with expiry 24 gives endTime
    /// 1000 + 86400 = 87400. The game is fetched only while it has not expired and no created
    /// broadcast is loaded.
    /// </summary>
    public void CheckAndSetUserCreatedBroadcast()
    {
        long endTime = Game.CreatedBroadcastStartTime + Runtime.BroadcastGameExpiryTime * 3600;
        long serverTime = Game.ServerTime;
        if (endTime >= serverTime && BroadcastDataManager.CreatedBroadcast == null)
        {
            // fetch self created game data
            BroadcastDataManager.FetchBroadcastInfoForGameId(Game.CreatedBroadcastId);
        }
    }
    #endregion

    #region tracking methods

    public void SendGameStartTracking(MultiPlayerGame mpGame)
    {
        SendTracking(mpGame, "start", "broadcast", "main", "broadcast");
    }

    /// <summary>
    /// Counts under "game" with the game's tracking id and the opponent's refid, passing the four
    /// track values through unchanged.
    /// </summary>
    public void SendTracking(MultiPlayerGame mpGame, string track_c = "", string track_o = "",
        string track_f = "", string track_g = "")
    {
        string gameId = mpGame.GameIdForTracking;
        Track.TrackCounter("game", gameId, track_c,
            track_o, track_f, track_g, mpGame.GetOpponentRefId(),
            "", "");
    }
    #endregion

    #region IN_GAME methods

    /// <summary>
    /// The callback is stored first so that JoinBroadcast or the later timed check can run it. The
    /// game is drawn from index 1 upward, so the entry at index 0 is never picked. The list is
    /// generated once for its count and again for the lookup.
    /// </summary>
    public void JoinRandomBroadcast(Action onBroadcastJoinComplete = null, bool trackDQ = false)
    {
        this.onBroadcastJoinComplete = onBroadcastJoinComplete;
        int len = BroadcastDataManager.GenerateBroadcastGamesList().Count;
        int random = PSUtil.getRandomIntInRange(1, len - 1);
        BroadcastGameInfo broadcastGame = BroadcastDataManager.GenerateBroadcastGamesList()[random];
        if (trackDQ)
        {
            Track.TrackCounter("game", broadcastGame.GameId,
            "start", "dq", "quest_center",
            "broadcast", BroadcastController.BRODCAST_USER_REFID, "", "");
        }
        JoinBroadcast(broadcastGame,true);

    }

    /// <summary>
    /// A null info is ignored. A bot game finishes here: it is either synced straight away or shown
    /// on the start screen, then the quests advance, the join is tracked with the creator's friend
    /// type, and the callback runs once. Any other result sets the waiting flag, shows the loading
    /// text and schedules a response check. In both cases the list is regenerated afterwards.
    /// </summary>
    public void JoinBroadcast(BroadcastGameInfo broadcastGameInfo, bool showGameStartScreen = true, string track_f = "")
    {
        if (broadcastGameInfo == null)
            return;
        MultiPlayerGame mpGame = BroadcastDataManager.JoinBroadcastGame(broadcastGameInfo, showGameStartScreen);

        if (mpGame != null && mpGame.Bot)
        {
            // When the start screen is skipped, the bot game is only synced to the server.
            if (!showGameStartScreen)
            {
                mpGame.syncToServer();
            }
            else
            {
                GameController.currentGame = mpGame;
                UIController.instance.ShowGameStartScreen(mpGame);
            }
            
            Game.UpdateWeeklyQuestTaskProgress(21);
            Game.QuestUpdateInProgress = false;

            // Update the Daily Quest progress
            DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsJoinMiniGame, 1, "");

            SendTracking(mpGame, "start",
                FriendsDataManager.TypeOfFriend(broadcastGameInfo.PlayerId), track_f);
            onBroadcastJoinComplete?.Invoke();
            onBroadcastJoinComplete = null;
        }
        else
        {
            BroadcastDataManager.waitingForBroadcastJoinSuccess = true;
            UIController.instance.ToggleLoadingIconScreen(true, UIController.instance.animatingCanvas.transform, BROADCAST_MINI_GAME_LOAD_TEXT);
            InvokeCheckForBroadcastJoinResponse();
        }

        // Remove game from mpGameList to avoid rejoin
        BroadcastDataManager.GenerateBroadcastGamesList(true);
    }

    /// <summary>
    /// Runs CheckForBroadcastJoinResponse by name after the delay, which is 5 seconds unless given.
    /// </summary>
    public void InvokeCheckForBroadcastJoinResponse(float delay = 5f)
    {
        Invoke(nameof(CheckForBroadcastJoinResponse), delay);
    }

    /// <summary>
    /// If the waiting flag is still set when the timer fires, the join counts as failed: the loader
    /// is hidden, the flag is cleared, both callbacks are dropped and an error message appears.
    /// Otherwise the join callback runs once.
    /// </summary>
    public void CheckForBroadcastJoinResponse()
    {
        if (BroadcastDataManager.waitingForBroadcastJoinSuccess)
        {
            if (UIController.instance != null)
            {
                UIController.instance.ToggleLoadingIconScreen(false, UIController.instance.animatingCanvas.transform, "");
            }
            BroadcastDataManager.waitingForBroadcastJoinSuccess = false;
            onSuccessfullBroadcastGameFetchComplete = null;
            onBroadcastJoinComplete = null;
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
        else
        {
            onBroadcastJoinComplete?.Invoke();
            onBroadcastJoinComplete = null;
        }
    }
    #endregion

    #region OUT_GAME methods
    /// <summary>
    /// Assigning null before adding ShowLoadingScreen leaves it as the only handler on AdNetwork's
    /// success callback. When no video can be shown, the callback is cleared again, a warning toast
    /// appears and the failure is tracked.
    /// </summary>
    public void WatchVideo(Action action, string track_g = "")
    {
        onVideoSuccessfullWatched = action;

        AdNetwork.rewardedVideoWatchSuccessful = null;
        AdNetwork.rewardedVideoWatchSuccessful += (ShowLoadingScreen);
        bool shown = AdNetwork.instance.CheckAndShowRewardedVideo();
        if (shown)
        {
            Logger.Log(6, "Video shown successfully");
            Track.TrackCounter("dialog", "", "", "w2e", "success", track_g);
        }
        else
        {
            AdNetwork.rewardedVideoWatchSuccessful = null;
            UIController.instance.ShowToaster("Videos unavailable.Please try again later!", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "w2e_vna", "view", track_g);
            Track.TrackCounter("dialog", "", "", "w2e", "failed", track_g);
        }
    }

    /// <summary>
    /// Takes the same path as a successful rewarded video, without showing an ad.
    /// </summary>
    private void RunEditorSpecificTask()
    {
        ShowLoadingScreen();
    }

    /// <summary>
    /// Input stays off until the coroutine ends. The loading screen goes on the letter tile canvas
    /// when CurScreen is 3 or a GameboardScreen is the top tweened screen, and on the animating
    /// canvas otherwise.
    /// </summary>
    public void ShowLoadingScreen()
    {
        showingLoadingScreen = true;
        Util.EnableUserInputs(false);
        Transform parent = UIController.instance.animatingCanvas.transform;
        if (Util.CurScreen == 3 || PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
        {
            parent = GameController.data.letterTileCanvas.transform;
        }
        UIController.instance.ToggleLoadingIconScreen(true, parent, BROADCAST_MINI_GAME_LOAD_TEXT);
        StartCoroutine(HideLoadingScreen());
    }

    /// <summary>
    /// Input is enabled again only after the onLoadingComplete handlers have run, so they run while
    /// input is still blocked.
    /// </summary>
    IEnumerator HideLoadingScreen()
    {
        yield return new WaitForSeconds(TIME_TO_INVOKE_HIDE_LOADING_SCREEN);
        showingLoadingScreen = false;
        UIController.instance.ToggleLoadingIconScreen(false, UIController.instance.animatingCanvas.transform, "");
        onLoadingComplete?.Invoke();
        onLoadingComplete = null;
        Util.EnableUserInputs(true);
    }

    /// <summary>
    /// Runs through onLoadingComplete, to which BroadcastCreateScreenPanel subscribes. It calls the
    /// action stored by WatchVideo, resets broadcast data, tracks the grant and starts a new
    /// broadcast game.
    /// </summary>
    public void ResetBroadcastDataAndStartNewBroadcast()
    {
        onVideoSuccessfullWatched?.Invoke();
        BroadcastDataManager.ResetData();
        Track.TrackCounter("dialog", "", "", "w2e", "grant", "broadcast");
        StartBroadcastGame();
    }

    /// <summary>
    /// Negative time is clamped to 0, and days are left out of the format; for example, 90061 s
    /// gives "01:01:01", and an expired cooldown gives "00:00:00".
    /// </summary>
    public string GetCooldownCounetrTimeString()
    {
        int secsLeft = (int)(BroadcastDataManager.BroadcastGameCoolDownTime - Game.ServerTime);
        if (secsLeft < 0)
            secsLeft = 0;
        TimeSpan timeSpan = TimeSpan.FromSeconds(secsLeft);
        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;
        return hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");

    }

    /// <summary>
    /// Same formatting as GetCooldownTimeString, counted to the game's expiry time instead of the
    /// cooldown end.
    /// </summary>
    public string GetExpiryTimeString()
    {
        int secsLeft = (int)(BroadcastDataManager.BroadcastGameExpireTime - Game.ServerTime);
        TimeSpan timeSpan = TimeSpan.FromSeconds(secsLeft);
        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        if (days > 0)
            return days.ToString() + "d " + hours.ToString() + "h left";
        else if (hours > 0)
            return hours.ToString() + "h ";
        else if (minutes > 0)
            return minutes.ToString() + "m ";
        return "";

    }
    /// <summary>
    /// Unsubscribes from BingoPopup.DoOnClose before showing, so when it is hooked there it runs
    /// once per subscription.
    /// </summary>
    public void ShowCreateBroadcastPopup() {
       BingoPopup.DoOnClose -= instance.ShowCreateBroadcastPopup;
        PSScreenManager.ShowPopup<CreateBroadcastPopup>();
    }

    /// <summary>
    /// Same one-shot unsubscribe as ShowCreateBroadcastPopup, for the start-more-games popup.
    /// </summary>
    public void ShowBroadcastStartMoreGamesPopup()
    {
       BingoPopup.DoOnClose -= ShowBroadcastStartMoreGamesPopup;
        PSScreenManager.ShowPopup<BroadcastStartMoreGamesPopup>();
    }
    #endregion




    /// <summary>
    /// Removes the handler so a later ad success does not call into this destroyed controller.
    /// </summary>
    private void OnDestroy()
    {
        AdNetwork.rewardedVideoWatchSuccessful -= (ShowLoadingScreen);
    }
}
