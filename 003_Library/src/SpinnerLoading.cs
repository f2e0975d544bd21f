/*
 * Loading overlay that, each time it is enabled, moves to the top of its parent's children and
 * stretches to fill it. When it is disabled, it calls the pending static callback only if
 * Util.CurScreen is 2, then clears the callback in every case so it runs at most once.
 */
using UnityEngine;

public class SpinnerLoading : MonoBehaviour
{
    private GameObject screen = null;
    public static ShowAutoTriggerPopup showAutoTriggerPopup;

    void Awake()
    {
        screen = gameObject;
    }

    void OnEnable()
    {
        screen.transform.SetAsLastSibling();
        ResetScaleAndPosition();
    }

    private void ResetScaleAndPosition()
    {
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        screen.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        screen.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

    private void OnDisable()
    {
        if (showAutoTriggerPopup != null && Util.CurScreen == 2)
        {
            showAutoTriggerPopup();
        }
        showAutoTriggerPopup = null;
    }

    public delegate void ShowAutoTriggerPopup();
}
