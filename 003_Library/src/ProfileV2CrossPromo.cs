/*
 * Shows one cross-promoted game on a profile. Setup stores the game key, flags and an optional
 * callback. Start then loads the icon, either from QuestCenterScreen's cache or from the CDN, and
 * fills in the name and installed mark. A tap either opens the installed game or sends the player
 * to its store page. Setup must run before Start, because Start reads the icon name and callback
 * that Setup stores.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using TMPro;

public class ProfileV2CrossPromo : MonoBehaviour
{
    /// <summary>
    /// Forces the installed mark on even when the per-platform check does not find the app.
    /// </summary>
    public bool alreadyInstalled = false;
    [SerializeField] private GameObject installedCheckMark;
    [SerializeField] private Image gameIconImg;
    [SerializeField] private TMP_Text gameName;

    private bool _isMyProfile;
    private string track_s = string.Empty;
    private int _keyInQuestListForReference;
    private string urlIconName;
    private Action callBack;

    private void Start()
    {
        StartCoroutine(DownloadIconForGameFromUrl(urlIconName, callBack));
    }

    /// <summary>
    /// On a cache miss the icon is fetched from CDN_SERVER plus the quest icon path (key 7 loads
    /// icon_7.png), made into a centered sprite and added to the cache. On a download error only a
    /// log entry is written, so the name, callback and installed mark are left unset. Both
    /// successful paths call the callback after setting the name, and the image is tinted white on
    /// every path.
    /// </summary>
    private IEnumerator DownloadIconForGameFromUrl(string gameIcon, Action callBack = null)
    {
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);

        if (cachedIcon == null)
        {
            string url = Constants.Setting("CDN_SERVER", "https://cdn.example/") + "misc_web_server/quests/images/icons/" + gameIcon;
            WWW www = new WWW(url);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError("Issue while downloading  game Icon");
            }
            else
            {
                www.LoadImageIntoTexture(tex);
                Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                gameIconImg.sprite = gameSprite;
                gameName.text = XpromoUtil.GetPsGameName(_keyInQuestListForReference);
                callBack?.Invoke();
                if (installedCheckMark != null)
                {
                    installedCheckMark.SetActive(IsGameInstalled(_keyInQuestListForReference) || alreadyInstalled);
                }

                QuestCenterScreen.AddIconToMap(gameIcon, gameSprite);
            }
        }
        else
        {
            gameIconImg.sprite = cachedIcon;
            gameName.text = XpromoUtil.GetPsGameName(_keyInQuestListForReference);
            callBack?.Invoke();

            if (installedCheckMark != null)
            {
                installedCheckMark.SetActive(IsGameInstalled(_keyInQuestListForReference) || alreadyInstalled);
            }
        }
        gameIconImg.color = Constants.COLOR_TEXT_WHITE;
    }

    /// <summary>
    /// Builds the icon file name from the key, so 12 gives icon_12.png. fromOppProfile only changes
    /// the tracking label used on click.
    /// </summary>
    public void Setup(int keyInQuestGameList, Action call = null, bool installedFlag = false, bool fromOppProfile = false)
    {
        alreadyInstalled = installedFlag;
        _isMyProfile = !fromOppProfile;
        urlIconName = "icon_" + keyInQuestGameList + ".png";
        _keyInQuestListForReference = keyInQuestGameList;
        callBack = call;
    }

    public void setAllActive()
    {
        gameIconImg.enabled = true;
    }

    public void ShowAsInstalled()
    {
        if (installedCheckMark != null)
        {
            installedCheckMark.SetActive(true);
        }
    }

    /// <summary>
    /// Both branches log the click under the game's install quest id. When no quest id is found
    /// they fall back to index 2 of the game's PSGAMES entry.
    /// </summary>
    public void OnClickCrossPromoIcon()
    {
        Track.TrackCounter("main", "footer", "profile", "other_games", _keyInQuestListForReference.ToString());
        int platfromInt = PSUtil.GetPlatform();

        if (IsGameInstalled(_keyInQuestListForReference))
        {
            // Track installed game click 
            string questId = Quests.GetInstallGameQuestIdFromGameId(_keyInQuestListForReference);
            if (string.IsNullOrEmpty(questId))
            {
                questId = QuestsWrapper.PSGAMES[_keyInQuestListForReference][2];
            }

            Track.TrackCounter("xpromo", questId, "game_installed", "profile", "click",
                _isMyProfile ? "profile_user" : "opp_profile");

            // Platform 0 uses index 0 of the PSGAMES entry and platform 1 uses index 1. On any
            // other platform nothing is opened.
            if (platfromInt == 0)
            {
                Util.OpenGame(QuestsWrapper.PSGAMES[_keyInQuestListForReference][0]);
            }
            else if (platfromInt == 1)
            {
                Util.OpenGame(QuestsWrapper.PSGAMES[_keyInQuestListForReference][1]);
            }
        }
        else
        {
            // Track not-installed game click 
            string questId = Quests.GetInstallGameQuestIdFromGameId(_keyInQuestListForReference);
            if (string.IsNullOrEmpty(questId))
            {
                questId = QuestsWrapper.PSGAMES[_keyInQuestListForReference][2];
            }

            Track.TrackCounter("xpromo", questId, "game_not_installed", "profile", "click",
                _isMyProfile ? "profile_user" : "opp_profile");

            // For a game that is not installed, the install quest is marked started, and the game
            // id is remembered only when no install quest is in the progress map. The store page
            // then opens with the profile campaign.
            CheckAndUpdateQuestStatus(_keyInQuestListForReference);
            if (!Quests.IsInstallGameQuestPresentInQuestProgressMap(_keyInQuestListForReference))
                PSPNProfileOptimization.SetLastClickedGameId(_keyInQuestListForReference);

            XpromoUtil.RedirectToStore(_keyInQuestListForReference, PSConstants.SKADNETWORK_CAMPAIGNS.PROFILE);
        }
    }

    private void CheckAndUpdateQuestStatus(int gameId)
    {
        Quests.CheckAndUpdateQuestStatusToStarted(gameId);
    }

    /// <summary>
    /// Returns false for keys missing from PSGAMES and for platforms other than 0 and 1. Otherwise
    /// it checks that platform's entry in the game's PSGAMES list.
    /// </summary>
    public static bool IsGameInstalled(int keyInQuestGameList)
    {
        bool isInstalled = false;

        if (QuestsWrapper.PSGAMES.ContainsKey(keyInQuestGameList))
        {
            int platfromInt = PSUtil.GetPlatform();

            if (platfromInt == 0)
            {
                isInstalled = Util.IsAppInstalled(QuestsWrapper.PSGAMES[keyInQuestGameList][0]);
            }
            else if (platfromInt == 1)
            {
                isInstalled = Util.IsAppInstalled(QuestsWrapper.PSGAMES[keyInQuestGameList][1]);
            }
        }
        return isInstalled;
    }
}
