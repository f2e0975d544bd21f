/*
 * Popup shown when the player reaches a new level, presenting the reward defined for CurrentLevel
 * in LevelProgressionConstants.ProgressionMapData. Initialize stores that entry in levelConfig and
 * switches on its RewardType to set the art, reward text, button label and the TrackF label.
 * CtaButtonClicked switches on the same type to open a follow-up popup, go to the home screen for
 * a feature intro, or run the coin animation. LaterBtn covers the feature unlocks that show a
 * Later button. PostShow pauses a running game; DoBeforeHide resumes it and raises the level-up
 * event, so the game stays paused while the popup is open.
 */
using System;
using UnityEngine;
using WELREREN;
using WellaLor;
using ZallaVan;
using UnityEngine.UI;
using System.Collections;


public class LevelUpScreen : PopupScreen
{
    [SerializeField] WELRERENText headerSubtitleShadow;
    [SerializeField] WELRERENText ctaButtonText;
    [SerializeField] Button ctaButton;
    [SerializeField] Button laterButton;
    [SerializeField] LevelBadge levelBadge;
    [SerializeField] WELRERENImage rewardGrantedImg;
    [SerializeField] WELRERENText rewardGrantedText;
    [SerializeField] CoinsCounterObj coinsCounterObj;
    [SerializeField] WELRERENText coinsCounterText;
    
    /// <summary>
    /// Set in Init and read by both button handlers and the coin animation, so Initialize must run
    /// before any of them.
    /// </summary>
    LevelData levelConfig;

    const string PLAY_IT_NOW = "PLAY IT NOW!", CLAIM = "CLAIM", TAKE_ME_THERE = "TAKE ME THERE!", KEEP_PLAYING = "KEEP PLAYING", CONTINUE = "CONTINUE", UNLOCKED = " Unlocked";

    /// <summary>
    /// Static and overwritten on every Init; CtaButtonClicked sends it as the action in its
    /// tracking call, so it must be set by the same Init that chose the button label.
    /// </summary>
    public static string TrackF = "";
    
    public AssetBundleReference<Sprite> questUnlock, soloSeries, leaderboardUnlock, eventUnlock, coinArt, bronzeMb, silverMb, goldMb, xpBenefit, lbBooster, powerupPerk, tileRackPerk;

