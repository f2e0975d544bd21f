/*
 * Plays one of three owl animations chosen by the first Initialize argument: an owl flying from
 * its HUD anchor to a target, a caught owl that zooms to centre and gets a tick, or a missed owl
 * that zooms and fades. Each path first zeroes the alpha of the other two owl groups, then chains
 * DOTween callbacks that end in CheckHide. The flying path also spawns an owl on the game board
 * shortly after landing. When its bot flag is set, it marks a bot move as in progress, and on
 * disable it clears that mark and opens SoloPlayAnimationPopup. Both the catch and miss paths call
 * DestroyOwl and start from the game data's owlFLying position.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;
using System;

public class OwlAnimation : WellaLor.PopupScreen
{
    public enum PopupType
    {
        OWL_CATCH,
        OWL_MISS,
        OWL_FLYING,
    }

    /// <summary>
    /// isUserTurn selects the blue or pink sprites and the user or opponent HUD anchor;
    /// targetPosition is where the flight ends.
    /// </summary>
    bool isUserTurn = true;
    /// <summary>
    /// Copied into BotMoveInProgress when the flight starts and checked again in OnDisable to hand
    /// off to the bot animation popup.
    /// </summary>
    bool showSoloBotAnim = false;
    Vector3 targetPosition = Vector3.one;

    #region GAMEOBJECT REFERENCES

    [Space]
    [Header("OWL FLYING REFERENCES")]
    [SerializeField] Transform owl;
    [SerializeField] WELRERENImage body;
    [SerializeField] WELRERENImage wingL;
    [SerializeField] WELRERENImage wingR;
    [SerializeField] WELRERENImage eyeBaseL;
    [SerializeField] WELRERENImage eyeBaseR;

    [Space]
    [Header("OWL CATCH REFERENCES")]
    [SerializeField] Transform owlCatched;
    [SerializeField] WELRERENImage toggle;
    [SerializeField] WELRERENImage toggleTick;

    [Space]
    [Header("OWL MISS REFERENCES")]
    [SerializeField] Transform owlMissed;

    /// <summary>
    /// SetOwlAssets loads these sprite names from "popupassetbundle", using the USER_ set on the
    /// user's turn and the OPP_ set otherwise; both eyes share one name.
    /// </summary>
    string USER_OWL_BODY = "blue_owl_body";
    string USER_OWL_WING_L = "blue_owl_wing_l";
    string USER_OWL_WING_R = "blue_owl_wing_r";
    string USER_OWL_EYE = "blue_owl_eye_base";

    string OPP_OWL_BODY = "pink_owl_body";
    string OPP_OWL_WING_L = "pink_owl_wing_l";
    string OPP_OWL_WING_R = "pink_owl_wing_r";
    string OPP_OWL_EYE = "pink_owl_eye_base";

    #endregion

    #region FIELDS & PROPERTIES

    /// <summary>
    /// Keeps its default of OWL_CATCH, the first enum member, when Initialize gets no arguments.
    /// </summary>
    private PopupType type;

    public static Action DoOnClose;

    private static void RaiseDoOnClose()
    {
        DoOnClose?.Invoke();
    }
    #endregion

    #region EVENT FUNCTIONS

    /// <summary>
    /// Argument layout: [0] PopupType, then for OWL_FLYING only [1] bool user turn, [2] Vector3
    /// target and [3] bool bot animation. Missing trailing arguments leave the fields at true,
    /// Vector3.one and false. Each value is unboxed directly, so it must be exactly that type or
    /// the cast throws.
    /// </summary>
    public override WellaLor.BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length != 0)
        {
            type = (PopupType)parameters[0];
        }

        if (type == PopupType.OWL_FLYING)
        {
            if (parameters.Length > 1)
            {
                isUserTurn = (bool)(parameters[1]);
            }
            if (parameters.Length > 2)
            {
                targetPosition = (Vector3)(parameters[2]);
            }

            if(parameters.Length > 3)
            {
                showSoloBotAnim = (bool)parameters[3];
            }
            
            PlayOwlFlyingAnim();
        }
        else if (type == PopupType.OWL_CATCH)
        {
            PlayOwlCatchedAnim();
        }
        else
        {
            PlayOwlMissedAnim();
        }

        // The chosen animation is started before base.Initialize returns.
        return base.Initialize(parameters);
    }

    #endregion

    #region HELPER METHODS

    private void PlayOwlFlyingAnim()
    {
        owlMissed.GetComponent<CanvasGroup>().alpha = 0;
        owlCatched.GetComponent<CanvasGroup>().alpha = 0;
        // Set before the flight starts so OnDisable sees the same flag value when the popup
        // closes.
        GameController.data.BotMoveInProgress = showSoloBotAnim;

        SetOwlAssets();
        // The owl takes off from the HUD owl belonging to whoever's turn it is.
        owl.position = isUserTurn ? GameBoardTopHUD.instance.UserOwl.position : GameBoardTopHUD.instance.OppOwl.position;
        owl.GetComponent<CanvasGroup>().alpha = 1;
        owl.DOScale(1.2f, 0.5f);
        wingL.GetComponent<DOTweenAnimation>().DOPlay();
        wingR.GetComponent<DOTweenAnimation>().DOPlay();

        // On landing, the board owl appears after 0.25 s while the owl shrinks to 0.9 over 0.5 s.
        // The wings then stop and the owl fades for 0.25 s before hiding, about 0.75 s after
        // landing.
        owl.DOMove(targetPosition, GetOwlFlyingDuration()).OnComplete(() =>
        {
            // Invoke looks the method up by its string name, so renaming DisplayOwlInTheBoardSlot
            // breaks this without a compile error.
            Invoke("DisplayOwlInTheBoardSlot", 0.25f);
            owl.DOScale(0.9f, 0.5f).OnComplete(() =>
            {
                wingL.GetComponent<DOTweenAnimation>().DOKill();
                wingR.GetComponent<DOTweenAnimation>().DOKill();
                owl.GetComponent<CanvasGroup>().DOFade(0, 0.25f).OnComplete(() =>
                {
                    CheckHide();
                });
            });
        });
    }

    private void PlayOwlCatchedAnim()
    {
        owl.GetComponent<CanvasGroup>().alpha = 0;
        owlMissed.GetComponent<CanvasGroup>().alpha = 0;
        GameController.data.DestroyOwl(false);

        owlCatched.transform.position = GameController.data.owlFLying.position;
        // Steps run one after another: fade in 0.25 s, move to world origin and scale to 3x over
        // 0.5 s, toggle fade 0.25 s, tick fill 0.5 s, fade out 0.25 s. The whole sequence takes
        // about 1.75 s.
        owlCatched.GetComponent<CanvasGroup>().DOFade(1, 0.25f).OnComplete(() =>
        {
            owlCatched.DOMove(Vector3.zero, 0.5f);
            owlCatched.DOScale(Vector3.one * 3, 0.5f).OnComplete(() =>
            {
                toggle.DOFade(1, 0.25f).OnComplete(() =>
                {
                    toggleTick.DOFillAmount(1, 0.5f).OnComplete(() =>
                    {
                        owlCatched.GetComponent<CanvasGroup>().DOFade(0, 0.25f).OnComplete(() =>
                        {
                            CheckHide();
                        });
                    });
                });
            });
        });
    }

    private void PlayOwlMissedAnim()
    {
        owl.GetComponent<CanvasGroup>().alpha = 0;
        owlCatched.GetComponent<CanvasGroup>().alpha = 0;
        owlMissed.transform.position = GameController.data.owlFLying.position;
        owlMissed.GetComponent<CanvasGroup>().alpha = 1;
        GameController.data.DestroyOwl(false);

        // Move and scale run together for 1 s toward world origin at 4x, followed by a 0.5 s fade
        // before hiding.
        owlMissed.DOMove(Vector3.zero, 1);
        owlMissed.DOScale(Vector3.one * 4, 1).OnComplete(() =>
        {
            owlMissed.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
            {
                CheckHide();
            });
        });
    }

    void DisplayOwlInTheBoardSlot()
    {
        // The turn flag decides whose owl is placed; the 4 is passed through as given.
        GameController.data.InstantiateOwlOnGameboard(isUserTurn, 4);
    }

    void SetOwlAssets()
    {
        if (isUserTurn)
        {
            body.sprite = WarsAssetLoader.LoadAsset(body.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_BODY, "popupassetbundle") as Sprite;
            wingL.sprite = WarsAssetLoader.LoadAsset(wingL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_WING_L, "popupassetbundle") as Sprite;
            wingR.sprite = WarsAssetLoader.LoadAsset(wingR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_WING_R, "popupassetbundle") as Sprite;
            eyeBaseL.sprite = WarsAssetLoader.LoadAsset(eyeBaseL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_EYE, "popupassetbundle") as Sprite;
            eyeBaseR.sprite = WarsAssetLoader.LoadAsset(eyeBaseR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_EYE, "popupassetbundle") as Sprite;
        }
        else
        {
            body.sprite = WarsAssetLoader.LoadAsset(body.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_BODY, "popupassetbundle") as Sprite;
            wingL.sprite = WarsAssetLoader.LoadAsset(wingL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_WING_L, "popupassetbundle") as Sprite;
            wingR.sprite = WarsAssetLoader.LoadAsset(wingR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_WING_R, "popupassetbundle") as Sprite;
            eyeBaseL.sprite = WarsAssetLoader.LoadAsset(eyeBaseL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_EYE, "popupassetbundle") as Sprite;
            eyeBaseR.sprite = WarsAssetLoader.LoadAsset(eyeBaseR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_EYE, "popupassetbundle") as Sprite;
        }
    }

    /// <summary>
    /// The flight is longer for far positions: an OwlPosition of 40 flies in 0.5 s, and 41 flies in
    /// 0.8 s.
    /// </summary>
    private float GetOwlFlyingDuration()
    {
        return SoloPlayManager.ManagerData.OwlPosition <= 40 ? 0.5f : 0.8f;
    }

    /// <summary>
    /// When the bot flag was passed in, closing this popup clears the bot-move mark and opens the
    /// solo-play bot animation next.
    /// </summary>
    private void OnDisable()
    {
        if(showSoloBotAnim)
        {
            GameController.data.BotMoveInProgress = false;
            PSScreenManager.ShowPopup<SoloPlayAnimationPopup>();
        }
    }

    /// <summary>
    /// Left empty so the hardware back button cannot interrupt the owl animation.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    #endregion
}
