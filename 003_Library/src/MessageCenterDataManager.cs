using System.Collections.Generic;
using UnityEngine;

/*
This class will be used to model a Token
Token Fields :
1) tokenId
2) senderRefId : sender ref id.
3) receiverRefId : reciver ref id, currently it stores the owner.
4) type : type of token (help token / chain break token)
5) used : whether or not it was used.
6) created : timestamp of the token.
*/
public class MessageCenterToken
{
    // Token types by role: a help request (TOKEN_TYPE_HELP) and a sent help to claim (TOKEN_TYPE_CLAIM).
    public enum MessageCenterTokenType { REQUEST = MessageCenterDataManager.TOKEN_TYPE_HELP, SEND = MessageCenterDataManager.TOKEN_TYPE_CLAIM }
    public enum TypeAndAction { ShowHelpToken = MessageCenterDataManager.TOKEN_TYPE_HELP, ClaimToken = MessageCenterDataManager.TOKEN_TYPE_CLAIM }
    //Attributes;
    private int tokenId;
    private string senderRefId;
    private string receiverRefId;
    private int type;
    private bool used;
    private long created;

    public int TokenId
    {
        get { return tokenId; }
    }

    public string SenderRefId
    {
        get { return senderRefId; }
    }

    public string ReceiverRefId
    {
        get { return receiverRefId; }
    }

    public int Type
    {
        get { return type; }
    }

    public bool Used
    {
        get { return used; }
    }

    public long Created
    {
        get { return created; }
    }

    /// <summary>
    /// Initializes a new instance of the MessageCenterToken class.
    /// </summary>
    public MessageCenterToken(int tid, string srid, string rrid, int tp, bool u, long c)
    {
        this.tokenId = tid;
        this.senderRefId = srid;
        this.receiverRefId = rrid;
        this.type = tp;
        this.used = u;
        this.created = c;
    }

    /// <summary>
    /// Initializes a new instance of the MessageCenterToken class with json encoded token.
    /// </summary>
    /// <param name="j">The json encoded token.</param>
    public MessageCenterToken(JSONObject j, bool serverJson)
    {
        this.tokenId = (int)j.GetField("tid").i;
        this.senderRefId = j.GetField("srid").str;
        this.receiverRefId = j.GetField("rrid").str;
        this.type = (int)j.GetField("tp").i;
        this.used = j.GetField("u").b;
        // Saved files hold "c" as a string and server payloads hold it as a number, so the caller
        // must say which form this is; reading the wrong form gives a wrong or zero timestamp.
        if (serverJson)
            this.created = (long)j.GetField("c").i;
        else
            this.created = System.Convert.ToInt64(j.GetField("c").str);
    }

    /// <summary>
    /// telling this method to return a encoded string so that it can store its data
    /// </summary>
    /// <returns>return the token's encoded json.</returns>
    public JSONObject GetMessageCenterToken()
    {
        JSONObject j = new JSONObject();
        j.SetField("tid", this.tokenId);
        j.SetField("srid", this.senderRefId);
        j.SetField("rrid", this.receiverRefId);
        j.SetField("tp", this.type);
        j.SetField("u", this.used);
        // Written as a string, which is why a token read back from the file must be built with
        // serverJson set to false.
        j.SetField("c", this.created.ToString());

        return j;
    }

    /// <summary>
    /// Orders tokens by creation time, oldest first. A null on either side returns -1 even when
    /// both are null, so this is not a consistent ordering for lists that hold nulls.
    /// </summary>
    public static int CompareToIncreasing(MessageCenterToken token1, MessageCenterToken token2)
    {
        if (token1 == null || token2 == null)
            return -1;

        long created1 = token1.created;
        long created2 = token2.created;
        return created1.CompareTo(created2);
    }

    /// <summary>
    /// A token expires once it is older than TOKEN_EXPIRY_TIME against server time, for example
    /// created at 1000 expires after 1000 + 86400 = 87400.
    /// </summary>
    public bool IsExpired()
    {
        if (this.created + MessageCenterDataManager.TOKEN_EXPIRY_TIME < Game.ServerTime)
            return true;
        else
            return false;
    }
}

/*
This class will be used to manage Message Center.
*/
public class MessageCenterDataManager
{
    #region FIELDS
    /*File name used to store the message center data*/
    const string FILENAME = "msgCenter.dat";

