/*
 * Popup that plays a reward animation for a granted powerup or event ticket. A darkened overlay
 * appears with rays, the icon grows, and two "+count" labels slide out, then everything shrinks
 * away. Initialize reads up to six optional positional parameters. Init then sets the text and
 * sprite and picks the path: a plain fade-out when no target transform is given, otherwise the
 * icon flies to that transform. When the final tween finishes, the popup resets and hides.
 * Depending on the path, it then raises static events for the powerup counter, store cards,
 * subscription popup or ticket screens.
 */
using System;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorePowerupClaimAnimation : PopupScreen
{
    #region PUBLIC VARIABLES

    public CanvasGroup title;
    public TMP_Text powerupCountA;
    public TMP_Text powerupCountB;
    public Image blackOverlay;
    public GameObject rays;
    public Image powerUp;

    #endregion

    #region PRIVATE VARIABLES

    private RectTransform powerupCounterTransform;
    /// <summary>
    /// Shown on both labels as "+count"; stays 0 when no parameters are passed.
    /// </summary>
    private int earnCount = 0;
    private PowerupTypes powerupType;

    /// <summary>
    /// Target of the fly-to animation; null selects the plain animation in Init.
    /// </summary>
    private RectTransform translateTransform = null;
    private bool isW2eReward = false;
    private bool forEventTicket = false;
    private bool forLevelProgressionPerk = false;

    #endregion

    #region CALLBACK FUNCTIONS

    private void Awake()
    {
        // Puts every animated element in its start state (hidden, scaled to zero, labels at x 0)
        // before the popup first shows.
        ResetAnimation();
    }

    /// <summary>
    /// Parameters are positional: 0 earn count (int), 1 powerup type, 2 target RectTransform, 3
    /// isW2eReward flag, 4 event ticket flag, 5 level progression flag. Each is read only if the
    /// array is long enough, so trailing ones may be left out. Any value present must have the
    /// listed type, or its cast throws.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length != 0)
        {
            // Fields not covered by the array keep their previous values, starting from the
            // defaults declared above.
            earnCount = (int) parameters[0];
        }

        if (parameters.Length > 1)
        {
            powerupType = (PowerupTypes) parameters[1];
        }

        if (parameters.Length > 2)
        {
            translateTransform = (RectTransform) parameters[2];
        }

        if (parameters.Length > 3)
        {
            isW2eReward = (bool) parameters[3];
        }

        if (parameters.Length > 4)
        {
            forEventTicket = (bool) parameters[4];
        }

        if (parameters.Length > 5)
        {
            forLevelProgressionPerk = (bool) parameters[5];
        }

        Init();

        return base.Initialize(parameters);
    }

    #endregion

    #region UTILITY FUNCTIONS

    public void Init()
    {
        powerupCountA.text = "+" + earnCount.ToString();
        powerupCountB.text = "+" + earnCount.ToString();

        powerupCounterTransform = translateTransform;
        powerUp.sprite = PowerupUIManager.LoadPowerupSprite(powerupType, true);

        if (forEventTicket)
        {
            // For an event ticket, the sprite loaded for powerupType is replaced by the asset
            // named "ticket" from the popup asset bundle.
            powerUp.sprite = (Sprite) WarsAssetLoader.LoadAsset(powerUp.sprite,
                AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "ticket",
                "popupassetbundle");
        }

        // The title is shown only for a level progression perk.
        title.gameObject.SetActive(forLevelProgressionPerk);
        if (translateTransform == null)
            PlayAnimation();
        else
        {
            PlayAnimationAndTranslate(isW2eReward, forEventTicket);
        }
    }

    private void ResetAnimation()
    {
        // DOTween calls with zero duration apply the value at once, so this works as an instant
        // reset.
        blackOverlay.DOFade(0f, 0f);
        powerUp.transform.localScale = Vector3.zero;
        powerupCountA.GetComponent<RectTransform>().DOAnchorPosX(0f, 0f);
        powerupCountB.GetComponent<RectTransform>().DOAnchorPosX(0f, 0f);
        powerupCountA.DOFade(0f, 0f);
        powerupCountB.DOFade(0f, 0f);
        rays.transform.DOScale(0f, 0f);
    }

    /// <summary>
    /// Two chains start together. The intro fades the overlay to 0.75 over 0.25 s, then plays the
    /// sound, grows the rays and scales the icon to 1.5 by 0.5 s; then the labels fade in and slide
    /// to x 350 while the icon settles to 1. The outro waits 1 s, fades label A by 1.15 s, shrinks
    /// the icon to zero by about 1.4 s, and then resets and hides.
    /// </summary>
    private void PlayAnimation()
    {
        blackOverlay.DOFade(0.75f, 0.25f).OnComplete(() =>
        {
            SoundController.data.RewardPowerup();
            rays.transform.DOScale(1f, 0.15f);
            powerUp.transform.DOScale(Vector3.one * 1.5f, 0.25f).OnComplete(() =>
            {
                // Label B fades in over 0.2 s and is hidden at once when label A is fully shown at
                // 0.75 s, so B only leads the slide briefly.
                powerupCountA.DOFade(1f, 0.25f).OnComplete(() => { powerupCountB.DOFade(0f, 0f); });
                powerupCountB.DOFade(1f, 0.2f);
                powerupCountA.GetComponent<RectTransform>().DOAnchorPosX(350f, 0.3f);
                powerupCountB.GetComponent<RectTransform>().DOAnchorPosX(350f, 0.2f);
                powerUp.transform.DOScale(Vector3.one, 0.15f);
            });
        });
        powerupCountA.DOFade(0f, 0.15f).OnComplete(() =>
        {
            rays.transform.DOScale(0f, 0.15f);
            powerUp.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
            {
                ResetAnimation();
                CheckHide();
                // Clears the block flag and then raises the count update, so the counter changes
                // only after the animation.
                LevelProgressionManager.ManagerData.BlockPowerupCountUpdate = false;
                PowerupManager.RaiseOnPowerupCountUpdated();
            });
            title.DOFade(0f, 0.15f);
            blackOverlay.DOFade(0f, 0.25f).SetDelay(0.15f);
        }).SetDelay(1f);
    }

    private void PlayAnimation(Transform endPos, Action onSuccessfullAnimationComplete = null)
    {
        blackOverlay.DOFade(0.75f, 0.25f).OnComplete(() =>
        {
            SoundController.data.RewardPowerup();
            rays.transform.DOScale(1f, 0.15f);
            powerUp.transform.DOScale(Vector3.one * 1.5f, 0.25f).OnComplete(() =>
            {
                powerupCountA.DOFade(1f, 0.25f).OnComplete(() => { powerupCountB.DOFade(0f, 0f); });
                powerupCountB.DOFade(1f, 0.2f);
                powerupCountA.GetComponent<RectTransform>().DOAnchorPosX(350f, 0.3f);
                powerupCountB.GetComponent<RectTransform>().DOAnchorPosX(350f, 0.2f);
                powerUp.transform.DOScale(Vector3.one, 0.15f);
            });
        });
        powerupCountA.DOFade(0f, 0.15f).OnComplete(() =>
        {
            rays.transform.DOScale(0f, 0.15f);
            powerUp.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
            {
                ResetAnimation();
                CheckHide();
            });
            blackOverlay.DOFade(0f, 0.25f).SetDelay(0.15f);
        }).SetDelay(1f);
    }

    /// <summary>
    /// The intro matches PlayAnimation. In the outro, the icon goes to the target's world position
    /// instead, read when the outro starts at about 1 s.
    /// </summary>
    private void PlayAnimationAndTranslate(bool isW2eReward, bool forTicket)
    {
        blackOverlay.DOFade(0.75f, 0.25f).OnComplete(() =>
        {
            SoundController.data.RewardPowerup();
            rays.transform.DOScale(1f, 0.15f);
            powerUp.transform.DOScale(Vector3.one * 1.5f, 0.25f).OnComplete(() =>
            {
                powerupCountA.DOFade(1f, 0.25f).OnComplete(() => { powerupCountB.DOFade(0f, 0f); });
                powerupCountB.DOFade(1f, 0.2f);
                powerupCountA.GetComponent<RectTransform>().DOAnchorPosX(350f, 0.3f);
                powerupCountB.GetComponent<RectTransform>().DOAnchorPosX(350f, 0.2f);
                powerUp.transform.DOScale(Vector3.one, 0.15f);
            });
        });
        powerupCountA.DOFade(0f, 0.15f).OnComplete(() =>
        {
            rays.transform.DOScale(0f, 0.15f);
            Vector3 endPos = powerupCounterTransform.position;
            blackOverlay.DOFade(0f, 0.25f).SetDelay(0.15f);
            title.DOFade(0f, 0.15f);
            if (forTicket)
            {
                // Ticket path: from 0.2 s the icon shrinks to half over 0.5 s while moving to the
                // target for 0.5 s. From 0.7 s it scales to zero in 0.25 s. The popup resets and
                // the ticket screens are notified when that last tween starts, and one ticket is
                // rewarded when it completes.
                powerUp.transform.DOScale(new Vector3(0.5f, 0.5f, 1), 0.5f).SetDelay(0.2f);
                powerUp.transform.DOMove(endPos, 0.5f);
                powerUp.transform.DOScale(Vector3.zero, 0.25f).SetDelay(0.7f).OnComplete(() => { Economy.RewardTicket(1); }).OnStart(
                    () =>
                    {
                        ResetAnimation();
                        CheckHide();
                        WSLeaderboardScreen.RaiseOnTicketAnimationComplete();
                        WSGameIntroScreen.RaiseOnTicketAnimationComplete();
                        WSGameOverScreen.RaiseOnTicketAnimationComplete();
                    });
            }
            else
            {
                // Other rewards: the icon shrinks to zero and moves over 0.75 s, and all
                // notifications fire when the move completes.
                powerUp.transform.DOScale(Vector3.zero, 0.75f).SetDelay(0.2f);
                powerUp.transform.DOMove(endPos, 0.75f).OnComplete(() =>
                {
                    ResetAnimation();
                    CheckHide();
                    StoreV3FreeRewardCard.RaiseOnSuccessfullPowerupPurchase(powerupType);
                    StoreScreenV3Card.RaiseOnSuccessfullPowerupPurchase(powerupType);
                    SubscriptionPopup.RaiseOnDailyRewardSuccessfullyGrant();
                    LevelProgressionManager.ManagerData.BlockPowerupCountUpdate = false;
                    PowerupManager.RaiseOnPowerupCountUpdated();
                    // Only the isW2eReward flag adds the free reward card's animation-complete
                    // event.
                    if (isW2eReward)
                    {
                        StoreV3FreeRewardCard.RaiseOnPowerupAnimComplete(powerupType);
                    }
                });
            }
        }).SetDelay(1f);
    }

    #endregion

    #region CHECK FUNCTIONS

    /// <summary>
    /// Overridden with an empty body, so a back press reaching this popup has no effect while the
    /// animation runs.
    /// </summary>
    public override void HardwareBackButtonPressed(){}

    #endregion
}
