/*
 * Runs the powerup intro popup. It blocks touches from the moment it is enabled. When it has been
 * shown it turns on the powerup manager, sets the intro-in-progress flag and records "pow" as
 * seen. Before hiding, it reverses the touch block and the flag, unpauses the game and opens the
 * ripple animation popup.
 */
#region

using System;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;

#endregion

public class PowerupsIntroPopupV2 : PopupScreen
{
    #region UnityFields

    [SerializeField] GameObject panel;
    [SerializeField] UnityEngine.UI.Image blackOverlay;

    #endregion

    #region BaseScreenOverrides

    /// <summary>
    /// The callback runs only after the slide-out tween completes.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay)
            .OnComplete(() => { outroCallback(); });
    }

    public override void PostShow()
    {
        GameController.data.powerupManager.SetActive(true);
        if (PowerupManager.instance != null)
        {
            PowerupManager.instance.powerupIntroInProgress = true;
        }

        Game.AddToFtueSeenList("pow");
    }

    /// <summary>
    /// Cleanup must happen here: the touch layer turned on in OnEnable would otherwise keep
    /// blocking input.
    /// </summary>
    public override void DoBeforeHide()
    {
        GameController.data.ignoreTouchLayer.SetActive(false);
        GameController.data.paused = false;

        if (PowerupManager.instance != null)
        {
            PowerupManager.instance.powerupIntroInProgress = false;
        }

        PSScreenManager.ShowPopup<PowerupRippleAnimation>();
    }

    #endregion

    #region UnityCallbacks

    void OnEnable()
    {
        GameController.data.ignoreTouchLayer.SetActive(true);
    }

    #endregion

    #region SceneTransitionAnimations

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    #endregion

    #region Logic

    public void GreatButtonClicked()
    {
        CheckHide();
    }

    #endregion
}
