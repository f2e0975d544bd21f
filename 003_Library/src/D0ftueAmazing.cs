/*
 * A first-time-user popup celebrates a step with a scaling "amazing" graphic, particles and fading
 * rays, and it has three layouts chosen by the flag passed to Initialize. PostShow hides the bot
 * dialogue and button, applies the layout for the flag, then starts the PlayAnimation coroutine.
 * "amazing" shows a bot profile with the graphic high on screen. "AmazingNoBotText" fades in a
 * continue prompt. Any other flag swaps in the "Awesome" sprite. The OnButtonPressed action
 * completes only when GotItButton is pressed.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Collections;
using UnityEngine;

public class D0ftueAmazing : PopupScreen
{
    [SerializeField] public GameObject _profileImage = null;
    [SerializeField] public GameObject dialogueBox = null;
    [SerializeField] public GameObject continueText = null;
    [SerializeField] public GameObject botName = null;
    [SerializeField] public GameObject whiteRays = null;
    [SerializeField] public GameObject amazing = null;
    [SerializeField] public GameObject particleSystem;

    [SerializeField] private QuestPanelProfileImage profileImage = null;
    [SerializeField] private CanvasGroup screen = null;
    [SerializeField] private GameObject Button = null;
    private string flag;
    private string botRefid;
    private const string AMAZING_FLAG = "amazing";
    private const string AMAZING_FLAG_3 = "AmazingNoBotText";

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be a string flag. parameters[1] is read only for the "amazing" flag,
        // so other flags may be passed alone.
        flag = (string)parameters[0];
        if (flag == AMAZING_FLAG) {
            botRefid = (string)parameters[1];
        }
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        screen.DOFade(1.0f, 0.5f);
    }

    public override void PostShow()
    {
        dialogueBox.SetActive(false);
        _profileImage.SetActive(false);
        botName.SetActive(false);
        Button.SetActive(false);

        // Layout methods run here, before the coroutine starts, so their positions are already in
        // place when the animation begins.
        if (flag == AMAZING_FLAG) {
            ProfileData data = ProfileManager.GetProfileData(botRefid, false);
            if (data != null) {
                profileImage.Setup(data, false, "", false);
            }
        } else if (flag == AMAZING_FLAG_3) {
            D0ftueLastAmazing();
        } else {
            PopupScreenChange();
        }
        StartCoroutine(PlayAnimation(flag));
    }

    /// <summary>
    /// The sequence is a 0.15 s pause, then a scale punch (1.5 over 0.3 s, settling to 1.2 over 0.2
    /// s), particles at 0.3 s, and rays fading in at 0.45 s. The bot dialogue and button come only
    /// in the "amazing" layout.
    /// </summary>
    private IEnumerator PlayAnimation(string flag)
    {
        RectTransform amazinRect = amazing.GetComponent<RectTransform>();
        if (flag == AMAZING_FLAG) {
            // The "amazing" layout lifts the graphic to y 500 to leave room below for the bot
            // dialogue. The other layouts set their positions in PostShow.
            amazinRect.anchoredPosition = new Vector3(0, 500, 0);
        }
        yield return new WaitForSeconds(0.15f);
        amazinRect.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 0.3f).OnComplete(() => {
            amazinRect.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f).OnComplete(() => {
                // The continue prompt fades in only after both scale tweens finish, and only in
                // the no-bot layout.
                if (flag == AMAZING_FLAG_3) {
                    continueText.GetComponent<CanvasGroup>().DOFade(1.0f, 0.25f);
                }
            });
        });
        yield return new WaitForSeconds(0.15f);
        particleSystem.SetActive(true);
        yield return new WaitForSeconds(0.15f);
        whiteRays.GetComponent<CanvasGroup>().DOFade(1.0f, 0.25f);

        if (flag == AMAZING_FLAG) {
            // Rays are resized and moved with the particles to y 500 so they stay centred on the
            // raised graphic.
            whiteRays.GetComponent<RectTransform>().sizeDelta = new Vector2(924, 872);
            whiteRays.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 500, 0);
            particleSystem.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 500, 0);
            yield return new WaitForSeconds(0.25f);
            dialogueBox.SetActive(true);
            _profileImage.SetActive(true);
            botName.SetActive(true);
            // The button is held back for 3 s after the dialogue appears.
            yield return new WaitForSeconds(3);
            Button.SetActive(true);
        }
    }

    /// <summary>
    /// This is the fallback layout. It moves everything to about y 120, hides the continue text,
    /// loads the "Awesome" sprite from the popup asset bundle, and records the step_4 view.
    /// </summary>
    public void PopupScreenChange()
    {
        Button.SetActive(false);
        continueText.SetActive(false);
        whiteRays.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 120, 0);
        amazing.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 125, 0);
        particleSystem.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 120, 0);
        amazing.GetComponent<WELRERENImage>().sprite = (Sprite)WarsAssetLoader.LoadAsset(amazing.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Awesome", "popupassetbundle");
        Track.TrackCounter("d0_ftue", "step_4", "view", "", "", "", "", "", "");
    }

    /// <summary>
    /// This is the no-bot layout. It places the continue text at y 40, under the graphic at y 150,
    /// and keeps it visible so PlayAnimation can fade it in.
    /// </summary>
    public void D0ftueLastAmazing()
    {
        Button.SetActive(false);
        whiteRays.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 120, 0);
        amazing.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 150, 0);
        particleSystem.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 120, 0);
        continueText.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 40, 0);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // The callback can come from completion or from the tween being killed early, and the flag
        // makes sure outroCallback runs once either way.
        bool outroDone = false;
        screen.DOFade(0, 0.25f).OnComplete(() => {
            if (!outroDone) { outroDone = true; outroCallback(); }
        }).OnKill(() => {
            if (!outroDone) { outroDone = true; outroCallback(); }
        });
    }

    /// <summary>
    /// Raising OnButtonPressed completes the waiting game action so the sequence can move on. It
    /// also records step_5.
    /// </summary>
    public void GotItButton()
    {
        SoundController.data.playTap();
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
        Track.TrackCounter("d0_ftue", "step_5", "got_it", "", "", "", "", "", "");
    }

    /// <summary>
    /// Left empty so the hardware back button cannot dismiss this step.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }
}
