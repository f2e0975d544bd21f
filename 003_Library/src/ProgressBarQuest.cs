/*
 * Drives a weekly quest progress strip: Init sets the fill bar from progress over target, marks
 * each level indicator completed, in progress or locked, and places a marker object beside the
 * current level, while the reroll button's look and clickability follow the alternate quest state.
 * LevelCompleteAnimationSequence chains DOTween tweens and animation clips: it fills the bar,
 * plays the complete clip on the finished level, optionally moves and bounces a parent's pointer,
 * plays the unlock clip on the next level, then returns the bar to the fill saved by Init.
 * Raycasts on the reroll button's image are off for the length of that chain.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/*
 * Alternate quest is called Re-Roll in terms of UI
 */
public class ProgressBarQuest : MonoBehaviour
{
    /// <summary>
    /// Indicators ordered by sub quest index; Init only touches them when their count equals the
    /// current quest's sub quest count, and marker placement handles indexes 0 to 2.
    /// </summary>
    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public GameObject[] questLevels;

    /// <summary>
    /// Holds the ratio of progress to target; the animation sequence drives it to 1, then to 0,
    /// then back to backUpFillAmount.
    /// </summary>
    public Image fillBar;

    public GameObject rerollButton;

    /// <summary>
    /// Marker shown beside the in-progress level and hidden once the whole weekly quest is
    /// completed; its anchor, pivot and x position are set per index.
    /// </summary>
    public GameObject curSubQuestProgressObj;
    public GameObject mysteryBox;

    [SerializeField]
    private AnimationClip levelCompleteAnimation;

    [SerializeField]
    private AnimationClip unlockAnimation;

    [SerializeField]
    private CanvasGroup reRollButtonCanvasGroup;

    [SerializeField]
    private GameObject reRollButton;

    /// <summary>
    /// Even when a reroll is allowed, rerollButton is only shown if this is set.
    /// </summary>
    [SerializeField]
    private bool enableReRollButton;

    /// <summary>
    /// Set by SetSubQuestObjState from Game.IsAlternateQuestInUse; RerollButtonClicked refuses to
    /// open the popup while it is false.
    /// </summary>
    private bool canUseReRoll = false;

    private readonly Color32 REROLL_DISABLED_COLOR = new Color32(208, 201, 214, 255);
    private readonly Color32 REROLL_ENABLED_GRADIENT_TOP_COLOR = new Color32(51, 229, 000, 255);
    private readonly Color32 REROLL_ENABLED_GRADIENT_BOTTOM_COLOR = new Color32(23, 198, 000, 255);

    private RectTransformTool.AnchorPreset anchorPreset;
    private RectTransformTool.PivotPreset pivotPreset;
    private GameObject rerollPopup;
    /// <summary>
    /// The ratio assigned in Init, taken from the assignment itself rather than read back from the
    /// Image.
    /// </summary>
    private float backUpFillAmount = 0;

    [Space]
    [Header("PREFAB REFRENCES")]
    public GameObject rerollPopupPrefab;

    /// <summary>
    /// Must run before LevelCompleteAnimationSequence, which restores the fill saved here. Example:
    /// currProgress 3 and target 4 give 0.75; with currId 1 and three levels, level 0 is completed,
    /// level 1 is in progress with the marker beside it, and level 2 is locked.
    /// </summary>
    public void Init(float currProgress, float target)
    {
        CheckAndShowMysteryBox();
        backUpFillAmount = fillBar.fillAmount = (currProgress / target);

        int currId = Game.CurrentQuestSubId;
        int questCount = WeeklyQuests.CurrentQuest.Quests.Count;

        ProgressBarQuestLevel questLevel;
        int questState = -1;
        bool isWeeklyQuestsCompleted = false;

        // When the whole weekly quest is done, InitSubQuestProgressObj only hides the marker and
        // the reroll setup is skipped.
        if (WeeklyQuests.CurrentQuest.QuestCompleted)
        {
            isWeeklyQuestsCompleted = true;
            InitSubQuestProgressObj(Game.CurrentQuestSubId);
        }
        else
        {
            RerollButtonSetup();
        }
        // If the indicator count differs from the sub quest count the body never runs and every
        // indicator keeps its prior state.
        for (int i = 0; i < questLevels.Length && questLevels.Length == questCount; i++)
        {
            questLevel = questLevels[i].GetComponent<ProgressBarQuestLevel>();
            if (isWeeklyQuestsCompleted)
            {
                questState = ProgressBarQuestLevel.LEVEL_COMPLETED;
            }
            else
            {
                if (i < currId)
                {
                    questState = ProgressBarQuestLevel.LEVEL_COMPLETED;
                }
                else if (i == currId)
                {
                    questState = ProgressBarQuestLevel.LEVEL_IN_PROGRESS;
                    InitSubQuestProgressObj(i);
                }
                else if (i > currId)
                {
                    questState = ProgressBarQuestLevel.LEVEL_LOCKED;
                }
            }
            // One of the branches above always sets questState, so -1 never reaches Init.
            questLevel.Init(questState);
        }
    }