    /// <summary>
    /// how long the refreshed data will persist, until it needs to be refreshed again.
    /// (seconds)
    /// </summary>
    const int LIST_REFRESH_TIME = 15 * 60; 

    /// <summary>
    /// how long a token will persist once it is received, irrespective of the message center data being refreshed. 
    /// (seconds)
    /// </summary>
    public const int TOKEN_EXPIRY_TIME = 24 * 60 * 60; 

    /* This is the list that is used to store the tokens in Message Center. */
    private static List<MessageCenterToken> msgCenterTokensList = new List<MessageCenterToken>();

    /* This is the ref ids for all the friends from which the player has requested help. */
    private static Dictionary<string, long> askedFriendsList = new Dictionary<string, long>();

    /// <summary>
    /// Mirrors the token ids in msgCenterTokensList so duplicate checks need no list scan.
    /// AddToTokensList and RemoveFromTokensList keep the two in step, so change them together.
    /// </summary>
    private static HashSet<int> tokenIdsSet = new HashSet<int>();

    /*time for last refresh when we fetch the data from the database.*/
    static long lastListUpdate;

    /*timestamp for last time the help token was claimed.*/
    static long lastPowerupClaim;

    /*boolean that tells if the message center data needs to be saved to the file.*/
    public static bool dirtyBit = false;

    /// <summary>
    /// Token id for the local bot request. HelpFriend sends nothing to the server for it, and
    /// SendBotHelpRequest puts this id in its own message.
    /// </summary>
    public const int FTUE_BOT_REQUEST_TID = -1;

    public const int TOKEN_TYPE_HELP = 0;
    public const int TOKEN_TYPE_CLAIM = 1;
    #endregion
    //METHODS

    #region GETTERS AND SETTERS
    public static List<MessageCenterToken> MsgCenterTokensList
    {
        get { return msgCenterTokensList; }
    }

    public static Dictionary<string, long> AskedFriendsList
    {
        get { return askedFriendsList; }
    }

    public static long LastPowerupClaim
    {
        get { return lastPowerupClaim; }
        set
        {
            lastPowerupClaim = value;
           // A new claim time must reach the saved file, so Save has to run again.
           dirtyBit = true;
        }
    }
    #endregion

    #region INITIALIZATION METHODS
    /// <summary>
    /// Initializes the Message Center manager
    /// </summary>
    public static void Initialize()
    {
        //add profiles
        ProfileManager.addProfiles += AddRefidsForProfileSync;
        // Hooks this manager into profile syncing, so the sender refids of stored tokens get
        // profiles fetched. Calling this more than once attaches the handler again.
        Logger.Log(LogFilter.Server, "ADD method attached : MESSAGE CENTER");
    }

    /*This method is used to load the last data of the player on to local*/
    public static void Load()
    {
        /* Check for Message Center unlock */
        if (!PowerupManager.CheckIfAlliancePowerupUnlocked())
            return;
        /*This object stores the data that is encoded in file*/
        string data = Util.LoadTextFromFile(FILENAME, true);

        /*Checking to see if the file was found or not to store the data in file*/
        if (!string.IsNullOrEmpty(data))
        {
            /*A new object to store the data from file*/
            JSONObject j = new JSONObject(data, -2, false, false);

            /* Setting up message center timestamps */
            MessageCenterDataManager.lastListUpdate = System.Convert.ToInt64(j.GetField("llu").str);
            // Both timestamps are saved as strings; a file missing "llu" or "lpc" fails here
            // before any token is read.
            MessageCenterDataManager.lastPowerupClaim = System.Convert.ToInt64(j.GetField("lpc").str);

            /* Fetch timestamp */
            long currTime;

            /* Load message center requests from saved file */
            if (j.HasField("tokens") && !j.GetField("tokens").IsNull)
            {
                List<JSONObject> tokenList = j.GetField("tokens").list;
                if (tokenList != null)
                {
                    foreach (JSONObject tknJson in tokenList)
                    {
                        MessageCenterToken token = new MessageCenterToken(tknJson, false);

                        /* Drop tokens that expired after a day */
                        if (token.Created + TOKEN_EXPIRY_TIME > PSUtil.GetCurrentTimestamp() &&
                            !tokenIdsSet.Contains(token.TokenId))
                        {
                            // Dirty bit is left unset because the token came from the file and is
                            // already saved.
                            AddToTokensList(token);
                        }
                    }
                }
            }

            /* Load message center asked friends from saved file */
            if (j.HasField("askedList") && !j.GetField("askedList").IsNull)
            {
                List<JSONObject> askedList = j.GetField("askedList").list;
                if (askedList != null)
                {
                    string rid;
                    long ts;
                    foreach (JSONObject aksed in askedList)
                    {
                        rid = aksed.GetField("rid").str;
                        ts = System.Convert.ToInt64(aksed.GetField("ts").str);
                        // The cooldown is in hours, so with a 6 hour cooldown an ask at ts stays
                        // blocked until ts + 21600. Entries whose cooldown has passed are dropped
                        // on load.
                        if (ts + (long)(Runtime.AskFriendsRequestCooldown * 3600) > PSUtil.GetCurrentTimestamp())
                            askedFriendsList.Add(rid, ts);
                    }
                }
            }

            /* Fetch new Message Center data from server on login, if the refresh time has passed */
            currTime = PSUtil.GetCurrentTimestamp();
            // On login, only refetch when the last fetch is older than 15 minutes (900 seconds).
            if (currTime - lastListUpdate > LIST_REFRESH_TIME)
            {
                FetchMessageCenterTokensFromServer();
            }
        }
        else
        {
            /* Message center file was not found, hence this may be a new send. Hence fetch data from inmessages */
            FetchMessageCenterTokensFromServer();
        }
    }

