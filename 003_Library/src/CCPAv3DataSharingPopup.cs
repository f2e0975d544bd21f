/*
 * Slides a data-sharing popup panel up over a dark overlay when shown, slides it back down on
 * close and calls the close callback once that tween completes, and marks the CCPA opt-out dialog
 * as seen after it is shown.
 */
using System;
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class CCPAv3DataSharingPopup : PopupScreen
{
    [SerializeField] 
    private Image blackOverlay;
    
    [SerializeField]
    private RectTransform panel;

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);    
    }

    public override void PostShow()
    {
        Game.CcpaOptOutDialogSeen = true;
    }
}
