/*
 * Shows the player's perks and animates the one granted at the current level. PostShow first
 * writes all four perk totals from ManagerData. The level's reward type then picks the art and
 * description, sizes the reward box, and sets where and how large the flying copies end up. That
 * perk's counter is set back to its value before the reward and counted up to the new total.
 * PlayRewardGrantAnimation sends five icon copies to the perk, then shows the buttons at level 10
 * or closes the popup otherwise.
 */
using System.Collections;
using DG.Tweening;
using ZallaVan;
using WellaLor;
using WELREREN;
using UnityEngine;

public class LpPerksRewardPopup : PopupScreen
{
    
    [SerializeField] private RectTransform powerupPerk;
    [SerializeField] private WELRERENText powerupPerkText;
    
    [SerializeField] private RectTransform tileRackPerk;
    [SerializeField] private WELRERENText tileRackPerkText;
    
    [SerializeField] private RectTransform xpBenefitPerk;
    [SerializeField] private WELRERENText xpBenefitPerkText;
    
    [SerializeField] private RectTransform boosterPerk;
    [SerializeField] private WELRERENText boosterPerkText;
    
    [SerializeField] private RectTransform rewardBox;
    [SerializeField] private WELRERENText rewardDesc;
    [SerializeField] private WELRERENImage rewardIcon;
    [SerializeField] private WELRERENImage rewardClone;

    [SerializeField] private CanvasGroup buttonPanel;
    
    [SerializeField] private AssetBundleReference<Sprite> xpBenefitArt;
    [SerializeField] private AssetBundleReference<Sprite> lbBoosterArt;
    [SerializeField] private AssetBundleReference<Sprite> powerupPerkArt;
    [SerializeField] private AssetBundleReference<Sprite> tileRackPerkArt;

    /// <summary>
    /// Holds the current level's config. PlayCounterAnim reads it again to decide whether to add
    /// '%'.
    /// </summary>
    private LevelData levelConfig;
    /// <summary>
    /// Set by the matching case in PostShow. If no case matches, they keep their defaults (zero
    /// vector, scale 0).
    /// </summary>
    private Vector3 toPos;
    private float toScale;

    /// <summary>
    /// Only the XP benefit reward uses the short width. All the other rewards use the long one.
    /// </summary>
    private const int REWARD_BOX_HEIGHT = 300;
    private const int REWARD_BOX_WIDTH_SMALL = 800;
    private const int REWARD_BOX_WIDTH_LONG = 1000;

