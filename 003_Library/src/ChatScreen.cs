using System.Text;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using WELREREN;
using WellaLor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AdvancedInputFieldPlugin;

public class ChatScreen : PopupScreen
{
    public static ChatScreen instance;
    public static bool sendPrefilledMessage = false;
    public static string prefFilledMessageString = string.Empty;
    private string oppRefId = string.Empty;
    private string oppFbId = string.Empty;
    private string oppName = string.Empty;
    private Dictionary<string, string> oppInfo;
    private Hashtable shownMessageHash = new Hashtable();
    private List<GameObject> chatPanelList;

    [Space(20)]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public WELRERENInputField chatInputfield;
    public Image chatOpponentImage;
    public TMP_Text chatOpponentName;
    public QuestPanelProfileImage profile;
    public TMP_Text lastSeen;
    public Transform chatPanelContainer;
    public ScrollRect chatScrollRect;
    public TMP_Text welcomeText;
    public GameObject showMoreButton;
    public TMP_Text nameLetter;
    public GameObject chatPanel;
    public GameObject chatOptionsButton;
    public RectTransform parent;
    public GameObject onlineStatusIcon;
    public GameObject chatSuggestionsContainer;
    public GameObject chatSuggestion_1, chatSuggestion_2, chatSuggestion_3;

    [SerializeField] private GameObject muteIcon;
    [SerializeField] private GameObject muteInfo;
    [SerializeField] private GameObject unmuteOption;
    [SerializeField] private TMP_Text turnedOffText;
    [SerializeField] private GameObject allChatsContainer;
    [SerializeField] private GameObject sendButton;
    [SerializeField] private GameObject guideLineBottom;
    [SerializeField] private GameObject guideLineTop;
    [SerializeField] private WELRERENImage chatInputPanel;
    [SerializeField] private WELRERENImage chatButtonWELRERENImage;
    [SerializeField] private WELRERENGradient chatButtonWELRERENGradient;
    [SerializeField] private WELRERENText chatText;
    [SerializeField] private RectTransform parentRect;

    //constants for tags
    private const string TAG_SHOW_MORE_BUTTON = "ShowMore";
    private const string TAG_CHAT_SUGGESTIONS = "ChatSuggestions";
    private const string TAG_CHAT_BOX = "Chat";
    private const string METHOD_SHOW_CHAT_PANEL = "ShowChatPanel";
    private const string METHOD_REPOPULATE_CHAT_PANEL = "RepopulateChatScreen";
    private const float METHOD_EXECUTION_TIME = 0.5f;
    public const int DELETE = 0;
    public const int BLOCK = 1;
    public const int MANAGE = 2;

    private bool isOpponentBlocked;
    private bool isOpponentMuted;
    private MultiPlayerGame currentGame;
    private GameObject screen;

    private Chat chatObj;

    private readonly string[] ICE_BREAKER_MESSAGES = new string[] {"Over 90% of the messages get a response.",
    "100,000 messages sent in the last hour… you cannot think of one?",
    "They will not reply until you message them",
    "Word Wars is also about meeting new people.. Start now.",
    "Say hello to get started.",
    "Well now that you are here, might as well say something.",
    "Cats or Dogs?",
    "Well played! Compliment to get a response.",
    "Send a message before your battery dies."
    };

    private const int MIN_MESSAGE_SHOW_LIMIT = 20;
    private const int MIN_MESSAGE_INCREMENT_LIMIT = 10;
    private int index = 0;
    StringBuilder stringBuilder;
    private const string ASTERIKS_STRING = "*****";
    public const string PLAYERPREF_KEY_EXPLICIT_WORD_SETTING = "EXPLICIT_WORDS_SETTING";
    public const int EXPLICIT_WORD_SETTING_ON = 1;
    public const int EXPLICIT_WORD_SETTING_OFF = 0;
    GameObject chatOptionsPanel;
    private const string MUTE_DISPLAY_TEXT = "You have turned off chat for ";

    [Space(20)]
    [Header("PREFAB REFERENCES")]
    public GameObject chatPrefab;
    public GameObject manageBlockedListPrefab;
    public GameObject chatOptionPanelsPrefab;

    public static System.Action onMuteChatCalled, onUnMuteChatCalled;

    public static void RaiseOnMuteChatCalled()
    {
        onMuteChatCalled?.Invoke();
    }

    public static void RaiseOnUnMuteChatCalled()
    {
        onUnMuteChatCalled?.Invoke();
    }

