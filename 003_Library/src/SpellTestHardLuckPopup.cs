/*
 * Shown by the game screen after a wrong answer, it lets the player retry or resign. Both paths
 * close the game screen through SpellTestGameScreen's static close event; retry then reopens it
 * with "retry", which Initialize stores as TrackF.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using WELREREN;

public class SpellTestHardLuckPopup : PopupScreen 
{
    [SerializeField] private Transform panel;
    [SerializeField] private WELRERENImage overlay;

    public override void IntroAnimation()
    {
        overlay.DOFade(0.68f,0.5f);
        panel.DOScale(1f,0.5f);
    }
    
    public override void PostShow()
    {
        Track.TrackCounter("dialog","", SpellTestGameScreen.TrackC, 
            "spell_test_game_over", "view", "fail", "", "", "");
    }
    
    public void TryAgainClicked()
    {
        SoundController.data.playTap();
        CheckHide();
        SpellTestGameScreen.RaiseOnCloseGameboardScreen();
        Track.TrackCounter("dialog","",  SpellTestGameScreen.TrackC, 
            "spell_test_game_over", "retry", "fail", "", "", "");
        PSScreenManager.ShowScreen<SpellTestGameScreen>("retry");
    }

    public void ResignAndExitClicked()
    {
        SoundController.data.playTap();
        
        Track.TrackCounter("dialog","",  SpellTestGameScreen.TrackC, 
            "spell_test_game_over", "resign", "fail", "", "", "");
        
        CheckHide();
        SpellTestGameScreen.RaiseOnCloseGameboardScreen();
    }

    /// <summary>
    /// Left empty so the hardware back button does nothing while this popup is open.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        
    }
}
