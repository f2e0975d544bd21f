/*
 * Shows a slide-up popup asking whether to accept chat from the current opponent. Initialize
 * caches the opponent's ref id, labels the mute button, fills the title and message with the
 * opponent's first name, and moves the message text into the chat panel. Both buttons log a
 * tracking event and stop with a notice when offline. Otherwise they raise the unmute or mute
 * event on ChatScreen, hide the moved message and call CheckHide.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class AllowChatPopupV1 : PopupScreen
{
    private string oppRefId = string.Empty;

    /// <summary>
    /// Set in Awake, so it points to the most recently awakened popup.
    /// </summary>
    public static AllowChatPopupV1 instance;

    [SerializeField] private GameObject panel;
    [SerializeField] private Image blackOverlay;

    [SerializeField] private WELRERENText titleText, messageText, muteButtonText;

    private const string MESSAGE_TEXT = " has sent you message,<br> continue?";

    private void Awake()
    {
        instance = this;
    }

    #region BaseScreen

    public override BaseScreen Initialize(params object[] parameters)
    {
        this.oppRefId = GameController.currentGame.GetOpponentRefId();

        // For example, a value of 8 gives "MUTE 8HRS" with no space before HRS.
        muteButtonText.text = "MUTE " + Runtime.ChatMuteForXHours.ToString() + "HRS";
        SetMessage();
        AlignMessage();

        Track.TrackCounter("dialog", "", "", "allow_chat", "view", "", "", "", "");

        return base.Initialize(parameters);
    }

    #endregion BaseScreen

    #region Button Actions

    public void YesButtonClicked()
    {
        // The tap is tracked before the internet check, so it is counted even when the action is
        // then refused offline.
        Track.TrackCounter("game", "", "chat", "accept", "", "", oppRefId, "", "");

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", Localization.LOCALIZATION_FROM_KEY.noInternet.ToString());
            return;
        }

        ChatScreen.RaiseOnUnMuteChatCalled();
        HideMessageText();
        CheckHide();
    }

    public void NotNowClicked()
    {
        Track.TrackCounter("game", "", "chat", "mute_main", "", "", oppRefId, "", "");

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", Localization.LOCALIZATION_FROM_KEY.noInternet.ToString());
            return;
        }

        ChatScreen.RaiseOnMuteChatCalled();
        HideMessageText();

        CheckHide();
    }

    /// <summary>
    /// Left empty so the hardware back button cannot dismiss the popup, and the player must choose
    /// an answer.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }

    #endregion Button Actions

    #region Animation

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // The caller's callback runs only after the closing slide animation completes.
        AnimationManager.Style.CloseSlideupPopupNew(panel).OnComplete(outroCallback.Invoke);
    }

    #endregion Animation

    private void SetMessage()
    {
        messageText.text = Util.getFirstName(GameController.currentGame.GetOpponentName(), true) + MESSAGE_TEXT;
        titleText.text = Util.getFirstName(GameController.currentGame.GetOpponentName(), true) + MESSAGE_TEXT;
        titleText.gameObject.SetActive(true);
    }

    public void AlignMessage()
    {
        // Once reparented, the message is no longer a child of the popup and is not destroyed with
        // it, so HideMessageText must hide it.
        messageText.transform.SetParent(ChatScreen.instance.chatPanelContainer.transform);
        messageText.transform.SetAsLastSibling();
    }

    public void HideMessageText()
    {
        messageText.transform.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Runs when the popup is destroyed, letting ChatScreen decide whether to show its
        // guideline.
        ChatScreen.instance.CheckAndShowGuideline();
    }
}
