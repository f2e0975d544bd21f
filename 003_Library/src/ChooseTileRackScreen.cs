/*
 * Runs the pre-game screen where the player picks between the game's current tile rack and a
 * special rack, with behaviour split by the Experiments.W2eTileRack variant. Init receives the
 * game and fills each rack toggle. An intro animation then starts a progress-bar coroutine. Its
 * completion, like a press of Play, leads either straight to AssignTileRack and the game board, or
 * first through a rewarded video or a coin payment. Toggle clicks, timer end, ad close and
 * special-rack clicks arrive through static delegates subscribed in Awake and removed in
 * OnDestroy. activeToggle, the timer flag and VideoIsShown carry state between these handlers.
 */
using UnityEngine;
using WELREREN;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using TMPro;
using System;
using System.Collections.Generic;

public class ChooseTileRackScreen : MonoBehaviour
{

    /// <summary>
    /// Shown in place of the special rack under variant 2. CheckAndSetActiveToggles compares the
    /// toggle's assigned rack against this string to decide whether to raise the special-rack
    /// click.
    /// </summary>
    private const string SPECIAL_TILE_RACK_EMPTY_STRING = "???????";
    /// <summary>
    /// Seconds for the progress bar to fill: 10 under variant 1 and 8 under every other variant
    /// that runs the timer.
    /// </summary>
    private const float PROGRESS_BAR_TIMER_VAR_1 = 10.0f;
    private const float PROGRESS_BAR_TIMER_VAR_2 = 8.0f;
    /// <summary>
    /// Values stored in LocalSessionDataManager.DefaultTileRackToggle; GetTrackS reports 2 as the
    /// upgraded rack and any other value as the default.
    /// </summary>
    private const int SPECIAL_TILE_RACK = 2;
    private const int DEFAULT_TILE_RACK = 1;
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] Image progressBar;
    [SerializeField] GameObject tileRackContainerObj;
    [SerializeField] GameObject[] tileRackObjArr;
    [SerializeField] GameObject playButton;
    [SerializeField] TMP_Text specialRackInfoText;
    [SerializeField] GameObject watchAdIcon;
    [SerializeField] GameObject useCoinsIcon;
    [SerializeField] WELRERENText coinTextOnButton;

    public delegate void OnRewardedVideoForceClosed(params object[] args);
    /// <summary>
    /// Static, so every live instance shares these events. OnSpecialTilRackClicked becoming null
    /// later tells InitScreen, PerformPlatformSpecificTask and
    /// CompleteActionWhenRewardedVideoIsClosed that the special-rack handler was removed after a
    /// video was shown.
    /// </summary>
    public static Action AnimationCompleteCallback;
    public static OnRewardedVideoForceClosed onRewardedVideoForceClosed;
    public static Action OnSpecialTilRackClicked;
    /// <summary>
    /// The game's rack as it was when Init ran; non-special toggles always display this string.
    /// </summary>
    string originalTileRack = string.Empty;

    private W2ETileRackScriptableObject w2eScriptableObject;
    string w2eTileRack = string.Empty;
    string w2eTileRackInfo = string.Empty;
    /// <summary>
    /// True while PlayProgressBarAnimation runs. Every path that acts early stops coroutines and
    /// fills the bar, so the timer's completion event is not raised afterwards.
    /// </summary>
    bool timerAnimationRunning = false;
    /// <summary>
    /// Set once a video was requested; AssignTileRackAfterCallback then unsubscribes the
    /// special-rack click handler.
    /// </summary>
    bool VideoIsShown = false;
    private MultiPlayerGame mpGame;
    /// <summary>
    /// Last toggle reported as switched on; a toggle switching off leaves it unchanged.
    /// AssignTileRack and AssignTileRackAfterCallback read it without a null check, so a toggle
    /// must have been switched on first.
    /// </summary>
    UnityEngine.UI.Toggle activeToggle;

    int specialTileRackIndex = 0;
    /// <summary>
    /// Set by PlayButtonSetup from ad availability and cash; chooses between video and coin payment
    /// for the special rack.
    /// </summary>
    bool isWatchAdOption = false;

    public static void RaiseOnAnimationCompleteCallback()
    {
        if (AnimationCompleteCallback != null)
        {
            AnimationCompleteCallback();
        }
    }

    public static void RaiseOnRewardedVideoForceClosed(params object[] args)
    {
        Debug.LogError("Raising on ad closed");
        if (null != onRewardedVideoForceClosed)
        {
            onRewardedVideoForceClosed(args);
        }
    }

    public static void RaiseOnSpecialTilRackClicked()
    {
        if (OnSpecialTilRackClicked != null)
            OnSpecialTilRackClicked();
    }

    void Awake()
    {
        // Handlers go onto static events, so each live instance receives every raised event until
        // OnDestroy removes them.
        AnimationCompleteCallback += PerformActionOnTimerEnd;
        TileRack.onToggleButtonClicked += CheckAndSetActiveToggles;
        onRewardedVideoForceClosed += CompleteActionWhenRewardedVideoIsClosed;
        OnSpecialTilRackClicked += ShowVideoAndRewardSpecialTileRack;
    }

    /// <summary>
    /// Called when the progress bar fills. Under variant 1, a selected special rack triggers the
    /// video or the coin payment, and anything else falls back to the default rack and proceeds to
    /// the board. Variant 2 assigns whichever rack is selected and opens the board. Other variants
    /// do nothing here.
    /// </summary>
    void PerformActionOnTimerEnd()
    {
        if (Experiments.W2eTileRack != 0)
        {
            if (Experiments.W2eTileRack == 1)
            {
                //View action to be performed
                if (activeToggle != null && activeToggle.isOn && activeToggle.GetComponent<TileRack>().TileRackModelGetter.isSpecialTileRack)
                {
                    if (isWatchAdOption)
                    {
                        ShowVideoAndRewardSpecialTileRack();
                    }
                    else
                    {
                        ConsumeCoinsAndRewardSpecialTileRack();
                    }

                }
                else
                {
                    LocalSessionDataManager.DefaultTileRackToggle = DEFAULT_TILE_RACK;
                    AssignTileRackAfterCallback();
                }
            }
            else if (Experiments.W2eTileRack == 2)
            {
                //Click action to be performed
                AssignTileRackAfterCallback();
                // Under variant 2, AssignTileRackAfterCallback only reveals the special rack text,
                // so the rack assignment and the board transition are done here.
                AssignTileRack();
                ShowGameboardScreen();
            }
        }
    }
    public void Init(params object[] parameters)
    {
        // Expects exactly one argument, a MultiPlayerGame. With any other count, the previous game
        // and rack strings are kept and the screen is only redrawn, so AssignTileRack relies on an
        // earlier call having supplied the game.
        if (parameters.Length == 1)
        {
            mpGame = parameters[0] as MultiPlayerGame;
            originalTileRack = mpGame.Rack;

            // Key is the index sent in tracking; Value holds the special rack letters (Key) and
            // its description text (Value).
            KeyValuePair<int, KeyValuePair<string, string>> kvpair = GameController.GetSpecialTileRack(mpGame);
            w2eTileRack = kvpair.Value.Key;
            w2eTileRackInfo = kvpair.Value.Value;
            specialTileRackIndex = kvpair.Key;
        }
        InitScreen();
        PostShow();
        SendTracking("view", specialTileRackIndex.ToString(), GetTrackS());
    }

    /// <summary>
    /// Fills each rack toggle. Special toggles get the real special rack under variants 1 and 3 and
    /// the placeholder otherwise; the rest get the original rack. With reInitScreen set and the
    /// click event still subscribed, non-special toggles are switched on, moving the selection back
    /// to the default rack.
    /// </summary>
    private void InitScreen(bool reInitScreen = false)
    {
        for (int i = 0; i < tileRackObjArr.Length; i++)
        {
            string rackString = string.Empty;
            TileRack rackComponent = tileRackObjArr[i].GetComponent<TileRack>();
            if (reInitScreen && OnSpecialTilRackClicked != null && !rackComponent.TileRackModelGetter.isSpecialTileRack)
            {
                rackComponent.TileRackModelGetter.toggle.isOn = true;
            }
            if (rackComponent.TileRackModelGetter.isSpecialTileRack)
            {
                //shown if ab test is 1 , 3
                if (Experiments.W2eTileRack == 1 || Experiments.W2eTileRack == 3)
                {
                    rackString = w2eTileRack;
                }
                else
                {//for ab test 2
                    rackString = SPECIAL_TILE_RACK_EMPTY_STRING;
                }

            }
            else
            {
                rackString = originalTileRack;
            }
            rackComponent.Init(rackString);
        }
        specialRackInfoText.text = w2eTileRackInfo;

    }

    public void PostShow()
    {
        IntroAnimation();
    }

    public void IntroAnimation()
    {
        CanvasGroup group = tileRackContainerObj.GetComponent<CanvasGroup>();
        // The container starts invisible and fades in over one second while it slides up; the
        // timer begins only after the slide completes.
        group.alpha = 0.0f;

        group.DOFade(1.0f, 1.0f);
        AnimationManager.Style.AnimateSlideupPanel(0.0f, tileRackContainerObj).OnComplete(() =>
        {
            if (Experiments.W2eTileRack != 3) //hiding progress bar for ab 3
            {
                // Started by name; StopAllCoroutines in the Play and reward paths halts it.
                StartCoroutine("PlayProgressBarAnimation");
            }

        });

    }

    /// <summary>
    /// Adds the frame time divided by the duration to the fill each frame. With a 10 second
    /// duration at 60 frames per second, each frame adds about 0.0017, so roughly 600 frames pass
    /// before the completion event is raised.
    /// </summary>
    IEnumerator PlayProgressBarAnimation()
    {
        timerAnimationRunning = true;
        float duration = Experiments.W2eTileRack == 1 ? PROGRESS_BAR_TIMER_VAR_1 : PROGRESS_BAR_TIMER_VAR_2;
        progressBar.fillAmount = 0;

        while (progressBar.fillAmount < 1.0f)
        {
            progressBar.fillAmount += Time.deltaTime / duration;
            yield return null;
        }
        Debug.LogError("Animation completed");

        timerAnimationRunning = false;
        RaiseOnAnimationCompleteCallback();
    }


    /// <summary>
    /// Handler for the Play button; without internet nothing proceeds. Otherwise the timer is
    /// stopped first so its completion cannot start a second transition. Variants 1 and 3 then
    /// route a selected special rack to the video or the coins and anything else to the default
    /// rack. Variant 2 assigns the selected rack directly, and variant 0 does nothing further.
    /// </summary>
    public void PlaySelectedClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            if (timerAnimationRunning)
            {
                StopAllCoroutines();
                progressBar.fillAmount = 1.0f;
            }

            if (Experiments.W2eTileRack == 1 || Experiments.W2eTileRack == 3) //handling with ab test 1 , 3
            {
                // Unlike the timer path, isOn is not checked here; activeToggle is simply the last
                // toggle switched on.
                if (activeToggle != null && activeToggle.GetComponent<TileRack>().TileRackModelGetter.isSpecialTileRack)
                {
                    if (isWatchAdOption)
                    {


                        SendTracking("w2e", specialTileRackIndex.ToString(), GetTrackS());
                        ShowVideoAndRewardSpecialTileRack();
                        VideoIsShown = true;
                    }
                    else
                    {
                        SendTracking("cash", specialTileRackIndex.ToString(), GetTrackS());
                        ConsumeCoinsAndRewardSpecialTileRack();
                    }

                }
                else
                {
                    // Recorded before the tracking call so GetTrackS reports the default rack.
                    LocalSessionDataManager.DefaultTileRackToggle = DEFAULT_TILE_RACK;
                    SendTracking("play", specialTileRackIndex.ToString(), GetTrackS());

                    AssignTileRack();
                    ShowGameboardScreen();
                }
            }
            else if (Experiments.W2eTileRack == 2) //handling with ab test 2
            {
                // Variant 2 raises the special-rack click when the special toggle is chosen, so
                // Play only assigns here. AssignTileRack overwrites this value when the special
                // rack is selected.
                LocalSessionDataManager.DefaultTileRackToggle = DEFAULT_TILE_RACK;
                AssignTileRack();
                ShowGameboardScreen();
            }


        }
    }

    string GetTrackS()
    {
        if (LocalSessionDataManager.DefaultTileRackToggle == 2)
        {
            return "upgraded_rack";
        }
        else
            return "default_rack";
    }

    /// <summary>
    /// Also the handler for OnSpecialTilRackClicked. The special rack is marked as chosen before
    /// the ad is requested, so the stored toggle value is 2 even if the ad then fails to show.
    /// </summary>
    public void ShowVideoAndRewardSpecialTileRack()
    {
        if (timerAnimationRunning)
        {
            Debug.LogError("stopping the timer animation");
            StopAllCoroutines();
            progressBar.fillAmount = 1.0f;
        }

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            LocalSessionDataManager.DefaultTileRackToggle = SPECIAL_TILE_RACK;


            PerformPlatformSpecificTask();
        }

    }

    /// <summary>
    /// Deducts W2ECoinValue from cash, tracks the spend and then assigns the rack through
    /// AssignTileRackAfterCallback, which proceeds to the board under variants 1 and 3.
    /// </summary>
    private void ConsumeCoinsAndRewardSpecialTileRack()
    {
        if (timerAnimationRunning)
        {
            Debug.LogError("stopping the timer animation in coins ");
            StopAllCoroutines();
            progressBar.fillAmount = 1.0f;
        }
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Economy.SubtractCash(Runtime.W2ECoinValue);
            LocalSessionDataManager.DefaultTileRackToggle = SPECIAL_TILE_RACK;
            // Economy.TotalCash read here already reflects the subtraction above.
            Track.TrackCounter("cash","spend","change_rack","start",Economy.TotalCash.ToString(),Runtime.W2ECoinValue.ToString(),"","","");
            AssignTileRackAfterCallback();
        }
    }

    /// <summary>
    /// Shows the rewarded video when the click handler is still subscribed and any of the three ad
    /// types is loaded; otherwise it warns and redraws the racks. After a watched video,
    /// AssignTileRackAfterCallback runs through AdNetwork.rewardedVideoWatchSuccessful.
    /// </summary>
    void PerformPlatformSpecificTask()
    {
        if (OnSpecialTilRackClicked == null || (!AdNetwork.IsVideoAdLoaded() && !AdNetwork.IsVideoInterstitialLoaded() && !AdNetwork.IsStaticInterstitialLoaded()))
        {
            UIController.instance.ShowToaster("Your video has expired. Please continue with default tile rack!", Toaster.Type.WARNING);
            InitScreen(true);
        }
        else
        {
            // Assigning null first drops every earlier subscriber to this static delegate, so only
            // this screen's callback runs once the video is watched.
            AdNetwork.rewardedVideoWatchSuccessful = null;
            AdNetwork.rewardedVideoWatchSuccessful += AssignTileRackAfterCallback;
            bool adSuccess = AdNetwork.instance.CheckAndShowRewardedVideo();

            // False means the video could not be shown. Only the warning and the failed and
            // not-available tracking are sent, and the toggles are not redrawn.
            if (!adSuccess)
            {

                UIController.instance.ShowToaster("Fetching your video. Please try again later!", Toaster.Type.WARNING);
                Track.TrackCounter("dialog", "", "", "w2e", "failed", "change_rack", "", "", "");
                Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "change_rack", "", "", "");

            }
            else
            {
                if (adSuccess)
                {
                    SendTracking("w2e");
                    Track.TrackCounter("dialog", "", "", "w2e", "grant", "change_rack", "", "", "");
                }
            }

        }
    }

    /// <summary>
    /// Reached after a watched video, a coin payment, a force-closed video or the timer. Removing
    /// the click handler once a video was shown leaves the event null when no other subscriber
    /// remains. Variant 2 only reveals the real special rack on the selected toggle and clears the
    /// ad callback; variants 1 and 3 assign the rack and open the board.
    /// </summary>
    private void AssignTileRackAfterCallback()
    {

        TileRack tileRack = activeToggle.GetComponent<TileRack>();

        if (VideoIsShown)
        {
            OnSpecialTilRackClicked -= ShowVideoAndRewardSpecialTileRack;
        }

        if (Experiments.W2eTileRack == 2)
        {

            if (tileRack.TileRackModelGetter.isSpecialTileRack)
            {
                activeToggle.GetComponent<TileRack>().Init(w2eTileRack);
                AdNetwork.rewardedVideoWatchSuccessful = null;
            }
        }
        if (Experiments.W2eTileRack == 1 || Experiments.W2eTileRack == 3)
        {

            AssignTileRack();
            ShowGameboardScreen();
        }

    }

    /// <summary>
    /// For the special rack, first returns each letter of the current rack to the alphabet, then
    /// sets the special rack, consumes its letters and refreshes the letter bag. For example, rack
    /// "ABC" and special rack "XYZ" give back A, B and C and take X, Y and Z. DefaultTileRackToggle
    /// becomes 2 only when W2ETileRackJoin is non-zero.
    /// </summary>
    private void AssignTileRack()
    {
        TileRack rack = activeToggle.GetComponent<TileRack>();

        if (rack.TileRackModelGetter.isSpecialTileRack)
        {

            string curRack = mpGame.Rack;
            int j = 0;
            char rackChar;
            for (j = 0; j < curRack.Length; j++)
            {
                rackChar = curRack[j];
                mpGame.Alphabet.ConsumeLetterBack(rackChar.ToString());
            }

            mpGame.Rack = w2eTileRack;
            string rStr = mpGame.Rack;
            int i = 0;
            char rChar;
            for (i = 0; i < rStr.Length; i++)
            {
                rChar = rStr[i];
                mpGame.Alphabet.ConsumeLetter(rChar.ToString());
            }

            mpGame.UpdateLetterBag();
            if (Experiments.W2ETileRackJoin != 0)
            {
                LocalSessionDataManager.DefaultTileRackToggle = 2;
            }
            else
            {
                LocalSessionDataManager.DefaultTileRackToggle = 1;
            }

        }
        else
        {
            LocalSessionDataManager.DefaultTileRackToggle = 1;
        }

        Debug.LogError("Tile rack is : " + mpGame.Rack);
    }

    /// <summary>
    /// Handler for TileRack.onToggleButtonClicked; args[0] must be the toggle that changed. Under
    /// variant 2, choosing the special rack while it still shows the placeholder raises the
    /// special-rack click, which starts the video flow. The Play label is then shifted right and
    /// left-aligned beside the ad or coin icon for the special rack, and centred with both icons
    /// hidden otherwise.
    /// </summary>
    private void CheckAndSetActiveToggles(params object[] args)
    {

        UnityEngine.UI.Toggle toggle = args[0] as UnityEngine.UI.Toggle;

        if (toggle.isOn)
        {
            activeToggle = toggle;
        }

        if (activeToggle != null && activeToggle.GetComponent<TileRack>().TileRackModelGetter.isSpecialTileRack && activeToggle.isOn)
        {
            if (Experiments.W2eTileRack == 2)
            {
                if (activeToggle.GetComponent<TileRack>().TileRackModelGetter.assignedTileRack == SPECIAL_TILE_RACK_EMPTY_STRING)
                {
                    Debug.LogError("Wil play the rewarded video or coin will be spent");
                    RaiseOnSpecialTilRackClicked();
                    VideoIsShown = true;
                }
            }
        }

        if (Experiments.W2eTileRack != 0)
        {
            if (activeToggle != null && activeToggle.isOn)
            {
                //handling resizing


                WELRERENText rectTransform = playButton.transform.GetChild(0).GetComponent<WELRERENText>();
                if (activeToggle.GetComponent<TileRack>().TileRackModelGetter.isSpecialTileRack)
                {


                    PlayButtonSetup();
                    RectTransform textTransform = rectTransform.GetComponent<RectTransform>();
                    textTransform.offsetMin = new Vector2(55, 0);
                    rectTransform.alignment = TextAlignmentOptions.Left;

                }
                else
                {
                    watchAdIcon.SetActive(false);
                    useCoinsIcon.SetActive(false);
                    RectTransform textTransform = rectTransform.GetComponent<RectTransform>();
                    textTransform.offsetMin = new Vector2(0, 0);
                    rectTransform.alignment = TextAlignmentOptions.Center;

                }



            }
        }
    }
    /// <summary>
    /// Every event from this screen uses the "change_rack" dialog category; in the calls here, f is
    /// the action, g the special rack index and s the rack kind.
    /// </summary>
    void SendTracking(string track_f = "", string track_g = "", string track_s = "")
    {
        Track.TrackCounter("dialog", "", "", "change_rack", track_f, track_g, track_s, "", "");
    }

    /// <summary>
    /// Handler for onRewardedVideoForceClosed; args[0] must be a bool and becomes InitScreen's
    /// reInitScreen flag. Runs only while the special-rack click handler is still subscribed. Under
    /// variants 1 and 3 it then proceeds to the board with whatever toggle is now active.
    /// </summary>
    void CompleteActionWhenRewardedVideoIsClosed(params object[] args)
    {
        if (OnSpecialTilRackClicked != null)
        {
            InitScreen((bool)args[0]);
            //view mode
            if (Experiments.W2eTileRack == 1 || Experiments.W2eTileRack == 3)
            {
                AssignTileRackAfterCallback();
            }
        }
    }

    /// <summary>
    /// Increments the show count, stores the first-shown timestamp only when the count reaches 1
    /// and refreshes the cooldown timestamp on every call, then opens the board.
    /// </summary>
    private void ShowGameboardScreen()
    {
        Game.IncrementW2eTileRackShowCount();
        var currentTs = PSUtil.GetCurrentTimestamp();
        if(Game.W2ETileRackShownCount == 1) {
            //Set first session time stamp as well
            Game.SetW2eTileRackFirstShownTs(currentTs);
        }
        Game.SetW2eTileRackCooldownTs(currentTs);
        UIController.instance.ShowGameBoardScreen();
    }

    void OnDestroy()
    {
        // Removes every handler added in Awake plus the ad success callback, so the static events
        // stop calling into this destroyed screen.
        AnimationCompleteCallback -= PerformActionOnTimerEnd;
        TileRack.onToggleButtonClicked -= CheckAndSetActiveToggles;
        onRewardedVideoForceClosed -= CompleteActionWhenRewardedVideoIsClosed;
        if (OnSpecialTilRackClicked != null)
        {
            OnSpecialTilRackClicked -= ShowVideoAndRewardSpecialTileRack;
        }
        AdNetwork.rewardedVideoWatchSuccessful -= AssignTileRackAfterCallback;

    }
    /// <summary>
    /// When W2ETileRackJoin is 2, a loaded ad of any kind selects the video option; otherwise
    /// enough cash selects the coin option and shows its price. If neither holds, the icons and
    /// isWatchAdOption keep their earlier state; for example, price 50, cash 40 and no ad change
    /// nothing. Any other join value selects the video option.
    /// </summary>
    private void PlayButtonSetup()
    {
        if (Experiments.W2ETileRackJoin == 2 && Experiments.W2ETileRackJoin != 0)
        {
            if (AdNetwork.IsVideoAdLoaded() || AdNetwork.IsVideoInterstitialLoaded() || AdNetwork.IsStaticInterstitialLoaded())
            {
                useCoinsIcon.SetActive(false);
                watchAdIcon.SetActive(true);
                isWatchAdOption = true;
            }
            else if (Economy.TotalCash >= Runtime.W2ECoinValue)
            {
                watchAdIcon.SetActive(false);
                useCoinsIcon.SetActive(true);
                coinTextOnButton.text = Runtime.W2ECoinValue.ToString();
                isWatchAdOption = false;


            }
        }
        else
        {
            useCoinsIcon.SetActive(false);
            watchAdIcon.SetActive(true);
            isWatchAdOption = true;
        }

    }
}
