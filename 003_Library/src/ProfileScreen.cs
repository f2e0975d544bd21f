/*
 * Runs the player's profile screen in Unity UI. Show turns the screen on and fills, in order,
 * powerup counts, name and win/loss figures, weekly-quest badge slots, the animated or instant
 * stats (through PostShow), best and longest word tiles, the badge count, the response-time badge
 * and panel, and a banner ad. Hide blanks the stats and closes the popups. The other public
 * methods are button handlers for sharing, editing, invites, Facebook login, badges and powerup
 * help. Awake must run before Show, because it sets the screen and stringBuilder fields that most
 * methods use; Show records prevOpenMpGame, which Back reads later.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Three-step screen contract: Show, then PostShow for extra processing, then Hide.
/// </summary>
public interface IBaseScreen
{
    void Show();
    void PostShow();
    void Hide();
}

public class ProfileScreen : MonoBehaviour
{
    /// <summary>
    /// While false, FillAnimData takes the coroutine path; when true, values are written at once.
    /// </summary>
    private bool lowRes = false;
    /// <summary>
    /// Static handle to the most recent instance to run Awake.
    /// </summary>
    public static ProfileScreen instance;
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public TMP_Text avgWordScore;
    public TMP_Text drawValue;
    public TMP_Text drawPercentage;
    public GameObject editProfilePanel;
    public GameObject fbConnectButton;
    public Canvas animatingCanvas;
    public TMP_Text highestScore;
    public TMP_Text lossValue;
    public TMP_Text lossPercentage;
    GameObject screen;
    public GameObject profileImage;
    public TMP_Text playerName;
    public GameObject questIntroText;
    public GameObject highestScoreImage;
    public GameObject tileImage;
    public GameObject highestWordContainer;
    public TMP_Text winPercentage;
    public TMP_Text winValue;
    public TMP_Text warningText;
    public TMP_Text nameLetter;
    public TMP_Text username;
    public TMP_Text avgGameScore;
    public TMP_Text uniqueWordsCount;
    public GameObject longestWordContainer;
    public GameObject longestScoreImage;
    public Slider winLossSlider;
    public GameObject badgesPanel;
    public Sprite defaultBadgeSprite;
    public Sprite disabledBadgeSprite;
    public GameObject seeAll;
    public GameObject profileScreenShare;

    // POWERUP REFERENCES
    public GameObject powerupBlock;
    public GameObject alliancePowerup;
    public TMP_Text superSwapCount;
    public TMP_Text wordRadarCount;
    public TMP_Text allianceCount;
    public GameObject powerupHelpPopup;
    public TMP_Text powerupHelpTitle;
    public TMP_Text powerupHelpDesc;
    public GameObject powerupHelpArrow;

    [SerializeField] GameObject backButton;
    [SerializeField] GameObject scrollingBuffer;

    [Space]
    [Header("PREFAB REFERENCES")]
    GameObject editProfileV2Prefab;
    GameObject profileScreenSharePrefab;
    /// <summary>
    /// Loads the prefab on first access and keeps it in editProfileV2Prefab, so later reads skip
    /// the loader.
    /// </summary>
    public GameObject EditProfilePrefab
    {
        get
        {
            if (editProfileV2Prefab == null)
            {
                const string prefabName = "EditProfile";
                editProfileV2Prefab = (GameObject)WarsAssetLoader.LoadAsset(editProfileV2Prefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, prefabName);
            }

            return editProfileV2Prefab;
        }
    }

    /// <summary>
    /// Loads the share prefab once and caches it, the same way as EditProfilePrefab.
    /// </summary>
    public GameObject ProfileScreenSharePrefab
    {
        get
        {
            if (profileScreenSharePrefab == null)
            {
                profileScreenSharePrefab = (GameObject)WarsAssetLoader.LoadAsset(profileScreenSharePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "ProfileScreenShare");
            }

            return profileScreenSharePrefab;
        }
    }

    [Space]
    [Header("PUBLIC VARIABLES")]
    public List<Image> badgePlaceHolder;
    /// <summary>
    /// Game to return to when Back runs. Show sets it, and null sends Back to the game list.
    /// </summary>
    MultiPlayerGame prevOpenMpGame = null;
    public bool wasFromBottomPanel;

    [Space]
    [Header("RESPONSE TIME REFERENCES")]
    public TMP_Text responseTimeTitle;
    public Button playButton;
    public GameObject responseTimePanel;
    public Image responseTimeBadge;
    public Image nextResponseTimeBadges;
    private StringBuilder stringBuilder;
    public delegate void OnSuccessfullBadgeDownload(int id, Sprite s);
    /// <summary>
    /// Static delegate field for reporting a downloaded badge sprite by id; its signature matches
    /// LoadBadgeForQuest.
    /// </summary>
    public static OnSuccessfullBadgeDownload onSuccessfullBadgeDownload;

    private static Color32 COLOR_GREEN_HEADER_BG = new Color32(14, 59, 63, 255);
    private static Color32 COLOR_BLUE_IMAGE_BORDER = new Color32(147, 183, 188, 255);

    #region OPERATIONAL_FUNCTIONS


    // Use this for initialization
    public void Awake()
    {
        // Only the latest Awake stays reachable through instance.
        instance = this;
        screen = gameObject;
        // One builder is reused by ShareRefIdClicked and CheckAndShowResponseTimePanel, and each
        // clears it by setting Length to 0 before use.
        stringBuilder = new StringBuilder();
    }

    // ---------------------- STATE MANAGEMENT --------------------------

    //Show screen
    public void Show(MultiPlayerGame prevOpenMpGame = null, bool fromBottomPanel = false)
    {
        // Opened from the bottom panel, the back button is hidden and the scroll buffer is shown;
        // otherwise the reverse.
        backButton.SetActive(!fromBottomPanel);
        scrollingBuffer.SetActive(fromBottomPanel);

        screen.SetActive(true);
        HandleUIExperiment();

        FillInitialData();
        PostShow();
        // MakeBestWord runs here even though PostShow did not build it on the own-profile path;
        // only the opponent path inside CheckForProfile also calls it.
        MakeBestWord();
        MakeLongestWord();
        UIController.instance.HideWeeklyQuestNotifDot();
        FillBadgeCount();
        CheckAndShowResponseTimeBadge();
        // Stored after the response-time badge and before the panel setup; only Back reads it.
        this.prevOpenMpGame = prevOpenMpGame;
        CheckAndShowResponseTimePanel();
        ClassifierDataTracking.UpdateSelfProfileViewsCount(1);

        // Turn ON BANNER AD on Profile Screen
        AdNetwork.curActiveScreen = screen;
        // The ad network reads curActiveScreen, so it must be set before CheckAndShowBannerAd.
        AdNetwork.instance.CheckAndShowBannerAd(5);

        if (prevOpenMpGame != null)
        {
            Track.TrackCounter("main", "footer", "profile", "view", "rt");
        }
    }

    /// <summary>
    /// Zero offsetMin and offsetMax make the rect match its anchor area, which undoes any scale or
    /// slide an animation left behind.
    /// </summary>
    public void ResetScaleAndPosition()
    {
        screen.transform.localScale = Vector3.one;
        screen.transform.localPosition = Vector3.zero;
        screen.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        screen.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

    public void HandleUIExperiment()
    {
        if (Experiments.NewUILayout == 1)
        {
        }
    }

    //Finish off
    public void Hide()
    {
        screen.SetActive(false);
        // Returning the stat texts to "0" means a later Show starts from blank values instead of
        // the last numbers.
        highestScore.text = "0";
        avgGameScore.text = "0";
        avgWordScore.text = "0";
        uniqueWordsCount.text = "0";
        winLossSlider.value = 0;
        if (profileScreenShare != null)
        {
            // Removes the share overlay made by ShareProfileScreen, so a stale copy does not
            // outlive the screen.
            Destroy(profileScreenShare);
        }

        if (QuestDescription.instance != null && QuestDescription.instance.gameObject.activeSelf)
        {
            QuestDescription.instance.DismissQuestDescPopup();
        }

        // Closes the powerup tooltip so it is not still open when the screen is next shown.
        HidePowerupContextualHelp();
    }

    // Post show processing
    public void PostShow(bool oppProfile = false, object oppData = null)
    {
        CheckForProfile(oppProfile, oppData);
    }

    public void FillBadgeCount()
    {
        // Check if badges are not empty
        if (Game.QuestsCompleted.Length - 1 < 0)
            return;
        // Drops the final character before parsing; the label shows how many integers are left.
        string temp = Game.QuestsCompleted.Substring(0, Game.QuestsCompleted.Length - 1);
        int[] array = Util.StringToIntArray(temp);
        int length = array.Length;
        seeAll.GetComponent<TMP_Text>().text = "See all (" + length.ToString() + ")";
    }
    #endregion

    #region PUBLIC_REGION

    private void CheckForProfile(bool oppProfile, object oppData)
    {
        // Opponent data is written straight into the texts, while the own profile animates through
        // FillAnimData.
        if (oppProfile)
        {
            FillOpponentProfileData();
            LoadUserImage();
            MakeBestWord();
        }
        else
        {
            FillAnimData();
            LoadUserImage();
        }
    }

    //Share score button clicked
    public void ShareScoreButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("profile", "share", "click");
        Track.TrackCounter("main", "footer", "profile", "share");
        string template = "https://share.example/misc_web_server/og_alle?gid=10&ns=app_wordwar&appId=YOUR_FACEBOOK_APP_ID&desc=%FB_SHARE_DESC%&title=%FB_SHARE_TITLE%&image=%FB_BANNER_URL%";
        template = template.Replace("%FB_SHARE_DESC%", "Join me in WordWars, the best multiplayer word game");
        template = template.Replace("%FB_SHARE_TITLE%", "Let's Play");
        template = template.Replace("%FB_BANNER_URL%", "https://share.example/misc_web_server/wordwars/fb_banner.png");
        // The completed template is passed to the Facebook share flow.
        FaceBookInitializer.instance.FbShareClicked(template);
    }

    //FB Login button clicked
    public void FbLoginButtonClicked()
    {
        Track.TrackCounter("main", "footer", "profile", "fb_connect");
        // Checks for a connection first and shows the no-internet notice rather than starting a
        // login that would fail.
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        FaceBookInitializer.Instance.Login();
    }

    //Load user Image
    public void LoadUserImage(string filename = null)
    {
        // Passes the player's ids and name to the image loader; nameLetter is handed over with the
        // Image, for the loader to use.
        LoadImage.instance.LoadLocalImage(profileImage.GetComponent<Image>(), nameLetter, User.RefId, User.FbId, Game.Name, "", filename);
    }

    #endregion

    #region PRIVATE_REGION

    //Fill Opponent profile data
    void FillOpponentProfileData()
    {
        playerName.text = Game.Name;
        winValue.text = "" + Game.WinValue;
        // The TextMeshPro size tag draws the percent sign at size 60.
        winPercentage.text = "" + Mathf.RoundToInt(Game.WinPercentage) + "<size=60>%</size>";
        drawValue.text = "" + Game.DrawValue;
        drawPercentage.text = "" + Mathf.RoundToInt(Game.DrawPercentage) + "<size=60>%</size>";
        lossValue.text = "" + Game.LossValue;
        lossPercentage.text = "" + Mathf.RoundToInt(Game.LossPercentage) + "<size=60>%</size>";
        highestScore.text = "" + Game.HighestScore;
    }

    //Fill initial game data
    void FillInitialData()
    {
        // Until the "pow" FTUE is seen, the whole powerup block stays hidden and no counts are
        // written.
        if (!Game.HasSeenFTUE("pow"))
        {
            powerupBlock.SetActive(false);
        }
        else
        {
            // Within the block, the alliance entry also depends on the separate "powall" FTUE.
            if (Game.HasSeenFTUE("powall"))
            {
                alliancePowerup.SetActive(true);
            }
            else
            {
                alliancePowerup.SetActive(false);
            }

            powerupBlock.SetActive(true);
            PowerupManager.ShowPowerupCount(superSwapCount, Game.PowerupSuperSwapCount);
            PowerupManager.ShowPowerupCount(wordRadarCount, Game.PowerupWordRadarCount);
            PowerupManager.ShowPowerupCount(allianceCount, Game.PowerupAllianceCount);
        }

        playerName.text = Game.Name;
        username.text = "Username : " + Game.Username;
        winValue.text = "" + Game.WinValue;
        winPercentage.text = "" + Mathf.RoundToInt(Game.WinPercentage) + "%";
        lossValue.text = "" + Game.LossValue;
        lossPercentage.text = "" + Mathf.RoundToInt(Game.LossPercentage) + "%";
        // Stats start at "0" here; FillAnimData, reached through PostShow, then fills or animates
        // them.
        highestScore.text = "0";
        avgWordScore.text = "0";
        avgGameScore.text = "0";
        uniqueWordsCount.text = "0";
        if (Experiments.WeeklyQuests != 0)
        {
            badgesPanel.SetActive(true);
            if (!string.IsNullOrEmpty(Game.QuestsCompleted))
            {
                int[] tempPlacekeeeper = Game.GetQuestsCompletedArray();
                // The string is not empty but parses to no quests, so the screen shows the single
                // default badge and the intro text.
                if (tempPlacekeeeper.Length == 0)
                {
                    badgePlaceHolder[0].sprite = defaultBadgeSprite;
                    badgePlaceHolder[1].gameObject.SetActive(false);
                    badgePlaceHolder[2].gameObject.SetActive(false);
                    seeAll.gameObject.SetActive(false);
                    questIntroText.SetActive(true);
                }
                else
                {
                    int placeKeeeper = 0;
                    badgePlaceHolder[1].gameObject.SetActive(true);
                    badgePlaceHolder[2].gameObject.SetActive(true);
                    seeAll.gameObject.SetActive(true);
                    // Slots 1 and 2 start disabled, so any slot the loop below does not reach
                    // keeps the disabled sprite.
                    badgePlaceHolder[1].sprite = disabledBadgeSprite;
                    badgePlaceHolder[2].sprite = disabledBadgeSprite;
                    questIntroText.SetActive(false);
                    // Walks from the end of the array into at most three slots. For example, [4,
                    // 7] puts 7 in slot 0 and 4 in slot 1, and slot 2 stays disabled.
                    for (int i = tempPlacekeeeper.Length - 1; i >= 0 && placeKeeeper < 3; i--)
                    {
                        // Declared inside the loop, so each listener captures its own id rather
                        // than a shared variable.
                        int questId = tempPlacekeeeper[i];
                        Sprite badgeSprite = WeeklyQuests.GetSpriteForQuestId(questId);
                        badgePlaceHolder[placeKeeeper].sprite = badgeSprite;
                        Button badgeButton = badgePlaceHolder[placeKeeeper].gameObject.GetComponent<Button>();
                        // Clears listeners added on earlier Shows so that one click does not fire
                        // several BadgeClick calls.
                        badgeButton.onClick.RemoveAllListeners();
                        badgeButton.onClick.AddListener(() => { BadgeClick(questId); });
                        placeKeeeper++;
                    }

                    // Slots with no quest still open the badge screen, tracked with id -1.
                    for (int i = placeKeeeper; i < 3; i++)
                    {
                        Button badgeButton = badgePlaceHolder[i].gameObject.GetComponent<Button>();
                        badgeButton.onClick.RemoveAllListeners();
                        badgeButton.onClick.AddListener(() => { BadgeClick(-1); });
                    }
                }
            }
            else
            {
                badgePlaceHolder[0].sprite = defaultBadgeSprite;
                badgePlaceHolder[1].gameObject.SetActive(false);
                badgePlaceHolder[2].gameObject.SetActive(false);
                seeAll.gameObject.SetActive(false);
                questIntroText.SetActive(true);
            }
        }
        else
        {
            badgesPanel.SetActive(false);
        }
    }

    // Badge clicked
    public void BadgeClick(int questId = -1)
    {
        // The quest id, or -1 for an empty slot, is tracked as the last counter segment.
        Track.TrackCounter("main", "footer", "profile", "badge", questId.ToString());
        UIController.instance.ShowBadgeScreen();
    }

    //Fill SCreen anim data
    void FillAnimData()
    {
        float targetWinPercentage = 0f;
        // Equal percentages, such as 0 and 0 for a player with no games, centre the slider at 0.5;
        // otherwise a 62.5 win percentage gives 0.625.
        if (Game.WinPercentage == Game.LossPercentage)
        {
            targetWinPercentage = 0.5f;
        }
        else
        {
            targetWinPercentage = (float)(Game.WinPercentage / 100f);
        }

        if (lowRes)
        {
            highestScore.text = "" + Game.HighestScore;
            avgWordScore.text = "" + Game.GetAverageWordScore();
            avgGameScore.text = "" + Game.GetAverageGameScore();
            uniqueWordsCount.text = "" + Game.UniqueWordsFormed.Count;
            winLossSlider.value = targetWinPercentage;
        }
        else
        {
            // Each coroutine counts its text up from 0 over half a second, so all four stats and
            // the slider animate together.
            StartCoroutine(PlayScoreAnim(highestScore, Game.HighestScore));
            StartCoroutine(PlayScoreAnim(avgWordScore, Game.GetAverageWordScore()));
            StartCoroutine(PlayScoreAnim(avgGameScore, Game.GetAverageGameScore()));
            StartCoroutine(PlayScoreAnim(uniqueWordsCount, Game.UniqueWordsFormed.Count));
            StartCoroutine(PlaySliderAnim(targetWinPercentage));
        }
    }

    // Make best word tile
    void MakeBestWord()
    {
        // An id below 1 counts as no best word, so the score badge is hidden and no tiles are
        // built.
        if (Game.BestWordId < 1)
        {
            highestScoreImage.SetActive(false);
            return;
        }
        string wordString = WordListManager.GetWordForIndex(Game.BestWordId);

        highestScoreImage.SetActive(true);

        for (int i = 0; i < highestWordContainer.transform.childCount - 1; i++)
        {
            GameObject obj = highestWordContainer.transform.GetChild(i).gameObject;
            Destroy(obj);
        }

        int wordLength = wordString.Length;
        // Centres the tiles around x=570 at a 70 spacing. For 4 letters the start is 570-2*70=430,
        // giving 430, 500, 570 and 640. For 5 letters it is 430-30=400, giving 400 to 680.
        float startingXPos = 570 - ((wordLength / 2) * 70);
        float startingYPos = -50;

        if (wordLength % 2 == 1)
        {
            startingXPos = startingXPos - 30;
        }

        foreach (char c in wordString)
        {
            // Passing false to SetParent below keeps these coordinates as local positions inside
            // the container.
            GameObject tile = Instantiate(tileImage, new Vector3(startingXPos, startingYPos, 0), Quaternion.identity);
            tile.transform.GetChild(0).GetComponent<TMP_Text>().text = c.ToString().ToUpper();
            startingXPos += 70;
            tile.transform.SetParent(highestWordContainer.transform, false);
            tile.transform.SetAsLastSibling();
            tile.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }

        highestScoreImage.transform.GetChild(0).GetComponent<TMP_Text>().text = Game.BestWordScore.ToString();
        // The old children are still counted until the frame ends, but each new tile was made the
        // last sibling, so the last child is the final letter tile. The score badge is placed
        // offset from it by (38, 30).
        highestScoreImage.transform.localPosition = highestWordContainer.transform.GetChild(highestWordContainer.transform.childCount - 1).localPosition + new Vector3(38, 30, 0);
        highestScoreImage.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Builds the longest-word row with the same layout and cleanup as MakeBestWord, using the
    /// longest-word id, container and score image.
    /// </summary>
    void MakeLongestWord()
    {
        if (Game.LongestWordId < 1)
        {
            longestScoreImage.SetActive(false);
            return;
        }

        string wordString = WordListManager.GetWordForIndex(Game.LongestWordId);

        longestScoreImage.SetActive(true);

        for (int i = 0; i < longestWordContainer.transform.childCount - 1; i++)
        {
            GameObject obj = longestWordContainer.transform.GetChild(i).gameObject;
            Destroy(obj);
        }

        int wordLength = wordString.Length;
        // Same centring as the best word: 6 letters start at 570-3*70=360, with no odd shift.
        float startingXPos = 570 - ((wordLength / 2) * 70);
        float startingYPos = -50;

        if (wordLength % 2 == 1)
        {
            startingXPos = startingXPos - 30;
        }

        foreach (char c in wordString)
        {
            GameObject tile = Instantiate(tileImage, new Vector3(startingXPos, startingYPos, 0), Quaternion.identity);
            tile.transform.GetChild(0).GetComponent<TMP_Text>().text = c.ToString().ToUpper();
            startingXPos += 70;
            tile.transform.SetParent(longestWordContainer.transform, false);
            tile.transform.SetAsLastSibling();
            tile.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        longestScoreImage.transform.GetChild(0).GetComponent<TMP_Text>().text = Game.LongestWordScore.ToString();
        longestScoreImage.transform.localPosition = longestWordContainer.transform.GetChild(longestWordContainer.transform.childCount - 1).localPosition + new Vector3(38, 30, 0);
        longestScoreImage.transform.SetAsLastSibling();
    }

    //Edit button cliked
    public void EditButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("main", "footer", "profile", "edit");

        // If no EditProfile instance exists, the panel is made from the prefab on the shared
        // animating canvas; otherwise the kept panel is reactivated.
        if (EditProfile.instance == null)
        {
            editProfilePanel = Instantiate(EditProfilePrefab, UIController.instance.animatingCanvas.transform);
        }
        else
        {
            editProfilePanel.SetActive(true);
        }

        // EditProfile.instance must be set by the time Instantiate returns. Unity runs Awake on
        // active components during Instantiate.
        EditProfile.instance.PostShow();
    }

    //Play score anim
    IEnumerator PlayScoreAnim(TMP_Text textObj, int maxScore)
    {
        // Runs for 0.5 seconds of frame time and truncates each interpolated value. With maxScore
        // 200 at timer 0.25, the text shows 100.
        float duration = 0.5f;
        float timer = 0;
        int startScore = 0;
        float progress = 0;
        while (timer < duration)
        {
            progress = timer / duration;
            textObj.text = "" + (int)Mathf.Lerp(startScore, maxScore, progress);
            timer += Time.deltaTime;
            yield return null;
        }
        // Writes the exact final value, because the loop stops before progress reaches 1.
        textObj.text = "" + maxScore;
    }

    //Play slider anim
    IEnumerator PlaySliderAnim(float target)
    {
        float duration = 0.5f;
        float timer = 0;
        float start = 0;
        float progress = 0;
        while (timer < duration)
        {
            progress = timer / duration;
            winLossSlider.value = (float)Mathf.Lerp(start, target, progress);
            timer += Time.deltaTime;
            yield return null;
        }
        // Snaps to the target for the same reason as in PlayScoreAnim.
        winLossSlider.value = target;
    }

    //Show player name
    public void UpdatePlayerName()
    {
        playerName.text = Game.Name;
    }

    //Flush game fields
    public static void ResetGameFields()
    {
        Game.FirstName = "";
        Game.LastName = "";
        Game.Email = "";
        Game.PhoneNumber = "";
        Game.Gender = "";
    }

    // Shr refID button clicked
    public void ShareRefIdClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        string dynLink = PlayerPrefs.GetString("SHARE_REFID_DYNAMIC_LINK");
        // Clears text left in the shared builder by an earlier share or by the response-time
        // panel.
        stringBuilder.Length = 0;
        SoundController.data.playTap();

        Track.TrackCounter("main", "footer", "profile", "share");

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS the link is appended to the message; on Android it is passed to
            // Util.shareText as a separate argument.
            stringBuilder.Append("Let's play Words Wars. My username is %USERNAME% Click here to get started.").Append("\n").Append(dynLink);
            // StringBuilder.Replace returns the same builder, so the assignment keeps the same
            // object.
            stringBuilder = stringBuilder.Replace("%USERNAME%", Game.Username);
            IOSBridge.ShareText(stringBuilder.ToString());
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            stringBuilder.Append("Let's play Words Wars. My username is %USERNAME% Click here to get started.");
            stringBuilder = stringBuilder.Replace("%USERNAME%", Game.Username);
            Util.shareText(dynLink, stringBuilder.ToString(), "profile");
        }

        // Runs after the platform branch whatever the platform, so the share-self quest task
        // advances even when neither branch shares.
        Game.UpdateWeeklyQuestTaskProgress(WeeklyQuests.TaskType.ShareSelf);
        Game.QuestUpdateInProgress = false;
    }

    // Get badge callback from server
    public void LoadBadgeForQuest(int id, Sprite s)
    {
        // Parses QuestsCompleted the same way as FillBadgeCount, dropping the final character.
        string tempBadges = Game.QuestsCompleted.Substring(0, Game.QuestsCompleted.Length - 1);
        int[] array = Util.StringToIntArray(tempBadges);
        int placeKeeeper = 0; // Can ve used as index
        badgePlaceHolder[1].gameObject.SetActive(true);
        badgePlaceHolder[2].gameObject.SetActive(true);
        questIntroText.SetActive(false);
        // Walks the last three entries as Show fills the slots, newest in slot 0; only the slots
        // whose quest id equals id receive the downloaded sprite.
        for (int i = array.Length - 1; i >= 0 && placeKeeeper < 3; i--)
        {
            int questId = array[i];
            if (questId == id)
            {
                badgePlaceHolder[placeKeeeper].sprite = s;
            }
            placeKeeeper++;
        }
    }

    // Share profile
    public void ShareProfileScreen()
    {
        Track.TrackCounter("main", "footer", "profile", "share");
        SoundController.data.playTap();
        profileScreenShare = Instantiate(ProfileScreenSharePrefab, UIController.instance.animatingCanvas.transform).gameObject;
        profileScreenShare.transform.SetAsLastSibling();
    }

    // Back button clicked
    public void Back()
    {
        // With no game recorded by Show, Back goes to the game list; otherwise it resumes that
        // game. Hide always runs afterwards.
        if (prevOpenMpGame == null)
        {
            UIController.instance.ShowMultipleGameScreen();
        }
        else
        {
            UIController.instance.ContinueGame(prevOpenMpGame);
        }

        Hide();
    }

    public void BackButtonPressed()
    {
        SoundController.data.playTap();
        Back();
    }

    void CheckAndShowResponseTimeBadge()
    {
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(User.RefId, Game.TotalResponseTimePoints, responseTimeBadge);
    }

    void CheckAndShowResponseTimePanel()
    {
        // When ResponseTimeTrainingV2 is 1, the method returns before touching the panel, its
        // title or the play button.
        if (Experiments.ResponseTimeTrainingV2 == 1)
            return;

        // The panel shows only when the feature is unlocked, the level is not Supersonic, and
        // fewer than 10 points were earned today.
        if (ResponseTimeTraining.instance.FeatureUnlocked && ResponseTimeTraining.instance.CurrentLevel != ResponseTimeTraining.PlayerLevel.Supersonic && Game.DailyResponseTimePoints < 10)
        {
            responseTimePanel.SetActive(true);
        }
        else
        {
            responseTimePanel.SetActive(false);
        }

        // With 3 daily points the title reads "7 <sprite=0>more to go for today.". With 12 it
        // would read -2, but the check above hides the panel in that case.
        int pointsRemaining = 10 - Game.DailyResponseTimePoints;

        stringBuilder.Length = 0;
        stringBuilder.Append(pointsRemaining);
        stringBuilder.Append(" ");
        stringBuilder.Append("<sprite=0>");
        stringBuilder.Append("more to go for today.");

        responseTimeTitle.text = stringBuilder.ToString();

        InitPlayButton();

        SetNextLevelBadge();
    }

    void InitPlayButton()
    {
        MultiPlayerGame mpGame = null;

        // The play button resumes the first game in UIController.ymList, or opens game creation
        // when the list is empty.
        List<MultiPlayerGame> gameList = UIController.ymList;
        int length = gameList.Count;

        // Clears listeners from earlier Shows so that one press does not resume several games.
        playButton.onClick.RemoveAllListeners();
        if (length == 0)
        {
            playButton.onClick.AddListener(ShowCreateGameScreen);
        }
        else
        {
            mpGame = gameList[0];
            playButton.onClick.AddListener(() =>
            {
                // Hides this screen before continuing the chosen game.
                this.screen.SetActive(false);
                UIController.instance.ContinueGame(mpGame);
            });
        }

        // These two listeners are added after the navigation action, on both branches.
        playButton.onClick.AddListener(HidePowerupContextualHelp);
        playButton.onClick.AddListener(SendClickTracking);
    }

    void ShowCreateGameScreen()
    {
        UIController.instance.CreateScreenButtonClicked(false);
    }

    void SetNextLevelBadge()
    {
        // The same badge routine as CheckAndShowResponseTimeBadge, with true as its extra
        // argument, drawn into nextResponseTimeBadges.
        ResponseTimeTraining.CheckAndShowResponseTimeBadge(User.RefId, Game.TotalResponseTimePoints, nextResponseTimeBadges, true);
    }

    void SendClickTracking()
    {
        Track.TrackCounter("main", "footer", "profile", "rt");
    }

    public void ShowPowerupContextualHelp(int powerupId)
    {

        // Ids 0, 1 and 2 are Word Radar, Super Swap and Alliance. Any other id leaves the previous
        // title, text and arrow but still opens the popup.
        switch (powerupId)
        {
            case 1:
                {
                    powerupHelpTitle.text = "Super Swap";
                    powerupHelpDesc.text = "Swap letter tiles without losing your turn!";
                    // The arrow's x position depends on whether the alliance powerup is unlocked.
                    if (PowerupManager.CheckIfAlliancePowerupUnlocked())
                    {
                        powerupHelpArrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(-140f, -30f, 0f);
                    }
                    else
                    {
                        powerupHelpArrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(-90f, -30f, 0f);
                    }
                    Track.TrackCounter("main", "footer", "profile", "powerups", "super_swap");
                }
                break;

            case 0:
                {
                    powerupHelpTitle.text = "Word Radar";
                    powerupHelpDesc.text = "See where words can be played!";
                    if (PowerupManager.CheckIfAlliancePowerupUnlocked())
                    {
                        powerupHelpArrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(25f, -30f, 0f);
                    }
                    else
                    {
                        powerupHelpArrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(100f, -30f, 0f);
                    }
                    Track.TrackCounter("main", "footer", "profile", "powerups", "word_radar");
                }
                break;

            case 2:
                {
                    powerupHelpTitle.text = "Alliance";
                    powerupHelpDesc.text = "Get word suggestions from friends!";
                    powerupHelpArrow.GetComponent<RectTransform>().anchoredPosition = new Vector3(180f, -30f, 0f);
                    Track.TrackCounter("main", "footer", "profile", "powerups", "alliance");
                }
                break;
        }

        powerupHelpPopup.SetActive(true);
    }


    public void HidePowerupContextualHelp()
    {
        // The active check makes this harmless to call from Hide and from the play button when the
        // popup is already closed.
        if (powerupHelpPopup.activeSelf)
        {
            powerupHelpPopup.SetActive(false);
        }
    }

    public void InviteClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        Track.TrackCounter("main", "footer", "profile", "invite");

        // Joins the shared link text and the stored link with a space before opening the native
        // share dialog.
        string dynLink = Library.Strings.DYNAMIC_LINK_TEXT + " " + PlayerPrefs.GetString("CONSTANT_DYNAMIC_LINK");

        Util.OpenNativeShareDialog(dynLink, "profile");
    }
    #endregion
}
