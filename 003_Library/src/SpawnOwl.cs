/*
 * Dresses an owl built from sprite parts in either the user's blue art or the opponent's pink art.
 * For the user, it also runs an idle loop of blinks and wing flaps. SetOwlAssets cancels any
 * running idle loop, swaps in sprites loaded from popupassetbundle and tints the blink overlays
 * fully transparent. On the user's turn, PlayIdleStateAnim waits the given delay and then repeats
 * PlayEyeBlinkAnimation. That method is a chain of DOTween fades and eye moves that ends by
 * playing each wing's DOTweenAnimation.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class SpawnOwl : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer body;
    [SerializeField]
    private SpriteRenderer wingL;
    [SerializeField]
    private SpriteRenderer wingR;
    [SerializeField]
    private SpriteRenderer eyeBaseL;
    [SerializeField]
    private SpriteRenderer eyeBaseR;
    [SerializeField]
    private SpriteRenderer blinkL;
    [SerializeField]
    private SpriteRenderer blinkR;
    /// <summary>
    /// Sprite names inside popupassetbundle. The user and opponent sets differ only in their blue_
    /// or pink_ prefix.
    /// </summary>
    private string USER_OWL_BODY = "blue_owl_body";
    private string USER_OWL_WING_L = "blue_owl_wing_l";
    private string USER_OWL_WING_R = "blue_owl_wing_r";
    private string USER_OWL_EYE = "blue_owl_eye_base";
    private string OPP_OWL_BODY = "pink_owl_body";
    private string OPP_OWL_WING_L = "pink_owl_wing_l";
    private string OPP_OWL_WING_R = "pink_owl_wing_r";
    private string OPP_OWL_EYE = "pink_owl_eye_base";

    public void SetOwlAssets(bool isUserTurn, float delay = 2)
    {
        // Both stops are needed: the coroutine may still be waiting out its delay, and the
        // repeating invoke may already be running.
        StopAllCoroutines();
        CancelInvoke("PlayEyeBlinkAnimation");
        if (isUserTurn)
        {
            body.sprite = (Sprite)WarsAssetLoader.LoadAsset(body.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_BODY, "popupassetbundle");
            wingL.sprite = (Sprite)WarsAssetLoader.LoadAsset(wingL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_WING_L, "popupassetbundle");
            wingR.sprite = (Sprite)WarsAssetLoader.LoadAsset(wingR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_WING_R, "popupassetbundle");
            eyeBaseL.sprite = (Sprite)WarsAssetLoader.LoadAsset(eyeBaseL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_EYE, "popupassetbundle");
            eyeBaseR.sprite = (Sprite)WarsAssetLoader.LoadAsset(eyeBaseR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, USER_OWL_EYE, "popupassetbundle");
            // Alpha 0 keeps the blink overlays hidden until a blink fades them in; the RGB part is
            // the tint they then show.
            blinkL.color = new Color32(101, 175, 255, 0);
            blinkR.color = new Color32(101, 175, 255, 0);
            StartCoroutine(PlayIdleStateAnim(delay));
        }
        else
        {
            // This branch starts no idle loop, so after the stops above the opponent's owl stays
            // still.
            body.sprite = (Sprite)WarsAssetLoader.LoadAsset(body.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_BODY, "popupassetbundle");
            wingL.sprite = (Sprite)WarsAssetLoader.LoadAsset(wingL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_WING_L, "popupassetbundle");
            wingR.sprite = (Sprite)WarsAssetLoader.LoadAsset(wingR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_WING_R, "popupassetbundle");
            eyeBaseL.sprite = (Sprite)WarsAssetLoader.LoadAsset(eyeBaseL.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_EYE, "popupassetbundle");
            eyeBaseR.sprite = (Sprite)WarsAssetLoader.LoadAsset(eyeBaseR.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, OPP_OWL_EYE, "popupassetbundle");
            blinkL.color = new Color32(255, 143, 184, 0);
            blinkR.color = new Color32(255, 143, 184, 0);
        }
    }

    IEnumerator PlayIdleStateAnim(float delay)
    {
        yield return new WaitForSeconds(delay);
        // A blink runs every 5 seconds. SetOwlAssets cancels any earlier loop before
        // starting a new one.
        InvokeRepeating("PlayEyeBlinkAnimation", 0, 5);
    }

    /// <summary>
    /// Order of steps: overlays fade in over 0.25 s, each eye base's first child moves to local x
    /// 0.1, and the overlays fade out. After a 0.5 s pause they fade in again, the children return
    /// to x 0.03, and the overlays fade out, then the wings play. That is about 2 seconds in all,
    /// inside the 5 second repeat.
    /// </summary>
    public void PlayEyeBlinkAnimation()
    {
        blinkL.DOFade(1, 0.25f);
        blinkR.DOFade(1, 0.25f).OnComplete(() =>
        {
            // Needs each eye base to have a child at index 0 and each wing to carry a
            // DOTweenAnimation. Each next step is chained on the right side's tween, which ends at
            // the same time as the left side's.
            eyeBaseL.transform.GetChild(0).DOLocalMoveX(0.1f, 0.25f);
            eyeBaseR.transform.GetChild(0).DOLocalMoveX(0.1f, 0.25f).OnComplete(() =>
            {
                blinkL.DOFade(0, 0.25f);
                blinkR.DOFade(0, 0.25f).OnComplete(() =>
                {
                    blinkL.DOFade(1, 0.25f).SetDelay(0.5f);
                    blinkR.DOFade(1, 0.25f).SetDelay(0.5f).OnComplete(() =>
                    {
                        eyeBaseL.transform.GetChild(0).DOLocalMoveX(0.03f, 0.25f);
                        eyeBaseR.transform.GetChild(0).DOLocalMoveX(0.03f, 0.25f).OnComplete(() =>
                        {
                            blinkL.DOFade(0, 0.25f);
                            blinkR.DOFade(0, 0.25f).OnComplete(() =>
                            {
                                wingL.GetComponent<DOTweenAnimation>().DOPlay();
                                wingR.GetComponent<DOTweenAnimation>().DOPlay();
                            });
                        });
                    });
                });
            });
        });
    }
}
