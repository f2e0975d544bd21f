/*
 * Initialize fills the text from Game.BerserkBoostedScore, then stamps the notice time and zeroes
 * the tally, so each score is shown once. Both buttons play a tap, log their own counter and hide
 * the popup; only the view button then opens the leaderboard.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown once after a berserk window ends in which the player earned boosted leaderboard points:
/// it shows those points, then records the end notice as shown and clears the tally.
/// </summary>
public class LeaderboardBerserkOverPopup : PopupScreen
{
    private const string BOOSTED_SCORE_TEXT = "You earned %QTY% bonus points in Berserk Mode!";

    [SerializeField] private RectTransform panel;
    [SerializeField] private Image blackOverlay;
    [SerializeField] private WELRERENText boostedScoreText;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // This must run before the score is zeroed below: a tally of 40 reads "You earned 40 bonus
        // points in Berserk Mode!", but after the reset it would read 0.
        boostedScoreText.text = BOOSTED_SCORE_TEXT.Replace("%QTY%", Game.BerserkBoostedScore.ToString());
        // The shown time is stamped in server time when the popup initializes, not when the player
        // dismisses it.
        Game.LastBerserkEndNotifShownTs = Game.ServerTime;
        Game.BerserkBoostedScore = 0;
        return base.Initialize(parameters);
    }

    public override void PostShow()
    {
        Track.TrackCounter("dialog", "", "", "berserk_over", "view");
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The outro callback runs only when the slide-down tween completes, so the screen finishes
        // hiding after the animation.
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
    }

    public void ViewLeaderboardClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "berserk_over", "leaderboard");
        CheckHide();
        UIController.instance.LeaderboardButtonClicked();
    }

    public void CloseClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "berserk_over", "close");
        CheckHide();
    }
}
