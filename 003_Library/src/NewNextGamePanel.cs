/*
 * Builds and runs the next-game popup shown over the game board. A static eligibility check
 * decides whether it opens on its own. Initialize fills it with the player's pending games, two
 * suggested opponents, a solo-series card and one rotating side card, and Close counts dismissals
 * to hold back later auto-popups. Session counters live in LocalSessionDataManager and in static
 * fields here, so they carry over between panel instances. Six tuning values are read by position
 * from Runtime.NewNextGamePanelRuntimes, with built-in defaults when that list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Facebook.Unity;
using WellaLor;
using WELREREN;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class NewNextGamePanel : PopupScreen
{

	/// <summary>
	/// Its preferred height is set to 285 in Initialize when this panel's RectTransform is taller
	/// than 1 unit.
	/// </summary>
	public UnityEngine.UI.LayoutElement EmptyGameObjectLayoutElement;
    public enum PanelState
    {
        CLOSE,OPEN
    }

    [SerializeField]
    private GameObject YourMovePanelCard;
    [SerializeField]
    private GameObject FaceBookInviteCard;
    [SerializeField]
    private GameObject BestMatchCard;
    [SerializeField]
    private GameObject InviteCard;
    [SerializeField]
    private GameObject RandomCard;
    [SerializeField]
    private GameObject DialogBox;
    [SerializeField]
    private WELRERENText YourMoveText;
    public GameObject YourMovePanellist;
    public GameObject BestMatchPanellist;
    public const string NEXT_GAMES = "NEXT GAMES";
    private GameObject soloPlayPanelPrefab;
    /// <summary>
    /// Count of pending games listed by the last CreateYourMovePanel call; static, so it is shared
    /// by every instance, and CreateBestMatchPanel reads it to choose the side card.
    /// </summary>
    private static int listCount = 0;
    public GameObject miniGameCard;
    [SerializeField]
    private GameObject ScrollTransform;
    public NewNextGamePanel.PanelState panelState = NewNextGamePanel.PanelState.CLOSE;
    public ScrollRect masterScroll;
    private MatchOfTheDay motd;
    private Contact priorityContact;
    private BestMatchObj bestMatchObj;
    /// <summary>
    /// Reference ids already placed on a card by this instance, so repeated SetBestMatchPanel calls
    /// suggest a different opponent each time.
    /// </summary>
    private List<string> bestmatchcreated = new List<string>();
    /// <summary>
    /// PostShow subscribes Close here and DoBeforeHide removes it, so invoking this closes
    /// whichever panel is currently shown.
    /// </summary>
    public static System.Action CloseGamePanel;
    /// <summary>
    /// Set by CheckForEligibilty when the panel opens on its own; Initialize and Close read it for
    /// tracking and for counting dismissed auto-popups.
    /// </summary>
    private static bool AutoPopup = false;
    private static int PopupClosedConsecutively = 0;
    private static bool DisablePopUpInThisSession = false;
    /// <summary>
    /// Raised by every SetBestMatchPanel call, which happens at least three times per Initialize,
    /// and used by WordStrikeCardClick to rotate events.
    /// </summary>
    private static int viewCount = 0;
    private static int eventIndex = 0;
    public static string trackS = "";
    public static string trackG = "";
    /// <summary>
    /// Index 0 of the runtime list: the minimum Game.TotalTurnCount before an auto-popup, where 0
    /// turns auto-popups off.
    /// </summary>
    public static int NextGamePanelTurnCount
    {
        get
        {
            List<int> values= Runtime.NewNextGamePanelRuntimes;
            int count = 2;//Default
            if (values.Count != 0)
            {
                count = values[0];
            }
            return count;
        }
    }

    /// <summary>
    /// Index 1: how many auto-popups closed in a row trigger the penalty in Close.
    /// </summary>
    public static int NextGamePanelDeactivate
    {
        get
        {
            List<int> values = Runtime.NewNextGamePanelRuntimes;
            int count = 3;//Default
            if (values.Count != 0)
            {
                count = values[1];
            }
            return count;
        }
    }

    /// <summary>
    /// Index 2: the number of lifetime views during which a player not logged in to Facebook always
    /// gets the Facebook card.
    /// </summary>
    public static int NextGamePanelMinimumViews
    {
        get
        {
            List<int> values = Runtime.NewNextGamePanelRuntimes;
            int count = 30;//Default
            if (values.Count != 0)
            {
                count = values[2];
            }
            return count;
        }
    }
    /// <summary>
    /// Index 3: how many views the Facebook card is shown before switching to the alternate card.
    /// </summary>
    public static int NextGamePanelAlternateViews
    {
        get
        {
            List<int> values = Runtime.NewNextGamePanelRuntimes;
            int count = 10;//Default
            if (values.Count != 0)
            {
                count = values[3];
            }
            return count;
        }
    }
    /// <summary>
    /// Index 4: turns that must pass after a penalty before auto-popups resume; 0 disables them for
    /// the rest of the session.
    /// </summary>
    public static int NextGamePanelReactivate
    {
        get
        {
            List<int> values = Runtime.NewNextGamePanelRuntimes;
            int count = 8;//Default
            if (values.Count != 0)
            {
                count = values[4];
            }
            return count;
        }
    }
    /// <summary>
    /// Index 5: the their-move count that, with no your-move games, blocks the auto-popup.
    /// </summary>
    public static int NextGamePanelTheirMoveCount
    {
        get
        {
            List<int> values = Runtime.NewNextGamePanelRuntimes;
            int count = 5;//Default
            if (values.Count != 0)
            {
                count = values[5];
            }
            return count;
        }
    }
    /// <summary>
    /// Loads the solo-series prefab on first use and caches it in the backing field, so later reads
    /// skip the asset loader.
    /// </summary>
    public GameObject SoloPlayPanelPrefab
    {
        get
        {
            if (soloPlayPanelPrefab == null)
            {
                soloPlayPanelPrefab = WarsAssetLoader.LoadAsset(soloPlayPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "SoloPlayYourMovePanel","soloseries") as GameObject;
            }
            return soloPlayPanelPrefab;
        }
    }
    /// <summary>
    /// The checks run in order and the first match returns false. Example with defaults: after a
    /// penalty recorded at turn 20, auto-popups stay off until TotalTurnCount reaches 28. With no
    /// your-move games and 5 or more their-move games it is also blocked. Only when every check
    /// passes does it disable the bottom HUD buttons and mark the coming show as an auto-popup.
    /// </summary>
    public static bool CheckForEligibilty()
    {
        if (Experiments.NextGameAutoPopup == 0 || Experiments.D0Ftue != 0)
        {
            return false;
        }
        else if (NextGamePanelTurnCount == 0 || Game.TotalTurnCount < NextGamePanelTurnCount)
        {
            return false;
        }
        else if (GameController.currentGame.isSoloPlayGame() || GameController.currentGame.IsSmartBotGame() || GameController.currentGame.isCatchTheOwlGame())
        {
            return false;
        }
        else if (NextGamePanelReactivate == 0 && DisablePopUpInThisSession == true)
        {
            return false;
        }
        else if (LocalSessionDataManager.ViewsPenalty != 0 && (LocalSessionDataManager.ViewsPenalty + NextGamePanelReactivate > Game.TotalTurnCount))
        {
            return false;
        }
        else if (UIController.ymList.Count == 0 && !(UIController.tmList.Count < NextGamePanelTheirMoveCount))
        {
            return false;
        }
        GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(false);
        AutoPopup = true;
        return true;
    }
    public void SetBottomPanel()
    {
        GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(false);
    }
    /// <summary>
    /// Order matters: SetBestMatchPanel must fill bestMatchObj before the first card uses it, and
    /// CreateYourMovePanel sets listCount before CreateBestMatchPanel reads it. WordStrikeCardClick
    /// runs last, so it can set up or hide the mini-game card that CreateBestMatchPanel may have
    /// turned on.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        transform.SetParent(GameController.data.gameboardMorePanelParent.transform);
        if (AutoPopup)
        {
            trackG = "auto_pop";
        }
        else
        {
            trackG = "user_triggered";
        }
        SetBestMatchPanel();
        CreateYourMovePanel();
        CreateBestMatchPanel();
        ShowDialogBox();
        SoloPlay();
        WordStrikeCardClick();
        SetBottomPanel();
        var LayoutWidth = this.gameObject.GetComponent<RectTransform>();
        if (LayoutWidth.sizeDelta.y > 1)
        {
            EmptyGameObjectLayoutElement.preferredHeight = 285;
        }
        return base.Initialize(parameters);
    }
    /// <summary>
    /// A panel opened by the user clears the session disable and the consecutive-close count, so
    /// only unbroken runs of ignored auto-popups lead to a penalty.
    /// </summary>
    public override void PostShow()
    {
        SetBottomPanel();
        LocalSessionDataManager.NoOfViews++;
        if (!AutoPopup)
        {
            DisablePopUpInThisSession = false;
            PopupClosedConsecutively = 0;
        }
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        CloseGamePanel += Close;
        Track.TrackCounter("dialog", "", "", "next_game", "view", trackG, "", "", "");
    }

    /// <summary>
    /// Undoes what PostShow and SetBottomPanel did. Removing Close from the static delegate keeps
    /// later invocations from reaching this hidden panel.
    /// </summary>
    public override void DoBeforeHide()
    {
        CloseGamePanel -= Close;
        GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(true);
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    /// <summary>
    /// Picks one suggested opponent into a fresh bestMatchObj. It skips players already suggested,
    /// without a profile, in an open game, blocked, the match-of-the-day player, or the user. The
    /// first eligible player is taken; an online player replaces an offline pick; a player with the
    /// same online status replaces the pick when closer in average word score. Example with the
    /// user averaging 20: offline 18 (diff 2) is taken, offline 21 (diff 1) replaces it, online 30
    /// replaces that, and offline 20 does not.
    /// </summary>
    public void SetBestMatchPanel()
    {
        viewCount++;
        bestMatchObj = new BestMatchObj();
        bool matchFound = false;
        ProfileData profileObj = null;
        if (UIController.instance.randomPlayersFromServer.list.Count > 0)
        {
            var list = UIController.instance.randomPlayersFromServer.list;
            int count = list.Count;
            JSONObject obj = null;
            var refid = "";
            var fbid = "";
            var name = "";
            int scorediff = -1;
            for (int i = 0; i < count; i++)
            {
                obj = list[i];
                refid = obj.GetField("r").str;
                fbid = obj.GetField("fb").str;
                name = obj.GetField("n").str;
                profileObj = ProfileManager.GetProfileData(refid, false);
                // Each candidate that becomes the current pick is added to bestmatchcreated, even
                // if a later one replaces it, so it is skipped on later calls in this instance.
                if (!bestmatchcreated.Contains(refid) && profileObj != null && !UIController.instance.openGameRidMap.Contains(refid) && !Game.BlockUserSurfacing(refid) && (motd == null || motd.RefId != refid) && UserWrapper.SyncId != refid)
                {
                    matchFound = true;
                    int diff = Math.Abs(Game.GetAverageWordScore() - profileObj.AvgWordScore);
                    bool updateProfile = false;
                    if (scorediff == -1)
                    {
                        updateProfile = true;
                    }
                    else if (!bestMatchObj.isOnline && profileObj.isOnline())
                    {
                        updateProfile = true;
                    }
                    else if (bestMatchObj.isOnline == profileObj.isOnline() && diff < scorediff)
                    {
                        updateProfile = true;
                    }
                    if (updateProfile)
                    {
                        scorediff = diff;
                        bestmatchcreated.Add(refid);
                        bestMatchObj.refId = refid;
                        bestMatchObj.name = name;
                        bestMatchObj.fbId = fbid;
                        bestMatchObj.avgWordScore = profileObj.AvgWordScore;
                        if (profileObj.isOnline())
                        {
                            bestMatchObj.isOnline = true;
                        }
                    }
                    // No later candidate can beat an online player with an exact score match, so
                    // the scan stops.
                    if (bestMatchObj.isOnline && scorediff == 0)
                    {
                        break;
                    }
                }
            }
        }
        // With no server candidate, up to 56 random bot indexes in 0..55 are tried. It stops at
        // the first bot not in an open game and not blocked; if none qualifies, the last bot drawn
        // is used anyway.
        if (!matchFound)
        {
            Dictionary<string, string> botinfo = null;
            var obj = "";
            for (int i = 0; i < 56; i++)
            {
                int rand = PSUtil.randomObj.Next(0, 56);
                botinfo = Constants.GET_BOT_INFO(rand);
                obj = botinfo["refid"];
                if (!UIController.instance.openGameRidMap.Contains(obj) && !Game.BlockUserSurfacing(obj))
                {
                    break;
                }
            }
            bestMatchObj.refId = botinfo["refid"];
            bestMatchObj.name = botinfo["name"];
            bestMatchObj.fbId = botinfo["pic"];
            profileObj = ProfileManager.GetProfileData(bestMatchObj.refId, false);
            bestMatchObj.avgWordScore = profileObj.AvgWordScore;
            if (profileObj.isOnline())
            {
                bestMatchObj.isOnline = true;
            }
        }
    }

    /// <summary>
    /// Adds two best-match cards, each built from the current bestMatchObj, then computes a new one
    /// so the next card or the random card shows a different player. It then turns on exactly one
    /// side card from the session counters, or none in one case.
    /// </summary>
    private void CreateBestMatchPanel()
    {
        List<int> liveEvents = EventsDataManager.GetLiveEvents();
        for (int i = 0; i < 2; i++)
        {
                GameObject bestmatchpanel = Instantiate(BestMatchCard, BestMatchPanellist.transform);
                bestmatchpanel.SetActive(true);
                bestmatchpanel.GetComponent<BestMatchCardV2>().Init(bestMatchObj, i);
                bestmatchpanel.transform.SetSiblingIndex(i);
                SetBestMatchPanel();          
        }
        // Early on, a player not logged in to Facebook always gets the Facebook card, without
        // touching the alternation counters.
        if (!Util.IsFbLoggedIn() && LocalSessionDataManager.NoOfViews <= NextGamePanelMinimumViews)
        {
            FaceBookInviteCard.SetActive(true);
            trackS = "fb_connect";
        }
        else if (listCount == 0)
        {
            if (LocalSessionDataManager.WordStrikeOrRandomCardShown == 1 && LocalSessionDataManager.NoOfViewsOnWordStrikeOrRandom >= 0)
            {
                if (EventsDataManager.IsEventsUnlocked() && liveEvents.Count > 0 && listCount == 0 && EventsDataManager.IsEventsEnabled)
                {
                    miniGameCard.SetActive(true);
                    trackS = "word_strike";
                }
                else
                {
                    RandomCard.SetActive(true);
                    RandomCard.GetComponent<BestMatchCardV2>().Init(bestMatchObj, BestMatchPanellist.transform.GetSiblingIndex());
                    trackS = "random";
                    // Refreshes bestMatchObj after the random card took it.
                    SetBestMatchPanel();                   
                }
                LocalSessionDataManager.NoOfViewsOnWordStrikeOrRandom--;
                if (LocalSessionDataManager.NoOfViewsOnWordStrikeOrRandom <= 0)
                {
                    LocalSessionDataManager.WordStrikeOrRandomCardShown = 0;
                }
            }
            else
            {
                if (!Util.IsFbLoggedIn())
                {
                    FaceBookInviteCard.SetActive(true);
                    LocalSessionDataManager.NoOfViewsOnWordStrikeOrRandom++;
                    if (LocalSessionDataManager.NoOfViewsOnWordStrikeOrRandom >= NextGamePanelAlternateViews)
                    {
                        LocalSessionDataManager.WordStrikeOrRandomCardShown = 1;
                    }
                    trackS = "fb_connect";
                }
                else
                {
                    if (EventsDataManager.IsEventsUnlocked() && liveEvents.Count > 0 && listCount == 0)
                    {
                        miniGameCard.SetActive(true);
                        trackS = "word_strike";
                    }
                    else
                    {
                        RandomCard.SetActive(true);
                        RandomCard.GetComponent<BestMatchCardV2>().Init(bestMatchObj, BestMatchPanellist.transform.GetSiblingIndex());
                        trackS = "random";
                        SetBestMatchPanel();                    
                    }
                }
            }
        }
        else
        {
            if (!Util.IsFbLoggedIn() && LocalSessionDataManager.PICardShown == 1 && LocalSessionDataManager.NoOfViewsOnPIC >= 0)
            {
                InviteCard.SetActive(true);
                LocalSessionDataManager.NoOfViewsOnPIC--;
                if (LocalSessionDataManager.NoOfViewsOnPIC <= 0)
                {
                    LocalSessionDataManager.PICardShown = 0;
                }
                trackS = "invite";
            }
            else if (!Util.IsFbLoggedIn() && LocalSessionDataManager.PICardShown == 0 && LocalSessionDataManager.NoOfViewsOnPIC <= NextGamePanelAlternateViews)
            {
                FaceBookInviteCard.SetActive(true);
                LocalSessionDataManager.NoOfViewsOnPIC++;
                if (LocalSessionDataManager.NoOfViewsOnPIC >= NextGamePanelAlternateViews)
                {
                    LocalSessionDataManager.PICardShown = 1;
                }
                trackS = "fb_connect";
            }
            else if (Util.IsFbLoggedIn())
            {
                InviteCard.SetActive(true);
                trackS = "invite";
            }
        }
    }
    /// <summary>
    /// Without internet it stops after the notice, unless the game is a bot game whose opponent id
    /// is "%BOT%". Continuing a game ends any running first-time tutorial and saves FTUE as 1 in
    /// PlayerPrefs.
    /// </summary>
    public void ContinueGame(MultiPlayerGame mObj)
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif(String.Empty, "noInternet", null, 0);
            if (!mObj.Bot || mObj.GetOpponentRefId() != "%BOT%")
                return;
        }

        UIController.instance.ContinueGame(mObj);
        if (FTUE.Ftue)
        {
            FTUE.Ftue = false;
            FTUE.FtueStarted = false;
            PlayerPrefs.SetInt("FTUE", 1);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Shows the intro dialog only once, guarded by the DialogBoxShown session flag.
    /// </summary>
    private void ShowDialogBox()
    {
        if (LocalSessionDataManager.DialogBoxShown == 0)
        {
            DialogBox.SetActive(true);
            LocalSessionDataManager.DialogBoxShown = 1;
            Track.TrackCounter("dialog", "", "", "next_game_ftue", "click", trackG, "", "", "");
        }
    }

    /// <summary>
    /// Collects up to 10 your-move games other than the one on the board. With none, the scroll
    /// area is 700 high when solo series is off or the current game is solo, and 900 otherwise.
    /// With games, it is 900 when solo series is off and left as is when it is on.
    /// </summary>
    private void CreateYourMovePanel()
    {
        var finalListSubmit = new List<MultiPlayerGame>();

        for (int i = 0; i < UIController.ymList.Count; i++)
        {
            if (UIController.ymList[i].GameId != GameController.currentGame.GameId)
            {
                finalListSubmit.Add(UIController.ymList[i]);
            }
            if (finalListSubmit.Count == 10)
            {
                break;
            }
        }
        listCount = finalListSubmit.Count;
        if (listCount == 0 && SoloPlayManager.IsSoloPlaySeriesEnabled == false)
        {
            ScrollTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollTransform.GetComponent<RectTransform>().sizeDelta.x, 700);
        }
        else if (listCount == 0 && SoloPlayManager.IsSoloPlaySeriesEnabled == true && GameController.currentGame.isSoloPlayGame())
        {
            ScrollTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollTransform.GetComponent<RectTransform>().sizeDelta.x, 700);
        }
        else if (SoloPlayManager.IsSoloPlaySeriesEnabled == false && listCount == 0)
        {
            ScrollTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollTransform.GetComponent<RectTransform>().sizeDelta.x, 900);
        }
        else if (SoloPlayManager.IsSoloPlaySeriesEnabled == true && listCount == 0)
        {
            ScrollTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollTransform.GetComponent<RectTransform>().sizeDelta.x, 900);
        }
        else
        {
            if (SoloPlayManager.IsSoloPlaySeriesEnabled == false && listCount >= 1)
            {
                ScrollTransform.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollTransform.GetComponent<RectTransform>().sizeDelta.x, 900);
            }

            YourMoveText.text = (NEXT_GAMES);
            foreach (var mObj in finalListSubmit)
            {
                GameObject panel = Instantiate(YourMovePanelCard, YourMovePanellist.transform);
                panel.SetActive(true);

                var ymPanel = panel.GetComponent<YourMovePanel>();
                ymPanel.init(mObj, ContinueGame);
            }
        }
    }

    /// <summary>
    /// Adds the solo-series card at the end of the your-move list when the series and its next-game
    /// section are enabled.
    /// </summary>
    public void SoloPlay()
    {
        if (SoloPlayManager.IsSoloPlaySeriesEnabled && SoloPlayManager.ShowNextGameSection)
        {
            GameObject panel = Instantiate(SoloPlayPanelPrefab, YourMovePanellist.transform);
            panel.transform.localScale = Constants.VECTOR3_ONE;
            panel.transform.SetAsLastSibling();
            var soloyourmovepanel = panel.GetComponent<SoloPlayYourMovePanel>();
            soloyourmovepanel.Init();
            
			// The card only goes to the home screen on click while the series is not yet
			// completed.
			if (!SoloPlayManager.IsSoloPlaySeriesCompleted)
				soloyourmovepanel.AssignPanelClickCallback(() => {
					PSScreenManager._instance.ShowHomeScreen();
				});
            if (!SoloPlayManager.IsSoloSeriesGameActive)
            	soloyourmovepanel.NextGamePaneSetup(true);

            soloyourmovepanel.NextGamePanelBackGround.SetActive(true);
        }
    }
    public void FacebookCardClick()
    {
        Track.TrackCounter("dialog", "", "", "next_game", "fb_connect", trackG, trackS, "", "");
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif(String.Empty, "noInternet", null, 0);
        }
        else
        {
            FaceBookInitializer.Instance.Login();

            SoundController.data.playTap();
            GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(false);
        }
    }
    /// <summary>
    /// Picks which live event the mini-game card shows, moving to the next event when viewCount is
    /// a multiple of 3 and wrapping to 0 past the end. With no live events, or events locked, the
    /// card is hidden.
    /// </summary>
    public void WordStrikeCardClick()
    {
        List<int> liveEvents = EventsDataManager.GetLiveEvents();
        if (viewCount % 3 == 0)
        {
            eventIndex++;
        }
        if (eventIndex >= liveEvents.Count)
        {
            eventIndex = 0;
        }
        if (liveEvents.Count >= 1 && EventsDataManager.IsEventsUnlocked())
        {
            Track.TrackCounter("dialog", "", "", "next_game", "word_strike", trackG, trackS, "", "");
            miniGameCard.GetComponent<NextGamePanelMiniGameCard>().Init(liveEvents[eventIndex]);
        }
        else
        {
            miniGameCard.SetActive(false);
        }
    }
    public void InviteCardClick()
    {
        Track.TrackCounter("dialog", "", "", "next_game", "invite", trackG, trackS, "", "");
        SoundController.data.playTap();
        UIController.instance.ShowMysteryBoxDescPopup(0, true, "next_game");
        GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(false);
    }
    /// <summary>
    /// Resets the scroll to the top, where 1 is the top position, so the next open starts there.
    /// </summary>
    public void InstantHidePanel()
    {
        GameController.data.ToggleCamera(true);
        GameController.data.paused = false;
        masterScroll.verticalNormalizedPosition = 1;
        this.gameObject.SetActive(false);
        panelState = NewNextGamePanel.PanelState.CLOSE;
    }

    /// <summary>
    /// The HUD buttons are disabled while the panel hides and the new game is created, then enabled
    /// again. The created game is handed to CreateScreen as previousGame.
    /// </summary>
    public void CreateGame()
    {
        Track.TrackCounter("dialog", "", "", "next_game", "create", trackG, "", "", "");
        SoundController.data.playTap();
        GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(false);
        InstantHidePanel();
        GameController.data.CreateNewGame();
        CreateScreen.instance.previousGame = GameController.data.CurrentGame;
        GameBoardBottomHUD.instance.EnableDisableAllButtonsOnNextGamePanelClick(true);
    }
    /// <summary>
    /// Counts auto-popups closed in a row; a user-opened panel resets the count. When it reaches
    /// NextGamePanelDeactivate (3 by default), the current turn count becomes ViewsPenalty, which
    /// blocks auto-popups for NextGamePanelReactivate turns, or for the whole session when that
    /// value is 0.
    /// </summary>
    public void Close()
    {
        Track.TrackCounter("dialog", "", "", "next_game", "close", trackG, "", "", "");
        if (AutoPopup)
        {
            AutoPopup = false;
            PopupClosedConsecutively += 1;
        }
        else
        {
            PopupClosedConsecutively = 0;
        }
        // Uses equality, so the count is reset to 0 when it hits the limit and a new run starts.
        if (PopupClosedConsecutively == NextGamePanelDeactivate)
        {
            PopupClosedConsecutively = 0;
            LocalSessionDataManager.ViewsPenalty = Game.TotalTurnCount;
            if (NextGamePanelReactivate == 0)
            {
                DisablePopUpInThisSession = true;
            }
        }
        CheckHide();
    }
}