    #region Unity Callbacks
    //---------------------------------------
    // Unity Callbacks
    //---------------------------------------
    void Awake(){
        instance = this;
        screen = gameObject;
        stringBuilder = new StringBuilder ();
    }

    void OnEnable () {
        Debug.LogError("getting chatobj");
        CheckAndSetTheExplicitWordSetting();
        // chatObj is looked up from the global current game in OnEnable, before Initialize runs.
        // Many methods below read chatObj.MsgList without a null check.
        chatObj = UIController.instance.messenger.getChatForUser(GameController.currentGame.GetOpponentRefId());
        chatInputfield.OnValueChanged.AddListener(CheckChatButtonState);
        chatInputfield.OnEndEdit.AddListener(OnEditEnd);
        onMuteChatCalled += Mute;
        onUnMuteChatCalled += UnMute;
        GameEvents.RaiseOnHideBubblePopup();
        LocalSessionDataManager.HasExploredChatFeature = true;
    }

    public void OnEditEnd(string text, EndEditReason endEditReason)
    {
        if (endEditReason == EndEditReason.KEYBOARD_DONE)
        {
            SendChatMessage();
        }
    }
    
    void OnDisable(){
        chatSuggestionsContainer.SetActive(false);
        GameController.data.CheckAndShowQuestCompletePopupAtStart(true);
        GameController.data.paused = false;
        // The screen destroys itself whenever it is disabled, so each opening needs a fresh
        // instance. The static instance is replaced in Awake.
        Destroy(gameObject);
        // These static events must be unsubscribed here. Otherwise a destroyed screen would stay
        // subscribed to mute and unmute.
        onMuteChatCalled -= Mute;
        onUnMuteChatCalled -= UnMute;
        chatInputfield.OnEndEdit.RemoveListener(OnEditEnd);
        chatInputfield.OnValueChanged.RemoveListener(CheckChatButtonState);
        NativeKeyboardManager.HideKeyboard();
    }

    public override void IntroAnimation()
    {
        // The panel starts one width to the right and slides in. The input field and suggestions
        // are set up only after the slide finishes.
        parent.anchoredPosition = new Vector2(parent.rect.width, 0f);
        AnimationManager.Style.OpenLeftPanel(parent).OnComplete(() =>
        {
            ChatPanel.instance.InitializeInputField();
            CheckAndShowChatSuggestions();
        });
    }
    #endregion

    #region Unity Methods

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Opponent fields, the header and the blocked and muted state are set only when the first
        // parameter is a MultiPlayerGame. currentGame is then always replaced with
        // GameController.currentGame.
        if (parameters.Length != 0 && parameters[0] is MultiPlayerGame)
        {
            currentGame = parameters[0] as MultiPlayerGame;
            oppInfo = currentGame.GetOpponentInfo();
            oppRefId = currentGame.GetOpponentRefId();
            oppName = currentGame.GetOpponentName();
            // This assumes the opponent info contains a "fid" key, because the dictionary indexer
            // throws when a key is missing.
            oppFbId = oppInfo["fid"];
            currentGame = GameController.currentGame;
            InitHeader();
            chatPanelList = new List<GameObject>();

            if (Game.BlockedRefids.Contains(oppRefId))
            {
                isOpponentBlocked = true;
            }
            else 
            {
                isOpponentBlocked = false;
            }
            SetMuteStatus();
            MarkMessagesRead(currentGame.GetOpponentRefId());
            GameBoardTopHUD.RaiseOnChatScreenOpened();
        }

