using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using TMPro;
using WellaLor;
using UnityEngine.Rendering;
using System.Collections.Generic;

public class PspnW2eQuestPopup : PopupScreen
{
    [SerializeField] private Sprite coinSprite;
    [SerializeField] private Sprite superswapSprite;
    [SerializeField] private Sprite wordradarSprite;
    [SerializeField] private Sprite allianceSprite;
    [SerializeField] private Sprite whiteCircleSprite;
    public const int REWARDED_VIDEO_COINS_COUNT = 10;
    public const int INSTALL_POWERUP_REWARD_COUNT = 3;
    public enum PopupType
    {
        DefaultEarn,
        XpromoInstall,
        XpromoEarn
    }
    public enum RewardType
    {
        Wordradar,
        Superswap,
        Coins,
        Alliance
    }

    [SerializeField] private GameObject panel;
    [SerializeField] private Image blackOverlay;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private Image closeIcon;

    [SerializeField] private TMP_Text earnedText;
    [SerializeField] private Image earnedIcon;
    [SerializeField] private GameObject bottomRibbon;
    [SerializeField] private WELRERENText bottomRibbonText; 
    [SerializeField] private Image bottomRibbonIcon;
    [SerializeField] private Image bottomRibbonPowerupIcon;
    [SerializeField] private GameObject tagRibbon;
    [SerializeField] private TMP_Text tagRibbonText;
    [SerializeField] private GameObject defaultRaysBg;
    [SerializeField] private GameObject powerupBg;
    [SerializeField] private GameObject moreCoinsToast;

    [Space, Header("REWARD REFERENCES")]
    [SerializeField] private GameObject mainCoinSingle;
    [SerializeField] private GameObject mainPowerupSingle;
    [SerializeField] private GameObject mainCoinMultiple;
    [SerializeField] private GameObject mainPowerupMultiple;
    [SerializeField] private Image[] mainPowerupIcons;


    [Space, Header("BUTTON REFERENCES")]
    [SerializeField] private TMP_Text watchAgainText;
    [SerializeField] private Button largeButton;
    [SerializeField] private WELRERENText largeButtonText;
    [SerializeField] private GameObject largeButtonW2eIcon;
    [SerializeField] private GameObject notNowButton;


    // xpromo video references
    [Space, Header("XPROMO REFERENCES")]
    [SerializeField] private GameObject xpromoContent;
    [SerializeField] private TMP_Text xpromoText;
    [SerializeField] private TMP_Text xpromoSubText;
    [SerializeField] private Image gameIcon;
    [SerializeField] private GameObject friendProfile;
    [SerializeField] private Image friendImage;
    [SerializeField] private TMP_Text friendNameLetter;
    [SerializeField] private Timer timerForUrgency;
    [SerializeField] private GameObject CoinsStrikedOff;

    public static bool isThisNewVariantXpromo = false;

    public static int MinDauDaysW2e
    {
        get
        {
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            int MinDauDaysW2e = 2;
            if (vars.Count > 0) int.TryParse(vars[0], out MinDauDaysW2e);
            return MinDauDaysW2e;
        }
    }

    public static int PayerNonPayerStatus
    {
        get
        {
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            int PayerNonPayerStatus = 2;
            if (vars.Count > 0) int.TryParse(vars[2], out PayerNonPayerStatus);
            return PayerNonPayerStatus;
        }
    }

    public static int WalletBalance
    {
        get
        {
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            int walletBalance = 2000;
            if (vars.Count > 0) int.TryParse(vars[1], out walletBalance);
            return walletBalance;
        }
    }

    public static int MinCalendarDays
    {
        get
        {
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            int minCalendarDays = 21;
            if (vars.Count > 0) int.TryParse(vars[3], out minCalendarDays);
            return minCalendarDays;
        }
    }

    public static int DaysSinceLastXpromoVar
    {
        get
        {
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            int daysSinceLastXpromoVar = 3;
            if (vars.Count > 0) int.TryParse(vars[4], out daysSinceLastXpromoVar);
            return daysSinceLastXpromoVar;
        }
    }

    public static int CooldownTimerForXpromoVar
    {
        get
        {
            int cooldownTimerForXpromoVar = 2 * 60 * 60;
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            if (vars.Count > 0) int.TryParse(vars[6], out cooldownTimerForXpromoVar);
            return cooldownTimerForXpromoVar;
        }
    }

