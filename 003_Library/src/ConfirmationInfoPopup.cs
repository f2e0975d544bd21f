/*
 * Generic dialog with a title, a description and up to two buttons, reached through the static
 * instance that Awake sets. Show fills in the texts and hides any button whose label is empty. It
 * replaces that button's listeners, remembers a tracking tag and activates the screen. OkayClicked
 * hides the dialog and logs a "dialog" counter with that tag.
 */
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ConfirmationInfoPopup : PopupScreen
{
    private string trackO = "";

    /// <summary>
    /// Static handles set in Awake, so the most recently awoken popup is the one other code
    /// reaches.
    /// </summary>
    public static ConfirmationInfoPopup instance;
    public static GameObject screen;
    public TMP_Text title;
    public TMP_Text description;
    public TMP_Text button1Text;
    public TMP_Text button2Text;
    public Button button1;
    public Button button2;

    void Awake()
    {
        instance = this;
        screen = gameObject;
    }

    void OnEnable()
    {
        // Zero offsets make the rect's edges sit exactly on its anchors, so a stretched popup
        // fills its parent each time it is enabled.
        GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void Show(string title, string description, string button1Text = "", string button2Text = "", UnityAction button1Click = null, UnityAction button2Click = null, string track_o = "")
    {
        this.title.text = title;
        this.description.text = description;
        this.button1Text.text = button1Text;
        this.button2Text.text = button2Text;
        // An empty label hides the button, and its old listeners are not cleared, because the
        // hidden button cannot be clicked.
        if (button1Text == "")
        {
            button1.gameObject.SetActive(false);
        }
        else
        {
            button1.gameObject.SetActive(true);
            button1.onClick.RemoveAllListeners();
            // With a label but no callback, the button is shown with all listeners removed, so
            // clicking it does nothing.
            if (button1Click != null)
            {
                button1.onClick.AddListener(button1Click);
            }
        }

        if (button2Text == "")
        {
            button2.gameObject.SetActive(false);
        }
        else
        {
            button2.gameObject.SetActive(true);
            button2.onClick.RemoveAllListeners();
            if (button2Click != null)
            {
                button2.onClick.AddListener(button2Click);
            }
        }
        // Stored for OkayClicked, which sends it as the tracking tag after the dialog closes.
        this.trackO = track_o;
        screen.SetActive(true);
    }

    public void OkayClicked()
    {
        CheckHide();
        Track.TrackCounter("dialog", "", "", trackO, "okay");
    }
}
