/*
 * Popup that shows ripple highlights on three powerup buttons and routes the first tap to the
 * PowerupManager. The ripples turn on after the popup shows and off before it hides, and hiding
 * also asks the manager to show the powerups again. A tap disables the other two buttons, sets the
 * controller's screen and UI touch flags, requests the hide and then calls the matching manager
 * handler.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class PowerupRippleAnimation : PopupScreen
{
    #region PUBLIC VARIABLES

    [SerializeField] private GameObject superSwapRipple;

    [SerializeField] private GameObject wordRadarRipple, wordRevealRipple;

    [SerializeField] private Button superSwapPowerUp;

    [SerializeField] private Button wordradarPowerUp, wordRevealPowerUp;


    #endregion

    #region CALLBACK FUNCTIONS

    public override void PostShow()
    {
        superSwapRipple.SetActive(true);
        wordRadarRipple.SetActive(true);
        wordRevealRipple.SetActive(true);
    }

    #endregion

    #region CALLBACK FROM BUTTONS

    public void SuperSwapTapped()
    {
        // Disabling the other buttons keeps a second powerup from being chosen while the popup
        // goes away.
        wordradarPowerUp.interactable = false;
        wordRevealPowerUp.interactable = false;
        GameController.data.screenTouched = true;
        GameController.data.uiTouched = true;
        CheckHide();
        // The manager's handler runs only after the hide has been requested.
        PowerupManager.instance.SuperSwapPowerupTapped();
    }

    public void WordRadarTapped()
    {
        superSwapPowerUp.interactable = false;
        wordRevealPowerUp.interactable = false;
        GameController.data.screenTouched = true;
        GameController.data.uiTouched = true;
        CheckHide();
        PowerupManager.instance.WordRadarPowerupTapped();
    }

    public void WordRevealTapped()
    {
        superSwapPowerUp.interactable = false;
        wordradarPowerUp.interactable = false;
        GameController.data.screenTouched = true;
        GameController.data.uiTouched = true;
        CheckHide();
        // The word reveal button calls the manager's alliance powerup handler.
        PowerupManager.instance.AlliancePowerupTapped();
    }

    #endregion

    #region CHECK FUNCTIONS

    public override void DoBeforeHide()
    {
        superSwapRipple.SetActive(false);
        wordRadarRipple.SetActive(false);
        wordRevealRipple.SetActive(false);
        // Every hide, whether from a tap or CloseAnimation, ends by showing the powerups again.
        PowerupManager.instance.ShowPowerups();
    }

    public void CloseAnimation()
    {
        CheckHide();
    }

    #endregion
}
