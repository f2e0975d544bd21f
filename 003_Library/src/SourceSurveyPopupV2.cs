/*
 * Fills a slide-up survey popup from IosIdfaV3.SourceSurveyData and marks the survey as seen as
 * soon as it initializes. While the popup is up, GameController.data (when present) is paused with
 * its camera off, and DoBeforeHide undoes both. The close button starts hidden and is revealed
 * only by a delayed call scheduled when the intro animation completes. Closing and answering both
 * send a tracking event, play a tap and call CheckHide.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Second version of the source survey: title and subtitle from SourceSurveyData.TextsV2, one
/// button per entry of OptionsV2 (text and tracking label). Any answer grants the survey reward;
/// the survey counts as seen once shown.
/// </summary>
public class SourceSurveyPopupV2 : PopupScreen
{
    [SerializeField] private RectTransform panel;
    [SerializeField] private WELRERENImage background;
    [SerializeField] private WELRERENText title;
    [SerializeField] private WELRERENText subtitle;
    [SerializeField] private WELRERENText[] optionTexts;
    [SerializeField] private CanvasGroup crossButtonCanvas;

    public override BaseScreen Initialize(params object[] parameters)
    {
        IosIdfaV3.SourceSurveyRuntimeData data = IosIdfaV3.SourceSurveyData;
        // Both texts need at least two entries; with fewer, or a null list, title and subtitle
        // keep their existing text.
        if (data.TextsV2 != null && data.TextsV2.Count > 1)
        {
            title.text = data.TextsV2[0];
            subtitle.text = data.TextsV2[1];
        }
        for (int i = 0; i < optionTexts.Length; i++)
        {
            bool hasOption = data.OptionsV2 != null && i < data.OptionsV2.Count;
            // The whole button, the text's parent object, is toggled; slots past OptionsV2.Count
            // are hidden, for example 4 slots with 3 options hide the fourth, and a null OptionsV2
            // hides all.
            optionTexts[i].transform.parent.gameObject.SetActive(hasOption);
            if (hasOption)
            {
                optionTexts[i].text = data.OptionsV2[i].OptionText;
            }
        }
        // Kept hidden here so the close button cannot be used before the gate delay has passed.
        crossButtonCanvas.gameObject.SetActive(false);
        IosIdfaV3.GameData.SeenSurvey = true;
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, background).OnComplete(() =>
        {
            // The close button fades in after the gate delay; a delay of zero or less keeps it hidden.
            if (IosIdfaV3.SourceSurveyData.GateDelaySecs > 0)
            {
                Invoke(nameof(ShowCrossButton), IosIdfaV3.SourceSurveyData.GateDelaySecs);
            }
        });
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, background).OnComplete(outroCallback.Invoke);
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "source_survey_v2", "view");
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
    }

    public override void DoBeforeHide()
    {
        if (GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }
    }

    private void ShowCrossButton()
    {
        crossButtonCanvas.gameObject.SetActive(true);
        // Fades the group's alpha to 1 over one second after the object is activated.
        crossButtonCanvas.DOFade(1, 1);
    }

    public void CrossButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "source_survey_v2", "close");
        SoundController.data.playTap();
        CheckHide();
    }

    /// <summary>Answer buttons pass their position in OptionsV2.</summary>
    public void OptionClicked(int index)
    {
        // The position is sent one-based, so the first button (index 0) is tracked as "1".
        Track.TrackCounter("dialog", "", "", "source_survey_v2", IosIdfaV3.SourceSurveyData.OptionsV2[index].Tracking, (index + 1).ToString());
        SoundController.data.playTap();
        CheckHide();
        IosIdfaV3.GrantSourceSurveyReward();
    }
}
