/*
 * Shows the account state kept on this device beside the one found on the server for the same
 * login, and commits the player's choice between them. Initialize stores the two sync caches and
 * fills the device card from local game, level and economy values. PostShow asks for server data
 * with the new cache, and the static event, raised through RaseMultipleLoginPopupServerData, hands
 * it to ServerDataCallback, which caches it and fills the server card. ChooseServer or
 * ChooseDevice opens a confirmation whose yes button runs ConfirmChooseServer or
 * ConfirmChooseDevice, and both of those end in Save.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using DG.Tweening;
using TMPro;

public class MultipleLoginsPopup : TweenedScreen
{
    // Device card UI refs
    [SerializeField] private WELRERENImage deviceProfilePic;
    [SerializeField] private TMP_Text deviceNameLetter;
    [SerializeField] private TMP_Text deviceAvgScore;
    [SerializeField] private LevelBadge deviceLevelBadge;
    [SerializeField] private GameObject deviceLevelStar;
    [SerializeField] private TMP_Text deviceLvl;
    [SerializeField] private TMP_Text deviceCoinBalance;

    // Server card UI refs
    [SerializeField] private WELRERENImage serverProfilePic;
    [SerializeField] private TMP_Text serverNameLetter;
    [SerializeField] private TMP_Text serverAvgScore;
    [SerializeField] private LevelBadge serverLevelBadge;
    [SerializeField] private GameObject serverLevelStar;
    [SerializeField] private TMP_Text serverLvl;
    [SerializeField] private TMP_Text serverCoinBalance;

    // Popup & confirmation refs
    [SerializeField] private Button confirmYes;
    [SerializeField] private WELRERENImage confirmProfilePic;
    [SerializeField] private TMP_Text confirmNameLetter;
    [SerializeField] private GameObject confirmationPanel;
    [SerializeField] private Image confirmationBackground;
    [SerializeField] private GameObject confirmationPopup;


    /// <summary>
    /// Read from the optional Initialize parameters 2 to 4 and passed on to Save; gameSyncDone
    /// starts true, so Save skips SyncAdditionalUser unless parameter 4 arrives as false.
    /// </summary>
    bool syncEverything = false;
    bool syncFriends = false;
    bool gameSyncDone = true;

    /// <summary>
    /// oldSyncCache feeds the device card images and newSyncCache the server lookup and server
    /// card; the two confirm paths pass them to syncToServerUpdateIds in opposite orders.
    /// </summary>
    string oldSyncCache = "";
    string newSyncCache = "";


    public delegate void MultipleLoginServerDataDelegate(MultipleLoginPopupServerData data);
    /// <summary>
    /// Static so the server lookup can reach the popup without a reference to it; each instance
    /// subscribes in Awake and unsubscribes in OnDestroy, so a destroyed popup is not called.
    /// </summary>
    public static MultipleLoginServerDataDelegate OnMultipleLoginPopupServerData;
    public static void RaseMultipleLoginPopupServerData(MultipleLoginPopupServerData data) => OnMultipleLoginPopupServerData?.Invoke(data);
    private void Awake()
    {
        OnMultipleLoginPopupServerData += ServerDataCallback;
    }
    private void OnDestroy()
    {
        OnMultipleLoginPopupServerData -= ServerDataCallback;
    }

    /// <summary>
    /// Stays null until ServerDataCallback runs.
    /// </summary>
    public MultipleLoginPopupServerData cachedServerData;
    void PopulateServerData(MultipleLoginPopupServerData data)
    {
        // With level progression on, the level goes on the badge and the star is hidden; otherwise
        // the star shows and the level goes in the plain text field.
        if (LevelProgressionManager.IsFeatureOn)
        {
            serverLevelStar.SetActive(false);
            serverLevelBadge.gameObject.SetActive(true);
            serverLevelBadge.SetText(data.CurrentLvl.ToString());
        }
        else
        {
            serverLevelStar.SetActive(true);
            serverLevelBadge.gameObject.SetActive(false);
            serverLvl.text = data.CurrentLvl.ToString() ?? "";
        }

        serverAvgScore.text = "Average Score: " + data.AverageWordScore.ToString();
        serverCoinBalance.text = data.Cash.ToString() ?? "";


        LoadImage.instance.LoadLocalImage(serverProfilePic, serverNameLetter, newSyncCache, data.Fbid, data.Name, "",null,true,0,null,data.ProfilePicId, false);
    }

    void ServerDataCallback(MultipleLoginPopupServerData data)
    {
        cachedServerData = data;
        PopulateServerData(cachedServerData);
        HideLoading();
    }

    public override void PostShow()
    {
        base.PostShow();
        Game.SearchForLoginData(newSyncCache);
        // Hides the loading animation after two seconds even if no server data arrives;
        // ServerDataCallback hides it sooner when the data comes back first.
        Invoke(nameof(HideLoading), 2);
    }
    public void HideLoading()
    {
        UIController.instance.HideLoadingAnimation();
    }
    public override BaseScreen Initialize(params object[] parameters)
    {
        // Expects parameters[0] as the old cache and parameters[1] as the new one; if either is
        // not a string, only an error is logged and the device card is left unset, but
        // base.Initialize still runs.
        if (parameters[0] is string cache1 && parameters[1] is string cache2)
        {
            oldSyncCache = cache1;
            newSyncCache = cache2;
            UIController.instance.HideLoadingAnimation();

            if (LevelProgressionManager.IsFeatureOn)
            {
                deviceLevelStar.SetActive(false);
                deviceLevelBadge.gameObject.SetActive(true);
                deviceLevelBadge.SetText(LevelProgressionManager.CurrentLevel.ToString());

            }
            else
            {
                deviceLevelStar.SetActive(true);
                deviceLevelBadge.gameObject.SetActive(false);
                deviceLvl.text = Game.CurrentLevel.ToString() ?? "";
            }

            deviceAvgScore.text = "Average Score: " + Game.GetAverageWordScore().ToString();
            deviceCoinBalance.text = Economy.TotalCash.ToString() ?? "";

            // Falls back to Guest before the image load below, which receives Game.Name for the
            // device card.
            if (string.IsNullOrEmpty(Game.Name))
            {
                Game.Name = "Guest";
            }

            LoadImage.instance.LoadLocalImage(deviceProfilePic, deviceNameLetter, oldSyncCache, "", Game.Name, "", null, true, 0, null, Game.ProfilePic, true);

            // The two sync flags are read only when at least four parameters were passed and both
            // are bools; the game-sync flag also needs a fifth bool, otherwise it keeps its value.
            if (parameters.Length > 3 && parameters[2] is bool && parameters[3] is bool)
            {
                syncEverything = (bool)parameters[2];
                syncFriends = (bool)parameters[3];
                if (parameters.Length > 4 && parameters[4] is bool)
                    gameSyncDone = (bool)parameters[4];
            }
        }
        else
        {
            Debug.LogError("Something went wrong!");
        }
        return base.Initialize(parameters);
    }

    /// <summary>
    /// When gsd is false, the additional user sync runs before the login confirmation is posted
    /// with the two sync flags.
    /// </summary>
    public void Save(bool se, bool sf, bool gsd)
    {
        if (!gsd)
            Game.SyncAdditionalUser();

        User.PostLoginConfirm(se, sf);

    }

    /// <summary>
    /// Keeps the server account: clears the login flags, hides the popup, resets the theme, passes
    /// the caches old then new to syncToServerUpdateIds and saves with the flags from Initialize.
    /// </summary>
    public void ConfirmChooseServer()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "choose_account", "server", "", "", "", "");
            User.LoginCompleted = false;
            UserWrapper.CurrentLoginInProgress = false;
            CheckHide();
            WELRERENThemeEngine.currentTheme = WELRERENTheme.ThemeWWCurrent;
            UIController.instance.ShowLoadingAnimation(true);
            UserWrapper.syncToServerUpdateIds(oldSyncCache, newSyncCache);
            Save(syncEverything, syncFriends, gameSyncDone);
        }
    }


    /// <summary>
    /// Keeps the device account: the caches go to syncToServerUpdateIds in the reverse order of
    /// ConfirmChooseServer, SyncId becomes the old cache, home is shown, and Save runs with
    /// syncEverything false and gsd true, so SyncAdditionalUser is skipped.
    /// </summary>
    public void ConfirmChooseDevice()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "choose_account", "device", "", "", "", "");
            User.LoginCompleted = false;
            UserWrapper.CurrentLoginInProgress = false;
            User.OnChooseDeviceProgress();
            UserWrapper.syncToServerUpdateIds(newSyncCache, oldSyncCache);
            UserWrapper.SyncId = oldSyncCache;
            UIController.instance.ShowLoadingAnimation(true);
            CheckHide();
            PSScreenManager._instance.ShowHomeScreen();
            Save(false, syncFriends, true);
        }
    }

    public void ShowConfirmation(bool chosenDevice = false)
    {
        confirmationPopup.SetActive(true);
        AnimationManager.Style.AnimateSlideupPopupNew(confirmationPanel, confirmationBackground);
        // Clears the previous listener so that repeated opens do not stack both confirm handlers
        // on the same button.
        confirmYes.onClick.RemoveAllListeners();
        if (chosenDevice)
        {
            LoadImage.instance.LoadLocalImage(confirmProfilePic, confirmNameLetter, oldSyncCache, "", Game.Name, "", null, true, 0, null, Game.ProfilePic, true);
            confirmYes.onClick.AddListener(ConfirmChooseDevice);
        }
        else
        {
            // The server picture is skipped if the server data has not arrived yet, because
            // cachedServerData is still null.
            if (cachedServerData != null)
                LoadImage.instance.LoadLocalImage(confirmProfilePic, confirmNameLetter, newSyncCache, cachedServerData.Fbid, cachedServerData.Name, "", null, true, 0, null, cachedServerData.ProfilePicId, false);
            confirmYes.onClick.AddListener(ConfirmChooseServer);
        }
    }

    public void CancelConfirmation()
    {
        SoundController.data.playTap();
        // The popup object is deactivated only after the slide-down tween completes, so the
        // closing animation stays visible.
        AnimationManager.Style.CloseSlideupPopupNew(confirmationPanel, confirmationBackground)
                        .OnComplete(() => confirmationPopup.SetActive(false));
    }

    public void ChooseServer()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else ShowConfirmation(false);
    }

    public void ChooseDevice()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else ShowConfirmation(true);
    }

    /// <summary>
    /// Empty override: the hardware back button has no effect on this screen.
    /// </summary>
    public override void HardwareBackButtonPressed() { }
}
