/*
 * Builds DOTween fade, scale, move and rotate animations for UI popups, slide-up panels, side
 * panels and drop-down menus, and runs randomized "burst" fly-to-target effects for leaderboard
 * text and a scrabble canvas. The small Animate* helpers wrap single DOTween calls, and the popup
 * and panel methods combine them into a returned Sequence that starts with the panel's position or
 * scale reset. Several overlay fades are started on their own rather than joined, so they run even
 * if the caller kills the returned Sequence. Open and close methods turn off input through
 * Util.EnableUserInputs(false) and turn it back on in the move tween's OnComplete. A single
 * instance is exposed through the static Style field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AnimationManager : PSAnimationManager {

    /// <summary>
    /// Shared instance, assigned by the first AnimationManager to run Awake.
    /// </summary>
    public static AnimationManager Style;
    void Awake()
    {
        if(Style == null)
        {
            Style = this;
        }
        else
        {
            // Destroy(this) removes only this component, so the GameObject and its other
            // components stay in the scene.
            Destroy(this);
        }
    }
    /// <summary>
    /// Fades the first non-null target, checked in the order image, canvas group, then TMP text.
    /// Any later targets are ignored. Returns null when all three are null, so callers that chain
    /// on the result need at least one target.
    /// </summary>
    public Tween AnimateAlpha(Image image = null, CanvasGroup canvasgroup = null, TMP_Text tmpText = null, float alphaEndValue = 1, float tweenTime = 0.5f)
    {
        if (image != null)
        {
            return image.DOFade(alphaEndValue, tweenTime);
        }
        else if (canvasgroup != null)
        {
            return canvasgroup.DOFade(alphaEndValue, tweenTime);
        }
        else if (tmpText != null)
        {
            return tmpText.DOFade(alphaEndValue, tweenTime);
        }
        else
        {
            return null;
        }
    }

    public Tween AnimateScale(Transform transform, Vector3 scaleEndValue, float tweenTime = 0.5f)
    {
        if (transform != null)
        {
            return transform.DOScale(scaleEndValue, tweenTime);
        }
        else
        {
            return null;
        }

    }

    public Tween AnimateLocalRotate(Transform transform, Vector3 rotateEndValue, float tweenTime = 0.5f)
    {
        if (transform != null)
        {
            return transform.DOLocalRotate(rotateEndValue, tweenTime);
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Unlike the scale and rotate helpers, this and the next two methods have no null check on
    /// transform.
    /// </summary>
    public Tween AnimateLocalMove(Transform transform, Vector3 localPosition, float tweenTime = 0.5f)
    {

        return transform.DOLocalMove(localPosition, tweenTime);

    }

    public Tween AnimateLocalMoveX(Transform transform, float localPositionX, float tweenTime = 0.5f)
    {

        return transform.DOLocalMoveX(localPositionX, tweenTime);

    }

    public Tween AnimateGlobalMove(Transform transform, Vector3 globalposition, float tweenTime = 0.5f)
    {

        return transform.DOMove(globalposition, tweenTime);

    }
    /// <summary>
    /// Hides the object, snaps its scale to zero and alpha to 0 at the start of the sequence, then
    /// grows it to scaleEndValue over scaleEndTime. The zero-length scale tween's OnComplete
    /// reactivates the object once the sequence starts playing.
    /// </summary>
    public Sequence AnimatePopup(Transform transform, Vector3 scaleEndValue, CanvasGroup canvasGroup = null, Image image = null, float scaleEndTime = 0.5f
        , float alphaEndValue = 1, float alphaEndTime = 0.5f)
    {
        var s = DOTween.Sequence();

        transform.gameObject.SetActive(false);

        s.Prepend(AnimateScale(transform, Vector3.zero, 0).OnComplete(() =>
        {
            transform.gameObject.SetActive(true);

        }));

        s.Join(AnimateScale(transform, scaleEndValue, scaleEndTime));

        // The fade to alphaEndValue is started from the OnComplete of a zero-length fade. It
        // therefore runs as a separate tween outside the returned sequence, and killing the
        // sequence does not stop it.
        s.Join(AnimateAlpha(image, canvasGroup, null, 0, 0).OnComplete(() =>
        {
            AnimateAlpha(image, canvasGroup, null, alphaEndValue, alphaEndTime);
        }));

        return s;
    }

    /// <summary>
    /// Places the panel 1500 units below centre, then moves it to local (0,0) over 0.25s. At the
    /// same time the overlay fades to 0.75, or the canvas group fades to 1. The overlay wins when
    /// both are given.
    /// </summary>
    public Sequence AnimateSlideupPopup(Transform panelTransform, Image backgroundOverlay = null, CanvasGroup canvasgroup = null)
    {
        Sequence popUpSequence = DOTween.Sequence();

        panelTransform.localPosition = new Vector3(0, -1500);
        if (backgroundOverlay != null)
        {
            popUpSequence.Join(backgroundOverlay.DOFade(0.75f, 0.25f));
        }
        else if (canvasgroup != null)
        {
            popUpSequence.Join(canvasgroup.DOFade(1f, 0.25f));
        }
        popUpSequence.Join(AnimateLocalMove(panelTransform, new Vector3(0, 0f, 0), 0.25f));

        return popUpSequence;
    }

    /// <summary>
    /// Only the overlay or canvas-group fade is joined into the returned sequence. The scale from
    /// zero to one over 0.5s is a separate tween.
    /// </summary>
    public Sequence AnimateBadgePopup(RectTransform panelTransform, Image backgroundOverlay = null, CanvasGroup canvasgroup = null)
    {
        Sequence popUpSequence = DOTween.Sequence();
        if (backgroundOverlay != null)
        {
            // The zero-duration fade snaps alpha to 0, so the fade-in always starts from
            // transparent.
            backgroundOverlay.DOFade(0f, 0f);
            popUpSequence.Join(backgroundOverlay.DOFade(0.75f, 0.25f));
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(0f, 0f);
            popUpSequence.Join(canvasgroup.DOFade(1f, 0.25f));
        }

        panelTransform.localScale = Vector3.zero;
        panelTransform.DOScale(Vector3.one, 0.5f);


        return popUpSequence;
    }

    /// <summary>
    /// Reverses the slide-up popup: fades the overlay to 0 (or the canvas group to 0) and moves the
    /// panel to local y -2500 over 0.25s.
    /// </summary>
    public Sequence CloseSlideupPopup(Transform panelTransform, Image backgroundOverlay = null, CanvasGroup canvasgroup = null)
    {
        Sequence popUpSequence = DOTween.Sequence();
        if (backgroundOverlay != null)
        {
            popUpSequence.Join(backgroundOverlay.DOFade(0f, 0.25f));
        }
        else if (canvasgroup != null)
        {
            popUpSequence.Join(canvasgroup.DOFade(0, 0.25f));
        }

        popUpSequence.Join(AnimateLocalMove(panelTransform, new Vector3(0, -2500), 0.25f));

        return popUpSequence;
    }


    /// <summary>
    /// Finds the on-screen target by briefly setting anchoredPosition.y to moveToPosY and reading
    /// the resulting localPosition.y. It then starts the panel one full height below, so a panel
    /// 800 tall starts at anchored y -800.
    /// </summary>
    public Sequence AnimateSlideupPanel(float moveToPosY, GameObject panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float tweenTime = 0.25f)
    {
        Sequence popUpSequence = DOTween.Sequence();

        panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, moveToPosY, 0);
        float height = panel.GetComponent<RectTransform>().rect.size.y;
        float endPos = panel.GetComponent<RectTransform>().localPosition.y;
        panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -height, 0);
        popUpSequence.Join(AnimateAlpha(backgroundOverlay, canvasgroup, null, 0.75f, tweenTime));
        // The move always lasts 0.25s. tweenTime only sets the fade duration.
        popUpSequence.Join(AnimateLocalMove(panel.GetComponent<RectTransform>(), new Vector3(0, endPos, 0), 0.25f).SetEase(Ease.InSine));

        return popUpSequence;
    }

    /// <summary>
    /// Works like AnimateSlideupPanel, except the start is the given initialPosition instead of
    /// minus the panel height.
    /// </summary>
    public Sequence AnimateSlidePanelY(float initialPosition, float moveToPosY, GameObject panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null)
    {
        Sequence popUpSequence = DOTween.Sequence();

        panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, moveToPosY, 0f);
        float endPos = panel.GetComponent<RectTransform>().localPosition.y;
        panel.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, initialPosition, 0);
        popUpSequence.Join(AnimateAlpha(backgroundOverlay, canvasgroup, null, 0.75f, 0.25f));
        popUpSequence.Join(AnimateLocalMove(panel.GetComponent<RectTransform>(), new Vector3(0, endPos, 0), 0.25f).SetEase(Ease.InSine));

        return popUpSequence;
    }

    /// <summary>
    /// Slides the panel's anchored y to 1.25 times its height below the anchor, so a panel 800 tall
    /// ends at -1000. The overlay is snapped to 0.75 and faded to 0 outside the sequence.
    /// </summary>
    public Sequence CloseSlideupPanel(GameObject panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0f, float animTime = 0.25f)
    {
        Util.EnableUserInputs(false);
        Sequence popUpSequence = DOTween.Sequence();
        // Input comes back on only when this move completes. If the sequence is killed first, the
        // OnComplete does not run.
        popUpSequence.Join(panel.GetComponent<RectTransform>().DOAnchorPosY(-panel.GetComponent<RectTransform>().rect.height * 1.25f, animTime).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }));
        if (backgroundOverlay != null)
        {
            backgroundOverlay.DOFade(0.75f, 0f);
            backgroundOverlay.DOFade(0f, animTime);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(1f, 0f);
            canvasgroup.DOFade(0f, animTime);
        }

        return popUpSequence;
    }

    /// <summary>
    /// Moves the panel's local x to offset over 0.25s with an in-out cubic ease. The overlay or
    /// canvas group is set to alpha 0 before being activated, so it does not flash at full opacity,
    /// then fades to 0.75.
    /// </summary>
    public Sequence OpenLeftPanel(RectTransform panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0f)
    {
        Util.EnableUserInputs(false);
        var habbitsFriendPanelWidth = panel.GetComponent<RectTransform>().rect.width;
        Sequence popUpSequence = DOTween.Sequence();
        popUpSequence.Join(panel.DOLocalMoveX(offset, 0.25f).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }).SetEase(Ease.InOutCubic, 0.5f));
        if (backgroundOverlay != null)
        {
            backgroundOverlay.DOFade(0f, 0f);
            backgroundOverlay.gameObject.SetActive(true);
            backgroundOverlay.DOFade(0.75f, 0.25f);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(0f, 0f);
            canvasgroup.gameObject.SetActive(true);
            canvasgroup.DOFade(0.75f, 0.25f);
        }
        return popUpSequence;
    }

    /// <summary>
    /// Mirror of OpenLeftPanel: the target local x is -offset.
    /// </summary>
    public Sequence OpenRightPanel(RectTransform panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0f)
    {
        Util.EnableUserInputs(false);
        var habbitsFriendPanelWidth = panel.GetComponent<RectTransform>().rect.width;
        Sequence popUpSequence = DOTween.Sequence();
        popUpSequence.Join(panel.DOLocalMoveX(-offset, 0.25f).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }).SetEase(Ease.InOutCubic, 0.5f));
        if (backgroundOverlay != null)
        {
            backgroundOverlay.DOFade(0f, 0f);
            backgroundOverlay.gameObject.SetActive(true);
            backgroundOverlay.DOFade(0.75f, 0.25f);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(0f, 0f);
            canvasgroup.gameObject.SetActive(true);
            canvasgroup.DOFade(0.75f, 0.25f);
        }
        return popUpSequence;
    }

    /// <summary>
    /// Moves the panel off to the left by its own width. With width 600 and offset 0 the target
    /// local x is -600, over 0.25s with linear easing.
    /// </summary>
    public Sequence CloseRightPanel(RectTransform panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0f)
    {
        Util.EnableUserInputs(false);
        var habbitsFriendPanelWidth = panel.GetComponent<RectTransform>().rect.width;
        Sequence popUpSequence = DOTween.Sequence();
        popUpSequence.Join(panel.DOLocalMoveX(-habbitsFriendPanelWidth + offset, 0.25f).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }).SetEase(Ease.Linear));
        if (backgroundOverlay != null)
        {
            // The overlay is activated and snapped to 0.75 before fading out, so the fade-out
            // always starts from the same value.
            backgroundOverlay.gameObject.SetActive(true);
            backgroundOverlay.DOFade(0.75f, 0f);
            backgroundOverlay.DOFade(0f, 0.25f);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(0f, 0f);
            canvasgroup.gameObject.SetActive(true);
            canvasgroup.DOFade(0f, 0.25f);
        }
        return popUpSequence;
    }

    /// <summary>
    /// Mirror of CloseRightPanel: with width 600 and offset 0 the panel ends at local x 600.
    /// </summary>
    public Sequence CloseLeftPanel(RectTransform panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0f)
    {
        Util.EnableUserInputs(false);
        var habbitsFriendPanelWidth = panel.GetComponent<RectTransform>().rect.width;
        Sequence popUpSequence = DOTween.Sequence();
        popUpSequence.Join(panel.DOLocalMoveX(habbitsFriendPanelWidth + offset, 0.25f).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }).SetEase(Ease.Linear));
        if (backgroundOverlay != null)
        {
            backgroundOverlay.gameObject.SetActive(true);
            backgroundOverlay.DOFade(0.75f, 0f);
            backgroundOverlay.DOFade(0f, 0.25f);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(0f, 0f);
            canvasgroup.gameObject.SetActive(true);
            canvasgroup.DOFade(0f, 0.25f);
        }
        return popUpSequence;
    }

    /// <summary>
    /// Both moves are joined at time 0. The zero-length one places the panel at local y equal to
    /// its rect height, and the 0.25s one brings it down to y 0. Input is re-enabled when the slide
    /// finishes.
    /// </summary>
    public Sequence AnimateSlideDownMenu(RectTransform panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0)
    {
        Util.EnableUserInputs(false);
        Sequence s = DOTween.Sequence();
        s.Join(panel.DOLocalMoveY(panel.rect.height, 0f).SetEase(Ease.Linear));
        s.Join(panel.DOLocalMoveY(0f, 0.25f).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }));

        if (backgroundOverlay != null)
        {
            backgroundOverlay.DOFade(0f, 0f);
            backgroundOverlay.DOFade(0.75f, 0.25f);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(0f, 0f);
            canvasgroup.DOFade(1f, 0.25f);
        }

        return s;
    }

    /// <summary>
    /// Reverse of AnimateSlideDownMenu: snaps to local y 0, then slides up to y equal to the rect
    /// height while the overlay or canvas group fades out.
    /// </summary>
    public Sequence CloseSlideDownMenu(RectTransform panel, Image backgroundOverlay = null, CanvasGroup canvasgroup = null, float offset = 0f)
    {
        Util.EnableUserInputs(false);
        Sequence s = DOTween.Sequence();
        s.Join(panel.DOLocalMoveY(0f, 0f));
        s.Join(panel.DOLocalMoveY(panel.rect.height, 0.25f).OnComplete(() =>
        {
            Util.EnableUserInputs(true);
        }));

        if (backgroundOverlay != null)
        {
            backgroundOverlay.DOFade(0.75f, 0f);
            backgroundOverlay.DOFade(0f, 0.25f);
        }
        else if (canvasgroup != null)
        {
            canvasgroup.DOFade(1f, 0f);
            canvasgroup.DOFade(0f, 0.25f);
        }

        return s;
    }



    #region LEADERBOARD BURST


    /// <summary>
    /// Starts one randomized fly with fixed spread values. It then waits durationForAnim plus 0.25s
    /// before starting the leaderboard coins-counter coroutine, which receives callBack.
    /// </summary>
    public IEnumerator PlayLeaderboardTextBurstAniamtion(GameObject obj,Vector2 startPos,Vector2 endPos,Action callBack,Transform root,float durationForAnim = 0.5f)
    {
        BurstAnimationForLeaderboardText(obj, root, startPos, endPos, durationForAnim, 150f, 0.4f, 0.5f, 0.25f, 1f);
        yield return new WaitForSeconds(durationForAnim + 0.25f);

        StartCoroutine(GameboardLbScore.instance.PlayCoinsCounterAnim(true,callBack));

    }
    /// <summary>
    /// Builds a three-point path: start, a jittered middle point, and end. It then animates obj
    /// along that path with DoBurstAnimationEnumerator over a randomized duration.
    /// </summary>
    public void BurstAnimationForLeaderboardText(
    GameObject obj,Transform root,
    Vector2 startPosition, Vector2 endPosition, 
    float durationOfFly = 1f, float variationXY = 150f, 
    float timeVariation = 0.4f, float curvePoint = 0.5f, 
    float curveVariation = 0.25f,
    float scalingFactor = 1f)
    {
        // Calculate random point

        float randomCurvePoint = curvePoint + UnityEngine.Random.Range(-curveVariation, curveVariation);
        
        // The middle point scales the sum of the endpoints by a factor in [curvePoint -
        // curveVariation, curvePoint + curveVariation]. With start (0,0), end (100,400) and the
        // defaults, this gives a point between (25,100) and (75,300), and exactly (50,200) at 0.5.
        Vector2[] randomPath = {
            startPosition,
            (startPosition + endPosition) * randomCurvePoint,
            endPosition
        };

        // Vector from endPos to startPos
        Vector2 displacement = (startPosition) - (endPosition);
        // Jitter is applied across the main direction of travel. In the example the displacement
        // is (-100,-400), and |y| > |x| makes this true, so x is shifted by up to ±150.
        bool primaryXaxis = Mathf.Abs(displacement.y) > Mathf.Abs(displacement.x);

        Vector2 randomPoint = randomPath[1];

        
        if (primaryXaxis)
        {
            randomPoint.x += UnityEngine.Random.Range(-variationXY, variationXY);
        }
        else
        {
            randomPoint.y += UnityEngine.Random.Range(-variationXY, variationXY);
        }

        // With the defaults 1 ± 0.4 the fly lasts between 0.6s and 1.4s. From
        // PlayLeaderboardTextBurstAniamtion, 0.5 ± 0.4 gives 0.1s to 0.9s.
        float randDurationOfFly = durationOfFly + UnityEngine.Random.Range(-timeVariation, timeVariation);
        
        Vector2[] finalPath = {
            randomPath[0],
            randomPoint,
            randomPath[2]
        };


        StartCoroutine(DoBurstAnimationEnumerator(obj, finalPath, randDurationOfFly));
    }
    #endregion

    #region SCRABBLE BURST ANIMATION

    /// <summary>
    /// Spawns or moves count pieces through BurstAnimation. It then waits durationForAnim plus
    /// 0.25s and invokes callBack if it is not null.
    /// </summary>
    public IEnumerator PlayBurstAnimationForScrabbleCanvasEnumerator(GameObject prefabToSpawn, Vector2 startPos, Vector2 endPos, Action callBack, Transform root, int count = 10, float durationForAnim = 0.5f, bool spawnPrefab = true, float variationXY = 7.5f)
    {
        BurstAnimation(prefabToSpawn, root, startPos, endPos, count, durationForAnim, variationXY, 0.4f, 0.5f, 0.25f, 1f, spawnPrefab);
        yield return new WaitForSeconds(durationForAnim + 0.25f);
        callBack?.Invoke();
    }
    #endregion
}
