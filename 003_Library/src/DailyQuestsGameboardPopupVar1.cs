/*
 * Gameboard popup that shows the current daily quests and, if requested, an install-game
 * cross-promo quest, plus a button leading to the quest center. Initialize reads two optional
 * flags: cross-promo first, then unlock FTUE. IntroAnimation fills the panels, makes every element
 * transparent, then slides and fades them in on staggered delays. PostShow marks the quests as
 * seen, pauses the game and wires the quest-center button. DoBeforeHide undoes the pause. In
 * unlock-FTUE mode the quest-center button is hidden, the popup closes itself after ten seconds,
 * and it shrinks toward the gameboard's daily quest button before hiding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using WELREREN;
using DG.Tweening;
using TMPro;

public class DailyQuestsGameboardPopupVar1 : PopupScreen
{
    #region Inspector Variables

    [SerializeField] private Image backgroundOverlay = null;
    [SerializeField] private GameObject header = null;
    /// <summary>
    /// IntroAnimation addresses entries 0, 1 and 2 directly, so at least three panels must be
    /// assigned.
    /// </summary>
    [SerializeField] private GameObject[] dailyQuestPanels = null;
    [SerializeField] private GameObject visitQcButton = null;
    [SerializeField] private GameObject closeButton = null;
    [SerializeField] private CoinsCounterObj coinsCounter = null;
    [SerializeField] private GameObject panel = null;
    [SerializeField] private GameObject crossPromoPanel = null;

    #endregion

    #region Member Variables

    private bool showCrossPromo = false;
    private bool isUnlockFtue = false;
    /// <summary>
    /// Seconds passed to Invoke for the FTUE auto-close.
    /// </summary>
    private const int AUTOCLOSE_DURATION = 10;

    #endregion

    #region BaseScreen Functions

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Parameters are cast straight to bool, so a non-bool value at either position throws
        // InvalidCastException. A missing parameter leaves its flag false.
        if (parameters.Length >= 1)
        {
            showCrossPromo = (bool)parameters[0];
        }

        if (parameters.Length >= 2)
        {
            isUnlockFtue = (bool)parameters[1];
        }

        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        SetupDailyQuestPanels();

        if (showCrossPromo)
        {
            SetupCrossPromoPanel();
        }

        // Everything starts invisible, including the cross-promo panel, which then stays
        // transparent unless showCrossPromo tweens it in.
        header.GetComponent<CanvasGroup>().alpha = 0f;
        panel.GetComponent<CanvasGroup>().alpha = 0f;
        dailyQuestPanels[0].GetComponent<CanvasGroup>().alpha = 0f;
        dailyQuestPanels[1].GetComponent<CanvasGroup>().alpha = 0f;
        dailyQuestPanels[2].GetComponent<CanvasGroup>().alpha = 0f;
        crossPromoPanel.GetComponent<CanvasGroup>().alpha = 0f;
        visitQcButton.GetComponent<WELRERENText>().alpha = 0f;
        closeButton.GetComponent<CanvasGroup>().alpha = 0f;

        // Each element rises 50 units from its current local position. The delays step by 0.05 s:
        // header at 0.2, quests at 0.25, 0.3 and 0.35, cross-promo at 0.4, and the quest-center
        // button at 0.45 with cross-promo or 0.4 without.
        float moveY = 50f;

        panel.GetComponent<CanvasGroup>().DOFade(1f, 0.1f);

        header.GetComponent<RectTransform>().DOLocalMoveY(header.GetComponent<RectTransform>().localPosition.y + moveY, 0.2f).SetDelay(0.2f);
        header.GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetDelay(0.2f);

        dailyQuestPanels[0].GetComponent<RectTransform>().DOLocalMoveY(dailyQuestPanels[0].GetComponent<RectTransform>().localPosition.y + moveY, 0.2f).SetDelay(0.25f);
        dailyQuestPanels[0].GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetDelay(0.25f);

        dailyQuestPanels[1].GetComponent<RectTransform>().DOLocalMoveY(dailyQuestPanels[1].GetComponent<RectTransform>().localPosition.y + moveY, 0.2f).SetDelay(0.30f);
        dailyQuestPanels[1].GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetDelay(0.3f);

        dailyQuestPanels[2].GetComponent<RectTransform>().DOLocalMoveY(dailyQuestPanels[2].GetComponent<RectTransform>().localPosition.y + moveY, 0.2f).SetDelay(0.35f);
        dailyQuestPanels[2].GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetDelay(0.35f);

        if (showCrossPromo)
        {
            RectTransform crossPromoPanelRT = crossPromoPanel.GetComponent<RectTransform>();
            crossPromoPanelRT.DOLocalMoveY(crossPromoPanelRT.localPosition.y + moveY, 0.2f).SetDelay(0.4f);
            crossPromoPanel.GetComponent<CanvasGroup>().DOFade(1f, 0.2f).SetDelay(0.4f);
        }

        if (isUnlockFtue)
        {
            visitQcButton.gameObject.SetActive(false);
            // Invoke finds the method by its string name, so renaming AutoClose would stop the
            // timer from finding it without a compile error.
            Invoke("AutoClose", AUTOCLOSE_DURATION);
        }
        else
        {
            visitQcButton.gameObject.SetActive(true);
            visitQcButton.GetComponent<RectTransform>().DOLocalMoveY(visitQcButton.GetComponent<RectTransform>().localPosition.y + moveY, 0.2f).SetDelay(showCrossPromo ? 0.45f : 0.4f);
            // The button fades only to 0.6 alpha, not full opacity.
            visitQcButton.GetComponent<WELRERENText>().DOFade(0.6f, 0.2f).SetDelay(showCrossPromo ? 0.45f : 0.4f);
        }

        // The close button appears last, at 0.9 s, after the other tweens have finished.
        closeButton.GetComponent<CanvasGroup>().DOFade(1f, 0.3f).SetDelay(0.9f);
    }

    /// <summary>
    /// Fills one panel per quest in the dictionary's enumeration order. More quests than assigned
    /// panels would index past the array.
    /// </summary>
    private void SetupDailyQuestPanels()
    {
        Dictionary<DailyQuestType, DailyQuest> quests = DailyQuestsManager.GetCurrentDailyQuests();
        int i = 0;
        foreach (KeyValuePair<DailyQuestType, DailyQuest> kvp in quests)
        {
            DailyQuestPanel questPanel = dailyQuestPanels[i].GetComponent<DailyQuestPanel>();
            questPanel.init(kvp.Value, transform, coinsCounter, fromGameBoardPopup: true);
            ++i;
        }
    }

    /// <summary>
    /// Picks the first parsed quest whose game host is a key of PSGAMES and whose type is
    /// installGame. If none matches, the cross-promo panel and the popup size are left unchanged.
    /// </summary>
    private void SetupCrossPromoPanel()
    {
        Quests.QuestCenterParsedQuestData parsedinstallQuest = null;
        var rawinstallQuests = Quests.GetAllQuestParsedData();
        for (int i = 0; i < rawinstallQuests.Count; ++i)
        {
            var currentQuestData = rawinstallQuests[i];
            int gameHostId = QuestsWrapper.CurrQuestsDict[currentQuestData.Id].GameHost;

            if (!QuestsWrapper.PSGAMES.ContainsKey(gameHostId))
                continue;

            if (currentQuestData.QcQuestType != Quests.QuestCenterQuestType.installGame)
                continue;
            parsedinstallQuest = currentQuestData;
            break;
        }

        if (parsedinstallQuest != null)
        {
            crossPromoPanel.SetActive(true);
            RectTransform panelRT = panel.GetComponent<RectTransform>();
            // Adds 200 units to the popup's height to make room for the cross-promo panel.
            panelRT.sizeDelta = new Vector2(panelRT.sizeDelta.x, panelRT.sizeDelta.y + 200);

            CrossPromoDailyQuestPanel crossPromoQuestPanel = this.crossPromoPanel.GetComponent<CrossPromoDailyQuestPanel>();
            crossPromoQuestPanel.init(parsedinstallQuest);
        }
    }

    public override void PostShow()
    {
        // Clears the auto-show flag so the gameboard does not open this popup again on its own.
        DailyQuestsManager.showAutoPopupOnGameboard = false;
        DailyQuestsManager.dailyQuestsSeen = true;
        GameController.data.paused = true;
        // Clearing listeners first keeps repeated PostShow calls from stacking several click
        // handlers on the button.
        visitQcButton.GetComponent<Button>().onClick.RemoveAllListeners();
        visitQcButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundController.data.playTap();
            Track.TrackCounter("dialog", "", "", "daily_quest", "quest_center", "", "", "", "");
            UIController.instance.ShowQuestCenterScreen();
        });

        if (isUnlockFtue)
        {
            Track.TrackCounter("dialog", "", "", "daily_quest", "view", "level_up", "system_triggered", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "daily_quest", "view", "", "", "", "");
        }
    }

    public override void DoBeforeHide()
    {
        // GameController.data is null-checked because the popup can be hidden when no game
        // controller data exists.
        if (GameController.data != null)
        {
            GameController.data.paused = false;
        }

        if (isUnlockFtue)
        {
            // Cancelling the timer stops AutoClose from running after the popup is already hiding.
            CancelInvoke("AutoClose");
        }
    }

    public override void HardwareBackButtonPressed()
    {
        CrossButtonClicked();
    }

    public void CrossButtonClicked()
    {
        SoundController.data.playTap();

        if (isUnlockFtue)
        {
            Track.TrackCounter("dialog", "", "", "daily_quest", "close", "level_up", "system_triggered", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "daily_quest", "close", "", "", "", "");
        }

        // The shrink animation reads the daily quest button from GameController.data, so without
        // that data the popup hides directly.
        if (isUnlockFtue && GameController.data != null)
        {
            PlayCloseAnimAndHide();
        }
        else
        {
            CheckHide();
        }
    }

    private void AutoClose()
    {
        Track.TrackCounter("dialog", "", "", "daily_quest", "auto_close", "level_up", "system_triggered", "", "");
        PlayCloseAnimAndHide();
    }

    private void PlayCloseAnimAndHide()
    {
        Vector3 quests_btn_pos = GameController.data.dailyQuestButton.transform.localPosition;

        panel.transform.DOLocalMove(quests_btn_pos, 0.5f);
        // The panel moves and scales to 0.1 over 0.5 s, then fades over another 0.5 s, and only
        // then calls CheckHide, about 1 s in total.
        panel.transform.DOScale(Vector3.one * 0.1f, 0.5f).OnComplete(() =>
        {
            panel.GetComponent<CanvasGroup>().DOFade(0f, 0.5f).OnComplete(() => 
            {
                CheckHide();
            });
        });
    }

    int SetPriority()
    {
        // Returns 36 once a turn has been played on the gameboard, otherwise 9.
        if (GameController.turnPlayedOnGameboard)
            return 36;
        else
            return 9;
    }

    #endregion
}
