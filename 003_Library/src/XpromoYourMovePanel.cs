/*
 * Decides whether a cross-promotion quest panel may appear in the your-move list, fills and tracks
 * one panel, and pays coins when a clicked promoted game is later found installed. The static
 * settings all parse Runtime.YMQuestData, a colon-separated string whose fields 0 to 6 override
 * built-in defaults. CanShowYourMoveQuestPanel checks the experiment, then the triggers, then
 * eligibility, and the trigger step sets the static trackP that the tracking calls that follow
 * reuse. Each panel instance needs init before FireViewTracking or PanelClicked, which sends the
 * player to the store; CheckAndGrantRewardsForXpromoInstall runs separately and pays from
 * LocalSessionDataManager click records.
 */
using UnityEngine;
using System.Collections;
using WELREREN;
using System;
using System.Globalization;
using System.Collections.Generic;
using TMPro;

public class XpromoYourMovePanel : MonoBehaviour
{
    [SerializeField] private WELRERENText questDesc;
    [SerializeField] private WELRERENImage questIcon;
    [SerializeField] private GameObject profileImageObject;
    [SerializeField] private WELRERENImage playerImage;
    [SerializeField] private WELRERENText nameLetter;
    [SerializeField] private WELRERENImage socialQuestIcon;
    [SerializeField] private GameObject rewardContainer;
    [SerializeField] private WELRERENText rewardQty;
    public const string XPROMO_TOASTER_TEXT = "You earned %QTY% coins for installing a new game!";
    /// <summary>
    /// Shared by all panels; set only by CheckTriggers and stays empty until a trigger passes, so
    /// tracking before that sends an empty tag.
    /// </summary>
    private static string trackP = ""; // tracking parameter
    private Quests.QuestCenterParsedQuestData _questData;

    /// <summary>
    /// Example: "false:20:3:1:14:5:50" gives ShowInYourMove false, 20 moves today, 3 in the last
    /// week, payer status 1, 14 days, 5 views and a 50-coin reward. A missing or unparsable field
    /// keeps only its own default, and the string is split again on every read.
    /// </summary>
    public static bool ShowInYourMove {
        get {
            bool _showInYourMove = true;
            string _valueForEligibility = Runtime.YMQuestData;
            if (_valueForEligibility != "")
                _showInYourMove = ParseBoolField(_valueForEligibility, 0, _showInYourMove);
            return _showInYourMove;
        }
    }
    public static int MinMovesPlayedToday {
        get {
            int _minMovesToday = 10;
            string _valueForEligibility = Runtime.YMQuestData;
            if (_valueForEligibility != "")
                _minMovesToday = ParseIntField(_valueForEligibility, 1, _minMovesToday);
            return _minMovesToday;
        }
    }

    public static int MinMovesPlayedInLast7Days {
        get {
            int _min7008 = 5;
            string _valueForEligibility = Runtime.YMQuestData;
            if (_valueForEligibility != "")
                _min7008 = ParseIntField(_valueForEligibility, 2, _min7008);
            return _min7008;
        }
    }

    /// <summary>
    /// 0 admits non-payers, 1 payers and 2 both, as compared in CheckForEligibility.
    /// </summary>
    public static int PayerStatus {
        get {
            int _status = 0;
            string _valueForEligibility = Runtime.YMQuestData;
            if (_valueForEligibility != "")
                _status = ParseIntField(_valueForEligibility, 3, _status);
            return _status;
        }
    }

    public static int MinDaysSinceInstall {
        get {
            int _minDaysSinceInstall = 7;
            string _valueForEligibility = Runtime.YMQuestData;
            if (_valueForEligibility != "")
                _minDaysSinceInstall = ParseIntField(_valueForEligibility, 4, _minDaysSinceInstall);
            return _minDaysSinceInstall;
        }
    }

    public static int MaxQuestPanelViews {
        get {
            int _maxQuestPanelViews = 2;
            string _valueForEligibility = Runtime.YMQuestData;
            if (_valueForEligibility != "")
                _maxQuestPanelViews = ParseIntField(_valueForEligibility, 5, _maxQuestPanelViews);
            return _maxQuestPanelViews;
        }
    }

	public static int QuestReward {
		get {
			int _questReward = 101;
			string _valueForEligibility = Runtime.YMQuestData;
			if (_valueForEligibility != "")
				_questReward = ParseIntField(_valueForEligibility, 6, _questReward);
			return _questReward;
		}
	}