    /// <summary>
    /// Reroll is unavailable when the current sub quest's alternate is already in use, when the
    /// quest Id is 0, or when no alternate exists; then the group shows non-interactable and
    /// rerollButton is hidden. Otherwise the group is hidden, and the button is shown only if
    /// enableReRollButton is set; with the flag off, the button's active state is left as it was.
    /// </summary>
    public void RerollButtonSetup()
    {
        if ((WeeklyQuests.CurrentQuest.IsAlternateQuestAlreadyInUse(Game.CurrentQuestSubId) || WeeklyQuests.CurrentQuest.Id == 0) || !WeeklyQuests.CurrentQuest.isAlternateQuestAvailable(Game.CurrentQuestSubId))
        {
            reRollButtonCanvasGroup.interactable = false;
            reRollButtonCanvasGroup.gameObject.SetActive(true);
            rerollButton.gameObject.SetActive(false);
        }
        else
        {
            reRollButtonCanvasGroup.interactable = true;
            reRollButtonCanvasGroup.gameObject.SetActive(false);
            if (enableReRollButton)
            {
                rerollButton.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Hidden only for quest Id 0, the same Id that makes reroll unavailable.
    /// </summary>
    private void CheckAndShowMysteryBox()
    {
        if (WeeklyQuests.CurrentQuest.Id == 0)
        {
            mysteryBox.SetActive(false);
        }
        else
        {
            mysteryBox.SetActive(true);
        }

    }
    private void InitSubQuestProgressObj(int index)
    {
        if (WeeklyQuests.CurrentQuest.QuestCompleted)
        {
            curSubQuestProgressObj.SetActive(false);
        }
        else
        {
            curSubQuestProgressObj.SetActive(true);
            SetAnchorAndPivotPresets(index);
            SetSubQuestObjPosition(index);
            SetSubQuestObjState();
        }
    }

    /// <summary>
    /// Indexes 0, 1 and 2 anchor and pivot the marker at middle left, center and right. Any other
    /// index logs an error and reapplies the presets kept from the previous call.
    /// </summary>
    private void SetAnchorAndPivotPresets(int index)
    {
        switch (index)
        {
            case 0:
                anchorPreset = RectTransformTool.AnchorPreset.MiddleLeft;
                pivotPreset = RectTransformTool.PivotPreset.MiddleLeft;
                break;

            case 1:
                anchorPreset = RectTransformTool.AnchorPreset.MiddleCenter;
                pivotPreset = RectTransformTool.PivotPreset.MiddleCenter;
                break;

            case 2:
                anchorPreset = RectTransformTool.AnchorPreset.MiddleRight;
                pivotPreset = RectTransformTool.PivotPreset.MiddleRight;
                break;

            default:
                Logger.LogError("Wrong index passed");
                break;
        }

        RectTransformTool.SetAnchorPreset(curSubQuestProgressObj.GetComponent<RectTransform>(), anchorPreset);
        RectTransformTool.SetPivotPreset(curSubQuestProgressObj.GetComponent<RectTransform>(), pivotPreset);
    }

    private void SetSubQuestObjPosition(int index)
    {
        // x is -40 plus 40 per index: 0 gives -40, 1 gives 0, 2 gives 40, measured from the anchor
        // set in SetAnchorAndPivotPresets. y copies the level indicator's anchored y, and an index
        // outside questLevels throws.
        float startXPos = -40;
        float gap = 40;

        Vector3 levelIndicatorPos = questLevels[index].GetComponent<RectTransform>().anchoredPosition;
        levelIndicatorPos = new Vector3(startXPos + (index * gap), levelIndicatorPos.y);

        curSubQuestProgressObj.GetComponent<RectTransform>().anchoredPosition = levelIndicatorPos;
    }

    /// <summary>
    /// Reads the global Game.IsAlternateQuestInUse, not the per sub quest check in
    /// RerollButtonSetup. When it is in use the button is grey with no gradient; otherwise it has a
    /// white base tinted by a green top-to-bottom gradient.
    /// </summary>
    private void SetSubQuestObjState()
    {
        if (Game.IsAlternateQuestInUse)
        {
            Logger.Log("Re roll has already been used..");
            rerollButton.GetComponent<Image>().color = REROLL_DISABLED_COLOR;
            rerollButton.GetComponent<Coffee.UIExtensions.UIGradient>().enabled = false;
            canUseReRoll = false;
        }
        else
        {
            rerollButton.GetComponent<Image>().color = Constants.COLOR_TEXT_WHITE;
            rerollButton.GetComponent<Coffee.UIExtensions.UIGradient>().enabled = true;
            rerollButton.GetComponent<Coffee.UIExtensions.UIGradient>().color1 = REROLL_ENABLED_GRADIENT_TOP_COLOR;
            rerollButton.GetComponent<Coffee.UIExtensions.UIGradient>().color2 = REROLL_ENABLED_GRADIENT_BOTTOM_COLOR;
            canUseReRoll = true;
        }
    }

    /// <summary>
    /// Checks run in order: tap sound, then internet (notification and stop if offline), then
    /// canUseReRoll (error toaster and stop). Only after both pass does the popup open, a counter
    /// get tracked under wq_ plus the current sub quest id, and any open quest description popup
    /// close.
    /// </summary>
    public void RerollButtonClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        if (!canUseReRoll)
        {
            UIController.instance.ShowToaster("You can reroll only once", Toaster.Type.ERROR);
            return;
        }

        ShowRerollPopup();

        string t_key = "wq_" + Game.CurrentQuestSubId.ToString();
        Track.TrackCounter("dialog", "", "", "wq", "reroll", t_key, "", "", "");

        if (QuestDescription.instance != null)
        {
            QuestDescription.instance.CloseQuestDescPopup();
        }
    }

    private void ShowRerollPopup()
    {
        PSScreenManager.ShowPopupImmediate<RerollPopup>();
    }

    /// <summary>
    /// With CurrentQuestSubId 1 and offset 0, currSubId is 1 and prevSubId 0, so level 0 plays its
    /// complete clip and level 1 its unlock clip; currSubId 0 gives prevSubId 0 too. The parent's
    /// interactables are switched back on only at the end of the pointer branch.
    /// </summary>
    public void LevelCompleteAnimationSequence(int animationLevelOffset = 0, QuestDescription parentForAnimation = null, Action callBack = null)
    {
        rerollButton.GetComponent<Image>().raycastTarget = false;

        if (parentForAnimation != null)
        {
            parentForAnimation.ToggleInteractables(false);
        }

        int currSubId = Game.CurrentQuestSubId + animationLevelOffset;
        int prevSubId = (currSubId == 0 ? 0 : (currSubId - 1));
        RectTransform mainPointRectTransform = null;

        if (parentForAnimation != null)
        {
            mainPointRectTransform = parentForAnimation.mainPointer.GetComponent<RectTransform>();
            // The pointer starts top-left anchored at the level being completed.
            parentForAnimation.SetMainPointerAnchor(prevSubId, RectTransformTool.AnchorPreset.TopLeft);
            mainPointRectTransform.anchoredPosition = parentForAnimation.GetAnchorPositionForTaskId(prevSubId);
        }

        //prevSubId -> current level's index
        //currSubId -> level to fly to and complete
        InitSubQuestProgressObj(prevSubId);
        // The bar fills to 1 over 0.3 s before any clip plays.
        fillBar.DOFillAmount(1, 0.3f).OnComplete(
        () =>
        {
            // If prevSubId is outside questLevels, nothing plays and this callback is never
            // invoked, so the rest of the chain does not run.
            DoLevelCompleteAnimationExternal(prevSubId, () =>
            {
                // The pointer move and bounce run only with a parent. Without one the sequence goes
                // straight to the unlock clip, then restores the group, the fill and input.
                if (parentForAnimation != null && mainPointRectTransform != null)
                {
                    RectTransformTool.AnchorPreset anchorPreset = parentForAnimation.MainPointerAnchorBySubTaskId(currSubId);
                    parentForAnimation.SetMainPointerAnchor(currSubId, anchorPreset, true);
                    mainPointRectTransform.anchoredPosition = parentForAnimation.GetAnchorPositionForTaskId(currSubId);

                    // The target's localPosition is read under the destination anchor. The pointer
                    // is then put back at the previous level's anchor, so the tween moves it in
                    // local space from the old spot to the new one.
                    Vector3 backUpMainPtrPosition = mainPointRectTransform.localPosition;

                    parentForAnimation.SetMainPointerAnchor(prevSubId, RectTransformTool.AnchorPreset.TopLeft, false);
                    mainPointRectTransform.anchoredPosition = parentForAnimation.GetAnchorPositionForTaskId(prevSubId);

                    mainPointRectTransform.DOLocalMove(backUpMainPtrPosition, 0.5f, false).OnComplete(
                    delegate
                    {
                        float backUpYScale = mainPointRectTransform.localScale.y;
                        // The y scale doubles with an out bounce, then returns to the saved value
                        // with an in bounce, 0.25 s each.
                        mainPointRectTransform.DOScaleY(backUpYScale * 2, 0.25f).SetEase(Ease.OutBounce).OnComplete(
                        delegate
                        {
                            mainPointRectTransform.DOScaleY(backUpYScale, 0.25f).SetEase(Ease.InBounce).OnComplete(
                            delegate
                            {
                                DoUnlockAnimationExternal(currSubId, () =>
                                {
                                    // Scale is saved before being set to zero so the pop-in grows
                                    // the group back to its own size.
                                    Vector3 scale = reRollButtonCanvasGroup.transform.localScale;
                                    InitSubQuestProgressObj(currSubId);
                                    reRollButtonCanvasGroup.gameObject.transform.localScale = Vector3.zero;
                                    reRollButtonCanvasGroup.alpha = 1;
                                    // The bar empties for the newly unlocked level, then tweens to
                                    // backUpFillAmount after the group pops in.
                                    fillBar.fillAmount = 0;

                                    AnimationManager.Style.AnimateScale(reRollButtonCanvasGroup.gameObject.transform, scale, 0.5f).SetEase(Ease.OutBounce).OnComplete
                                    (
                                        delegate
                                        {
                                            fillBar.DOFillAmount(backUpFillAmount, 0.25f).OnComplete
                                            (
                                                delegate
                                                {
                                                    // callBack runs before raycasts are restored.
                                                    callBack?.Invoke();
                                                    rerollButton.GetComponent<Image>().raycastTarget = true;
                                                    if (parentForAnimation != null)
                                                    {
                                                        parentForAnimation.ToggleInteractables(true);
                                                    }
                                                }
                                            );
                                        }
                                    );
                                });
                            });
                        });
                    });
                }
                else
                {
                    DoUnlockAnimationExternal(currSubId, () =>
                    {
                        InitSubQuestProgressObj(currSubId);
                        reRollButtonCanvasGroup.alpha = 1;
                        fillBar.fillAmount = backUpFillAmount;
                        callBack?.Invoke();
                        rerollButton.GetComponent<Image>().raycastTarget = true;
                    });
                }
            });

            // Starts together with the complete clip, not after it ends; both unlock callbacks set
            // alpha back to 1.
            AnimationManager.Style.AnimateAlpha(null, reRollButtonCanvasGroup, null, 0, 0.5f).OnComplete(() => { });
        });
    }

    public void DoLevelCompleteAnimationExternal(int levelIndex, Action callBack = null)
    {
        DoLevelCompleteAnimation(GetLevelGameObject(levelIndex), callBack);
    }

    /// <summary>
    /// A null level plays nothing and never calls callBack.
    /// </summary>
    private void DoLevelCompleteAnimation(GameObject level, Action callBack = null)
    {
        if (level != null)
        {
            AnimationManager.Style.PlayAnimationClipOnGoAndDestroy(levelCompleteAnimation, level, this.gameObject, callBack);
        }
    }

    public void DoUnlockAnimationExternal(int levelIndex, Action callBack = null)
    {
        DoUnlockAnimation(GetLevelGameObject(levelIndex), callBack);
    }

    /// <summary>
    /// A null level plays nothing and never calls callBack.
    /// </summary>
    private void DoUnlockAnimation(GameObject level, Action callBack = null)
    {
        if (level != null)
        {
            AnimationManager.Style.PlayAnimationClipOnGoAndDestroy(unlockAnimation, level, this.gameObject, callBack);
        }
    }

    /// <summary>
    /// Returns null for any index below 0 or at or past questLevels.Length, which the animation
    /// methods treat as nothing to play.
    /// </summary>
    private GameObject GetLevelGameObject(int levelIndex)
    {
        GameObject level = null;
        if (questLevels.Length > levelIndex && levelIndex >= 0)
        {
            level = questLevels[levelIndex];
        }

        return level;
    }
}
