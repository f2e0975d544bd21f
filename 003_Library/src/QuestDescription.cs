/*
 * Runs a weekly-quest popup. Initialize unpacks the quest and a from-panel flag and passes them to
 * Init. Init reads the active sub-task's target and current score, fills the title, description
 * and progress texts, places the progress pointer, and wires the main and share buttons.
 * SetMainButtonBehaviour picks a click action and a label from the sub-task's quest type, and
 * SendButtonClickTracking later maps that same buttonString to a tracking value. When not opened
 * from the panel, Init first marks the previous sub-task done and hands the progress bar a
 * callback that re-runs Init in panel mode. Badge sprites arriving through GameEvents replace the
 * badge when their id matches the current quest.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using WellaLor;

using TMPro;
using System.Linq;

/// <summary>
/// The Description for each Weekly Quest goes here
/// </summary>
public class QuestDescription : PopupScreen
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened popup.
    /// </summary>
    public static QuestDescription instance;
    /// <summary>
    /// Only PeformPlayTurnAndMakeMoveAction reads this, comparing curScore against 0 (0.5 minus
    /// 0.5) and against 0.5.
    /// </summary>
    public const float PROGRESS_50_PERCENT = 0.5f;
    #region Private members

    /// <summary>
    /// Current dynamic score obtained during the quest
    /// </summary>
    private float curScore = 0;

    /// <summary>
    /// The target score of the quest
    /// </summary>
    private float targetScore = 0;

    /// <summary>
    /// Boolean to check if this quest is a first time quest
    /// or it a reappearence of the same quest
    /// </summary>
    private bool isFtue = false;

    /// <summary>
    /// Dialog origin label built in Init; SeeBadgeButtonClicked and SendButtonClickTracking reuse
    /// it for their tracking calls.
    /// </summary>
    string track_o = string.Empty;
    /// <summary>
    /// Current quest id as a string, sent with the view tracking in Init.
    /// </summary>
    string track_g = string.Empty;
    /// <summary>
    /// User cohort string, sent with the view tracking in Init.
    /// </summary>
    string track_s = string.Empty;
    /// <summary>
    /// Click label set by SendButtonClickTracking just before it tracks.
    /// </summary>
    string track_f = string.Empty;
    /// <summary>
    /// Set to the sub-quest id minus one only on the first view after play, and otherwise keeps its
    /// last value; OtherShare tracks with it as "wq_" plus this number.
    /// </summary>
    private int track_task_Id = 0;
    #endregion

    #region UI References
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]

    public TMP_Text title;
    /// <summary>
    /// Built up in Init and copied to title at the end of Init.
    /// </summary>
    private string questTitle = string.Empty;

    public TMP_Text questDesc;

    public TMP_Text questInfo;

    public Image badge;

    /// <summary>
    /// One marker per sub-task; Init caches their anchored positions so the main pointer can be
    /// placed by sub-task index.
    /// </summary>
    public Transform[] pointers;

    public TMP_Text buttonText;
    /// <summary>
    /// Serves both as the main button label and as the key that SendButtonClickTracking and
    /// SeeBadgeButtonClicked switch on, so a label edit changes the tracking. Init does not reset
    /// it, so a quest type matched by no case keeps the previous label.
    /// </summary>
    private string buttonString = string.Empty;

    /// <summary>
    /// The only pointer that moves; FillProgressBarNew re-anchors and repositions it for each
    /// sub-task.
    /// </summary>
    public GameObject mainPointer;

    public Button mainButton;
    public Button shareButton;

    public GameObject progressBar;
    [SerializeField]
    Image beginnerBadge;
    #endregion

    [Space]
    [Header("FOR ANIMATION")]
    public GameObject panel;
    /// <summary>
    /// Set to this popup's own GameObject in Awake.
    /// </summary>
    private GameObject screen;
    public GameObject Screen { get { return screen; } }
    public Image blackOverlay;
    /// <summary>
    /// Both builders are recreated on every Init, so a re-run does not append to old text.
    /// </summary>
    private StringBuilder questDescString;
    private StringBuilder questProgressString;
    #region private variables
    /// <summary>
    /// Filled in Init from pointers; valid indices run from 0 to pointers.Length - 1.
    /// </summary>
    private Vector3[] pointerPositions;
    // Cache for current active subTaskId
    private int subTaskId = 0;
    /// <summary>
    /// Stays -1 until the first Init and then holds the quest id shown.
    /// </summary>
    private int runningQuestId = -1;

    /// <summary>
    /// Serves both as the delay before the pointer moves and as the length of the move in
    /// PlayQuestChangeAnimation.
    /// </summary>
    private const float TIME_INTERVAL = 0.5f;
    /// <summary>
    /// SUB_QUEST_ID_1 and SUB_QUEST_ID_2 pick the share text in OtherShare.
    /// </summary>
    private const int SUB_QUEST_ID_0 = 0;
    private const int SUB_QUEST_ID_1 = 1;
    private const int SUB_QUEST_ID_2 = 2;
    #endregion

    #region Quest Start
    /// <summary>
    /// To initialize the Quest Description popup with all the info
    /// </summary>
    void Awake()
    {
        // Registers the singleton and the badge-download handler; OnDestroy removes the handler
        // again.
        instance = this;
        screen = this.gameObject;
        GameEvents.OnSuccessfullBadgeDownload += LoadBadgeForQuest;
    }

    /// <summary>
    /// parameters[0] must be a WeeklyQuest and parameters[1], when present, a bool. An empty array
    /// or a value of the wrong type throws before the base initialization runs.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        WeeklyQuest current_quest;
        bool fromQuestPanel = false;
        if (parameters.Length > 1)
            fromQuestPanel = (bool)parameters[1];
        current_quest = (WeeklyQuest)parameters[0];

        Init(current_quest, fromQuestPanel);
        return base.Initialize(parameters);
    }
    /// <summary>
    /// Reads global quest state through Game and WeeklyQuests, builds every text, and then tracks a
    /// view. fromQuestPanel true gives the progress view. False gives the "just finished a
    /// sub-task" view, which schedules a re-run of Init in panel mode.
    /// </summary>
    public void Init(WeeklyQuest currentQuest, bool fromQuestPanel = false)
    {
        questDescString = new StringBuilder();
        questProgressString = new StringBuilder();
        // Pointer positions are re-read on every Init, so the layout from the inspector drives
        // where the main pointer lands.
        pointerPositions = new Vector3[pointers.Length];
        for (int i = 0; i < pointerPositions.Length; i++)
        {
            pointerPositions[i] = pointers[i].GetComponent<RectTransform>().anchoredPosition;
        }
        badge.sprite = WeeklyQuests.GetSpriteForQuestId(currentQuest.Id);

        // Keyed to the global current quest rather than the argument; this code only ever switches
        // the beginner badge on.
        if (WeeklyQuests.CurrentQuest.Id == 0)
        {
            beginnerBadge.sprite = badge.sprite;
            beginnerBadge.gameObject.SetActive(true);
        }

        // Tracking fields are taken from the global current quest.
        track_g = WeeklyQuests.CurrentQuest.Id.ToString();

        track_s = Game.GetUserCohortString();

        // On a parse failure the target becomes 0. The parse uses the current culture, so a
        // QuestInfo of "3" gives 3 but a comma decimal may not parse.
        float.TryParse(currentQuest.Quests[Game.CurrentQuestSubId].QuestInfo, out targetScore);

        // On a parse failure curScore becomes 0, which PeformPlayTurnAndMakeMoveAction then treats
        // as the START case.
        float.TryParse(Game.CurrentQuestProgress, out curScore);

        // Must come after the scores and subTaskId are set, because SetMainButtonBehaviour and the
        // Perform helpers read curScore, targetScore and subTaskId.
        subTaskId = Game.CurrentQuestSubId;
        runningQuestId = currentQuest.Id;
        SetMainButtonBehaviour(fromQuestPanel);
        if (fromQuestPanel) //The quest has been completed or the user is checking their quest progress
        {
            // if quest is completed
            if (currentQuest.QuestCompleted == true)
            {
                questTitle = currentQuest.BadgeName;
                questDescString.Append(currentQuest.Description);
                // A completed quest shows its last task as done, whatever the current sub-quest id
                // is.
                questProgressString.Append(currentQuest.Quests[currentQuest.Quests.Count - 1].GetReadableInfo());
                questProgressString.Append(": ");
                questProgressString.Append("<color=#0ca500ff>DONE</color>");
                // A completed quest fills the bar with the stored score against the current
                // sub-task's target.
                FillProgressBarNew(curScore, targetScore, true, true);
            }
            else
            {
                if (currentQuest.Id == 0)
                {
                    questTitle = "Beginner's Quest";
                    questDescString.Append("Complete the tasks below and earn the Beginner's Badge!");
                    questProgressString.Append(currentQuest.Quests[subTaskId].GetReadableInfo());
                    questProgressString.Append(": ");
                    // The casts truncate, so a score of 2.7 against a target of 3 reads "2/3".
                    questProgressString.Append((int)curScore);
                    questProgressString.Append("/");
                    questProgressString.Append((int)targetScore);
                }
                else
                {
                    questTitle = currentQuest.BadgeName;
                    subTaskId = Game.CurrentQuestSubId;
                    questDescString.Append(currentQuest.Description);
                    questProgressString.Append(currentQuest.Quests[subTaskId].GetReadableInfo());
                    questProgressString.Append(": ");
                    questProgressString.Append((int)curScore);
                    questProgressString.Append("/");
                    questProgressString.Append((int)targetScore);
                }
                FillProgressBarNew(curScore, targetScore, false, true);
            }
        }
        else  // The quest has been majorly completed
        {
            // In this view the previous sub-task is the one just finished. For example, subTaskId
            // 2 shows Quests[1] as DONE, and subTaskId 0 is clamped so Quests[0] is shown.
            int tempSubTaskId = subTaskId - 1;
            if (tempSubTaskId == -1)
            {
                tempSubTaskId = 0;
            }
            if (runningQuestId == 0)
            {
                questTitle = "Beginner's Quest";
                questDescString.Append("Complete the tasks below and earn the Beginner's Badge!");
            }
            else
            {
                questTitle = currentQuest.BadgeName;
                questDescString.Append(currentQuest.Description);
            }
            questProgressString.Append(currentQuest.Quests[tempSubTaskId].GetReadableInfo());
            questProgressString.Append(": ");
            questProgressString.Append("<color=#0ca500ff>DONE</color>");
            // The bar is filled for the new sub-task before the completion animation is requested.
            FillProgressBarNew(curScore, targetScore);
            // The callback re-runs Init in panel mode so the popup switches to the next task's
            // progress. Buttons are not duplicated on that re-run, because SetMainButtonBehaviour
            // and CheckAndShowShareButton clear their listeners first.
            progressBar.GetComponent<ProgressBarQuest>().LevelCompleteAnimationSequence(0, this, () =>
            {
                Init(WeeklyQuests.CurrentQuest, true);

            });
        }

        // All texts are pushed to the UI only after every branch has built its strings.
        title.text = questTitle;
        questDesc.text = questDescString.ToString();
        questInfo.text = questProgressString.ToString();
        buttonText.text = buttonString;
        int id = Game.CurrentQuestSubId;
        // Runs after SetMainButtonBehaviour, so button visibility is decided after the listeners
        // are wired.
        CheckAndShowShareButton();


        //Track Tutorial Popup Here
        //if orginaiting from  Description popup not start game
        if (fromQuestPanel == false && Util.CurScreen == 3) // if popup first view after play
        {
            // For example, a weekly quest on sub-quest 2 tracks "wq_1", naming the task just done;
            // the beginner quest uses the "bq_" prefix.
            track_o = string.Empty;
            track_task_Id = Game.CurrentQuestSubId - 1;
            if (currentQuest.Id == 0)
            {
                track_o = "bq_" + track_task_Id.ToString();
            }
            else
            {
                track_o = "wq_" + track_task_Id.ToString();
            }
            Track.TrackCounter("dialog", "", "", track_o, "view", track_g, track_s);
        }
        else //after completion quest or Game.CurrentQuestSubId == 1
        {
            // Without a task suffix, only the quest kind is tracked.
            if (currentQuest.Id == 0)
            {
                track_o = "bq";
            }
            else
            {
                track_o = "wq";
            }
            Track.TrackCounter("dialog", "", "", track_o, "view", track_g, track_s);
        }
        // Moves the popup last among its siblings so it draws above them, including after the
        // re-run from the animation callback.
        transform.SetAsLastSibling(); //To make sure this popup is at the end again
    }
    public override void PostShow()
    {
        // Records the current quest's StartTs under QUEST_POPUP_SURFACING and saves the prefs at
        // once.
        PlayerPrefs.SetString("QUEST_POPUP_SURFACING", WeeklyQuests.CurrentQuest.StartTs.ToString());
        PlayerPrefs.Save();

        // Adding "" turns the numeric quest Type into the string the tracker takes; the sub-quest
        // id indexes Quests, so it must be in range.
        Track.TrackCounter("wq", "assign", "wq_" + Game.CurrentQuestSubId, WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].Type + "", "", WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].QuestInfo);
    }
    /// <summary>
    /// Toggles only raycast targeting on the button images, so the buttons stay visible but can't
    /// be clicked while value is false. A missing Image is skipped.
    /// </summary>
    public void ToggleInteractables(bool value)
    {
        Image mb_img = mainButton.GetComponent<Image>();
        Image sb_img = shareButton.GetComponent<Image>();
        if (mb_img != null)
        {
            mb_img.raycastTarget = value;
        }
        if (sb_img != null)
        {
            sb_img.raycastTarget = value;
        }
    }
    /// <summary>
    /// An incomplete quest keeps the main button and shows share only once at least one sub-task is
    /// done (sub id above 0). A completed quest hides the main button and always shows share.
    /// </summary>
    void CheckAndShowShareButton()
    {
        if (WeeklyQuests.CurrentQuest.QuestCompleted == false)
        {
            mainButton.gameObject.SetActive(true);
            if (Game.CurrentQuestSubId > 0)
            {
                shareButton.gameObject.SetActive(true);
            }
            else
            {
                shareButton.gameObject.SetActive(false);
            }
        }
        else
        {
            mainButton.gameObject.SetActive(false);
            shareButton.gameObject.SetActive(true);
        }
        // The listener is cleared first so repeated Init calls leave exactly one share handler.
        shareButton.onClick.RemoveAllListeners();
        shareButton.onClick.AddListener(() => OtherShare(WeeklyQuests.CurrentQuest));
    }
    #endregion

    #region Update progress1
    /// <summary>
    /// The two flag parameters are accepted here, but the bar only gets the score and target.
    /// </summary>
    private void FillProgressBarNew(float currProgress, float target, bool isQuestComplete = false, bool fromQuestPanel = false)
    {
        // send the score to ProgressBarQuest.cs
        // THIS WILL FILL THE PROGRESSBAR
        progressBar.GetComponent<ProgressBarQuest>().Init(currProgress, target);
        // move the main pointer as the main pointer is the only thing moving in the progress bar across animations
        SetMainPointerAnchor(subTaskId, RectTransformTool.AnchorPreset.TopLeft);
        // subTaskId must index pointerPositions, or this throws.
        mainPointer.GetComponent<RectTransform>().anchoredPosition = GetAnchorPositionForTaskId(subTaskId);
    }

    /// <summary>
    /// With anchorArgument left false, as in FillProgressBarNew, anchorOverride is not consulted
    /// and the preset comes from MainPointerAnchorBySubTaskId.
    /// </summary>
    public void SetMainPointerAnchor(int taskId, RectTransformTool.AnchorPreset anchorOverride = default(RectTransformTool.AnchorPreset), bool anchorArgument = false)
    {
        if (anchorArgument == false)
        {
            RectTransformTool.AnchorPreset anchorPreset = MainPointerAnchorBySubTaskId(taskId);
            RectTransformTool.SetAnchorPreset(mainPointer.GetComponent<RectTransform>(), anchorPreset);
        }
        else
        {
            RectTransformTool.SetAnchorPreset(mainPointer.GetComponent<RectTransform>(), anchorOverride);
        }
    }

    public Vector2 GetAnchorPositionForTaskId(int taskId)
    {
        return pointerPositions[taskId];
    }

    // Because anchors hold the position of the rect transform, the pivot point should be TopLeft
    // this RectTransformTool.AnchorPreset.TopLeft should only be used if anchors are held against progress showing x positions
    public RectTransformTool.AnchorPreset MainPointerAnchorBySubTaskId(int taskId)
    {
        // Maps the three sub-tasks onto left, center and right of the bar. Any other id logs an
        // error and falls back to BottomCenter.
        switch (taskId)
        {
            case 0:
                return RectTransformTool.AnchorPreset.MiddleLeft;
            case 1:
                return RectTransformTool.AnchorPreset.MiddleCenter;
            case 2:
                return RectTransformTool.AnchorPreset.MiddleRight;
            default:
                Logger.LogError(PSLogType.QUEST, "Wrong subtask id passed");
                return RectTransformTool.AnchorPreset.BottomCenter;
        }
    }
    #endregion

    #region helper functions
    /// <summary>
    /// Starts with both positions at zero and waits TIME_INTERVAL before starting the sound. It
    /// then interpolates mainPointer's local position over TIME_INTERVAL seconds of frame time and
    /// rewrites the progress text for subTaskId.
    /// </summary>
    IEnumerator PlayQuestChangeAnimation(float progress)
    {
        int nextPointer = -1;
        Vector3 currPointerPos = Constants.VECTOR3_ZERO;
        Vector3 nextPointerPos = Constants.VECTOR3_ZERO;
        mainPointer.transform.localPosition = currPointerPos;
        yield return new WaitForSeconds(TIME_INTERVAL);

        // Started as its own coroutine so the sound does not hold up the pointer movement.
        StartCoroutine(PlaySound());

        int start = 0;
        // The timer starts at start * duration, which is 0, so timeProgress runs from 0 up to just
        // under 1.
        for (float duration = TIME_INTERVAL, timer = start * duration; timer < duration; timer += Time.deltaTime)
        {
            float timeProgress = timer / duration;
            mainPointer.transform.localPosition = Vector3.Lerp(currPointerPos, nextPointerPos, timeProgress);
            yield return null;
        }
        // Snaps to the end position, because the loop exits before timeProgress reaches 1.
        mainPointer.transform.localPosition = nextPointerPos;
        questProgressString = new StringBuilder();
        questProgressString.Append(WeeklyQuests.CurrentQuest.Quests[subTaskId].GetReadableInfo());
        questProgressString.Append(": ");
        questProgressString.Append((int)curScore);
        questProgressString.Append("/");
        questProgressString.Append((int)targetScore);
        questInfo.text = questProgressString.ToString();
    }

    /// <summary>
    /// Plays the task-complete sound once and then ends after one frame.
    /// </summary>
    IEnumerator PlaySound()
    {
        SoundController.data.playtaskComplete();
        yield return null;
    }

    // Close button action
    /// <summary>
    /// Closes the Quest Description popup.
    /// Once done with showing all the animations and updating the progress bar.
    /// </summary>
    public void CloseQuestDescPopup()
    {
        // Dismisses first; the chat suggestion check runs only when Util.CurScreen is 3 and a
        // GameController exists.
        DismissQuestDescPopup();
        // Checking if any pending chat popup is available / not SEEN and we are at the right 
        //     moment for this popup to show!
        if (Util.CurScreen == 3 && GameController.data != null)
        {
            GameController.data.CheckAndShowChatSuggestionsPopupVar1(true);
        }
    }

    public void DismissQuestDescPopup()
    {
        SoundController.data.playTap();
        // A pending bot animation is invoked once, only when Util.CurScreen is 3 and the opponent
        // ref id matches the literal shown or the game is solo. In every other case the callback
        // is cleared without being run, so it cannot fire later.
        if (Util.CurScreen == 3 && GameController.showBotAnimation != null && (GameController.currentGame.GetOpponentRefId().Equals("%BOT%") || GameController.currentGame.isSoloPlayGame()))
        {
            GameController.showBotAnimation();
            GameController.showBotAnimation = null;
        }
        else if (GameController.showBotAnimation != null)
        {
            GameController.showBotAnimation = null;
        }
        CheckHide();
    }

    /// <summary>
    /// Hides the popup without the tap sound and without touching the pending bot animation.
    /// </summary>
    public void DismissQuestDescPopupWithoutAnimation()
    {
        CheckHide();
    }

    /// <summary>
    /// The label comparisons must match buttonString exactly. Any other label only hides the popup.
    /// </summary>
    public void SeeBadgeButtonClicked()
    {
        if (buttonString == "See Badges")
        {
            UIController.instance.ShowBadgeScreen();
            Track.TrackCounter("dialog", "", "", track_o, "see_badges");
        }
        else if (buttonString == "Continue")
        {
            if (Util.CurScreen == 3)
            {
                Track.TrackCounter("dialog", "", "", track_o, "continue");
            }
        }
        CheckHide();
    }

    /// <summary>
    /// Restores the game state the popup paused (camera, pause flag, touch-blocking layer) when
    /// Util.CurScreen is 3. It also clears BingoPopup's pending-quest flag and resets the badge
    /// scale.
    /// </summary>
    private void OnDisable()
    {
        badge.GetComponent<RectTransform>().transform.localScale = Vector3.one;
        if (Util.CurScreen == 3 && GameController.data != null)
        {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
            GameController.data.ignoreTouchLayer.SetActive(false);
        }

        BingoPopup.willShowQuestPopup = false;
        badge.GetComponent<RectTransform>().transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Handles late badge downloads; a sprite for any other quest id is ignored.
    /// </summary>
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        if (WeeklyQuests.CurrentQuest.Id == id)
        {
            badge.sprite = s;
        }
    }
    /// <summary>
    /// Unsubscribes the handler added in Awake, so the event does not keep calling a destroyed
    /// popup.
    /// </summary>
    public void OnDestroy()
    {

        GameEvents.OnSuccessfullBadgeDownload -= LoadBadgeForQuest;

    }

    /// <summary>
    /// UnityEvent runs listeners in the order they were added, so a click dismisses first, then
    /// runs the type-specific action, then sends tracking last.
    /// </summary>
    void SetMainButtonBehaviour(bool fromQuestPanel = false)
    {
        mainButton.onClick.RemoveAllListeners();
        mainButton.onClick.AddListener(DismissQuestDescPopup);
        // The quest type comes from Quests[subTaskId] of the global current quest, so subTaskId
        // must be within its Quests list.
        int questType = WeeklyQuests.CurrentQuest.Quests[subTaskId].Type;
        if (WeeklyQuests.CurrentQuest.QuestCompleted == true)
        {
            mainButton.onClick.AddListener(() => OtherShare(WeeklyQuests.CurrentQuest));
            buttonString = "Share";
        }
        else if (fromQuestPanel == true || WeeklyQuests.CurrentQuest.Id == 0)
        {
            switch (questType)
            {
                case QuestItems.QuestType.PlayNewOnlineGame:
                case QuestItems.QuestType.PlayGameWithAlliance:
                case QuestItems.QuestType.PlayRandomGame:
                case QuestItems.QuestType.PlayClassicGame:
                case QuestItems.QuestType.PlayPowerGame:
                case QuestItems.QuestType.PlayPowerupGame:
                case QuestItems.QuestType.PlayThemedGame:
                case QuestItems.QuestType.UsePowerUps:
                case QuestItems.QuestType.UseBingoWord:
                case QuestItems.QuestType.ChatInAGame:
                case QuestItems.QuestType.WinPowerModeGame:
                case QuestItems.QuestType.WinPowerupGames:
                    PerformPlayNowAction(questType);
                    break;
                case QuestItems.QuestType.StartOnlineGame:
                    PerformStartGameAction();
                    break;
                case QuestItems.QuestType.PlayOnline:
                    PeformPlayTurnAndMakeMoveAction();
                    break;
                case QuestItems.QuestType.AddFriend:
                case QuestItems.QuestType.AddAlliance:
                case QuestItems.QuestType.RefereFriendViaSharing:
                case QuestItems.QuestType.InviteFriendToAGame:
                case QuestItems.QuestType.MakeYourRefCodeKnown:
                    PerformInviteNowAction(questType);
                    break;
                case QuestItems.QuestType.WinOnlineGame:
                    PerformVictoryShareAction();
                    break;
                case QuestItems.QuestType.Broadcast:
                    PerformCreateBroadcastAction();
                    break;
                case QuestItems.QuestType.JoinBroadcast:
                    PerformJoinBroadcastAction();
                    break;
                case QuestItems.QuestType.UseAlliance:
                    PerformUseAllianceAction();
                    break;
                default:
                    break;
            }
        }
        else
        {
            // From view quest progress, show buttons
            buttonString = "Continue";
        }
        // Added after every branch, so tracking also runs for the Continue and Share labels.
        mainButton.onClick.AddListener(SendButtonClickTracking);
    }

    /// <summary>
    /// Continues the first game in UIController.ymList if there is one; with an empty list it opens
    /// the create-game screen.
    /// </summary>
    private void PerformUseAllianceAction()
    {
        MultiPlayerGame mpGame = null;
        List<MultiPlayerGame> ymList = UIController.ymList;
        int ymCount = ymList.Count;
        if (ymCount == 0)
        {
            mainButton.onClick.AddListener(ShowCreateGameScreen);
        }
        else
        {
            mpGame = ymList[0];
            mainButton.onClick.AddListener(() =>
            {
                UIController.instance.ContinueGame(mpGame);
                CheckHide();
            });
        }
        buttonString = "Go Now!";
    }

    /// <summary>
    /// Hides whatever tweened screen is on top before joining a random broadcast.
    /// </summary>
    private void PerformJoinBroadcastAction()
    {
        mainButton.onClick.AddListener(() =>
        {
            PSScreenManager.GetTopMostTweenedScreen().CheckHide();
            BroadcastController.instance.JoinRandomBroadcast(null, false);
        }
        );
        buttonString = "Join Now!";
    }

    /// <summary>
    /// Opens the multiple-game screen and then the broadcast scroll panel at index 0.
    /// </summary>
    private void PerformCreateBroadcastAction()
    {
        mainButton.onClick.AddListener(() =>
        {
            UIController.instance.ShowMultipleGameScreen();
            BroadcastController.instance.ShowBroadcastScrollPanel(0, null);
        }
        );
        buttonString = "Create Now!";

    }

    /// <summary>
    /// Opens the profile screen and tracks it with the see_badges action.
    /// </summary>
    private void ShowProfileScreen()
    {
        UIController.instance.ProfileButtonClicked(false, "");
        Track.TrackCounter("dialog", "", "", track_o, "see_badges");
    }

    /// <summary>
    /// The board is hidden before the create-game screen opens, because the two listeners run in
    /// the order they were added.
    /// </summary>
    private void PerformStartGameAction()
    {
        mainButton.onClick.AddListener(HideScrabbleBoard);
        mainButton.onClick.AddListener(UIController.instance.ShowCreateGameScreen);
        buttonString = "START";
    }

    /// <summary>
    /// Acts only on screen 3 while the board prefab is active. It first lets any bot or solo
    /// animation popup on top finish its close, then swaps back to the main camera and canvas.
    /// </summary>
    private void HideScrabbleBoard()
    {
        if (Util.CurScreen == 3 && UIController.instance.scrabblePrefab.activeSelf)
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
    }

    /// <summary>
    /// Click target: the first game in ymList, or the create-game screen when the list is empty.
    /// The label depends on the type; WinOnlineGame reaches here from PerformVictoryShareAction and
    /// gets "COMPLETE".
    /// </summary>
    private void PerformPlayNowAction(int questType)
    {
        MultiPlayerGame mpGame = null;
        List<MultiPlayerGame> ymList = UIController.ymList;
        int ymCount = ymList.Count;
        if (ymCount == 0)
        {
            mainButton.onClick.AddListener(ShowCreateGameScreen);
        }
        else
        {
            mpGame = ymList[0];
            mainButton.onClick.AddListener(() =>
            {
                UIController.instance.ContinueGame(mpGame);
                CheckHide();
            });
        }

        if (questType == QuestItems.QuestType.UsePowerUps || questType == QuestItems.QuestType.UseBingoWord)
        {
            buttonString = "USE";
        }
        else if (questType == QuestItems.QuestType.ChatInAGame)
        {
            buttonString = "CHAT";
        }
        else if (questType == QuestItems.QuestType.WinOnlineGame)
        {
            buttonString = "COMPLETE";
        }
        else
        {
            buttonString = "PLAY";
        }
    }

    /// <summary>
    /// Does nothing once curScore reaches targetScore, leaving no action listener and the previous
    /// label. The generic share listener is added only for AddFriend, AddAlliance and
    /// InviteFriendToAGame; referral and ref-code types get their own handlers below.
    /// </summary>
    private void PerformInviteNowAction(int questType = -1)
    {
        if (curScore < targetScore)
        {
            string dllMessage = Library.Strings.DYNAMIC_LINK_TEXT;
            string url = PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");
            if (questType == QuestItems.QuestType.WinOnlineGame || questType == QuestItems.QuestType.RefereFriendViaSharing)
            {
                buttonString = "SHARE";
            }
            else if (questType == QuestItems.QuestType.MakeYourRefCodeKnown)
            {
                buttonString = "SEND";
            }
            else
            {
                if (questType == QuestItems.QuestType.InviteFriendToAGame)
                {
                    buttonString = "SEND";
                }
                else
                {
                    buttonString = "INVITE";
                }
                mainButton.onClick.AddListener(() => Util.ShareTo("", url, dllMessage, "", "quest"));
            }

            if (questType == QuestItems.QuestType.AddFriend || questType == QuestItems.QuestType.InviteFriendToAGame)
            {
                // The progress update is added before the flag reset, so QuestUpdateInProgress is
                // cleared after the update call returns.
                mainButton.onClick.AddListener(() => Game.UpdateWeeklyQuestTaskProgress(questType, null));
                mainButton.onClick.AddListener(SetQuestUpdateProgressToFalse);
            }
            else if (questType == QuestItems.QuestType.MakeYourRefCodeKnown)
            {
                mainButton.onClick.AddListener(() =>
                {
                    DismissQuestDescPopupWithoutAnimation();
                    UIController.instance.ContactBookOptionClicked("");
                });
            }
            else if (questType == QuestItems.QuestType.RefereFriendViaSharing)
            {
                mainButton.onClick.AddListener(() =>
                {
                    DismissQuestDescPopupWithoutAnimation();
                    UIController.instance.ProfileButtonClicked(false, "");
                    ProfileScreenV2.MyProfileShare();
                });
            }
        }
    }

	/// <summary>
	/// Opens the first completed game with a victory if there is one; otherwise falls back to the
	/// play-now behaviour labelled "COMPLETE".
	/// </summary>
	private void PerformVictoryShareAction()
    {
        MultiPlayerGame mp = UIController.instance.GetCompletedGameWithVictory();
        if (mp == null)
        {
            PerformPlayNowAction(QuestItems.QuestType.WinOnlineGame);
        }
        else
        {
            buttonString = "SHARE";
            mainButton.onClick.AddListener(() => UIController.instance.ContinueGame(mp));
        }
    }

    private void SetQuestUpdateProgressToFalse()
    {
        Game.QuestUpdateInProgress = false;
    }

    /// <summary>
    /// curScore 0 gives a START button to the create-game screen. 0.5 gives a PLAY button to the
    /// first game in ymList, or to the create-game screen when the list is empty. Any other score
    /// adds no listener and keeps the previous label.
    /// </summary>
    void PeformPlayTurnAndMakeMoveAction()
    {
        if (curScore == PROGRESS_50_PERCENT - 0.5f)
        {
            mainButton.onClick.AddListener(ShowCreateGameScreen);
            buttonString = "START";
        }
        else if (curScore == PROGRESS_50_PERCENT)
        {
            MultiPlayerGame mpGame = null;
            List<MultiPlayerGame> ymList = UIController.ymList;
            int ymCount = ymList.Count;
            if (ymCount == 0)
            {
                mainButton.onClick.AddListener(ShowCreateGameScreen);
            }
            else
            {
                mpGame = ymList[0];
                mainButton.onClick.AddListener(() => UIController.instance.ContinueGame(mpGame));
            }
            buttonString = "PLAY";
        }
    }

    private void ShowCreateGameScreen()
    {
        UIController.instance.ShowCreateGameScreen();
    }

    /// <summary>
    /// Labels outside these cases, such as "USE", "CHAT" or "SEND", log an error and track with
    /// track_f unchanged.
    /// </summary>
    void SendButtonClickTracking()
    {
        switch (buttonString)
        {
            case "See Badges": track_f = "badges"; break;
            case "PLAY": track_f = "play_now"; break;
            case "INVITE": track_f = "invite_now"; break;
            case "START": track_f = "start_game"; break;
            case "Continue": track_f = "continue"; break;
            case "Share": track_f = "share"; break;
            default: Debug.LogError("Wrong button string.." + buttonString); break;
        }
        Track.TrackCounter("dialog", "", "", track_o, track_f);
    }

    #endregion helper functions
    /// <summary>
    /// Shares the quest with a badge-named text. A completed quest shares a static image with the
    /// bingo link; an incomplete one shares milestone text with the constant link. Without internet
    /// it only shows a notification.
    /// </summary>
    void OtherShare(WeeklyQuest currentQuest)
    {
        // For example, quest id 5 gives "ww_static_quest_5".
        string imgName = string.Format("ww_static_quest_{0}", currentQuest.Id);

        string badgeWithSpace = WeeklyQuests.CurrentQuest.BadgeName;


        // The comma-joined badge name goes in the share link, where a space would end it.
        string badgeWithComma = badgeWithSpace.Replace(" ", ",");
        // The capsule is the player's first name, a colon, and the comma-joined badge name; for
        // example, a badge "Word Master" becomes "Word,Master".
        string capsuleText = Util.getFirstName(Game.Name, false) + ":" + badgeWithComma;
        // Tracked before the connectivity check, so it is sent even when the share fails for lack
        // of internet.
        Track.TrackCounter("dialog", "", "", "wq_" + track_task_Id, "share");

        if (!UIController.instance.CheckForInternet(false))
        {
            // shows notification that there is no internet connection
            UIController.instance.ShowInPlayNotif("", "noInternet");

        }
        else
        {
            if (currentQuest.QuestCompleted == true)
            {
                UIController.instance.ShareWithStaticImage("", "", imgName, capsuleText, PlayerPrefs.GetString("BINGO_DYNAMIC_LINK"), 6, "quest");
            }
            else// application level share :)
            {
                string shareText = string.Empty;
                // Sub-quest 1 or 2 picks the milestone text. Any other id leaves shareText empty
                // before the placeholder replace.
                if (Game.CurrentQuestSubId == SUB_QUEST_ID_1) // 1 quests done
                {
                    shareText = "First Milestone completed. Join me and let's complete %QUEST_NAME% quest together";
                }
                else if (Game.CurrentQuestSubId == SUB_QUEST_ID_2) // 2 quests done
                {
                    shareText = " Two down, One to go! I am on my way to earning %QUEST_NAME% badge.";
                }
                // Substitutes the argument quest's badge name into the %QUEST_NAME% placeholder.
                shareText = shareText.Replace("%QUEST_NAME%", currentQuest.BadgeName);
                Util.ShareTo("", PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK"), shareText, "", "wq");
            }
            // Sent only after an online share attempt.
            Track.TrackCounter("dialog", "", "", "quest_share", "other");
        }
    }
}
