/*
 * Chat settings popup for the current game's opponent. Init reads fromChat and global state to
 * decide which buttons show, and fills the mute and block texts and the explicit-words switch.
 * Each button handler closes or updates the panel and hands the action to GameController or
 * ChatScreen. Each handler also logs a chat_settings event tagged with the opponent's ref id.
 * Several handlers call CloseButtonClicked first, so they also log a close event.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatOptionsPanel : PopupScreen
{
    #region CONSTANTS
    /// <summary>
    /// Mode codes passed to GameController.data's confirmation and block-list popups; DELETE,
    /// BLOCK_LIMIT_REACHED and MANAGE are sent from here.
    /// </summary>
    public const int DELETE = 0;
    public const int BLOCK_SUCCESSFULL = 1;
    public const int BLOCK_LIMIT_REACHED = 2;
    public const int BLOCKED_BY_OTHERS_LIMIT_REACHED = 3;

    public const int MANAGE = 4;

    /// <summary>
    /// With 49 blocked ref ids the block panel opens; with 50 the limit popup shows instead.
    /// </summary>
    private const int MAX_BLOCK_LIMIT = 50;

    private const string MUTE_HEADER_TEXT = "Turn off chat from ";
    private const string UNMUTE_HEADER_TEXT = "Turn on chat from ";
    private const string MUTE_DESC_TEXT = "You will not receive chat messages ";

    private const string UNMUTE_DESC_TEXT = "You will now receive chat messages from them ";

    #region TRACKING

    const string DIALOG = "dialog";
    const string CHAT_SETTINGS = "chat_settings";
    const string VIEW = "view";
    const string CHAT_CLEAR = "chat_clear";
    const string EXPLICIT = "explicit";
    const string BLOCK = "block";
    const string BLOCK_LIST = "blocked_list";
    const string CLOSE = "close";

    #endregion TRACKING

    #endregion CONSTANTS

    #region PUBLIC VARIABLES

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened panel.
    /// </summary>
    public static ChatOptionsPanel instance;

    /// <summary>
    /// Must be set before Init. True shows the explicit-words option and allows clear chat; the
    /// value is also forwarded to the block-list screen.
    /// </summary>
    public bool fromChat { get; set; }

    #region PUBLIC GAMOBJECT REFERENCES

    [Space]
    [Header("PUBLIC GAMEOBJECT REEFERENCES")]
    public GameObject clearChatButton;
    public GameObject hideExplicitWordsButton;
    public GameObject blockPlayerButton;
    public GameObject manageBlockAccountButton;
    public TMP_Text blockPlayerText;
    [SerializeField] GameObject muteUnmuteButton;
    [SerializeField] TMP_Text muteUnmuteHeaderText;
    [SerializeField] TMP_Text muteUnmuteDescText;

    #endregion PUBLIC GAMEOBJECT REFERENCE

    #region FOR ANIMATION

    [Space]
    [Header("FOR ANIMATION")]
    public GameObject panel;
    public Image backgroundOverlay;

    public WELRERENToggleSwitch hideExplicitWordsSwitch;

    #endregion ANIMATION

    #endregion PUBLIC VARIABLES

    #region PRIVATE VARIABLES

    private GameObject confirmationPopup;
    private StringBuilder stringBuilder;
    private GameObject blockPanel;

    GameObject screen;
    public GameObject Screen
    {
        get
        {
            return screen;
        }
    }

    #endregion PRIVATE VARIABLES

    #region UNITY FUNCTIONS

    void Awake()
    {
        instance = this;
        screen = this.gameObject;
    }

    private void OnEnable()
    {
        // Logs a view on every enable; SendTracking reads GameController.currentGame, so a current
        // game must exist by then.
        SendTracking(VIEW);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, backgroundOverlay);
    }

    #endregion UNITY FUNCTIONS

    #region PUBLIC FUNCTIONS

    // Toggle various options such as clear chat, delete chat...etc 
    public void Init(Transform parent)
    {
        // The two branches differ only in the explicit-words button; the block button is shown
        // either way.
        if (fromChat)
        {
            ShowOptions();
        }
        else
        {
            HideOptions();
        }
        // Button visibility and texts are set only here, so they reflect game state as of the
        // moment Init runs.
        CheckAndShowMuteUnmuteOption();
        CheckAndShowManageBlockAccountOption();
        CheckAndShowClearChatOption();
        blockPlayerText.text = GetBlockPlayerText();
        CheckAndSetTheExplicitWordSetting();
    }

    private void CheckAndShowManageBlockAccountOption()
    {
        // The manage button appears only when at least one ref id is blocked.
        if(Game.BlockedRefids.Count == 0)
        {
            manageBlockAccountButton.SetActive(false);
        }
        else
        {
            manageBlockAccountButton.SetActive(true);
        }
    }

    private void CheckAndShowMuteUnmuteOption()
    {
        // The mute row is always shown; only its texts switch between turning chat on and off for
        // the opponent's first name.
        muteUnmuteButton.SetActive(true);
        if (Game.CheckIfPlayerMuted(GameController.currentGame.GetOpponentRefId()))
        {
            muteUnmuteHeaderText.text = UNMUTE_HEADER_TEXT + Util.getFirstName(GameController.currentGame.GetOpponentName(), true);
            muteUnmuteDescText.text = UNMUTE_DESC_TEXT;
        }
        else
        {
            muteUnmuteHeaderText.text = MUTE_HEADER_TEXT +  Util.getFirstName(GameController.currentGame.GetOpponentName(), true);
            // With ChatMuteForXHours at 24 this reads "You will not receive chat messages for 24
            // hrs".
            muteUnmuteDescText.text = MUTE_DESC_TEXT + "for " + Runtime.ChatMuteForXHours + " hrs";
        }
    }

    private void CheckAndShowClearChatOption()
    {
        Chat chatData = UIController.instance.messenger.getChatForUser(GameController.currentGame.GetOpponentRefId());
        // Clear chat appears only from the chat screen, and only if a chat with this opponent
        // exists and holds at least one message.
        if (fromChat && chatData != null 
            && chatData.MsgList.Count > 0)
        {
            clearChatButton.SetActive(true);
        }
        else
        {
            clearChatButton.SetActive(false);
        }
    }

    private void CheckAndSetTheExplicitWordSetting()
    {
        // A stored 1 turns the switch on; a missing key is written as 1 and saved, so the default
        // is on.
        int settingValue = 1;

        if (PlayerPrefs.HasKey("EXPLICIT_WORDS_SETTING"))
        {
            settingValue = PlayerPrefs.GetInt("EXPLICIT_WORDS_SETTING");
        }
        else
        {
            PlayerPrefs.SetInt("EXPLICIT_WORDS_SETTING", 1);
            PlayerPrefs.Save();
        }
        InitToggleSwitch(settingValue);
    }

    private void InitToggleSwitch(int settingValue)
    {
        bool onOffSettingValue = false;

        // Any value other than 1, including 0, leaves the switch off.
        if (settingValue == 1)
        {
            onOffSettingValue = true;
        }
        hideExplicitWordsSwitch.ToggleState(onOffSettingValue);
    }

    string GetBlockPlayerText()
    {
        // Replaces the stringBuilder field on each call, building "Block " followed by the first
        // name from Util.getFirstName.
        stringBuilder = new StringBuilder();
        stringBuilder.Append("Block");
        stringBuilder.Append(" ");
        stringBuilder.Append(Util.getFirstName(GameController.currentGame.GetOpponentName(), true));
        return stringBuilder.ToString();
    }

    // Hide Chat panel options
    void HideOptions()
    {
        hideExplicitWordsButton.SetActive(false);
        blockPlayerButton.SetActive(true);
    }

    // Show Chat panel options
    void ShowOptions()
    {
        hideExplicitWordsButton.SetActive(true);
        blockPlayerButton.SetActive(true);
    }

    public void ClearChatButtonClicked()
    {
        Logger.Log(LogModules.CHAT, "Clear chat clicked");
        // Closes this panel before the confirmation opens with DELETE and the opponent id, so a
        // close event is logged before chat_clear.
        CloseButtonClicked();
        GameController.data.ShowConfirmationPopup(GameController.currentGame.GetOpponentRefId(), DELETE);
        SendTracking(CHAT_CLEAR);
    }

    public void MuteUnmuteButtonClicked()
    {
        // The action is the opposite of the current state: a muted opponent gets the unmute event
        // raised, otherwise the mute event.
        if (Game.CheckIfPlayerMuted(GameController.currentGame.GetOpponentRefId()))
        {
            Track.TrackCounter(DIALOG, "", "",
                                                   CHAT_SETTINGS, "mute", "", "", "", "");
            ChatScreen.RaiseOnUnMuteChatCalled();
        }
        else
        {
            Track.TrackCounter(DIALOG, "", "",
                                                   CHAT_SETTINGS, "unmute", "", "", "", "");
            ChatScreen.RaiseOnMuteChatCalled();
        }
        CheckHide();
    }

    public void HideExplicitWordsButtonClicked()
    {
        string track_g = string.Empty;

        // A stored 1 flips to 0 with tag "off", and 0 flips to 1 with tag "on". Any other value is
        // written back unchanged, with the switch off and an empty tag. A missing key reads as 0
        // in Unity, so a click turns the setting on.
        int settingValue = PlayerPrefs.GetInt("EXPLICIT_WORDS_SETTING");
        bool onOffSettingValue = false;

        if (settingValue == 1)
        {
            onOffSettingValue = false;
            settingValue = 0;
            track_g = "off";
        }
        else if(settingValue == 0)
        {
            onOffSettingValue = true;
            settingValue = 1;
            track_g = "on";
        }
        hideExplicitWordsSwitch.ToggleState(onOffSettingValue);
        PlayerPrefs.SetInt("EXPLICIT_WORDS_SETTING", settingValue);
        PlayerPrefs.Save();

        Logger.Log(LogModules.CHAT, "Hide explicit button clicked");
        SendTracking(EXPLICIT, track_g);
    }

    public void BlockPlayerButtonClicked()
    {
        // Closes this panel first; the block event is logged whichever branch runs.
        CloseButtonClicked();
        if (Game.BlockedRefids.Count >= MAX_BLOCK_LIMIT)
        {
            GameController.data.ShowConfirmationPopup(GameController.currentGame.GetOpponentRefId(), BLOCK_LIMIT_REACHED);
        }
        else
        {
            ShowBlockPanel();
            Logger.Log(LogModules.CHAT, "Block player button clicked");
        }
        SendTracking(BLOCK);
    }

    private void ShowBlockPanel()
    {
        PSScreenManager.ShowPopupImmediate<BlockPanel>();
    }

    public void ManageBlockListButtonClicked()
    {
        CloseButtonClicked();
        // MANAGE selects the block-list mode, and fromChat is passed along.
        GameController.data.ShowManageBlockUserList(MANAGE, fromChat);
        Logger.Log(LogModules.CHAT, "Manage block list button clicked");
        SendTracking(BLOCK_LIST);
    }

    public void CloseButtonClicked()
    {
        CheckHide();
        SendTracking(CLOSE);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // outroCallback is invoked only when the close tween completes.
        AnimationManager.Style.CloseSlideupPanel(panel, backgroundOverlay)
                                                    .OnComplete(() => outroCallback());
    }

    private void SendTracking(string track_f = "", string track_g = "")
    {
        // Fills the event's slots with dialog, chat_settings, the action, an optional value and
        // the opponent's ref id; toggling explicit words off sends explicit with off.
        Track.TrackCounter(DIALOG, "", "", 
                           CHAT_SETTINGS, track_f, track_g, 
                           GameController.currentGame.GetOpponentRefId(), "", "");
    }

    private void OnApplicationPause(bool pause)
    {
        // Runs on both pause and resume, since the flag is not checked.
        CheckHide();
    }

    #endregion PUBLIC FUNCTIONS
}
