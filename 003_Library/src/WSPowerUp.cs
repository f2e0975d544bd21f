using Coffee.UIExtensions;
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Tap and long press share one pending LongPressed invoke: if it is still pending on release the
/// press was a tap, otherwise the long press already fired.
/// </summary>
public class WSPowerUp : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    private bool interactable = false;

    public UnityEngine.Events.UnityEvent onPointerClick = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent onLongPress = new UnityEngine.Events.UnityEvent();

    public TMP_Text powerUpCount;
    public Image powerUpSprite;
    public GameObject disabledEffect;

    /// <summary>
    /// Triggers when player pressed down powerup button. Starts action on release of press. Indirect call for powerup action.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData) {

        if (interactable == false) {
            return;
        }

        // check for ftue
        if (WSGameboardScreen.IsFtueVisible()) {
            return;
        }

        // Shrinks while held; OnPointerUp always scales back to one, even when the press was
        // ignored here.
        transform.DOScale(Vector3.one * 0.6f, 0.15f);

        // Invoke action on long press on powerup button to see information about powerup.
        const float LONGPRESS_TIME = 0.25f;
        // Holding 0.25 s or longer fires LongPressed and no click follows on release.
        Invoke(nameof(LongPressed), LONGPRESS_TIME);
    }

    public void OnPointerUp(PointerEventData eventData) {

        // Check if invoke was called on pointer up or not. In OnPointerDown, LongPressed() is invoked in some seconds.
        // It gets invoked after seconds or canceled on pointer up.
        if (IsInvoking(nameof(LongPressed))) {
            CancelInvoke(nameof(LongPressed));

            // Invoke only when the click event exists.
            if (onPointerClick != null) {
                SoundController.data.playTap();
                onPointerClick.Invoke();
            }
        }
        transform.DOScale(Vector3.one, 0.15f);
    }

    /// <summary>
    /// Invokes action after LONGPRESS_TIME when starts pressing powerup button.
    /// </summary>
    public void LongPressed() {

        // Invoke only when the long press event exists.
        if (onLongPress != null) {
            SoundController.data.playTap();
            onLongPress.Invoke();
        }
    }

    public void TogglePowerUpState(bool enable) {
        interactable = enable;
        // The UIEffect shows the disabled look, so it runs only while the button is not
        // interactable.
        GetComponent<UIEffect>().enabled = !enable;
    }
}
