/*
 * Popup for a daily quest that has just been finished. It fills the quest's progress bar, grants
 * the reward and plays a coin burst before switching the row to its completed look. Initialize
 * takes the DailyQuest from parameters[0] and lays the row out with progress as it was before the
 * latest move. It then chains the steps through a callback and coroutines: a 0.1 s wait, a 1 s
 * fill tween, then the claim, a sound and the coin animation.
 */
using System;
using DG.Tweening;
using WellaLor;
using WELREREN;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class DailyQuestAutoClaimPopup : PopupScreen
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
    private WELRERENImage progressTicket;
    [SerializeField]
    private WELRERENText progressTicketText;
    [SerializeField]
    private RectTransform progressBar;
    [SerializeField]
    private GameObject claimButton;
    [SerializeField]
    private GameObject coinReward;
    [SerializeField]
    private Transform coinRewardCoinPos;
    [SerializeField]
    private WELRERENText coinRewardValue;
    [SerializeField]
    private WELRERENText description;
    [SerializeField]
    private GameObject wotdPanel;
    [SerializeField]
    private CoinsCounterObj _coinsCounterObj;
    [SerializeField]
    private WELRERENText coinCounterText;
    [SerializeField]
    private GameObject crossButton;
    [SerializeField]
    private GameObject claimIcon;

    [Space]
    [Header("COLORS REFERENCES")]
    [SerializeField]
    private Color COMPLETED_SHADOW_COLOR;
    
    private const string QUEST_COMPLETE_ASSET_NAME = "QuestComplete";
    private const string QUEST_RUNNING_ASSET_NAME = "QuestRunning";
    
    /// <summary>
    /// Set in Initialize and read by the delayed bar setup, the claim and the tracking calls.
    /// </summary>
    private DailyQuest _questObject;
    /// <summary>
    /// SetupProgressBar replaces this with the shadow width minus padding. The fill tween also
    /// starts after 0.1 s and reads whatever value is set at that point.
    /// </summary>
    private float panelWidth = 1020;
    /// <summary>
    /// Number of '_' characters in previousWotdProgress, e.g. "ab__c" gives 2, subtracted to show
    /// WOTD progress before the latest move.
    /// </summary>
    private int lastWotdProgress = 0;

    public override BaseScreen Initialize(params object[] parameters)
    {
        // The counter is initialised here but stays hidden until the coin animation shows it.
        _coinsCounterObj.Init();
        _coinsCounterObj.gameObject.SetActive(false);
        // parameters[0] must be a DailyQuest; any other type throws InvalidCastException.
        DailyQuest questObject = (DailyQuest)parameters[0];
        _questObject = questObject;
        // The callback runs at the end of setup, so the fill coroutine starts straight after
        // layout.
        SetupPanelForAnimation(questObject,
            () =>
            {
                StartCoroutine(PlayProgressBarAnimation(() =>
                {
                    ClaimQuestAndRewardCoins();
                    SoundController.data.BuyCoins();
                    // Passing 10 sets the counter's first shown value to the current balance minus
                    // 10.
                    StartCoroutine(PlayW2ECoinAnimation(10));
                }));
            });
        Track.TrackCounter("dialog", "", "", "daily_quest_claim", "view", questObject.questId);
        return base.Initialize(parameters);
    }

    private void SetupPanelForAnimation(DailyQuest obj, Action callback = null)
    {
        lastWotdProgress = 0;
        foreach (var ch in DailyQuestsManager.previousWotdProgress)
        {
            if (ch == '_')
                lastWotdProgress++;
        }
        Invoke(nameof(SetupProgressBar), 0.1f);
        backgroundShadow.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._5);
        backgroundShadow.OnThemedSetup();
        background.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
        background.OnThemedSetup();
        backgroundGradient.enabled = false;
        coinReward.SetActive(true);
        coinRewardValue.text = obj.reward.ToString();
        claimButton.SetActive(false);
        string progressInText = string.Empty;
        
        // Each branch backs out the latest move's share: the current score, the WOTD count, the
        // new tiles or, by default, 1. Example: PlayTiles with curProgress 12, 4 new letters and
        // target 20 shows 8/20.
        if (obj.questType == DailyQuestType.dailyWarsFormWordWithScore)
        {
            progressInText = (obj.curProgress / obj.target - 1).ToString() + "/" +
                            (obj.target / obj.target).ToString();
        }
        else if (obj.questType == DailyQuestType.dailyWarsScorePoints)
        {
            progressInText = (obj.curProgress - GameController.data.CurrentScore).ToString() + "/" +
                            obj.target.ToString();
        }
        else if (obj.questType == DailyQuestType.dailyWarsFormWotd)
        {
            progressInText = (obj.curProgress - lastWotdProgress).ToString() + "/" +
                            obj.target.ToString();
        }
        else if (obj.questType == DailyQuestType.dailyWarsPlayTiles)
        {
            progressInText = (obj.curProgress - GameController.data.CurrentGame.NewLetterIds.Length).ToString() + "/" +
                            obj.target.ToString();
        }
        else
        {
            progressInText = (obj.curProgress - 1).ToString() + "/" +
                            obj.target.ToString();
        }
        // The running sprite stays until SetupPanelAfterAnimation hides the ticket.
        progressTicket.sprite = (Sprite)WarsAssetLoader.LoadAsset(progressTicket.sprite,
            AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, QUEST_RUNNING_ASSET_NAME, "popupassetbundle");
        progressTicketText.text = progressInText;
        claimIcon.SetActive(false);
        SetupData(obj);
        callback?.Invoke();
    }

    private void SetupProgressBar()
    {
        float progressPercent;
        DailyQuest obj = _questObject;
        // Follows the text branches, but FormWordWithScore has no case here and takes the default
        // minus 1. Example: ScorePoints with curProgress 150, score 30 and target 200 gives 0.6.
        if(obj.questType == DailyQuestType.dailyWarsScorePoints)
        {
            progressPercent = (float)(obj.curProgress - GameController.data.CurrentScore) / obj.target;
        }
        else if(obj.questType == DailyQuestType.dailyWarsFormWotd)
        {
            progressPercent = (float)(obj.curProgress - lastWotdProgress) / obj.target;
        }
        else if (obj.questType == DailyQuestType.dailyWarsPlayTiles)
        {
            progressPercent = (float)(obj.curProgress - GameController.data.CurrentGame.NewLetterIds.Length) /
                              obj.target;
        }
        else
        {
            progressPercent = (float)(obj.curProgress - 1) / obj.target;
        }
        
        float scaleFactor = progressBar.localScale.y;
        // Example: a shadow width of 1042 gives 1020, so at localScale.y 1 and progress 0.6 the
        // bar is 612 wide.
        panelWidth = backgroundShadow.gameObject.GetComponent<RectTransform>().rect.width - 22/*Left and Right Padding*/;
        float width = panelWidth / scaleFactor;
        float totalWidth = width * progressPercent;
        progressBar.sizeDelta = new Vector2(totalWidth, progressBar.sizeDelta.y);
    }

    private void SetupPanelAfterAnimation()
    {
        // Completed look: a fixed shadow colour and palette gradient, with the claim icon shown in
        // place of the coins and ticket.
        backgroundShadow.useTheme = false;
        backgroundShadow.color = COMPLETED_SHADOW_COLOR;
        background.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
        background.OnThemedSetup();
        backgroundGradient.enabled = true;
        backgroundGradient.useTheme = true;
        backgroundGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._1);
        backgroundGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._2);
        backgroundGradient.OnThemedSetup();
        claimButton.SetActive(false);
        coinReward.SetActive(false);
        progressTicket.gameObject.SetActive(false);
        claimIcon.SetActive(true);
        progressTicketText.text = string.Empty;
    }

    private void SetupData(DailyQuest obj)
    {
        if (obj.questType == DailyQuestType.dailyWarsFormWotd)
        {
            // WOTD quests align the text to the top and build letter tiles from miscTarget and
            // miscProgress; other types hide the tiles and centre the text vertically.
            description.alignment = TextAlignmentOptions.TopLeft;
            description.text = obj.desc;
            wotdPanel.SetActive(true);
            wotdPanel.GetComponent<DailyQuestLetterTileDisplay>().Init(obj.miscTarget, obj.miscProgress);
        }
        else
        {
            wotdPanel.SetActive(false);
            description.alignment = TextAlignmentOptions.MidlineLeft;
            description.text = obj.desc;
        }
    }

    private System.Collections.IEnumerator PlayW2ECoinAnimation(int reward)
    {
        // Input stays blocked for about 1.5 s until the coins land (DoBeforeHide turns it back on if
        // the popup closes first), and the close button only appears afterwards.
        Util.EnableUserInputs(false);
        _coinsCounterObj.gameObject.SetActive(true);
        // The claim has already added the coins, so the balance minus reward is the balance before
        // this quest.
        coinCounterText.text = (Economy.TotalCash - reward).ToString();
        yield return new WaitForSeconds(0.5f);
        AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, transform,
            coinRewardCoinPos.position,
            _coinsCounterObj.CoinPos, 10,
            0.5f, 3f, 0.4f,
            0.5f, 0.25f, 1f, true);
        StartCoroutine(PlayScoreAnim(coinCounterText, Economy.TotalCash));
        // About 1.5 s after the start, the counter hides, the close button appears and the row
        // switches to completed.
        yield return new WaitForSeconds(1f);
        _coinsCounterObj.gameObject.SetActive(false);
        crossButton.SetActive(true);
        Util.EnableUserInputs(true);
        SetupPanelAfterAnimation();
    }

    /// <summary>
    /// Moves the text from 0 to maxScore over 0.5 s, one value per frame. The exact final value is
    /// set after the loop, because the last frame's progress stays below 1.
    /// </summary>
    private System.Collections.IEnumerator PlayScoreAnim(WELRERENText textObj, int maxScore)
    {
        int start = 0;
        float duration = 0.5f;
        for (var timer = 0f; timer < duration; timer += Time.deltaTime)
        {
            var progress = timer / duration;
            textObj.text = ((int)Mathf.Lerp(start, maxScore, progress)).ToString();
            yield return null;
        }

        textObj.text = maxScore.ToString();
    }

    private void ClaimQuestAndRewardCoins()
    {
        // The reward and status update are chosen by quest type rather than id, and the coin
        // display is refreshed straight after.
        DailyQuestsManager.GrantRewardAndUpdateQuestStatus(_questObject.questType);
        GameController.data.UpdateCoins();
    }

    public void VisitQuestCenter()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", "", "daily_quest_claim", "quest_center", _questObject.questId);
        UIController.instance.ShowQuestCenterScreen();
    }

    private System.Collections.IEnumerator PlayProgressBarAnimation(Action callback)
    {
        yield return new WaitForSeconds(0.1f);
        float scaleFactor = progressBar.localScale.y;
        float totalWidth = panelWidth / scaleFactor;
        // The bar tweens to full width over 1 s, and the coroutine waits the same 1 s before
        // calling back.
        progressBar.DOSizeDelta(new Vector2(totalWidth, progressBar.sizeDelta.y), 1f);
        yield return new WaitForSeconds(1f);
        callback?.Invoke();
    }

    public override void HardwareBackButtonPressed()
    {
        Track.TrackCounter("dialog", "", "", "daily_quest_claim", "close", _questObject.questId);
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        Util.EnableUserInputs(true);
    }

    private int SetPriority()
    {
        return GameController.turnPlayedOnGameboard ? 35 : 10;
    }
}