    /// <summary>
    /// Init resets the image to this size each time because the Coins case enlarges it to 408 and
    /// the leaderboard case to 306.
    /// </summary>
    private const float IMG_SIZE = 204f;
    public override void PostShow()
    {
        // GameController.data is null when no game is running, so pausing and hiding the camera
        // happen only inside a game.
        if (GameController.data != null)
        {
            GameController.data.paused = true;
            GameController.data.ToggleCamera(false);
        }
        // Clearing these manager flags once the popup is on screen marks the pending level-up as
        // handled.
        LevelProgressionManager.ManagerData.ShowLevelUpScreen = false;
        LevelProgressionManager.ManagerData.BlockPowerupCountUpdate = false;
    }

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Levels outside 1–50 have no table entry, and the Dictionary indexer in Init throws
        // KeyNotFoundException for them.
        Init(LevelProgressionManager.CurrentLevel);
        Util.CheckAndCloseInGameNotif();
        return base.Initialize(parameters);
    }

    private void Init(int level)
    {
        SoundController.data.LevelUpSoundPlay();
        levelConfig = LevelProgressionConstants.ProgressionMapData[level];

        levelBadge.SetText(level.ToString());
        rewardGrantedImg.GetComponent<RectTransform>().sizeDelta = new Vector2(IMG_SIZE, IMG_SIZE);

        // Reward types not listed here keep the prefab's text and image; CtaButtonClicked sends
        // them to its default branch, which just hides the popup.
        switch (levelConfig.RewardType)
        {
            case LevelReward.BronzeMB:
                rewardGrantedImg.sprite     = bronzeMb.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc;
                ctaButtonText.text          = CLAIM;
                TrackF = "claim";
                break;
            case LevelReward.SilverMB:
                rewardGrantedImg.sprite     = silverMb.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc;
                ctaButtonText.text          = CLAIM;
                TrackF = "claim";
                break;
            case LevelReward.GoldMB:
                rewardGrantedImg.sprite     = goldMb.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc;
                ctaButtonText.text          = CLAIM;
                TrackF = "claim";
                break;
            // The Alliance art comes from the power-up UI sprites instead of an asset-bundle
            // reference on this screen.
            case LevelReward.Alliance:
                rewardGrantedImg.sprite     = PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance, false);
                rewardGrantedText.text      = levelConfig.RewardDesc;
                ctaButtonText.text          = CLAIM;
                TrackF = "claim";
                break;
            case LevelReward.Coins:
                rewardGrantedImg.sprite     = coinArt.GetAsset();
                rewardGrantedImg.GetComponent<RectTransform>().sizeDelta = new Vector2(408, 408);
                rewardGrantedText.text      = levelConfig.RewardDesc;
                ctaButtonText.text          = CLAIM;
                TrackF = "claim";
                break;
            // Feature unlocks add the " Unlocked" suffix, so level 2 reads "Quest Unlocked", and
            // show the Later button as a second choice.
            case LevelReward.UnlockQC:
                rewardGrantedText.text      = levelConfig.RewardDesc+UNLOCKED;
                rewardGrantedImg.sprite     = questUnlock.GetAsset();
                ctaButtonText.text          = TAKE_ME_THERE;
                laterButton.gameObject.SetActive(true);
                TrackF = "take_me_there";
                break;
            case LevelReward.UnlockSoloSeries:
                rewardGrantedText.text      = levelConfig.RewardDesc+UNLOCKED;
                rewardGrantedImg.sprite     = soloSeries.GetAsset();
                ctaButtonText.text          = PLAY_IT_NOW;
                laterButton.gameObject.SetActive(true);
                TrackF = "play_now";
                break;
            // Whether the leaderboard is active decides both the label here and the branch in
            // CtaButtonClicked. When it is inactive, the player only gets CONTINUE, which just
            // closes the popup.
            case LevelReward.UnlockClassicLB:
                rewardGrantedImg.sprite     = leaderboardUnlock.GetAsset();
                rewardGrantedImg.GetComponent<RectTransform>().sizeDelta = new Vector2(306, 306);
                rewardGrantedImg.GetComponent<RectTransform>().localPosition = new Vector2(0, -168.5661f);
                rewardGrantedText.text      = levelConfig.RewardDesc+UNLOCKED;
                if (LeaderboardDataManager.IsLeaderBoardActive())
                {
                    ctaButtonText.text = TAKE_ME_THERE;
                    laterButton.gameObject.SetActive(true);
                    TrackF = "take_me_there";
                }
                else
                {
                    ctaButtonText.text = CONTINUE;
                    
                    laterButton.gameObject.SetActive(false);
                    TrackF = "continue";
                }
                break;
            // When events are disabled, level 8 presents a bronze mystery box instead;
            // CtaButtonClicked repeats this check to open the matching bronze box popup.
            case LevelReward.UnlockEvents:
                if (EventsDataManager.IsEventsEnabled == true)
                {
                    rewardGrantedImg.sprite     = eventUnlock.GetAsset();
                    rewardGrantedText.text      = levelConfig.RewardDesc+UNLOCKED;
                    ctaButtonText.text          = KEEP_PLAYING;
                    TrackF = "keep_playing";
                }
                else
                {
                    rewardGrantedImg.sprite     = bronzeMb.GetAsset();
                    rewardGrantedText.text      = LevelProgressionConstants.MYSTERY_BOX;
                    ctaButtonText.text          = CLAIM;
                    TrackF = "claim";
                }
                break;
            // With PerkXP 5, "(+) %X% XP perk" becomes "(+) 5% XP perk".
            case LevelReward.XpBenefit:
                rewardGrantedImg.sprite     = xpBenefit.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc.Replace("%X%",LevelProgressionManager.RuntimeData.PerkXP.ToString()+"%");
                InitScreenForPerkReward();
                break;
            case LevelReward.ExtraMoveOnLbBoost:
                rewardGrantedImg.sprite     = lbBooster.GetAsset();
                // %moves% takes a bare count with no percent sign, such as "(+) 1 extra move on
                // Leaderboard boost".
                rewardGrantedText.text      = levelConfig.RewardDesc.Replace("%moves%", LevelProgressionManager.RuntimeData.PerkBoost.ToString());
                InitScreenForPerkReward();
                break;
            // Perk1 reads index 0 of the runtime list and Perk2 reads index 1, so those lists need
            // at least two entries.
            case LevelReward.FreePowerupPerk1:
                rewardGrantedImg.sprite     = powerupPerk.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPu[0] + "%");
                InitScreenForPerkReward();
                break;
            case LevelReward.FreePowerupPerk2:
                rewardGrantedImg.sprite     = powerupPerk.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPu[1] + "%");
                InitScreenForPerkReward();
                break;
            case LevelReward.PremiumTileRackPerk1:
                rewardGrantedImg.sprite     = tileRackPerk.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[0] + "%");
                InitScreenForPerkReward();
                break;
            case LevelReward.PremiumTileRackPerk2:
                rewardGrantedImg.sprite     = tileRackPerk.GetAsset();
                rewardGrantedText.text      = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[1] + "%");
                InitScreenForPerkReward();
                break;
        }
    }

    /// <summary>
    /// Every perk reward uses the CLAIM label and hides the header subtitle shadow.
    /// </summary>
    public void InitScreenForPerkReward()
    {
        ctaButtonText.text          = CLAIM;
        headerSubtitleShadow.gameObject.SetActive(false);
        TrackF = "claim";
    }

    public void CtaButtonClicked()
    {
        SoundController.data.playTap();
        // Disabling the Button stops a second click from granting the reward again while the
        // follow-up popup or animation runs.
        ctaButton.enabled = false;
        switch (levelConfig.RewardType)
        {
            case LevelReward.BronzeMB:
                // The final argument is true only at level 1, and level 1's reward is a bronze
                // box.
                PSScreenManager.ShowPopup<MysteryBoxRewardPopup>(MysteryBox.Mbox.BRONZE, true, false, false, false,false, (LevelProgressionManager.CurrentLevel == 1 ? true : false));
                CheckHide();
                break;
            case LevelReward.SilverMB:
                PSScreenManager.ShowPopup<MysteryBoxRewardPopup>(MysteryBox.Mbox.SILVER, true, false, false, false,false, (LevelProgressionManager.CurrentLevel == 1 ? true : false));
                CheckHide();
                break;
            case LevelReward.GoldMB:
                PSScreenManager.ShowPopup<MysteryBoxRewardPopup>(MysteryBox.Mbox.GOLD, true, false, false, false,false, (LevelProgressionManager.CurrentLevel == 1 ? true : false));
                CheckHide();
                break;
            case LevelReward.Alliance:
                PSScreenManager.ShowPopup<StorePowerupClaimAnimation>(1, PowerupTypes.Alliance);
                CheckHide();
                break;
            case LevelReward.Coins:
                // The coin branch does not call CheckHide here; PlayCoinAnimation hides the popup
                // after its animation ends.
                StartCoroutine(PlayCoinAnimation());
                break;
            // Unlocks that go home set ShowUnlockFtue and do not call CheckHide in this method.
            case LevelReward.UnlockQC:
                LevelProgressionManager.ShowUnlockFtue = LevelFtue.Quest;
                PSScreenManager._instance.ShowHomeScreen();
                break;
            case LevelReward.UnlockSoloSeries:
                LevelProgressionManager.ShowUnlockFtue = LevelFtue.SoloSeries;
                PSScreenManager._instance.ShowHomeScreen();
                break;
            case LevelReward.UnlockEvents:
                if (EventsDataManager.IsEventsEnabled == true)
                {
                    CheckHide();
                }
                else
                {
                    PSScreenManager.ShowPopup<MysteryBoxRewardPopup>(MysteryBox.Mbox.BRONZE, true, false, false, false,false, (LevelProgressionManager.CurrentLevel == 1 ? true : false));
                    CheckHide();
                }
                break;
            case LevelReward.UnlockClassicLB:
                if (LeaderboardDataManager.IsLeaderBoardActive())
                {
                    LevelProgressionManager.ShowUnlockFtue = LevelFtue.Leaderboard;
                    PSScreenManager._instance.ShowHomeScreen();
                }
                else
                {
                    CheckHide();
                }                
                break;
            // All six perk types share one rewards popup.
            case LevelReward.XpBenefit:
            case LevelReward.PremiumTileRackPerk1:
            case LevelReward.PremiumTileRackPerk2:
            case LevelReward.FreePowerupPerk1:
            case LevelReward.FreePowerupPerk2:
            case LevelReward.ExtraMoveOnLbBoost:
                PSScreenManager.ShowPopup<LpPerksRewardPopup>();
                CheckHide();
                break;
            default:
                CheckHide();
                break;
        }
        // The event is logged after the branch runs, using the TrackF value chosen in Init.
        Track.TrackCounter("dialog", "", LevelProgressionManager.CurrentLevel.ToString(), "level_up", TrackF, "", "system_triggered", "", "");
    }

    public void LaterBtn()
    {
        SoundController.data.playTap();
        
        // Only the Quest unlock opens something on Later, the daily quests popup; every other type
        // only logs the event and hides.
        switch (levelConfig.RewardType)
        {
            case LevelReward.UnlockQC:
                PSScreenManager.ShowPopup<DailyQuestsGameboardPopupVar1>(false, true);
                break;
        }

        Track.TrackCounter("dialog", "", LevelProgressionManager.CurrentLevel.ToString(), "level_up", "later", "", "system_triggered", "", "");

        CheckHide();
    }

    private IEnumerator PlayCoinAnimation()
    {
        // Input stays blocked for the whole sequence, about 0.75 + 1 + 0.5 = 2.25 seconds, so
        // nothing else can be tapped mid-animation. The counter starts at the balance minus the
        // reward: with TotalCash 110 and RewardQty 10 it shows 100 and counts up to 110.
        Util.EnableUserInputs(false);
        coinsCounterText.text = (Economy.TotalCash - levelConfig.RewardQty).ToString();
        coinsCounterObj.gameObject.SetActive(true);
        
        var startPos = (Vector2)rewardGrantedImg.transform.position;
        var endPos = coinsCounterObj.CoinPos;

        // Coin sprites fly from the reward image to the counter while the coroutine waits for
        // them.
        AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, transform, startPos, endPos, 10, 1f, 3f, 0.4f, 0.5f, 0.25f, 1f, true);

        yield return new WaitForSeconds(0.75f);

        // PlayScoreAnim runs as its own coroutine for 0.5 seconds, which ends inside the 1-second
        // wait that follows.
        StartCoroutine(PlayScoreAnim(Economy.TotalCash - levelConfig.RewardQty, Economy.TotalCash));
        yield return new WaitForSeconds(1);

        // GameController.data may be null outside a game session, as in PostShow.
        if (GameController.data != null)
            GameController.data.UpdateCoins();
        coinsCounterObj.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        Util.EnableUserInputs(true);
        
        CheckHide();
    }

    IEnumerator PlayScoreAnim(int startScore, int maxScore)
    {
        int start = startScore;
        // Each frame sets the counter to the value interpolated for the elapsed time: counting
        // from 100 to 110, a timer of 0.25 shows 105.
        for (float duration = .5f, timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            coinsCounterText.text = ((int)Mathf.Lerp(start, maxScore, progress)).ToString();
            yield return null;
        }

        // The loop stops before progress reaches 1, so this line writes the exact final amount.
        coinsCounterText.text = maxScore.ToString();
    }
    
    /// <summary>
    /// Resumes the game paused in PostShow and raises the level-up event as the popup closes.
    /// </summary>
    public override void DoBeforeHide()
    {
        if (GameController.data != null) {
            GameController.data.paused = false;
            GameController.data.ToggleCamera(true);
        }

        GameEvents.RaiseOnLevelUp();
    }

    /// <summary>
    /// Left empty so the hardware back button cannot dismiss the popup; it closes only through its
    /// own buttons.
    /// </summary>
    public override void HardwareBackButtonPressed (){}
}