    public static int CoinRewardForXpromoVar
    {
        get
        {
            string[] views = {"100", "150", "200", "100"};
            string[] views_group = {"0", "5", "10", "15"};
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            string[] delim = new string[] { };
            if (vars.Count > 0)
            {
                delim = vars[7].Split(new char[]{'@'});
                views_group = (delim[0]).Split(new char[]{'$'});
                views = (delim[1]).Split(new char[]{'$'});
                int viewCount = PspnW2eQuestDataManager.ReturnViewCount();
                int j;
                for (j = 0; j < views_group.Length; j++)
                {
                    int val = Convert.ToInt32(views_group[j]);
                    if(val >= viewCount)
                        break;
                }
                return Convert.ToInt32(views[j-1]);
            }
            return 100;
        }
    }

    public static bool PopupShowTimerForXpromoVar
    {
        get
        {
            string[] views = {"1", "0", "1", "0"};
            string[] views_group = {"0", "5", "10", "15"};
            List<string> vars = Runtime.PspnW2EClickRewardsVar;
            string[] delim = new string[] { };
            if (vars.Count > 0)
            {
                delim = vars[5].Split(new char[]{'@'});
                views_group = (delim[0]).Split(new char[]{'$'});
                views = (delim[1]).Split(new char[]{'$'});
                int viewCount = PspnW2eQuestDataManager.ReturnViewCount();
                int j;
                for (j = 0; j < views_group.Length; j++)
                {
                    int val = Convert.ToInt32(views_group[j]);
                    if(val >= viewCount)
                        break;
                }
                return Convert.ToInt32(views[j-1]) == 1;
            }
            return true;
        }
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        if (parameters.Length > 4)
        {
            Init((PopupType)parameters[0],
                (RewardType)parameters[1],
                (int)parameters[2],
                (string)parameters[3],
                (int)parameters[4]);
        }
        else if (parameters.Length > 2)
        {
            Init((PopupType)parameters[0],
                (RewardType)parameters[1],
                (int)parameters[2],
                (string)parameters[3]);
        }
        else if (parameters.Length > 0)
        {
            Init((PopupType)parameters[0],
                (RewardType)parameters[1]);
        }
        return base.Initialize(parameters);
    }

    private static bool CheckForEligibility()
    {
		if(Experiments.W2eClickRewardVar == 0) return false;
        if(MinDauDaysW2e != 1000 && MinDauDaysW2e > Game.GetLastTenDauDays())
            return false;

        if(WalletBalance != 1000 && Economy.TotalCash > WalletBalance)
            return false;

        if (MinCalendarDays != 1000 && Game.DaysSinceInstall < MinCalendarDays)
            return false;

        long nextXpromoVideoDate = PspnW2eQuestDataManager.ReturnXpromoLastSceneTimeVar() + DaysSinceLastXpromoVar;
        if (DaysSinceLastXpromoVar != 1000 && nextXpromoVideoDate > Game.DauDays && PspnW2eQuestDataManager.ReturnXpromoLastSceneTimeVar() != 0)
            return false;

        bool payerCheck = Game.IsPayer;

        if (PayerNonPayerStatus == 2) return true;

        if (PayerNonPayerStatus != 2 && payerCheck && PayerNonPayerStatus == 1) return true;
        if (PayerNonPayerStatus != 2 && !payerCheck && PayerNonPayerStatus == 0) return true;

        return false;
    }

