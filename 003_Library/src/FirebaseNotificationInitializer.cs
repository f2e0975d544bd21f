/*
 * Receives push payloads from Firebase Messaging and from notification-click intents, holds them
 * until the UI reports it is ready, and then sends each one to a single game action chosen by the
 * first recognised key it contains. OnMessageReceived, NotifClickReceiver and NotifDataHandler are
 * the entry points. Each one either calls HandleNotifData at once or appends to the shared
 * notifData queue, which HandleAllReceivedNotifs later drains. HandleNotifData drops any payload
 * whose printed JSON was already handled, then routes it to one ProcessKey_ method that updates
 * boards, game lists, chats, tokens or screens through static UI and game objects. Initialize must
 * run once Firebase is available so the push token reaches Game.PushId and the server.
 */
using System;
using System.Collections.Generic;
using Firebase.Extensions;
using Firebase.Messaging;
using Library;
using UnityEngine;
using UnityEngine.Events;

public class FirebaseNotificationInitializer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one; other code reaches
    /// these handlers through it.
    /// </summary>
    public static FirebaseNotificationInitializer instance;
    /// <summary>
    /// Printed JSON of every payload already handled, which HandleNotifData checks to drop
    /// duplicates; nothing here clears it, so it grows for the life of this object.
    /// </summary>
    List<String> messageReceived;
    /// <summary>
    /// Payloads that arrived before the UI was ready; the entry points append to it and
    /// HandleAllReceivedNotifs empties it.
    /// </summary>
    List<Dictionary<String, string>> notifData;
    private bool showInGameNotif = true;
    /// <summary>
    /// Returns the live list itself rather than a copy, so a caller that changes it also changes
    /// which payloads HandleNotifData treats as already seen.
    /// </summary>
    public List<string> MessageReceived => messageReceived;

    // Keeping list of tour game which sends moves and games for which normal games have been created
    // Key -> gameid of tour   and    Value -> tour game id mapped in game
    Dictionary<String, string> invitableGamesToUpdate;

    /// <summary>
    /// Creates the collections here because Unity runs Awake before Start, and Start may call
    /// NotifDataHandler, which can append to notifData straight away.
    /// </summary>
    void Awake()
    {
        instance = this;
        messageReceived = new List<string>();
        notifData = new List<Dictionary<string, string>>();
        invitableGamesToUpdate = new Dictionary<string, string>();
    }

    // Use this for initialization
    void Start()
    {
        // Notification setup is started here only when the FIRST_LAUNCH preference key already
        // exists.
        if (PlayerPrefs.HasKey("FIRST_LAUNCH"))
        {
            Util.InitializeNotification();
        }

        // Intents captured before this object started are replayed through NotifDataHandler, which
        // resets the receiver once it has processed them.
        if (IntentReceiver.instance != null)
        {
            NotifDataHandler(IntentReceiver.instance.notifData);
        }
    }

    //Called when firebase is available
    public void Initialize()
    {
        // Subscribing before requesting the token means a token issued later arrives through the
        // event, while the request below catches one issued earlier; both paths can fire, so
        // OnTokenReceived may run twice and sync twice.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;

        //for fetching the token if it has been generated before the events subscription above.
        FirebaseMessaging.GetTokenAsync().ContinueWithOnMainThread(mainThreadTask =>
        {
            // A faulted or cancelled task yields no token; in that case
            // Util.shouldInitializeNotifications is set instead of storing anything.
            if (mainThreadTask.Status == System.Threading.Tasks.TaskStatus.RanToCompletion)
            {
                // Reuses the event handler with a null sender so that both token paths store and
                // sync the token the same way.
                OnTokenReceived(null, new TokenReceivedEventArgs(mainThreadTask.Result));
                return;
            }

            Util.shouldInitializeNotifications = true;
        });
    }

    /// <summary>
    /// Stores the token as Game.PushId and calls Game.syncToServer only when UserWrapper.SyncId is
    /// not empty.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        Game.PushId = token.Token;
        Debug.Log("Received Registration Token");
        if (UserWrapper.SyncId != "")
        {
            Game.syncToServer(true);
        }
    }

    // Handler for receiving messages.
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Copies the Firebase data into a new dictionary so the payload can still be queued and
        // read after the event has returned.
        Dictionary<String, string> notifData =
            new Dictionary<String, string>(e.Message.Data);

        if (notifData != null)
        {
            // Payloads that start a friend game or launch a game are kept only if they arrive
            // within 5 timestamp units of UIController.instance.appResume and no ad is showing;
            // for example, appResume 100 and a current time of 106 give 6 > 5, so the payload is
            // discarded.
            if (notifData.ContainsKey("notifyData") || notifData.ContainsKey("gameToLaunch"))
            {
				long currTime = PSUtil.GetCurrentTimestamp();
				if (currTime - UIController.instance.appResume > 5 || AdNetwork.adShown) {
					return;
				}
            }
        }
        
        // Until the app reports loaded, the payload is queued for HandleAllReceivedNotifs instead
        // of acting on UI that may not be ready.
        if (UIController.instance.AppLoaded)
        {
            HandleNotifData(notifData);
        }
        else
        {
            this.notifData.Add(notifData);
        }
    }

    /// <summary>
    /// Must be called once the UI is ready. It processes queued payloads in arrival order and then
    /// empties the queue, so each queued payload is passed to HandleNotifData exactly once here.
    /// </summary>
    public void HandleAllReceivedNotifs()
    {
        foreach (Dictionary<string, string> data in notifData)
        {
            HandleNotifData(data);
        }

        notifData.Clear();
    }

    /// <summary>
    /// Takes one click payload as a JSON string; the literal "noIntent" means there is nothing to
    /// handle.
    /// </summary>
    public void NotifClickReceiver(string s)
    {
        Debug.Log("notif data received at firebase notif handler " + s);
        if (s == "noIntent") return;
        
        if (FTUE.FtueGameStarted)
        {
            Debug.LogError("Ftue is active. So returning from the game..");
        }

        JSONObject jdata = new JSONObject(s);
        // Unlike OnMessageReceived, this path also waits for dictionaryLoaded before acting on the
        // payload.
        if (UIController.instance.AppLoaded && UIController.instance.dictionaryLoaded)
        {
            HandleNotifData(jdata.ToDictionary());
        }
        else
        {
            notifData.Add(jdata.ToDictionary());
        }
    }

    /// <summary>
    /// Handles a batch of intent strings. A payload is acted on at once only when the app is
    /// loaded, the dictionary is loaded and the app is visible; any other payload is queued.
    /// Entries equal to "noIntent" are skipped.
    /// </summary>
    public void NotifDataHandler(List<string> notifDataList)
    {
        foreach (string s in notifDataList)
        {
            if (s == "noIntent")
            {
                continue;
            }

            JSONObject jdata = new JSONObject(s);
            if (UIController.instance.AppLoaded && UIController.instance.dictionaryLoaded && UIController.appVisible)
            {
                HandleNotifData(jdata.ToDictionary());
            }
            else
            {
                notifData.Add(jdata.ToDictionary());
            }
        }

        // Pending local notifications are triggered under the same readiness test used in the loop
        // above.
        if (UIController.instance.AppLoaded && UIController.instance.dictionaryLoaded && UIController.appVisible)
        {
            LocalNotifHandler.instance.TriggerLocalNotif();
        }
        
        // The receiver is reset after every batch, including a batch made only of "noIntent"
        // entries.
        IntentReceiver.instance.ResetData();
    }

    //Handler For Notif Based on Data
    public void HandleNotifData(Dictionary<string, string> notifData)
    {
        // Duplicate detection compares the printed JSON of the whole payload. Two payloads with
        // identical keys and values are handled once for the life of this object, while any change
        // in a value makes them distinct.
        if (notifData == null) return;
        if (notifData != null)
        {
            Debug.Log("Message received " + new JSONObject(notifData).Print());
            string msgReceived = new JSONObject(notifData).Print();
            if (messageReceived.Contains(msgReceived))
            {
                Debug.Log("Returning as data is already present..");
                return;
            }

            messageReceived.Add(msgReceived);
        }

        // Keys are tested in this fixed order and only the first match is processed; for example,
        // a payload holding both gameData and chatData updates the game and leaves the chat
        // untouched.
        if (notifData != null && notifData.ContainsKey("gameData"))
        {
            ProcessKey_gameData(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("nudgeData"))
        {
            ProcessKey_nudgeData(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("notifyData"))
        {
            ProcessKey_notifyData(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("notifyOnlineAndStart"))
        {
            ProcessKey_notifyOnlineAndStart(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("forcePsFriendRefresh"))
        {
            ProcessKey_forcePsFriendRefresh(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("gameToLaunch"))
        {
            ProcessKey_gameToLaunch(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("inviteGamesUpdated"))
        {
            ProcessKey_inviteGamesUpdated(notifData);
        }
        else if (notifData != null && (notifData.ContainsKey("com.google.firebase.dynamiclinks.DYNAMIC_LINK_DATA") || notifData.ContainsKey("profile")))
        {
        }
        else if (notifData != null && notifData.ContainsKey("REFID_FOR_GAME_LAUNCH"))
        {
            ProcessKey_REFID_FOR_GAME_LAUNCH(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("chatData"))
        {
            ProcessKey_chatData(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("SHOW_SCREEN"))
        {
            ProcessKey_showScreen(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("requestData"))
        {
            ProcessKey_requestData(notifData);
        }
        else if (notifData != null && notifData.ContainsKey("infoNotifData"))
        {
            ProcessKey_infoNotifData(notifData);
        }
        else if (PSUtil.GetPlatform() != PSUtil.PlatformServices.IOS)
        {
            // Payloads with a dynamic-link or profile key take the empty branch above, so they
            // never reach this point. Any other unrecognised payload on a non-iOS platform is
            // handed to LocalNotifHandler as a local-notification click.
            LocalNotifHandler.instance.LocalNotifClicked = notifData;
            LocalNotifHandler.instance.HandleLocalNotifClick();
        }

        // Runs after every payload that passes the duplicate check, whichever branch was taken,
        // and hides the power-up introduction if it is in progress.
        if (PowerupManager.instance != null && PowerupManager.instance.powerupIntroInProgress)
        {
            PowerupManager.instance.HidePowerUpFTUE();
        }
    }

    /// <summary>
    /// Called with a newly received game and looks up the tournament game id that
    /// ProcessKey_inviteGamesUpdated stored under that game's id. If the player is on that
    /// tournament board, the board prefab is hidden and the new game is opened in its place. The
    /// tournament game is then removed from the game lists, its home panel is destroyed and it is
    /// dropped from OpenGames. The type-panel event is raised even when no mapping exists.
    /// </summary>
    public void RemoveOldInvitableGameForId(MultiPlayerGame mp)
    {
        if (invitableGamesToUpdate.ContainsKey(mp.GameId))
        {
            string tourGameId = invitableGamesToUpdate[mp.GameId];

            if (GameController.currentGame != null && GameController.currentGame.GameId == tourGameId)
            {
                if (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf)
                {
                    UIController.instance.scrabblePrefab.SetActive(false);
                    UIController.instance.ContinueGame(mp);
                }
            }

            MultiPlayerGame tmGame = UIController.instance.GetGameReferenceFromGameId(tourGameId);

            if (tmGame != null)
            {
                //remove from tourmanent list
                UIController.instance.mlGameList.Remove(tmGame);
                // The game is removed from tmList, or from ymList only if tmList did not hold it.
                if (UIController.tmList.Contains(tmGame))
                {
                    UIController.tmList.Remove(tmGame);
                }
                else if(UIController.ymList.Contains(tmGame))
                {
                    UIController.ymList.Remove(tmGame);
                }
                
                if (MpGameList.instance.HomePanelMap.ContainsKey(tmGame.GameId))
                {
                    GameObject panel = MpGameList.instance.HomePanelMap[tmGame.GameId];
                    // The panel is removed from HomePanelMap before it is destroyed, so a later
                    // lookup cannot return the destroyed object.
                    MpGameList.instance.HomePanelMap.Remove(tmGame.GameId);
                    panel.SetActive(false);
                    Destroy(panel);
                }

                OpenGames time = OpenGames.getOpenGames();
                time.removeGame(tmGame);


            }
        }
        MpGameList.RaiseCheckAndDisableTypePanelEvent();
    }

    #region ParseNotifData

    /// <summary>
    /// Applies a game state pushed as escaped JSON under gameData to the stored game with the same
    /// id, or to a new game object if none is stored.
    /// </summary>
    private void ProcessKey_gameData(Dictionary<string, string> notifData)
    {
        string d1 = notifData["gameData"];
        Debug.Log(" Message contains data " + d1);
        // Removes every backslash so that escaped quotes parse as plain JSON; any backslash inside
        // a value is removed as well.
        d1 = d1.Replace("\\", "");
        JSONObject j = new JSONObject(d1);

        if (d1 != "")
        {
            MultiPlayerGame newGame = new MultiPlayerGame();
            newGame.LoadGameObjServer(j);

            // Bot games whose type contains "mbna" are ignored on their first turn.
            if (newGame.Bot && newGame.GameType.Contains("mbna") && newGame.TurnCount == 1)
            {
                return;
            }

            MultiPlayerGame mp = UIController.instance.GetGameReferenceFromGameId(j.GetField("id").str);
            if (mp == null)
            {
                mp = newGame;
            }

            // The opponent is whichever player is not the signed-in user; when Player1RefId equals
            // UserWrapper.SyncId, Player2RefId is used.
            String opponentId = mp.Player1RefId;
            if (mp.Player1RefId == UserWrapper.SyncId)
            {
                opponentId = mp.Player2RefId;
            }

            // The freshly parsed copy is the one tested, so a rejected update leaves the stored
            // game unchanged.
            if (!UIController.instance.CheckForUpdate(newGame))
            {
                return;
            }

            // The stored game is overwritten from the same JSON only after the check above passes.
            mp.LoadGameObjServer(j);
            mp.UpdateGameCompleteQuestProgress();
            Track.TrackCounter("game_sync", mp.GameId, "push_receive", "", mp.LastPlayed + "",
                mp.TurnCount + "", "", "", "");
            Track.TrackCounter("push", "receive", "in_game", "your_turn", "", "text", "", "", "");

            bool isOpenGame = false;
            // If the player is viewing this game's board, the board is redrawn and moves are
            // recomputed in place. isOpenGame then stays false, so no in-play banner follows.
            if (GameController.CheckIfGameBoardIsActiveOrNot(mp) && GameController.currentGame.GameId == mp.GameId)
            {
                Debug.Log("Current Screen is game screen.. Hence the board will be updated");
                UnityEngine.Debug.Log("j value is:" + j.Print());

                GameController.data.UpdateGameBoard(mp);


                GameController.data.CheckAndComputePossibleMoves();
            }
            else
            {
                // The go field marks a finished game. It is moved to the completed list but still
                // counts as open, so the banner below can appear.
                if (j.GetField("go").b)
                {
                    Debug.Log("Updating the completed game list");
                    UIController.instance.UpdateGameAsCompleted(mp, false);
                    isOpenGame = true;
                }
                else
                {
                    Debug.Log("Updating the open game list");
                    isOpenGame = UIController.instance.UpdateMpGameList(mp, false);
                    // On the player's own turn, a game the client finds to be over is finished
                    // locally and tracked as ended by the backend.
                    if (mp.CheckIfSelfTurn())
                    {
                        if (mp.CheckForGameOver())
                        {
                            mp.FinishGame();
                            Track.TrackCounter("debug", mp.GameIdForTracking, "game_over_backend", mp.GameStatus + "", "correct", "", mp.GetOpponentRefId(), "", "");
                        }
                    }
                }
            }

            // showInGameNotif is a field, not a local. It is set back to true for each move and
            // turned off only when this move comes from a broadcast bot.
            showInGameNotif = true;
            if (FriendsDataManager.TypeOfFriend(mp.GetOpponentRefId()) == "broadcast_bot")
            {
                showInGameNotif = false;
            }
            
            // The banner needs an open game, a sender that is not a broadcast bot, and an opponent
            // whose surfacing is not blocked; tapping the banner continues the game.
            if (isOpenGame && showInGameNotif && !Game.BlockUserSurfacing(mp.GetOpponentRefId()))
            {
                UIController.instance.ShowInPlayNotif(opponentId, "moveNotif", new UnityAction(() =>
                {
                    UIController.instance.ContinueGame(mp);
                }));
            }

            // The opponent's last-sync time is updated only when they made the latest move and at
            // least one turn has been played.
            if (mp.LastPlayedBy == mp.GetOpponentRefId() && mp.TurnCount > 0)
            {
                ProfileManager.UpdateLastSyncForUser(mp.GetOpponentRefId(), mp.LastPlayed, true, mp.GetOpponentName());
            }

            ClassifierDataTracking.UpdateMovesReceived(1);
            // A push with TurnCount 1 is counted both as a move and as a new game request.
            if (mp.TurnCount == 1)
            {
                ClassifierDataTracking.UpdateNewGameRequestsReceived(1);
            }
        }
    }

    /// <summary>
    /// Handles a nudge for a stored game, either opening the game directly or showing a banner that
    /// opens it when tapped.
    /// </summary>
    private void ProcessKey_nudgeData(Dictionary<string, string> notifData)
    {

        Track.TrackCounter("push", "receive", "in_game", "nudge", "", "text", "", "", "");
        string nudgeData = notifData["nudgeData"].Replace("\\", "");
        JSONObject j = new JSONObject(nudgeData);
        Debug.Log("NudgeData is: " + nudgeData);
        MultiPlayerGame mpGame = null;
        // Picks the first stored game whose id matches the nudge's gameId, unless that game is the
        // current game while Util.CurScreen is 3; in that case no game is chosen and nothing is
        // shown.
        foreach (MultiPlayerGame mp in UIController.instance.mlGameList)
        {
            if (mp.GameId == j["gameId"].str)
            {
                if (!((GameController.currentGame != null) && (GameController.currentGame.GameId == mp.GameId)) ||
                    !(Util.CurScreen == 3))
                {
                    mpGame = mp;
                    break;
                }
            }
        }

        if (mpGame != null)
        {
            if (!Game.BlockUserSurfacing(mpGame.GetOpponentRefId()))
            {
                // Right after a relaunch the game opens directly and the click is tracked at once;
                // otherwise the click is tracked only if the banner is tapped.
                if (isAppRelaunched())
                {
                    ScreenManager.screenShownOnLaunch = true;
                    UIController.instance.ContinueGame(mpGame);
                    Track.TrackCounter("push", "click", "in_game", "nudge", "", "", "", "", "");
                }
                else
                {
                    UIController.instance.ShowInPlayNotif(j["refId"].str, "nudgeNotif", new UnityAction(() =>
                    {
                        UIController.instance.ContinueGame(mpGame);
                        Track.TrackCounter("push", "click", "in_game", "nudge", "", "", "", "", "");
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Shows a fixed banner, then starts a new game with the player described by the name, fbid and
    /// refid fields.
    /// </summary>
    private void ProcessKey_notifyData(Dictionary<string, string> notifData)
    {
        UIController.instance.ShowInPlayNotif("", "New friend has joined");
        string d1 = notifData["notifyData"];
        d1 = d1.Replace("\\", "");
        JSONObject j = new JSONObject(d1);

        UIController.instance.StartNewGame(new PlayerInfo(j.GetField("name").str, j.GetField("fbid").str,
            j.GetField("refid").str));
    }

    /// <summary>
    /// Works like the notifyData path but reads oppName, oppFbId and refId, and shows no banner.
    /// </summary>
    private void ProcessKey_notifyOnlineAndStart(Dictionary<string, string> notifData)
    {
        string d1 = notifData["notifyOnlineAndStart"];
        d1 = d1.Replace("\\", "");
        JSONObject j = new JSONObject(d1);

        UIController.instance.StartNewGame(new PlayerInfo(j.GetField("oppName").str, j.GetField("oppFbId").str,
            j.GetField("refId").str));
    }

    /// <summary>
    /// Forces both friend lists to sync again; the payload's contents are not read.
    /// </summary>
    private void ProcessKey_forcePsFriendRefresh(Dictionary<string, string> notifData)
    {
        FriendsDataManager.SyncPsFriends(true);
        FriendsDataManager.SyncFriendLists(true);
    }

    /// <summary>
    /// Does nothing while the FTUE_MID_RESUME preference exists. On iOS a gameInfo field is first
    /// applied as a game update; after that, a non-empty gameToLaunch id opens the stored game with
    /// that id.
    /// </summary>
    private void ProcessKey_gameToLaunch(Dictionary<string, string> notifData)
    {
        if (PlayerPrefs.HasKey("FTUE_MID_RESUME")) return;
        string gameId = notifData["gameToLaunch"];
        bool launchGame = false;

        // The iOS gameInfo update goes onto a new game object and skips the CheckForUpdate, bot
        // and quest steps that the gameData path performs.
        if (PSUtil.GetPlatform() == PSUtil.PlatformServices.IOS)
        {
            if (notifData.ContainsKey("gameInfo"))
            {
                Debug.Log("IOS device. Found game info field.");
                string d2 = notifData["gameInfo"];
                JSONObject gameInfoAPN = new JSONObject(d2);

                MultiPlayerGame mpGame = new MultiPlayerGame();
                mpGame.LoadGameObjServer(gameInfoAPN);

                string opponentId = mpGame.Player1RefId;
                if (mpGame.Player1RefId == UserWrapper.SyncId)
                {
                    opponentId = mpGame.Player2RefId;
                }

                bool isOpenGame = false;

                //check if board is active or not...
                if (GameController.CheckIfGameBoardIsActiveOrNot(mpGame) && GameController.currentGame.GameId == mpGame.GameId)
                {
                    Debug.Log("Current Screen is game screen.. Hence the board will be updated");
                    UnityEngine.Debug.Log("j value is:" + gameInfoAPN.Print());

                    GameController.data.UpdateGameBoard(mpGame);
                }
                else
                {
                    //Check if game is over or not
                    if (gameInfoAPN.GetField("go").b)
                    {
                        UIController.instance.UpdateGameAsCompleted(mpGame);
                        isOpenGame = true;
                    }
                    else
                    {
                        isOpenGame = UIController.instance.UpdateMpGameList(mpGame);
                    }
                }

                if (isOpenGame && !Game.BlockUserSurfacing(mpGame.GetOpponentRefId()))
                {
                    UIController.instance.ShowInPlayNotif(opponentId, "moveNotif", new UnityAction(() =>
                    {
                        UIController.instance.ContinueGame(mpGame);
                    }));
                }
            }
        }

        // An empty or missing id ends the handler here, so an iOS payload may only update state
        // without opening anything.
        if (string.IsNullOrEmpty(gameId)) return;

        {
            if (UIController.instance != null)
            {
                // Only a game already known to UIController is launched; an unknown id does
                // nothing.
                MultiPlayerGame mpGame = UIController.instance.GetGameReferenceFromGameId(gameId);
                
                if (mpGame == null)
                {
                    launchGame = false;
                }
                else
                {
                    launchGame = true;
                }
                
                if (launchGame)
                {
                    // Tile animation is re-enabled before the game is continued.
                    mpGame.blockTileAnimation = false;

                    if (isAppRelaunched())
                    {
                        ScreenManager.screenShownOnLaunch = true;
                    }
                    
                    UIController.instance.ContinueGame(mpGame);
                }
            }
        }
    }

    /// <summary>
    /// The payload is a list of "first:second" pairs separated by semicolons, and the mapping is
    /// rebuilt from scratch on each call. For example, "t1:g1;na:g2" maps g1 to t1 and fetches g1,
    /// then adds no mapping for g2 but fetches it. "t3:na" instead removes game t3.
    /// </summary>
    private void ProcessKey_inviteGamesUpdated(Dictionary<string, string> notifData)
    {
        string inviteGameUpdateData = notifData["inviteGamesUpdated"];
        string[] s = inviteGameUpdateData.Split(';');

        invitableGamesToUpdate.Clear();

        foreach (string element in s)
        {
            if (element.Contains(":"))
            {
                // Only the first two parts are used; text after a second colon is ignored.
                string[] kv = element.Split(':');

                if (kv[0] != "na")
                {
                    invitableGamesToUpdate[kv[1]] = kv[0];
                }

                // A second part of "na" means the first part's game is closed if it is open, then
                // removed from the lists, its panel and OpenGames. Any other value is fetched as a
                // new game.
                if (kv[1] == "na")
                {
                    string gameId = kv[0];

                    if (GameController.currentGame != null && GameController.currentGame.GameId == gameId)
                    {
                        GameController.data.BackButtonClicked();
                    }

                    MultiPlayerGame mpGame = UIController.instance.GetGameReferenceFromGameId(gameId);

                    UIController.instance.mlGameList.Remove(mpGame);
                    UIController.tmList.Remove(mpGame);

                    if (GameController.data != null && mpGame != null)
                    {
                        if (MpGameList.instance.HomePanelMap.ContainsKey(mpGame.GameId))
                        {
                            GameObject panel = MpGameList.instance.HomePanelMap[mpGame.GameId];
                            MpGameList.instance.HomePanelMap.Remove(mpGame.GameId);
                            panel.SetActive(false);
                            Destroy(panel);
                        }
                    }

                    OpenGames time = OpenGames.getOpenGames();

                    if (mpGame != null)
                    {
                        time.removeOldInvitableGame(mpGame);
                    }
                }
                else
                {
                    MultiPlayerGame.FetchNewGame(kv[1]);
                }
            }
        }
        // After all pairs are processed, referrals are requested and the type panel is refreshed,
        // even when the payload contained no pairs.
        Game.GetReferrals();
        //need to refresh games list if in tournament panel
        MpGameList.RaiseCheckAndDisableTypePanelEvent();
    }

    /// <summary>
    /// Opens the game linked to the given ref id unless that game is over; when no game is found,
    /// nothing happens beyond a log line.
    /// </summary>
    private void ProcessKey_REFID_FOR_GAME_LAUNCH(Dictionary<string, string> notifData)
    {
        UnityEngine.Debug.Log("has key game launch..");
        string refId = string.Empty;
        refId = notifData["REFID_FOR_GAME_LAUNCH"];
        UnityEngine.Debug.Log(" refid... "+refId);
        
        
        MultiPlayerGame mpGame = UIController.instance.FindMpGameToLaunchFromChatNotif(refId);
        if (mpGame == null)
        {
            UnityEngine.Debug.Log("Mp game to launch is null");
        }
        else
        {
            UnityEngine.Debug.Log(" Mp game to launch is: " + mpGame.ToString() + " game id...  " + mpGame.GameId);
            if (!mpGame.GameOver)
            {
                if (isAppRelaunched())
                {
                    ScreenManager.screenShownOnLaunch = true;
                }
                UIController.instance.ContinueGame(mpGame);
            }
        }
    }

    private void ProcessKey_chatData(Dictionary<string, string> notifData)
    {
        UnityEngine.Debug.Log("dosen't has key game launch..");
        string refId = string.Empty;
        string d1 = notifData["chatData"];
        UnityEngine.Debug.Log("value is.."+d1);
        d1 = d1.Replace("\\", "");

        JSONObject j = new JSONObject(d1);
        refId = j.GetField("refId").str;
        // Only refIds containing "%BOT%" are handled, and only when the sender is not blocked, the
        // sender is not muted and chat is not blocked; all other chat payloads are ignored.
        if ((refId.Contains("%BOT%")) && !(Game.BlockedRefids.Contains(refId))&& !Game.CheckIfPlayerMuted(refId) &&!Game.IsChatBlocked)
        {

            string msg = j.GetField("message").str;
            // Keeps the text between the first and second colon and drops its first character; for
            // example, "Bot: hi there" becomes "hi there".
            msg = (msg.Split(':')[1]).Substring(1);

            long time = PSUtil.GetCurrentTimestampInMs();
            Chat msgchat;

            msgchat = UIController.instance.messenger.getChatForUser(refId);

            string receiverId = refId;

            // The message is stamped with the current time in milliseconds, added to the bot's
            // chat, and the chat's unread count goes up by one.
            Message m = new Message(receiverId, msg, time, msgchat.ChatId);
            msgchat.addChatMessage(m);
            msgchat.UnreadCount++;
            
            Track.TrackCounter("push","receive","in_game","chat","mp_bot","text","","","");

            // A received chat marks the bot as online in its profile when that profile is
            // available.
            ProfileData pData = ProfileManager.GetProfileData(refId,false);
            if (pData != null)
            {
                pData.SetForceBotOnline();
            }

            MultiPlayerGame notifForGame = UIController.instance.FindMpGameToLaunchFromChatNotif(m.refId);

            // On the home screen a banner opens the linked game. On screen 12 the open chat screen
            // shows the message live. On screen 3 the game screen is updated.
            if (UIController.instance.homeCanvas.activeSelf == true)
            {
                UIController.instance.ShowInPlayNotif(m.refId, "chat", new UnityAction(() =>
                {
                    UIController.instance.ContinueGame(notifForGame);
                }));
            }
            else if ((Util.CurScreen == 3) || (Util.CurScreen == 12))
            {
                if ((Util.CurScreen == 12) && (ChatScreen.instance != null))
                {
                    ChatScreen.instance.showRealTimeMessage(msgchat.ChatId,m);
                    ChatScreen.instance.InvokeScroll();
                }
                else if (GameController.data != null)
                {
                    // A banner appears only for chats from someone other than the current
                    // opponent; the in-game unread count is updated either way.
                    if (GameController.currentGame.GetOpponentRefId() != m.refId)
                    {
                        UIController.instance.ShowInPlayNotif(m.refId, "chat", new UnityAction(() =>
                        {
                            UIController.instance.ContinueGame(notifForGame);
                        }));
                    }

                    GameController.data.updateIngameUnreadCount(m.refId);
                }
            }

            // Unread counts and online status are refreshed on every screen after any bot chat is
            // handled.
            MpGameList.RaiseResetUnreadCountForPanelEvent(m.refId);
            if (MpGameList.instance != null)
            {
                MpGameList.instance.updateOnlineStatus();
            }

            if (GameController.data != null && Util.CurScreen == 3)
            {
                GameEvents.RaiseOnOpponentOnlineStatusChanged();
            }

            UIController.instance.UpdateOnlineStatusFriendsScreen();
            UnityEngine.Debug.Log("Message is: " + msg);

            if(msg == Strings.MESSAGE_PLAY_FAST)
            {
                // Records once, in PlayerPrefs, that the play-fast message has been received.
                if(!PlayerPrefs.HasKey("CHAT_MP_BOT_MSG_PLAY_FAST"))
                {
                    PlayerPrefs.SetInt("CHAT_MP_BOT_MSG_PLAY_FAST",1);
                    PlayerPrefs.Save();
                }
            }
        }
    }

    private void ProcessKey_requestData(Dictionary<string, string> notifData)
    {
        // Returns at once unless the alliance power-up is unlocked. The numeric fields must hold
        // digits and u must be "True" or "False" in any letter case, or Convert throws
        // FormatException before anything is stored; a null field converts to 0 or false.
        if (!PowerupManager.CheckIfAlliancePowerupUnlocked()) return;
        
        string d1 = notifData["requestData"];
        d1 = d1.Replace("\\", "");
        JSONObject token_params = new JSONObject(d1);
        int tok_id = Convert.ToInt32(token_params.GetField("tid").str);
        string send_rid = token_params.GetField("srid").str;
        string recv_rid = token_params.GetField("rrid").str;
        int tok_type = Convert.ToInt32(token_params.GetField("tp").str);
        bool is_bot = Convert.ToBoolean(token_params.GetField("u").str);
        long creation_time = Convert.ToInt64(token_params.GetField("c").str);
       
        Debug.LogError("=-=- TOKEN received : "+tok_id + ":"+send_rid+":"+recv_rid+":"+tok_type+":"+is_bot+":"+creation_time);

        // Tokens from a sender whose surfacing is blocked are dropped after parsing and before
        // anything is stored.
        if (Game.BlockUserSurfacing(send_rid))
        {
            return;
        }
        
        MessageCenterToken token = new MessageCenterToken(tok_id,send_rid,recv_rid,tok_type,is_bot,creation_time);

        MessageCenterDataManager.AddToTokensList(token, true);

        BottomButtonPanel.ShowOrHideFriendsTabNotifDot(true);
        FriendsScreen.RaiseOnToggleMessagePanelNotif(true);
       
        MessageCenterDataManager.ShowInPlayerNotifForAllianceHelp(token);
        
        // Requests the sender's profile only when it is not already present.
        if (!ProfileManager.CheckIfProfileExists(send_rid))
        {
            ProfileManager.SendSingleProfileSyncRequest(send_rid);
        }
        
        string action = ""; //Action for tracking - request - context
        
        // Tracking sends bot_request with a count of 0 for multi-bot friends. For other senders it
        // sends accept with the number of REQUEST tokens in the list, or claim with the number of
        // SEND tokens.
        int totalMsg = 0;
        if (FriendsDataManager.CheckIfFriendMultiBot(send_rid))
        {
            action = "bot_request";    
        }
        else if(tok_type == (int)MessageCenterToken.MessageCenterTokenType.REQUEST)
        {
            action = "accept";
             
            foreach (var token2 in MessageCenterDataManager.MsgCenterTokensList)
            {
                if (token2.Type == (int) MessageCenterToken.MessageCenterTokenType.REQUEST)
                {
                    totalMsg++;
                }
            
            }
        }
        else
        {
            action = "claim";
            foreach (var token2 in MessageCenterDataManager.MsgCenterTokensList)
            {
                if (token2.Type == (int) MessageCenterToken.MessageCenterTokenType.SEND)
                {
                    totalMsg++;
                }
            
            }
        } 
        Track.TrackCounter("request", "", Game.MessageCenterTokensEarned.ToString(), action, totalMsg.ToString(),
            "1", "", "", "");
    }

    private void ProcessKey_showScreen(Dictionary<string, string> notifData)
    {
        // Only the value "messageCenter" has an effect; any other screen name is ignored.
        string s = notifData["SHOW_SCREEN"];

        if (s.Equals("messageCenter"))
        {
            // Does nothing if the message center is already on screen.
            if (MessageCenter.instance != null && MessageCenter.instance.screen.activeSelf)
            {
                return;
            }
            
            if (isAppRelaunched())
            {
                ScreenManager.screenShownOnLaunch = true;
            }

            if (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf)
            {
                // GetHashCode on an enum value returns its underlying integer, which is how the
                // caller screen is passed as an int.
                UIController.instance.ShowMessageCenter(MessageCenter.CallerScreen.Scrabble.GetHashCode(),"friends");
            }
            else
            {
                UIController.instance.ShowMessageCenter(MessageCenter.CallerScreen.Home.GetHashCode(), "friends");
            }
        }
    }

    private void ProcessKey_infoNotifData(Dictionary<string, string> notifData)
    {
        string infoNotifData = notifData["infoNotifData"].Replace("\\", "");
        JSONObject j = new JSONObject(infoNotifData);

        string displayMessage = j.GetField("message").str;
        string displayType = j.GetField("displayType").str;
        
        // A toaster display is shown with the ERROR toaster type; any other displayType is shown
        // as an in-play banner.
        if(displayType == "toaster")
        {
            UIController.instance.ShowToaster(displayMessage, Toaster.Type.ERROR);
        }
        else
        {
            UIController.instance.ShowInPlayNotif("", displayMessage);
        }
    }

    /// <summary>
    /// Returns true only when Util.CurScreen is 1 or 11. Callers then open content directly and set
    /// screenShownOnLaunch instead of showing a banner.
    /// </summary>
    private bool isAppRelaunched()
    {
        if (Util.CurScreen == 1 || Util.CurScreen == 11)
        {
            return true;
        }

        return false;
    }
    #endregion
}