        currentGame = GameController.currentGame;
        InitHeader();
        return base.Initialize(parameters);
    }
    
    private void MarkMessagesRead(string refId)
    {
        UIController.instance.messenger.resetUnreadCount(refId);
        MpGameList.RaiseResetUnreadCountForPanelEvent(refId);
    }
    
    private void SetMuteStatus()
    {
        if (Game.CheckIfPlayerMuted(oppRefId))
        {
            isOpponentMuted = true;
        }
        else
        {
            isOpponentMuted = false;
        }
    }

    public void OnPicClicked()
    {
    }

    void CheckAndShowChatSuggestions()
    {
        // Suggestions are skipped while a prefilled message is pending.
        if (sendPrefilledMessage)
        {
            return;
        }
        string refId = GameController.currentGame.GetOpponentRefId();
        if (!GameController.CanShowChatSuggestionsVar1() || Game.BlockedRefids.Contains(refId) || Game.CheckIfPlayerMuted(refId))
        {
            chatSuggestionsContainer.SetActive(false);
            return;
        }

        string[] messages;
        // A TurnCount below 2 uses the first-game prompts. Otherwise, TYPE_1 is used when the
        // opponent made the last move or the last move was less than 7200 seconds ago, and TYPE_2
        // is used for the current user's own move that is older than that.
        if (GameController.currentGame.TurnCount < 2)
        {
            //first turn
            messages = Library.Strings.FIRST_CHAT_PROMPT_MESSAGES;
        }
        else if(GameController.currentGame.LastPlayedBy != UserWrapper.SyncId || (Game.ServerTime - GameController.currentGame.LastPlayed < 7200))
        {
            // The upper bound is passed as Length, so it is treated as exclusive and a random
            // group is picked.
            int index = PSUtil.getRandomIntInRange(0, Library.Strings.CHAT_PROMPT_MESSAGES_TYPE_1.Length);
            messages = Library.Strings.CHAT_PROMPT_MESSAGES_TYPE_1[index];
        }
        else
        {
            int index = PSUtil.getRandomIntInRange(0, Library.Strings.CHAT_PROMPT_MESSAGES_TYPE_2.Length);
            messages = Library.Strings.CHAT_PROMPT_MESSAGES_TYPE_2[index];
        }
        ShowChatSuggestions(messages);
    }

    /// <summary>
    /// Each group must hold at least two strings. A third button is shown only when the group has a
    /// third string.
    /// </summary>
    void ShowChatSuggestions(string[] messages)
    {
        chatSuggestion_1.SetActive(true);
        chatSuggestion_1.transform.GetChild(0).GetComponent<TMP_Text>().text = messages[0];
        // Old listeners are removed first, so that reopening the suggestions does not stack
        // several sends on one button.
        chatSuggestion_1.GetComponent<Button>().onClick.RemoveAllListeners();
        chatSuggestion_1.GetComponent<Button>().onClick.AddListener(() =>
        {
            PrefillTextAndSendChat(messages[0]);
        });
        chatSuggestion_2.SetActive(true);
        chatSuggestion_2.transform.GetChild(0).GetComponent<TMP_Text>().text = messages[1];
        chatSuggestion_2.GetComponent<Button>().onClick.RemoveAllListeners();
        chatSuggestion_2.GetComponent<Button>().onClick.AddListener(() =>
        {
            PrefillTextAndSendChat(messages[1]);
        });
        if (messages.Length > 2)
        {
            chatSuggestion_3.SetActive(true);
            chatSuggestion_3.transform.GetChild(0).GetComponent<TMP_Text>().text = messages[2];
            chatSuggestion_3.GetComponent<Button>().onClick.RemoveAllListeners();
            chatSuggestion_3.GetComponent<Button>().onClick.AddListener(() =>
            {
                PrefillTextAndSendChat(messages[2]);
            });
        }
        else
        {
            chatSuggestion_3.SetActive(false);
        }
        
        chatSuggestionsContainer.SetActive(true);
    }

    public void PrefillTextAndSendChat(string message)
    {
        chatInputfield.text = message;
        chatSuggestionsContainer.SetActive(false);
        ChatScreen.instance.SendChatMessage();
    }

    public override void DoBeforeHide()
    {
        GameController.data.paused = false;
        prefFilledMessageString = string.Empty;
        Track.TrackCounter("game", currentGame.GameIdForTracking, "chat", "back", "", "", GameController.currentGame.GetOpponentRefId());
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        Sequence mySequence = AnimationManager.Style.CloseLeftPanel(parent);
        // If the close tween is killed instead of completing, input is re-enabled. Panels are then
        // not destroyed and the callback is not invoked.
        mySequence.OnKill(() =>
        {
            Debug.LogError("Tween was killed");
            Util.EnableUserInputs(true);
        });
        mySequence.OnComplete(() =>
        {
            DestroyAllChatPanels();
            outroCallback?.Invoke();
        });
    }

    public void Back()
    {
        chatInputfield.gameObject.SetActive(false);
        GameController.ResetHelpTimers();
        if (chatInputfield.gameObject.activeSelf)
        {
            chatInputfield.text = "";
        }
        SoundController.data.playTap();
        Hide();
        GameController.data.paused = false;
        if (IsInvoking(METHOD_SHOW_CHAT_PANEL))
        {
            CancelInvoke(METHOD_SHOW_CHAT_PANEL);
        }
    }

    public void DestroyAllChatPanels()
    {
        showMoreButton.SetActive(false);
        if (chatPanelContainer.childCount > 0)
        {
            // Only chat bubbles are destroyed, and the show-more button and suggestions stay.
            // Destroy is deferred, so the indices stay valid during the loop.
            for (int i = 0; i < chatPanelContainer.childCount; i++)
            {
                if (chatPanelContainer.GetChild(i).gameObject.CompareTag(TAG_CHAT_BOX))
                {
                    Destroy(chatPanelContainer.GetChild(i).gameObject);
                }
            }
        }
    }

    public void InitHeader()
    {
        chatOpponentName.text = Util.getFirstName(oppName, true);
        profile.CheckAndShowSubscriptionIcon(oppRefId);
        ProfileData oppProfileData = ProfileManager.GetProfileData(oppRefId);
        LoadImage.instance.LoadLocalImage(chatOpponentImage, nameLetter, oppRefId,oppFbId, oppName);
        if (oppProfileData != null)
        {
            if (oppProfileData.isOnline())
            {
                onlineStatusIcon.SetActive(true);
                lastSeen.text = "Online Now!";
            }
            else
            {
                if (FriendsDataManager.CheckIfFriendMultiBot(oppRefId))
                {
                    lastSeen.text = Util.GetTime(oppProfileData.lastBotOnlineTime);
                }
                else
                {
                    lastSeen.text = Util.GetTime(oppProfileData.LastSync);
                }
                onlineStatusIcon.SetActive(false);
            }
        }
        else
        {
            lastSeen.text = Util.GetTime(0);
            onlineStatusIcon.SetActive(false);
        }
    }

    public override void PostShow()
    {
        CheckAndEnableChat();

        if (ChatPanel.instance != null)
        {
            ChatPanel.instance.Show();
        }
        MpGameList.RaiseResetUnreadCountForPanelEvent(currentGame.GetOpponentRefId());
        // This subscription is added in PostShow and removed only in OnDestroy.
        Messenger.MessageReceived += UpdateChatWithNewMessage;
        LocalSessionDataManager.CleanupForChatMuteAfterXHours();
        ChangeMuteStatusOnScreen();

        if (currentGame.IsMiniGame())
        {
            welcomeText.gameObject.SetActive(false);
        }

        // The flag is cleared before sending, so the prefilled message is sent only once per
        // opening. CheckAndShowChatSuggestions also relies on this flag to skip suggestions.
        if (sendPrefilledMessage)
        {
            sendPrefilledMessage = false;
            SendChatMessage();
        }

        RectTransform chatRectTransform = chatScrollRect.GetComponent<RectTransform>();
        chatRectTransform.offsetMin = new Vector2(0, 200);

        ShowAllowChatPopup();
        CheckAndShowGuideline();
    }
    private void PrefillChat()
    {
        if (!string.IsNullOrEmpty(prefFilledMessageString))
        {
            chatInputfield.text = prefFilledMessageString;
        }
    }

    void ShowAllowChatPopup()
    {
        // Once there are more than 5 messages, the chat-status timestamp is updated before the
        // check below.
        if (chatObj.MsgList.Count > 5)
        {
            LocalSessionDataManager.UpdateChatStatusWithTimeStamp(oppRefId);
        }

        // The prompt needs at least one message. While it is showing, the input panel is hidden.
        if (LocalSessionDataManager.ChatStatusWithTimeStampNotUpdated(oppRefId) && chatObj.MsgList.Count > 0)
        {
            PSScreenManager.ShowPopupImmediate<AllowChatPopupV1>();
            chatInputPanel.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Chat Message Methods

    public void UpdateChatWithNewMessage(Message message)
    {
        showRealTimeMessage(message.ChatId, message);
        InvokeScroll();
        CheckAndShowGuideline();

        // This means the AllowChatPopup is shown at the top and the chat message is coming from the same opponent whose chat we are seeing
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(AllowChatPopupV1)))
        {
            AllowChatPopupV1.instance.AlignMessage();
        }
        else
        {
            ShowAllowChatPopup();
        }

        GameBoardTopHUD.RaiseOnChatScreenOpened();
    }

    public void CheckAndEnableChat()
    {
        string iceBreakerMessage = string.Empty;

        chatPanel.SetActive(true);

        // An empty history shows a random icebreaker, with a leading newline, and sends it as the
        // tracked view label. Otherwise, paging is reset to the first page.
        if (chatObj.MsgList.Count == 0)
        {
            welcomeText.gameObject.SetActive(true);

            int messageIndex = PSUtil.getRandomIntInRange(0, ICE_BREAKER_MESSAGES.Length);

            welcomeText.text = "\n" + ICE_BREAKER_MESSAGES[messageIndex];

            iceBreakerMessage = welcomeText.text;

            showMoreButton.SetActive(false);
        }
        else
        {
            welcomeText.gameObject.SetActive(false);
            index = 0;
            showMoreButton.SetActive(true);
            ShowMessageSet();
        }
        // Prefill is delayed so that it runs after the input field is set up.
        Invoke("PrefillChat", METHOD_EXECUTION_TIME);
        Track.TrackCounter("game", currentGame.GameIdForTracking, "chat", "view", iceBreakerMessage, "", currentGame.GetOpponentRefId());
    }

    private void CheckAndSetTheExplicitWordSetting()
    {
        // Explicit-word filtering defaults to on when the key has never been written.
        if (!PlayerPrefs.HasKey(PLAYERPREF_KEY_EXPLICIT_WORD_SETTING))
        {
            //Setting EXPLCIT_SETTING_ON as default value
            PlayerPrefs.SetInt(PLAYERPREF_KEY_EXPLICIT_WORD_SETTING, EXPLICIT_WORD_SETTING_ON);
            PlayerPrefs.Save();
        }
    }

    public void ChangeMuteStatusOnScreen()
    {
        SetMuteStatus();
        CheckAndShowGuideline();
        // When muted, the history, input field and send button are hidden, and the input panel
        // shows the muted-state colour.
        if (isOpponentMuted)
        {
            unmuteOption.SetActive(true);
            muteIcon.SetActive(false);
            turnedOffText.text = "You have muted " + oppName + " for " + Runtime.ChatMuteForXHours.ToString() + "hours";
            muteInfo.SetActive(true);
            welcomeText.gameObject.SetActive(false);
            allChatsContainer.SetActive(false);
            chatInputfield.gameObject.SetActive(false);
            sendButton.SetActive(false);
            chatInputPanel.gameObject.SetActive(true);
            chatInputPanel.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._9);
            chatInputPanel.OnThemedSetup();
        }
        else
        {
            unmuteOption.SetActive(false);
            muteIcon.SetActive(true);
            muteInfo.SetActive(false);
            allChatsContainer.SetActive(true);
            // When unmuted, the welcome text comes back only for an empty, non-broadcast chat.
            if (chatObj.MsgList.Count == 0 && !currentGame.IsBroadcastGame())
            {
                welcomeText.gameObject.SetActive(true);
            }
            chatInputfield.gameObject.SetActive(true);
            sendButton.SetActive(true);
            chatInputPanel.gameObject.SetActive(true);
            chatInputPanel.themedColor = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._16);
            chatInputPanel.OnThemedSetup();
        }
    }

    public void MuteClicked()
    {
        Track.TrackCounter("game", "", "chat", "mute", "", "", oppRefId);
        Mute();
    }

    public void UnMuteClicked()
    {
        Track.TrackCounter("game", "", "chat", "unmute", "", "", oppRefId);
        UnMute();
    }

    public void Mute()
    {
        // Muting and unmuting both need a connection. With none, the screen state stays as it was.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // Any chat options panel or chat-permission popup on top is closed before muting, so it
        // does not remain over the muted view.
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(ChatOptionsPanel)))
        {
            ChatOptionsPanel.instance.CheckHide();
        }
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(AllowChatPopupV1)))
        {
            AllowChatPopupV1.instance.HideMessageText();
            AllowChatPopupV1.instance.CheckHide();
        }
        Game.MuteChatWithPlayer(oppRefId);
        ChangeMuteStatusOnScreen();
    }

    public void UnMute()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Game.AllowChatWithPlayer(oppRefId);
        ChangeMuteStatusOnScreen();
    }

    public void ShowMoreButtonClicked()
    {
        // Index 0 means only the first page of 20 is showing, so the next page starts at 20. After
        // that, each page adds 10.
        if (index == 0)
        {
            index = index + MIN_MESSAGE_SHOW_LIMIT;
        }
        else
        {
            index = index + MIN_MESSAGE_INCREMENT_LIMIT;
        }
        ShowMessageSet();
        // A rebuild of the container is scheduled after the new bubbles have been instantiated.
        Invoke(METHOD_REPOPULATE_CHAT_PANEL, METHOD_EXECUTION_TIME);
    }
    public void ShowMessageSet()
    {
        // The first page is MIN_MESSAGE_SHOW_LIMIT (20) and every later page is
        // MIN_MESSAGE_INCREMENT_LIMIT (10). ShowMoreButtonClicked must advance index by the size
        // of the page that was just shown.
        int size = MIN_MESSAGE_SHOW_LIMIT;
        if (index != 0)
        {
            size = MIN_MESSAGE_INCREMENT_LIMIT;
        }

        // When no more than a page is left, the page shrinks to the remainder and the button
        // hides. With 25 messages and index 20, size becomes 5. A count of exactly 20 at index 0
        // also hides the button.
        if ((chatObj.MsgList.Count - index) <= size)
        {
            size = chatObj.MsgList.Count - index;
            showMoreButton.SetActive(false);
        }

        // Pages run from the oldest entries: index 0 takes the first 20, the first "show more"
        // click takes 10 starting at 20, and the next click takes 10 starting at 30. Each page is
        // prepended because MakeChatMessage defaults to insertAtBeginning.
        List<KeyValuePair<long, Message>> temp = chatObj.MsgList.ToList().GetRange(index, size);

        foreach (KeyValuePair<long, Message> entry in temp)
        {
            MakeChatMessage(entry.Value);
        }
        // Prepended bubbles go to sibling 0, so the button is moved back to the top after them.
        showMoreButton.transform.SetAsFirstSibling();
    }

    void RepopulateChatScreen()
    {
        UnpopulateChatScreen();
        PopulateChatScreen();
    }

    void UnpopulateChatScreen()
    {
        int count = chatPanelContainer.childCount;
        chatPanelList.Clear();
        GameObject child = null;

        for (int i = 0; i < count; i++)
        {
            child = chatPanelContainer.GetChild(i).gameObject;
            chatPanelList.Add(child);
        }
 
        // The children are gathered into chatPanelList first, because detaching a child changes
        // the indices that GetChild uses.
        for (int i = 0; i < count; i++)
        {
            child = chatPanelList[i];
            child.transform.SetParent(null, false);
            // The show-more button is detached but stays active, and PopulateChatScreen restores
            // its earlier state.
            if (!child.CompareTag(TAG_SHOW_MORE_BUTTON))
            {
                child.SetActive(false);
            }
        }
    }

    void PopulateChatScreen()
    {
        // This is read before the loop, because the button itself is one of the children that gets
        // re-parented.
        bool showMoreButtonCurrentState = showMoreButton.activeSelf;
        int count = chatPanelList.Count;
        GameObject child = null;
        for (int i = 0; i < count; i++)
        {
            child = chatPanelList[i];
            child.transform.SetParent(chatPanelContainer, false);
            if (child.CompareTag(TAG_SHOW_MORE_BUTTON))
            {
                child.SetActive(showMoreButtonCurrentState);
            }
            else if(child.CompareTag(TAG_CHAT_SUGGESTIONS))
            {
                child.SetActive(false);
            }
            else
            {
                child.SetActive(true);
            }
            
            // Children are re-added in their earlier order, so the on-screen order of bubbles is
            // kept.
            child.transform.SetAsLastSibling();
        }
    }

    void ShowChatPanel()
    {
        chatPanelContainer.gameObject.SetActive(true);
    }

    public void SendChatMessage()
    {
        string chatMessage = "";
        // With no connection, nothing is sent, and the input and prefill are left unchanged.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // A pending prefilled message is used only when the field is empty. Only
        // typed text is trimmed.
        if (!string.IsNullOrEmpty(prefFilledMessageString) && string.IsNullOrEmpty(chatInputfield.text))
        {
            chatInputfield.text = prefFilledMessageString;
        }
        else
        {
            chatInputfield.text = chatInputfield.text.Trim();
        }
        // After trimming, empty or whitespace-only input sends nothing. The button state and
        // guideline are still refreshed below.
        if (!string.IsNullOrEmpty(chatInputfield.text))
        {
            // An empty history here means this send starts the conversation.
            if (chatObj.MsgList.Count == 0)
            {
                ClassifierDataTracking.UpdateChatInitiateCount(1);
            }
            Track.TrackCounter("game", currentGame.GameIdForTracking, "chat", "send", "", "", GameController.currentGame.GetOpponentRefId());
            chatSuggestionsContainer.SetActive(false);

            long ts = PSUtil.GetCurrentTimestampInMs();
            chatMessage = chatInputfield.text;
            // Every "%" becomes " percent" before the message is logged, checked and sent. For
            // example, "50%" becomes "50 percent".
            chatMessage = chatMessage.Replace("%", " percent");
            Logger.Log(8, "Message after filter is: " + chatMessage);

            LocalSessionDataManager.RunScammersCheck(chatMessage);
            Game.IsScammer = LocalSessionDataManager.CheckIfScammer();

            Message msg = new Message(chatMessage, ts);
            chatObj.addChatMessage(msg, true);
            // The key format "refId,Ts" must match showRealTimeMessage, so that an echo of this
            // sent message is not drawn twice. Hashtable.Add throws if the same key is added
            // again.
            shownMessageHash.Add(msg.refId + "," + msg.Ts.ToString(), true);
            MakeChatMessage(msg, insertAtBeginning: false);

            welcomeText.gameObject.SetActive(false);
            chatInputfield.text = "";
            if (LocalSessionDataManager.ChatStatusNotUpdated(oppRefId))
            {
                LocalSessionDataManager.UpdateChatStatusWithTimeStamp(oppRefId);
            }
            InvokeScroll();
            Game.UpdateWeeklyQuestTaskProgress((int)QuestManager.QuestTask.SEND_ANY_MSG, GameController.currentGame.GetOpponentRefId());
            Game.UpdateChatUsersForQuestCenter(GameController.currentGame.GetOpponentRefId());
            Game.QuestUpdateInProgress = false;
            ClassifierDataTracking.UpdateMessagesSentCount(1);
            // This is cleared only after a successful send, so a failed send leaves the prefill in
            // place for the next attempt.
            prefFilledMessageString = string.Empty;
        }
        CheckChatButtonState(chatInputfield.text);
        CheckAndShowGuideline();
    }

    public void showRealTimeMessage(string chatid, Message msg)
    {
        // A message already drawn from this screen's own send is skipped. Messages for a different
        // chat are also ignored.
        string mHash = msg.refId + "," + msg.Ts.ToString();

        if (shownMessageHash.ContainsKey(mHash))
        {
            return;
        }
        if (chatObj.ChatId != chatid)
        {
            return;
        }

        // A message shown while the screen is open counts as read right away.
        MarkMessagesRead(msg.refId);
        MakeChatMessage(msg, insertAtBeginning: false);
    }
    private void MakeChatMessage(Message msg, bool insertAtBeginning = true)
    {
        welcomeText.gameObject.SetActive(false);
        GameObject mObj = Instantiate(chatPrefab, chatPanelContainer);
        mObj.GetComponent<ChatBubble>().Init(msg);
        if(insertAtBeginning)
            mObj.transform.SetSiblingIndex(0);
        mObj.SetActive(true);
    }

    public void InvokeScroll()
    {
        // The scroll is delayed 0.3 s so the layout can take in the new bubble before jumping to
        // the bottom.
        Invoke("Scroll", 0.3f);
    }

    public void Scroll()
    {
        chatScrollRect.verticalNormalizedPosition = 0;
    }

    public void OptionsClicked(bool playSound = true)
    {
        if (playSound)
        {
            SoundController.data.playTap();
            Track.TrackCounter("game", currentGame.GameIdForTracking, "chat", "settings", "view", "", oppRefId);
            Track.TrackCounter("dialog", currentGame.GameId, "", "chat_settings", "view", "", oppRefId);
        }
        // Only the closing sound plays when the options panel is already open and the opponent is
        // not blocked. Every other case opens the panel and hides the keyboard.
        if(chatOptionsPanel != null && chatOptionsPanel.activeSelf && !isOpponentBlocked)
        {
            SoundController.data.playMoreClose();
        }
        else
        {
            SoundController.data.playMoreOpen();
            GameController.data.ShowChatOptionsPanel(true);
            NativeKeyboardManager.HideKeyboard();
        }
    }

    public void HideChatOptions()
    {
        if (!isOpponentBlocked)
        {
            SoundController.data.playMoreClose();
        }
    }

    public void GetScreenOffSet()
    {
        if (!PlayerPrefs.HasKey("SCREEN_OFFSET"))
        {

            int margin = 0;
            int idealScreenHeight = (int)screen.GetComponent<RectTransform>().rect.height;
            int realScreenHeight = Screen.height;
            // A 50 margin is stored only when the device screen is taller than the screen rect.
            // After that the key exists and the check is never made again.
            if (idealScreenHeight > 0 && realScreenHeight > idealScreenHeight)
            {
                margin = 50;
                PlayerPrefs.SetInt("SCREEN_OFFSET", margin);
                PlayerPrefs.Save();
            }
        }
    }

    public void ContactSupportClicked()
    {
        Track.TrackCounter("dialog", "", "", "chat_blocked", "support", "");
        Util.SendSupportEmail();
    }

    public void ClearChat()
    {
        // Both lists are cleared, and dirtyBit flags the messenger so the change is picked up.
        chatObj.MsgList.Clear();
        chatObj.TmpMsgList.Clear();
        DestroyAllChatPanels();
        Messenger.dirtyBit = true;
    }

    public string RunExplicitWordsFilter(string chatMessage)
    {
        // A missing key reads as 0, which equals OFF. CheckAndSetTheExplicitWordSetting writes ON
        // first in OnEnable.
        int curSetting = PlayerPrefs.GetInt(PLAYERPREF_KEY_EXPLICIT_WORD_SETTING);
        
        if (curSetting == EXPLICIT_WORD_SETTING_OFF)
        {
            return chatMessage;
        }

        string msg = string.Empty;
        // Splitting on single spaces keeps punctuation attached. "bad!" is not matched against the
        // set, and matching ignores case.
        string[] words = chatMessage.Split(' ');
        for(int i = 0; i < words.Length; i++)
        {
            string curWord = words[i].ToLower();
            if(Constants.EXPLICIT_WORDS_SET.Contains(curWord))
            {
                words[i] = ASTERIKS_STRING;
            }
        }

        //reusing stringbuilder
        stringBuilder.Length = 0;
        // Every word gets a trailing space, so the result always ends with one extra space. "a b"
        // becomes "a b ".
        for(int i = 0; i < words.Length; i++)
        {
            stringBuilder.Append(words[i]);
            stringBuilder.Append(" ");
        }

        msg = stringBuilder.ToString();

        return msg;
    }

    void OnDestroy()
    {
        try
        {
            Messenger.MessageReceived -= UpdateChatWithNewMessage;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    void CheckChatButtonState(string msg)
    {
        if (string.IsNullOrEmpty(msg))
        {
            chatButtonWELRERENGradient.enabled = false;
            chatButtonWELRERENImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._4);
            chatButtonWELRERENImage.OnThemedSetup();
        }
        else
        {
            chatButtonWELRERENImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._1);
            chatButtonWELRERENGradient.enabled = true;
            chatButtonWELRERENImage.OnThemedSetup();
            ScrollText(msg);
        }
    }

    void ScrollText(string msg)
    {
        // Long input is right-aligned so the caret end stays visible. Shorter input is
        // left-aligned.
        float  preferedWidth = LayoutUtility.GetPreferredWidth(chatText.rectTransform);
        float width = parentRect.rect.width;
        bool isTextWidthExceeding = preferedWidth > width;

        if (isTextWidthExceeding)
        {
            chatText.alignment = TextAlignmentOptions.Right;
        }
        else
        {
            chatText.alignment = TextAlignmentOptions.Left;
        }
    }

    public void CheckAndShowGuideline()
    {
        // The user counts as having interacted once any stored message has the opponent's refId,
        // meaning the opponent has written.
        bool hasNeverInteracted = true;

        if (chatObj.MsgList.Count != 0)
        {
            for (int i = 0; i < chatObj.MsgList.Values.Count; i++)
            {
                string OppRefIdFromUSD = chatObj.MsgList.Values[i].refId;
                if (OppRefIdFromUSD == oppRefId)
                {
                    hasNeverInteracted = false;
                    break;
                }
            }
        }
        if (!hasNeverInteracted)
        {
            guideLineBottom.SetActive(false);

            // The top guideline is hidden while the permission popup is on top or the opponent is
            // muted.
            if (PSScreenManager.IsTopBaseScreenOfType(typeof(AllowChatPopupV1)) || Game.CheckIfPlayerMuted(oppRefId))
            {
                guideLineTop.SetActive(false);
            }
            else
            {
                guideLineTop.SetActive(true);
            }
        }
        else
        {
            guideLineBottom.SetActive(true);
            if (Game.CheckIfPlayerMuted(oppRefId))
            {
                guideLineBottom.SetActive(false);
            }
            guideLineTop.SetActive(false);
        }

        VerticalLayoutGroup verticalLayoutGroup = allChatsContainer.GetComponent<VerticalLayoutGroup>();
        // Layout space is kept in step with the guidelines: 207 bottom padding versus 70, and a
        // top offset of -400 versus -185.
        if (guideLineBottom.activeSelf)
        {
            verticalLayoutGroup.padding.bottom = 207;
        }
        else
        {
            verticalLayoutGroup.padding.bottom = 70;
        }

        RectTransform chatRectTransform = chatScrollRect.GetComponent<RectTransform>();
        if (guideLineTop.activeSelf)
        {
            chatRectTransform.offsetMax = new Vector2(0, -400);
        }
        else
        {
            chatRectTransform.offsetMax = new Vector2(0, -185);
        }
    }
    #endregion
}