    /*This method is used to save the data to the local file*/
    public static void Save()
    {
        /* Check for Message Center unlock */
        if (!PowerupManager.CheckIfAlliancePowerupUnlocked())
            return;

        /*checks whether the dirty bit is true or not*/
        if (!dirtyBit)
            return;

        // Cleared before the file is written, so a change made during the write sets the bit again
        // and is saved next time.
        dirtyBit = false;
        /*Storing the data in an object*/
        JSONObject tokensList = new JSONObject();
        /* Add all the tokens in the Message Center list to the JSON */
        JSONObject tokens = new JSONObject();
        if (MessageCenterDataManager.msgCenterTokensList != null)
        {
            /* Add all the requests in message center from Server list to the JSON */
            foreach (MessageCenterToken token in MessageCenterDataManager.msgCenterTokensList)
            {
                tokens.Add(token.GetMessageCenterToken());
            }
            tokensList.AddField("tokens", tokens);
        }

        /* Add all the friends asked from the Message Center list to the JSON */
        JSONObject askedFriends = new JSONObject();
        if (MessageCenterDataManager.askedFriendsList != null)
        {
            foreach (KeyValuePair<string, long> rid in MessageCenterDataManager.askedFriendsList)
            {
                JSONObject j = new JSONObject();
                j.SetField("rid", rid.Key);
                j.SetField("ts", rid.Value.ToString());
                askedFriends.Add(j);
            }
            tokensList.AddField("askedList", askedFriends);
        }

        tokensList.SetField("llu", MessageCenterDataManager.lastListUpdate.ToString());
        tokensList.SetField("lpc", MessageCenterDataManager.lastPowerupClaim.ToString());

        /*writing the data onto the file.*/
        Util.WriteTextToFile(FILENAME, tokensList.Print());
    }
    #endregion

