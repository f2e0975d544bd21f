/*
 * Runs a three-step broadcast popup over the gameboard. The first step shows the player's last
 * played word and a message picker. After the launch press, a visibility section appears with a
 * filling loader and ripple particles. The last step turns on a tap-to-continue control that leads
 * back to the games list. Progress lives in currState: Initialize, LaunchButtonClicked and a
 * delayed Invoke each move it one step through InitUIWithCurrentState. OnEnable pauses the game
 * and hides its camera, and OnDisable reverses both and resets the state so the next showing
 * starts over.
 */
using DG.Tweening;
using WELREREN;
using WellaLor;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is used to show animation screen when user launches
/// broadcast from gameboard.
/// </summary>
public class BroadcastGameboardPopup : PopupScreen
{   
    #region STATIC_VARIABLES
    // broadcast steps
    public const int STATE_BROADCAST_SELECT_MESSAGE = 0;
    public const int STATE_BROADCAST_LAUNCH_PRESSED = 1;
    public const int STATE_BROADCAST_SENT = 2;

    // ripple color with themes
    private Dictionary<WELRERENThemes, Color32> BROADCAST_RIPPLES_THEMED_COLOR = new Dictionary<WELRERENThemes, Color32> { { WELRERENThemes.ThemeWWCurrent, new Color32(133, 92, 187, 68) }, { WELRERENThemes.VintageTheme, new Color32(46, 140, 154, 68) }, { WELRERENThemes.ChristmasTheme, new Color32(187, 92, 92, 255) } };
    /// <summary>
    /// Invoke finds the method by this string at runtime, so renaming ChangeCurrentBroadcastState
    /// without updating it stops the popup from ever reaching the sent state.
    /// </summary>
    private const string METHOD_CHANGE_CURRENT_BROADCAST_STATE = "ChangeCurrentBroadcastState";
    /// <summary>
    /// Shared by the loader tween, the countdown text and the Invoke delay, so all three finish
    /// together after five seconds.
    /// </summary>
    private const float TIME_TO_INVOKE_CHANGE_CURRENT_BROADCAST_STATE = 5.0f;
    public static BroadcastGameboardPopup instance;
    #endregion

    #region UI_VARIABLES
    [Space()]
    [Header("PANEL SECTIONS")]
    public GameObject wordCreatedSection;
    public GameObject sayAboutYourselfSection;
    public GameObject increaseYourVisibilitySection;
    public GameObject launchButton;
    public GameObject tapToContinueText;

    [Space()]
    [Header("PROFILE IMAGE REFERENCES")]
    public Image playerImage;
    public TMP_Text nameLetter;
    public GameObject profileImage;
    public GameObject profileFrame;
    public GameObject tick;
    public RectTransform panel;

    [Space()]
    [Header("PREFAB REFERENCES")]
    public GameObject arrowObject;
    public GameObject tickObject;

    [Space()]
    [Header("SECTION WORD CREATED")]
    public LetterTileDisplay letterTileDisplay;

    [Space()]
    [Header("EFFECTS")]
    public GameObject ripples;
    public CanvasGroup loader;
    public Slider loaderFill;
    #endregion

