/*
 * Versus intro shown before a game against a bot, pairing the player's and the opponent's profile
 * images. Initialize takes the bot reference id as its first argument and fills both image panels
 * from profile data. IntroAnimation starts a coroutine that fades in the heading, moves both
 * images through a chain of points with a VS badge between them, then clears everything. When the
 * sequence ends it raises a game-action-complete event. The outro resets the rect to fill its
 * anchors, moves it to the front, and fades it out before calling back. The hardware back button
 * is ignored.
 */
using System.Collections;
using WellaLor;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;

public class D0FtueGameStartScreen : PopupScreen
{

    /// <summary>
    /// Most steps share this duration, which is why waiting on one tween of a group stands for the
    /// whole group.
    /// </summary>
    const float TWEEN_DURATION = 0.25f;

    #region Editor Gameobject References
    [Space, Header("GAMEOBJECT REFERENCES")]
    [SerializeField] GameObject userImageObj;
    [SerializeField] GameObject oppImageObj;
    [SerializeField] GameObject vsObj;

    [SerializeField] Image userPlayerImage;
    [SerializeField] Image oppPlayerImage;

    [SerializeField] TMP_Text userNameLetter;
    [SerializeField] TMP_Text oppNameLetter;

    [SerializeField] TMP_Text userName;
    [SerializeField] TMP_Text oppName;

    [SerializeField] WELREREN.WELRERENText letsPlay;
    [SerializeField] CanvasGroup gameRequestAccepted;
    #endregion

    #region Editor Animation Transform References
    [Space, Header("ANIMATION OBJECT POSITION REFERENCES")]
    [SerializeField] Transform userImgPointA;
    [SerializeField] Transform userImgPointB;
    [SerializeField] Transform userImgPointC;
    [SerializeField] Transform userImgPointD;
    [SerializeField] Transform userImgPointE;

    [SerializeField] Transform userNamePointA;
    [SerializeField] Transform userNamePointB;

    [SerializeField] Transform oppImgPointA;
    [SerializeField] Transform oppImgPointB;
    [SerializeField] Transform oppImgPointC;
    [SerializeField] Transform oppImgPointD;
    [SerializeField] Transform oppImgPointE;

    [SerializeField] Transform oppNamePointA;
    [SerializeField] Transform oppNamePointB;

    //Terminal VS Transforms
    [SerializeField] Transform vsPointA;
    [SerializeField] Transform vsPointB;
    [SerializeField] Transform vsPointC;
    [SerializeField] Transform vsPointD;

    #endregion

