/*
 * Wires three share buttons so each click sends a tracking event tagged with its channel, then
 * asks the broadcast controller to share the current game there; buttons stay inert until Init
 * runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BroadcastIncreaseYourVisibilitySection : MonoBehaviour
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]

    public Button whatsApp;
    public Button facebook;
    public Button others;

    public void Init()
    {
        // Clearing first lets Init be called again without stacking handlers, so one click still
        // yields one event and one share.
        whatsApp.onClick.RemoveAllListeners();
        facebook.onClick.RemoveAllListeners();
        others.onClick.RemoveAllListeners();

        // Listeners fire in the order added, so tracking precedes sharing.
        whatsApp.onClick.AddListener(() => SendClickTracking("whatsapp"));
        whatsApp.onClick.AddListener(() => BroadcastController.instance.ShareOnWhatsApp(GameController.currentGame));
        facebook.onClick.AddListener(() => SendClickTracking("fb"));
        facebook.onClick.AddListener(() => BroadcastController.instance.ShareOnFacebook(GameController.currentGame));
        others.onClick.AddListener(() => SendClickTracking("other"));
        others.onClick.AddListener(() => BroadcastController.instance.ShareOnOthers(GameController.currentGame));
    }

    /// <summary>
    /// The channel tag, such as "fb", goes in the second argument.
    /// </summary>
    public void SendClickTracking(string track_f = "")
    {
        BroadcastGameboardPopup.instance.SendTracking("share_broadcast", track_f, "");
    }
}