    private void Init(PopupType popupType, RewardType rewardType, int gameId = 0, string questId = "", int rewardCount = 0)
    {
        HideAllGameobjects();
        string nthW2eView = PspnW2eQuestDataManager.VideosWatchedForXpromoSurfacing.ToString();
        largeButtonText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        largeButtonW2eIcon.SetActive(false);
        RectTransform panelTransform = panel.GetComponent<RectTransform>();
        if (popupType == PopupType.DefaultEarn)
        {
            panelTransform.sizeDelta = new Vector2(panelTransform.sizeDelta.x, 1100);
            // Rays Animation on the background
            defaultRaysBg.SetActive(true);
            defaultRaysBg.transform.localScale = new Vector3(1.65f, 1.65f, 1);
            defaultRaysBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 480);

            switch (rewardType)
            {
                case RewardType.Coins:
                    earnedText.text = "You earned         " + REWARDED_VIDEO_COINS_COUNT.ToString() + " coins";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(35, 0);
                    earnedIcon.sprite = coinSprite;
                    
                    mainCoinSingle.SetActive(true);

                    if(Experiments.Subscriptions != 0 && StoreScreenV3.CanWatchRewardedVideoForCoins())
                    {
                        moreCoinsToast.SetActive(true);
                        
                        largeButtonText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-30, 0);
                        largeButtonW2eIcon.SetActive(true);

                        largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 340);
                        largeButtonText.text = "Watch again";
                        largeButton.onClick.RemoveAllListeners();
                        largeButton.onClick.AddListener(WatchAgainClicked);
                        largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_end", "watch_again", nthW2eView, "no_cooldown", ""));

                        notNowButton.SetActive(true);
                        Button notNowButtonComp = notNowButton.GetComponent<Button>();
                        notNowButtonComp.onClick.RemoveAllListeners();
                        notNowButtonComp.onClick.AddListener(NotNowClicked);
                        notNowButtonComp.onClick.AddListener(() => FirePspnXpromoTracking("w2e_end", "not_now", nthW2eView, "no_cooldown", ""));

                        Track.TrackCounter("dialog", "", "", "w2e_quest", "view", "coins", "watch_again");
                        FirePspnXpromoTracking("w2e_end", "view", nthW2eView, "no_cooldown");
                    }
                    else
                    {
                        largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
                        largeButtonText.text = "CONTINUE";
                        largeButton.onClick.RemoveAllListeners();
                        largeButton.onClick.AddListener(() => ButtonClicked("w2e_quest", "coins", "continue"));
                        largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_end", "continue", nthW2eView, "cooldown", ""));
                        
                        long finalTime = (long) (Game.FirstCoinsRewardVideoWatchTime + Runtime.CoinRewardVideoCooldownTime * 60 * 60);
                        watchAgainText.text = "Watch again in\n" + GetTimeLeft(finalTime);
                        watchAgainText.gameObject.SetActive(true);

                        Track.TrackCounter("dialog", "", "", "w2e_quest", "view", "coins", "continue");
                        FirePspnXpromoTracking("w2e_end", "view", nthW2eView, "cooldown");
                    }
                    break;

