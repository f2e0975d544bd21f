/*
 * Drives the weekly-quest header panel: it shows the current quest's title, badge, timer, sub-task
 * pointer, progress text and progress bar, and rewires one main button to suit the current
 * sub-task. Setup is the entry point and runs from Awake when a quest exists, and again on each
 * reroll event. Setup fills the texts and then calls SetupProgressBar and SetMainButtonBehaviour.
 * SetMainButtonBehaviour picks a Perform*Action helper by the sub-task type, and that helper adds
 * the click listeners and sets buttonString. Only after that does Setup copy buttonString into the
 * label, so the helpers must run first.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static GameEvents;

public class QuestCenterTopPanel : MonoBehaviour
{
    [SerializeField]
    private TMP_Text titleText;
    [SerializeField]
    private TMP_Text subtitleText;
    [SerializeField]
    private TMP_Text descriptionText;
    [SerializeField]
    private TMP_Text timerText;
    [SerializeField]
    private Image questBadge;
    [SerializeField]
    private List<Transform> currentSubTaskPointerPositions;
    [SerializeField]
    private Transform subQuestIdPointer;
    [SerializeField]
    private Button mainButton;
    [SerializeField]
    private TMP_Text playButtonText;

    /// <summary>
    /// The white colour tag wraps "DONE" as TMP rich text, so only that word is recoloured.
    /// </summary>
    private const string COLOR_OPENING_TAG_WHITE = "<color=#ffffff>";
    private const string COLOR_CLOSING_TAG = "</color>";
    /// <summary>
    /// The label chosen by the last Perform*Action or share branch. Setup copies it to the button,
    /// and SendButtonClickTracking reads it to pick a tracking value. When a branch sets nothing,
    /// the previous label stays.
    /// </summary>
    private string buttonString = string.Empty;
    private string track_f = string.Empty;
    private string track_o = string.Empty;
    [SerializeField]
    private ProgressBarQuest pbQ;


    /// <summary>
    /// Draws at once only when a quest is loaded; otherwise the panel waits for the reroll event.
    /// Both subscriptions use method groups, so OnDestroy can remove the same delegates.
    /// </summary>
    private void Awake()
    {
        if (WeeklyQuests.CurrentQuest != null)
            Setup(WeeklyQuests.CurrentQuest);

        GameEvents.onWeeklyQuestRerollCompleted += Setup;
        GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
    }

    /// <summary>
    /// Badge downloads are raised for any quest id, so the sprite is applied only when the id
    /// matches the quest currently shown.
    /// </summary>
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        if (WeeklyQuests.CurrentQuest != null)
        {
            if (WeeklyQuests.CurrentQuest.Id == id)
            {
                questBadge.sprite = s;
            }
        }
    }

    public void Setup(WeeklyQuest quest)
    {
        // A quest with id 0, no badge name and no description falls back to the fixed beginner
        // title and subtitle.
        if(quest.Id == 0 && string.IsNullOrEmpty(quest.BadgeName) && string.IsNullOrEmpty(quest.Description))
        {
            titleText.text = "Beginner's Quest";
            subtitleText.text = "Complete the tasks below and earn the Beginner's Badge!";
        }
        else
        {
            titleText.text = quest.BadgeName;
            subtitleText.text = quest.Description;
        }
        timerText.text = Util.GetQuestTime(quest.EndTs, false);
        questBadge.sprite = WeeklyQuests.GetSpriteForQuestId(quest.Id);

        //Pointer Logic
        subQuestIdPointer.gameObject.SetActive(true);
        // Game.CurrentQuestSubId indexes both the pointer anchors and quest.Quests, so it must be
        // a valid index into each list.
        subQuestIdPointer.localPosition = currentSubTaskPointerPositions[Game.CurrentQuestSubId].localPosition;

        // A finished quest shows the info of its last sub-task, followed by the white "DONE" tag.
        if (quest.QuestCompleted)
        {
            descriptionText.text = quest.Quests[quest.Quests.Count - 1].GetReadableInfo();
            descriptionText.text += ". - " + COLOR_OPENING_TAG_WHITE + "DONE" + COLOR_CLOSING_TAG;
        }
        else
        {
            descriptionText.text = quest.Quests[Game.CurrentQuestSubId].GetReadableInfo();
            int currentProgressValue = 0;
            int questValue = 0;
            // A failed TryParse leaves the value at 0. For example, progress "3" with QuestInfo
            // "5" appends ". - 3/5", and an unparsable progress appends ". - 0/5".
            int.TryParse(Game.CurrentQuestProgress, out currentProgressValue); ;
            int.TryParse(quest.Quests[Game.CurrentQuestSubId].QuestInfo, out questValue);
            descriptionText.text += ". - " + currentProgressValue + "/" + questValue;
        }

        // SetMainButtonBehaviour must run before the label assignment below, because it is what
        // sets buttonString.
        SetupProgressBar();
        SetMainButtonBehaviour();
        playButtonText.text = buttonString;
    }

    /// <summary>
    /// Parses the same pair as Setup but as floats, so fractional progress such as 0.5 reaches the
    /// bar. It reads WeeklyQuests.CurrentQuest rather than Setup's argument.
    /// </summary>
    private void SetupProgressBar()
    {
        float currentProgressValue = 0;
        float questValue = 0;
        float.TryParse(Game.CurrentQuestProgress, out currentProgressValue);
        float.TryParse(WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].QuestInfo, out questValue);
        pbQ.Init(currentProgressValue, questValue);
    }

    private void SetMainButtonBehaviour(bool fromQuestPanel = false)
    {
        // Clears the listeners added at runtime, so repeated Setup calls after rerolls or progress
        // updates do not stack click actions.
        mainButton.onClick.RemoveAllListeners();

        int ck = WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].Type;

        // A completed quest always gets the share action, whatever the sub-task type.
        if (WeeklyQuests.CurrentQuest.QuestCompleted)
        {
            mainButton.onClick.AddListener(() => OtherShare(WeeklyQuests.CurrentQuest));
            buttonString = "SHARE";
        }
        else
        {
            switch (ck)
            {
                case 1:
                case 2:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case QuestType.BINGO_BLAST:
                case QuestType.FREEZE:
                case QuestType.CHAT_IN_GAME:
                case 17:
                case 18:
                    PerformPlayNowAction(ck);
                    break;
                case QuestType.TODAY_START_GAME:
                    PerformStartGameAction();
                    break;
                case QuestType.MAKE_MOVE_AND_PASS_TURN:
                    PeformPlayTurnAndMakeMoveAction();
                    break;
                case QuestType.INVITE_NOW:
                case 5:
                case QuestType.SHARE_PROFILE:
                case QuestType.SHARE_EXISTING_GAME:
                case QuestType.SEND_MESSAGE:
                    PerformInviteNowAction(ck);
                    break;
                case QuestType.MAKE_VICTORY_SHARE:
                    PerformVictoryShareAction();
                    break;
                case QuestType.CREATE_BROADCAST:
                    PerformCreateBroadcastAction();
                    break;
                case QuestType.JOIN_BROADCAST:
                    PerformJoinBroadcastAction();
                    break;
                case 22:
                    PerformUseAllianceAction();
                    break;
                // An unlisted type adds no action listener and leaves buttonString as it was.
                default:
                    break;
            }
        }

        // These are added after the action listeners, so a click runs the action first, then the
        // tracking and the tap sound.
        mainButton.onClick.AddListener(SendButtonClickTracking);
        mainButton.onClick.AddListener(SoundController.data.playTap);
    }

    public void OnPressPlay()
    {
    }

    private void OnDestroy()
    {
        GameEvents.onWeeklyQuestRerollCompleted -= Setup;
        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;
    }

    #region Button Actions

    /// <summary>
    /// Builds a static image key from the quest id, plus a message of the player's first name and
    /// the badge name with spaces turned into commas. The internet check comes before any share.
    /// </summary>
    private void OtherShare(WeeklyQuest currentQuest)
    {
        string br_img_key = "ww_static_quest_" + currentQuest.Id;
        string subText = WeeklyQuests.CurrentQuest.BadgeName;
        string underscoreBadge = subText.Replace(" ", ",");
        string share_msg = Util.getFirstName(Game.Name) + ":" + underscoreBadge;

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        if (currentQuest.QuestCompleted == true)
        {
            UIController.instance.ShareWithStaticImage(
                    "",
                    "",
                    br_img_key,
                    share_msg,
                    PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"),
                    6,
                    "quest"
                );
            return;
        }

        string msg = string.Empty;

        // Milestone text exists only for sub ids 1 and 2; any other id shares an empty message.
        if (Game.CurrentQuestSubId == 1)
            msg = "First Milestone completed. Join me and let's complete %QUEST_NAME% quest together";
        else if (Game.CurrentQuestSubId == 2)
            msg = " Two down, One to go! I am on my way to earning %QUEST_NAME% badge.";

        msg = msg.Replace("%QUEST_NAME%", currentQuest.BadgeName);

        Util.ShareTo("", PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"), msg, "", "quest_center");
    }

    /// <summary>
    /// Acts only while the progress is below the parsed target. Once the target is met, no listener
    /// is added and the label is not updated.
    /// </summary>
    private void PerformInviteNowAction(int questType = -1)
    {
        float currentProgressValue = 0;
        float questValue = 0;
        float.TryParse(WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].QuestInfo, out questValue);
        float.TryParse(Game.CurrentQuestProgress, out currentProgressValue);

        if (currentProgressValue < questValue)
        {
            string message = Library.Strings.DYNAMIC_LINK_TEXT;
            string url = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");

            // Profile and victory shares get only a label here. Send-message adds its own listener
            // below. Every other type in this group also gets the generic share listener.
            if (questType == QuestType.SHARE_PROFILE || questType == QuestType.MAKE_VICTORY_SHARE)
            {
                buttonString = "SHARE";
            }
            else if (questType == QuestType.SEND_MESSAGE)
            {
                buttonString = "SEND";
            }
            else
            {
                if (questType == QuestType.SHARE_EXISTING_GAME)
                {
                    buttonString = "SEND";
                }
                else
                {
                    buttonString = "INVITE";
                }
                mainButton.onClick.AddListener(() => Util.ShareTo("", url, message, "", "quest"));
            }

            // For these two types the click also records progress locally, clears the in-progress
            // flag and re-runs Setup, in that order, so the panel redraws with the new count.
            if (questType == QuestType.INVITE_NOW || questType == QuestType.SHARE_EXISTING_GAME)
            {
                mainButton.onClick.AddListener(() => Game.UpdateWeeklyQuestTaskProgress(questType));
                mainButton.onClick.AddListener(SetQuestUpdateProgressToFalse);
                mainButton.onClick.AddListener(() => Setup(WeeklyQuests.CurrentQuest));
            }
            else if (questType == QuestType.SEND_MESSAGE)
            {
                mainButton.onClick.AddListener(() =>
                {
                    UIController.instance.ContactBookOptionClicked();
                });
            }
            else if (questType == QuestType.SHARE_PROFILE)
            {
                mainButton.onClick.AddListener(() =>
                {
                    UIController.instance.ProfileButtonClicked();
                    ProfileScreenV2.MyProfileShare();
                });
            }
        }
    }

    /// <summary>
    /// Opens a finished victorious game when one exists. Otherwise it falls back to the play-now
    /// routing, labelled "COMPLETE".
    /// </summary>
    private void PerformVictoryShareAction()
    {
        MultiPlayerGame mp = UIController.instance.GetCompletedGameWithVictory();
        if (mp != null)
        {
            buttonString = "SHARE";
            mainButton.onClick.AddListener(() => UIController.instance.ContinueGame(mp));
        }
        else
        {
            PerformPlayNowAction(QuestType.MAKE_VICTORY_SHARE);
        }
    }

    /// <summary>
    /// With no game in UIController.ymList the button opens game creation. Otherwise it opens the
    /// first game in the list, captured when Setup runs rather than at click time.
    /// </summary>
    private void PerformPlayNowAction(int questType)
    {
        MultiPlayerGame mpGame = null;
        List<MultiPlayerGame> mpGames = UIController.ymList;
        int count = mpGames.Count;
        //show multiplayer window if no battle is available
        if (count == 0)
        {
            mainButton.onClick.AddListener(ShowCreateGameScreen);
        }
        else //show scrabble board if a multiplayer game exists
        {
            //find first multiplayer game we need to play and show that game
            mpGame = mpGames[0];
            mainButton.onClick.AddListener(() =>
            {
                UIController.instance.ContinueGame(mpGame);
            });
        }

        //logic for buttons' text
        if (questType == QuestType.BINGO_BLAST || questType == QuestType.FREEZE)
        {
            buttonString = "USE";
        }
        else if (questType == QuestType.CHAT_IN_GAME)
        {
            buttonString = "CHAT";
        }
        else if (questType == QuestType.MAKE_VICTORY_SHARE)
        {
            buttonString = "COMPLETE";
        }
        else
        {
            buttonString = "PLAY";
        }
    }

    /// <summary>
    /// The board is hidden before the create screen opens, because listeners run in the order they
    /// were added.
    /// </summary>
    private void PerformStartGameAction()
    {
        mainButton.onClick.AddListener(HideScrabbleBoard);
        mainButton.onClick.AddListener(UIController.instance.ShowCreateGameScreen);
        buttonString = "START";
    }

    /// <summary>
    /// Progress 0 starts a new game, and progress 0.5 resumes the first listed game or creates one.
    /// Any other value adds no listener and keeps the previous label.
    /// </summary>
    private void PeformPlayTurnAndMakeMoveAction()
    {
        float currentProgressValue = 0;
        float.TryParse(Game.CurrentQuestProgress, out currentProgressValue);
        if (currentProgressValue == 0)
        {
            mainButton.onClick.AddListener(ShowCreateGameScreen);
            buttonString = "START";
        }
        else if (currentProgressValue == 0.5f)
        {
            MultiPlayerGame mpGame = null;
            List<MultiPlayerGame> mpGames = UIController.ymList;
            int count = mpGames.Count;
            //show multiplayer window if no battle is available
            if (count == 0)
            {
                mainButton.onClick.AddListener(ShowCreateGameScreen);
            }
            else //show scrabble board if a multiplayer game exists
            {
                //find first multiplayer game we need to play and show that game
                mpGame = mpGames[0];
                mainButton.onClick.AddListener(() => UIController.instance.ContinueGame(mpGame));
            }
            buttonString = "PLAY";
        }
    }

    /// <summary>
    /// When the game screen has the board open, it first closes a top smart-bot or solo-play
    /// animation popup, then hides the board and restores the main camera and canvas. It always
    /// ends by showing the create screen.
    /// </summary>
    private void ShowCreateGameScreen()
    {
        if (Util.CurScreen == (int)ScreenName.gameScreen && UIController.instance.scrabblePrefab.activeSelf)
        {
            if (GameController.data != null)
            {
                if (PSScreenManager.IsTopBaseScreenOfType(typeof(SmartBotAnimationPopup)))
                {
                    SmartBotAnimationPopup.RaiseOnFinishCloseAnimationPanel();
                }
                else if (PSScreenManager.IsTopBaseScreenOfType(typeof(SoloPlayAnimationPopup)))
                {
                    SoloPlayAnimationPopup.RaiseOnFinishCloseAnimationPanel();
                }
            }
            UIController.instance.scrabblePrefab.SetActive(false);
            UIController.instance.mainCamera.SetActive(true);
            UIController.instance.mainCanvas.SetActive(true);
        }
        UIController.instance.ShowCreateGameScreen();
    }

    /// <summary>
    /// Same board teardown as ShowCreateGameScreen but without opening the create screen. Off the
    /// board it performs a back action instead.
    /// </summary>
    private void HideScrabbleBoard()
    {
        if(Util.CurScreen == (int)ScreenName.gameScreen && UIController.instance.scrabblePrefab.activeSelf)
        {
            if (GameController.data != null)
            {
                if (PSScreenManager.IsTopBaseScreenOfType(typeof(SmartBotAnimationPopup)))
                {
                    SmartBotAnimationPopup.RaiseOnFinishCloseAnimationPanel();
                }
                else if (PSScreenManager.IsTopBaseScreenOfType(typeof(SoloPlayAnimationPopup)))
                {
                    SoloPlayAnimationPopup.RaiseOnFinishCloseAnimationPanel();
                }
            }
            UIController.instance.scrabblePrefab.SetActive(false);
            UIController.instance.mainCamera.SetActive(true);
            UIController.instance.mainCanvas.SetActive(true);
        }
        else
        {
            PSScreenManager.BackActionOnFocus();
        }
    }

    /// <summary>
    /// Uses the same game-or-create routing as PerformPlayNowAction, with the label "GO".
    /// </summary>
    private void PerformUseAllianceAction()
    {
        MultiPlayerGame mpGame = null;
        List<MultiPlayerGame> mpGames = UIController.ymList;
        int count = mpGames.Count;
        //show multiplayer window if no battle is available
        if (count == 0)
        {
            mainButton.onClick.AddListener(ShowCreateGameScreen);
        }
        else //show scrabble board if a multiplayer game exists
        {
            //find first multiplayer game we need to play and show that game
            mpGame = mpGames[0];
            mainButton.onClick.AddListener(() =>
            {
                UIController.instance.ContinueGame(mpGame);
            });
        }

        //logic for buttons' text

        buttonString = "GO";
    }

    /// <summary>
    /// Opens the multiple-game screen and then scrolls the broadcast panel to its join entry.
    /// </summary>
    private void PerformJoinBroadcastAction()
    {
        mainButton.onClick.AddListener(() =>
        {
            UIController.instance.ShowMultipleGameScreen();
            BroadcastController.instance.ShowBroadcastScrollPanel((int)BroadcastController.BroadcastItemIndex.JoinBroadcast);
        });

        //logic for buttons' text
        buttonString = "JOIN";
    }

    /// <summary>
    /// Opens the multiple-game screen and then scrolls the broadcast panel to its create entry.
    /// </summary>
    private void PerformCreateBroadcastAction()
    {
        mainButton.onClick.AddListener(() =>
        {
            UIController.instance.ShowMultipleGameScreen();
            BroadcastController.instance.ShowBroadcastScrollPanel((int)BroadcastController.BroadcastItemIndex.CreateBroadcast);
        });

        //logic for buttons' text
        buttonString = "CREATE";
    }

    //track string for button click
    private void SendButtonClickTracking()
    {
        // Only the labels listed here map to a tracking value. Other labels, such as "USE", "SEND"
        // or "GO", log an error and reuse the previous track_f.
        switch (buttonString)
        {
            case "See Badges":
                track_f = "badges";
                break;
            case "PLAY":
                track_f = "play_now";
                break;
            case "INVITE":
                track_f = "invite_now";
                break;
            case "START":
                track_f = "start_game";
                break;
            case "Continue":
                track_f = "continue";
                break;
            case "SHARE":
                track_f = "share";
                break;
            default:
                Debug.LogError("Wrong button string.." + buttonString);
                break;
        }
        Track.TrackCounter("dialog", "", "", track_o, track_f, "", "", "", "");
    }

    #endregion

    /// <summary>
    /// Added as a click listener after the local progress update, so the flag is cleared once that
    /// update has been requested.
    /// </summary>
    private void SetQuestUpdateProgressToFalse()
    {
        Game.QuestUpdateInProgress = false;
    }
}
