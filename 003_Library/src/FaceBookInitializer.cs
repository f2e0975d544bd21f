using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

public class FaceBookInitializer : MonoBehaviour {
    #region handle_declaration
    public static FaceBookInitializer instance;
    public static string AccessToken
    {
        get
        {
            return accessToken;
        }

        set
        {
            accessToken = value;
        }
    }

    public static List<string> PermissionList
    {
        get
        {
            return permissionList;
        }

        set
        {
            permissionList = value;
        }
    }

    private static string accessToken;
    public static bool fbLogInProgress = false;
    #endregion

    private MultiPlayerGame curGame;

    public static FaceBookInitializer Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        if (!FB.IsInitialized)
        {
            BugsnagBreadcrumbs.TryLeaveBreadcrumb("Facebook init start");
            FirebaseCrashlyticsManager.Log("Facebook init start");
            FB.Init(Initcallback, OnHideUnity);
        }
        else
        {
            FirebaseCrashlyticsManager.Log("Facebook init success");
            BugsnagBreadcrumbs.TryLeaveBreadcrumb("Facebook init success");
            FB.ActivateApp();
        }
        instance = this;
    }

    void Initcallback()
    {
        if (FB.IsInitialized)
        {
            FirebaseCrashlyticsManager.Log("Facebook init success");
            BugsnagBreadcrumbs.TryLeaveBreadcrumb("Facebook init success");
            Debug.Log("FB has been initialized " + Util.IsFbLoggedIn().ToString());
            FB.ActivateApp();
            FB.Mobile.ShareDialogMode = ShareDialogMode.AUTOMATIC;
            if (Util.IsFbLoggedIn())
            {
                Debug.Log("User.FbAccessToken " + UserWrapper.FbAccessToken);
                if (UserWrapper.FbAccessToken != null && UserWrapper.FbAccessToken != "")
                {
                    GetDeniedPermissions(UserWrapper.FbAccessToken);
                }
            }
        }
        else
        {
            FirebaseCrashlyticsManager.Log("Facebook init failure");
            Debug.LogError("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    /***** login - logout  ********/
    private static List<string> permissionList = new List<string>();
    public const int FB_CONNECT_COINS_COUNT = 100;
    public static Action DoFbConnectCoinsGrantAnimation;

    [NonSerialized]
    public static bool GrantCoinsOnSuccess = false;

    public void Login()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            Track.TrackCounter("debug", "fb_login_play", "fb_no_internet");
        }
        else
        {
            FirebaseCrashlyticsManager.Log("Fb login start");
			if (Util.IsFbLoggedIn())
            {
                UserWrapper.Permission = true;
            }
            else
            {
				UserWrapper.Permission = false;
			}

            Track.TrackCounter("debug", "fb_login_play", "fb_login_start");
            GrantCoinsOnSuccess = true;
            fbLogInProgress = true;

            List<string> list = new List<string>();
            list.Add("public_profile");
            list.Add("email");
            list.Add("user_friends");
            FB.LogInWithReadPermissions(permissions: list, callback: LoginCallback);
        }
    }

    private void RefreshCallbackDuringLogin(IAccessTokenRefreshResult result)
    {
        if (FB.IsLoggedIn)
        {
            Library.FirebaseEvents.FireFirebaseEvent("fb_refresh", true);
            Debug.Log("sucesfull login");
            Debug.Log(result.AccessToken.ExpirationTime.ToString());
            ProceedPostSuccesfullLogin();
        }
        else
        {
            Debug.Log("login fail");
            Library.FirebaseEvents.FireFirebaseEvent("fb_refresh", false);
            ProceedPostFailureLogin();
        }
    }
    //refresh the access token if available and also sync friends
    void RefreshCallback(IAccessTokenRefreshResult result)
    {
        try
        {
            if (result.Cancelled)
                Debug.Log("token Refresh call is cancelled");
            else
            {
                if (String.IsNullOrEmpty(result.Error) && result.AccessToken != null)
                    UserWrapper.FbAccessToken = result.AccessToken.TokenString;
                else if (!String.IsNullOrEmpty(result.Error))
                    UserWrapper.FbAccessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
                if (!String.IsNullOrEmpty(UserWrapper.FbAccessToken))
                    UserWrapper.SaveUserData();
            }

        }
        catch (Exception exc)
        {
            Debug.LogError("Error in refreshing access token: " + exc.Message);
        }
        finally
        {
            FriendsDataManager.SyncFriendLists();
        }
    }

    void ProceedPostSuccesfullLogin()
    {
        Library.FirebaseEvents.FireFirebaseEvent("fb_success_1");
        var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
        UserWrapper.OldFbId = UserWrapper.FbId;
        UserWrapper.FbId = aToken.UserId;
        UserWrapper.LoginType = UserWrapper.LoginTypeEnum.LOGIN_TYPE_FB;
        accessToken = aToken.TokenString;
        UserWrapper.FbAccessToken = aToken.TokenString;
        if (User.LoginCompleted)
        {
            PickOpponentV2.OnSuccessfulFacebookLogin();
            UIController.instance.ShowLoadingAnimation(false);
        }
        else
        {
            UIController.instance.ShowLoadingAnimation(true);
        }

        Track.TrackCounter("debug", "fb_login_play", "fb_login_start_2");
        FB.API("/me?fields=id,name,email,gender,token_for_business", HttpMethod.GET, APIcallback);

    }

    private void FBIdAPIcallback(IGraphResult pResult)
    {
        if ((pResult.RawResult != null && pResult.RawResult != "") && pResult.Error == null)
        {
            JSONObject result = new JSONObject(pResult.RawResult);
            string fb_id = "";

            try
            {
                fb_id = result.GetField("id").str;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

            UserWrapper.FbId = fb_id;
            UserWrapper.SaveUserData();
        }
        else
        {
            Debug.LogError("error while fetching data" + pResult.Error);
        }
    }

    public void FetchFbId()
    {
        if (FB.IsInitialized)
        {
            FB.API("/me?fields=id", HttpMethod.GET, FBIdAPIcallback);
        }
        else
        {
            Debug.LogError("facebook not init, cannot fetch fbid");
        }
    }

    void ProceedPostFailureLogin()
    {
        Debug.LogError("User cancelled fb login");
        if (FbLogin.instance != null)
        {
            FbLogin.LoginButtonClick = 0;
            FbLogin.instance.ToggleLoginButtonStates(true);
        }
        if (GameController.data != null)
        {
            if (GameController.data.loadingScreen.activeSelf)
            {
                GameController.data.HideLoadingScreen();
            }
        }
    }

    /// <summary>
    /// /asynchronous function
    /// Make friend list sync after refresh for fetching possible new friend using new access token only when token expired (by callback)
    /// Make friend list sync (as is) if fetching friends using seperate API call, and not using new access token (by not callback)
    /// </summary>
    /// <param name="callback"></param>
    public void RefreshAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
    {
        if (callback == null)
        {
            callback = RefreshCallback;
        }
        if (Util.IsFbLoggedIn())
        {
            FB.Mobile.RefreshCurrentAccessToken(callback);
        }
        else
        {
            FriendsDataManager.SyncFriendLists();
        }
    }

    void LoginCallback(ILoginResult result)
    {
        fbLogInProgress = false;
        if (result.Cancelled)
        {
            FirebaseCrashlyticsManager.Log("Fb login cancelled");
            Track.TrackCounter("debug", "fb_login_play", "fb_login_cancelled");
            ProceedPostFailureLogin();
        }
        else if (result.Error == null)
        {
            if (FB.IsLoggedIn)
            {
                ProceedPostSuccesfullLogin();
                Track.TrackCounter("debug", "fb_login_play", "fb_login_success");
            }
            else
            {
                Track.TrackCounter("debug", "fb_login_play", "fb_login_failure_1");
                if (result.AccessToken != null && !String.IsNullOrEmpty("" + result.AccessToken))
                {
                    RefreshAccessToken(RefreshCallbackDuringLogin);
                }
                else
                {
                    Library.FirebaseEvents.FireFirebaseEvent("fb_cancelled", true);
                    ProceedPostFailureLogin();
                }
            }
        }
        else
        {
            FirebaseCrashlyticsManager.Log("Fb login failure");
            Track.TrackCounter("debug", "fb_login_play", "fb_login_failure_2");
            Library.FirebaseEvents.FireFirebaseEvent("fb_error_1");
            FbLogin.LoginButtonClick = 0;
            if (FbLogin.instance != null) FbLogin.instance.ToggleLoginButtonStates(true);
            if (GameController.data != null)
            {
                if (GameController.data.loadingScreen.activeSelf)
                {
                    GameController.data.HideLoadingScreen();
                }
            }
        }
    }

    private void AppRequestCallback(IGraphResult pResult)
    {
        if ((pResult.RawResult != null || pResult.RawResult != "") && pResult.Error == null)
        {
            var result = new JSONObject(pResult.RawResult);
            JSONObject arrData = result.GetField("data");
            string receivedIds = "";
            foreach (JSONObject obj in arrData.list)
            {
                string fbRequestId = obj.GetField("id").str;
                var substrs = fbRequestId.Split('_');
                receivedIds = receivedIds + substrs[0] + ",";
            }
            if (receivedIds.Length > 0)
            {
                FacebookRequests.RequestIds = receivedIds.Substring(0, receivedIds.Length - 1);
            }
            //this should not happen while syncing, because screens transition during syncing is also 
            // getting kind of blocked
            if (UserWrapper.SyncId != "" && !User.syncInProgress)
                FacebookRequests.GetGamesFromFacebookRequests();
        }
    }

    private void APIcallback(IGraphResult pResult)
    {
        GetDeniedPermissions(accessToken);
        if ((pResult.RawResult != null || pResult.RawResult != "") && pResult.Error == null)
        {
            Track.TrackCounter("debug", "fb_login_play", "fb_login_success_2");
            Library.FirebaseEvents.FireFirebaseEvent("fb_success_2");
            var result = new JSONObject(pResult.RawResult);
            string name = "";

            try
            {
                if (result.HasField("id"))
                {
                    UserWrapper.FbId = result.GetField("id").str;
                }
                name = result.GetField("name").str;
                UserWrapper.Name = name;
                if (result.HasField("email"))
                {
                    UserWrapper.Email = result.GetField("email").str;
                }
                if (result.HasField("gender"))
                {
                    UserWrapper.Gender = result.GetField("gender").str;
                }
                if (result.HasField("token_for_business"))
                {
                    UserWrapper.Fbbid = result.GetField("token_for_business").str;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            if ((Util.CurScreen == 2 || Util.CurScreen == 1) && permissionList.Count > 0)
            {
                UIController.instance.HideLoadingAnimation();
            }
            else
            {
                if (FTUE.Ftue && FTUE.instance.IsFTUEVisible())
                {
                }
                else if (Util.CurScreen == 1 && FbLogin.instance != null)
                {
                    FbLogin.instance.CheckHide();
                }
                else if (Util.CurScreen == 7)
                {
                    FriendsScreen.RaiseFriendsScreenRefreshEvent();
                }
            }
            FirebaseCrashlyticsManager.Log("Fb login success");

            User.TriggerNextSyncDoneAction += OnConditionalTriggerNextSync;
            UserWrapper.syncToServer();
            Track.TrackCounter("debug", "fb_login_play", "fb_login_success_3");
            PlayerPrefs.SetInt("FIRST_LAUNCH", 1);
            if (!PlayerPrefs.HasKey("LAUNCH_TIME"))
            {
                PlayerPrefs.SetString("LAUNCH_TIME", PSUtil.GetCurrentTimestamp().ToString());
            }
            PlayerPrefs.Save();
            FB.API("/me/apprequests", HttpMethod.GET, AppRequestCallback);
        }
        else
        {
            FirebaseCrashlyticsManager.Log("Fb login permission failure");
            Track.TrackCounter("debug", "fb_login_play", "fb_login_failure_3");
            Util.ShowMessage("There was some error while logging to facebook. Please check your internet connection and try loggin again");
            Library.FirebaseEvents.FireFirebaseEvent("fb_error_2");
            if (FbLogin.instance != null)
            {
                FbLogin.instance.ToggleLoginButtonStates(true);
            }
            UIController.instance.HideLoadingAnimation();
            if (Util.CurScreen == 30)
            {
                UIController.instance.LeaderboardButtonClicked();
            }
        }
    }

    public static void TriggerDoFbConnectCoinsGrantAnimation()
    {
        DoFbConnectCoinsGrantAnimation?.Invoke();
    }

    public void OnConditionalTriggerNextSync()
    {
        if (GrantCoinsOnSuccess == true)
        {
            if (Quests.IsQuestCenterActive is false)
            {
                if (Game.FacebookConnectRewardCollected == false)
                {
                    Economy.AddCash(FB_CONNECT_COINS_COUNT);
                    CoinsCounterObj.RaiseCoinBurstAnimation(FB_CONNECT_COINS_COUNT);
                    Track.TrackCounter("cash", "earn", "fb_connect", "", Economy.TotalCash.ToString(), FB_CONNECT_COINS_COUNT.ToString(), "coins");
                    GrantCoinsOnSuccess = false;
                    Game.FacebookConnectRewardCollected = true;
                    Quests.OnAvailableQuestProgressMapCreated += UpdateFbConnectQuestToClaimed;
                }
            }
            else
            {
                if (Game.FacebookConnectRewardCollected == false)
                {
                    Quests.OnAvailableQuestProgressMapCreated += UpdateFbConnectQuestToCompleted;
                }
            }
            Quests.GetAvailableInGameQuests();
        }
        BottomButtonPanel.OnRefreshBottomPanel();
        User.TriggerNextSyncDoneAction -= OnConditionalTriggerNextSync;
    }
        

    public void UpdateFbConnectQuestToCompleted()
    {
        Quests.OnAvailableQuestProgressMapCreated -= UpdateFbConnectQuestToCompleted;
        Quests.UpdateInGameQuestStatus(Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.fbConnect), "2");
        GrantCoinsOnSuccess = false;
        Game.FacebookConnectRewardCollected = true;
    }

    public void UpdateFbConnectQuestToClaimed()
    {
        Quests.OnAvailableQuestProgressMapCreated -= UpdateFbConnectQuestToClaimed;
        Quests.UpdateInGameQuestStatus(Quests.GetQuestIdForQuestType(Quests.QuestCenterQuestType.fbConnect), "3");
    }

    public void GetDeniedPermissions(string accessToken)
    {
        FB.API("me/permissions?"+accessToken, HttpMethod.GET, PermissionCallback);
    }

    private void PermissionCallback(IGraphResult pResult)
    {
        if (pResult.RawResult != null && pResult.RawResult != "" && pResult.Error == null)
        {
            var result = new JSONObject(pResult.RawResult);
            JSONObject arrayData = result.GetField("data");
            if (arrayData.list != null && arrayData.list.Count > 0)
            {
                foreach (JSONObject obj in arrayData.list)
                {
                    
                    if (obj.GetField("status").str == "declined")
                    {
                        if (!permissionList.Contains(obj.GetField("permission").str))
                        {
                            permissionList.Add(obj.GetField("permission").str);
                        }
                    }
                    else if(obj.GetField("status").str == "granted")
                    {
                        if (permissionList.Contains(obj.GetField("permission").str))
                        {
                            permissionList.Remove(obj.GetField("permission").str);
                        }
                    }
                }
            }
        }
        if(permissionList.Count == 0)
        {
            //All requested permissions are given
            UserWrapper.Permission = true;
        }
        else
        {
            //Some requested permissions are denied
            UserWrapper.Permission = false;
        }
    }

    public delegate void delegateFunction();

    public event delegateFunction callback;

    public void LogOut()
    {
        // Logout Call
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
    }
    public void SendInvites()
    {
        FB.AppRequest(
            message: "install",
            maxRecipients: 50,
            title: "Word Wars",
            callback: SentInviteCallback
        );
    }

    /// <summary>Sends the install request to the Facebook friends picked in the friend selector.</summary>
    public void SendCustomInvite(List<Friend> friends)
    {
        FB.AppRequest(
            message: "install",
            to: friends.Select(f => f.FbId),
            title: "Word Wars",
            callback: SentInviteCallback
        );
    }

    public void ShareGameStartNonApp(string token_name, MultiPlayerGame mpgame,delegateFunction func= null, string trackG = "")
    {
        SendGameStartMessage(mpgame);
    }

    private string getshareMessage(MultiPlayerGame mpGame)
    {
        string shortLink = "";

        if (isShortDynamicLinkGenerated(mpGame))
        {
            shortLink = mpGame.DynamicLink;
        }
        else
        {
            shortLink = mpGame.DynamicLongLink;
        }

        if (mpGame.TurnCount == 1)
        {
            KeyValuePair<string, string> WordScorePair = mpGame.GetWordScoreForLastPlayedTurn(mpGame.GetSelfInfo());
            string word = WordScorePair.Key;
            string wordScore = WordScorePair.Value;
            if (!MultiPlayerGame.IsWordMovePlayed(word))
            {
                shortLink = "I played my move. It’s your turn to play now.\n" +
                    "Download Wordwars to continue our game!\n" +
                    "Link: " + shortLink;
            }

            else
            {
                word = "\"" + word + "\"";
                shortLink = "I just played the word %WORD% for %SCORE% points.\n" +
                    "Download Word Wars to play your turn!\n" +
                    "Link: " + shortLink;
                shortLink = shortLink.Replace("%WORD%", word);
                shortLink = shortLink.Replace("%SCORE%", wordScore);
            }
        }
        else
        {
            shortLink = "I played my move. It’s your turn to play now.\n" +
                    "Download Wordwars to continue our game!\n" +
                    "Link: " + shortLink;
        }

        return shortLink;
    }

    private bool isShortDynamicLinkGenerated(MultiPlayerGame mp)
    {
        if (String.IsNullOrEmpty(mp.DynamicLink))
        {
            return false;
        }
        else return true;
    }

    public void SendGameStartMessage(MultiPlayerGame mpGame)
    {
        string linkToSend = "";
        if (mpGame.DynamicLink == "")
        {
            linkToSend = mpGame.DynamicLongLink;
            Library.FirebaseEvents.FireFirebaseEvent("fbshare_no_link_short");
        }
        else
        {
            linkToSend = mpGame.DynamicLink;
        }
#if !UNITY_EDITOR
        Library.FirebaseEvents.FireFirebaseEvent("invited_game_starts_link");
#endif
        string completeShareText = Library.Strings.DYNAMIC_LINK_TEXT + " :" + linkToSend;

        if (Application.platform == RuntimePlatform.Android)
        {
            if (UIController.instance.fbMsgrInstalled && 
                !mpGame.isHomeInviteFNAGame() && 
                !mpGame.isContactInviteGame())
            {
                Track.TrackCounter("dialog", "", "", "messenger_frame", "view");
                AndroidJavaClass jc = new AndroidJavaClass("unitynotification.Util");
                jc.CallStatic("shareLinkOnMessenger", completeShareText);
                Game.UpdateWeeklyQuestTaskProgress((int)Quests.WeeklyQuestTask.messengerMultiplayer);
                Game.UpdateWeeklyQuestTaskProgress((int)Quests.WeeklyQuestTask.multiplayerWordsPlayed);
                Game.QuestUpdateInProgress = false;
            }
            else
            {
                Library.FirebaseEvents.FireFirebaseEvent("fbMsgrAbsent");
                completeShareText = getshareMessage(mpGame);
                Track.TrackCounter("dialog", "", "", "messenger_frame", "absent");
                Util.ShareCompleteTextWithLink(completeShareText);
                Game.UpdateWeeklyQuestTaskProgress((int)Quests.WeeklyQuestTask.messengerMultiplayer);
                Game.UpdateWeeklyQuestTaskProgress((int)Quests.WeeklyQuestTask.multiplayerWordsPlayed);
                Game.QuestUpdateInProgress = false;
            }
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSBridge.ShareText(completeShareText);
            Game.UpdateWeeklyQuestTaskProgress((int)Quests.WeeklyQuestTask.messengerMultiplayer);
            Game.UpdateWeeklyQuestTaskProgress((int)Quests.WeeklyQuestTask.multiplayerWordsPlayed);
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "messenger_frame", "view");
        }
    }

    private void SendGameStartCallback(IAppRequestResult a)
    {
        Debug.Log(a.RawResult);
        if ((a.Error == null || a.Error == "") && !(a.Cancelled))
        {
            Track.TrackCounter("dialog", "", "", "fb_frame", "send");
            string requestId = a.RequestID;
            if (
                Application.platform != RuntimePlatform.Android &&
                Application.platform != RuntimePlatform.IPhonePlayer
            )
            {
                int randInt = PSUtil.getRandomIntInRange(0, FB_CONNECT_COINS_COUNT);
                requestId = "dummy_req" + randInt;
            }

            curGame.LastInviteSent = PSUtil.GetCurrentTimestamp();
            UIController.saveForLocalGames = true;
            FacebookRequests.RegisterGameInvite(requestId, curGame.GameId);
            if (callback != null)
                callback();
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "fb_frame", "cancel");
        }
    }

    private void SentInviteCallback(IAppRequestResult a)
    {
        Debug.Log(a.RawResult);
        string trackStatus = "";
        if ((a.Error == null || a.Error == "") && !(a.Cancelled))
        {
            UIController.instance.ShowInPlayNotif("", "Message Sent");
            trackStatus = "send";
        }
        else
        {
            trackStatus = "cancel";
        }
    }

    public void InviteButtonClicked()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("main", "footer", "friends", "search");
            SoundController.data.playTap();
            if (Util.IsFbLoggedIn())
            {
                SendInvites();
            }
            else
            {
                Login();
            }
        }

    }

    public void FacebookInvitePressed()
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
            Track.TrackCounter("friends", "search");
    }

    public void FbShareClicked(string url)
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        if (PSUtil.GetPlatform() == 1 && !IOSBridge.isFbInstalled())
        {
            IOSBridge.ShareText(url);
        }
        else
        {
            FB.ShareLink(contentURL: new Uri(url), contentTitle: "Let's Play", contentDescription: "Join me in WordWars, the best multiplayer word game", photoURL: new Uri("https://assets.example/misc_web_server/wordwars/share_logo.png"), callback: PostShareCallback);
        }
    }



    public void FbShareBingo(string url)
    {
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
            Util.ShareTo("com.facebook.katana", url, "", "", "");
    }

    public bool FacebookCheck()
    {
        int pl = PSUtil.GetPlatform();
        bool isFbInstalled = false;
        if (pl == 0)
        {
            AndroidJavaClass jc = new AndroidJavaClass("unitynotification.Util");
            isFbInstalled = jc.CallStatic<bool>("FacebookCheck");
        }
        else if(pl == 1)
        {
            isFbInstalled = IOSBridge.isFbInstalled();
        }

        return isFbInstalled;
    }
    public void PostShareCallback(IShareResult result)
    {
    }

    public void RemoveAppRequests(string appRequestIds)
    {
        string[] deleteRequests = appRequestIds.Split(',');
        foreach (string request in deleteRequests)
        {
            FB.API("/" + request, HttpMethod.DELETE);
        }
    }
}
