/*
 * Options popup for a profile, filled by Initialize from the ProfileData passed as its first
 * parameter. All buttons are hidden first; the user's own profile then gets share, blocked-list,
 * contact-permission and Facebook options, while any other profile gets block and, for suggested
 * friends, add-friend. Each button handler logs a tracking event and opens another screen or acts
 * directly. A static close event lets other code close any live panel; each instance subscribes in
 * Awake and unsubscribes in OnDestroy, and pausing the application also hides it.
 */
using DG.Tweening;
using WellaLor;
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProfileChatOptionsPanel : PopupScreen
{
    [Space]
    [Header("PUBLIC GAMEOBJECT REEFERENCES")]
    [SerializeField] private GameObject manageBlockAccountButton;
    [SerializeField] private GameObject shareProfileButton;
    [SerializeField] private GameObject contactPermissionButton;
    [SerializeField] private GameObject connectFacebook;
    [SerializeField] private GameObject friendButton;
    [SerializeField] private GameObject blockButton;
    [SerializeField] private GameObject optionsParent;
    [SerializeField] private TMP_Text blockButtonText;
    [Space]
    [Header("FOR ANIMATION")]
    public GameObject panel;
	public Image backgroundOverlay;

    private GameObject confirmationPopup;
    private Transform parent;
    private StringBuilder stringBuilder;
    private GameObject blockPanel;
    private GameObject screen;
    
    /// <summary>
    /// Result codes shared with the confirmation popup and the blocked-list screen; this panel
    /// passes only BLOCK_LIMIT_REACHED and MANAGE itself.
    /// </summary>
    public const int DELETE = 0;
    public const int BLOCK_SUCCESSFULL = 1;
    public const int BLOCK_LIMIT_REACHED = 2;
    public const int BLOCKED_BY_OTHERS_LIMIT_REACHED = 3;
    public const int MANAGE = 4;
    /// <summary>
    /// At this many blocked RefIds the block button shows the limit popup instead of the block
    /// screen.
    /// </summary>
    private const int MAX_BLOCK_LIMIT = 50;
    
    /// <summary>
    /// Static, so a single raise closes every panel currently subscribed.
    /// </summary>
    public static Action ProfileChatOptionCloseEvent;
    private ProfileData _data;

    public static void RaiseProfileChatOptionCloseEvent()
    {
        ProfileChatOptionCloseEvent?.Invoke();
    }

    void Awake()
    {
        ProfileChatOptionCloseEvent += CloseButtonClicked;
    }

    private void OnDestroy()
    {
        ProfileChatOptionCloseEvent -= CloseButtonClicked;
    }

    /// <summary>
    /// Replays the slide-up intro each time the object is enabled, not only on first show.
    /// </summary>
    void OnEnable()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, backgroundOverlay);
    }

    /// <summary>
    /// True when the shown profile's RefId matches the signed-in user's SyncId. It reads _data, so
    /// it needs Initialize to have stored a profile.
    /// </summary>
    bool isMyProfile
    {
        get
        {
            return _data.RefId == UserWrapper.SyncId;
        }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 0)
        {
            // The first parameter must be a ProfileData; the cast throws for any other type.
            _data = (ProfileData)parameters[0];
        }

        friendButton.SetActive(false);
        blockButton.SetActive(false);
        manageBlockAccountButton.SetActive(false);
        shareProfileButton.SetActive(false);
        contactPermissionButton.SetActive(false);
        connectFacebook.SetActive(false);

        if (isMyProfile)
        {
            // Ends up holding the last own-profile button turned on: Facebook when not logged in,
            // otherwise contact permission when not granted, otherwise share. The blocked-list
            // button is always overwritten by share. Only that final button has its child at index
            // 1 hidden.
            GameObject tempGameObject;
            if (Game.BlockedRefids.Count > 0)
            {
                manageBlockAccountButton.SetActive(true);
                tempGameObject = manageBlockAccountButton;
            }
            shareProfileButton.SetActive(true);
            tempGameObject = shareProfileButton;
            if (!Util.CheckIfContactPermissionGranted())
            {
                contactPermissionButton.SetActive(true);
                tempGameObject = contactPermissionButton;
            }
            if (!Util.IsFbLoggedIn())
            {
                connectFacebook.SetActive(true);
                tempGameObject = connectFacebook;
            }
            tempGameObject.transform.GetChild(1).gameObject.SetActive(false);
            Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_settings", "view");
        }
        else
        {
            if(FriendsDataManager.IsSuggestedFriend(_data.RefId))
            {
                friendButton.SetActive(true);
            }
            blockButton.SetActive(true);
            blockButtonText.text = GetBlockPlayerText();
            Track.TrackCounter("dialog", string.Empty, string.Empty, "opp_profile_settings", "view", string.Empty, _data.RefId);
        }

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Builds "Block " followed by the player's first name, using a new StringBuilder on each call.
    /// </summary>
    string GetBlockPlayerText()
    {
        stringBuilder = new StringBuilder();
        stringBuilder.Append("Block");
        stringBuilder.Append(" ");
        stringBuilder.Append(Util.getFirstName(_data.Name, true));
        return stringBuilder.ToString();
    }

    public void BlockPlayerButtonClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "opp_profile_settings", "block", string.Empty, _data.RefId);
        // Blocking is refused once the blocked list reaches MAX_BLOCK_LIMIT, so at 50 entries the
        // limit popup appears instead of the block screen.
        if (Game.BlockedRefids.Count >= MAX_BLOCK_LIMIT)
        {
			GameController.data.ShowConfirmationPopup(_data.RefId, BLOCK_LIMIT_REACHED);
        }
        else
        {
            PSScreenManager.ShowPopupImmediate<BlockPanel>(_data);
            Logger.Log(Logger.Environment.FEATURE_ENV, "Block player button clicked");
        }
    }

    public void ManageBlockListButtonClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_settings", "blocked_list");
        PSScreenManager.ShowScreen<ManageBlockedListPanel>(MANAGE);
        Logger.Log(Logger.Environment.FEATURE_ENV, "Manage block list button clicked");
    }

    public void ShareProfileClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_settings", "share");
        SoundController.data.playTap();
        ProfileScreenV2.MyProfileShare();
    }

    public void ContactPermissionClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_settings", "contacts_permission");
        SoundController.data.playTap();
        PSScreenManager.ShowPopupImmediate<ContactPermissionScreen>();
    }

    /// <summary>
    /// Needs a connection. The panel is closed before the friend is added, and a notice naming the
    /// new friend is then shown.
    /// </summary>
    public void FriendActionClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "opp_profile_settings", "add_friend", string.Empty, _data.RefId);
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        CloseButtonClicked();
        FriendsDataManager.AddAsGameFriend(_data.RefId);
        ProfileScreenV2.FriendAdded();
        UIController.instance.ShowInPlayNotif(_data.RefId, Util.getFirstName(_data.Name, true) + " has been added as your friend");
        Track.TrackCounter("push", "receive", "in_game", "add_friend");
	}

    public void ConnectFacebookClicked()
    {
        Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_settings", "fb_connect");
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        FaceBookInitializer.Instance.Login();
    }

    /// <summary>
    /// Tracks the close under the own-profile or opponent-profile tag, depending on whose profile
    /// is shown, and then hides the panel.
    /// </summary>
    public void CloseButtonClicked()
    {
        if (isMyProfile)
        {
            Track.TrackCounter("dialog", string.Empty, string.Empty, "profile_settings", "close");
        }
        else
        {
            Track.TrackCounter("dialog", string.Empty, string.Empty, "opp_profile_settings", "close", string.Empty, _data.RefId);
        }
        SoundController.data.playTap();
        CheckHide();
    }

	public override void OutroAnimation(Action outroCallback)
	{
		AnimationManager.Style.CloseSlideupPanel(panel, backgroundOverlay, null, 0f, 0.25f).OnComplete(new DG.Tweening.TweenCallback(outroCallback));
	}

	/// <summary>
	/// Hides the panel whenever the application pauses or resumes, because Unity calls this with
	/// true and with false.
	/// </summary>
	void OnApplicationPause(bool pause)
    {
        CheckHide();
    }
}