    /// <summary>
    /// An index past the last field or text that fails to parse returns the fallback; "true:abc"
    /// gives field 1 its default of 10.
    /// </summary>
    private static int ParseIntField(string config, int index, int fallback)
    {
        string[] fields = config.Split(':');
        int value;
        return index < fields.Length && int.TryParse(fields[index], out value) ? value : fallback;
    }

    private static bool ParseBoolField(string config, int index, bool fallback)
    {
        string[] fields = config.Split(':');
        bool value;
        return index < fields.Length && bool.TryParse(fields[index], out value) ? value : fallback;
    }
    /// <summary>
    /// Show Panel on condition satisfied
    /// </summary>
    /// <returns>true if eligible to view YM panel</returns>
    public static bool CanShowYourMoveQuestPanel()
    {
        // Experiment value 0 hides the panel before any trigger or tracking runs.
        if (Experiments.PspnYMQuest == 0)
            return false;
        if (!CheckTriggers())
            return false;
        if (!CheckForEligibility())
            return false;
        return true;
    }

    /// <summary>
    /// Check for triggering conditions
    /// </summary>
    /// <returns></returns>
    private static bool CheckTriggers()
    {
        // ShowInYourMove defaults to true, so the moves-today trigger only matters when field 0 is
        // set to false; 1000 switches that trigger off.
        if (ShowInYourMove)
        {
            trackP = "t1_your_move_0";
            return true;
        }
        else if (MinMovesPlayedToday != 1000 && Game.MovesPlayedToday >= MinMovesPlayedToday)
        {
            trackP = "t2_mym_moves_made";
            return true;
        }
        return false;
    }

    /// <summary>
    /// Check for eligible conditions
    /// </summary>
    private static bool CheckForEligibility()
    {
        // Checks run in a fixed order and the first failure sends its own reason tag, so each call
        // sends exactly one counter; 1000 in a numeric setting skips its check.
        if (MinMovesPlayedInLast7Days != 1000 && 
            Game.GetPreviousWeekMovesPlayedV2() < MinMovesPlayedInLast7Days)
        {
            Track.TrackCounter("xpromo", trackP, "e1_minimum_engagement", "your_move");
            return false;
        }
        // Example: PayerStatus 1 with a non-payer compares 1 against 0 and fails as e2.
        int isPayer = Game.IsPayer ? 1 : 0;
        if (PayerStatus != 2 && 
            PayerStatus != isPayer)
        {
            Track.TrackCounter("xpromo", trackP, "e2_payer_status", "your_move");
            return false;
        }
        if (MinDaysSinceInstall != 1000 &&
            Util.GetDaysSinceInstall() < MinDaysSinceInstall)
        {
            Track.TrackCounter("xpromo", trackP, "e3_days_since_install", "your_move");
            return false;
        }
        if (MaxQuestPanelViews != 1000 &&
            CheckIfYMQuestPanelMaxViewsReached())
        {
            Track.TrackCounter("xpromo", trackP, "e4_m_views", "your_move");
            return false;
        }
        Track.TrackCounter("xpromo", trackP, "success", "your_move");
        return true;
    }

    /// <summary>
    /// check if max user max views count reached
    /// </summary>
    /// <returns></returns>
    private static bool CheckIfYMQuestPanelMaxViewsReached()
    {
        // Both dates go through dd-MM-yyyy text so time of day drops out; with no stored last view
        // PSUtil.Epoch is used as the last-seen date.
        string _serverTime = Util.ConvertTimestampToDateString2(Game.ServerTime); //dd-MM-yyyy
        DateTime _dateToday = DateTime.ParseExact(_serverTime, "dd-MM-yyyy", CultureInfo.InvariantCulture).Date;
        DateTime _dateOfLastSeen = PSUtil.Epoch;
        if (!string.IsNullOrEmpty(LocalSessionDataManager.YourMoveQuestPanelLastView))
            _dateOfLastSeen = DateTime.ParseExact(LocalSessionDataManager.YourMoveQuestPanelLastView, "dd-MM-yyyy", CultureInfo.InvariantCulture).Date;
        // This check also writes: a new day sets the stored view count to 0. Example: max 2, two
        // views stored yesterday, so the count resets and the result is false.
        if (DateTime.Compare(_dateToday, _dateOfLastSeen) > 0) // if date today is greater reset the view count
            LocalSessionDataManager.YourMoveQuestPanelViews = 0;
        return LocalSessionDataManager.YourMoveQuestPanelViews >= MaxQuestPanelViews;
    }

