/*
 * Slide-up confirmation popup for chat and blocking actions. Initialize takes a profile ref id and
 * an OperationPerformed value, looks up the profile, and then calls one of four Init methods. Each
 * Init method sets the title, description, button colours and labels, the icon or profile picture,
 * and the click handlers. CloseButtonClicked later decides where to navigate from the same stored
 * operation. The operation is static, so it is shared by every instance and outlives a single
 * showing. Tracking events use the track_o tag chosen by the Init method.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using DG.Tweening;
using WellaLor;
using TMPro;
using WELREREN;

/// <summary>
/// Its ordinal values 0 to 3 are compared against the int operationPerformed, so callers must pass
/// one of these casts as the second parameter.
/// </summary>
enum OperationPerformed
{
    CLEAR_CHAT,
    BLOCK_USER,
    BLOCK_USER_LIMIT_REACHED,
    BLOCKED_BY_OTHER_USERS,
}

public class ConfirmationPanel : PopupScreen
{
    #region PrivateVariables

    /// <summary>
    /// Red marks the destructive "Yes", green marks an "Okay" confirmation, and the
    /// half-transparent grey marks the secondary button.
    /// </summary>
    private readonly Color32 redColor = new Color32(255, 93, 93, 255);
    private readonly Color32 greenColor = new Color32(7, 177, 0, 255);
    private readonly Color32 greyColor = new Color32(40, 40, 40, 128);

    private string track_o = string.Empty;
    private string smiley1SpriteName = "Smiley 1";
    private string smiley3SpriteName = "Smiley 3";

    #region TextVariables

    private const string TITLE_CLEAR_CHAT = "Clear chat";
    private const string DESC_CLEAR_CHAT = "Are you sure you would like to delete the chat messages?";
    private const string BUTTON_TEXT_NO = "No";
    private const string BUTTON_TEXT_YES = "Yes";

    /// <summary>
    /// %PLAYER_NAME% is swapped for the profile's first name through StringBuilder.Replace; if
    /// getFirstName returns "Sam", the title becomes "Sam blocked!".
    /// </summary>
    private const string TITLE_BLOCK_USER = "%PLAYER_NAME% blocked!";
    private const string DESC_BLOCK_USER = "You will not see them in the game.";
    private const string BUTTON_TEXT_MANAGE_BLOCKLIST = "Manage blocked list";
    private const string BUTTON_TEXT_OKAY = "Okay";

    private const string TITLE_BLOCK_LIMIT_REACHED = "Block %PLAYER_NAME%?";
    private const string DESC_MAX_BLOCK_LIMIT_REACHED = "You have reached the limit of your block list, Unblock someone to continue.";

    private const string TITLE_BLOCKED_BY_OTHER_USERS = "Chat blocked!";
    private const string DESC_BLOCKED_BY_OTHER_USERS = "You have been reported by multiple players for misdemeanor. You will not be able to access chat. In case it is an error on our part, please write to us.";
    private const string BUTTON_TEXT_CONTACT_SUPPORT = "Contact Support";

    #endregion

    #endregion

    #region PublicGameObjectReferences

    [Space]
    [Header("PUBLIC GAMEOBJECT REFRENCES")]
    public TMP_Text title;
    public TMP_Text desc;
    public TMP_Text noButtonText;
    public TMP_Text yesButtonText;
    public Button noButton;
    public Button yesButton;
    public GameObject warningImage;
    public GameObject profileImageObject;
    public Image playerImage;
    public WELRERENText nameLetter;

    [Space]
    [Header("FOR ANIMATION")]
    public GameObject panel;
    public Image backgroundOverlay;

    #endregion


    /// <summary>
    /// -1 matches no enum value, so an Initialize that runs before any operation has been set
    /// reaches the default branch.
    /// </summary>
    private static int operationPerformed = -1;
    private StringBuilder stringBuilder;
    private ProfileData _data;

    #region UnityOverideFunctions

    public GameObject Screen { get; private set; }

    private void Awake()
    {
        Screen = gameObject;
    }

    private void OnEnable()
    {
        // Each enable plays the slide-up animation and logs a "view" event with the current
        // track_o.
        AnimationManager.Style.AnimateSlideupPopupNew(panel, backgroundOverlay);
        SendTracking("view");
    }

    #endregion

    #region PopupScreen Overriden Method

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be a ref id string and parameters[1] a boxed int, because the (int)
        // unboxing cast throws for any other type. With no parameters, the previous static
        // operation and _data are reused.
        if (parameters.Length > 0)
        {
            operationPerformed = (int)parameters[1];
            _data = ProfileManager.GetProfileData(parameters[0] as string, false);
            // No profile found: both buttons are set to close and base.Initialize is skipped, so
            // the texts stay as they were last set.
            if (_data==null)
            {
                noButton.onClick.RemoveAllListeners();
                noButton.onClick.AddListener(CloseButtonClicked);
                yesButton.onClick.RemoveAllListeners();
                yesButton.onClick.AddListener(CloseButtonClicked);

                return this;
            }
                

        }

        // Created here before the switch, because the Init methods that build titles reuse it.
        stringBuilder = new StringBuilder();

        switch (operationPerformed)
        {
            case (int)OperationPerformed.CLEAR_CHAT:
                InitPanelForClearChat();
                break;
            case (int)OperationPerformed.BLOCK_USER:
                InitPanelAfterSuccessfullBlock();
                break;

            case (int)OperationPerformed.BLOCK_USER_LIMIT_REACHED:
                InitPanelForBlockLimitReached();
                break;
            case (int)OperationPerformed.BLOCKED_BY_OTHER_USERS:
                InitPanelForBlockByOthersLimitReached();
                break;
            default:
                // An operation outside the enum configures nothing and is reported through
                // PSUtil.ThrowException.
                PSUtil.ThrowException("Wrong operation is passed, Fix the issue,,");
                break;
        }
        return base.Initialize(parameters);


    }

    #endregion

    #region PrivateFunctions

    private void InitPanelForClearChat()
    {
        track_o = "chat_clear";
        title.text = TITLE_CLEAR_CHAT;
        desc.text = DESC_CLEAR_CHAT;

        yesButtonText.color = redColor;
        yesButtonText.text = BUTTON_TEXT_YES;
        noButtonText.color = greyColor;
        noButtonText.text = BUTTON_TEXT_NO;

        // Loads the named sprite from "popupassetbundle" onto the warning icon, which is shown in
        // place of the profile picture.
        warningImage.GetComponent<WELRERENImage>().sprite = WarsAssetLoader.LoadAsset(warningImage.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, smiley3SpriteName, "popupassetbundle") as Sprite;
        warningImage.SetActive(true);
        profileImageObject.SetActive(false);

       
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(CloseButtonClicked);

        // Listeners run in the order added: go back, clear the chat, log "clear", then raise the
        // back-button event for ProfileScreenV2.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(PSScreenManager.BackActionOnFocus);
        yesButton.onClick.AddListener(ClearChat);
        yesButton.onClick.AddListener(()=> { SendTracking("clear"); });
        yesButton.onClick.AddListener(()=> { GameEvents.RaiseUiEventOnBackButtonPressed(typeof(ProfileScreenV2));});


    }
    /// <summary>
    /// Uses the profile loaded by Initialize. If there is none, it looks up the current game's
    /// opponent, and if that also fails it sets both buttons to close and leaves the texts
    /// unchanged.
    /// </summary>
    private void InitPanelAfterSuccessfullBlock()
    {
        track_o = "user_blocked";
        ProfileData data;
        if (_data!=null)
        {
            data = _data;
        }
        else
        {
            data = ProfileManager.GetProfileData(GameController.currentGame.GetOpponentRefId(), false);
            if (data==null)
            {
                noButton.onClick.RemoveAllListeners();
                noButton.onClick.AddListener(CloseButtonClicked);
                yesButton.onClick.RemoveAllListeners();
                yesButton.onClick.AddListener(CloseButtonClicked);

                return;
            }
        }

        // Setting Length to 0 empties the reused builder so an earlier title does not carry over;
        // Replace returns the same builder.
        stringBuilder.Length = 0;
        stringBuilder.Append(TITLE_BLOCK_USER);
        stringBuilder = stringBuilder.Replace("%PLAYER_NAME%", Util.getFirstName(data.Name, true));
        title.text = stringBuilder.ToString();
        desc.text = DESC_BLOCK_USER;

        yesButtonText.color = greenColor;
        yesButtonText.text = BUTTON_TEXT_OKAY;
        noButtonText.color = greyColor;
        noButtonText.text = BUTTON_TEXT_MANAGE_BLOCKLIST;

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(ManageBlockList);
        noButton.onClick.AddListener(()=> { SendTracking("blocked_list"); });

        yesButton.onClick.RemoveAllListeners();
        // "Okay" leaves the popup by going straight to the home screen.
        yesButton.onClick.AddListener(PSScreenManager._instance.ShowHomeScreen);

        profileImageObject.SetActive(true);
        // Shows the blocked player's picture, or their name letter, from the profile's ref id,
        // Facebook id and name.
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, data.RefId, data.FbId, data.Name, "", null, true, 0, null, 0, true);

        warningImage.SetActive(false);
    }

    /// <summary>
    /// Reads _data.Name directly, so it relies on Initialize having resolved a profile.
    /// </summary>
    private void InitPanelForBlockLimitReached()
    {
        track_o = "max_blocked";
        stringBuilder.Length = 0;
        stringBuilder.Append(TITLE_BLOCK_LIMIT_REACHED);
        stringBuilder = stringBuilder.Replace("%PLAYER_NAME%", Util.getFirstName(_data.Name, true));
        title.text = stringBuilder.ToString();
        desc.text = DESC_MAX_BLOCK_LIMIT_REACHED;

        warningImage.GetComponent<WELRERENImage>().sprite = WarsAssetLoader.LoadAsset(warningImage.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, smiley1SpriteName, "popupassetbundle") as Sprite;
        warningImage.SetActive(true);
        profileImageObject.SetActive(false);
        
        yesButtonText.color = greenColor;
        yesButtonText.text = BUTTON_TEXT_OKAY;
        noButtonText.color = greyColor;
        noButtonText.text = BUTTON_TEXT_MANAGE_BLOCKLIST;

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(ManageBlockList);

        yesButton.onClick.RemoveAllListeners();
        // "Okay" only steps back, leaving the user where the block was attempted.
        yesButton.onClick.AddListener(PSScreenManager.BackActionOnFocus);
    }

    private void InitPanelForBlockByOthersLimitReached()
    {
        title.text = TITLE_BLOCKED_BY_OTHER_USERS;
        desc.text = DESC_BLOCKED_BY_OTHER_USERS;

        warningImage.GetComponent<WELRERENImage>().sprite = WarsAssetLoader.LoadAsset(warningImage.GetComponent<WELRERENImage>().sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, smiley1SpriteName, "popupassetbundle") as Sprite;
        warningImage.SetActive(true);
        profileImageObject.SetActive(false);

        yesButtonText.color = greenColor;
        yesButtonText.text = BUTTON_TEXT_OKAY;
        noButtonText.color = greyColor;
        noButtonText.text = BUTTON_TEXT_CONTACT_SUPPORT;

        noButton.onClick.RemoveAllListeners();
        // The support email is sent first, then the popup closes by the usual close route.
        noButton.onClick.AddListener(()=>Util.SendSupportEmail(true, "", "", ""));
        noButton.onClick.AddListener(CloseButtonClicked);

        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(CloseButtonClicked);
    }

    void ManageBlockList()
    {
        // Passes the current operation and profile on, so the block-list screen knows which flow
        // opened it.
        PSScreenManager.ShowScreen<ManageBlockedListPanel>(operationPerformed, _data);
    }

    /// <summary>
    /// Logs "close", then navigates by operation. A block goes to the home screen, and a chat ban
    /// closes every popup on the top tweened screen. Clear chat steps back and reopens the chat
    /// options panel with fromChat set. The block-limit case only hides this popup.
    /// </summary>
    public void CloseButtonClicked()
    {
        SendTracking("close");
        if(operationPerformed == (int)OperationPerformed.BLOCK_USER)
        {
            PSScreenManager._instance.ShowHomeScreen();
        }else if(operationPerformed == (int)OperationPerformed.BLOCKED_BY_OTHER_USERS)
        {
            PSScreenManager.GetTopMostTweenedScreen().CloseAllPopups();
        }else if(operationPerformed == (int)OperationPerformed.CLEAR_CHAT)
        {
            PSScreenManager.BackActionOnFocus();
            ShowChatOptionsPanel(true);
        }
        else
        {
            CheckHide();
        }
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // Runs the slide-down animation and invokes the callback on completion; outroCallback must
        // not be null, since Invoke is bound when this line runs.
        AnimationManager.Style.CloseSlideupPopupNew(panel,backgroundOverlay).OnComplete(outroCallback.Invoke);
    }

    public void NoButtonClicked()
    {
        CloseButtonClicked();
    }

    private void ClearChat()
    {
        ChatScreen.instance.ClearChat();
    }

    private void ShowChatOptionsPanel(bool fromChat = false)
    {
        GameController.data.ShowChatOptionsPanel(fromChat);
    }

    private void SendTracking(string track_f = "")
    {
        // Tracking is sent only while a current game exists, and the opponent's ref id is attached
        // to each event.
        if (GameController.currentGame != null)
        {
            Track.TrackCounter("dialog", "", "", track_o, track_f, "", GameController.currentGame.GetOpponentRefId(), "", "");
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Unity calls this on both pause and resume, and either one closes the popup through the
        // same route as the close button.
        CloseButtonClicked();
    }

    #endregion
}
