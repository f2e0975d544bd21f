/*
 * Asks the player whether to allow chat with the current game's opponent. On initialize it shows
 * the opponent's image and first name in the message, logs a view event, then runs base
 * initialization. Each button logs its choice and, if online, raises a mute or unmute event on
 * ChatScreen before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using WellaLor;

public class AllowChatPopup : PopupScreen
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Image blackOverlay;
    [SerializeField]
    private TMP_Text messageText;
    [SerializeField]
    private Image playerImage;
    [SerializeField]
    private TMP_Text nameLetter;
    private const string MESSAGE_TEXT = "You have a new message from ";

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Both setup calls read the opponent from GameController.currentGame, so a current game
        // must exist first.
        SetImage();
        SetMessage();
        Track.TrackCounter("dialog", "", "", "allow_chat", "view", "", "", "", "");

        return base.Initialize(parameters);
    }

    public void YesButtonClicked()
    {
        Track.TrackCounter("dialog", "", "", "allow_chat", "continue", "", "", "", "");

        // When offline the popup stays open and no event is raised, so the player can try again.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        ChatScreen.RaiseOnUnMuteChatCalled();
        CheckHide();
    }

    public void NotNowClicked()
    {
        Track.TrackCounter("dialog", "", "", "allow_chat", "not_now", "", "", "", "");

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        ChatScreen.RaiseOnMuteChatCalled();
        CheckHide();
    }

    /// <summary>
    /// Left empty so the hardware back button cannot dismiss the popup without a choice.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {

    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(this.panel, this.blackOverlay);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(this.panel, this.blackOverlay).OnComplete(() => { outroCallback(); });
    }

    private void SetMessage()
    {
        messageText.text = MESSAGE_TEXT + Util.getFirstName(GameController.currentGame.GetOpponentName(), true);
    }

    private void SetImage()
    {
        LoadImage.instance.LoadLocalImage(this.playerImage, this.nameLetter, GameController.currentGame.GetOpponentRefId(), "", Util.getFirstName(GameController.currentGame.GetOpponentName(), true), "", null, true, 0, null, 0, true);
    }

    private void OnDestroy()
    {
        // Runs however the popup closes, and needs ChatScreen.instance to still exist.
        ChatScreen.instance.CheckAndShowGuideline();
    }
}
