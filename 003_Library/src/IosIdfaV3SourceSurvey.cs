/*
 * Shows a three-option survey asking where the player came from, with the answer buttons in random
 * order. Initialize shuffles the choices and fills the labels from
 * IosIdfaV3.SourceSurveyData.Texts. The same shuffled list later maps each button slot back to a
 * choice key for tracking. The popup slides in, pauses the game and turns its camera off while
 * shown, and restores both before hiding. When the configured gate delay is positive, the close
 * button fades in only after that many seconds; picking any option grants the survey reward, while
 * closing does not.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IosIdfaV3SourceSurvey : PopupScreen
{
    private enum Choices
    {
        Ads,
        AppStore,
        Friends
    }

    [SerializeField]
    private WELRERENText title;

    [SerializeField]
    private WELRERENText subtitle;

    [SerializeField]
    private WELRERENText button1Text;

    [SerializeField]
    private WELRERENText button2Text;

    [SerializeField]
    private WELRERENText button3Text;

    [SerializeField]
    private CanvasGroup crossButtonCanvas;

    [SerializeField]
    private WELRERENImage background;

    [SerializeField]
    private RectTransform panel;

    /// <summary>
    /// Soft gating here depends only on the delay: at zero or below, no fade-in of the close button
    /// is scheduled.
    /// </summary>
    private bool IsSoftGated
    {
        get { return ((IosIdfaV3.SourceSurveyData.GateDelaySecs > 0)); }
    }

    /// <summary>
    /// Maps button slot to choice: index 0 backs button1 and Option1Clicked, and so on. It is
    /// filled in Initialize, so the click handlers rely on Initialize having run first.
    /// </summary>
    private List<Choices> _choicesList;

    /// <summary>
    /// Fixed tracking keys per choice, independent of the configurable label text shown on the
    /// buttons.
    /// </summary>
    private Dictionary<Choices, string> _trackFButtonDict;

    public IosIdfaV3SourceSurvey()
    {
        _trackFButtonDict = new Dictionary<Choices, string>
        {
            { Choices.Ads, "ads" },
            { Choices.Friends, "friends" },
            { Choices.AppStore, "app_store" }
        };
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        var allChoicesList = Enum.GetValues(typeof(Choices));
        _choicesList = new List<Choices>();
        foreach (var data in allChoicesList)
        {
            _choicesList.Add((Choices)data);
        }

        // Example: a shuffle to [Friends, Ads, AppStore] puts texts[4] on button1, and a tap on it
        // tracks "friends" with slot "1".
        PSUtil.Shuffle(_choicesList);

        var tempList = IosIdfaV3.SourceSurveyData.Texts;
        // At least five entries are needed: title, subtitle, then labels for Ads, AppStore and
        // Friends in that order; with fewer, the prefab's labels are kept.
        if (tempList != null && tempList.Count > 4)
        {
            title.text = tempList[0];
            subtitle.text = tempList[1];
            var tempDict = new Dictionary<Choices, string>
            {
                { Choices.Ads, tempList[2] },
                { Choices.AppStore, tempList[3] },
                { Choices.Friends, tempList[4] }
            };
            button1Text.text = tempDict[_choicesList[0]];
            button2Text.text = tempDict[_choicesList[1]];
            button3Text.text = tempDict[_choicesList[2]];
        }

        return base.Initialize(parameters);
    }

    public void DelayedCrossButtonFadeIn()
    {
        crossButtonCanvas.gameObject.SetActive(true);
        crossButtonCanvas.DOFade(1, 1);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, background).OnComplete(
            () =>
        {
            if (IsSoftGated)
            {
                // Invoke looks the method up by its name string, so renaming
                // DelayedCrossButtonFadeIn stops the close button from appearing without any
                // compile error.
                Invoke("DelayedCrossButtonFadeIn", IosIdfaV3.SourceSurveyData.GateDelaySecs);
            }
        });
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, background).OnComplete(outroCallback.Invoke);
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "source_survey", "view");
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

    public void CrossButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "source_survey", "close");
        SoundController.data.playTap();
        CheckHide();
    }

    public void Option1Clicked()
    {
        // Tracks both the choice key and the slot it was shown in, so answer and placement can be
        // told apart.
        Track.TrackCounter("dialog", "", "", "source_survey", _trackFButtonDict[_choicesList[0]], "1");
        SoundController.data.playTap();
        CheckHide();
        IosIdfaV3.GrantSourceSurveyReward();
    }

    public void Option2Clicked()
    {
        Track.TrackCounter("dialog", "", "", "source_survey", _trackFButtonDict[_choicesList[1]], "2");
        SoundController.data.playTap();
        CheckHide();
        IosIdfaV3.GrantSourceSurveyReward();
    }

    public void Option3Clicked()
    {
        Track.TrackCounter("dialog", "", "", "source_survey", _trackFButtonDict[_choicesList[2]], "3");
        SoundController.data.playTap();
        CheckHide();
        IosIdfaV3.GrantSourceSurveyReward();
    }
}