                case RewardType.Superswap:
                    earnedText.text = "You earned         1 Super Swap";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20, 0);
                    earnedIcon.sprite = superswapSprite;

                    mainPowerupSingle.SetActive(true);
                    mainPowerupSingle.GetComponent<Image>().sprite = superswapSprite;

                    largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
                    largeButtonText.text = "CONTINUE";
                    largeButton.onClick.RemoveAllListeners();
                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_quest", "powerups", "continue"));
                    largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_end", "continue", nthW2eView, "cooldown", ""));

                    watchAgainText.text = "Watch again in\n" + GetTimeLeft(Game.LastPowerupRewardVideoWatchTime);
                    watchAgainText.gameObject.SetActive(true);

                    Track.TrackCounter("dialog", "", "", "w2e_quest", "view", "powerups", "continue");
                    FirePspnXpromoTracking("w2e_end", "view", nthW2eView, "cooldown");
                    break;

                case RewardType.Wordradar:
                    earnedText.text = "You earned         1 Word Radar";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20, 0);
                    earnedIcon.sprite = wordradarSprite;

                    mainPowerupSingle.SetActive(true);
                    mainPowerupSingle.GetComponent<Image>().sprite = wordradarSprite;

                    largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
                    largeButtonText.text = "CONTINUE";
                    largeButton.onClick.RemoveAllListeners();
                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_quest", "powerups", "continue"));
                    largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_end", "continue", nthW2eView, "cooldown", ""));

                    watchAgainText.text = "Watch again in\n" + GetTimeLeft(Game.LastPowerupRewardVideoWatchTime);
                    watchAgainText.gameObject.SetActive(true);

                    Track.TrackCounter("dialog", "", "", "w2e_quest", "view", "powerups", "continue");
                    FirePspnXpromoTracking("w2e_end", "view", nthW2eView, "cooldown");
                    break;
                
                case RewardType.Alliance:
                    earnedText.text = "You earned         1 Word Reveal";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-25, 0);
                    earnedIcon.sprite = allianceSprite;

                    mainPowerupSingle.SetActive(true);
                    mainPowerupSingle.GetComponent<Image>().sprite = allianceSprite;

                    largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
                    largeButtonText.text = "CONTINUE";
                    largeButton.onClick.RemoveAllListeners();
                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_quest", "powerups", "continue"));
                    largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_end", "continue", nthW2eView, "cooldown", ""));

                    watchAgainText.text = "Watch again in\n" + GetTimeLeft(Game.LastPowerupRewardVideoWatchTime);
                    watchAgainText.gameObject.SetActive(true);

                    Track.TrackCounter("dialog", "", "", "w2e_quest", "view", "powerups", "continue");
                    FirePspnXpromoTracking("w2e_end", "view", nthW2eView, "cooldown");
                    break;
            }
        }

        else if (popupType == PopupType.XpromoEarn)
        {
            panelTransform.sizeDelta = new Vector2(panelTransform.sizeDelta.x, 1300);
            xpromoContent.SetActive(true);

            SetXpromoContent(gameId);

            largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
            largeButtonText.text = "CONTINUE";
            largeButtonW2eIcon.SetActive(false);
            largeButton.onClick.RemoveAllListeners();
            largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_quest_complete", "continue", nthW2eView, questId, gameId.ToString()));
            FirePspnXpromoTracking("w2e_quest_complete", "view", nthW2eView, questId, gameId.ToString());

            switch (rewardType)
            {
                case RewardType.Coins:
                    earnedText.text = "You earned         " + rewardCount.ToString() + " coins";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(20, 0);
                    earnedIcon.sprite = coinSprite;

                    defaultRaysBg.SetActive(true);
                    defaultRaysBg.transform.localScale = new Vector3(2.1f, 2.1f, 1);
                    defaultRaysBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 530);
                    mainCoinMultiple.SetActive(true);
                    
                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_pspn_quest", "coins", "continue"));
                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "coins", "continue");
                    break;

                case RewardType.Superswap:
                    earnedText.text = "You earned         " + rewardCount.ToString() + " Super Swaps";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-30, 0);
                    earnedIcon.sprite = superswapSprite;

                    powerupBg.SetActive(true);
                    mainPowerupMultiple.SetActive(true);
                    foreach (Image mainPowerupIcon in mainPowerupIcons)
                        mainPowerupIcon.sprite = superswapSprite;

                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_pspn_quest", "powerups", "continue"));
                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "powerups", "continue");
                    break;

                case RewardType.Wordradar:
                    earnedText.text = "You earned         " + rewardCount.ToString() + " Word Radars";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-30, 0);
                    earnedIcon.sprite = wordradarSprite;
                    
                    powerupBg.SetActive(true);
                    mainPowerupMultiple.SetActive(true);
                    foreach (Image mainPowerupIcon in mainPowerupIcons)
                        mainPowerupIcon.sprite = wordradarSprite;

                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_pspn_quest", "powerups", "continue"));
                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "powerups", "continue");
                    break;
                
                case RewardType.Alliance:
                    earnedText.text = "You earned         " + rewardCount.ToString() + " Word Reveals";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-47, 0);
                    earnedIcon.sprite = allianceSprite;

                    powerupBg.SetActive(true);
                    mainPowerupMultiple.SetActive(true);
                    foreach (Image mainPowerupIcon in mainPowerupIcons)
                        mainPowerupIcon.sprite = allianceSprite;

                    largeButton.onClick.AddListener(() => ButtonClicked("w2e_pspn_quest", "powerups", "continue"));
                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "powerups", "continue");
                    break;
            }
        }

        else
        {
            PspnW2eQuestDataManager.UpdateXpromoPopupViewCount();
            PSPNSkAdNetwork.FetchAdSignatureDelayed(gameId, PSConstants.SKADNETWORK_CAMPAIGNS.W2E_QUEST);
            Quests.HitAdjustTracking(4, gameId.ToString());
            panelTransform.sizeDelta = new Vector2(panelTransform.sizeDelta.x, 1300);
            CheckAndShowCloseButton();
            Button closeButtonComp = closeButton.GetComponent<Button>();
            closeButtonComp.onClick.RemoveAllListeners();
            closeButtonComp.onClick.AddListener(DismissPopup);
            closeButtonComp.onClick.AddListener(() => FirePspnXpromoTracking("w2e_quest", "close", nthW2eView, questId, gameId.ToString()));
            xpromoContent.SetActive(true);

            SetXpromoContent(gameId, true, rewardType);

            WELRERENGradient bottomRibbonGradient = bottomRibbon.GetComponent<WELRERENGradient>();

            largeButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 140);
            largeButtonText.text = "EARN MORE";
            largeButton.onClick.RemoveAllListeners();
            largeButton.onClick.AddListener(() => EarnMoreClickedW2E(gameId, questId, rewardType));
            largeButton.onClick.AddListener(() => FirePspnXpromoTracking("w2e_quest", "click", nthW2eView, questId, gameId.ToString()));
            FirePspnXpromoTracking("w2e_quest", "view", nthW2eView, questId, gameId.ToString());

            switch (rewardType)
            {
                case RewardType.Coins:
                    earnedText.text = "You earned         " + REWARDED_VIDEO_COINS_COUNT.ToString() + " coins";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(35, 0);
                    earnedIcon.sprite = coinSprite;

                    defaultRaysBg.SetActive(true);
                    defaultRaysBg.transform.localScale = new Vector3(2.1f, 2.1f, 1);
                    defaultRaysBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 530);
                    mainCoinMultiple.SetActive(true);


                    tagRibbon.SetActive(true);
                    bottomRibbonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._8);
                    bottomRibbonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._7);
                    bottomRibbonGradient.OnThemedSetup();

                    bottomRibbon.SetActive(true);
                    bottomRibbonText.margin = new Vector4(100, 0, 0, 0);
                    
                    if(isThisNewVariantXpromo)
                    {
                        int coinReward = CoinRewardForXpromoVar;
                        if(coinReward > 100)
                            CoinsStrikedOff.SetActive(true);
                        tagRibbonText.text = (coinReward / REWARDED_VIDEO_COINS_COUNT).ToString() + "x More";
                        bottomRibbonText.text = "Earn        " + coinReward.ToString() + " coins";
                    }
                    else
                    {
                        tagRibbonText.text = Runtime.PspnW2ERewardMultiplier + "x More";
                        bottomRibbonText.text = "Earn        " + (REWARDED_VIDEO_COINS_COUNT * Runtime.PspnW2ERewardMultiplier) + " coins";
                    }
                    
                    bottomRibbonText.textColor = WELRERENTextColors.AlwaysWhiteMax;
                    bottomRibbonText.OnThemedSetup();
                    
                    bottomRibbonIcon.sprite = coinSprite;
                    bottomRibbonIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-60, 0);
                    
                    bottomRibbonPowerupIcon.gameObject.SetActive(false);

                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "coins", "earn_more");
                    break;

                case RewardType.Superswap:
                    earnedText.text = "You earned         1 Super Swap";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20, 0);
                    earnedIcon.sprite = superswapSprite;

                    powerupBg.SetActive(true);
                    mainPowerupMultiple.SetActive(true);
                    foreach (Image mainPowerupIcon in mainPowerupIcons)
                        mainPowerupIcon.sprite = superswapSprite;

                    tagRibbon.SetActive(true);
                    tagRibbonText.text = PowerupsController.POWERUP_REWARD_VID_MULTIPLIER.ToString() + "x More";
                    bottomRibbonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                    bottomRibbonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                    bottomRibbonGradient.OnThemedSetup();
                    bottomRibbon.SetActive(true);
                    bottomRibbonText.margin = new Vector4(40, 0, 0, 0);
                    bottomRibbonText.text = "Earn        " + PowerupsController.POWERUP_REWARD_VID_MULTIPLIER.ToString() + " Super Swaps";
                    bottomRibbonText.textColor = WELRERENTextColors.AlwaysBlackMed;
                    bottomRibbonText.OnThemedSetup();
                    
                    bottomRibbonIcon.sprite = whiteCircleSprite;
                    bottomRibbonIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-125, 0);
                    bottomRibbonPowerupIcon.sprite = superswapSprite;
                    bottomRibbonPowerupIcon.gameObject.SetActive(true);

                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "powerups", "earn_more");
                    break;

                case RewardType.Wordradar:
                    earnedText.text = "You earned         1 Word Radar";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-20, 0);
                    earnedIcon.sprite = wordradarSprite;
                    
                    powerupBg.SetActive(true);
                    mainPowerupMultiple.SetActive(true);
                    foreach (Image mainPowerupIcon in mainPowerupIcons)
                        mainPowerupIcon.sprite = wordradarSprite;

                    tagRibbon.SetActive(true);
                    tagRibbonText.text = PowerupsController.POWERUP_REWARD_VID_MULTIPLIER.ToString() + "x More";
                    bottomRibbonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                    bottomRibbonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                    bottomRibbonGradient.OnThemedSetup();
                    bottomRibbon.SetActive(true);
                    bottomRibbonText.margin = new Vector4(40, 0, 0, 0);
                    bottomRibbonText.text = "Earn        " + PowerupsController.POWERUP_REWARD_VID_MULTIPLIER.ToString() + " Word Radars";
                    bottomRibbonText.textColor = WELRERENTextColors.AlwaysBlackMed;
                    bottomRibbonText.OnThemedSetup();
                    
                    bottomRibbonIcon.sprite = whiteCircleSprite;
                    bottomRibbonIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-125, 0);
                    bottomRibbonPowerupIcon.sprite = wordradarSprite;
                    bottomRibbonPowerupIcon.gameObject.SetActive(true);

                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "powerups", "earn_more");
                    break;
                
                case RewardType.Alliance:
                    earnedText.text = "You earned         1 Word Reveal";
                    earnedIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-25, 0);
                    earnedIcon.sprite = allianceSprite;
                    
                    powerupBg.SetActive(true);
                    mainPowerupMultiple.SetActive(true);
                    foreach (Image mainPowerupIcon in mainPowerupIcons)
                        mainPowerupIcon.sprite = allianceSprite;

                    tagRibbon.SetActive(true);
                    tagRibbonText.text = PowerupsController.POWERUP_REWARD_VID_MULTIPLIER.ToString() + "x More";
                    bottomRibbonGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                    bottomRibbonGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._16);
                    bottomRibbonGradient.OnThemedSetup();
                    bottomRibbon.SetActive(true);
                    bottomRibbonText.margin = new Vector4(40, 0, 0, 0);
                    bottomRibbonText.text = "Earn        " + PowerupsController.POWERUP_REWARD_VID_MULTIPLIER.ToString() + " Word Reveals";
                    bottomRibbonText.textColor = WELRERENTextColors.AlwaysBlackMed;
                    bottomRibbonText.OnThemedSetup();
                    
                    bottomRibbonIcon.sprite = whiteCircleSprite;
                    bottomRibbonIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(-140, 0);
                    bottomRibbonPowerupIcon.sprite = allianceSprite;
                    bottomRibbonPowerupIcon.gameObject.SetActive(true);

                    Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "view", "powerups", "earn_more");
                    break;
            }
        }
    }

    private void HideAllGameobjects()
    {
        closeButton.SetActive(false);
        defaultRaysBg.SetActive(false);
        powerupBg.SetActive(false);
        bottomRibbon.SetActive(false);
        tagRibbon.SetActive(false);
        moreCoinsToast.SetActive(false);

        mainCoinSingle.SetActive(false);
        mainPowerupSingle.SetActive(false);
        mainCoinMultiple.SetActive(false);
        mainPowerupMultiple.SetActive(false);
        watchAgainText.gameObject.SetActive(false);
        xpromoContent.SetActive(false);
        notNowButton.gameObject.SetActive(false);
    }

    private void CheckAndShowCloseButton()
    {
        if(Experiments.PspnW2eQuest == 4)
        {
            float delay = PspnW2eQuestDataManager.GetCloseButtonFadeInDelay();
            Invoke("FadeInCloseButton", delay);
        }
        else
            closeButton.SetActive(true);
    }

    private void FadeInCloseButton()
    {
        Color closeIconColor = closeIcon.color;
        closeIconColor.a = 0;
        closeIcon.color = closeIconColor;
        closeIcon.DOFade(1, 1);
        closeButton.SetActive(true);
    }

    private void SetXpromoContent(int gameId, bool showFriend = false, RewardType temp = RewardType.Wordradar)
    {
        xpromoText.text = "Install and play " + XpromoUtil.GetPsGameName(gameId);
        isThisNewVariantXpromo = CheckForEligibility();
        if(isThisNewVariantXpromo && temp == RewardType.Coins)
        {
            timerForUrgency.gameObject.SetActive(PopupShowTimerForXpromoVar);
            timerForUrgency.finalTime = PSUtil.GetCurrentTimestamp() + CooldownTimerForXpromoVar;
        }

        string iconUrl = "icon_" + gameId.ToString() + ".png";
        StartCoroutine(DownloadIconForGame(iconUrl, gameIcon));

        if (showFriend)
        {
            ProfileData friendProfile = Quests.GetTopFriendForSocialQuest(false);
            if (friendProfile == null)
            {
                xpromoSubText.gameObject.SetActive(false);
                this.friendProfile.SetActive(false);
                return;
            }
            LoadImage.instance.LoadLocalImage(friendImage, friendNameLetter, friendProfile.RefId, friendProfile.FbId, friendProfile.Name, "", null, true, 0, null, friendProfile.ProfilePicId, true);
            xpromoSubText.text = "Your friend " + Util.getFirstName(friendProfile.Name) + " is also playing";
        }
        else
        {
            xpromoSubText.gameObject.SetActive(false);
            this.friendProfile.SetActive(false);
        }
    }

    IEnumerator DownloadIconForGame(string gameIcon, Image icon)
    {
        Sprite cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);
        if (cachedIcon == null)
        {
            string url = Constants.Setting("QUESTS_CDN_SERVER", "https://quests-cdn.example/") + "misc_web_server/quests/images/icons/" + gameIcon;
            WWW www = new WWW(url);
            Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);
            yield return www;
            if (www.error != null)
            {
                Debug.LogError("Issue while downloading  game Icon" + www.error);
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
            icon.sprite = cachedIcon;

        icon.color = Constants.COLOR_TEXT_WHITE;
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }

    public override void OutroAnimation(Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
    }

    void OnDisable()
    {
        PspnW2eQuestDataManager.CheckAndGrantRewardsForXpromoInstall();
    }

    void WatchAgainClicked()
    {
        Track.TrackCounter("dialog", "", "", "w2e_quest", "click", "coins", "watch_again");
        CheckHide();
        (ParentScreen as StoreScreenV3).freeCoinRewardCard.GetComponent<StoreV3FreeRewardCard>().FreeCoinsClaimClicked();
    }

    void EarnMoreClickedW2E(int gameId, string questId, RewardType rewardType)
    {
        SoundController.data.playTap();
        CheckHide();
        PspnW2eQuestDataManager.UpdateDataAfterGameClicked(gameId, questId, rewardType);
        if(isThisNewVariantXpromo)
        { 
            earnedText.text = "You earned         " + CoinRewardForXpromoVar.ToString() + " coins";
        }
        string eventName = "powerups";
        if(rewardType == RewardType.Coins)
        {
            eventName = "coins";
        }
        Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "click", eventName, "earn_more");
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        }
        else
            XpromoUtil.RedirectToStore(gameId, PSConstants.SKADNETWORK_CAMPAIGNS.W2E_QUEST);
    }

    private void ButtonClicked(string trackO, string trackG, string trackS)
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", trackO, "click", trackG, trackS);
        CheckHide();
    }

    public void NotNowClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "w2e_quest", "close", "coins", "watch_again");
        CheckHide();
    }

    public void DismissPopup()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "w2e_pspn_quest", "close");
        CheckHide();
    }
    
    private string GetTimeLeft(long finalTime)
    {
        long currentTime = PSUtil.GetCurrentTimestamp();
        long timeInSec = (finalTime - currentTime) / 60;
        long outputSec = (finalTime - currentTime) % 60;
        long hours = timeInSec / 60;
        timeInSec %= 60;
        string timeString = hours.ToString("D2") + ":" + timeInSec.ToString("D2") + ":" + outputSec.ToString("D2");
        return timeString;
    }

    private void FirePspnXpromoTracking(string trackO, string trackF, string trackG, string trackP = "", string trackC = "")
    {
        Track.TrackCounter("xpromo", trackP, trackC, trackO, trackF, trackG);
    }
}