    public override void PostShow()
    {
        // Writes the final totals first. The rewarded perk's text is then overwritten below with
        // its earlier value.
        powerupPerkText.text = LevelProgressionManager.ManagerData.FreePowerupPerkPercent + "%";
        tileRackPerkText.text = LevelProgressionManager.ManagerData.FreePremiumTileRackPerkPercent + "%";
        xpBenefitPerkText.text = LevelProgressionManager.ManagerData.XPBenefitPercent + "%";
        boosterPerkText.text = LevelProgressionManager.ManagerData.BoosterExtraMoves + "" ;

        WELRERENText tS = null;
        // -1 means no reward case matched, in which case the counter animation is skipped.
        int finalScore = -1;
        int curScore = -1;
        
        levelConfig =LevelProgressionConstants.ProgressionMapData[LevelProgressionManager.CurrentLevel];
        switch (levelConfig.RewardType)
        {
            case LevelReward.XpBenefit:
                rewardIcon.sprite = xpBenefitArt.GetAsset();
                rewardDesc.text = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkXP + "%");
                rewardBox.sizeDelta = new Vector2(REWARD_BOX_WIDTH_SMALL, REWARD_BOX_HEIGHT);
                toPos = xpBenefitPerk.anchoredPosition;
                toScale = 1.3f;
                tS = xpBenefitPerkText;
                // The earlier value is the total minus this level's gain. For example,
                // XPBenefitPercent 15 with PerkXP 5 gives 10, which then counts up to 15.
                curScore = LevelProgressionManager.ManagerData.XPBenefitPercent - LevelProgressionManager.RuntimeData.PerkXP;
                finalScore = LevelProgressionManager.ManagerData.XPBenefitPercent;
                xpBenefitPerkText.text = curScore + "%";
                break;
            case LevelReward.ExtraMoveOnLbBoost:
                rewardIcon.sprite = lbBoosterArt.GetAsset();
                rewardDesc.text = levelConfig.RewardDesc.Replace("%moves%", LevelProgressionManager.RuntimeData.PerkBoost.ToString());
                rewardBox.sizeDelta = new Vector2(REWARD_BOX_WIDTH_LONG, REWARD_BOX_HEIGHT);
                toPos = boosterPerk.anchoredPosition;
                toScale = 1.2f;
                tS = boosterPerkText;
                curScore = LevelProgressionManager.ManagerData.BoosterExtraMoves - LevelProgressionManager.RuntimeData.PerkBoost;
                finalScore = LevelProgressionManager.ManagerData.BoosterExtraMoves;
                boosterPerkText.text = curScore + "" ;
                break;
            case LevelReward.FreePowerupPerk1:
                rewardIcon.sprite = powerupPerkArt.GetAsset();
                // The first powerup perk reward reads entry 0 of PerkPu and the second reads entry
                // 1. The tile rack rewards index their list the same way.
                rewardDesc.text = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPu[0] + "%");
                rewardBox.sizeDelta = new Vector2(REWARD_BOX_WIDTH_LONG, REWARD_BOX_HEIGHT);
                toPos = powerupPerk.anchoredPosition;
                toScale = 1.1f;
                tS = powerupPerkText;
                curScore = LevelProgressionManager.ManagerData.FreePowerupPerkPercent - LevelProgressionManager.RuntimeData.PerkPu[0];
                finalScore = LevelProgressionManager.ManagerData.FreePowerupPerkPercent;
                powerupPerkText.text = curScore + "%";
                break;
            case LevelReward.FreePowerupPerk2:
                rewardIcon.sprite = powerupPerkArt.GetAsset();
                rewardDesc.text = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPu[1] + "%");
                rewardBox.sizeDelta = new Vector2(REWARD_BOX_WIDTH_LONG, REWARD_BOX_HEIGHT);
                toPos = powerupPerk.anchoredPosition;
                toScale = 1.1f;
                tS = powerupPerkText;
                curScore = LevelProgressionManager.ManagerData.FreePowerupPerkPercent - LevelProgressionManager.RuntimeData.PerkPu[1];
                finalScore = LevelProgressionManager.ManagerData.FreePowerupPerkPercent;
                powerupPerkText.text = curScore + "%";
                break;
            case LevelReward.PremiumTileRackPerk1:
                rewardIcon.sprite = tileRackPerkArt.GetAsset();
                rewardDesc.text = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[0] + "%");
                rewardBox.sizeDelta = new Vector2(REWARD_BOX_WIDTH_LONG, REWARD_BOX_HEIGHT);
                toPos = tileRackPerk.anchoredPosition;
                toScale = 1.5f;
                tS = tileRackPerkText;
                curScore = LevelProgressionManager.ManagerData.FreePremiumTileRackPerkPercent - LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[0];
                finalScore = LevelProgressionManager.ManagerData.FreePremiumTileRackPerkPercent;
                tileRackPerkText.text = curScore + "%";
                break;
            case LevelReward.PremiumTileRackPerk2:
                rewardIcon.sprite = tileRackPerkArt.GetAsset();
                rewardDesc.text = levelConfig.RewardDesc.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[1] + "%");
                rewardBox.sizeDelta = new Vector2(REWARD_BOX_WIDTH_LONG, REWARD_BOX_HEIGHT);
                toPos = tileRackPerk.anchoredPosition;
                toScale = 1.5f;
                tS = tileRackPerkText;
                curScore = LevelProgressionManager.ManagerData.FreePremiumTileRackPerkPercent - LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[1];
                finalScore = LevelProgressionManager.ManagerData.FreePremiumTileRackPerkPercent;
                tileRackPerkText.text = curScore + "%";
                break;
        }
        
        // The view event is sent for every level, whether or not a reward case matched.
        Track.TrackCounter(TrackingCategory.Dialog, "", "", "perks_unlocked",
            TrackingTag.View, "", TrackingMetadata.SystemTriggered, "", "");
        if (curScore != -1)
        {
            StartCoroutine(PlayCounterAnim(tS, curScore, finalScore));
        }

        // This runs even when no case matched, in which case the copies fly to the default toPos
        // and scale.
        StartCoroutine(PlayRewardGrantAnimation());
    }

    /// <summary>
    /// Spawns five copies of the reward icon 0.15 s apart. Each starts at the icon and is moved
    /// under the popup, keeping its world position. It then scales to toScale and moves to toPos
    /// over 0.7 s, and is destroyed when the move ends. The coroutine waits 1.5 s after the last
    /// spawn before going on.
    /// </summary>
    private IEnumerator PlayRewardGrantAnimation()
    {
        rewardClone.sprite = rewardIcon.sprite;
        for (int p=0; p<5; p++)
        {
            var go = Instantiate(rewardClone.gameObject
                ,rewardIcon.transform);
            go.transform.SetParent(transform);
            go.SetActive(true);
            go.transform.DOScale(toScale, 0.7f);
            go.GetComponent<RectTransform>().DOAnchorPos(toPos, 0.7f).OnComplete(()=>
            {
                Destroy(go);
            });

            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(1.5f);
        
        // Only level 10 waits for a button press, by fading the button panel in. Every other level
        // hides the popup automatically.
        if (LevelProgressionManager.CurrentLevel == 10)
        {
            buttonPanel.DOFade(1, 0.5f);
        }
        else
        {
            CheckHide();
        }
    }
    
    /// <summary>
    /// Counts up over 0.75 s and cuts each frame's value to an int. For example, 10 to 15 shows 10,
    /// 11, ... 14. Progress stays below 1 inside the loop, so the final value is written after it.
    /// Booster counts are moves and get no '%'.
    /// </summary>
    private IEnumerator PlayCounterAnim(WELRERENText counterText, int curScore, int finalScore)
    {
        var start = curScore;
        for(float duration = 0.75f, timer = 0f; timer < duration; timer += Time.deltaTime)
        {
            var progress = timer / duration;
            counterText.text = ((int)Mathf.Lerp(start, finalScore, progress)).ToString();
            if (levelConfig.RewardType != LevelReward.ExtraMoveOnLbBoost)
            {
                counterText.text += '%';
            }
            yield return null;
        }
        counterText.text = finalScore.ToString();
        if (levelConfig.RewardType != LevelReward.ExtraMoveOnLbBoost)
        {
            counterText.text += '%';
        }
    }

    public void ContinueClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter(TrackingCategory.Dialog, "",
            "", "perks_unlocked", TrackingTag.Continue, "",
            TrackingMetadata.SystemTriggered, "", "");
        CheckHide();
    }

    /// <summary>
    /// Opens the profile screen but leaves this popup open.
    /// </summary>
    public void LearnMoreClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter(TrackingCategory.Dialog, "",
            "", "perks_unlocked", TrackingTag.LearnMore, "",
            TrackingMetadata.SystemTriggered, "", "");
        UIController.instance.ShowProfileScreen(GameController.currentGame);
    }

    /// <summary>
    /// Left empty, so the device back button does nothing.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }
}
