/*
 * Renders one panel of the level progression map relative to the player's current level. Reached
 * levels, the next target level and further locked levels each get their own marker, number badge,
 * gradient and progress fill. Init applies that styling through SetPanel and looks up the level's
 * reward, then sets the description through SetString. It picks the reward art from rewardIcons:
 * either a plain icon or a mystery box with an open or closed cover. Several arrays are read by
 * fixed index, so their inspector order matters.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using DG.Tweening;
using System;
using ZallaVan;

public class LevelPanel : MonoBehaviour
{
    #region Unserilized_Variables
    /// <summary>
    /// Index 0 is the lock marker for unreached levels and index 1 the marker for reached ones.
    /// </summary>
    [SerializeField] private GameObject[] levelStatus;
    [SerializeField] private WELRERENText levelInfo;
    [SerializeField] private WELRERENImage levelIcon;
    [SerializeField] private WELRERENImage mysteryBoxIcon;
    [SerializeField] private WELRERENImage mysteryBoxCoverOpenIcon;
    [SerializeField] private WELRERENImage mysteryBoxCoverCloseIcon;
    [SerializeField] private WELRERENImage panelBg;
    [SerializeField] private Slider progressBarUp;
    /// <summary>
    /// Matched by Reward in Init; the entry at index 2 also supplies the events mystery-box art
    /// when mini games are off, so it needs two Unlocked sprites.
    /// </summary>
    [SerializeField] private RewardIcons[]       rewardIcons;
    /// <summary>
    /// Three badges by position: 0 for levels beyond the next, 1 for the next target and 2 for
    /// reached levels.
    /// </summary>
    [SerializeField] private LevelIconStatus[]   levelIconStatus;
    [SerializeField] private GameObject          lpRibbon;
    /// <summary>
    /// Coloured lock sprite used only on the next target panel.
    /// </summary>
    [SerializeField] private AssetBundleReference<Sprite> lockedIconColored;
    #endregion
    /// <summary>
    /// Locked is for levels beyond the next one; Unlocked[0] is the icon or box and Unlocked[1] the
    /// box cover for mystery-box rewards.
    /// </summary>
    [Serializable]
    public struct RewardIcons
    {
        public LevelReward Reward;
        public Sprite Locked;
        public Sprite[] Unlocked;
    }

    [Serializable]
    public struct LevelIconStatus
    {
        public GameObject levelIconStat;
        public WELRERENText levelNumber;
    }

    #region Colors
    /// <summary>
    /// Alpha 128 of 255 draws far-locked reward icons at about half opacity; the panel gradients
    /// use 191 for locked and reached panels and 255 for the target.
    /// </summary>
    private static Color32 lockedIcon = new Color32(198, 203, 255, 128);
    private static Color32 lockedPanelsGradient1 = new Color32(57, 88, 255, 191);
    private static Color32 lockedPanelsGradient2 = new Color32(42, 59, 193, 191);
    private static Color32 nextTargetPanelGradient1 = new Color32(56, 65, 215, 255);
    private static Color32 nextTargetPanelGradient2 = new Color32(36, 44, 193, 255);
    private static Color32 unlockedPanelsGradient1 = new Color32(129, 252, 255, 190);
    private static Color32 unlockedPanelsGradient2 = new Color32(75, 189, 221, 190);
    #endregion Colors

    /// <summary>
    /// Reward of the level passed to the last Init call.
    /// </summary>
    private LevelReward levelReward;

    private GameObject ribbon;

    public void Init(int level, string levelInfoText)
    {
        int currentLevel = LevelProgressionManager.CurrentLevel;
        SetPanel(level);
        // Indexed by level number; a level absent from the map data throws here.
        levelReward = LevelProgressionConstants.ProgressionMapData[level].RewardType;
        SetString(levelReward, levelInfoText);

        // Only the first entry with a matching Reward is used; with no match the icon objects keep
        // their previous state.
        for (int i = 0; i < rewardIcons.Length; i++)
        {
            // E.g. at current level 4, levels 6 and up take the locked branch, level 5 is the next
            // target and levels up to 4 count as reached.
            if(levelReward == rewardIcons[i].Reward)
            {
                // Locked Icons for level > CurrentLevel+1
                if (currentLevel + 1 < level)
                {
                    mysteryBoxIcon.gameObject.SetActive(false);
                    levelIcon.gameObject.SetActive(true);
                    // icons for locked events
                    if (levelReward == LevelReward.UnlockEvents && Experiments.MiniGames == 0)
                    {
                        // Locked events without mini games borrow the mystery-box entry's locked
                        // sprite.
                        levelIcon.sprite = rewardIcons[2].Locked;
                    }
                    else
                    {
                        levelIcon.sprite = rewardIcons[i].Locked;
                    }
                    levelIcon.GetComponent<WELRERENImage>().color = lockedIcon;
                }
                // Mystery Box Close for CurrentlLevel+1
                else if(Experiments.MiniGames == 0 && levelReward == LevelReward.UnlockEvents)
                {
                    mysteryBoxIcon.gameObject.SetActive(true);
                    levelIcon.gameObject.SetActive(false);
                    mysteryBoxIcon.sprite = rewardIcons[2].Unlocked[0]; // Position 0 is Box Reward, Position 1 is Mystery Box
                    // Closed cover for the next target level, open cover for levels already
                    // reached.
                    if (currentLevel + 1 == level)
                    {
                        mysteryBoxCoverCloseIcon.gameObject.SetActive(true);
                        mysteryBoxCoverOpenIcon.gameObject.SetActive(false);
                        mysteryBoxCoverCloseIcon.sprite = rewardIcons[2].Unlocked[1];
                    }
                    else
                    {
                        mysteryBoxCoverCloseIcon.gameObject.SetActive(false);
                        mysteryBoxCoverOpenIcon.gameObject.SetActive(true);
                        mysteryBoxCoverOpenIcon.sprite = rewardIcons[2].Unlocked[1];
                    }
                }
                // Unlocked Icons for level <= CurrentLevel+1
                else if (levelReward != LevelReward.GoldMB && levelReward != LevelReward.BronzeMB && levelReward != LevelReward.SilverMB)
                {
                    mysteryBoxIcon.gameObject.SetActive(false);
                    levelIcon.gameObject.SetActive(true);
                    levelIcon.sprite = rewardIcons[i].Unlocked[0];
                    levelIcon.GetComponent<WELRERENImage>().color = Color.white; // fix pink problem for Unlockable & Unlocked area lpRibbon by seting color to white 
                }
                // Mystery Box Open for Difference of Level
                else
                {
                    // Bronze, silver and gold mystery-box rewards up to the next level, using the
                    // same cover rule as the events box above.
                    mysteryBoxIcon.gameObject.SetActive(true);
                    levelIcon.gameObject.SetActive(false);
                    mysteryBoxIcon.sprite = rewardIcons[i].Unlocked[0];
                    if (currentLevel+1 == level)
                    {
                        mysteryBoxCoverCloseIcon.gameObject.SetActive(true);
                        mysteryBoxCoverOpenIcon.gameObject.SetActive(false);
                        mysteryBoxCoverCloseIcon.sprite = rewardIcons[i].Unlocked[1];
                    }
                    else
                    {
                        mysteryBoxCoverCloseIcon.gameObject.SetActive(false);
                        mysteryBoxCoverOpenIcon.gameObject.SetActive(true);
                        mysteryBoxCoverOpenIcon.sprite = rewardIcons[i].Unlocked[1];
                    }
                }
                break;
           }
        }
    }

    public void SetPanel(int panelLevel)
    {
        int currentUserLevel = LevelProgressionManager.CurrentLevel;

        // As User is at level greater than the i.e. grey sideed panel.
        if (currentUserLevel >= panelLevel)
        {
            // On the player's own level the bar shows current progress over the next target; the
            // Slider clamps the value into its range.
            if (currentUserLevel == panelLevel)
            {
                progressBarUp.value = LevelProgressionManager.CurrentLevelProgress / LevelProgressionManager.NextLevelTarget;
            }
            else
            {
                progressBarUp.value = 1;
            }

            levelStatus[0].SetActive(false);
            levelStatus[1].SetActive(true);

            // Disable all leveliconstatus and enable the third one
            levelIconStatus[0].levelIconStat.SetActive(false);
            levelIconStatus[1].levelIconStat.SetActive(false);
            levelIconStatus[2].levelIconStat.SetActive(true);
            levelIconStatus[2].levelNumber.text = panelLevel.ToString();

            WELRERENGradient panelGradiant = panelBg.GetComponent<WELRERENGradient>();
            panelGradiant.color1 = unlockedPanelsGradient1;
            panelGradiant.color2 = unlockedPanelsGradient2;
            // Returns so the unreached styling below is not applied to reached panels.
            return;
        }

        // As User is at level lower than panelLevel i.e. blue sided panel.

        progressBarUp.value = 0;

        // Blue sided lock icon
        levelStatus[0].SetActive(true);
        levelStatus[1].SetActive(false);

        // Case for Target Panel
        if (currentUserLevel + 1 == panelLevel)
        {
            levelIconStatus[0].levelIconStat.SetActive(false);
            levelIconStatus[1].levelIconStat.SetActive(true);
            levelIconStatus[2].levelIconStat.SetActive(false);

            levelIconStatus[1].levelNumber.text = panelLevel.ToString();
            WELRERENGradient panelGradiant = panelBg.GetComponent<WELRERENGradient>();
            panelGradiant.color1 = nextTargetPanelGradient1;
            panelGradiant.color2 = nextTargetPanelGradient2;
            // The ribbon and the fully opaque coloured lock marker mark the next target panel.
            lpRibbon.SetActive(true);
            levelStatus[0].GetComponent<WELRERENImage>().sprite = lockedIconColored.GetAsset();
            levelStatus[0].GetComponent<Image>().color = new Color32(255, 255, 255, 255);
        }
        else
        {
            // Levels two or more beyond the current one get the plain locked badge and gradient.
            levelIconStatus[0].levelIconStat.SetActive(true);

            levelIconStatus[0].levelNumber.text = panelLevel.ToString();
            levelIconStatus[1].levelIconStat.SetActive(false);
            levelIconStatus[2].levelIconStat.SetActive(false);
            WELRERENGradient panelGradiant = panelBg.GetComponent<WELRERENGradient>();
            panelGradiant.color1 = lockedPanelsGradient1;
            panelGradiant.color2 = lockedPanelsGradient2;
        }
    }

    public void SetString(LevelReward reward, string text)
    {
        switch (reward)
        {
            // These rewards show the supplied text unchanged.
            case LevelReward.Coins:
            case LevelReward.Alliance:
            case LevelReward.BronzeMB:
            case LevelReward.SilverMB:
            case LevelReward.GoldMB:
            case LevelReward.UnlockQC:
            case LevelReward.UnlockSoloSeries:
            case LevelReward.UnlockClassicLB:
                levelInfo.text = text;
                break;
            case LevelReward.UnlockEvents:
                // With events disabled, the reward is presented as a mystery box.
                if (EventsDataManager.IsEventsEnabled)
                {
                    levelInfo.text = text;
                }
                else
                {
                    levelInfo.text = "Mystery Box";
                }
                break;
            case LevelReward.XpBenefit:
                // Perk texts fill their placeholder with the runtime value and drop newlines; e.g.
                // "%X% more XP" with PerkXP 10 becomes "10% more XP".
                levelInfo.text = text.Replace("%X%", LevelProgressionManager.RuntimeData.PerkXP + "%").Replace("\n","");
                break;
            case LevelReward.ExtraMoveOnLbBoost:
                // The boost perk uses a %moves% placeholder and adds no percent sign.
                levelInfo.text = text.Replace("%moves%", LevelProgressionManager.RuntimeData.PerkBoost.ToString()).Replace("\n", "");
                break;
            case LevelReward.FreePowerupPerk1:
                // Perk 1 and perk 2, for powerups and tile racks alike, read index 0 and 1 of
                // their runtime lists.
                levelInfo.text = text.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPu[0] + "%").Replace("\n", "");
                break;
            case LevelReward.FreePowerupPerk2:
                levelInfo.text = text.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPu[1] + "%").Replace("\n", "");
                break;
            case LevelReward.PremiumTileRackPerk1:
                levelInfo.text = text.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[0] + "%").Replace("\n", "");
                break;
            case LevelReward.PremiumTileRackPerk2:
                levelInfo.text = text.Replace("%X%", LevelProgressionManager.RuntimeData.PerkPremiumTileRackList[1] + "%").Replace("\n", "");
                break;
            // Any other reward leaves the label's existing text in place.
            default:
                break;
        }
    }
}