    /// <summary>
    /// Initialize data
    /// </summary>
    /// <param name="data">QC quest data for pspn summer xpromo</param>
    public void init(Quests.QuestCenterParsedQuestData data)
    {
        // Refreshes quest-centre data first, then stores the quest so SetupData and
        // CheckAndSetIcon can read it; the last two calls key on the game id derived from the
        // quest id.
        QuestCenterScreen.RefreshQcData();
        _questData = data;
        SetupData();
        CheckAndSetIcon();
        PSPNSkAdNetwork.FetchAdSignatureDelayed(Quests.GetGameIdFromPSPNQuestId(_questData.Id), PSConstants.SKADNETWORK_CAMPAIGNS.YOUR_MOVE_PSPN);
        Quests.HitAdjustTracking(Quests.SOURCE_ID_YM_QUEST, _questData.Id);
    }

    /// <summary>
    /// Fire view tracking
    /// </summary>
    public void FireViewTracking()
    {
        // Requires the quest id in QuestsWrapper.CurrQuestsDict; the xpromo label joins sibling
        // index and reward, e.g. "2_101".
        int gameIdHost = QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost;
        Track.TrackCounter("dialog", _questData.Id, gameIdHost.ToString(), "your_move_pspn", "view");
        Track.TrackCounter("xpromo", trackP, gameIdHost.ToString(), "your_move", "view", (this.transform.GetSiblingIndex().ToString() + "_" + QuestReward.ToString()));
    }

    /// <summary>
    /// Set the default data as same as any normal quest
    /// </summary>
    private void SetupData()
    {
        string socialQuestText = QuestCenterScreen.GetSocialQuestText();
        // Non-empty social quest text replaces the quest description.
        questDesc.text = string.IsNullOrEmpty(socialQuestText) ? _questData.Desc : socialQuestText;
        rewardQty.text = QuestReward.ToString();
        // A reward of 0 or less hides the reward container.
        rewardContainer.SetActive(QuestReward > 0);
    }

    /// <summary>
    /// Check and sets the type of icon to be used
    /// </summary>
    private void CheckAndSetIcon()
    {
        // Social quests show the friend picture plus a small game icon; others show the large game
        // icon only.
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

    /// <summary>
    /// Fetch the friend profile pic
    /// </summary>
    private void LoadFriendProfilePic()
    {
        ProfileData _friend = Quests.GetTopFriendForSocialQuest();
        // Without a top friend the panel falls back to the plain game icon layout.
        if (_friend == null)
        {
            SetGameIcon(questIcon);
            profileImageObject.SetActive(false);
            questIcon.gameObject.SetActive(true);
            return;
        }
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, _friend.RefId, _friend.FbId, _friend.Name, "", null, true, 0, null, _friend.ProfilePicId, true);
        SetGameIcon(socialQuestIcon);
    }

    /// <summary>
    /// Sets the game icon based on the id given
    /// </summary>
    /// <param name="icon"></param>
    private void SetGameIcon(WELRERENImage icon)
    {
        // Example: host game 42 gives "icon_42.png", used both as cache key and as file name on
        // the CDN.
        string gameIcon = "icon_" + QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost.ToString() + ".png";
        StartCoroutine(DownloadIconForGame(gameIcon, icon));
    }

