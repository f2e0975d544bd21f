using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PSAnimationManager : MonoBehaviour
{
    public System.Collections.IEnumerator PlayBurstAnimationEnumerator(GameObject prefabToSpawn, Vector2 startPos, Vector2 endPos, System.Action callBack, Transform root, int count = 10, float durationForAnim = 0.5f, bool spawnPrefab = true, float xyVariation = 150f, float curveVar = 0.25f)
    {
        GameObject prefab = prefabToSpawn;
        Transform parentTransform = root;
        Vector2 startPosition = startPos;
        Vector2 endPosition = endPos;
        int animCount = count;
        float duration = durationForAnim;
        bool spawn = spawnPrefab;
        BurstAnimation(prefab,parentTransform, startPosition, endPosition,animCount, duration,  xyVariation, 0.4f, 0.5f,curveVar, 1f, spawn);
        // The callback waits a fixed 0.25 s beyond the base duration, not for the flights.
        // BurstAnimation is always called here with a time variation of 0.4, so an item can still
        // be flying when the callback fires, for example 0.5 + 0.4 = 0.9 s against a 0.75 s wait.
        yield return new WaitForSeconds(durationForAnim + 0.25f);
        callBack?.Invoke();
    }

    /// <summary>
    /// Creates a basic burst animation using the prefab specified and spawns it from start position to end position
    /// </summary>
    /// <param name="prefabsToSpawn">GameObject/Prefab to spawn</param>
    /// <param name="root">Parent transform to create the GameObjects under</param>
    /// <param name="startPosition">Vector2 position for the generated object to start from</param>
    /// <param name="endPosition">Vector2 position for the generated object to end</param>
    /// <param name="count">Number of objects to spawn from start</param>
    /// <param name="durationOfFly">Base duration the animation takes to fly from start to end</param>
    /// <param name="variationXY">The randomised variation from x OR y (and not both) travelling from start to end</param>
    /// <param name="timeVariation">The randomised variation from base time duration</param>
    /// <param name="curvePoint">The control point used to make the bezier curve</param>
    /// <param name="curveVariation">Randomised variation to apply to the curve variation to make it less uniform</param>
    /// <param name="scalingFactor">Scaling factor to apply to each item being spawned. Currently unused.</param>
    /// <param name="spawnPrefab">Whether to spawn copies of the prefab; otherwise the given object itself is moved when count is 1</param>
    public void BurstAnimation(GameObject prefabsToSpawn, Transform root, Vector2 startPosition, Vector2 endPosition, int count = 10, float durationOfFly = 1f, float variationXY = 150f, float timeVariation = 0.4f, float curvePoint = 0.5f, float curveVariation = 0.25f, float scalingFactor = 1f, bool spawnPrefab = true)
    {
        if (prefabsToSpawn == null)
        {
            Debug.LogError("GameObject Argument passed to Burst Animation is null, Aborting animation");
            return;
        }

        // Picked once per burst, so every item shares the same base control point; only the
        // per-item offset below differs.
        float variableCurve = curvePoint + Random.Range(-curveVariation, curveVariation);

        //create a quadratic Bezier path between the start, Variable Control Point (Mid Point * Control Point) and end
        Vector2[] path =
        {
            startPosition,
            (startPosition + endPosition) * variableCurve,
            endPosition
        };

        //calculate the direction between the start and end points to determine direction to spread particles of the burst
        Vector2 direction = startPosition - endPosition;

        // Spread is applied across the travel direction: a mostly vertical flight varies the
        // control point in x, a mostly horizontal one in y. Equal components spread in y.
        bool xDirection = Mathf.Abs(direction.y) > Mathf.Abs(direction.x);

        for (int i = 0; i < count; i++)
        {
            GameObject go = null;
            if (spawnPrefab)
            {
                //instantiate the prefab
                go = Instantiate(prefabsToSpawn, startPosition, Quaternion.identity, root);

                //start the spawned object at half scale, then shrink it slightly
                go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                go.SetActive(true);

                go.transform.DOScale(new Vector3(0.325f, 0.325f, 0.325f), 0.25f);
            }
            else
            {
                // With spawnPrefab false and count above 1, go stays null, so each coroutine runs
                // for its duration but moves nothing and destroys nothing.
                if (count == 1)
                    go = prefabsToSpawn;
            }

            //calculate a new control point based on the original calulated one, but add some variation to the chosen axis
            //to make the path more animated and natural
            //e.g  Control Point comes out to -5,10 then the below will modify the y value by some plus or minus number to emulate a curve that bounces randomly
            var variableControlPoint = path[1];
            if (xDirection)
                variableControlPoint.x += Random.Range(-variationXY, variationXY);
            else
                variableControlPoint.y += Random.Range(-variationXY, variationXY);

            //calculate a new randomised duration based on the base duration and the time variation
            //to make the tweens occur at different rates
            var variableDuration = durationOfFly + Random.Range(-timeVariation, timeVariation);

            // Each item gets its own coroutine on this component, so disabling or destroying this
            // manager stops every flight in progress and leaves spawned items where they are.
            StartCoroutine(DoBurstAnimationEnumerator(go, new[] { path[0], variableControlPoint, path[2] }, variableDuration));
        }
    }

    /// <summary>
    /// Performs a bezier path animation between three points on a gameobject.
    /// </summary>
    /// <param name="go">Gameobject to animate</param>
    /// <param name="path">Vector2 (Path) values for the items to perform the animation from, control point for the curve and the end</param>
    /// <param name="myDuration">The duration the animation should last for</param>
    public System.Collections.IEnumerator DoBurstAnimationEnumerator(GameObject go, Vector2[] path, float myDuration)
    {
        float elapsedTime = 0f;

        // elapsedTime can pass myDuration on the last frame, so the final Bezier parameter may be
        // slightly above 1 and the item ends just beyond endPosition before it is destroyed.
        while (elapsedTime < myDuration)
        {
            elapsedTime += Time.deltaTime;
            var sol = PSUtil.Bezier(elapsedTime / myDuration, path[0], path[1], path[2]);

            // This check covers the object being destroyed elsewhere during the flight.
            if (go != null)
                go.GetComponent<RectTransform>().position = sol;

            yield return new WaitForEndOfFrame();
        }

        // With spawnPrefab false and count 1, the caller's own object is destroyed here, not a
        // copy.
        if (go != null)
            Destroy(go);
    }

    /// <summary>
    /// Generate and play an animation clip
    /// </summary>
    public Animation PlayAnimationClipOnAnimationComp(Animation aComp, AnimationClip clip)
    {
        if (aComp != null)
        {
            aComp.AddClip(clip, clip.name);
            aComp.Play(clip.name);
            return aComp;
        }
        return null;
    }

    /// <summary>
    /// Play animation on a gameobject and destroy the component upon completion
    /// </summary>
    public void PlayAnimationClipOnGoAndDestroy(AnimationClip clip, GameObject go, UnityEngine.Object lifeValidityCheck, System.Action callBack = null)
    {
        if (go != null && clip != null)
        {
            var myAnimComponent = go.AddComponent<Animation>();

            if (myAnimComponent != null)
            {
                myAnimComponent = PlayAnimationClipOnAnimationComp(myAnimComponent, clip);

                if (myAnimComponent != null)
                {
                    // The delay is clip.length seconds, not scaled by the clip's playback speed.
                    StartCoroutine(DoAfterDelay(() =>
                    {
                        // If lifeValidityCheck has been destroyed by the time the clip ends, the
                        // Animation component is left on go and the callback never runs.
                        if (lifeValidityCheck != null)
                        {
                            Destroy(myAnimComponent);
                            callBack?.Invoke();
                        }
                    }, clip.length));
                }
            }
        }
    }

    System.Collections.IEnumerator DoAfterDelay(System.Action doAction, float duration = 0f)
    {
        yield return new WaitForSeconds(duration);
        doAction?.Invoke();
    }

    /// <summary>
    /// Animate the provided slideup popup panel down and fade out its background overlay.
    /// </summary>
    public Sequence CloseSlideupPopupNew(RectTransform panelTransform, Image popupBackground = null)
    {
        var seq = DOTween.Sequence();
        // This is the reverse of AnimateSlideupPopupNew: the panel moves to minus its own height
        // over the same 0.25 s.
        seq.Join(AnimateAnchoredMove(panelTransform, new Vector3(0, panelTransform.sizeDelta.y * -1f, 0), 0.25f));
        if (popupBackground != null)
        {
            seq.Join(popupBackground.DOFade(0, 0.25f));
        }
        return seq;
    }

    /// <summary>
    /// Animates the slideup popup new.
    /// </summary>
    /// <returns>The slideup popup new.</returns>
    /// <param name="panel">Panel.</param>
    public Sequence CloseSlideupPopupNew(GameObject panel, Image popupBackground = null)
    {
        RectTransform panelTransform = panel.GetComponent<RectTransform>();
        return this.CloseSlideupPopupNew(panelTransform, popupBackground);
    }

    /// <summary>
    /// Animate a RectTransform's anchored position to the target position.
    /// </summary>
    public Tween AnimateAnchoredMove(RectTransform rt, Vector3 targetPos, float tweenTime = 0.5f)
    {
        var move = rt.DOAnchorPos(targetPos, tweenTime); //set anchor position
        return move;
    }

    public Sequence AnimateSlideupPopupNew(GameObject panel, Image backgroundOverlay = null)
    {
        RectTransform panelTransform = panel.GetComponent<RectTransform>();
        return AnimateSlideupPopupNew(panelTransform, backgroundOverlay);
    }

    public Sequence AnimateSlideupPopupNew(RectTransform panelRT, Image backgroundOverlay = null)
    {
        var seq = DOTween.Sequence();
        // The panel starts one panel height below its resting anchored position and then slides up
        // to zero. This assumes its anchors place the visible position at zero.
        panelRT.anchoredPosition = new Vector3(0, -panelRT.sizeDelta.y);
        seq.Join(AnimateAnchoredMove(panelRT, Constants.VECTOR3_ZERO, 0.25f));
        if (backgroundOverlay != null)
        {
            // The overlay fades from whatever alpha it has now, not from zero, up to 0.75. Its
            // alpha is never reset first.
            seq.Join(backgroundOverlay.DOFade(0.75f, 0.25f));
        }
        return seq;
    }
}
