/*
 * Shows one cross-promotion quest banner that sends the player to another game's store page when
 * tapped. init stores the parsed quest data, fills in the title and coin reward, and fires
 * ad-attribution and tracking calls. OnEnable then chooses between a friend's profile picture and
 * a plain game icon. Game icons come from QuestCenterScreen's cache, or are downloaded and added
 * to it. A tap marks the quest started, tracks it, redirects to the store and, if the banner was
 * active, starts its cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PspnCarousel : MonoBehaviour
{
    [SerializeField] private WELRERENImage questIcon;
    [SerializeField] private GameObject profileImageObject;
    [SerializeField] private WELRERENImage playerImage;
    [SerializeField] private WELRERENText nameLetter;
    [SerializeField] private WELRERENImage socialQuestIcon;
    [SerializeField] private WELRERENText questTitle;
    [SerializeField] private WELRERENText coinValue;
    
    /// <summary>
    /// Every other member reads this field, so init must run before the object is enabled.
    /// </summary>
    private Quests.QuestCenterParsedQuestData _questData;

    private void OnEnable()
    {
        CheckAndSetIcon();
    }
    
    public void init(Quests.QuestCenterParsedQuestData data)
    {
        _questData = data;
        SetupData();    
        PSPNSkAdNetwork.FetchAdSignatureDelayed(Quests.GetGameIdFromPSPNQuestId(_questData.Id),PSConstants.SKADNETWORK_CAMPAIGNS.PSPN_CAROUSEL);
        Quests.HitAdjustTracking(Quests.SOURCE_ID_PSPN_CAROUSEL, _questData.Id);
    }

    private void CheckAndSetIcon()
    {
        // Social quests show the profile picture with the game icon as a small badge, while other
        // quests show only the game icon.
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
        var topFriend = Quests.GetTopFriendForSocialQuest();
        // Without a top friend, the banner falls back to the non-social layout with the main game
        // icon.
        if (topFriend == null)
        {
            SetGameIcon(questIcon);
            profileImageObject.SetActive(false);
            questIcon.gameObject.SetActive(true);
        }
        else
        {
            LoadImage.instance.LoadLocalImage(playerImage, nameLetter, topFriend.RefId, topFriend.FbId, topFriend.Name,
                profilePicId: topFriend.ProfilePicId);
            SetGameIcon(socialQuestIcon);
        }
    }
    
    private void SetGameIcon(WELRERENImage icon)
    {
        // The file name is "icon_" plus the host game value, as in "icon_<host>.png", and the same
        // name serves as the cache key. The quest must be present in CurrQuestsDict for the lookup
        // to succeed.
        string gameIcon = "icon_" + QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost.ToString() + ".png";
        StartCoroutine(DownloadIconForGame(gameIcon, icon));
    }
    
    IEnumerator DownloadIconForGame(string gameIcon, WELRERENImage icon)
    {
        // A cached sprite is used at once, and only a cache miss starts a download.
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);
        if (cachedIcon == null)
        {
            string url = Constants.Setting("ASSETS_SERVER", "https://assets.example/") + "misc_web_server/quests/images/icons/" + gameIcon;

            WWW www = new WWW(url);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;
            // On error the icon keeps its current sprite and nothing is cached, so the next call
            // downloads again.
            if (www.error != null)
            {
                Debug.LogError("Issue while downloading  game Icon" + www.error);
            }
            else
            {
                www.LoadImageIntoTexture(tex);
                // The sprite covers the whole loaded texture with a centred pivot, and it is
                // cached under the file name for later banners.
                Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                icon.sprite = gameSprite;
                QuestCenterScreen.AddIconToMap(gameIcon, gameSprite);
            }

            yield break;
        }
        icon.sprite = cachedIcon;
    }
    
    private void SetupData()
    {
        var socialQuestText = QuestCenterScreen.GetSocialQuestText();
        // Falls back to the quest's own description when no social quest text is set.
        questTitle.text = string.IsNullOrEmpty(socialQuestText) ? _questData.Desc : socialQuestText;
        coinValue.text = _questData.Reward.ToString();
    }

    public void BannerClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        // Completed quests ignore taps, but the internet check runs first, so offline taps still
        // show the notice.
        if(_questData.Status == Quests.QuestCenterQuestStatus.QuestCompleted)
            return;
        SoundController.data.playTap();
        Quests.UpdateCrossGameStatus(_questData.Id, "1", 0, false);
        
        QuestsWrapper.ResetCrossGameDataAvailable();
        Track.TrackCounter("main", "footer", "quest_center", "start", _questData.BucketId.ToString() ?? "", _questData.Id);
        Track.TrackCounter("main", "footer", "quest_center", "lq_click", _questData.BucketId.ToString() ?? "", _questData.Id);
        var gameId = QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost;
        XpromoUtil.RedirectToStore(gameId, PSConstants.SKADNETWORK_CAMPAIGNS.PSPN_CAROUSEL);
        // Sent before the cooldown switch below, so it reports the state the click happened in:
        // "non_cooldown" when active, "cooldown" when cooling down, and empty otherwise.
        SendClickTracking(gameId.ToString());
        Track.TrackCounter("xpromo", _questData.Id, gameId.ToString(), "quest_center", "click", "pspn_carousel");
        
        if (LocalSessionDataManager.BannerState == LocalSessionDataManager.PspnBannerState.Active)
        {
            LocalSessionDataManager.BannerState = LocalSessionDataManager.PspnBannerState.InCooldown;
            // The cooldown ends PspnCarouselCooldownMinutes after the server time; for example, 30
            // minutes gives ServerTime + 1800 seconds.
            LocalSessionDataManager.BannerCurrStateEndTimestamp = Game.ServerTime + (Runtime.PspnCarouselCooldownMinutes * 60);
            GameEvents.RaiseOnUpdateCarouselSection();
        }
    }

    private void SendClickTracking(string gameId)
    {
        string cooldownState = "";
        if (LocalSessionDataManager.BannerState == LocalSessionDataManager.PspnBannerState.Active)
            cooldownState = "non_cooldown";
        else if (LocalSessionDataManager.BannerState == LocalSessionDataManager.PspnBannerState.InCooldown)
            cooldownState = "cooldown";
        Track.TrackCounter("dialog", _questData.Id, gameId, "pspn_carousel", "click", cooldownState);
    }
}
