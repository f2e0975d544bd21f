/*
 * Drives the solo series panel: the bot's picture and name, either the live score or a top or
 * bottom layout, a countdown to the feature's end, and one of two progress displays. Awake
 * subscribes Init to SoloPlayManager.soloSeriesUpdateUi, so the manager can refresh every live
 * panel; OnDestroy removes it. A tap runs an optional callback, then tracking and
 * SoloPlayManager.PanelClick. DoUnlockAnimation removes itself from the static PlayUnlockAnim
 * event, lifts the panel with its own Canvas and spawns a particle effect. DeleteCanvas removes
 * that Canvas when the unlock popup reports a click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using WELREREN;
using ZallaVan;
using DG.Tweening;

public class SoloPlayYourMovePanel : MonoBehaviour
{
    [SerializeField] private Image userImage;
    [SerializeField] private TMP_Text userNameLetter;
    [SerializeField] private TMP_Text userName;
    public GameObject NextGamePanelBackGround;
    [SerializeField] private TMP_Text score;
    [SerializeField] private Slider levelSlider;
    [SerializeField] private Slider inverseLevelSlider;
    [SerializeField] private GameObject bottomDiv;
    [SerializeField] private GameObject topDiv;
    [SerializeField] private Timer _timer;
    [SerializeField] private SoloPlayProgressBarV2 soloPlayProgressBarV2;
    [SerializeField] private GameObject soloPlayProgressBar;

    [SerializeField] private AssetBundleReference<GameObject> unlockAnimationParticle;

    /// <summary>
    /// Set by AssignPanelClickCallback and run first on every tap. A later assignment replaces the
    /// earlier callback rather than adding to it.
    /// </summary>
    private Action _onPanelClickCallback = null;

    public static Action PlayUnlockAnim;
    /// <summary>
    /// Tracking context sent with taps. NextGamePaneSetup switches it to next_game, and nothing
    /// here switches it back.
    /// </summary>
    private string trackC = "game";

    public static void RaiseOnPlayUnlockAnim()
    {
        // Does nothing when no panel is subscribed.
        PlayUnlockAnim?.Invoke();
    }

    public void SoloBotClicked()
    {
        _onPanelClickCallback?.Invoke();
        
        UIController.instance.HideKeyboard();
        SoundController.data.playTap();
        
        Track.TrackCounter("main", "footer", trackC, "solo_series", "", "", "", "", "");
        
        SoloPlayManager.PanelClick();
    }

    /// <summary>
    /// The two sliders move in opposite directions: val 0.4 sets levelSlider to 0.4 and
    /// inverseLevelSlider to 0.6.
    /// </summary>
    public void SetSlider(float val)
    {
        levelSlider.value = val + 0f;
        inverseLevelSlider.value = 1f - val;
    }

    public void AssignPanelClickCallback(Action panelClick)
    {
        _onPanelClickCallback = panelClick;
    }

    protected void SetHeaderText()
    {
        userName.text = Runtime.SoloSeriesFeatureName;
    }

    public virtual void Init()
    {
        transform.localScale = Constants.VECTOR3_ONE;
        var botInfo = SoloPlayManager.BotInfo;
        LoadImage.instance.LoadLocalImage(userImage, userNameLetter, botInfo["refid"], botInfo["pic"], botInfo["panelName"]);
        userName.text = botInfo["panelName"];
        if (SoloPlayManager.IsSoloSeriesGameActive)
        {
            var nLevel = SoloPlayManager.NumberOfLevels;
            // The score stays visible while CurrentLevel - 1 is below NumberOfLevels. With 5
            // levels, level 5 shows it and level 6 hides it.
            score.gameObject.SetActive(SoloPlayManager.ManagerData.CurrentLevel - 1 < nLevel);
            var g = UIController.instance.GetCurrentSoloPlayGame();
            var op = g.GetOpponentInfo();
            var self = g.GetSelfInfo();
            // Joins the sc values of self and opponent, for example "120 vs 95".
            score.text = self["sc"] + " vs " + op["sc"];
            bottomDiv.SetActive(true);
            topDiv.SetActive(false);
        }
        else
        {
            // With SoloSeriesSurfacing 1, the bottom layout is used only when the home-screen view
            // count is 2, 3 or 4.
            if(Runtime.SoloSeriesSurfacing == 1 && MpGameListV2.HomeScreenViewCount > 1 && MpGameListV2.HomeScreenViewCount < 5)
            {
                topDiv.SetActive(false);
                bottomDiv.SetActive(true);
            }
            else
            {
                bottomDiv.SetActive(false);
                // The top layout shows unless the parent has exactly two children.
                topDiv.SetActive(transform.parent.childCount != 2);
            }
            score.gameObject.SetActive(false);
            
        }

        _timer.enabled = true;
        // The countdown targets the feature end time, and the timer's finished flag is reset on
        // every Init.
        _timer.finalTime = PSUtil.ConvertToTimestamp(SoloPlayManager.FeatureEndDateTime);
        _timer._finishedTimer = false;
        // Experiment 1 uses the table-based bar. Other experiments use the slider at (CurrentLevel
        // - 1) * 0.2, so level 3 gives 0.4 and level 6 gives 1.0.
        if(SoloPlayManager.ManagerData.SavedExperiment == 1)
        {
            soloPlayProgressBar.SetActive(false);
            soloPlayProgressBarV2.gameObject.SetActive(true);
            soloPlayProgressBarV2.Init();
        }
        else
        {
            soloPlayProgressBar.SetActive(true);
            soloPlayProgressBarV2.gameObject.SetActive(false);
            SetSlider((SoloPlayManager.ManagerData.CurrentLevel - 1) * 0.2f);
        }
}

    public void DoUnlockAnimation()
    {
        // Unsubscribes first, so the animation runs once for each subscription.
        PlayUnlockAnim -= DoUnlockAnimation;
        GameObject animGo = null;
        Image image = GetComponent<Image>();
        // After 0.2 seconds (0.1 delay plus 0.1 fade), a Canvas with override sorting at order 2
        // draws the panel above its siblings and the particle spawns as a child. The second tween
        // ends at 3 seconds and destroys the particle.
        image.DOFade(1f, 0.1f).OnComplete(() =>
        {
            Canvas canvasComp = gameObject.AddComponent<Canvas>();
            canvasComp.overrideSorting = true;
            canvasComp.sortingOrder = 2;
            animGo = Instantiate(unlockAnimationParticle.GetAsset(), transform);
        }).SetDelay(0.1f);
        image.DOFade(1f, 1f).OnComplete(() =>
        {
            if (animGo != null)
            {
                Destroy(animGo);
            }
        }).SetDelay(2f);

        // The Canvas stays until LpFeatureUnlockPopup raises OnPanelClicked, which calls
        // DeleteCanvas.
        LpFeatureUnlockPopup.OnPanelClicked += DeleteCanvas;
    }

    public void NextGamePaneSetup(bool toBottom)
    {
        bottomDiv.SetActive(toBottom);
        topDiv.SetActive(!toBottom);
        trackC = "next_game";
    }

    public void DeleteCanvas()
    {
        LpFeatureUnlockPopup.OnPanelClicked -= DeleteCanvas;
        var canvasComp = gameObject.GetComponent<Canvas>();
        if (canvasComp != null)
        {
            // DestroyImmediate removes the Canvas within this call rather than at the end of the
            // frame.
            DestroyImmediate(canvasComp);
        }
    }

    private void Awake()
    {
        // Paired with OnDestroy, so panels that have been destroyed are not refreshed.
        SoloPlayManager.soloSeriesUpdateUi += Init;
    }

    private void OnDestroy()
    {
        SoloPlayManager.soloSeriesUpdateUi -= Init;
    }
}