    #region VARIABLES
    private MultiPlayerGame broadcastGame;
    /// <summary>
    /// Starts at -1 because InitUIWithCurrentState increments before switching: the first call
    /// gives 0 (select message), the second 1 (launch pressed), the third 2 (sent); a fourth call
    /// reaches the default case and throws.
    /// </summary>
    private int currState = -1;
    private string userInfoText;
    private readonly Color32 COLOR_TEXT_SELECTED = new Color32(byte.Parse("40"), byte.Parse("40"), byte.Parse("40"), byte.Parse("255"));
    private readonly Color32 COLOR_TEXT_DESELECTED = new Color32(byte.Parse("76"), byte.Parse("40"), byte.Parse("40"), byte.Parse("40"));
    #endregion

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {        
        GameController.data.paused = true;
        GameController.data.ToggleCamera(false);
        ripples.SetActive(true);
        SetRippleColor();
        tick.SetActive(false);
        profileFrame.SetActive(true);
        arrowObject.SetActive(true);
        tick.SetActive(false);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel);
    }

    /// <summary>
    /// parameters[0] must be a MultiPlayerGame; an empty array throws IndexOutOfRangeException and
    /// any other type throws InvalidCastException before base.Initialize runs.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        Init((MultiPlayerGame)parameters[0]);
        
        return base.Initialize(parameters);
    }

    public void Init(MultiPlayerGame broadcastGame)
    {
        this.broadcastGame = broadcastGame;
        InitPlayerProfilePic();
        InitUIWithCurrentState();
    }

    private void InitPlayerProfilePic()
    {
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "");
    }

    private void InitUIWithCurrentState()
    {
        ++currState;
        switch (currState)
        {
            case STATE_BROADCAST_SELECT_MESSAGE:
                ToggleWordCreatedSection(true);
                ToggleSayAboutYourSelfSection(true);
                ToggleIncreaseYourVisibilitySection(false);
                ToggleLaunchAndContinueSection(true, false);
                // select message section tracking
                SendTracking(track_o: "send_broadcast", track_f: "view");
                break;
            case STATE_BROADCAST_LAUNCH_PRESSED:
                ToggleWordCreatedSection(false);
                ToggleSayAboutYourSelfSection(false);
                ToggleIncreaseYourVisibilitySection(true);
                ToggleLaunchAndContinueSection(false, false);
                // visibility section tracking
                SendTracking(track_o: "share_broadcast", track_f: "view");
                break;
            case STATE_BROADCAST_SENT:
                ToggleLaunchAndContinueSection(false, true);
                break;
            default:
                PSUtil.ThrowException("Wrong state passed");
                break;
        }
    }

    private void ToggleWordCreatedSection(bool value)
    {
        wordCreatedSection.SetActive(value);
        if (value)
        {
            ShowWordCreatedByUser();
        }
    }

    private void ToggleSayAboutYourSelfSection(bool value)
    {
        sayAboutYourselfSection.SetActive(value);
        if (value)
        {
            sayAboutYourselfSection.GetComponent<BroadcastSayAboutYourselfSection>().Init();
        }
    }

    private void ToggleIncreaseYourVisibilitySection(bool value)
    {
        // The loader is reset to half full with full opacity on every call, including when the
        // section is being hidden.
        loaderFill.value = 0.5f;
        loader.alpha = 1.0f;
        increaseYourVisibilitySection.SetActive(value);
        if (value)
        {
            increaseYourVisibilitySection.GetComponent<BroadcastIncreaseYourVisibilitySection>().Init();
            for (float t = 0; t < TIME_TO_INVOKE_CHANGE_CURRENT_BROADCAST_STATE; ++t)
            {
                loaderFill.value += Time.deltaTime;
            }
            // When the fill reaches 1, the loader fades out over a second, the ripples stop, the
            // profile picture flips to the tick and the arrow prefab is swapped for the tick
            // prefab.
            loaderFill.DOValue(1.0f, TIME_TO_INVOKE_CHANGE_CURRENT_BROADCAST_STATE).OnComplete(delegate {
                loader.DOFade(0, 1.0f);
                ripples.SetActive(false);
                FlipToTick();
                arrowObject.SetActive(false);
                tickObject.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Squashes the profile image to zero width in 0.15s, then swaps the frame for the tick and
    /// widens the image back to 0.8. The tick's first child image refills from 0 to 1 over 0.5s
    /// after a 0.25s delay. The fill is zeroed first so the animation replays on each call.
    /// </summary>
    public void FlipToTick()
    {
        profileFrame.SetActive(true);
        tick.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        tick.SetActive(false);
        profileImage.transform.DOScaleX(0, 0.15f).OnComplete(
        delegate
        {
            tick.SetActive(true);
            tick.transform.GetChild(0).GetComponent<Image>().DOFillAmount(1,0.5f).SetDelay(0.25f);           
            profileFrame.SetActive(false);
            profileImage.transform.DOScaleX(0.8f, 0.15f);
        });
    }

    /// <summary>
    /// showLaunch true shows only the launch button. When it is false, the tap text is shown and
    /// its listeners are cleared first, so repeated calls never stack handlers.
    /// TapToContinueClicked is attached only when enableTapToContinueClick is true.
    /// </summary>
    private void ToggleLaunchAndContinueSection(bool showLaunch, bool enableTapToContinueClick)
    {
        if (showLaunch)
        {
            launchButton.SetActive(true);
            tapToContinueText.SetActive(false);
        }
        else
        {
            launchButton.SetActive(false);
            tapToContinueText.SetActive(true);
            if (enableTapToContinueClick)
            {
                tapToContinueText.GetComponent<Button>().onClick.RemoveAllListeners();
                tapToContinueText.GetComponent<Button>().onClick.AddListener(TapToContinueClicked);
                tapToContinueText.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysBlackMed;
            }
            else
            {
                tapToContinueText.GetComponent<Button>().onClick.RemoveAllListeners();
                tapToContinueText.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysMlackMin;
            }
            // Reapplies theming so the textColor just assigned takes effect.
            tapToContinueText.GetComponent<WELRERENText>().OnThemedSetup();
        }
    }

    private void ShowWordCreatedByUser()
    {
        int wordIndex = -1;
        string wordsPlayed = broadcastGame.GetSelfInfo()["wl"].Split(',')[0];
        Int32.TryParse(wordsPlayed, out wordIndex);
        // The word and its score come from the player's own info for the last played turn and feed
        // the tile display.
        KeyValuePair<string, string> wordScorePlayed = broadcastGame.GetWordScoreForLastPlayedTurn(broadcastGame.GetSelfInfo());
        string wordText = wordScorePlayed.Key;
        string wordScore = wordScorePlayed.Value;
        letterTileDisplay.Init(wordText, wordScore, true);
    }

    public void LaunchButtonClicked()
    {
        SoundController.data.playTap();
        // Returning here leaves currState unchanged, so the popup stays on the select-message step
        // and launch can be pressed again once online.
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // Moves to the launch-pressed state; the Invoke below moves to the sent state five seconds
        // later, which is when tapping starts to work.
        InitUIWithCurrentState();
        StartCoroutine(PlayScoreAnim(tapToContinueText.GetComponent<TMP_Text>(), 0));
        Invoke(METHOD_CHANGE_CURRENT_BROADCAST_STATE, TIME_TO_INVOKE_CHANGE_CURRENT_BROADCAST_STATE);
        if (string.IsNullOrEmpty(userInfoText))
        {
            // With no message chosen through SetUserInfoText, one is picked at random from the
            // section's message list before it is sent and tracked.
            userInfoText = BroadcastSayAboutYourselfSection.MESSAGE_LIST[PSUtil.getRandomIntInRange(0, BroadcastSayAboutYourselfSection.MESSAGE_LIST.Length - 1)];
        }
        BroadcastController.instance.UpdatebroadcastCreatedObject(GameController.currentGame, userInfoText);
        SendTracking(track_o: "send_broadcast", track_f: "launch", track_g: userInfoText);
    }

    IEnumerator PlayScoreAnim(TMP_Text textObj, int maxScore)
    {
        int start = 5;//startscore
        // Counts down from 5 to maxScore over the shared duration, one update per frame. For
        // example, at timer 2.5 of 5 the progress is 0.5 and Lerp(5, 0, 0.5) gives 2.5, which the
        // int cast truncates to show "(2)".
        for (float duration = TIME_TO_INVOKE_CHANGE_CURRENT_BROADCAST_STATE, timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            textObj.text = "TAP TO CONTINUE" + " (" + ((int)Mathf.Lerp(start, maxScore, progress)).ToString() + ")";
            yield return null;
        }
        // Restores the plain label once the timer reaches the duration.
        textObj.text = "TAP TO CONTINUE";
    }

    private void ChangeCurrentBroadcastState()
    {
        InitUIWithCurrentState();
    }

    public void TapToContinueClicked()
    {
        // The flag is set before the popup hides and the game list opens. The scrabble view is
        // turned off and the main camera and canvas are turned back on.
        BroadcastController.showBroadcastScrollPanel = true;
        SoundController.data.playTap();
        CheckHide();
        UIController.instance.scrabblePrefab.SetActive(false);
        UIController.instance.mainCamera.SetActive(true);
        UIController.instance.mainCanvas.SetActive(true);
        UIController.instance.ShowMultipleGameScreen();
        SendTracking(track_o: "share_broadcast", track_f: "continue");
    }

    public void SetUserInfoText(string userInfoText)
    {
        this.userInfoText = userInfoText;
    }

    private void OnDisable()
    {
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
        // Resetting here is what lets the next Initialize start again at the select-message step.
        currState = -1;
    }

    #region TRACKING
    public void SendTracking(string track_o = "", string track_f = "", string track_g = "")
    {
        // Every event from this popup is counted under "dialog", with the three arguments filling
        // the object, feature and extra slots.
        Track.TrackCounter("dialog", "", "", track_o, track_f, track_g, "", "", "");
    }
    #endregion

    /// <summary>
    /// Left empty so the hardware back button does nothing while the popup is open.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }

    #region RIPPLE_ANIMATION_COLOR
    private void SetRippleColor()
    {
        // main returns a module struct that writes through to the particle system, so assigning
        // startColor on this copy still changes the ripples.
        var ripplesPs = ripples.GetComponent<ParticleSystem>().main;
        ripplesPs.startColor = new ParticleSystem.MinMaxGradient(BROADCAST_RIPPLES_THEMED_COLOR[WELRERENThemeEngine.currentTheme.Theme]);
    }
    #endregion
}
