/*
 * Shows one cross-promotion quest row and, when tapped, sends the player to another game's store
 * page. init stores the quest and runs Setup, which schedules the progress bar 0.1 s later, picks
 * a friend photo or game icon, themes the row by status, fills the description, then fires the
 * ad-signature and tracking calls. The game icon comes from QuestCenterScreen's shared cache, or
 * is downloaded and then added to it. PanelButtonClicked checks connectivity and status, records
 * the cross-game status, logs counters and redirects using the quest's GameHost from
 * CurrQuestsDict.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Quests;
using WELREREN;
using static QuestsWrapper;

public class CrossPromoDailyQuestPanel : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WELRERENImage backgroundShadow;
    [SerializeField]
    private WELRERENImage background;
    [SerializeField]
    private WELRERENGradient backgroundGradient;
    [SerializeField]
    private GameObject claimIcon;
    [SerializeField]
    private WELRERENImage questIcon;
    [SerializeField]
    private RectTransform progressBar;
    [SerializeField]
    private GameObject claimButton;
    [SerializeField]
    private GameObject coinReward;
    [SerializeField]
    private WELRERENText coinRewardValue;
    [SerializeField]
    private WELRERENText description;
    [SerializeField]
    private GameObject wotdPanel;
    [SerializeField]
    private WELRERENText coinVaueText;
    [SerializeField]
    private WELRERENText claimCoinValue;

    [SerializeField]
    private GameObject profileImageObject;
    [SerializeField]
    private WELRERENImage playerImage;
    [SerializeField]
    private WELRERENText nameLetter;

    [SerializeField]
    private WELRERENImage socialQuestIcon;


    [Space]
    [Header("COLORS REFERENCES")]
    [SerializeField]
    private Color COMPLETED_SHADOW_COLOR;

    /// <summary>
    /// Set by init and read by every setup method and the click handler, so init has to run before
    /// any of them.
    /// </summary>
    private QuestCenterParsedQuestData _questData;
    /// <summary>
    /// Default width, kept until SetPanelWidth reads the real RectTransform width when the delayed
    /// progress bar setup runs.
    /// </summary>
    private float panelWidth = 1020;
    private bool fromGameboardPopup = false;
    private bool fromNextGamePanel = false;
    private string category = "A";

    public void init(QuestCenterParsedQuestData dq)
    {
        this._questData = dq;
        Setup();
    }

    private void SetPanelWidth()
    {
        // Called from the delayed SetupProgressBar, so this reads the width the layout has after
        // about 0.1 s rather than at init time.
        panelWidth = gameObject.GetComponent<RectTransform>().rect.width;
    }

    private void Setup()
    {
        // Invoke looks the method up by its name string, so renaming SetupProgressBar would
        // silently stop the bar from being sized.
        Invoke("SetupProgressBar", 0.1f);
        SetupIcon();
        SetupPanel(_questData);
        SetupData(_questData);

        // The game id is taken from the quest id and sent with the quest-center campaign constant.
        PSPNSkAdNetwork.FetchAdSignatureDelayed(Quests.GetGameIdFromPSPNQuestId(_questData.Id), PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);

        Quests.HitAdjustTracking(Quests.SOURCE_ID_QUEST_CENTER, _questData.Id);
    }

    private void SetupProgressBar()
    {
        QuestCenterParsedQuestData dq = _questData;
        SetPanelWidth();
        // The bar has only two states: a started or not-started quest shows 0, and any other
        // status fills it.
        float totalProgress = (dq.Status == QuestCenterQuestStatus.QuestStarted || dq.Status == QuestCenterQuestStatus.QuestNotStarted) ? 0.0f : 1.0f;
        float scaleFactor = progressBar.localScale.y;
        // Example: a 1042-wide panel minus 22 gives 1020, and with localScale.y 0.5 the sizeDelta
        // width becomes 2040, which draws 1020 wide after scaling.
        float width = panelWidth - 22 /*Left and Right Padding*/;
        width /= scaleFactor;
        float totalWidth = width * totalProgress;
        progressBar.sizeDelta = new Vector2(totalWidth, progressBar.sizeDelta.y);
    }

    private void SetupIcon()
    {
        CheckAndSetIcon();
    }

    private void CheckAndSetIcon()
    {
        // Runs before LoadFriendProfilePic, so when no friend is found its fallback shows the game
        // icon instead.
        profileImageObject.SetActive(_questData.IsSocialQuest);
        questIcon.gameObject.SetActive(!_questData.IsSocialQuest);
        if (_questData.IsSocialQuest)
        {
            LoadFriendProfilePic();
        }
        else
        {
            SetGameIcon(questIcon);
        }
    }

    private void LoadFriendProfilePic()
    {
        // With no friend, the game icon goes in the main slot and the visibility set in
        // CheckAndSetIcon is swapped back.
        ProfileData friend = GetTopFriendForSocialQuest();
        if (friend == null)
        {
            SetGameIcon(questIcon);
            profileImageObject.SetActive(false);
            questIcon.gameObject.SetActive(true);
        }
        else
        {
            // The friend's picture goes into playerImage with nameLetter beside it, and the game
            // icon moves to socialQuestIcon.
            LoadImage.instance.LoadLocalImage(playerImage, nameLetter, friend.RefId, friend.FbId, friend.Name, "", null, true, 0, null, friend.ProfilePicId);
            SetGameIcon(socialQuestIcon);
        }
    }

    private void SetGameIcon(WELRERENImage icon)
    {
        Sprite gameSprite = null;
        // The file name is built from the quest's GameHost, e.g. host 7 gives icon_7.png, and the
        // same string is the cache key.
        string gameIcon = "icon_" + CurrQuestsDict[_questData.Id].GameHost.ToString() + ".png";
        //Load sprite from asset Bundle / In-memory
        StartCoroutine(DownloadIconForGame(gameIcon, icon));

    }

    private System.Collections.IEnumerator DownloadIconForGame(string gameIcon, WELRERENImage icon)
    {
        // A cached sprite is assigned at once. On a miss the icon is downloaded, and only a
        // successful download is cached, so a failed one is fetched again the next time.
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);
        if(cachedIcon == null)
        {
            String url = Constants.Setting("ASSETS_SERVER", "https://assets.example/") + "misc_web_server/quests/images/icons/" + gameIcon;
            WWW www = new WWW(url);
            // LoadImageIntoTexture replaces this texture's contents and size with the downloaded
            // image.
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;

            if (www.error != null)
            { Debug.LogError("Issue while downloading  game Icon" + www.error); }
            else
            {
                www.LoadImageIntoTexture(tex);
                Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));
                icon.sprite = gameSprite;
                QuestCenterScreen.AddIconToMap(gameIcon, gameSprite);
            }
        }
        else
        {
            icon.sprite = cachedIcon;
        }
        
        // Runs on a cache hit, a successful download and a failed one alike, so the tint is reset
        // to white even when the sprite is unchanged.
        icon.color = Constants.COLOR_TEXT_WHITE;

    }

    private void SetupPanel(QuestCenterParsedQuestData dq)
    {
        // Any status other than started or not-started gets the finished look: a fixed shadow
        // colour, a palette gradient and no coin reward.
        if (dq.Status != QuestCenterQuestStatus.QuestStarted && dq.Status != QuestCenterQuestStatus.QuestNotStarted)
        {
            backgroundShadow.useTheme = false;
            backgroundShadow.color = COMPLETED_SHADOW_COLOR;
            background.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._1);
            background.OnThemedSetup();
            backgroundGradient.enabled = true;
            backgroundGradient.useTheme = true;
            backgroundGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._2);
            backgroundGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._1);
            backgroundGradient.OnThemedSetup();
            coinReward.SetActive(false);
        }
        else
        {
            // Open quests use theme colours, show the reward amount, and hide the claim button and
            // claim icon; the finished branch leaves those two untouched.
            backgroundShadow.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._5);
            backgroundShadow.OnThemedSetup();
            background.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
            background.OnThemedSetup();
            backgroundGradient.enabled = false;
            coinReward.SetActive(true);
            coinRewardValue.text = dq.Reward.ToString();
            claimButton.SetActive(false);
            claimIcon.SetActive(false);
        }
    }

    private void SetupData(QuestCenterParsedQuestData dq)
    {
        // Text from QuestCenterScreen replaces the quest's own description whenever it is
        // non-empty.
        string sq_text = QuestCenterScreen.GetSocialQuestText();
        if (String.IsNullOrEmpty(sq_text))
        {
            description.text = dq.Desc;
        }
        else
        {
            description.text = sq_text;
        }
    }


    public void PanelButtonClicked() {
        // No connection shows a notice, and then a completed quest ignores the tap, both before
        // any sound, status update or tracking runs.
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        //Completed quests cannot be clicked
        if (_questData.Status == QuestCenterQuestStatus.QuestCompleted)
        {
            return;
        }

        SoundController.data.playTap();

            // The quest id is read only when crossGameData has at least three ':'-separated
            // fields; a null crossGameData gives a null id.
            string[] items = _questData.crossGameData?.Split(':');
            // Example: "a:b:q12" gives q12, while "a:b" gives null.
            string currentQuestId = items != null && items.Length > 2 ? items[2] : null;
            //Update Cross Game Status Corresponding to QuestID
            Quests.UpdateCrossGameStatus(_questData.Id, "1", 0);
            QuestsWrapper.ResetCrossGameDataAvailable();

        Track.TrackCounter("main", "footer", "quest_center", "start", _questData.BucketId.ToString() ?? "", _questData.Id);
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", _questData.BucketId.ToString() ?? "", _questData.Id);

        // The store target is chosen by GameHost, the same value used to name the icon.
        int gameHost = CurrQuestsDict[_questData.Id].GameHost;
        XpromoUtil.RedirectToStore(gameHost, PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);

        Track.TrackCounter("xpromo", _questData.Id, "", "quest_center", "click",
            QuestCenterScreen.TrackF);
    }
}
