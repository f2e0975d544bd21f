/*
 * Confirmation popup for rerolling the current weekly sub-quest, paid either with coins or by
 * watching a rewarded video. OnEnable compares the player's cash with the reroll cost and shows
 * the matching icon, and YesButtonClicked later reads that icon's active state instead of checking
 * cash again. Both payment paths end in PeformRerollTask, which resets the sub-quest, raises the
 * reroll-completed event and starts the closing tween. The close tween's callbacks decide whether
 * to open the quest description popup before handing the screen back through CheckHide.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using WellaLor;
using TMPro;

public class RerollPopup : PopupScreen {
  public static RerollPopup instance;
  [Space]
  [Header("FOR ANIMATION")]
  public GameObject panel;
  public Image blackOverlay;
  [SerializeField]
  private GameObject videoIcon, coinsIcon;
  [SerializeField]
  private TMP_Text coinsText;

  /// <summary>
  /// Cleared when the popup opens while the current screen id is 28; nothing here sets it back to
  /// true.
  /// </summary>
  private bool showQuestDescPopup = true;

  /// <summary>
  /// Non-null only while enabled: it is assigned in Awake and OnEnable and cleared in OnDisable.
  /// </summary>
  public GameObject Screen { get; private set; }

  private void Awake() {
    instance = this;
    Screen = gameObject;
  }

  public void OnEnable() {
    Screen = gameObject;
    // Example: with a cost of 50, a balance of 50 or more takes the coins path, and 49 falls back
    // to the video path.
    if(Economy.TotalCash >= Runtime.WeeklyQuestRerollCost) {
      videoIcon.SetActive(false);
      coinsIcon.SetActive(true);
      coinsText.gameObject.SetActive(true);
      coinsText.text = "SPEND " + Runtime.WeeklyQuestRerollCost + " COINS";
    } else {
      videoIcon.SetActive(true);
      coinsIcon.SetActive(false);
      coinsText.gameObject.SetActive(false);
    }

    AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    if(Util.CurScreen == 28) {
      showQuestDescPopup = false;
    }
    Track.TrackCounter("dialog", "", "", "wq_reroll", "view");
  }

  public void CloseButtonClicked() {
    SoundController.data.playTap();
    HidePopup();
  }

  public void NoButtonClicked() {
    SoundController.data.playTap();
    Track.TrackCounter("dialog", "", "", "wq_reroll", "no");
    HidePopup();
  }

  public void YesButtonClicked() {
    SoundController.data.playTap();
    Track.TrackCounter("dialog", "", "", "wq_reroll", "yes");
    if(!UIController.instance.CheckForInternet(false)) {
      UIController.instance.ShowInPlayNotif("", "noInternet");
    } else if(coinsIcon.activeSelf) {
      Economy.SubtractCash(Runtime.WeeklyQuestRerollCost);
      Track.TrackCounter("cash", "spend", "reroll", "", Economy.TotalCash + "", Runtime.WeeklyQuestRerollCost + "");
      PeformRerollTask();
      GameEvents.RaiseOnQuickRefreshEconomy();
    } else {
      // Clearing first leaves this method as the delegate's only handler, so one finished video
      // triggers one reroll.
      AdNetwork.rewardedVideoWatchSuccessful = null;
      AdNetwork.rewardedVideoWatchSuccessful += PeformRerollTask;

      Track.TrackCounter("dialog", "", "", "w2e", "click", "wq_reroll");
      bool canShowRewardedVideo = AdNetwork.instance.CheckAndShowRewardedVideo();
      if(canShowRewardedVideo) {
        Logger.Log(9, "Video shown successfully");
        Track.TrackCounter("dialog", "", "", "w2e", "success", "wq_reroll");
      } else {
        // The handler is dropped when no video can be shown, so a later video success elsewhere
        // does not reroll the quest.
        AdNetwork.rewardedVideoWatchSuccessful = null;

        UIController.instance.ShowToaster("Videos unavailable.Please try again later!", Toaster.Type.WARNING);
        Track.TrackCounter("dialog", "", "", "w2e", "failed", "wq_reroll");
        Track.TrackCounter("dialog", "", "", "w2e_vna", "view", "reroll");
      }
    }
  }

  /// <summary>
  /// Runs directly after a coin payment or as the rewarded-video callback. Tracking reads the
  /// sub-quest after the reset.
  /// </summary>
  private void PeformRerollTask() {
    WeeklyQuests.ResetSubQuestAfterReroll();
    Track.TrackCounter("wq", "reroll", "wq_" + Game.CurrentQuestSubId, WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].Type + "",
                       "", WeeklyQuests.CurrentQuest.Quests[Game.CurrentQuestSubId].QuestInfo);
    GameEvents.RaiseWeeklyQuestRerollCompleted(WeeklyQuests.CurrentQuest);
    HidePopup();
  }

  private void RunEditorSpecificTask() {
    if(coinsIcon.activeSelf) {
      Economy.SubtractCash(Runtime.WeeklyQuestRerollCost);
      GameEvents.RaiseOnQuickRefreshEconomy();
    }

    WeeklyQuests.ResetSubQuestAfterReroll();
    GameEvents.RaiseWeeklyQuestRerollCompleted(WeeklyQuests.CurrentQuest);
    HidePopup();
    Logger.Log(9, "Platform is editor");
  }

  private void HidePopup(bool playAnimation = true) {
    if(playAnimation) {
      Sequence seq = AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay);
      seq.OnComplete(OnTweenFinished);
      seq.OnKill(OnTweenKilled);
    } else {
      OnTweenKilled();
    }
  }

  /// <summary>
  /// Opens the description popup only if the flag is still set and either the screen id is not 28
  /// or the topmost tweened screen is not a QuestCenterScreen.
  /// </summary>
  private void OnTweenFinished() {
    if(showQuestDescPopup
        && ((Util.CurScreen != 28)
            || !PSScreenManager.IsTopTweenedScreenOfType(typeof(QuestCenterScreen)))) {
      UIController.instance.ShowQuestDescriptionPopup(WeeklyQuests.CurrentQuest, true);
    }
    CheckHide();
    Util.EnableUserInputs(true);
  }

  /// <summary>
  /// Skips the description popup and only hides the screen and restores input.
  /// </summary>
  private void OnTweenKilled() {
    CheckHide();
    Util.EnableUserInputs(true);
  }

  private void OnDisable () {
    Screen = null;
  }

  private void OnDestroy () {
    AdNetwork.rewardedVideoWatchSuccessful -= PeformRerollTask;
  }
}
