/*
 * Runs a first-time intro popup for the super swap and word radar powerups over the game screen.
 * OnEnable blocks input, collapses both cards and starts PlayAnimation, which unfolds them one
 * after the other and then enables the okay button. Hide fades the body, and in one experiment
 * branch it shrinks the cards to their mini positions and makes the powerup buttons tappable. It
 * then arms the overlay so that a press calls HideFTUE. HideFTUE and both Apply methods hand
 * control to PowerupManager, and destroying the popup runs OnDisable, which unpauses the game and
 * restores the camera and touch input.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;


public class PowerupIntro : MonoBehaviour
{
    public static PowerupIntro instance;

    public GameObject screen;
    public GameObject overlay;

    public GameObject panel;

    public GameObject superSwapCard;
    public GameObject superSwapCardDescription;
    public GameObject wordradarCard;
    public GameObject wordRadarCardDescription;
    public GameObject body;
    public GameObject ssMinicardpos;
    public GameObject wrMinicardpos;
    public GameObject superSwapEffect, wordRadarEffect;

    public Button superSwapPowerUp;
    public Button wordradarPowerUp;

    public Button okayButton;

    private void Awake()
    {
        // Sets the static handle, which other code reaches while this popup exists; Awake runs
        // once, so the listeners are not added twice.
        instance = this;
        screen = gameObject;
        superSwapPowerUp.onClick.AddListener(ApplySuperSwap);
        wordradarPowerUp.onClick.AddListener(ApplyWordRadar);
    }

    private void OnDisable()
    {
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
        GameController.data.ShowFirstTileContextualMessage();
        GameController.data.ignoreTouchLayer.SetActive(false);
        Destroy(gameObject);
    }

    private void OnEnable()
    {
        // Both powerup buttons stay locked until Hide moves the cards into place, so a tap during
        // the intro cannot start a powerup.
        superSwapPowerUp.interactable = false;
        wordradarPowerUp.interactable = false;
        okayButton.enabled = false;
        
        StartCoroutine(PlayAnimation());

        // These zero-duration tweens collapse the card widths and hide the descriptions at once,
        // so the cards can grow from nothing. This still runs before the coroutine's first tween
        // because the coroutine waits 0.5 s first.
        superSwapCard.GetComponent<RectTransform>().DOScaleX(0f, 0f);
        wordradarCard.GetComponent<RectTransform>().DOScaleX(0f, 0f);
        superSwapCardDescription.GetComponent<CanvasGroup>().DOFade(0f, 0f);
        wordRadarCardDescription.GetComponent<CanvasGroup>().DOFade(0f, 0f);

        AnimationManager.Style.AnimateSlideupPopup(panel.GetComponent<RectTransform>().transform, overlay.GetComponent<Image>(), null);

        // Blocks game touches while the popup is up; OnDisable and the Hide callback turn the
        // layer off again.
        GameController.data.ignoreTouchLayer.SetActive(true);

    }

    private IEnumerator PlayAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        // Cards widen to 1.125 over 0.25 s. The word radar card waits a further 0.5 s, so the okay
        // button is enabled about 1.25 s after OnEnable (0.5 wait + 0.5 delay + 0.25 duration).
        superSwapCard.GetComponent<RectTransform>().DOScaleX(1.125f, 0.25f).OnComplete(() => {
            superSwapCardDescription.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
            superSwapCardDescription.GetComponent<RectTransform>().transform.DOPunchScale(Vector3.one, 0.25f, 1, 1f);
        });
        wordradarCard.GetComponent<RectTransform>().DOScaleX(1.125f, 0.25f).OnComplete(() => {
            wordRadarCardDescription.GetComponent<RectTransform>().transform.DOPunchScale(Vector3.one, 0.25f, 1, 1f);
            wordRadarCardDescription.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
            okayButton.enabled = true;
        }).SetDelay(0.5f);
    }

    public void Hide()
    {
        panel.GetComponent<Image>().DOFade(0, 0.5f);
        body.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() => {
            body.SetActive(false);
            // The overlay must take raycasts for the pointer-down entry added next to fire once
            // the body is gone.
            overlay.GetComponent<Image>().raycastTarget = true;
            GameController.data.ignoreTouchLayer.SetActive(false);
            AddCustomEventToThePanel(overlay);
        });

        // Only this experiment value shrinks the cards to their mini slots and unlocks the powerup
        // buttons. With any other value the buttons stay non-interactable, and the popup is closed
        // by a press on the overlay.
        if (Experiments.Powerups == 2)
        {
            superSwapCard.GetComponent<RectTransform>().DOScale(new Vector3(0.4f, 0.4f, 0.4f), 0.5f);
            superSwapCard.GetComponent<RectTransform>().transform.DOMove(ssMinicardpos.GetComponent<RectTransform>().position, 0.5f);

            wordradarCard.GetComponent<RectTransform>().DOScale(new Vector3(0.4f, 0.4f, 0.4f), 0.5f);
            wordradarCard.GetComponent<RectTransform>().transform.DOMove(wrMinicardpos.GetComponent<RectTransform>().position, 0.5f).OnComplete (() => {
                superSwapEffect.gameObject.SetActive(true);
                superSwapPowerUp.interactable = true;
                wordradarPowerUp.interactable = true;
                wordRadarEffect.gameObject.SetActive(true);
                GameController.data.powerupManager.SetActive(true);
                // Marks the intro as still running so PowerupManager can tell taps from the intro
                // apart; HideFTUE clears the flag.
                PowerupManager.instance.powerupIntroInProgress = true;
            }).SetDelay(0.25f);
        }

        if (Util.CurScreen == GameController.ScreenName.GAME_SCREEN && GameController.data != null)
        {
            GameController.data.CheckAndShowChatSuggestionsPopupVar1(true);
        }
    }

    void AddCustomEventToThePanel(GameObject panel)
    {
        EventTrigger trigger = GetComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerDown;
        entry.callback.AddListener((data) => {
            OnPointerClickDelegate((PointerEventData)data);
        });
        // The overlay passed in must already carry an EventTrigger component, or this line throws.
        panel.GetComponent<EventTrigger>().triggers.Add(entry);
    }

    private void OnPointerClickDelegate(PointerEventData data)
    {
        HideFTUE();
    }

    public void ApplySuperSwap()
    {
        // Fades the popup out before the handoff, and locks the other button so only one powerup
        // is applied.
        GetComponent<CanvasGroup>().DOFade(0, 0.25f).OnComplete(() =>
        {
            HideFTUE();
            wordradarPowerUp.interactable = false;
            GameController.data.screenTouched = true;
            GameController.data.uiTouched = true;

            PowerupManager.instance.SuperSwapPowerupTapped();
        });
    }

    public void ApplyWordRadar()
    {
        GetComponent<CanvasGroup>().DOFade(0, 0.25f).OnComplete(() =>
        {
            HideFTUE();
            superSwapPowerUp.interactable = false;
            PowerupManager.instance.WordRadarPowerupTapped();                           
        });
    }

    public void HideFTUE()
    {
        // Does nothing while PowerupManager has no instance, so the popup then stays open.
        if (PowerupManager.instance != null)
        {
            PowerupManager.instance.ShowPowerupsFromIntro();
            PowerupManager.instance.powerupIntroInProgress = false;
            Destroy(gameObject);
        }
    }
}
