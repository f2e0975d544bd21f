/*
 * Shows a pending account deletion popup. Initialize reads whether the frozen player has progress,
 * which shows or hides the delete button and the timer, and a deletion timestamp, which becomes
 * the time left in the timer text. The cancel action shows a no-internet notice when offline and
 * otherwise asks CCPAv3 to cancel the deletion. Before hiding, it runs a main-thread coroutine
 * that waits three seconds and then hands control to CCPAv3's lock screen handling.
 */
using System;
using System.Collections;
using DG.Tweening;
using WellaLor;
using commonInfra.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CCPAv3DeleteOrCancelPopup : PopupScreen
{
    [SerializeField] 
    private Image blackOverlay;
    
    [SerializeField]
    private RectTransform panel;
    
    [SerializeField]
    private TMP_Text timerText;
    
    [SerializeField]
    private GameObject deleteButtonGo;

    private const string TIMER_TEXT = "You have - %d days: %h hrs : %m min to cancel the deletion request";

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters != null 
           && parameters.Length > 0)
        {
            // parameters[0] must be a boxed bool and parameters[1] a boxed long; unboxing any
            // other type throws InvalidCastException.
            bool frozenPlayerHasProgress = (bool)parameters[0];
            deleteButtonGo.SetActive(frozenPlayerHasProgress);
            timerText.gameObject.SetActive(frozenPlayerHasProgress);
                
            Debug.LogError($"CCPA: Deletion timestamp: " + (long) parameters[1]);
            // The difference is taken as seconds: a timestamp of 200000 with a current time of
            // 100000 gives 100000 s, which the template turns into 1 days, 3 hrs and 46 min. A
            // timestamp already in the past gives negative parts.
            TimeSpan deletionRequestedTimeSpan = TimeSpan.FromSeconds((long)parameters[1] - PSUtil.GetCurrentTimestamp());
            Debug.LogError(deletionRequestedTimeSpan.Days + ":" + deletionRequestedTimeSpan.Hours + ":" + deletionRequestedTimeSpan.Minutes);
                
            timerText.text = TIMER_TEXT.Replace("%d", deletionRequestedTimeSpan.Days.ToString())
                .Replace("%h", deletionRequestedTimeSpan.Hours.ToString())
                .Replace("%m", deletionRequestedTimeSpan.Minutes.ToString());
        }
        return base.Initialize(parameters);
    }
    
    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);    
    }

    public void CancelAccountDeletionPressed()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        }
        else
        {
            CCPAv3.TriggerCancelDeletion();
        }
    }

    public override void DoBeforeHide()
    {
        // The three-second wait happens inside a coroutine, so hiding is not blocked while it
        // runs.
        PSThreadDispatcher.RunOnMainThread(DoBeforeHideEnum());
    }
    
    private IEnumerator DoBeforeHideEnum()
    {
        yield return new WaitForSeconds(3f);
        CCPAv3.HandleLockScreen();
    }

    /// <summary>
    /// The empty override means a hardware back press does nothing while this popup is open.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
}
