/*
 * Runs the reveal animation of one score slot: a score is written into a text field, the slot
 * fades in, and a flip-and-pulse effect is appended to a DOTween sequence that the caller owns and
 * plays. The slot needs a CanvasGroup for the fade and a Canvas, which is destroyed when the
 * effect ends.
 */
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class WSScoreSlot : MonoBehaviour {

    [SerializeField]
    private WELRERENText scoreText;
    [SerializeField]
    private WELRERENImage circularFocus;

    public void SetScore(string score) {
        scoreText.text = score;
    }

    /// <summary>
    /// Fades the CanvasGroup alpha up to 1 over 0.5 seconds; it needs a CanvasGroup on this object.
    /// </summary>
    public void EnableSlot() {
        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1f, 0.5f);
    }

    /// <summary>
    /// Appends 1.25 seconds of steps: 0.3 grow, 0.2 + 0.2 flip, 0.3 shrink with the focus ring,
    /// 0.25 ring fade. The text and fade-in start with the first step, not when this is called.
    /// </summary>
    public void RotateScoreButtonAnimation(Sequence sequence, string score = "") {
        sequence.Append(gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1.0f), 0.3f)
                .OnStart(() => {
                    scoreText.text = score;
                    EnableSlot();
                }));

        // Turning to -90 on X and back to 0 gives a card flip.
        sequence.Append(gameObject.transform.DORotate(new Vector3(-90f, 0f, 0f), 0.2f));
        sequence.Append(gameObject.transform.DORotate(new Vector3(0f, 0f, 0f), 0.2f));

        sequence.Append(gameObject.transform.DOScale(new Vector3(.7f, .7f, 0.7f), .3f));

        // Join runs the ring's growth alongside the shrink, starting it from zero scale.
        sequence.Join(circularFocus.transform.DOScale(Vector3.one * 2f, 0.3f).OnStart(() => {
            circularFocus.transform.localScale = Vector3.zero;
            circularFocus.gameObject.SetActive(true);
        }));

        sequence.Append(circularFocus.DOFade(0f, .25f).OnComplete(() => {
            circularFocus.gameObject.SetActive(false);

            // At end of the animation - destroy the canvas component with it.
            Destroy(GetComponent<Canvas>());
        }));

        // Resets scale, rotation and the focus ring when the sequence is killed, which with
        // DOTween's default auto-kill also happens after it completes.
        sequence.OnKill(() => {
            gameObject.transform.localScale = new Vector3(.6640625f, .6640625f, 1f);
            gameObject.transform.rotation = Quaternion.identity;
            circularFocus.gameObject.SetActive(false);
        });
    }
}