    string botRefId;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Only a string first argument triggers Init; a null or other type leaves both panels
        // untouched by this method, while base initialization still runs.
        if (parameters[0] is string)
        {
            Init(parameters[0] as string);
            Debug.Log("Will initialise the screen data");
        }
        return base.Initialize(parameters);
    }

    private void Init(string botRefid) {
        InitOppPanel(botRefid);
        InitPlayerPanel();
    }

    public override void IntroAnimation() {
        base.IntroAnimation();
        StartCoroutine(PlayAnimation());
    }

    void InitOppPanel(string botRefId)
    {
        ProfileData data = ProfileManager.GetProfileData(botRefId, false);
        // With no profile for the id, the opponent image keeps whatever it showed before.
        if (data != null)
        {
            oppImageObj.GetComponent<QuestPanelProfileImage>().Setup(data, false);
        }
    }

    void InitPlayerPanel()
    {
        ProfileData data = ProfileManager.GetProfileData(UserWrapper.SyncId, false);
        if (data != null)
        {
            userImageObj.GetComponent<QuestPanelProfileImage>().Setup(data, false);
        }
    }

    /// <summary>
    /// Each step starts several tweens but keeps only the last in t. Waiting on it works because
    /// tweens in a step share a duration. From start to the event the waits add up to 0.25 × 4 +
    /// 0.5 + 0.1 + 2 + 0.25 = 3.85 seconds.
    /// </summary>
    IEnumerator PlayAnimation()
    {
        vsObj.SetActive(false);
        // A zero duration sets the alpha at once, so heading and names start hidden.
        letsPlay.DOFade(0, 0);
        userName.DOFade(0, 0);
        oppName.DOFade(0, 0);

        Tween t = letsPlay.DOFade(1, TWEEN_DURATION);
        yield return t.WaitForCompletion();

        t = userImageObj.transform.DOScale(new Vector3(0.6f, 0.7f, 1f), TWEEN_DURATION);
        t = oppImageObj.transform.DOScale(new Vector3(0.6f, 0.7f, 1f), TWEEN_DURATION);
        t = userImageObj.transform.DOLocalMove(userImgPointB.localPosition, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointB.localPosition, TWEEN_DURATION);
        yield return t.WaitForCompletion();

        // The badge is placed at point A before it is enabled, so it never appears at an old
        // position, and moving it to last sibling draws it above both images.
        vsObj.transform.localPosition = vsPointA.localPosition;
        vsObj.SetActive(true);
        vsObj.transform.SetAsLastSibling();

        t = userImageObj.transform.DOScale(Constants.VECTOR3_ONE, TWEEN_DURATION);
        t = oppImageObj.transform.DOScale(Constants.VECTOR3_ONE, TWEEN_DURATION);
        t = userImageObj.transform.DOLocalMove(userImgPointC.localPosition, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointC.localPosition, TWEEN_DURATION);
        t = vsObj.transform.DOLocalMove(vsPointB.localPosition, TWEEN_DURATION);
        t = vsObj.transform.DOScale(Constants.VECTOR3_ONE, TWEEN_DURATION);
        yield return t.WaitForCompletion();

        t = userImageObj.transform.DOLocalMove(userImgPointD.localPosition, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointD.localPosition, TWEEN_DURATION);

        t = vsObj.transform.DOLocalMove(vsPointC.localPosition, TWEEN_DURATION);

        // Zero-duration moves snap the names to point A before their fade-in begins.
        t = userName.transform.DOLocalMove(userNamePointA.localPosition, 0);
        t = userName.DOFade(1, TWEEN_DURATION);
        t = oppName.transform.DOLocalMove(oppNamePointA.localPosition, 0);
        t = oppName.DOFade(1, TWEEN_DURATION);

        // This waits on the opponent name fade, which ends with the image and badge moves of the
        // same duration.
        yield return t.WaitForCompletion();

        yield return new WaitForSeconds(0.5f);
        // After a half-second hold, images and badge return to points C and B in 0.1 seconds.
        t = userImageObj.transform.DOLocalMove(userImgPointC.localPosition, 0.1f);
        t = oppImageObj.transform.DOLocalMove(oppImgPointC.localPosition, 0.1f);
        t = vsObj.transform.DOLocalMove(vsPointB.localPosition, 0.1f);
        yield return t.WaitForCompletion();

        yield return new WaitForSeconds(2f);
        //Message disappear animation

        t = vsObj.transform.DOLocalMove(vsPointD.localPosition, TWEEN_DURATION);
        // The badge needs a CanvasGroup on the same object for this fade.
        t = vsObj.GetComponent<CanvasGroup>().DOFade(0, TWEEN_DURATION);
        t = userImageObj.transform.DOLocalMove(userImgPointE.localPosition, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointE.localPosition, TWEEN_DURATION);
        // Both images shrink uniformly while moving to point E.
        t = userImageObj.transform.DOScale(new Vector3(0.546875f, 0.546875f, 1f), TWEEN_DURATION);
        t = oppImageObj.transform.DOScale(new Vector3(0.546875f, 0.546875f, 1f), TWEEN_DURATION);
        t = userName.transform.DOLocalMove(userNamePointB.localPosition, TWEEN_DURATION);
        t = userName.DOFade(0, TWEEN_DURATION);
        t = oppName.transform.DOLocalMove(oppNamePointB.localPosition, TWEEN_DURATION);
        t = oppName.DOFade(0, TWEEN_DURATION);
        t = letsPlay.DOFade(0, TWEEN_DURATION);
        // The accepted notice fades out with everything else, although this coroutine never fades
        // it in.
        t = gameRequestAccepted.DOFade(0, TWEEN_DURATION);
        yield return t.WaitForCompletion();
        // Raised only after the final fade, so listeners run once the screen is cleared.
        GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);

    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        StartCoroutine(PlayOutroAnimation(outroCallback));
    }

    private IEnumerator PlayOutroAnimation(System.Action outroCallback)
    {
        // Waiting to the end of the frame delays the layout reset until after the current frame's
        // updates.
        yield return new WaitForEndOfFrame();
        // Zero offsets make the rect's edges meet its anchors, so the screen fills its anchored
        // area before fading.
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().localScale = Vector3.one;

        // Moving to last sibling draws this screen above its siblings during the fade.
        this.gameObject.transform.SetAsLastSibling();


        // The null-conditional call lets callers pass no callback.
        Tween t = GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(
                            () =>
                            {
                                outroCallback?.Invoke();
                            }
                        );
    }

    /// <summary>
    /// Left empty so the hardware back button does nothing while the intro plays.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }

    bool isMotdGame = false;
}
