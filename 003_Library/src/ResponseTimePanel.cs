/*
 * Runs the response-time popup, a horizontally scrolling strip of tier cards above a footer of
 * daily crystals. On enable it pre-fills each active card without animation and slides the popup
 * up. When the slide finishes, Init computes the point change since the last view and picks the
 * tier to focus. It then snaps to that tier, re-initialises its card with animation, and records
 * the current total so the next opening measures from there. Drags move the focus one tier at a
 * time. Closing goes through HideResponseTimePanel, which after the slide-down shows a congrats
 * screen or a mystery box reward, depending on flags gathered when the popup opened.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using WellaLor;
using WELREREN;
using System;
using System.Text;

public class ResponseTimePanel : PopupScreen
{
    #region Singleton class: ResponseTimePanel
    /// <summary>
    /// Set in Awake; ResponseTimeLevel uses it to close the popup after a claim.
    /// </summary>
    public static ResponseTimePanel instance;
    #endregion

    #region Private Constants
    private const string PROGRESS_TEXT = "Today's progress: ";
    private const string COMPLETED_TEXT = "Completed!";
    private const int LEVELS_WITHOUT_BONUS = 3;
    private const int LEVELS_WITH_BONUS = 4;
    #endregion

    #region Private variables
    /// <summary>
    /// One-based number of the focused tier, matching SetupSnap's cases 1 to 4; Reset sets it to 0
    /// until InitStatsPanel chooses a tier.
    /// </summary>
    [SerializeField] private Int32 id = -1;

    /// <summary>
    /// Copied from ResponseTimeTraining during Init and handed to the focused card to enable its
    /// claim button; InitialiseResponseTimeLevelPanel clears it right after that hand-off.
    /// </summary>
    private bool levelUpdated = false;

    /// <summary>
    /// Holds the level-update flag for the close path after levelUpdated has been cleared, so the
    /// congrats screen can still be shown when the popup closes.
    /// </summary>
    private bool willShowCongratsScreen = false;

    private int noOfLevels = -1;

    [SerializeField]
    private ScrollRect tiers;

    [SerializeField]
    private float scrollNormalisedPos = 0.0f;

    /// <summary>
    /// Horizontal scroll position when a drag began; OnEndDrag measures the drag against it.
    /// </summary>
    private float offset = 0.0f;
    #endregion

    #region Property
    public GameObject Screen { get { return screen; } }
    #endregion

    #region Public GameObject References
    [Space]
    [Header("PROFILE PANEL REFERENCES")]
    public GameObject profilePanel;

    public TMP_Text stats;

    public TMP_Text dailyProgress;

    public TMP_Text timer;

    [Space]
    [Header("RESPONSE TIME TIERS")]
    public GameObject[] responseTimeTiers;

    [Space]
    [Header("FOOTER PROGRESS BAR CRYSTALS")]
    public GameObject[] crystals;

    public TMP_Text progressText;

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public WELRERENImage backGround;

    public GameObject panel;

    private GameObject responseTimeHelpScreen;
    #endregion

    #region Private common variables
    private StringBuilder stringBuilder;

    private GameObject screen;

    private float totalProgress;

    private int dailyProgressValue;

    private float target;

    /// <summary>
    /// Total points minus the total recorded at the previous view; it is negative when points were
    /// lost. PreInitLevels runs before Init, so it passes the value from the previous opening, or 0
    /// on the first.
    /// </summary>
    private int diffToShow;
    #endregion

    #region Pointer events
    public void OnBeginDrag()
    {
        offset = tiers.horizontalNormalizedPosition;
    }

    public void OnEndDrag()
    {
        // A positive delta means the normalised position fell, so the strip moved back toward the
        // start. Example: a drag from 0.5 to 0.35 gives 0.15, above the 0.1 threshold, so focus
        // steps back one tier.
        SetupTier(offset - tiers.horizontalNormalizedPosition);
    }
    #endregion

    #region Common MonoBehaviour methods
    private void Awake()
    {
        instance = this;
        stringBuilder = new StringBuilder();
        screen = gameObject;

        // Fixed at three tiers; array entries beyond that are deactivated, so a fourth assigned
        // tier stays hidden.
        noOfLevels = 3;
        for (int levelIndex = 0; levelIndex < responseTimeTiers.Length; levelIndex++)
        {
            int id = levelIndex + 1;
            if (id <= noOfLevels)
            {
                responseTimeTiers[levelIndex].SetActive(true);
            }
            else
            {
                responseTimeTiers[levelIndex].SetActive(false);
            }
        }

        // Puts the strip at the start with no tier chosen before any Init runs.
        Reset();
    }

    private void OnEnable()
    {
        SoundController.data.playTap();

        // Cards are filled before the slide-up so they show values while it plays.
        // AdjustSorting(true) is attached to OnKill, which DOTween fires when the tween ends, so
        // the card and crystal canvases switch to their own sorting order once the slide is over.
        PreInitLevels();
        AnimationManager.Style.AnimateSlideupPopupNew(panel, backGround).OnComplete(Init).OnKill(() => AdjustSorting(true));
    }
    #endregion

    #region Public Common Methods
    public void ShowResponseTimeAnimation()
    {
        ResponseTimeTraining.instance.ShowResponseTimeCongratsPanel();
    }
    #endregion

    #region Private Common Methods
    /// <summary>
    /// Drags shorter than 0.1 of the normalised range keep the current tier and just snap back to
    /// it; id is clamped to 1..noOfLevels.
    /// </summary>
    private void SetupTier(float normalisedValue)
    {
        if (Mathf.Abs(normalisedValue) > 0.1f)
        {
            if (normalisedValue > 0f)
            {
                if (id > 1)
                {
                    --id;
                }
            }
            else
            {
                if (id < noOfLevels)
                {
                    ++id;
                }
            }
        }

        SetupSnap();
    }

    /// <summary>
    /// With stopSnap true it jumps straight to the tier and re-initialises that card with progress
    /// animation. With false it tweens the scroll there over 0.25 seconds and logs a scroll event.
    /// Ids outside 1–4 fall to the default branch, which logs an error and moves nothing.
    /// </summary>
    private void SetupSnap(bool stopSnap = false)
    {
        switch (id)
        {
            case 1:
                SetupTier0(stopSnap);
                break;
            case 2:
                SetupTier1(stopSnap);
                break;
            case 3:
                SetupTier2(stopSnap);
                break;
            case 4:
                SetupTier3(stopSnap);
                break;
            default:
                Logger.Log(Logger.Level.ERROR, "FIX the issue");
                break;
        }

        if(!stopSnap)
        {
            Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "scroll", string.Empty, string.Empty, string.Empty, string.Empty);
        }
    }

    private void Reset()
    {
        // Zero means no tier is focused; SetupSnap would reach its default branch until
        // InitStatsPanel sets a real id.
        tiers.horizontalNormalizedPosition = 0;
        id = 0;
    }

    public override void PostShow()
    {
        // Pauses the game and turns off its camera while the popup is shown; OnDisable undoes
        // both.
        GameController.data.paused = true;
        GameController.data.ToggleCamera(false);
    }
    #endregion

    #region Private tier methods
    /// <summary>
    /// Each tier method sets its scroll position, starts that card's shine, and then either jumps
    /// and initialises (stopSnap) or tweens. With noOfLevels 3 the tiers sit at 0, 0.5 and 1; with
    /// 4 they sit at 0, 0.33, 0.66 and 1.
    /// </summary>
    private void SetupTier0(bool stopSnap = false)
    {
        scrollNormalisedPos = 0;
        responseTimeTiers[0].GetComponent<ResponseTimeLevel>().enabledState.GetComponent<Coffee.UIExtensions.UIShiny>().Play();
        if (stopSnap)
        {
            tiers.horizontalNormalizedPosition = scrollNormalisedPos;
            InitialiseResponseTimeLevelPanel(0, true);
        }
        else
        {
            tiers.DOHorizontalNormalizedPos(scrollNormalisedPos, 0.25f).OnComplete(() => { });
        }
    }

    private void SetupTier1(bool stopSnap = false)
    {
        if (noOfLevels == 4)
        {
            scrollNormalisedPos = 0.33f;
        }
        else
        {
            scrollNormalisedPos = 0.5f;
        }

        responseTimeTiers[1].GetComponent<ResponseTimeLevel>().enabledState.GetComponent<Coffee.UIExtensions.UIShiny>().Play();
        if (stopSnap)
        {
            tiers.horizontalNormalizedPosition = scrollNormalisedPos;
            InitialiseResponseTimeLevelPanel(1, true);
        }
        else
        {
            tiers.DOHorizontalNormalizedPos(scrollNormalisedPos, 0.25f).OnComplete(() => { });
        }
    }

    private void SetupTier2(bool stopSnap = false)
    {
        if (noOfLevels == 4)
        {
            scrollNormalisedPos = 0.66f;
        }
        else
        {
            scrollNormalisedPos = 1;
        }

        responseTimeTiers[2].GetComponent<ResponseTimeLevel>().enabledState.GetComponent<Coffee.UIExtensions.UIShiny>().Play();
        if (stopSnap)
        {
            tiers.horizontalNormalizedPosition = scrollNormalisedPos;
            InitialiseResponseTimeLevelPanel(2, true);
        }
        else
        {
            tiers.DOHorizontalNormalizedPos(scrollNormalisedPos, 0.25f).OnComplete(() => { });
        }
    }

    /// <summary>
    /// The fourth tier always sits at the far end and, unlike the others, starts no shine.
    /// </summary>
    private void SetupTier3(bool stopSnap = false)
    {
        scrollNormalisedPos = 1;
        if (stopSnap)
        {
            tiers.horizontalNormalizedPosition = scrollNormalisedPos;
            InitialiseResponseTimeLevelPanel(3, true);
        }
        else
        {
            tiers.DOHorizontalNormalizedPos(scrollNormalisedPos, 0.25f).OnComplete(() => { });
        }
    }
    #endregion

    #region Private reponseTiem panel methods
    /// <summary>
    /// Passes preInitInProgress false so the card may shine and animate its fill.
    /// </summary>
    private void InitialiseResponseTimeLevelPanel(int index, bool showProgressAnim)
    {
        responseTimeTiers[index].GetComponent<ResponseTimeLevel>().Init(diffToShow, index, levelUpdated, false, showProgressAnim);
        levelUpdated = false;
    }

    public void Init()
    {
        Reset();
        // Must be read before LastPanelViewResponseTimePoints is overwritten below; for example, a
        // total of 40 against 45 at the last view gives −5.
        diffToShow = Game.TotalResponseTimePoints - Game.LastPanelViewResponseTimePoints;
        totalProgress = Game.TotalResponseTimePoints;
        target = ResponseTimeTraining.instance.GetTargetPoints(-1);
        dailyProgressValue = Game.DailyResponseTimePoints; 

        InitStatsPanel();
        InitFooterPanel();

        // Records this view's total so the next opening measures its change from here.
        Game.LastPanelViewResponseTimePoints = Game.TotalResponseTimePoints;

        Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "view", string.Empty, string.Empty, string.Empty, string.Empty);
    }

    private void PreInitLevels()
    {
        // Passes preInitInProgress true for each card, so bars are set directly and no shine
        // plays.
        for (int i = 0; i < noOfLevels; i++)
        {
            responseTimeTiers[i].GetComponent<ResponseTimeLevel>().Init(diffToShow, i, levelUpdated, true);
        }
    }
    #endregion

    #region Private Stats panel methods
    /// <summary>
    /// Chooses the focused tier: the tier just reached if the level changed, otherwise the next
    /// tier, or the current one when the player already holds the last enum value. The enum values
    /// are cast straight to id, so they have to line up with SetupSnap's cases 1–4.
    /// </summary>
    private void InitStatsPanel()
    {
        // Both fields take the training flag and the training flag is then cleared, so a level
        // change is reported on a single opening.
        levelUpdated = willShowCongratsScreen = ResponseTimeTraining.instance.LevelUpdated;
        ResponseTimeTraining.instance.SetLevelUpdatedFalse();

        if (levelUpdated)
        {
            id = (int)ResponseTimeTraining.instance.CurrentLevel;
            ResponseTimeTraining.instance.SetLevelUpdatedFalse();
        }
        else
        {
            Array levels = ResponseTimeTraining.instance.GetEnumAsArray();
            ResponseTimeTraining.PlayerLevel lastLevel = (ResponseTimeTraining.PlayerLevel)levels.GetValue(levels.Length - 1);

            if (ResponseTimeTraining.instance.CurrentLevel == lastLevel)
            {
                id = (int)ResponseTimeTraining.instance.CurrentLevel;
            }
            else
            {
                id = (int)ResponseTimeTraining.instance.NextLevel;
            }
        }

        // Jumps to the chosen tier with no tween and no scroll tracking, and initialises that card
        // with animation.
        SetupSnap(true);
    }
    #endregion

    #region Private bottom panel methods
    private void InitFooterPanel()
    {
        SetFooterProgressText();
        SetFooterDailyProgressText();
        timer.text = ResponseTimeTraining.instance.GetTimeLeft();
        FillFooterProgressBar();
    }

    private void SetFooterProgressText()
    {
        stringBuilder.Length = 0;
        stringBuilder.Append(PROGRESS_TEXT);

        // The label gains the completed text only when daily points are exactly 10, the same
        // figure shown as the daily maximum below.
        if (Game.DailyResponseTimePoints == 10)
        {
            stringBuilder.Append(COMPLETED_TEXT);
        }

        progressText.text = stringBuilder.ToString();
    }

    private void SetFooterDailyProgressText()
    {
        stringBuilder.Length = 0;
        stringBuilder.Append(Game.DailyResponseTimePoints);
        stringBuilder.Append("/");
        stringBuilder.Append(10);
        dailyProgress.text = stringBuilder.ToString();
    }
    #endregion

    #region Buttons
    public void ShowResponseTimeHelpScreen()
    {
        SoundController.data.playTap();
        PSScreenManager.ShowPopupImmediate<ResponseTimeHelpScreen>();
        Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "info", string.Empty, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Does nothing while the popup is inactive, so a back press after closing does not start
    /// another close.
    /// </summary>
    public void Back()
    {
        if (screen.activeSelf)
        {
            HideResponseTimePanel(levelUpdated);
        }
    }

    /// <summary>
    /// A just-updated bonus level takes priority: congrats is suppressed, bonus progress is reset,
    /// and a gold mystery box is shown after the slide-down. Otherwise the close callback shows
    /// congrats when willShowCongratsScreen is set. CheckHide runs last in every case.
    /// </summary>
    public void HideResponseTimePanel(bool showCongratsScreen = false)
    {
        bool showMysteryBoxDirectly = false;

        if(ResponseTimeTraining.bonusLevelUpdated)
        {
            showCongratsScreen = false;
            willShowCongratsScreen = false;
            ResponseTimeTraining.instance.ResetProgressFromBonusLevel();
            showMysteryBoxDirectly = true;
        }

        SoundController.data.playTap();
        // Sorting overrides are switched off before the slide-down starts.
        AdjustSorting(false);
        AnimationManager.Style.CloseSlideupPopupNew(panel, backGround).OnComplete(() =>
        {
            if (willShowCongratsScreen)
            {
                showCongratsScreen = willShowCongratsScreen;
                CheckAndShowCongratsScreen(showCongratsScreen);
            }
            else if (showMysteryBoxDirectly)
            {
                Track.TrackCounter("dialog", string.Empty, string.Empty, "rt_complete", "view", ResponseTimeTraining.instance.GetPlayerLevelString(), string.Empty, string.Empty, string.Empty);

                UIController.instance.ShowMysteryBoxRewardPopup(MysteryBox.Mbox.GOLD, true, true, false, false);
            }

            // Checked again after the close animation; bonus progress is reset once more if the
            // flag is still set.
            if(ResponseTimeTraining.bonusLevelUpdated)
            {
                ResponseTimeTraining.instance.ResetProgressFromBonusLevel();
            }

            CheckHide();
        });
        
    }

    private void CheckAndShowCongratsScreen(bool showCongratsScreen = false)
    {
        if (showCongratsScreen)
        {
            ResponseTimeTraining.instance.ShowResponseTimeCongratsPanel();
        }
    }
    #endregion

    #region Override methods
    public override void DoBeforeHide()
    {
        AdjustSorting(false);
        Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "close", string.Empty, string.Empty, string.Empty, string.Empty);
    }
    #endregion

    #region Private panel methods
    private void HideHelpScreen()
    {
        responseTimeHelpScreen.SetActive(false);
    }

    private void ToggleProfilePanelView(bool showPanel = true)
    {
        profilePanel.SetActive(showPanel);
    }

    /// <summary>
    /// Opens the profile screen, then calls Back to close this popup, which passes along the
    /// current levelUpdated.
    /// </summary>
    public void ShowProfileScreen()
    {
        Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "profile", string.Empty, string.Empty, string.Empty, string.Empty);

        AdjustSorting(false);
        SoundController.data.playTap();
        GameController.data.HideGameBoard();
        UIController.instance.ShowProfileScreen(GameController.currentGame, false);
        Back();
    }
    #endregion

    #region Footer panel methods
    /// <summary>
    /// Crystals earned before this change show filled at once, newly earned ones punch in, and the
    /// rest stay empty. Example: daily 6 and diffToShow 2 give remainingProgress 4, so crystals 0–3
    /// appear plainly, 4–5 animate and 6 onward are hidden. A negative diff raises
    /// remainingProgress above the daily count, so no crystal animates.
    /// </summary>
    private void FillFooterProgressBar()
    {
        GameObject toFill = null;
        int remainingProgress = dailyProgressValue - diffToShow;

        for (int i = 0; i < crystals.Length; i++)
        {
            toFill = crystals[i].transform.GetChild(2).gameObject;

            if (i < dailyProgressValue && i < remainingProgress)
            {
                ShowCrystal(i, true, false);
            }
            else if (i >= remainingProgress && i < dailyProgressValue)
            {
                ShowCrystal(i, true, true);
            }
            else
            {
                ShowCrystal(i, false, false);
            }
        }
    }

    /// <summary>
    /// Child 2 of each crystal is the filled graphic and child 0 the empty one. Only the animated
    /// path touches child 0, activating it before punching the fill's scale by half over 0.5
    /// seconds.
    /// </summary>
    public void ShowCrystal(int id, bool state, bool playAnimation)
    {
        GameObject toShow = crystals[id].transform.GetChild(2).gameObject;
        GameObject crystalEmpty = crystals[id].transform.GetChild(0).gameObject;
        if (state)
        {
            if (playAnimation)
            {
                crystalEmpty.SetActive(true);
                toShow.GetComponent<RectTransform>().DOPunchScale(Vector3.one * 0.5f, 0.5f, 1, 1f);
                toShow.SetActive(true);
            }
            else
            {
                toShow.gameObject.SetActive(true);
            }
        }
        else
            toShow.gameObject.SetActive(false);
    }
    #endregion

    #region Common clean up
    /// <summary>
    /// Restores the game's pause state and camera that PostShow changed, and drops the sorting
    /// overrides.
    /// </summary>
    private void OnDisable()
    {
        AdjustSorting(false);
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
    }
    #endregion

    #region Sorting
    /// <summary>
    /// Toggles overrideSorting on the first three cards' enabled-state canvases and on every
    /// crystal's fill canvas; each of those objects has to carry a Canvas component.
    /// </summary>
    public void AdjustSorting(bool state)
    {
        responseTimeTiers[0].GetComponent<ResponseTimeLevel>().enabledState.GetComponent<Canvas>().overrideSorting = state;
        responseTimeTiers[1].GetComponent<ResponseTimeLevel>().enabledState.GetComponent<Canvas>().overrideSorting = state;
        responseTimeTiers[2].GetComponent<ResponseTimeLevel>().enabledState.GetComponent<Canvas>().overrideSorting = state;

        foreach (var crystal in crystals)
        {
            crystal.transform.GetChild(2).GetComponent<Canvas>().overrideSorting = state;
        }
    }
    #endregion

    /// <summary>
    /// Logs a tap on the bolt as a dialog event for the current game.
    /// </summary>
    public void SendBoltClickTracking()
    {
        Track.TrackCounter("dialog", GameController.currentGame.GameId, string.Empty, "rt", "bolt", string.Empty, string.Empty, string.Empty, string.Empty);
    }
}
