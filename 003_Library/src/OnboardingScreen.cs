/*
 * This is the first onboarding screen. It introduces a bot by filling its first name into a
 * description template, then advances after a five-second progress bar or when the player taps. If
 * IDFA flows are queued, the bar waits until that popup closes, and it also pauses while any popup
 * is open. When the bar is full it calls PlayClicked. Players with earlier turns skip the tutorial
 * and go to Facebook login, and new players start FTUE_Sequence_1.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;

public class OnboardingScreen : TweenedScreen
{
    [SerializeField] private QuestPanelProfileImage profileImage = null;
    [SerializeField] private WELRERENText description = null;
    [SerializeField] private WELRERENImage progressBar = null;
    private string botRefid;
    private string descriptionText;
    private const int WAIT_FOR_SECONDS = 5;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] is the bot refid. parameters[1] is a description template whose "{}" is
        // replaced with the bot's first name.
        botRefid = (string)parameters[0];
        descriptionText = (string)parameters[1];
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        ProfileData data = ProfileManager.GetProfileData(botRefid, false);
        if (data != null) {
            profileImage.Setup(data, false, "", false);
            description.text = descriptionText.Replace("{}", Util.getFirstName(data.Name, true));
        }
        Track.TrackCounter("d0_ftue", "step_1", "view", "", "", "", "", "", "");
        bool idfaManagerQueued = UIController.QueueIdfaV3Flows();
        if (!idfaManagerQueued) {
            ProgressBarStartCoroutine();
        }
        else {
            // The bar start is deferred until the queued popup closes.
            PopupClosedAction += ProgressBarStartCoroutine;
        }
    }

    private void ProgressBarStartCoroutine() 
    {
        // The handler unsubscribes itself so the bar starts only once, even if more popups close
        // later.
        PopupClosedAction -= ProgressBarStartCoroutine;
        StartCoroutine(PlayProgressBarAnimation());
    }

    private IEnumerator PlayProgressBarAnimation()
    {
        progressBar.fillAmount = 0;
        while (progressBar.fillAmount < 1.0f) {
            if (Popups.Count < 1) {
                // Fill advances only while no popup is open, so the full bar takes 5 s of
                // unobstructed time.
                progressBar.fillAmount += Time.deltaTime / WAIT_FOR_SECONDS;
            }
            yield return null;
        }
        PlayClicked();
    }

    public void PlayClicked()
    {
        if (Game.TotalTurnCount > 0) {
            OldScrabblePlayerClicked();
        } else {
            ActionSequenceManager.instance.ExecuteSequence("FTUE_Sequence_1");
            GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
            // The tracked value is "tap" when the player acted before the bar filled and "wait"
            // when the bar filled on its own.
            string progressBar = this.progressBar.fillAmount < 1.0f ? "tap" : "wait";
            Track.TrackCounter("d0_ftue", "step_1", "lets_play", progressBar, "", "", "", "", "");
        }
    }

    public void OldScrabblePlayerClicked()
    {
        // All onboarding sequences are marked seen so returning players do not get the tutorial.
        Game.AddToFtueSeenList("OnboardingScreenSequence");
        Game.AddToFtueSeenList("FTUE_Sequence_1");
        Game.AddToFtueSeenList("FTUE_Sequence_3");
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        UIController.instance.ShowFbLoginScreen();
        Track.TrackCounter("d0_ftue", "step_1", "scrabble_player", "", "", "", "", "", "");
    }

    public override void HardwareBackButtonPressed()
    {

    }
}