    /// <summary>
    /// Download icon for the game
    /// </summary>
    /// <param name="gameIcon"></param>
    /// <returns></returns>
    private IEnumerator DownloadIconForGame(string gameIcon, WELRERENImage icon)
    {
        // A sprite cached by any panel is reused without a download.
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);
        if (cachedIcon == null)
        {
            // Base address comes from the CDN_SERVER setting with a built-in default.
            string url = Constants.Setting("CDN_SERVER", "https://cdn.example/") + "misc_web_server/quests/images/icons/" + gameIcon;
            WWW www = new WWW(url);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;
            // On a download error the icon keeps its current sprite and nothing is cached, so a
            // later panel tries again.
            if (www.error != null)
            {
                Debug.Log("Issue while downloading  game Icon" + www.error);
            }
            else
            {
                www.LoadImageIntoTexture(tex);
                // The Rect is read from tex after loading, so the sprite spans the downloaded
                // image.
                Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                icon.sprite = gameSprite;
                QuestCenterScreen.AddIconToMap(gameIcon, gameSprite);
            }
        }
        else
        {
            icon.sprite = cachedIcon;
        }
    }

    /// <summary>
    /// Panel click event listener, rewards the user, flies coins and updates data.
    /// </summary>
    public void PanelClicked()
    {
        // Without internet nothing is recorded or tracked; a completed quest is also ignored.
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        if (_questData.Status == Quests.QuestCenterQuestStatus.QuestCompleted)
        {
            return;
        }
        SoundController.data.playTap();
        // The quest status, tracking and the click record with its reward are all written before
        // RedirectToStore hands off to the store.
        Quests.UpdateCrossGameStatus(_questData.Id, "1");
        QuestsWrapper.ResetCrossGameDataAvailable();
        int gameIdHost = QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost;
        Track.TrackCounter("dialog", _questData.Id, gameIdHost.ToString(), "your_move_pspn", "click");
        Track.TrackCounter("xpromo", trackP, gameIdHost.ToString(), "your_move", "click", (this.transform.GetSiblingIndex().ToString() + "_" + QuestReward.ToString()));
        LocalSessionDataManager.YourMoveXpromoPanelClicked(gameIdHost, _questData.Id, QuestReward);
        XpromoUtil.RedirectToStore(gameIdHost, PSConstants.SKADNETWORK_CAMPAIGNS.YOUR_MOVE_PSPN);
    }

    /// <summary>
    /// Grants coins for clicked xpromo games that are now installed
    /// </summary>
    public static bool CheckAndGrantRewardsForXpromoInstall()
    {
        // Runs only while MpGameListV2 or GameboardScreen is the top base screen; with no click
        // records it returns false.
        if (!PSScreenManager.IsTopBaseScreenOfType(typeof(MpGameListV2)) && !PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen))) return false;
        if (PSUtil.IsJsonObjectNull(LocalSessionDataManager.YMQXpromoGameClicks)) return false;
        bool newlyClaimedRewards = false;
        List<string> keysTobeRemoved = new List<string>();
        foreach (string key in LocalSessionDataManager.YMQXpromoGameClicks.keys)
        {
            int gameId;
            // Keys are game ids as text; a key that does not parse yields id 0. Games not yet
            // installed keep their record for a later call.
            int.TryParse(key, out gameId);
            if (!XpromoUtil.IsGameInstalled(gameId)) continue;
            JSONObject _gameReward = LocalSessionDataManager.YMQXpromoGameClicks.GetField(key);
            string _qid = _gameReward.GetField("questId").str;
            string _status = QuestsWrapper.GetStatusOfQuest(_qid);
            // An installed game whose quest is already claimed is dropped without payment;
            // otherwise the reward is paid, a reward of 0 or less is tracked without toaster or
            // cash, and related quests are marked claimed.
            if (_status != QuestsWrapper.QUEST_CLAIMED)
            {
                int _reward = (int)_gameReward.GetField("reward").i;
                if (_reward > 0)
                {
                    UIController.instance.ShowCoinToaster(XPROMO_TOASTER_TEXT.Replace("%QTY%", _reward.ToString()), CoinToaster.Type.COINS, 4, false);
                    Economy.AddCash(_reward);
                }
                Track.TrackCounter("cash", "earn", Tracker.EventNames._QUEST_CENTER, Tracker.EventNames._YOUR_MOVE, Economy.TotalCash.ToString(), _reward.ToString(), "");
                newlyClaimedRewards = true;
                QuestsWrapper.MakeRelatedQuestsStatusClaimed(_qid);
                XpromoUtil.PostXpromoRewardGranted();
            }
            keysTobeRemoved.Add(key);
            // Stops after the first payment, so one call grants at most one reward; other
            // installed games wait for later calls. Example: games 7 (claimed) then 9 (unclaimed)
            // both installed: 7 is dropped, 9 is paid, the loop ends and true is returned.
            if (newlyClaimedRewards) break;
        }
        // Records are removed after the loop because removing them while enumerating keys would
        // change the collection being read.
        foreach (string key in keysTobeRemoved)
            LocalSessionDataManager.RemoveDataForYourMoveXpromo(key);
        return newlyClaimedRewards;
    }
}
