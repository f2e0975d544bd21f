/*
 * Runs the versus intro shown when a multiplayer game starts. Initialize passes the game to Init,
 * which fills the user and opponent panels with names and avatars and notes whether this is a
 * match of the day. IntroAnimation then starts a coroutine that moves, scales and fades the two
 * avatars, the versus badge, the names and the optional match of the day panel through fixed
 * waypoint transforms. At the end it opens the tile rack chooser unless a free premium rack perk
 * is active for this game. OutroAnimation lifts the screen onto the animation canvas, fades it out
 * and then reports back through a callback.
 */
using System.Collections;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the modified vs screen for game start. Animation sits on the gameobject.
/// </summary>
public class GameStartScreenV2 : TweenedScreen
{
    /// <summary>
    /// Length in seconds of most tween steps. The tweens inside one step all use it, so waiting on
    /// any one of them waits for the whole step.
    /// </summary>
    private const float TWEEN_DURATION = 0.25f;

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] private GameObject userImageObj,oppImageObj,vsObj;

    [SerializeField] private Image userPlayerImage,oppPlayerImage;

    [SerializeField] private TMP_Text userNameLetter,oppNameLetter,userName,oppName;

    [SerializeField] private GameObject chooseTileRackObj, chooseTileRackObjV3;

    [Space]
    [Header("ANIMATION OBJECT POSITION REFERENCES")]
    [SerializeField] private Transform userImgPointA,userImgPointB,userImgPointC,userImgPointD,userImgPointE;

    [SerializeField] private Transform userNamePointA, userNamePointB;

    [SerializeField] private Transform oppImgPointA,oppImgPointB,oppImgPointC,oppImgPointD,oppImgPointE;

    [SerializeField] private Transform oppNamePointA, oppNamePointB;

    /// <summary>
    /// Badge waypoints: the badge appears at A, moves to B, then C, returns to B and leaves towards
    /// D.
    /// </summary>
    [SerializeField] private Transform vsPointA,vsPointB,vsPointC,vsPointD;

    [SerializeField] private Transform motdPanel;


    /// <summary>
    /// Set in Init for match of the day games; it makes the intro coroutine slide and fade the
    /// motdPanel in and out.
    /// </summary>
    private bool isMotdGame = false;
    private MultiPlayerGame _mpGame;

    /// <summary>
    /// Initialise the screen object.
    /// </summary>
    /// <param name="parameters"></param>
    /// <returns></returns>
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Precondition: parameters must hold at least one element, since index 0 is read without a
        // length check. A first argument that is not a MultiPlayerGame skips Init, but
        // base.Initialize still runs.
        if(parameters[0] is MultiPlayerGame)
        {
            Init(parameters[0] as MultiPlayerGame);
            Debug.Log("Will initialise the screen data");
        }
        return base.Initialize(parameters);
    }



    /// <summary>
    /// Initialise the players for this game.
    /// </summary>
    /// <param name="mpGame"></param>
    private void Init(MultiPlayerGame mpGame)
    {
        // Set here and cleared only in the outro's fade completion callback, so it stays true
        // through both the intro and the outro.
        GameStartScreen.gameStartAnimInProgress = true;
        InitUserPanel();
        InitOppPanel(mpGame);

        // Reads _mpGame, which InitOppPanel has just assigned, so this check must stay after that
        // call.
        if (_mpGame.MatchOfTheDay)
        {
            isMotdGame = true;
        }
    }


    /// <summary>
    /// calls the modified tween animation from the custom tween class, on top of which tween animation to run inside the screen.
    /// </summary>
    public override void IntroAnimation()
    {
        base.IntroAnimation();
        // The base intro runs first; the coroutine then animates the inner elements on top of it.
        StartCoroutine(PlayAnimation());

    }



    /// <summary>
    /// Init user panel
    /// </summary>
    private void InitUserPanel()
    {
        userName.text = Util.getFirstName(Game.Name, true);
        LoadImage.instance.LoadLocalImage(userPlayerImage, userNameLetter, UserWrapper.SyncId, UserWrapper.FbId, Game.Name, "", null, true, 0, null, 0, true);

    }

    /// <summary>
    /// init opp panel
    /// </summary>
    /// <param name="mpGame"></param>
    private void InitOppPanel(MultiPlayerGame mpGame)
    {
        // Stored here for Init's match of the day check, the rack chooser and the perk lookup at
        // the end of the intro.
        _mpGame = mpGame;
        string oppSyncId = mpGame.GetOpponentRefId();
        string oppName = string.Empty;
        string oppFbId = string.Empty;
        // Fetched before the existence check so its picture id can be read below; pd may be null.
        ProfileData pd = ProfileManager.GetProfileData(oppSyncId, false);

        // Without a stored profile, the name comes from the game and oppFbId stays empty.
        if (!ProfileManager.CheckIfProfileExists(oppSyncId))
        {
            oppName = Util.getFirstName(mpGame.GetOpponentName(), true);
        }
        else
        {
            oppName = Util.getFirstName(pd.Name, true);
            oppFbId = pd.FbId;
        }

        this.oppName.text = oppName;

        // -1 is passed when there is no profile data.
        int profilePicId = pd != null ? pd.ProfilePicId : -1;
        LoadImage.instance.LoadLocalImage(oppPlayerImage, oppNameLetter, oppSyncId, oppFbId, oppName, "", null, true, 0, null, profilePicId, true);
    }


    /// <summary>
    /// internal animation for the gamestart screen
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayAnimation()
    {
        vsObj.SetActive(false);


        // Step 1: both avatars shrink to 0.6 by 0.7 while moving to point B. Only the last tween
        // assigned to t is awaited; the others share its duration, so they finish together.
        Tween t = userImageObj.transform.DOScale(new Vector3(0.6f, 0.7f, 1), TWEEN_DURATION);
        t = oppImageObj.transform.DOScale(new Vector3(0.6f, 0.7f, 1), TWEEN_DURATION);

        t = userImageObj.transform.DOLocalMove(userImgPointB.localPosition, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointB.localPosition, TWEEN_DURATION);
        yield return t.WaitForCompletion();


        // Step 2: the badge appears at point A and is made the last sibling so it draws above the
        // avatars. The avatars grow back to full scale while moving to C.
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

        // Step 3: the avatars go to D and the badge to C, while the names slide to point A and
        // fade in.
        t = userImageObj.transform.DOLocalMove(userImgPointD.localPosition, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointD.localPosition, TWEEN_DURATION);
        t = vsObj.transform.DOLocalMove(vsPointC.localPosition, TWEEN_DURATION);

        t = userName.transform.DOLocalMove(userNamePointA.localPosition, TWEEN_DURATION);
        t = userName.DOFade(1, TWEEN_DURATION);
        t = oppName.transform.DOLocalMove(oppNamePointA.localPosition, TWEEN_DURATION);
        t = oppName.DOFade(1, TWEEN_DURATION);

        if (isMotdGame)
        {
            // Moves the panel 100 units above its current world position. When present, this is
            // the tween awaited in step 3, and it has the same duration as the others.
            t = motdPanel.transform.DOMoveY(motdPanel.position.y + 100f, TWEEN_DURATION);
            motdPanel.GetComponent<CanvasGroup>().DOFade(1, TWEEN_DURATION);
        }

        yield return t.WaitForCompletion();

        // Step 4: a short 0.1 second snap back to C and B. The match of the day fade-out is
        // delayed 0.5 seconds and not awaited, so it overlaps the 0.5 second pause below.
        t = userImageObj.transform.DOLocalMove(userImgPointC.localPosition, 0.1f);
        t = oppImageObj.transform.DOLocalMove(oppImgPointC.localPosition, 0.1f);
        t = vsObj.transform.DOLocalMove(vsPointB.localPosition, 0.1f);
        if (isMotdGame)
        {
            motdPanel.GetComponent<CanvasGroup>().DOFade(0, TWEEN_DURATION).SetDelay(0.5f);
        }
        yield return t.WaitForCompletion();

        yield return new WaitForSeconds(0.5f);

        // Step 5: every element moves to its exit point and fades to zero at the same time.
        t = vsObj.transform.DOLocalMove(vsPointD.localPosition, TWEEN_DURATION);
        t = vsObj.GetComponent<CanvasGroup>().DOFade(0, TWEEN_DURATION);

        t = userImageObj.transform.DOLocalMove(userImgPointE.localPosition, TWEEN_DURATION);
        t = userImageObj.GetComponent<CanvasGroup>().DOFade(0, TWEEN_DURATION);
        t = oppImageObj.transform.DOLocalMove(oppImgPointE.localPosition, TWEEN_DURATION);
        t = oppImageObj.GetComponent<CanvasGroup>().DOFade(0, TWEEN_DURATION);

        t = userName.transform.DOLocalMove(userNamePointB.localPosition, TWEEN_DURATION);
        t = userName.DOFade(0, TWEEN_DURATION);
        t = oppName.transform.DOLocalMove(oppNamePointB.localPosition, TWEEN_DURATION);
        t = oppName.DOFade(0, TWEEN_DURATION);
        yield return t.WaitForCompletion();


        // If the free premium tile rack perk covers this game, the chooser is skipped and the
        // intro ends here.
        if (LevelProgressionManager.IsFeatureOn && LevelProgressionManager.ManagerData.FreePremiumTileRackPerkActivatedGameIds.Contains(_mpGame.GameId))
        {
            yield break;
        }
        ShowChooseTileRack();
    }

    private void ShowChooseTileRack()
    {
        chooseTileRackObj.SetActive(true);
        // The chooser receives the same game that was passed to Initialize.
        chooseTileRackObj.GetComponent<ChooseTileRackScreen>().Init(_mpGame);
    }


    /// <summary>
    /// outro animation for the gamestart screen
    /// </summary>
    /// <param name="outroCallback"></param>
    public override void OutroAnimation(System.Action outroCallback)
    {
        StartCoroutine(PlayOutroAnimation(outroCallback));
    }


    /// <summary>
    /// Outro animation for the screen
    /// </summary>
    /// <param name="outroCallback"></param>
    /// <returns></returns>
    private IEnumerator PlayOutroAnimation(System.Action outroCallback)
    {
        // Waits for the end of the frame plus half a second before reparenting, so the screen
        // leaves after a short pause.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.5f);

        // Moved to the animation canvas so it can fade above other screens. Zero offsets stretch
        // it to fill that parent, and making it the last sibling draws it on top.
        gameObject.transform.SetParent(GameController.data.AnimationCanvas.transform);

        gameObject.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        gameObject.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        gameObject.transform.SetAsLastSibling();


        // The caller's callback runs only after the 0.5 second fade ends; the start animation flag
        // is cleared after it.
        Tween t = gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
        {
            outroCallback?.Invoke();

            GameStartScreen.GameStartAnimInProgress = false;
        });
    }

    /// <summary>
    /// dont close the screen manually
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }
}
