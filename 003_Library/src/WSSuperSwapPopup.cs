/*
 * Shows the super swap popup over the gameboard, slides it in and out, and keeps the bottom HUD's
 * swap button disabled while it is open. Initialize must run first, because ClosePopup uses the
 * HUD it stores to re-enable the button.
 */
using WellaLor;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;

public class WSSuperSwapPopup : PopupScreen {

    public static WSSuperSwapPopup instance;

    [SerializeField]
    private RectTransform panel;
    [SerializeField]
    private Image popupBackground;
    public GameObject[] superSwapDottedLines;

    private Transform parent;
    private WSGameboardBottomHUD bottomHUD;

	private void Awake(){
		// Whichever instance awoke last is the one the static field points to.
		instance = this;
	}

    /// <summary>
    /// Expects a parent Transform at index 0 and the bottom HUD at index 1. A wrong type becomes
    /// null through 'as'; fewer than two entries throws.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters) {
        
        parent = parameters[0] as Transform;
        this.transform.SetParent(parent);
        bottomHUD = parameters[1] as WSGameboardBottomHUD;

        // Disable swap button.
        if (bottomHUD != null) {
            bottomHUD.TogglePlaySwapButton(false);
        }

        return base.Initialize(parameters);
    }

    public override void IntroAnimation() {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, popupBackground);
    }

    public override void OutroAnimation(Action outroCallback) {
        AnimationManager.Style.CloseSlideupPopupNew(panel, popupBackground).OnComplete(outroCallback.Invoke);
    }

    public void CloseButtonClicked() {
        SoundController.data.playTap();
        ClosePopup();
    }

    /// <summary>
    /// Re-enables the swap button, raises the swap-popup-closed event, and only then hides the
    /// popup.
    /// </summary>
    public void ClosePopup() {

        if (bottomHUD != null) {
            bottomHUD.TogglePlaySwapButton(true);
        }

        WSGameboardScreen.RaiseOnSwapPopupClosed();
        CheckHide();
    }
}
