/*
 * Shows a quest's word-of-the-day letter tiles in a notification; a tap hides it and opens the
 * gameboard quest popup, deferred through BingoPopup.DoOnClose while a bingo popup is alive.
 */
using UnityEngine;
using WELREREN;
using TMPro;

public class DailyQuestWotdNotif : MonoBehaviour
{
  [SerializeField] private DailyQuestLetterTileDisplay wotdLetterTilePanel;

  //Constants
  public const int MIN_TTC_FOR_NOTIF = 20;

  public void Init(DailyQuest dq)
  {
      wotdLetterTilePanel.Init(dq.miscTarget, dq.miscProgress);
  }

  public void OnNotifClick()
  {
      gameObject.SetActive(false);
      if (PSScreenManager.IsScreenAlive(typeof(BingoPopup)))
      {
          BingoPopup.DoOnClose = ShowDQPopup;
      }
      else ShowDQPopup();
  }

  void ShowDQPopup()
  {
    PSScreenManager.ShowPopupImmediate<DailyQuestsGameboardPopupVar1>();

  }
}
