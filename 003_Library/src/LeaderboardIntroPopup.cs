/*
 * A popup that introduces the leaderboard, sliding its panel up over a black overlay and tracking
 * its view. Each of the three buttons plays a tap sound, logs a tracking event with its own action
 * label, then asks to hide the popup; the leaderboard button also opens the leaderboard screen.
 */
using System;
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardFTUEPopup : PopupScreen {
    [Space][Header("FOR ANIMATION")]
    public GameObject panel;
    public Image blackOverlay;
    
    public override void PostShow () {
        Track.TrackCounter("dialog", "", "", "leaderboard_new", "view", "", "", "", "");
    }

    public override void IntroAnimation () {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation (Action outroCallback) {
        // outroCallback must not be null, because its Invoke is bound as the tween's completion
        // handler when this line runs.
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
    }

    public void AwesomeButtonClicked () {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "leaderboard_new", "awesome", "", "", "", "");
        
        CheckHide();
    }

    public void ViewLeaderboardButtonClicked () {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "leaderboard_new", "leaderboard", "", "", "", "");
        
        CheckHide();
        // The hide is requested first, then the leaderboard screen is opened.
        UIController.instance.LeaderboardButtonClicked();
    }
    
    public void CloseButtonClicked () {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "leaderboard_new", "close", "", "", "", "");
        
        CheckHide();
    }
}
