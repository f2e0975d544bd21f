/*
 * Decides whether a game-over cross-promotion panel may surface, fills that panel from quest data,
 * and later pays the promised coins once the promoted game is found installed. All thresholds come
 * from one colon-separated runtime string, with each property reading a fixed position and falling
 * back to a built-in default. TriggersForGameOverXpromo must run before
 * EligibilitiesForGameOverXpromo, because the first stores the matched trigger in static triggerId
 * and the second tags every counter with it. init builds the panel and records a view,
 * PanelClicked stores the click with its reward, and CheckAndGrantRewardsForXpromoInstall later
 * consumes those stored clicks.
 */
using System.Collections;
using System.Collections.Generic;
using WELREREN;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverXpromo : MonoBehaviour
{
    /// <summary>
    /// %QTY% is replaced with the granted amount, so a reward of 100 reads "You earned 100 coins
    /// for installing a new game!".
    /// </summary>
    private const string XPROMO_TOASTER_TEXT = "You earned %QTY% coins for installing a new game!";

    [SerializeField] private WELRERENText questDesc;
    [SerializeField] private WELRERENImage gameIcon;
    [SerializeField] private GameObject profileImageObject;
    [SerializeField] private WELRERENImage playerImage;
    [SerializeField] private WELRERENText nameLetter;
    [SerializeField] private WELRERENImage socialQuestGameIcon;
    [SerializeField] private GameObject rewardContainer;
    [SerializeField] private WELRERENText rewardQty;

    /// <summary>
    /// Static so the trigger picked by TriggersForGameOverXpromo is still there for
    /// EligibilitiesForGameOverXpromo; it keeps the last match until another trigger matches.
    /// </summary>
    private static string triggerId = string.Empty;

    /// <summary>
    /// Set by init and read by every instance method below, so init must run before PanelClicked or
    /// the icon helpers.
    /// </summary>
    private Quests.QuestCenterParsedQuestData _questData;
    
    /// <summary>
    /// Reads field 0 of Runtime.PspnGameOverData, so "50:..." gives 50 and an empty string gives
    /// the default 100. A present but non-numeric field gives 0, because int.TryParse writes 0 to
    /// its out argument on failure and replaces the default. Each property splits the string again
    /// on every read, and the string needs fields up to the index read (11 for the last property)
    /// or the indexing throws. A value of -1 turns the related check off.
    /// </summary>
    public static int MinWalletBalanceForTrigger
    {
        get
        {
            int defaultValue = 100;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[0], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    /// <summary>
    /// Field 1, in seconds of the current session; the default 300 fires after five minutes.
    /// </summary>
    public static int MinSecondsSpentInGameForTrigger
    {
        get
        {
            int defaultValue = 300;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[1], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    public static int GameCompletesForTrigger
    {
        get
        {
            int defaultValue = 3;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[2], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    /// <summary>
    /// Fields 3 and 4 bound days since install inclusively: with 7 and 70, days 7 and 70 pass,
    /// while days 6 and 71 fail.
    /// </summary>
    public static int MinDaysSinceInstallForGameOverXpromo
    {
        get
        {
            int defaultValue = 7;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[3], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    public static int MaxDaysSinceInstallForGameOverXpromo
    {
        get
        {
            int defaultValue = 70;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[4], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    /// <summary>
    /// Field 5 is compared with Game.IsPayer as 1 or 0, so 1 keeps only payers and 0 keeps only
    /// non-payers. Unlike the others, this check is turned off by 2 (the default) rather than by
    /// -1.
    /// </summary>
    public static int PayerNonPayerFlagForGameOverXpromo
    {
        get
        {
            int defaultValue = 2;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[5], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    public static int MinMovesInLast7DaysForGameOverXpromo
    {
        get
        {
            int defaultValue = 20;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[6], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    public static int MaxMovesInLast7DaysForGameOverXpromo
    {
        get
        {
            int defaultValue = 85;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[7], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    /// <summary>
    /// Field 8; unlike the trigger minimum in field 0, a balance at or above this value blocks
    /// surfacing.
    /// </summary>
    public static int MaxWalletBalanceForEligibility
    {
        get
        {
            int defaultValue = 300;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[8], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    /// <summary>
    /// Field 9, counted in game completes since the last view rather than in days.
    /// </summary>
    public static int CooldownForGameOverXpromo
    {
        get
        {
            int defaultValue = 5;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[9], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    public static int MaxSurfacingInADay
    {
        get
        {
            int defaultValue = 1;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[10], out defaultValue);
            }

            return defaultValue;
        }
    }
    
    /// <summary>
    /// Field 11 is shown on the panel and logged with views and clicks. It is also stored with the
    /// click as the amount granted later.
    /// </summary>
    public static int RewardValueForGameOverXpromo
    {
        get
        {
            int defaultValue = 100;
            string pspnGameOverXpromoData = Runtime.PspnGameOverData;
            if (!string.IsNullOrEmpty(pspnGameOverXpromoData))
            {
                var items = pspnGameOverXpromoData.Split(':');
                int.TryParse(items[11], out defaultValue);
            }

            return defaultValue;
        }
    }

    /// <summary>
    /// Checks the three triggers in a fixed order and stops at the first match, so when several
    /// hold, triggerId names the earliest. When none holds, it returns false and leaves triggerId
    /// unchanged.
    /// </summary>
    public static bool TriggersForGameOverXpromo()
    {
        // Trigger -> Wallet Balance
        if (MinWalletBalanceForTrigger != -1 && Economy.WalletBalanceAtSessionStart - Economy.TotalCash > 0 && Economy.TotalCash < MinWalletBalanceForTrigger)
        {
            // Matches only if coins were spent this session and the balance ended below the
            // minimum. For example, a start of 150, a current 80 and a minimum of 100 give 70
            // spent and 80 < 100, so it matches; a player who only earned coins never matches.
            triggerId = "t1_wallet_balance";
            return true;
        }

        // Trigger -> In-Game time
        if (MinSecondsSpentInGameForTrigger != -1 && UIController.TimeSpentInCurrentSession() >= MinSecondsSpentInGameForTrigger)
        {
            triggerId = "t2_seconds_in_game";
            return true;
        }

        // Trigger -> Game Complete Count
        if (GameCompletesForTrigger != -1 && LocalSessionDataManager.GameCompleteCountSinceLastXpromoView >= GameCompletesForTrigger)
        {
            triggerId = "t3_game_completes";
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the checks in order, logs a counter named after the first failing check and returns
    /// false, or logs a success counter if all checks pass. The counters are logged on every call.
    /// </summary>
    public static bool EligibilitiesForGameOverXpromo()
    {
        // Eligibility -> MinDaysSinceInstall
        int daysSinceInstall = Util.GetDaysSinceInstall();
        if (MinDaysSinceInstallForGameOverXpromo != -1 && daysSinceInstall < MinDaysSinceInstallForGameOverXpromo)
        {
            Track.TrackCounter("xpromo", triggerId, "e1_min_days_since_install", "game_over", "", "", "", "", "");
            return false;
        }

        // Eligibility -> MaxDaysSinceInstall
        if (MaxDaysSinceInstallForGameOverXpromo != -1 && daysSinceInstall > MaxDaysSinceInstallForGameOverXpromo)
        {
            Track.TrackCounter("xpromo", triggerId, "e2_max_days_since_install", "game_over", "", "", "", "", "");
            return false;
        }
        
        // Eligibility -> Payer/Non-Payer Flag
        int isPayer = Game.IsPayer ? 1 : 0;
        // With flag 0, a payer (isPayer 1) fails; with flag 1, a non-payer fails.
        if (PayerNonPayerFlagForGameOverXpromo != 2 && isPayer != PayerNonPayerFlagForGameOverXpromo)
        {
            Track.TrackCounter("xpromo", triggerId, "e3_payer_status", "game_over", "", "", "", "", "");
            return false;
        }
        
        // Eligibility -> Min 7 Day Engagement
        int last7DaysMoveCount = Game.GetPreviousWeekMovesPlayedV2();
        if (MinMovesInLast7DaysForGameOverXpromo != -1 && last7DaysMoveCount < MinMovesInLast7DaysForGameOverXpromo)
        {
            Track.TrackCounter("xpromo", triggerId, "e4_min_engagement", "game_over", "", "", "", "", "");
            return false;
        }
        
        // Eligibility -> Max 7 Day Engagement
        if (MaxMovesInLast7DaysForGameOverXpromo != -1 && last7DaysMoveCount > MaxMovesInLast7DaysForGameOverXpromo)
        {
            Track.TrackCounter("xpromo", triggerId, "e5_max_engagement", "game_over", "", "", "", "", "");
            return false;
        }

        // Eligibility -> Wallet Balance
        if (MaxWalletBalanceForEligibility != -1 && Economy.TotalCash >= MaxWalletBalanceForEligibility)
        {
            Track.TrackCounter("xpromo", triggerId, "e6_wallet_balance", "game_over", "", "", "", "", "");
            return false;
        }
        
        // Eligibility -> Cool Down
        if (CooldownForGameOverXpromo != -1 && LocalSessionDataManager.GameOverXpromoLastSurfacingDay !=-1 
            && LocalSessionDataManager.GameCompleteCountSinceLastXpromoView <= CooldownForGameOverXpromo)
        {
            Track.TrackCounter("xpromo", triggerId, "e7_games_cooldown", "game_over", "", "", "", "", "");
            return false;
        }

        // Starts a new daily count when the last surfacing fell on a different days-since-install
        // value. It must come before the daily cap below, and it changes stored state even when
        // the call then returns false.
        if (LocalSessionDataManager.GameOverXpromoLastSurfacingDay != Util.GetDaysSinceInstall())
        {
            LocalSessionDataManager.GameOverXpromoSameDaySurfacingCount = 0;
        }

        // Eligibility -> Max Surfacing in a day
        if (MaxSurfacingInADay != -1 && LocalSessionDataManager.GameOverXpromoSameDaySurfacingCount >= MaxSurfacingInADay)
        {
            Track.TrackCounter("xpromo", triggerId, "e8_max_surfacing", "game_over", "", "", "", "", "");
            return false;
        }
        
        Track.TrackCounter("xpromo", triggerId, "success", "game_over", "success", "", "", "", "");
        return true;
    }

    /// <summary>
    /// Fills the panel, records the view, logs view counters and starts the ad-signature and
    /// attribution calls for the promoted game. The quest Id must be present in
    /// QuestsWrapper.CurrQuestsDict, which supplies the game code here and in SetGameIcon and
    /// PanelClicked.
    /// </summary>
    public void init(Quests.QuestCenterParsedQuestData data)
    {
        _questData = data;
        SetupData();
        CheckAndSetIcon();
        
        LocalSessionDataManager.UpdateDataAfterGameOverXpromoView();
        
        int gameCode = QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost;
        Track.TrackCounter("dialog", _questData.Id, gameCode.ToString(), "game_over_pspn", "view", "", "", "", "");
        Track.TrackCounter("xpromo", _questData.Id, gameCode.ToString(), "game_over", "view", RewardValueForGameOverXpromo.ToString(), "", "", "");

        PSPNSkAdNetwork.FetchAdSignatureDelayed(gameCode, PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);
        Quests.HitAdjustTracking(new object[] { 8, _questData.Id });
    }

    /// <summary>
    /// Non-empty social-quest text replaces the quest description. The reward row is hidden when
    /// the reward is zero or negative, though its text is still written.
    /// </summary>
    private void SetupData()
    {
        string socialQuestText = QuestCenterScreen.GetSocialQuestText();
        questDesc.text = string.IsNullOrEmpty(socialQuestText) ? _questData.Desc : socialQuestText;
        int reward = RewardValueForGameOverXpromo;
        rewardQty.text = "+" + reward + " coins";
        rewardContainer.SetActive(reward > 0);
    }

    /// <summary>
    /// Picks the friend layout for social quests and the plain icon otherwise; LoadFriendProfilePic
    /// may reverse this when there is no friend.
    /// </summary>
    private void CheckAndSetIcon()
    {
        profileImageObject.SetActive(_questData.IsSocialQuest);
        gameIcon.gameObject.SetActive(!_questData.IsSocialQuest);
        if (_questData.IsSocialQuest)
        {
            LoadFriendProfilePic();
        }
        else
        {
            SetGameIcon(gameIcon);
        }
    }

    private void LoadFriendProfilePic()
    {
        ProfileData friend = Quests.GetTopFriendForSocialQuest();
        // Without a friend to show, falls back to the plain game-icon layout and overrides the
        // visibility set before in CheckAndSetIcon.
        if (friend == null)
        {
            SetGameIcon(gameIcon);
            profileImageObject.SetActive(false);
            gameIcon.gameObject.SetActive(true);
            return;
        }
        
        // The game icon here goes into the smaller socialQuestGameIcon instead of gameIcon.
        LoadImage.instance.LoadLocalImage(playerImage, nameLetter, friend.RefId, friend.FbId, friend.Name, "", null, true, 0, null, friend.ProfilePicId, true);
        SetGameIcon(socialQuestGameIcon);
    }

    /// <summary>
    /// Game code 12, for example, gives "icon_12.png", which is also the cache key in
    /// DownloadIconForGame.
    /// </summary>
    private void SetGameIcon(WELRERENImage icon)
    {
        string icon_name = "icon_" + QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost + ".png";
        StartCoroutine(DownloadIconForGame(icon_name, icon));
    }

    /// <summary>
    /// Uses the sprite QuestCenterScreen has cached under this file name if there is one. Otherwise
    /// it downloads the file, waits across frames, and on success assigns the sprite and caches it
    /// so later panels skip the download. On error it only logs, and the icon keeps its current
    /// sprite.
    /// </summary>
    private IEnumerator DownloadIconForGame(string gameIcon, WELRERENImage icon)
    {
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);
        
        if (cachedIcon == null)
        {
            string url = Constants.Setting("ASSETS_SERVER", "https://assets.example/") + "misc_web_server/quests/images/icons/" + gameIcon;
            WWW www = new WWW(url);
            // 128x128 is only a starting size, because LoadImageIntoTexture resizes the texture to
            // the downloaded image.
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;

            if (www.error != null)
            {
                Debug.Log("Issue while downloading  game Icon" + www.error);
            }
            else
            {
                www.LoadImageIntoTexture(tex);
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
    /// Does nothing beyond a notice when offline, and nothing when the quest is already completed.
    /// Otherwise it stores the click with the current reward, which the later grant reads, and then
    /// opens the store.
    /// </summary>
    public void PanelClicked()
    {
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }

        if (_questData.Status == Quests.QuestCenterQuestStatus.QuestCompleted)
        {
            return;
        }
        
        SoundController.data.playTap();

        Quests.UpdateCrossGameStatus(_questData.Id, "1");
        QuestsWrapper.ResetCrossGameDataAvailable();

        int gameCode = QuestsWrapper.CurrQuestsDict[_questData.Id].GameHost;
        
        Track.TrackCounter("dialog", _questData.Id, gameCode.ToString(), "game_over_pspn", "click", "", "", "", "");
        Track.TrackCounter("xpromo", _questData.Id, gameCode.ToString(), "game_over", "click", RewardValueForGameOverXpromo.ToString(), "", "", "");

        LocalSessionDataManager.GameOverXpromoPanelClicked(gameCode, _questData.Id, RewardValueForGameOverXpromo);
        XpromoUtil.RedirectToStore(gameCode, PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);
    }

    /// <summary>
    /// Runs only while the top tweened screen is exactly MpGameListV2 or GameboardScreen and clicks
    /// are stored. It skips games not installed and quests with status "3", pays the first
    /// remaining click, marks its quests claimed and removes its record. Returns true only when a
    /// click was consumed.
    /// </summary>
    public static bool CheckAndGrantRewardsForXpromoInstall()
    {
        WellaLor.TweenedScreen topScreen = PSScreenManager.GetTopMostTweenedScreen();
        if (topScreen == null || (topScreen.GetType() != typeof(MpGameListV2) && topScreen.GetType() != typeof(GameboardScreen)))
        {
            return false;
        }
        
        if (PSUtil.IsJsonObjectNull(LocalSessionDataManager.GameOverXpromoGameClicks))
        {
            return false;
        }
        
        bool isNewGameReward = false;
        List<string> itemsToRemove = new List<string>();
        foreach (var key in LocalSessionDataManager.GameOverXpromoGameClicks.keys)
        {
            // A key that does not parse leaves gameCode at 0, which is still checked as a game.
            int.TryParse(key, out int gameCode);
            bool isGameInstalled = XpromoUtil.IsGameInstalled(gameCode);
            if (!isGameInstalled) continue;

            var value = LocalSessionDataManager.GameOverXpromoGameClicks.GetField(key);
            string questId = value.GetField("questId").str;
            string questStatus = QuestsWrapper.GetStatusOfQuest(questId);
            if(questStatus == "3") continue;
            
            int reward = (int)value.GetField("reward").i;
            // A zero reward shows no toaster and adds no cash, but the click is still tracked,
            // claimed and removed.
            if (reward > 0)
            {
                UIController.instance.ShowCoinToaster(XPROMO_TOASTER_TEXT.Replace("%QTY%", reward.ToString()), CoinToaster.Type.COINS, 4, false, false);
                Economy.AddCash(reward);
            }
                    
            Track.TrackCounter("cash", "earn", "game_over_xpromo", "game_over", Economy.TotalCash.ToString(), reward.ToString(), "", "", "");
            Track.TrackCounter("xpromo", questId, "", "game_over", reward.ToString(), "final_grant", "", "", "");
            isNewGameReward = true;
            QuestsWrapper.MakeRelatedQuestsStatusClaimed(questId);
            XpromoUtil.PostXpromoRewardGranted();
            itemsToRemove.Add(key);
            // isNewGameReward was just set, so the loop always stops after one grant, and other
            // clicks wait for a later call.
            if (isNewGameReward) break;
        }
        
        // Removal runs after the loop so the collection being enumerated is not changed
        // mid-enumeration.
        foreach (string key in itemsToRemove)
        {
            LocalSessionDataManager.RemoveDataForGameOverXpromo(key);
        }

        return isNewGameReward;
    }
}