    #region CORE METHODS
    /// <summary>
    /// Fetch message center request from Server.
    /// Only when a refresh is needed (either forced, or the refresh time has passed since last refresh)
    /// </summary>
    public static void FetchMessageCenterTokensFromServer(bool force = false)
    {
        if (!PowerupManager.CheckIfAlliancePowerupUnlocked())
            return;
        /* fetch timestamp */
        long currTime = PSUtil.GetCurrentTimestamp();

        // force skips the 15-minute limit. lastListUpdate only moves forward when a fetchRequests
        // response arrives.
        if ((currTime - lastListUpdate > LIST_REFRESH_TIME) || force)
        {
            JSONObject data = new JSONObject();
            data.SetField("refId", UserWrapper.RefId);
            ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "fetchRequests", "msgCenter", data);
        }
    }
    #endregion

    #region ASK FRIENDS FOR HELP
    public static JSONObject CreateAskRequest(List<string> refidList, string senderRefId)
    {
        JSONObject jsonData = new JSONObject();
        jsonData = UserWrapper.GetUserInfo(jsonData);

        ProfileData profile = ProfileManager.GetProfileData(senderRefId);
		
		// With no cached profile for the sender, the request is still built, but without sender or
		// target fields.
		if (profile != null)
		{
			jsonData.AddField("senderRefId", senderRefId);
			jsonData.AddField("senderName", profile.Name);
			jsonData.SetField("senderFbId", profile.FbId);
			jsonData.SetField("senderPicId", profile.ProfilePicId.ToString());
			jsonData.SetField( "reqRefids", PSUtil.ConvertStringListToString(refidList, ","));
		}

        JSONObject retData = new JSONObject();
        retData.AddField("d", jsonData);
        retData.AddField("c", "msgCenter");
        retData.AddField("a", "askFriends");

        return retData;
    }

    public static void AskFriendsForHelp(List<string> refidList)
    {
        // Add to ask list
        for (int i = 0; i < refidList.Count; i++)
        {
            // Each target's cooldown starts now, before the server request is sent, so it holds
            // even if that request fails.
            AddToAskedFriendsList(refidList[i]);
			// Bot friends never answer through the server, so a local help notification is
			// scheduled for them instead.
			if(FriendsDataManager.CheckIfFriendMultiBot(refidList[i]))
                ScheduleBotHelp(refidList[i]);
        }

		JSONObject retData = CreateAskRequest(refidList, UserWrapper.SyncId);

		ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, retData);
    }

    public static string CreateAskRequestFromBot()
    {
        // Builds a request URL as if a random bot asked the player for help; nothing is sent here.
        Dictionary<string, string> botInfo = UIController.instance.GetRandomBotInfo();
        string botRefid = botInfo["refid"];
        
        List<string> refidList = new List<string> { UserWrapper.SyncId };

        JSONObject retData = CreateAskRequest(refidList, botRefid);

        string url = ConnectionWrapper.Conn.GetRequestURL(Constants.GAME_SERVER, retData);
        return url;
    }
    #endregion

    #region HELP FRIENDS AND CLAIM HELP FROM FRIEND

    /// <summary>
    /// Help a friend by responding to the friend's help request.
    /// </summary>
    public static void HelpFriend( MessageCenterToken msgToken)
    {
        // Removed locally before the server call, so the item is gone from the list even without a
        // server reply.
        RemoveFromTokensList(msgToken);

        if (FriendsDataManager.CheckIfFriendMultiBot(msgToken.SenderRefId))
        {
            // Helping a bot sets up a repeating local reminder so that bot can ask again later.
            LocalNotification.ScheduleBotMsgCenterRequestRepeatingNotif(48);
        }

        /* Message is FTUE bot request. Ignore network request */
        if (msgToken.TokenId == FTUE_BOT_REQUEST_TID)
            return;

        JSONObject jsonData = new JSONObject();
        jsonData = UserWrapper.GetUserInfo(jsonData);
        jsonData.SetField("fbid", UserWrapper.FbId);
        jsonData.SetField("picId", Game.ProfilePic.ToString());

        jsonData.SetField("tid", msgToken.TokenId.ToString());
        jsonData.SetField("srid", msgToken.SenderRefId);

        // The below line is added for the notification
        jsonData.AddField("pname", Game.Name);

        JSONObject retData = new JSONObject();
        retData.AddField("d", jsonData);
        retData.AddField("c", "msgCenter");
        retData.AddField("a", "helpFriend");

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, retData);
    }


    public static void SendBotHelpRequest(string botRefid)
    {
        Dictionary<string, string> botInfo = Util.GetAnyBotInfo(botRefid);
        
        JSONObject jsonData = new JSONObject();
        jsonData = UserWrapper.GetUserInfo(jsonData);
        //Send bot information so that the server can send no push back
        jsonData.SetField("botrid", botInfo["refid"]);
        jsonData.SetField("botnm", botInfo["name"]);
        // Bots have no social id, so this field carries the bot's picture instead, as the server
        // expects.
        jsonData.SetField("fbid", botInfo["pic"]); //for ftue bot, the fbid is the pic URl
        jsonData.SetField("picId", "0");
        
        // The bot request id tells the server this help answers a bot and not a stored token.
        jsonData.SetField("tid", FTUE_BOT_REQUEST_TID.ToString());
        jsonData.SetField("srid", UserWrapper.SyncId);

        JSONObject retData = new JSONObject();
        retData.AddField("d", jsonData);
        retData.AddField("c", "msgCenter");
        retData.AddField("a", "helpFriend");

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, retData);
    }


    /// <summary>
    /// Claim the chain break power-up that the player's friend sent. 
    /// </summary>
    public static void ClaimHelpFromFriend(MessageCenterToken msgToken)
    {
        //remove it locally
        RemoveFromTokensList(msgToken);

		JSONObject jsonData = new JSONObject();
        jsonData = UserWrapper.GetUserInfo(jsonData);
        jsonData.SetField("tid", msgToken.TokenId.ToString());

        JSONObject retData = new JSONObject();
        retData.AddField("d", jsonData);
        retData.AddField("c", "msgCenter");
        retData.AddField("a", "claimHelp");

        ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, retData);
    }
    #endregion

    #region RESPONSE
    public static void responseHandler(string data)
    {
        JSONObject j = new JSONObject(data, -2, false, false);
        string action = j.GetField("a").str;
        if (action == "fetchRequests")
        {
            JSONObject retObj = j.GetField("d");
            // The server sends the list as an escaped JSON string inside "r". Backslashes are
            // removed before it is parsed, which would also strip any backslash inside the values.
            string encoded = retObj.GetField("r").str.Replace("\\", "");
            JSONObject dataJSON = new JSONObject(encoded, -2, false, false);

            bool serverJson = true;

            // A "null" list means nothing is parsed, and lastListUpdate stays as it was, so the
            // next login fetches again.
            if (dataJSON.Print(false) != "null")
            {
                /* 
                 * Scan for new Message Center Requests. Take the following actions :
                 * Add new message center requests into list
                 * Send persistent notification for new message center requests from player's friends 
                */
                HashSet<string> friendsRefIds = new HashSet<string>();
                foreach (JSONObject requestJson in dataJSON.list)
                {
                    MessageCenterToken request = new MessageCenterToken(requestJson, serverJson);

                    /* Add new Message Center Request. Also schedule local notification to show persistent dot. */
                    if (!tokenIdsSet.Contains(request.TokenId) && !request.Used && !request.IsExpired())
                    {
                        AddToTokensList(request);
                        //if a token is received
                        if (Util.CurScreen != (int)ScreenNumbers.MessageCenter)
                        {
                            BottomButtonPanel.ShowOrHideFriendsTabNotifDot(true);
                            FriendsScreen.RaiseOnToggleMessagePanelNotif(true);
                            ShowInPlayerNotifForAllianceHelp(request);
                        }
                    }
                }
                // Tokens the server marks as used or expired are skipped above; stored tokens that
                // have since expired or been used are removed here.
                UpdateTokensList();

                /* Update the last fetched time */
                MessageCenterDataManager.lastListUpdate = PSUtil.GetCurrentTimestamp();
                // Asks for full profiles so newly seen senders get names and pictures.
                ProfileManager.SyncFullProfiles(true);
                dirtyBit = true;
            }
        }
    }

    /*in play notif that will be shown when a player help us*/
    public static void ShowInPlayerNotifForAllianceHelp(MessageCenterToken token)
    {
        if (!string.IsNullOrEmpty(token.SenderRefId))
        {
            ProfileData Profile = ProfileManager.GetProfileData(token.SenderRefId.Trim());
            // Without a profile there is no name to show, so no alert is raised.
            if(Profile==null)
            return;
            string message="";
            string trackG="";
            // Type 1 is TOKEN_TYPE_CLAIM (a friend helped) and type 0 is TOKEN_TYPE_HELP (a friend
            // asks). Other types give an empty message and no alert.
            if (token.Type == 1)
            {
                 trackG="claim_notif";
                 message +="%firstname% has helped you. Check Now!";
            }
            else if (token.Type == 0)
            {
                trackG="help_notif";
                message+="%firstname% needs your help. Check Now!";
            }

            if(!string.IsNullOrEmpty(message))
            {
            message=message.Replace("%firstname%",Util.getFirstName(Profile.Name, true));
            UIController.instance.ShowInPlayNotif(token.SenderRefId, message, () => {
                UIController.instance.ShowMessageCenter(Util.CurScreen, trackG);

            });
			Track.TrackCounter("push", "receive", "in_game", message);//popup

            if(GameBoardMorePanel.instance!=null)
            {
                GameBoardMorePanel.instance.RefreshHelpCenterNotifDot();
            }

            if(GameBoardBottomHUD.instance != null)
            {
                GameBoardBottomHUD.instance.RefreshHelpCenterNotifDot();
            }
            }
		}
    }

    /// <summary>
    /// This method updates the list of tokens (help/claim).
    /// Removes tokens that have expired or been used.
    /// </summary>
    public static void UpdateTokensList()
    {
        // Removal is collected first, because taking items out of a list while looping over it
        // with foreach throws.
        List<MessageCenterToken> tokensToRemove = new List<MessageCenterToken>();

        //1) Removing the expired or the used tokens (remove them if they have used or expired token)
        foreach (MessageCenterToken token in MessageCenterDataManager.msgCenterTokensList)
        {
            if (token.IsExpired() || token.Used)
            {
                tokensToRemove.Add(token);
            }
        }

        /* Remove the expired/ used tokens from list */
        foreach (MessageCenterToken token in tokensToRemove)
        {
            RemoveFromTokensList(token);
        }
    }

    /// <summary>
    /// This method updates the list of friends/refids that have been asked for help.
    /// Also removes refids whose ask cooldown has expired.
    /// </summary>
    public static void UpdateAskedFriendsList()
    {
        List<string> reqToRemove = new List<string>();
        //1) Removing the expired friend refids
        foreach (KeyValuePair<string, long> ask in MessageCenterDataManager.askedFriendsList)
        {
            // Here expiry is measured on Game.ServerTime, while Load measures it on the device
            // clock from PSUtil.
            if (ask.Value + (Runtime.AskFriendsRequestCooldown * 3600) < Game.ServerTime)
            {
                reqToRemove.Add(ask.Key);
            }
        }
        /* Remove the used/expired friend ask request refids */
        foreach (string refid in reqToRemove)
        {
            RemoveFromAskedFriendsList(refid);
        }
    }

    /// <summary>
    /// This method adds tokens to MessageCenter accordingly (help/claim).
    /// Tokens that are already in the list are ignored.
    /// </summary>
    /// <param name="token">Token.</param>
    public static void AddToTokensList(MessageCenterToken token, bool setDirtyBit = false)
    {
        //skip the token if it is already present in the list
        if (tokenIdsSet.Contains(token.TokenId))
            return;

        //else if the token or request is new then add it in the list.
        MessageCenterDataManager.msgCenterTokensList.Add(token);
        tokenIdsSet.Add(token.TokenId);
        //set the dirty bit
        if (setDirtyBit)
            MessageCenterDataManager.dirtyBit = true;
    }

    /// <summary>
    /// to be called when changing the state of the message to used or shifting from primary to secondary panel
    /// </summary>
    public static void RemoveFromTokensList(MessageCenterToken token)
    {
        //remove the token from the list
        MessageCenterDataManager.msgCenterTokensList.Remove(token);
        tokenIdsSet.Remove(token.TokenId);
        //set the dirty bit.
        MessageCenterDataManager.dirtyBit = true;
    }

    /// <summary>
    /// This method maintains the list of friends/refids that the player has asked for help.
    /// stores the refids.
    /// </summary>
    /// <param name="refid">Refid.</param>
    public static void AddToAskedFriendsList(string refid)
    {
        // Asking the same friend again restarts that friend's cooldown from now.
        if (MessageCenterDataManager.askedFriendsList.ContainsKey(refid))
            MessageCenterDataManager.askedFriendsList[refid] = Game.ServerTime;
        else
            MessageCenterDataManager.askedFriendsList.Add(refid, Game.ServerTime);
        //set the dirty bit
        MessageCenterDataManager.dirtyBit = true;
    }

    /// <summary>
    /// This function removes the refid from the ask list.
    /// </summary>
    /// <param name="refid">Refid.</param>
    public static void RemoveFromAskedFriendsList(string refid)
    {
        MessageCenterDataManager.askedFriendsList.Remove(refid);
        //set the dirty bit
        MessageCenterDataManager.dirtyBit = true;
    }

    public static void SavePlayerPrefForNotification()
    {
        int val = -1;
		UpdateTokensList();
        if(PowerupManager.CheckIfAlliancePowerupUnlocked() && Game.HasSeenFTUE("powall"))
        {
            // Tokens still needed to reach the target. For example, a target of 10 with 7 earned
            // and 2 pending gives 1. Zero or less is saved as 1, and -1 means the feature is
            // locked or its intro has not been seen.
            val = Runtime.AskFriendsTokenCountTarget - Game.MessageCenterTokensEarned - msgCenterTokensList.Count;
            if(val <= 0)   val = 1;
        }
        
        Util.SaveToSharedPrefInt("MSG_CENTER_TOKEN_COUNT_TO_CLAIM", val);
    }

    /// <summary>
    /// This function is used on logout.
    /// </summary>
    public static void ClearData()
    {
        MessageCenterDataManager.msgCenterTokensList.Clear();
        MessageCenterDataManager.askedFriendsList.Clear();
        MessageCenterDataManager.tokenIdsSet.Clear();
        // Zeroing the last refresh time makes the next fetch run right away.
        MessageCenterDataManager.lastListUpdate = 0;
        MessageCenterDataManager.lastPowerupClaim = 0;
    }

        /// <summary>
    /// Schedule a bot-help message from the specified bot.
    /// </summary>
    /// <param name="botRefId">Refid of the bot.</param>
    public static void ScheduleBotHelp(string botRefId)
    {
        //Get the bot type
        string friendType = FriendsDataManager.TypeOfFriend(botRefId);
        Dictionary<string, string> botInfo;

        // Both bot kinds read from the same bot lookup. Any other kind is logged and no
        // notification is scheduled.
        if (friendType.Equals("multi_bot"))
        {
            botInfo = Util.GetAnyBotInfo(botRefId);
        }
        else if (friendType.Equals("broadcast_bot"))
        {
            botInfo = Util.GetAnyBotInfo(botRefId);
		}
        else
        {
            Debug.LogError("Invalid refid passed to schedulebothelp: " + botRefId);
            return;
        }
        string name = botInfo["name"];
        string pic_url = botInfo["pic"];
        string smallImageKey;
        // The small notification icon is taken from the picture URL after its first 12 characters.
        // Shorter URLs use the app icon.
        if (pic_url.Length < 12)
            smallImageKey = "app_icon";
        else
            smallImageKey = pic_url.Substring(12);

		JSONObject botMsg = new JSONObject();
		botMsg.AddField("notifType", "MSG_CENTER_BOT_HELP");
		botMsg.AddField("title", "WordWars");
		botMsg.AddField("message", Util.getFirstName(name, true) + " has helped you. Check now!");
		botMsg.AddField("botRefid", botRefId);
		botMsg.AddField("botname", Util.getFirstName(name, true));

		 // Random delay of 30 to 60 minutes, given in milliseconds, for example 45 minutes gives
		 // 2,700,000.
		 long secs = (long)(PSUtil.getRandomIntInRange(30, 60) * 60 * 1000);

		// Every bot help notification uses id -23.
		LocalNotification.SendNotification(-23, secs, "WordWars", Util.getFirstName(name, true) + " has helped you. Check now!", new Color32(255, 255, 255, 255), true, true, true, smallImageKey, botMsg.Print());
    }


    public static void SendBotTokenRequest(string senderRefId)
    {
        JSONObject data = CreateAskRequest(new List<string> { UserWrapper.SyncId }, senderRefId);
		ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, data);
    }
    #endregion
    #region ADDREFIDSFORPROFILEUPDATE
    public static void AddRefidsForProfileSync()
    {
        Logger.Log(LogFilter.Server, "ADD method called : MESSAGE CENTER");
        HashSet<string> refidSet = new HashSet<string>();

        for (int i=0; i<MessageCenterDataManager.msgCenterTokensList.Count; i++)
        {
            string refid = MessageCenterDataManager.msgCenterTokensList[i].SenderRefId;

            // Skips empty refids and refids already added, so each sender is synced once.
            if (Util.IsStringEmptyOrPresentInHashSet(refid, refidSet) || string.IsNullOrEmpty(refid))
                continue;
            else
                refidSet.Add(refid);
        }

        ProfileManager.AddToProfilesToSync(refidSet);
    }

    #endregion
}
