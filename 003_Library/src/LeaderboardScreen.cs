/*
 * Drives the leaderboard screen. When shown, it loads the current board if needed and works out
 * from board state, bucket ids and turn count whether an alert is needed and what it says. It then
 * raises onLeaderboardScreenInitialised with the tab to open and the alert text, so the scroll and
 * tab components can rebuild. Static delegates and flags link it to those components:
 * OnPostShowCall sets remakeLists so the scroll's next refresh drops its cached lists, and
 * PostShow clears it after Init. It also runs the floating play-more prompt, which is placed next
 * to a target, faded out while the list is dragged and back in afterwards, and ignored once
 * closed.
 */
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using WellaLor;
using DG.Tweening;
using I2.Loc;

public class LeaderboardScreen : TweenedScreen
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject backButton;
    [SerializeField] private CanvasGroup playMorePrompt;
    [SerializeField] private GameObject playMorePromptArrowDown;
    [SerializeField] private GameObject playMorePromptArrowUp;
    [SerializeField] private GameObject returnToGamePanel;

    private RectTransform playMorePromptRt;
    private RectTransform playMorePromptParent;

    /// <summary>
    /// Listeners receive the args array as passed; Init sends the tab state, this screen, the alert
    /// subtitle and the alert title, in that order.
    /// </summary>
    public delegate void OnLeaderboardScreenInitialised (params object[] args);
    public static OnLeaderboardScreenInitialised onLeaderboardScreenInitialised;

    public static void RaiseOnLeaderboardScreenInitialised (params object[] args)
    {
        if (onLeaderboardScreenInitialised != null) {
            onLeaderboardScreenInitialised(args);
        }
    }

    public delegate void SetPlayMorePromptState (bool state, RectTransform toPointAt);

    public static SetPlayMorePromptState OnSetPlayMorePromptState;

    /// <summary>
    /// Reaches every subscribed screen instance; the close button calls it with false to hide the
    /// prompt.
    /// </summary>
    public static void RaiseSetPlayMorePromptState (bool state, RectTransform toPointAt)
    {
        if (OnSetPlayMorePromptState != null) {
            OnSetPlayMorePromptState(state, toPointAt);
        }
    }

    public enum TAB_STATE
    {
        GENERAL,
        FRIENDS,
        // The panels' name for the main (general) board, the one the current ranks and crowns belong to.
        LB_TAB_CURRENT = GENERAL,
        CURRENT = GENERAL
    }

    /// <summary>
    /// Static, so the values outlive a screen instance. LeaderboardTab.Init reads both: an alert
    /// without the timer flag stops tab images from taking raycasts.
    /// </summary>
    public static bool showAlertBox = false;
    public static bool _showTimerAlert = false;
    private string alertTitle = string.Empty;
    private string alertSubtitle = string.Empty;

    private bool showFriendsTab = false;
    public static TAB_STATE prevOpenTabState;
    public static MultiPlayerGame prevOpenMpGame;
    public static System.Action postShowCall;
    /// <summary>
    /// Sets remakeLists before calling postShowCall. PostShow, subscribed in Awake, then runs Init
    /// while the flag is true, so the scroll's RefreshData clears its cached player and friend
    /// lists; PostShow resets the flag afterwards.
    /// </summary>
    public static void OnPostShowCall()
    {
        remakeLists = true;
        if (postShowCall != null) {
            postShowCall();
        }
    }

    /// <summary>
    /// Sets the alert flags and alertSubtitle from the next board start time d, the current board
    /// and its state, the bucket ids and the turn count. Branches are checked in order and the
    /// first match wins.
    /// </summary>
    void CheckForAlertBox()
    {
        var s = new StringBuilder();
        long d = LeaderboardDataManager.GetNextLeaderboardStartTime();
        string timeLeft = Util.GetTimeLeft(d, false);

        // Only this branch clears the two static flags; the later branches set them but never
        // reset them.
        if (LeaderboardDataManager.CanViewLeaderboard()) {
            showAlertBox = false;
            _showTimerAlert = false;
        } 
        else if (d > 0
            && LeaderboardDataManager.CurrentLeaderboard == null){
            long serverTime = Game.ServerTime;
            // Example: with a minimum of 10 moves and 7 turns played, the subtitle says the user
            // is 3 moves away.
            if (!LevelProgressionManager.IsFeatureOn && Game.TotalTurnCount < Runtime.MinMovesToUnlockLeaderboard) {
                showAlertBox = true;
                int ind = Runtime.MinMovesToUnlockLeaderboard - Game.TotalTurnCount;
                alertSubtitle = LocalizationManager.GetTermTranslation("You are %moves% moves away from unlocking the leaderboard.").
                    Replace("%moves%",ind.ToString());
            }
            else if (string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId) ||
                     string.IsNullOrEmpty(Game.LeaderboardNextBucketId))
            {
                // One of the bucket ids is missing, so a countdown is shown; the timer flag keeps
                // the tab images taking raycasts.
                showAlertBox = true;
                _showTimerAlert = true;
                s.Append(LocalizationManager.GetTermTranslation("Leaderboard will be available in"));
                s.Append(" ");
                s.Append(timeLeft);
                alertSubtitle = s.ToString();
            }
        }
        else {
            if (!LevelProgressionManager.IsFeatureOn && Game.TotalTurnCount < Runtime.MinMovesToUnlockLeaderboard) {
                showAlertBox = true;
                int ind = Runtime.MinMovesToUnlockLeaderboard - Game.TotalTurnCount;
                alertSubtitle = LocalizationManager.GetTermTranslation("You are %moves% moves away from unlocking the leaderboard.").Replace("%moves%", ind.ToString());
            }
            else if (!LevelProgressionManager.IsFeatureOn && string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId) && LeaderboardDataManager.CurrentLeaderboard != null && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.ACTIVE) {
                // The board is active but there is no current bucket id, so the user is shown as
                // one move away.
                showAlertBox = true;
                alertSubtitle = LocalizationManager.GetTermTranslation("You are %moves% moves away from unlocking the leaderboard.").
                    Replace("%moves%", "1");
            }
            else if (d > 0 && LeaderboardDataManager.CurrentLeaderboard != null && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE && string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)) {
                // Inactive board, positive start time and no current bucket: countdown with the
                // timer flag set.
                showAlertBox = true;
                _showTimerAlert = true;
                s.Append(LocalizationManager.GetTermTranslation("Leaderboard will be available in"));
                s.Append(" ");
                s.Append(timeLeft);
                alertSubtitle = s.ToString();
            }
            else if (d != 0 && !string.IsNullOrEmpty(timeLeft) && (LeaderboardDataManager.CurrentLeaderboard != null &&
                                                                   LeaderboardDataManager.CurrentLeaderboard.State ==
                                                                   LEADERBOARD_STATE.INACTIVE &&
                                                                   string.IsNullOrEmpty(Game.LeaderboardCurrentBucketId)))
            {
                // Reached only when d is negative, since a positive d with the same board
                // conditions matches the branch above. It shows a message with no countdown and no
                // timer flag.
                showAlertBox = true;
                s.Append(LocalizationManager.GetTermTranslation("Leaderboard will be available soon"));
                alertSubtitle = s.ToString();
            }
        }
        
    }

    /// <summary>
    /// Subscriptions on static delegates keep this instance reachable until OnDestroy removes them.
    /// </summary>
    void Awake()
    {
        postShowCall += PostShow;
        OnSetPlayMorePromptState += SetStatePlayPrompt;
        OnUpdatePlayMorePromptPos += UpdatePlayMorePromptPos;
    }

    void OnDestroy ()
    {
        postShowCall -= PostShow;
        OnSetPlayMorePromptState -= SetStatePlayPrompt;
        OnUpdatePlayMorePromptPos -= OnUpdatePlayMorePromptPos;
    }

    public override BaseScreen Initialize (params object[] parameters)
    {
        // A stored game means the screen was opened from a game, so the bottom panel is hidden and
        // PostShow shows the back button and return panel.
        fromBottomPanel = prevOpenMpGame == null;
        UIController.instance.ToggleBottomPanel(fromBottomPanel);
        // Cached for UpdatePlayMorePromptPos, which moves and re-pivots it.
        playMorePromptRt = playMorePrompt.GetComponent<RectTransform>();
        return base.Initialize(parameters);
    }

    public override void DoBeforeHide()
    {
        UIController.instance.ToggleBottomPanel(false);
    }

    public override void PostShow()
    {
        CheckAndLoadCurrentLeaderboard();
        CheckAndShowBackButton();
        CheckAndShowReturnToGamePanel();

        // Must run before Init, because Init passes alertSubtitle on to the listeners.
        CheckForAlertBox();

        // Hides the tab dot when there is no current board, when its active end time has passed,
        // or when events are enabled.
        if (!(LeaderboardDataManager.CurrentLeaderboard != null
              && Game.ServerTime <= LeaderboardDataManager.CurrentLeaderboard.LbActiveEndTs)
              || EventsDataManager.IsEventsEnabled)
        {
            LeaderboardUIManager.instance.CheckAndHideLeaderboardTabNotifDot();
        }
        
        LeaderboardDataManager.LastLeaderboardScreenOpened = Game.ServerTime;

        if (LeaderboardDataManager.GetIntroPopupIndex() != -1)
        {
            LeaderboardDataManager.SetIntroPopupValues();
        }

        // Init triggers the scroll rebuild while remakeLists may still be set. Clearing it
        // afterwards lets later tab clicks reuse the cached lists.
        Init();
        remakeLists = false;
        if (LevelProgressionManager.IsFeatureOn) {
            LevelProgressionManager.ToggleFtueSeenList(6, true);
        }
    }

    private void CheckAndLoadCurrentLeaderboard()
    {
        if (LeaderboardDataManager.CurrentLeaderboard == null)
        {
            LeaderboardDataManager.CheckAndSetCurrentLeaderboard("check_and_load");
        }
    }

    private void CheckAndShowBackButton()
    {
        if (!fromBottomPanel)
        {
            backButton.SetActive(true);
        }
        else
        {
            backButton.SetActive(false);
        }
    }

    private void CheckAndShowReturnToGamePanel()
    {
        if (!fromBottomPanel)
        {
            returnToGamePanel.SetActive(true);
        }
        else
        {
            returnToGamePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Reopens the friends tab if it was the last active one, which LeaderboardTab.Init records;
    /// otherwise opens the general tab.
    /// </summary>
    private void Init()
    {
        TAB_STATE state = TAB_STATE.GENERAL;

        if (prevOpenTabState == TAB_STATE.FRIENDS)
        {
            state = TAB_STATE.FRIENDS;
        }

        alertTitle = "Keep playing!";
        RaiseOnLeaderboardScreenInitialised (new object[] {state, this, alertSubtitle, alertTitle} );
        // Once the flag is set, later inits skip the popup. Invoke runs the method by name after
        // one second.
        if (!LocalSessionDataManager.LbIntroAutoPopup && LevelProgressionManager.IsEnabled(false)) {
            LocalSessionDataManager.LbIntroAutoPopup = true;
            Invoke("ShowLeaderboardFTUEPopup", 1);
        }
    }

    private void ShowLeaderboardFTUEPopup() {
        PSScreenManager.ShowPopup<LeaderboardFTUEPopup>();
    }

    public void InfoButtonClicked ()
    {
        SoundController.data.playTap();
        PSScreenManager.ShowPopupImmediate<LeaderboardFTUEPopup>();
    }

    public void BackButtonClicked ()
    {
        SoundController.data.playTap();
        // Without internet only a notice is shown. Otherwise the stored game is resumed and then
        // cleared, or the screen manager's back action runs.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter ("main", "footer", "leaderboard", "back_to_game");
        
        if (prevOpenMpGame != null)
        {
            UIController.instance.ContinueGame(prevOpenMpGame);
            prevOpenMpGame = null;
        }
        else PSScreenManager.BackActionOnFocus();
    }

    private bool fromBottomPanel = false;

    private bool playMorePromptCloseClicked = false;
    private bool playMoreActivatedAtLeastOnce = false;
    public void ScrollViewBeingDrag ()
    {
        // The fade-out is delayed 0.1 s through InvokeBeingDrag.
        Invoke ("InvokeBeingDrag", 0.1f);
    }

    /// <summary>
    /// false hides the prompt at once. true, unless the user closed it, sets alpha to 0, shows it,
    /// stores the target to point at and fades it in after two seconds. The view event is tracked
    /// once per instance.
    /// </summary>
    public void SetStatePlayPrompt (bool state, RectTransform toPointAt)
    {
        if (!state)
        {
            playMorePrompt.gameObject.SetActive(false);
            return;
        }

        if (!playMorePromptCloseClicked)
        {
            playMorePrompt.alpha = 0;
            playMorePrompt.gameObject.SetActive(true);
            playMorePromptParent = toPointAt;
            Invoke("FirstPlayPromptActivate", 2f);
            if (!playMoreActivatedAtLeastOnce)
            {
                playMoreActivatedAtLeastOnce = true;
                Track.TrackCounter("dialog", "", "", "play_now_lb", "view");
            }
        }
    }

    private void FirstPlayPromptActivate()
    {
        // Skips the fade-in while a drag fade runs or the list is dragged; InvokeEndDrag brings
        // the prompt back in that case.
        if (!_animatingPrompt && !_draggingScrollView)
        {
            AnimationManager.Style.AnimateAlpha(null, playMorePrompt, null, 1f, 0.5f);
        }
    }

    public static event System.Action OnUpdatePlayMorePromptPos;
    public static void RaiseUpdatePlayMorePromptPos() {
        if (OnUpdatePlayMorePromptPos != null) {
            OnUpdatePlayMorePromptPos();
        }
    }
    /// <summary>
    /// Moves the prompt onto the target, then flips it by height. Above 60% of the screen it uses
    /// the up arrow and shifts down by half its height; otherwise it uses the down arrow and shifts
    /// up. Example: on a 1920-pixel screen the switch is at 1152, so a target at 1500 with a
    /// 200-high prompt ends at 1400.
    /// </summary>
    private void UpdatePlayMorePromptPos()
    {
        // Does nothing until a show request has stored a target, and nothing after the user closed
        // the prompt.
        if (!playMoreActivatedAtLeastOnce) return;
        if (playMorePromptCloseClicked) return;
        playMorePromptRt.position = playMorePromptParent.position;
        Vector2 posRt = (Vector2)playMorePromptRt.position;
        if (playMorePromptRt.position.y > PLAY_MORE_PROMPT_HEIGHT_SWITCH_MULTIPLIER * Screen.height)
        {
            playMorePromptRt.pivot = new Vector2(playMorePromptRt.pivot.x, PLAY_MORE_PROMPT_UP_PIVOT_Y);
            playMorePromptArrowUp.SetActive(true);
            playMorePromptArrowDown.SetActive(false);
            posRt.y += -(playMorePromptRt.sizeDelta.y / PLAY_MORE_PROMPT_YPOS_DIVISOR);
        }
        else {
            playMorePromptRt.pivot = new Vector2(playMorePromptRt.pivot.x, PLAY_MORE_PROMPT_DOWN_PIVOT_Y);
            playMorePromptArrowDown.SetActive(true);
            playMorePromptArrowUp.SetActive(false);
            posRt.y += (playMorePromptRt.sizeDelta.y / PLAY_MORE_PROMPT_YPOS_DIVISOR);
        }

        playMorePromptRt.position = posRt;
        // Moved to last sibling so it draws over the rows.
        playMorePromptRt.SetAsLastSibling();
    }

    private const float PLAY_MORE_PROMPT_UP_PIVOT_Y = 1.2f;
    private const float PLAY_MORE_PROMPT_DOWN_PIVOT_Y = -0.2f;
    private const float PLAY_MORE_PROMPT_YPOS_DIVISOR = 2;
    private const float PLAY_MORE_PROMPT_HEIGHT_SWITCH_MULTIPLIER = 0.6f;

    public void PlayMorePromptPlayButtonClicked ()
    {
        Track.TrackCounter("dialog", "", "", "play_now_lb", "play");
        // Resumes the first game in the your-move list, or opens game creation when that list is
        // empty.
        var currList = UIController.instance.GetYourMoveList();
        if (currList.Count > 0) {
            UIController.instance.ContinueGame(currList[0]);
        }
        else {
            UIController.instance.ShowCreateGameScreen();
        }
    }

    public void PlayMorePromptCloseButtonClicked ()
    {
        // Runs once. The flag also makes later show requests do nothing for this instance.
        if (!playMorePromptCloseClicked)
        {
            RaiseSetPlayMorePromptState(false, null);
            playMorePromptCloseClicked = true;
            Track.TrackCounter("dialog", "", "", "play_now_lb", "close");
        }
    }

    /// <summary>
    /// _animatingPrompt stops fades from overlapping; _draggingScrollView stops the delayed first
    /// fade-in while dragging.
    /// </summary>
    private bool _animatingPrompt = false;
    private bool _draggingScrollView = false;

    private void InvokeBeingDrag()
    {
        // If a fade is running, it calls ScrollViewBeingDrag again, so it retries every 0.1 s
        // until that fade ends. OnKill clears the flag too, so a killed tween can't leave it set.
        if (!_animatingPrompt)
        {
            _draggingScrollView = true;
            _animatingPrompt = true;
            AnimationManager.Style.AnimateAlpha(null, playMorePrompt, null, 0f, 0.5f).
                OnComplete(() => _animatingPrompt = false).OnKill(()=> _animatingPrompt = false);
        }
        else {
            ScrollViewBeingDrag();
        }
    }

    public void ScrollViewEndDrag ()
    {
        Invoke("InvokeEndDrag", 1f);
    }

    private void InvokeEndDrag()
    {
        // Waits out a running fade by retrying every second. It then clears the drag flag, moves
        // the prompt to the target's new position and fades it in.
        if (!_animatingPrompt)
        {
            _draggingScrollView = false;
            UpdatePlayMorePromptPos();
            AnimationManager.Style.AnimateAlpha(null, playMorePrompt, null, 1f, 0.5f).
                OnComplete(() => _animatingPrompt = false).OnKill(()=> _animatingPrompt = false);
        }
        else {
            ScrollViewEndDrag();
        }
    }

    /// <summary>
    /// True only from OnPostShowCall until the end of PostShow.
    /// </summary>
    public static bool RemakeLists
    {
        get {
            return remakeLists;
        }
    }

    private static bool remakeLists = false;
}
