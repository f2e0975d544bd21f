/*
 * A game action for the first-time flow that fills the game list with new games. param1 sets how
 * many bot games to create, and param2 sets how many games against real players taken from the
 * server's random player list. Bots are picked at random from index 0 up to 56, with bot 17 and
 * any already-used bot excluded. If the server offers fewer real players than asked for, every
 * offered player is used and bot games make up the shortfall.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class D0ftueCreateNewGames : GameAction
{
    int requiredBots;
    int requiredRealPlayers;
    int random;
    /// <summary>
    /// The loop counter is kept as a field and shared by every loop below. The later loops reset it
    /// to 0 before they start.
    /// </summary>
    int count = 0;
    /// <summary>
    /// This bot index is never picked, because it is put into the exclusion set before any draw.
    /// </summary>
    int botNumber = 17;


    public override IEnumerator GameActionLogicEnumerator()
    {
        // The logic runs synchronously, and completion is flagged and announced in the same frame.
        GameActionLogic();
        isCompleted = true;
        OnGameActionCompleted();
        yield return null;
    }

    public override void GameActionLogic()
    {
        HashSet<int> botList = new HashSet<int>();
        botList.Add(botNumber);
        // If param1 does not parse, requiredBots is 0 and no bot games are made in this first
        // pass.
        int.TryParse(param1, out requiredBots);
        bool pendingMove = false;
        for (int i = 0; i < UIController.instance.GetYourMoveList().Count; i++) {
            MultiPlayerGame game = UIController.instance.GetYourMoveList()[i];
            // The global invite and link flags are only checked inside the loop, so they count
            // only when the your-move list has at least one game.
            if (game.isInviteGame() || UIController.isDLinkInviteInstall || MultiPlayerGame.defaultLinkGameToLaunch != null || MultiPlayerGame.inviteGameToLaunch != null) {
                pendingMove = true;
                break;
            }
        }
        if(pendingMove) {
            // A pending invite or link game counts as one of the required games. For example,
            // param1 "3" with a pending invite creates 2 bot games.
            requiredBots--;
        }
        if (requiredBots > 0) {
            random = PSUtil.getRandomIntInRange(0, 56);
            // The loop redraws until requiredBots distinct bots have been used. Already-used draws
            // are skipped without counting.
            while (count < requiredBots) {
                if (!botList.Contains(random)) {
                    // A draw of 56 is turned into bot 0 after the exclusion check, so index 0
                    // stands in for it.
                    if (random == 56) {
                        random = 0;
                    }
                    botList.Add(random);
                    Dictionary<string, string> data = Constants.GET_BOT_INFO(random);
                    // These first-pass bot games are stamped with the current time and synced to
                    // the server before they are added to the list.
                    MultiPlayerGame game = UIController.instance.CreateBotStartGameWithBot(data, "");
                    game.LastPlayed = PSUtil.GetCurrentTimestamp();
                    game.syncToServer(false, false, false);
                    UIController.instance.UpdateMpGameList(game, false, true);
                    count++;
                }
                random = PSUtil.getRandomIntInRange(0, 56); ;
            }
        }

        int.TryParse(param2, out requiredRealPlayers);
        if (requiredRealPlayers > 0) {
            HashSet<int> playerIndices = new HashSet<int>();
            count = 0;
            // When there are enough server players, exactly requiredRealPlayers distinct list
            // entries are picked at random.
            if (UIController.instance.randomPlayersFromServer.Count >= requiredRealPlayers){
                List<JSONObject> realPlayers = UIController.instance.randomPlayersFromServer.list;
                while (count < requiredRealPlayers) {
                    JSONObject player = null;
                    string refId = "";
                    random = PSUtil.getRandomIntInRange(0, realPlayers.Count);
                    if (!playerIndices.Contains(random)) {
                        playerIndices.Add(random);
                        player = realPlayers[random];
                        // Each player entry's "r" field holds the refid used to look up the
                        // profile for the new game.
                        refId = player.GetField("r").str;
                        ProfileData data = ProfileManager.GetProfileData(refId, false);
                        MultiPlayerGame game = new MultiPlayerGame();
                        game.CreateNewGame(data.RefId, data.FbId, data.Name, GRIDTYPE.CLASSIC, false, 0);
                        UIController.instance.UpdateMpGameList(game, false, true);
                        count++;
                    }
                }
            } else {
                count = 0;
                List<JSONObject> realPlayers = UIController.instance.randomPlayersFromServer.list;
                int realPlayersCount = realPlayers.Count;
                // requiredBots is reused to hold the shortfall. For example, param2 "4" with 2
                // server players creates games with both players, then 2 bot games.
                requiredBots = requiredRealPlayers - realPlayersCount;
                while (count < realPlayersCount) {
                    JSONObject player = null;
                    string refId = "";
                    random = PSUtil.getRandomIntInRange(0, realPlayers.Count);
                    if (!playerIndices.Contains(random)) {
                        playerIndices.Add(random);
                        player = realPlayers[random];
                        refId = player.GetField("r").str;
                        ProfileData data = ProfileManager.GetProfileData(refId, false);
                        MultiPlayerGame game = new MultiPlayerGame();
                        game.CreateNewGame(data.RefId, data.FbId, data.Name, GRIDTYPE.CLASSIC, false, 0);
                        UIController.instance.UpdateMpGameList(game, false, true);
                        count++;
                    }
                }
                count = 0;
                random = PSUtil.getRandomIntInRange(0, 56);
                // Shortfall bots share botList with the first pass, so a bot used earlier is not
                // picked again.
                while (count < requiredBots) {
                    if (!botList.Contains(random)) {
                        if (random == 56) {
                            random = 0;
                        }
                        botList.Add(random);
                        Dictionary<string, string> data = Constants.GET_BOT_INFO(random);
                        MultiPlayerGame game = new MultiPlayerGame();
                        // Unlike the first pass, these bot games are built straight from the bot
                        // info fields and are neither timestamped nor synced here.
                        game.CreateNewGame(data["refid"], data["pic"], data["name"], GRIDTYPE.CLASSIC, false, 0);
                        UIController.instance.UpdateMpGameList(game, false, true);
                        count++;
                    }
                    random = PSUtil.getRandomIntInRange(0, 56); ;
                }
            }
        }
    }
}
