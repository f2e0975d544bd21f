/*
 * Invite panel that lets the player share a link to the current game through Messenger, WhatsApp
 * or the native share dialog. Init pauses the game, turns the camera off, marks the invite panel
 * as shown, disables the bottom HUD buttons and picks a tracking tag that every later event
 * reuses. Each share button first needs the short dynamic link. If it is missing, the button's own
 * handler is added to onSuccessfullDynamicLinkGeneration, a loading screen is shown and nothing is
 * shared. Once the link exists, the panel closes and the message is sent, quest progress is
 * updated and tracking is recorded. ClosePanel undoes Init's pause, camera and button changes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using WellaLor;
using UnityEngine.SceneManagement;
using WELREREN;

public class GameBoardMoreInvitePanel : PopupScreen
{
    public static GameBoardMoreInvitePanel instance;

    [Space(25)]

    [Header("FOR ANIMATION")]
        public GameObject panel;
        public Image blackOverlay;
    private string trackG = "";

    /// <summary>
    /// Holds share handlers waiting for a short link. AssignDelegateMethod adds to it and clears it
    /// again once the link is present.
    /// </summary>
    public OnSuccessfullDynamicLinkGeneration onSuccessfullDynamicLinkGeneration;

    private MultiPlayerGame currentGame
    {
        get { return GameController.currentGame; }
    }

    private string shareMessage
    {
        get
        {
            string link = "";
            if (isShortDynamicLinkGenerated(GameController.currentGame))
                link = GameController.currentGame.DynamicLink;
            else
                link = GameController.currentGame.DynamicLongLink;

            if (GameController.currentGame.TurnCount == 1)
            {
                var move = GameController.currentGame.GetWordScoreForLastPlayedTurn(GameController.currentGame.GetSelfInfo());
                string word = move.Key;
                string score = move.Value;

                // if word is not real
                if (!MultiPlayerGame.IsWordMovePlayed(word))
                {
                    link = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: " + link;
                }
                else
                {
                    // The quotes are added before substitution, so %WORD% is replaced by the
                    // quoted word.
                    word = "\"" + word + "\"";
                    link = "I just played the word %WORD% for %SCORE% points.\nDownload Word Wars to play your turn!\nLink: " + link;
                    link = link.Replace("%WORD%", word);
                    link = link.Replace("%SCORE%", score);
                }

            }
            else
            {
                link = "I played my move. It’s your turn to play now.\nDownload Wordwars to continue our game!\nLink: " + link;
            }
            return link;
        }
    }

    void Awake() { instance = this; }

    public void ClosePanel()
    {
        SoundController.data.playMoreClose();
        GameBoardBottomHUD.instance.EnableDisableAllButtons(true);
        GameController.data.paused = false;
        GameController.data.ToggleCamera(true);
        Track.TrackCounter("dialog", "", "", "invite", "close", trackG);
        // Clearing this keeps the next AssignTrackG from reusing the "random_invite" tag.
        LocalSessionDataManager.fromRandomInvite = false;
        CheckHide();
    }

    /// <summary>
    /// Init runs before the base initialization, so the pause, camera and tracking state are set
    /// first.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        Init();
        return base.Initialize(parameters);
    }

    public void Init()
    {
        SoundController.data.playMoreOpen();
        GameController.data.paused = true;
        GameController.data.ToggleCamera(false);
        GameController.currentGame.InvitePanelShown = true;
        GameBoardBottomHUD.instance.ToggleSwapPassButtons(false);
        GameBoardBottomHUD.instance.EnableDisableAllButtons(false);
        AssignTrackG();
        Track.TrackCounter("dialog", "", "", "invite", "view", trackG);
    }

    /// <summary>
    /// Picks "ads_free" only when a last-seen day is recorded (non-zero) and equals today's
    /// DauDays, no ad-free days are running and no invite was sent for them. Otherwise it picks
    /// "random_invite" if the panel came from a random invite, and otherwise it leaves the tag
    /// empty. The ads_free check wins over random_invite.
    /// </summary>
    private void AssignTrackG()
    {
        trackG = "";
        if (LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo != 0L &&
             Game.DauDays == LocalSessionDataManager.LastSeenNoAdsOnInvitePopupDayNo &&
             !Game.AreAdFreeDaysOngoing() &&
              !LocalSessionDataManager.InviteSentForAdFreeDays)
        {
            trackG = "ads_free";
        }
        else if (LocalSessionDataManager.fromRandomInvite)
        {
            trackG = "random_invite";
        }
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPanel(0, panel, blackOverlay);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        // The method group outroCallback.Invoke is bound here, so a null callback throws at this
        // point rather than later.
        AnimationManager.Style.CloseSlideupPopup(panel.transform, blackOverlay, null).OnComplete(outroCallback.Invoke);
    }

    public void MessengerClicked()
    {
        SoundController.data.playTap();
        // Set before the link check, so the click counts even when sharing has to wait for the
        // link.
        GameController.currentGame.InvitePanelOptionClicked = true;

        if (AssignDelegateMethod(MessengerClicked))
        {
            Util.SendMessengerMessage(shareMessage);
            // Task 4 advances on every share, plus task 19 for contact-invite games or task 14
            // otherwise. QuestUpdateInProgress is then reset.
            Game.UpdateWeeklyQuestTaskProgress(4);
            if (currentGame.isContactInviteGame())
                Game.UpdateWeeklyQuestTaskProgress(19);
            else
                Game.UpdateWeeklyQuestTaskProgress(14);
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "messenger", trackG);
        }
    }

    /// <summary>
    /// Same flow as MessengerClicked, but shares through WhatsApp with the "whatsapp" tracking
    /// event.
    /// </summary>
    public void WhatsappClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;
        if (AssignDelegateMethod(WhatsappClicked))
        {
            Util.SendWhatsAppMessage(shareMessage);
            Game.UpdateWeeklyQuestTaskProgress(4);
            if (currentGame.isContactInviteGame())
                Game.UpdateWeeklyQuestTaskProgress(19);
            else
                Game.UpdateWeeklyQuestTaskProgress(14);
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "whatsapp", trackG);
        }
    }

    /// <summary>
    /// Same flow again, opening the native share dialog with the "game_board" source.
    /// </summary>
    public void MoreOptionsClicked()
    {
        SoundController.data.playTap();
        GameController.currentGame.InvitePanelOptionClicked = true;
        if (AssignDelegateMethod(MoreOptionsClicked))
        {
            Util.OpenNativeShareDialog(shareMessage, "game_board");
            Game.UpdateWeeklyQuestTaskProgress(4);
            if (currentGame.isContactInviteGame())
                Game.UpdateWeeklyQuestTaskProgress(19);
            else
                Game.UpdateWeeklyQuestTaskProgress(14);
            Game.QuestUpdateInProgress = false;
            Track.TrackCounter("dialog", "", "", "invite", "more", trackG);
        }
    }

    /// <summary>
    /// Returns false and registers callBack when the short link is missing. Each extra click while
    /// waiting adds the handler again, because += keeps duplicates. When the link exists it hides
    /// the spinner if shown, drops all pending handlers, closes the panel and returns true so the
    /// caller shares.
    /// </summary>
    private bool AssignDelegateMethod(OnSuccessfullDynamicLinkGeneration callBack)
    {
        if (!isShortDynamicLinkGenerated(currentGame))
        {
            onSuccessfullDynamicLinkGeneration += callBack;
            GameController.data.ShowLoadingScreenForInvitePanel();
            return false;
        }
        else
        {
            if (GameController.data.spinnerLoadingScreen.activeSelf)
                GameController.data.HideSpinnerLoadingScreen();
            // Cleared before ClosePanel so no stale handlers stay registered after this share.
            onSuccessfullDynamicLinkGeneration = null;
            ClosePanel();
            return true;
        }
    }

    bool isShortDynamicLinkGenerated(MultiPlayerGame mp)
    {
        if (string.IsNullOrEmpty(mp.DynamicLink))
            return false;
        else
            return true;
    }

    public delegate void OnSuccessfullDynamicLinkGeneration();

}
