/*
 * Shows the owl-feature intro for the current solo-play level: it fills the level label, two
 * bonus-score texts and a pair of complementary sliders, then fades the panel in. The game stays
 * paused from Awake until DoBeforeHide unpauses it and raises the static DoOnClose for whoever
 * waits on this popup. The play button logs a tracking event, fades the panel out and only then
 * calls CheckHide.
 */
using System;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CatchTheOwlIntroPopup : WellaLor.PopupScreen
{
    #region GAMEOBJECT REFERENCES

    [SerializeField] private CanvasGroup panel;
    [SerializeField] private WELRERENText levelText;

    [SerializeField] private WELRERENText individualBonusScore;

    [SerializeField] private WELRERENText overallBonusScore;
    [SerializeField] private Slider levelSlider;
    [SerializeField] private Slider inverseLevelSlider;

    #endregion

    #region FIELDS & PROPERTIES
    /// <summary>
    /// Init replaces the %qty% placeholder with the first entry of Runtime.SoloSeriesOwlPoints.
    /// </summary>
    private const string BONUS_TEXT = "Catch me for %qty% Score";

    /// <summary>
    /// Static, so the handlers it holds outlive any single popup instance; it is raised from
    /// DoBeforeHide through RaiseDoOnClose.
    /// </summary>
    public static Action DoOnClose;

    private static void RaiseDoOnClose()
    {
        DoOnClose?.Invoke();
    }
    #endregion

    #region EVENT FUNCTIONS
    private void Awake()
    {
        // Guarded so the popup can open when no game data exists; pausing is skipped in that case.
        if (GameController.data != null)
        {
            GameController.data.paused = true;
        }
    }

    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        // Texts and sliders are filled before base.Initialize runs, so the screen never appears
        // with empty values.
        Init();
        Track.TrackCounter(Track.TRACK_DIALOG, Track.BLANK, Track.BLANK, "owl_ftue", Track.VIEW,
            SoloPlayManager.ManagerData.CurrentLevel.ToString());
        return base.Initialize(parameters);
    }

    #endregion

    #region HELPER METHODS

    private void Init()
    {
        levelText.text = $"LEVEL {SoloPlayManager.ManagerData.CurrentLevel}";
        individualBonusScore.text = BONUS_TEXT.Replace("%qty%", Runtime.SoloSeriesOwlPoints[0].ToString());
        overallBonusScore.text = $"+{Runtime.SoloSeriesOwlPoints[1]}";
        // Each level adds 0.2 from zero at level 1, e.g. level 3 gives (3 - 1) * 0.2 = 0.4.
        SetSlider((SoloPlayManager.ManagerData.CurrentLevel - 1) * 0.2f);
    }

    private void SetSlider(float val)
    {
        levelSlider.value = val + 0;
        // The second slider always shows the remainder, so level 3 sets 0.4 and 0.6.
        inverseLevelSlider.value = 1 - val;
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateAlpha(null, panel, null, 1f, 0.25F);
    }

    public void PlayNowClicked()
    {
        Track.TrackCounter(Track.TRACK_DIALOG, Track.BLANK, Track.BLANK, "owl_ftue", Track.PLAY,
            SoloPlayManager.ManagerData.CurrentLevel.ToString());
        // CheckHide waits for the 0.25 second fade to finish, so the panel never vanishes
        // mid-fade.
        AnimationManager.Style.AnimateAlpha(null, panel, null, 0f, 0.25F).OnComplete(() =>
        {
            CheckHide();
        });
    }

    public override void DoBeforeHide()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = false;
        }

        RaiseDoOnClose();
    }

    /// <summary>
    /// Left empty so the hardware back button cannot dismiss the intro.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    #endregion
}
