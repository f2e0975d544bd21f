/*
 * Lets the player swipe the banner away. The panel starts centred in a horizontal ScrollRect, and
 * a release below 0.4 or above 0.6 snaps it to that edge and then closes it through
 * NotifPanel.instance; any other release snaps it back to centre. The Button is disabled during a
 * drag, so a swipe isn't taken as a click.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NotifSliderController : MonoBehaviour
{
    public ScrollRect scrollRect;
    public void Init()
    {
        GetComponent<Button>().interactable = true;
        scrollRect.horizontalNormalizedPosition = 0.5f;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

    public void OnBeginDrag()
    {
        GetComponent<Button>().interactable = false;

    }

    public void OnEndDrag()
    {
        if (scrollRect.horizontalNormalizedPosition < 0.4f)
        {
            scrollRect.DOHorizontalNormalizedPos(0f, 0.25f).OnComplete(() => NotifClosed());
        }
        else if (scrollRect.horizontalNormalizedPosition > 0.6f)
        {
            scrollRect.DOHorizontalNormalizedPos(1, 0.25f).OnComplete(() => NotifClosed());
        }
        else
        {
            scrollRect.DOHorizontalNormalizedPos(0.5f, 0.25f);
        }
        GetComponent<Button>().interactable = true;
    }

    public void NotifClosed()
    {
        NotifPanel.instance.CrossButtonClickedOnInPlayNotif();
    }
}
