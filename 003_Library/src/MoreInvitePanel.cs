/*
 * Shows a slide-up invite panel over the game board and sends a turn invitation through Messenger,
 * WhatsApp, SMS, email or the native share sheet. Enabling the panel pauses the game, turns the
 * camera off and disables the bottom HUD buttons. Hide undoes the pause and camera change and
 * deactivates the object once the close animation completes, and OnDisable then re-enables the HUD
 * buttons. Each share handler first calls AssignDelegateMethod: while the current game has no
 * short dynamic link, the handler is queued on OnDynamicLinkGenerationFinished and a loading
 * screen is shown; once the link exists, the panel hides and the message built by shareMessage is
 * sent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Library;
using Facebook.Unity;

public class MoreInvitePanel : MonoBehaviour {

    /// <summary>
    /// Parameterless handler type, used to queue the share handlers that are waiting for the short
    /// dynamic link.
    /// </summary>
    public delegate void voidMethod();               // Delegate that refers to voidMethod()
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened panel.
    /// </summary>
    public static MoreInvitePanel instance;
    GameObject panel;
    public GameObject popupPanel;
    /// <summary>
    /// Share handlers are added here with += while the short link is missing. The field is reset to
    /// null as soon as a handler finds the link present, which drops every queued handler.
    /// </summary>
    public voidMethod OnDynamicLinkGenerationFinished;

    string shareMessage
    {
        get
        {
            // Checking whether "DynamicShortLink" exists
            string inviteLink = "";
            if (isShortDynamicLinkGenerated(GameController.currentGame))
            {
                inviteLink = GameController.currentGame.DynamicLink;
            }
            else
            {
                inviteLink = GameController.currentGame.DynamicLongLink;
            }
            if (GameController.currentGame.TurnCount == 1)
            {
                KeyValuePair<string, string> wordScoreKeyValuePair = GameController.currentGame.GetWordScoreForLastPlayedTurn(GameController.currentGame.GetSelfInfo());
                string word = wordScoreKeyValuePair.Key;
                string score = wordScoreKeyValuePair.Value;

                if (word == ((int)Words.WordCheckResult.NOT_OWNED).ToString() || word == ((int)Words.WordCheckResult.TRIE_NOT_FOUND).ToString() || word == ((int)Words.WordCheckResult.NOT_VALID).ToString())
                {
                    inviteLink = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: " + inviteLink;
                }
                else
                {
                    // The quotes are added before substitution, so they appear around the word in
                    // the final message.
                    word = "\"" + word + "\"";
                    inviteLink = "I just played the word %WORD% for %SCORE% points.\nDownload Word Wars to play your turn!\nLink: " + inviteLink;
                    inviteLink = inviteLink.Replace("%WORD%", word);
                    inviteLink = inviteLink.Replace("%SCORE%", score);
                }
            }
            else
            {
                inviteLink = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: " + inviteLink;
            }
            return inviteLink;
        }
    }

    private MultiPlayerGame currentGame
    {
        get
        {
            return GameController.currentGame;
        }
    }

    public GameObject Panel
    {
        get
        {
            return panel;
        }
    }

    void Awake()
    {
        instance = this;
        // Cached so that the Panel property can return the panel's own GameObject.
        panel = gameObject;
    }
    void OnEnable()
    {
        GameController.data.paused = true;
        GameController.data.ToggleCamera(false);
        SoundController.data.playMoreOpen();
        // The child order matters here: child 0 must be the backdrop Image, and Hide also expects
        // child 1 to be the popup RectTransform.
        AnimationManager.Style.AnimateSlideupPanel(180, popupPanel, transform.GetChild(0).GetComponent<Image>(), null);
        // Closes the tile bag viewer if it is open, so it does not sit on top of the panel.
        if (GameController.data.tileBagViewer.activeSelf)
        {
            GameController.data.tileBagViewer.SetActive(false);
        }
        GameBoardBottomHUD.instance.ToggleSwapPassButtons(false);
        GameBoardBottomHUD.instance.EnableDisableAllButtons(false);
    }

    void OnDisable()
    {
        GameBoardBottomHUD.instance.EnableDisableAllButtons(true);
    }

    /// <summary>
    /// The same pattern appears in every share handler. InvitePanelOptionClicked is set before the
    /// link check, so it is recorded even when sending is deferred. Sending, quest progress and
    /// tracking only happen on a call where the short link already exists.
    /// </summary>
    public void MessengerClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;
        if (AssignDelegateMethod(MessengerClicked))
        {
            Util.SendMessengerMessage(shareMessage);

            // The generic SHARE task always advances. Then exactly one of SHARE_FROM_CONTACT or
            // SHARE_GAME advances, depending on whether the game was started from a contact
            // invite, and QuestUpdateInProgress is cleared afterwards.
            Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE);

            if (currentGame.isContactInviteGame())
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_FROM_CONTACT);
            }
            else
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_GAME);
            }
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "messenger");
        }
    }

    public void WhatsappClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;
        if (AssignDelegateMethod(WhatsappClicked))
        {
            Util.SendWhatsAppMessage(shareMessage);

            Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE);

            if (currentGame.isContactInviteGame())
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_FROM_CONTACT);
            }
            else
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_GAME);
            }
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "whatsapp");

        }

    }


    public void SMSClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;
        if (AssignDelegateMethod(SMSClicked))
        {
            // Passes an empty recipient, leaving the choice of recipient to the user in the
            // messaging app.
            Util.SendTextMessage(shareMessage, "");

            Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE);

            if (currentGame.isContactInviteGame())
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_FROM_CONTACT);
            }
            else
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_GAME);
            }
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "sms");

        }
    }


    public void EmailClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;
        if (AssignDelegateMethod(EmailClicked))
        {
            // Both the subject and the body are escaped with Util.MyEscapeURL, because they are
            // placed inside a mailto URL as query values.
            string formatMessage = "Let's play Word Wars";
            formatMessage = Util.MyEscapeURL(formatMessage);
            string turnInvitationLink = Util.MyEscapeURL(shareMessage);
            Application.OpenURL("mailto:?subject=" + formatMessage + "&body=" + turnInvitationLink);

            Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE);

            if (currentGame.isContactInviteGame())
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_FROM_CONTACT);
            }
            else
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_GAME);
            }
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "email");
        }
    }

    public void MoreOptionsClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;

        if (AssignDelegateMethod(MoreOptionsClicked))
        {
            Util.OpenNativeShareDialog(shareMessage, "game_board");
            Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE);

            if (currentGame.isContactInviteGame())
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_FROM_CONTACT);
            }
            else
            {
                Game.UpdateWeeklyQuestTaskProgress((int)Game.TASK_NAMES.SHARE_GAME);
            }
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "more");
        }
    }

    public void CloseClicked()
    {
        Hide();
    }

    public void Hide()
    {
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
        SoundController.data.playMoreClose();
        // Deactivation is deferred to the tween's OnComplete, so the close animation plays first
        // and OnDisable runs only afterwards.
        AnimationManager.Style.CloseSlideupPopup(transform.GetChild(1).GetComponent<RectTransform>().transform, transform.GetChild(0).GetComponent<Image>(), null).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        Track.TrackCounter("dialog", "", "", "invite", "close");
    }


    /// <summary>
    /// Returns true only when the game's DynamicLink is neither null nor empty.
    /// </summary>
    private bool isShortDynamicLinkGenerated(MultiPlayerGame mp)
    {
        //Checking whether "DynamicShortLink" exists
        if (string.IsNullOrEmpty(mp.DynamicLink))
        {
            return false;
        }
        return true;
    }


    /// <summary>
    /// Returns false and defers when the short link is missing. Returns true after hiding the panel
    /// when the link is present, so callers send only on true.
    /// </summary>
    private bool AssignDelegateMethod(voidMethod method)
    {
        // Checking whether <DynamicShortLink> is not found
        if (!isShortDynamicLinkGenerated(currentGame))
        {
            // Using += means repeated taps before the link arrives add the same handler more than
            // once.
            OnDynamicLinkGenerationFinished += method;
            GameController.data.ShowLoadingScreenForInvitePanel();
            return false;
        }
        else
        {
            // Removes a spinner left on screen by an earlier deferred attempt.
            if (GameController.data.spinnerLoadingScreen.activeSelf)
            {
                GameController.data.HideSpinnerLoadingScreen();
            }
            OnDynamicLinkGenerationFinished = null;
            Hide();
            return true;
        }
    }
}
