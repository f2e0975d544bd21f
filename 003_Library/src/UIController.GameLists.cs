/*
 * Keeps the player's multiplayer games in UIController's lists. The open games live in mlGameList,
 * which is split into tmList (this user played last) and ymList (the opponent played last), and
 * openGameRidMap holds an opponent key for each open game. Completed games go into compGameList,
 * which is split into grList and cmpList. Batches arrive through AppendGamesToOpenGamesList and
 * PopulateCompletedGames, and single games through UpdateMpGameList. MakeYmTmLists and
 * MakeGrCmList rebuild and trim the split lists. Expired games wait in gamesExpired until
 * ForfeitExpiredGames runs after launchStuffDone, and open games persist to "openGames2.dat",
 * joined by the "[*]" separator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Facebook.Unity;
using WELREREN;

// ReSharper disable PossibleNullReferenceException
#pragma warning disable 618
public partial class UIController : MonoBehaviour
{
    /// <summary>
    /// Merges a batch into the existing open lists without clearing them. An empty batch does
    /// nothing at all, including the forfeit pass.
    /// </summary>
    public void AppendGamesToOpenGamesList(List<MultiPlayerGame> list)
    {
        if (list.Count > 0)
        {
            foreach (var gameObj in list)
            {
                // Solo-play games are never listed as open games.
                if (gameObj.isSoloPlayGame()) continue;
                mlGameList.Add(gameObj);
                // The opponent key is the invitee's "nm" field for contact invites and
                // GetOpponentRefId for every other game.
                if(gameObj.isContactInviteGame())
                    openGameRidMap.Add(gameObj.Player2Info["nm"]);
                else
                    openGameRidMap.Add(gameObj.GetOpponentRefId());

                // A game goes to tmList when this user made the last move, otherwise to ymList.
                // The Contains checks stop the same object being added to a list twice.
                if (gameObj.LastPlayedBy == UserWrapper.SyncId && !tmList.Contains(gameObj))
                    tmList.Add(gameObj);
                else if(!ymList.Contains(gameObj))
                    ymList.Add(gameObj);

                // Expired games are only queued here. They are forfeited later by
                // ForfeitExpiredGames.
                var shouldForfeit = gameObj.CheckIfGameShouldForfeit();
                if (shouldForfeit)
                {
                    gamesExpired.Add(gameObj);
                }
                else
                {
                    if(gameObj.isContactInviteGame())
                        openGameRidMap.Add(gameObj.Player2Info["nm"]);
                    else
                        openGameRidMap.Add(gameObj.GetOpponentRefId());
                }
                // The forfeit notification is managed for every appended game, whether it expired
                // or not.
                LocalNotifHandler.instance.ManageForfeitNotif(gameObj, 0);
            }

            // Both lists are sorted once after the whole batch, so their order does not depend on
            // the order the games arrived in.
            SortYourMoveList(ymList);
            tmList.Sort(MultiPlayerGame.ModifiedCompareToDecreasing);

            // Runs after sorting, and returns at once until launchStuffDone is set.
            ForfeitExpiredGames();
        }
    }

    //this method is super critical, and determines tmList and ymList.
    //1. the TMLIST, sorted by the last played time
    //2. ymlist, sorted by the games time fixed value in seconds
    public void MakeYmTmLists()
    {
        // Both move lists are rebuilt from scratch out of mlGameList, so this can be called after
        // any change to mlGameList.
        tmList.Clear();
        ymList.Clear();
        // Updates and completions are collected and applied after the loop, because removing from
        // mlGameList while the foreach walks it would throw InvalidOperationException.
        var listOfGamesToBeUpdated = new List<MultiPlayerGame>();
        var listOfGamesToBeMarkedComplete = new List<MultiPlayerGame>();
        // Entries are de-duplicated by GameId. If mlGameList holds two objects with the same id,
        // only the first one is placed.
        var processedGames = new HashSet<string>();
        foreach (var obj in mlGameList)
        {
            // Broadcast-initiated and solo games are kept in mlGameList but never appear in either
            // move list.
            if (obj.IsBroadcastInitatedGame() || obj.isSoloPlayGame()) continue;

            if (processedGames.Contains(obj.GameId))
            {
                continue;
            }
            processedGames.Add(obj.GameId);
            // A finished game skips the rest of the loop. After the loop it is removed from
            // mlGameList and handed to UpdateGameAsCompleted.
            if (obj.GameOver)
            {
                listOfGamesToBeMarkedComplete.Add(obj);
                continue;
            }
            if(tmList.Contains(obj) || ymList.Contains(obj))
                continue;
            if (obj.LastPlayedBy == UserWrapper.SyncId)
            {
                // A bot game gets its moves computed when rescheduleBotMove is set or no
                // notification is scheduled for its GameId. The one exception is the game stored
                // under the "FTUE_VAR_4_GAME_ID" PlayerPrefs key at TurnCount 1, which is logged
                // and skipped.
                tmList.Add(obj);
                //see if the previous local notif for it needs to be rescheduled
                if ((rescheduleBotMove || !LocalNotifHandler.instance.CheckIfGameNotifScheduled(obj.GameId))
                    && obj.Bot)
                {
                    if (!(obj.GameId == PlayerPrefs.GetString("FTUE_VAR_4_GAME_ID")
                          && obj.LastPlayedBy == UserWrapper.SyncId && obj.TurnCount == 1)) //effectively we ignore the bot scheduling in this case
                        BotMoveManager.instance.ComputeMovesForGame(obj);
                    else
                        Debug.LogError("Bypassed the bot scheduling move..");
                }
                
                // Invite games still without a DynamicLink get one created. This is done only
                // while the game waits on the opponent.
                if ((obj.isFBInviteGame() || obj.isHomeInviteFNAGame() || obj.isContactInviteGame()) && obj.DynamicLink == "")
                    obj.createNewDynamicLink();
            }
            else
            {
                // Every game not last played by this user lands here, whoever the opponent is.
                Debug.LogWarning("adding game "+obj.GameId+" to your move");
                ymList.Add(obj);
            }

            // Dirty games are synced with syncToServer(true) after the loop, not during it.
            if (obj.IsDirty)
            {
                listOfGamesToBeUpdated.Add(obj);
            }

            // The opponent key uses "fid" for FB invites, "nm" for contact invites and
            // GetOpponentRefId otherwise. Unlike AppendGamesToOpenGamesList, this method does not
            // call ForfeitExpiredGames itself.
            var shouldForfeit = obj.CheckIfGameShouldForfeit();
            if (shouldForfeit)
            {
                gamesExpired.Add(obj);
            }
            else
            {
                if(obj.isFBInviteGame())
                    openGameRidMap.Add(obj.Player2Info["fid"]);
                else if(obj.isContactInviteGame())
                    openGameRidMap.Add(obj.Player2Info["nm"]);
                else
                    openGameRidMap.Add(obj.GetOpponentRefId());
            }
            LocalNotifHandler.instance.ManageForfeitNotif(obj, 0);
        }
        foreach (var obj in listOfGamesToBeUpdated)
        {
            obj.syncToServer(true);
        }
        foreach (var obj in listOfGamesToBeMarkedComplete)
        {
            mlGameList.Remove(obj);
            UpdateGameAsCompleted(obj);
        }

        SortYourMoveList(ymList);
        tmList.Sort(MultiPlayerGame.ModifiedCompareToDecreasing);
        // Cleared so that the next rebuild schedules bot moves only for games with no pending
        // notification.
        rescheduleBotMove = false;
    }

    public void ForfeitExpiredGames()
    {
        // Does nothing until launchStuffDone is true, so games queued during launch wait for a
        // later call.
        if (!launchStuffDone)
        {
            return;
            }
            foreach (var obj in gamesExpired)
        {
                // Games already timed out for either player, or over, are passed over. Expiry is
                // checked again because the game may have moved on since it was queued.
                if (obj.GameStatus == GameStatus.ResultTimedOutP1 ||
                    obj.GameStatus == GameStatus.ResultTimedOutP2 || obj.GameOver)
                    continue;
            var shouldForfeit = obj.CheckIfGameShouldForfeit();
            if (!shouldForfeit)
                continue;
            obj.ForfeitGame();
        }
        }

    public void PopulateCompletedGames(string data)
    {
        // The response nests JSON inside a string. The "d" object holds "mpGames" as an escaped
        // string, and backslashes are stripped before it is parsed a second time, so text like
        // [{\"a\":1}] becomes [{"a":1}].
        var json = new JSONObject(data);
        var json2 = json.GetField("d");

        var stringOut = json2.GetField("mpGames").str.Replace(@"\","");
        var json1 = new JSONObject(stringOut);
        var openGamesJSON = OpenGames.getOpenGames();
        // Print returns "null" when there is no game array. In that case nothing is added or
        // saved, but the state is still set to 1 below.
        if (json1.Print() != "null")
        {
            foreach (var obj in json1.list)
            {
                var order = new MultiPlayerGame();
                order.LoadGameObjServer(obj);
                // Games against blocked users are dropped entirely.
                if(Game.IsUserBlocked(order.GetOpponentRefId())) continue;
                compGameList.Add(order);
                openGamesJSON.UpdateLastPLayedForGame(order);
                var opponentRefId = order.GetOpponentRefId();
                // A completed game leaves the open collections only when its opponent key is
                // present and the game is found in mlGameList by List.Contains. Otherwise it stays
                // open as well.
                if(!openGameRidMap.Contains(opponentRefId) || !mlGameList.Contains(order))
                    continue;
                mlGameList.Remove(order);
                if(order.isContactInviteGame())
                    openGameRidMap.Remove(order.Player2Info["nm"]);
                else openGameRidMap.Remove(opponentRefId);
            }

            // The completed list is saved first, then regrouped into grList and cmpList.
            SaveAllCompletedGames();
            MakeGrCmList();
        }

        openGamesJSON.setState(1);
    }

    private void UpdateGamesInResultSection()
    {
        // Candidates are collected first, so grList is not being enumerated while the marking
        // calls run.
        var completedGamesList = new List<MultiPlayerGame>();
        foreach (var game in grList)
        {
            if (!game.CheckIfGameCanBeMarkedCompleted()) continue;
            completedGamesList.Add(game);
        }
        foreach (var game in completedGamesList)
        {
            game.CheckAndMarkGameAsCompleted(true);
        }
    }

    private void MakeGrCmList()
    {
        // Holds the result games trimmed out of grList, which are then flagged and synced at the
        // end.
        var listToSync = new List<MultiPlayerGame>();

        foreach (var obj in compGameList)
        {
            if (obj.IsBroadcastInitatedGame() || obj.isSoloPlayGame())
                continue;

            // Games without Results go to the result section grList, and all others go to cmpList,
            // each at most once.
            if (!obj.Results && !grList.Contains(obj))
                grList.Add(obj);
            else if(!cmpList.Contains(obj))
                cmpList.Add(obj);
        }

        // After sorting, the entries at the front are the ones that RemoveAt(0) and RemoveRange(0,
        // …) drop below.
        grList.Sort(MultiPlayerGame.CompareToIncreasing);
        cmpList.Sort(MultiPlayerGame.CompareToIncreasing);

        // grList is capped at 5. With 8 entries, diff is 3, so the first three are queued for sync
        // and removed from the front, leaving 5.
        if (grList.Count > 5)
        {
            var diff = grList.Count - 5;
            for (var i = 0; i < diff; i++)
            {
                var obj = grList[i];
                listToSync.Add(obj);
            }

            for (var i = 0; i < diff; i++)
            {
                grList.RemoveAt(0);
            }
        }

        // The two lists together are capped at 10, trimmed from the front of cmpList. With grList
        // at 5 and cmpList at 9, diff is 4 and cmpList keeps 5. grList holds at most 5 here, so
        // diff never exceeds cmpList.Count.
        if (grList.Count+cmpList.Count > 10)
        {
            var diff = grList.Count+cmpList.Count - 10;
            cmpList.RemoveRange(0, diff);
        }

        foreach (var obj in listToSync)
        {
            // Each trimmed game is marked as having results, tagged "make_grcm_list", and synced
            // with false.
            obj.SetResults(true, "make_grcm_list");
            obj.syncToServer(false);
        }

        // Only raises a flag; the save of completed games happens elsewhere.
        saveForCompletedGames = true;
        UpdateGamesInResultSection();
    }

    /// <summary>
    ///     *Called from Multiplayer.cs* to update the state of the object, and redraw the list for multiplayer games.
    ///     Decide how you want to sort and do it here. Ideally, always keep it sorted, and if you want, insert the
    ///     newly received object in the right place in this function. Do not sort it with every mutation of the game
    ///     object.
    /// </summary>
    /// <param name="mpGameObj">the received game object to update.</param>
    /// <param name="forceUpdate">force update the object->panel when repopulating</param>
    /// <param name="repopulateList">set to false to optimize for not repopulating the main list screen</param>
    public bool UpdateMpGameList(MultiPlayerGame mpGameObj, bool forceUpdate = false, bool repopulateList = true)
    {
        // When the board is showing this very game, its last-word display is refreshed before the
        // lists change.
        if (Util.CurScreen == (int) ScreenNumbers.GameBoardScreen && GameController.data != null &&
            GameController.currentGame.GameId == mpGameObj.GameId)
        {
            GameController.data.UpdateLastWordPlayedTemp(mpGameObj);
        }

        // With no game-list screen alive, only the data is updated: no panels are made and
        // openGameRidMap is left untouched. This branch always returns true.
        if (MpGameList.instance == null)
        {
            //remove previous game and load new
            MultiPlayerGame prevGame = null;
            // The loop breaks right after removing the match, so the list is never enumerated
            // after it has been modified.
            foreach (var obj in mlGameList)
            {
                if (obj.GameId != mpGameObj.GameId) continue;
                prevGame = obj;
                if (ymList.Contains(obj))
                {
                    ymList.Remove(obj);
                }
                else if (tmList.Contains(obj))
                {
                    tmList.Remove(obj);
                }

                mlGameList.Remove(prevGame);
                break;
            }            
            mlGameList.Add(mpGameObj);
            // The new object is added to mlGameList first; broadcast and solo games then stay out
            // of both move lists.
            if (!mpGameObj.IsBroadcastInitatedGame() && !mpGameObj.isSoloPlayGame())
            {
                if (mpGameObj.LastPlayedBy == UserWrapper.SyncId)
                {
                    tmList.Add(mpGameObj);
                }
                else
                {
                    ymList.Add(mpGameObj);
                }

                // inFrontOfCurrentGame is true when the update is for a game other than the one on
                // the board.
                if (GameBoardBottomHUD.instance != null)
                {
                    var inFrontOfCurrentGame = false;
                    if (mpGameObj.GameId != GameController.currentGame.GameId)
                    {
                        inFrontOfCurrentGame = true;
                    }

                    GameBoardBottomHUD.instance.UpdateNewNextGameButtons(inFrontOfCurrentGame);
                }
            }
            SaveAllOpenGames();
            return true;
        }

        var updatableGame = true;

        forceUpdate = true;
        //remove previous game and load new
        foreach (var obj in mlGameList)
        {
            // Games are matched by GameId, and only the first match is handled because of the
            // break below.
            if (obj.GameId != mpGameObj.GameId) continue;

            if (obj.GameStatus != mpGameObj.GameStatus) forceUpdate = true;

            if (mpGameObj.TurnCount > obj.TurnCount || forceUpdate)
            {
                mlGameList.Remove(obj);
                if(obj.isContactInviteGame())
                    openGameRidMap.Remove(obj.Player2Info["nm"]);
                else
                    openGameRidMap.Remove(obj.GetOpponentRefId());

                if (tmList.Contains(obj))
                {
                    tmList.Remove(obj);
                    // When a section empties, its section object on the list screen is hidden.
                    if (tmList.Count == 0)
                    {
                        MpGameList.instance.theirMoveType.SetActive(false);
                    }
                }
                else if (ymList.Contains(obj))
                {
                    ymList.Remove(obj);
                    if (ymList.Count == 0)
                    {
                        MpGameList.instance.yourMoveType.SetActive(false);
                    }
                }
                else if (obj.IsBroadcastInitatedGame() || obj.isSoloPlayGame())
                {
                    updatableGame = true;
                }
                else
                {
                    updatableGame = true;
                }
            }
            else
            {
                updatableGame = false;
            }
            break;
        }

        // When the incoming game is not applied, the method returns false and nothing is added,
        // saved or redrawn.
        if (!updatableGame) return false;

        //add new
        mlGameList.Add(mpGameObj);
        
        // The new entry's opponent key follows the same fid / nm / ref-id choice as MakeYmTmLists.
        if(mpGameObj.isFBInviteGame())
            openGameRidMap.Add(mpGameObj.Player2Info["fid"]);
        else if(mpGameObj.isContactInviteGame())
            openGameRidMap.Add(mpGameObj.Player2Info["nm"]);
        else
            openGameRidMap.Add(mpGameObj.GetOpponentRefId());
        
        // Both saves run before any panel work, so the stored state is current even if the UI
        // branch returns early.
        LocalNotifHandler.instance.ManageForfeitNotif(mpGameObj);
        SaveAllOpenGames();
        SaveAllCompletedGames();
        // The old panel for this GameId is removed first, because Dictionary.Add below would throw
        // on a duplicate key.
        var panelMap = MpGameList.instance.HomePanelMap;
        if (panelMap.ContainsKey(mpGameObj.GameId))
        {
            GameObject panelToDestroy;
            panelMap.TryGetValue(mpGameObj.GameId, out panelToDestroy);

            if (panelToDestroy != null)
            {
                // Detaching and deactivating takes the panel out of layout at once, since Destroy
                // only takes effect at the end of the frame.
                panelToDestroy.transform.SetParent(null);
                panelToDestroy.SetActive(false);
                Destroy(panelToDestroy);
            }

            panelMap.Remove(mpGameObj.GameId);
        }

        // These games stay in mlGameList and on disk, but get no panel and no move-list entry.
        if (mpGameObj.IsBroadcastInitatedGame() || mpGameObj.isSoloPlayGame())
        {
            Logger.Log(LogTypes.Multiplayer, "Will not store the game in tmlist or ymlist. Also not instantiating");
            return true;
        }


        // Each section's container is created lazily under panelContainer and moved to the last
        // sibling so it sits below the existing content.
        if (mpGameObj.LastPlayedBy == UserWrapper.SyncId)
        {
            if (MpGameList.instance.theirMovePanelContainer == null)
            {
                MpGameList.instance.theirMovePanelContainer =
                    GameObject.Instantiate(MpGameList.instance.mpGameContainerPrefab,
                        MpGameList.instance.panelContainer.transform);
                MpGameList.instance.theirMovePanelContainer.transform.SetAsLastSibling();
            }

            GameObject panelToAdd;
            panelToAdd = GameObject.Instantiate(MpGameList.instance.TheirMovePanelPrefab,
                    MpGameList.instance.theirMovePanelContainer.transform);
            panelToAdd.GetComponent<GamePanel>().selfGame = mpGameObj;
            panelMap.Add(mpGameObj.GameId, panelToAdd);
            TheirMovePanel theirObj = panelToAdd.GetComponent<TheirMovePanel>();
            theirObj.init(mpGameObj, ContinueGame);

            // Each new entry is appended and the list re-sorted, so the list stays in order after
            // a single insert.
            tmList.Add(mpGameObj);
            tmList.Sort(MultiPlayerGame.ModifiedCompareToDecreasing);
        }
        else
        {
            if (MpGameList.instance.yourMovePanelContainer == null)
            {
                MpGameList.instance.yourMovePanelContainer =
                    GameObject.Instantiate(MpGameList.instance.mpGameContainerPrefab,
                        MpGameList.instance.panelContainer.transform);
                MpGameList.instance.yourMovePanelContainer.transform.SetAsLastSibling();
            }

            GameObject panelToAdd;
            panelToAdd = GameObject.Instantiate(MpGameList.instance.YourMovePanelPrefab,
                MpGameList.instance.yourMovePanelContainer.transform);
            panelToAdd.GetComponent<GamePanel>().selfGame = mpGameObj;
            panelMap.Add(mpGameObj.GameId, panelToAdd);
            YourMovePanel yourObj = panelToAdd.GetComponent<YourMovePanel>();
            yourObj.init(mpGameObj, ContinueGame);
            ymList.Add(mpGameObj);
            // Only a your-move insert refreshes the next-game buttons on the board HUD.
            SortYourMoveList(ymList);
            if (GameBoardBottomHUD.instance != null)
            {
                var inFrontOfCurrentGame = false;
                if (mpGameObj.GameId != GameController.currentGame.GameId)
                {
                    inFrontOfCurrentGame = true;
                }

                GameBoardBottomHUD.instance.UpdateNewNextGameButtons(inFrontOfCurrentGame);
            }
        }

        // The main list is redrawn only when the caller allows it and the list screen is current
        // or on top.
        if (repopulateList && (Util.CurScreen == (int)ScreenNumbers.GameListScreen ||
                               PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2))))
        {
            MpGameList.instance.RepopulateMainList();
        }

        return true;
    }

    public List<MultiPlayerGame> GetYourMoveList()
    {
        return ymList;
    }

    public List<MultiPlayerGame> GetTheirMoveList()
    {
        return tmList;
    }

    public void GetLastWordScrore(string str, string score, MultiPlayerGame obj)
    {
        // Writes its result to letterText (and letterScore) instead of returning it. A null or
        // empty id string clears letterText.
        if (string.IsNullOrEmpty(str))
        {
            letterText = "";
            return;
        }

        // str and score are comma-separated, one entry per move, and only the last entry of each
        // is used.
        var lastWordIdArr = str.Split(',');
        var scoreArray = score.Split(',');
        var lastWordIdLastElement = lastWordIdArr[lastWordIdArr.Length - 1];
        var indexArray2 = lastWordIdLastElement.Split(':');
        // When the last ':' field of the last move is the Resign or Timer code, letterText is set
        // to that code as a number string and no word is looked up.
        var indicesFieldsArr = indexArray2[indexArray2.Length - 1];

        if (indicesFieldsArr == ((int) GameUtil.SubmitSpecialCases.Resign).ToString())
        {
            letterText = ((int) GameUtil.SubmitSpecialCases.Resign).ToString();
            return;
        }

        if (indicesFieldsArr == ((int) GameUtil.SubmitSpecialCases.Timer).ToString())
        {
            letterText = ((int) GameUtil.SubmitSpecialCases.Timer).ToString();
            return;
        }

        //format of the lastWordId field "m<moveid>:indices(,)"
        var wordsArray = new String[indexArray2.Length];
        letterScore = scoreArray[scoreArray.Length - 1];

        // Each ':' field of the last move is turned into an integer and looked up in
        // WordListManager to get a word.
        for (var i = 0; i < wordsArray.Length; i++)
        {
            wordsArray[i] = WordListManager.GetWordForIndex(Convert.ToInt32(indexArray2[i]));
        }

        // Letters are read from GridMatrix at row id / GridDim and column id % GridDim. With
        // GridDim 15, tile id 37 gives row 2, column 7.
        var newLetterArray = new String[obj.NewLetterIds.Length - 1];
        for (var i = 0; i < obj.NewLetterIds.Length - 1; i++)
        {
            newLetterArray[i] = obj.GridMatrix[obj.NewLetterIds[i] / obj.GridDim, obj.NewLetterIds[i] % obj.GridDim]
                .ToString();
        }

        // For each word, counts how many of the new letters (lower-cased) it contains.
        var bestMatch = new List<int>();
        foreach (var word in wordsArray)
        {
            var wordMatchedBestcounter = 0;
            for (var i = 0; i < newLetterArray.Length; i++)
            {
                if (word.Contains(newLetterArray[i].ToLower()))
                {
                    wordMatchedBestcounter++;
                }
            }

            bestMatch.Add(wordMatchedBestcounter);
        }

        // Each count is compared with the next one, and the index moves to i + 1 whenever the next
        // is larger. With counts [1, 3, 2], the index becomes 1 and stays there.
        var indexWithMaxMatch = 0;
        for (var i = 0; i < bestMatch.Count; i++)
        {
            if (i == bestMatch.Count - 1)
            {
                break;
            }

            if (bestMatch[i] >= bestMatch[i + 1]) continue;
            indexWithMaxMatch = i + 1;
        }

        // The chosen word is stored upper-cased.
        letterText = wordsArray[indexWithMaxMatch].ToUpper();
    }

    /// <summary>
    ///     Function called when clicking on the play button on any panel in list screen. You directly go to the gameboard
    ///     screen.
    ///     This function assumes that you have already set the update mpGameList panel appropriately before calling so.
    /// </summary>
    /// <param name="obj">the multiplayer game info object</param>
    public void ContinueGame(MultiPlayerGame obj)
    {
        // A run of guards follows, and each one returns silently while another screen, animation
        // or popup is in the way.
        if (obj == null) return;
        // The opponent word animation is killed before any guard, so even a blocked call stops it.
        if (GameController.opponentWordFormedAnimationRunning)
        {
            GameController.data.opponentWordFormedAnimationSequence.Kill();
        }

        if(BroadcastController.ShowingLoadingScreen)
            return;
        if (GameOverScreen.instance != null &&
            GameOverScreen.instance.gameObject.activeSelf)
            GameOverScreen.instance.Hide();
        if (GameStartScreen.gameStartAnimInProgress) return;
        if (Util.CurScreen == (int) ScreenNumbers.FtueListScreen && FtueListScreen.instance != null &&
            FtueListScreen.instance.gameObject.activeSelf)
        {
            return;
        }
        
        if (notifPanel.activeSelf && Util.CurScreen == (int) ScreenNumbers.GameStartScreen)
        {
            return;
        }

        if (CheckAndShowForceUpgradePopup())
        {
            return;
        }

        if (Util.CurScreen == (int) ScreenNumbers.GameBoardScreen && GameController.data != null &&
            GameController.data.dictFtueOverlay.activeSelf)
        {
            return;
        }

        // Offline, the no-internet notice is shown. The method returns unless the game is a bot
        // game and its opponent id is exactly "%BOT%".
        if (!CheckForInternet(false))
        {
            ShowInPlayNotif("", "noInternet");
            if (obj.Bot == false || obj.GetOpponentRefId() != "%BOT%")
            {
                return;
            }

            //if its the bot we'll continue letting the player play
            
        }

        //check if some other screen is obscuring it.
        
        if(PSScreenManager.IsScreenAlive(typeof(BroadcastFtue))) return;
        if (MessageCenter.instance != null && MessageCenter.instance.contextualFtuePanel != null &&
            MessageCenter.instance.contextualFtuePanel.activeSelf)
            return;
        // When a bot move is animating on the board, both animation popups are told to close.
        if(Util.CurScreen==(int) ScreenNumbers.GameBoardScreen && GameController.data!=null && GameController.data.BotMoveInProgress)
        {
            SmartBotAnimationPopup.RaiseOnFinishCloseAnimationPanel();
            SoloPlayAnimationPopup.RaiseOnFinishCloseAnimationPanel();
        }
        // A visible spinner is hidden and any pending profile card is cancelled.
        if(GameController.data != null && GameController.data.spinnerLoadingScreen.activeSelf)
        {
            GameController.data.HideSpinnerLoadingScreen();
            GameController.data.CancelShowProfileCard();
        }

        //checks complete

        obj.checkAndInitOptionalFields();

        if (GameController.data != null) GameController.data.MakeBotMoveAfterAnimation();
        // Only one in-play notification type is dismissed, chosen in the order
        // default/leaderboard, quest, response time. The first two are tracked.
        if (NotifPanel.instance.DefaultNotifInView || NotifPanel.instance.LeaderboardNotifInView)
        {
            NotifPanel.instance.CrossButtonClickedOnInPlayNotif();
            Track.TrackCounter("push", "click", "in_game",
                NotifPanel.instance.trackO, "", "", "", "", "");
        }
        else if (NotifPanel.instance.QuestNotifInView)
        {
            NotifPanel.instance.CrossButtonClickedOnQuestNotif();
            Track.TrackCounter("push", "click", "in_game",
                "quest", "", "", "", "", "");
        }
        else if (NotifPanel.instance.ResponseTimeNotifInView)
        {
            NotifPanel.instance.CloseResponeTimeNotif();
        }

        if (Util.CurScreen == (int) ScreenNumbers.MessageCenter && MessageCenter.instance != null)
        {
            MessageCenter.instance.LastScreen = -1;
        }

        if (QuestDescription.instance != null)
        {
            QuestDescription.instance.DismissQuestDescPopupWithoutAnimation();
        }

        // When obj matches the pending link game by CompareTo and the FTUE gate allows it, the
        // board is left and the stored link-game instance is launched on the start screen in place
        // of obj.
        if (MultiPlayerGame.defaultLinkGameToLaunch != null &&
            MultiPlayerGame.defaultLinkGameToLaunch.CompareTo(obj) == 0 &&
            (!Experiments.D0FtueFlow || Game.HasSeenFTUE("FTUE_Sequence_1")))
        {
            if ((int) ScreenNumbers.GameBoardScreen == Util.CurScreen && GameController.data != null)
            {
                GameController.data.BackButtonClicked(true);
            }

            Util.CurScreen = (int) ScreenNumbers.GameStartAnim;
            obj = MultiPlayerGame.defaultLinkGameToLaunch;
            GameController.currentGame = obj;
            ShowGameStartScreen(obj, 0, false);
            return;
        }

        // The board is set as current before the branch; the start-screen branch overwrites it.
        Util.CurScreen = (int) ScreenNumbers.GameBoardScreen;
        // A started game where this user is player 2 opens on the start screen rather than the
        // board.
        if (obj.Player2RefId == UserWrapper.SyncId && obj.GameStatus == GameStatus.Started)
        {
            if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
                PSScreenManager.CloseActionOnFocus();
            GameController.currentGame = obj;
            Util.CurScreen = (int) ScreenNumbers.GameStartScreen;
            screenNo = GetScreenNo(Util.CurScreen);
            mainCamera.SetActive(true);
            mainCanvas.SetActive(true);
            ShowGameStartScreen(obj, screenNo, false);
        }
        else
        {
            // With no board instance yet, ShowGameBoardScreen shows a loading screen and
            // instantiates after a delay. An existing board is deactivated and shown again by the
            // screen manager.
            var langBgMaterialNeedsLoad = false;
            if (scrabblePrefab == null)
            {
                langBgMaterialNeedsLoad = true; //turn off all recycled instances of mat, first turn mat on, then come back
            }
            else
            {
                scrabblePrefab
                    .SetActive(false); //in case scrabble already exists in scene, disable it, we will activate it later on.
            }
            
            
            if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
                PSScreenManager.CloseActionOnFocus();
            GameController.currentGame = obj;
            mainCamera.SetActive(true);
            mainCanvas.SetActive(true);
            ShowGameBoardScreen(langBgMaterialNeedsLoad);
        }
    }

    public string GetGameStatus(MultiPlayerGame obj)
    {
        int gameStatus;
        // Results are phrased from this user's side. As player 1, WonP1 reads as a win; as player
        // 2 every pair is mirrored, including Declined and Rejected.
        if (UserWrapper.SyncId == obj.Player1RefId)
        {
            gameStatus = obj.GameStatus;
            if (gameStatus == GameStatus.Declined)
                return "YOU DECLINED!";
            if (gameStatus == GameStatus.Rejected)
                return "THEY DECLINED";
            if (gameStatus == GameStatus.WonP1)
                return "YOU WON!";
            if (gameStatus == GameStatus.WonP2)
                return "YOU LOST!";
            if (gameStatus == GameStatus.ResignedP1)
                return "YOU RESIGNED!";
            if (gameStatus == GameStatus.ResignedP2)
                return "THEY RESIGNED!";
            if (gameStatus == GameStatus.Draw)
                return "IT'S A DRAW!";
            if (gameStatus == GameStatus.ResultTimedOutP1)
                return "YOU TIMED OUT!";
            if (gameStatus == GameStatus.ResultTimedOutP2)
                return "THEY TIMED OUT!";
        }
        else
        {
            gameStatus = obj.GameStatus;
            if (gameStatus == GameStatus.Declined)
                return "THEY DECLINED";
            if (gameStatus == GameStatus.Rejected)
                return "YOU DECLINED!";
            if (gameStatus == GameStatus.WonP1)
                return "YOU LOST!";
            if (gameStatus == GameStatus.WonP2)
                return "YOU WON!";
            if (gameStatus == GameStatus.ResignedP1)
                return "THEY RESIGNED!";
            if (gameStatus == GameStatus.ResignedP2)
                return "YOU RESIGNED!";
            if (gameStatus == GameStatus.Draw)
                return "IT'S A DRAW!";
            if (gameStatus == GameStatus.ResultTimedOutP1)
                return "THEY TIMED OUT!";
            if (gameStatus == GameStatus.ResultTimedOutP2)
                return "YOU TIMED OUT!";
        }

        // Any status without a result, such as an ongoing game, gives an empty string.
        return "";
    }

    public void ShowGameBoardScreen(bool showLoadingScreen = false)
    {
        Debug.Log("Show gameboard called");
        // The loading overlay is themed and shown before the board is created, and the board is
        // then built from the coroutine.
        if (showLoadingScreen)
        {
            loadingIconScreen.SetActive(true);
            var img = loadingIconScreen.GetComponent<WELRERENImage>();
            img.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc,WELRERENIndexInPalette._1);
            img.OnThemedSetup();
            var grad = loadingIconScreen.GetComponent<WELRERENGradient>();
            grad.enabled = true;
            grad.OnThemedSetup();

            loadingText.text = "Loading..";
            StartCoroutine(IENUMERATOR_SHOW_GAMEBOARD);
            
        }
        else InstantiateGameBoard();
    }

    /// <summary>
    /// this method will instantiate the gameboard prefab for the game if it does not exist.
    /// </summary>
    private void InstantiateGameBoard()
    {
        // The board is instantiated once and reused on later calls; only the screen is shown
        // again.
        if (scrabblePrefab == null)
        {
            scrabblePrefab = Instantiate(ScrabblePrefabContainerGetter); //instantiate the game board
        }
        PSScreenManager.ShowScreen<GameboardScreen>();
    }

    private IEnumerator ShowGameBoard()
    {
        // WaitForSeconds uses scaled time, so the delay stretches or stops with Time.timeScale.
        yield return new WaitForSeconds(0.2f);
        InstantiateGameBoard();
    }

    /// <summary>Note this function does not fetch the new game try using the fetch game action in MpGameListV2.cs.
    /// This enables the rematch game to be created for proper use
    /// <para>
    /// specifically for this function, we need to update a few things:
    /// 1. The refId for opponent player, will be set to the refId of the opponent in the game in the MpGameList.
    /// This does not resolve the case when multiple games can exist with same opponent, but that will happen only for bot games.
    /// </para>
    /// </summary>
    public void RematchButtonClicked(MultiPlayerGame obj)
    {
        // Mini games rematch on a MINI_9 grid, and all others on CLASSIC.
        GRIDTYPE grtype = GRIDTYPE.CLASSIC;
        if (obj.IsMiniGame()) grtype = GRIDTYPE.MINI_9;
        // There are three paths: from the game-over screen, from the board while its rematch
        // button is active, and from anywhere else. Each one creates the new game against
        // whichever player is not this user.
        var isFromGameOver = false;
        if (Util.CurScreen == (int) ScreenNumbers.GameOverScreen)
        {
            isFromGameOver = true;
            GameOverScreen.instance.Hide();
        }

        ClassifierDataTracking.UpdateRematches(1);
        var newGame = new MultiPlayerGame();
        if (isFromGameOver)
        {
            scrabblePrefab.SetActive(false);
            mainCamera.SetActive(true);
            mainCanvas.SetActive(true);
            if (UserWrapper.SyncId == obj.Player1RefId)
            {
                // A rematch against an opponent whose id contains "%BOT%" creates a bot game; any
                // other opponent gets a normal game.
                if(obj.GetOpponentRefId().Contains("%BOT%"))
                    newGame.CreateNewBotGame(obj.Player2RefId, obj.Player2Info["fid"], obj.Player2Info["nm"],grtype);
                else
                    newGame.CreateNewGame(obj.Player2RefId, obj.Player2Info["fid"], obj.Player2Info["nm"],grtype);
                
            }
            else
            {
                if(obj.GetOpponentRefId().Contains("%BOT%"))
                    newGame.CreateNewBotGame(obj.Player1RefId, obj.Player1Info["fid"], obj.Player1Info["nm"],grtype);
                else
                    newGame.CreateNewGame(obj.Player1RefId, obj.Player1Info["fid"], obj.Player1Info["nm"],grtype);
            }

            Track.TrackCounter ("dialog", obj.GameIdForTracking, "", "game_over",
                "rematch", "", "", "", "");

            GameController.currentGame = newGame;
            // The game-over path passes GameOverScreen as the screen number and "game_over" as the
            // source.
            screenNo = (int) ScreenNumbers.GameOverScreen;
            Util.CurScreen = (int) ScreenNumbers.GameStartAnim;
            
            UIController.instance.ShowGameStartScreen(newGame, screenNo, false, true, "rematch", "game_over");
        }
        else if (GameController.data != null && GameBoardBottomHUD.instance.IsRematchButtonActive())
        {
            scrabblePrefab.SetActive(false);
            mainCamera.SetActive(true);
            mainCanvas.SetActive(true);
            if (UserWrapper.SyncId == obj.Player1RefId)
            {
                if(obj.GetOpponentRefId().Contains("%BOT%"))
                    newGame.CreateNewBotGame(obj.Player2RefId, obj.Player2Info["fid"], obj.Player2Info["nm"],grtype);
                else
                    newGame.CreateNewGame(obj.Player2RefId, obj.Player2Info["fid"], obj.Player2Info["nm"],grtype);

                Track.TrackCounter("game", newGame.GameIdForTracking, "rematch",
                    "", "", "", obj.Player2RefId, "", "");
            }
            else
            {
                if(obj.GetOpponentRefId().Contains("%BOT%"))
                    newGame.CreateNewBotGame(obj.Player1RefId, obj.Player1Info["fid"], obj.Player1Info["nm"],grtype);
                else
                    newGame.CreateNewGame(obj.Player1RefId, obj.Player1Info["fid"], obj.Player1Info["nm"],grtype);
                Track.TrackCounter("game", newGame.GameIdForTracking, "rematch",
                    "", "", "", obj.Player1RefId, "", "");
            }


            GameController.currentGame = newGame;
            // screenNo is taken from the board screen before CurScreen is switched to the start
            // animation.
            screenNo = GetScreenNo(Util.CurScreen);
            Util.CurScreen = (int) ScreenNumbers.GameStartAnim;
            UIController.instance.ShowGameStartScreen(newGame, Util.CurScreen, false, true, "rematch", "rematch");
        }
        else
        {
            // The fallback path leaves the board prefab and cameras untouched and reports "main"
            // as the source.
            if (UserWrapper.SyncId == obj.Player1RefId)
            {
                if(obj.GetOpponentRefId().Contains("%BOT%"))
                    newGame.CreateNewBotGame(obj.Player2RefId, obj.Player2Info["fid"], obj.Player2Info["nm"],grtype);
                else
                    newGame.CreateNewGame(obj.Player2RefId, obj.Player2Info["fid"], obj.Player2Info["nm"],grtype);
            }
            else
            {
                if(obj.GetOpponentRefId().Contains("%BOT%"))
                    newGame.CreateNewBotGame(obj.Player1RefId, obj.Player1Info["fid"], obj.Player1Info["nm"],grtype);
                else
                    newGame.CreateNewGame(obj.Player1RefId, obj.Player1Info["fid"], obj.Player1Info["nm"],grtype);
            }

            Track.TrackCounter ("dialog", obj.GameIdForTracking, "", "game_over",
                "rematch", "", "", "", "");
            GameController.currentGame = newGame;
            Util.CurScreen = (int) ScreenNumbers.GameStartAnim;
            UIController.instance.ShowGameStartScreen(newGame, Util.CurScreen, false, true, "rematch", "main");
        }
    }

    /// <summary>
    ///     Function for saving *all* the open games, recommended to be done at shutdown.
    /// </summary>
    public void SaveAllOpenGames()
    {
        // A null list skips saving and leaves saveForLocalGames unchanged.
        if (mlGameList == null)
        {
            return;
        }

        try
        {
            // Sorting is in place with the default comparer, so mlGameList itself is reordered as
            // a side effect of saving.
            mlGameList.Sort();
            var gameJsonList = new List<string>();
            foreach (var obj in mlGameList)
            {
                var json = obj.GetLocalMultiplayerGameObject();
                if (json != null)
                {
                    // Games whose local object is null are left out of the file.
                    gameJsonList.Add(json.Print());
                }
            }

            // Each game's JSON is joined with the "[*]" separator, which LoadAllOpenGames splits
            // on.
            var gameJsonString = PSUtil.ConvertStringListToString(gameJsonList,"[*]");
            Util.WriteTextToFile("openGames2.dat", gameJsonString);
            // Cleared only after a successful write.
            saveForLocalGames = false;
        }
        catch (Exception e)
        {
            // Any exception during sort, serialisation or write is handed to PSUtil.ThrowException
            // with its message.
            PSUtil.ThrowException("Exception occured while saving open games is : " + e.Message);
        }
    }

    /// <summary>
    ///     Load all the previous multiplayer games from the local persistent storage. We store the games in text files, which
    ///     are very softly encrypted.
    /// </summary>
    /// <returns></returns>
    private List<MultiPlayerGame> LoadAllOpenGames()
    {
        try
        {
            // The file is read through Util.LoadTextFromFile with the flag set to true.
            var stringOut = Util.LoadTextFromFile("openGames2.dat", true);
            var gamesJsonStringList = PSUtil.ConvertStringToStringList(stringOut, "[*]");
            var strlist = new List<MultiPlayerGame>();
            foreach (var jsonGameObj in gamesJsonStringList)
            {
                var order = new MultiPlayerGame();
                order.LoadLocalGameObj(jsonGameObj);
                // Games against blocked users are dropped while loading.
                if(Game.IsUserBlocked(order.GetOpponentRefId())) continue;
                strlist.Add(order);
            }

            return strlist;
        }
        catch (Exception)
        {
        }

        // On any exception, even partway through, the games parsed so far are discarded and an
        // empty list is returned.
        var strList = new List<MultiPlayerGame>();
        return strList;
    }
}    
