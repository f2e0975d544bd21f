/*
 * Shows a toast message with the icon for its kind, fades it in, then fades it out and destroys
 * it. ShowToaster records the toaster in the static instance and panel fields, so DestroyPanel
 * later removes the one shown most recently.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class Toaster : MonoBehaviour
{
    public static Toaster instance;
    public static GameObject panel;
    public TMP_Text toasterText;
    public GameObject success, error, warning, info;

    public enum Type
    {
        SUCCESS,
        ERROR,
        WARNING,
        INFO
    }
    private Type currentType;

    /// <summary>
    /// The chosen icon is only switched on here, so the icons start inactive for the right one to
    /// appear alone.
    /// </summary>
    public void ShowToaster(string message, Type type = Type.SUCCESS)
    {
        currentType = type;
        instance = this;
        panel = gameObject;
        toasterText.text = message;
        if (type == Type.WARNING)
        {
            warning.SetActive(true);
        }
        else if (type == Type.ERROR)
        {
            error.SetActive(true);
        }
        else if (type == Type.INFO)
        {
            info.SetActive(true);
        }
        else
        {
            success.SetActive(true);
        }
        // Alpha is reset to zero so the 0.5 second fade-in always starts from invisible; the
        // object needs a CanvasGroup.
        panel.GetComponent<CanvasGroup>().alpha = 0;
        panel.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        // Invoke takes seconds, so the fade-out starts two seconds after this call, 1.5 seconds
        // after the fade-in ends.
        Invoke("HideToaster", 2);
    }

    public void HideToaster()
    {
        GameObject toasterObject = gameObject;
        toasterObject.GetComponent<CanvasGroup>().DOFade(0, 0.5f).OnComplete(() =>
        {
            toasterObject.SetActive(false);
            // This toaster's object is destroyed after the fade, so each toaster shows once. The
            // static panel is cleared only while it still refers to this toaster.
            if (panel == toasterObject) panel = null;
            Destroy(toasterObject);
        });
    }

    /// <summary>
    /// Destroys whichever toaster last called ShowToaster, even before its fade-out has run.
    /// </summary>
    public void DestroyPanel()
    {
        Destroy(panel);
        panel = null;
    }
}
