/*
 * A power-up button that tells a short tap from a long press: pressing shrinks it and starts a
 * 0.25s timer, and releasing before the timer fires counts as a click. Releasing always restores
 * the size, and PowerUpState swaps the sprite between its enabled and disabled forms.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
public class PowerUp : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    [Header("Data")]
    public bool interactable;

    [Header("References")]
    public TMP_Text powerUpCount;
    public Image powerUpSprite;
    public GameObject disabledEffect;
    public UnityEvent onPointerClick = new UnityEvent();
    public UnityEvent onLongPress = new UnityEvent();
    
    public void OnPointerDown(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(0.33f,0.33f,1),0.15f);
        GameController.data.GameboardActionPerformed(Constants.GameboardActionType.POWERUP);
        // If the pointer is still down after 0.25s, LongPressed runs on its own; the release then
        // finds nothing pending and fires no click.
        Invoke(nameof(LongPressed), 0.25f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(IsInvoking(nameof(LongPressed)))
        {
            CancelInvoke(nameof(LongPressed));
            if (onPointerClick != null)
            {
                SoundController.data.playTap();
                onPointerClick.Invoke();
            }
        }
        transform.DOScale(new Vector3(0.44f,0.44f,1),0.15f).OnComplete(()=>
        {
            // Checked when the 0.15s restore tween ends, so the flag reflects the popup's state
            // after the click or long press handlers have run.
            if(PowerupManager.instance.contextualPopup.activeSelf)
                PowerupManager.instance.contextualPopUpShown = true;
        });
    }

    public void LongPressed()
    {
        if (onLongPress != null)
        {
            SoundController.data.playTap();
            onLongPress.Invoke();
        }
    }

    public void DisableInput(bool enable)
    {
        if(enable)
            GetComponent<Image>().raycastTarget = true;
        else
            GetComponent<Image>().raycastTarget = false;
    }

    public void PowerUpState(bool enable,PowerupTypes powerupType)
    {
        interactable = enable;
        if (enable)
        {
            powerUpSprite.sprite = PowerupUIManager.LoadPowerupSprite(powerupType);
        }
        else
        {
            powerUpSprite.sprite = PowerupUIManager.LoadDisbaledPowerupSprite(powerupType);
        }
    }
}
