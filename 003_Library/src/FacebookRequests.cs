/*
 * Fetches the multiplayer games linked to pending Facebook app request ids and passes them to the
 * open-games list. GetGamesFromFacebookRequests sends the stored requestIds to the game server.
 * When there are none, it marks the fetch done and advances the user sync at once. ResponseHandler
 * turns a gamesFromInvites reply into inviteGames and picks the first one as inviteGameToLaunch.
 * If open-games sync is not finished, it sets gamesToHandle instead of adding the games to the
 * list, then advances the sync. RegisterGameInvite stores a link between a request and a game on
 * the server.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;


public class FacebookRequests
{
    private static string requestIds = "";
    private static List<MultiPlayerGame> inviteGames = null;
    public static bool gamesToHandle = false;
    public static bool inviteGamesFetched = false;
    public static MultiPlayerGame inviteGameToLaunch = null;

    public static string RequestIds
    {
        get { return requestIds; }
        set { requestIds = value; }
    }

    public static List<MultiPlayerGame> InviteGames
    {
        get { return inviteGames; }
    }

    public static void GetGamesFromFacebookRequests()
    {
        // An empty id string skips the server round trip but still sets inviteGamesFetched and
        // calls TriggerNextSync, so the sync chain moves on just as it does after a reply.
        if (requestIds != "")
        {
            var json = new JSONObject();
            json = UserWrapper.GetUserInfo(json);
            json.AddField("reqIds", requestIds);
            json.AddField("fbid", UserWrapper.FbId);
            json.SetField("pname", Game.Name);
            // The user fields go under d, while c and a name the handler and action;
            // ResponseHandler matches the reply's a field against gamesFromInvites.
            var jsonReq = new JSONObject();
            jsonReq.AddField("d", json);
            jsonReq.AddField("c", "fbRequest");
            jsonReq.AddField("a", "gamesFromInvites");
            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, jsonReq);
        }
        else
        {
            inviteGamesFetched = true;
            User.TriggerNextSync();
        }
    }

    public static void RegisterGameInvite(string reqId, string gameId)
    {
        var json = new JSONObject();
        json.AddField("reqId", reqId);
        json.AddField("gid", gameId);
        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "store", "fbRequest", json, true, true);
    }

    public static void ResponseHandler(string data)
    {
        var jsonData = new JSONObject(data);
        string action = jsonData.GetField("a").str;
        if (action == "gamesFromInvites")
        {
            var reqData = jsonData.GetField("d");

            // Backslashes are stripped from the mpGames string before it is parsed as JSON.
            string mpJson = reqData.GetField("mpGames").str.Replace(@"\", "");
            string oldIds = reqData.GetField("oldGameIds").str;
            var jMpGames = new JSONObject(mpJson);
            inviteGames = new List<MultiPlayerGame>();
            if (jMpGames.Print() != "null")
            {
                string[] gameIds = null;
                // oldGameIds ends with a separator that is cut off before splitting, so "g1,g2,"
                // gives ["g1","g2"]; the n-th parsed game is then paired with the n-th old id.
                if (oldIds.Length > 0)
                {
                    oldIds = oldIds.Substring(0, oldIds.Length - 1);
                    gameIds = oldIds.Split(',');
                }
                int count = 0;
                var openGames = OpenGames.getOpenGames();
                foreach (JSONObject jGame in jMpGames.list)
                {
                    var g = new MultiPlayerGame();
                    g.LoadGameObjServer(jGame);
                    inviteGames.Add(g);
                    if (gameIds != null)
                    {
                        openGames.RemoveGameFromOpponentsList(gameIds[count], g.GetOpponentRefId());
                        count++;
                    }
                }
            }

            // Before open-games sync is done, the games are not added to the UI here;
            // gamesToHandle flags them for later.
            if (User.OpenGamesSyncDone)
            {
                UIController.instance.AppendGamesToOpenGamesList(inviteGames);
                foreach (var iGame in inviteGames)
                {
                    UIController.instance.UpdateMpGameList(iGame, false, true);
                }
            }
            else
            {
                gamesToHandle = true;
            }

            if (inviteGames.Count > 0)
            {
                inviteGameToLaunch = inviteGames[0];
            }

            inviteGamesFetched = true;
            User.TriggerNextSync();
        }
        // This runs for every reply action, not only gamesFromInvites, and receives the current
        // requestIds.
        FaceBookInitializer.instance.RemoveAppRequests(requestIds);
    }

    
}
