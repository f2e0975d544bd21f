/*
 * Runs new-user retention checks that decide whether to schedule two local notifications, with
 * PlayerPrefs keys as shared state. CHECK_D0_QUICK_DROP_OFF and CHECK_D1_NON_RETURNER arm each
 * check. NEW_USER_LOGIN_TIME holds the first-login timestamp as a string, and TOTAL_SESSION_TIME
 * accumulates session time across sessions. CheckAndResetD0QuickDropOffNotifPrefs sets
 * UIController's sessionStartTime, which CheckAndScheduleD0QuickDropOffNotif later subtracts from
 * the current time, so the reset must run first in a session. The three scheduling methods do
 * nothing while an FTUE game is running, and the returner path sets a static flag that keeps the
 * non-returner path from cancelling notification -16.
 */
using System;
using UnityEngine;

public static class Segmentation
{
    /// <summary>
    /// Set to true once the returner path has scheduled a bot-game notification; nothing in this
    /// class sets it back to false.
    /// </summary>
    private static bool d1MpbotGameScheduled;

    public static void CheckAndResetD0QuickDropOffNotifPrefs()
    {
        // A stored notification time means the drop-off notification was scheduled earlier. Once
        // the current time is past it, the accumulated session total and the D0 flag are cleared,
        // which ends the check. The time key itself is removed in either case.
        if (PlayerPrefs.HasKey("D0_QUICK_DROP_OFF_NOTIF_TIME"))
        {
            long lastQuickDropOffNotifTime = Convert.ToInt64(PlayerPrefs.GetString("D0_QUICK_DROP_OFF_NOTIF_TIME"));

            if (PSUtil.GetCurrentTimestamp() > lastQuickDropOffNotifTime)
            {
                PlayerPrefs.DeleteKey("TOTAL_SESSION_TIME");
                PlayerPrefs.DeleteKey("CHECK_D0_QUICK_DROP_OFF");
            }

            PlayerPrefs.DeleteKey("D0_QUICK_DROP_OFF_NOTIF_TIME");
        }

        // The scheduler needs sessionStartTime above zero, so only users whose D0 check is still
        // armed get a start time here.
        if (PlayerPrefs.HasKey("NEW_USER_LOGIN_TIME") && PlayerPrefs.HasKey("CHECK_D0_QUICK_DROP_OFF"))
        {
            UIController.instance.sessionStartTime = PSUtil.GetCurrentTimestamp();
        }
    }

    public static void CheckAndScheduleD0QuickDropOffNotif()
    {
        if (!FTUE.FtueGameStarted)
        {
            // Cancels any pending drop-off notification (id -15) and its handler entry first, so
            // at most the one rescheduled below remains.
            LocalNotification.CancelNotification(-15);
            LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-15);

            if (UIController.instance.sessionStartTime > 0 && PlayerPrefs.HasKey("CHECK_D0_QUICK_DROP_OFF") && PlayerPrefs.HasKey("NEW_USER_LOGIN_TIME"))
            {
                // Example: a session that started at 1000, measured at 1090, gives 90; with 100
                // already stored, the total becomes 190. Convert.ToInt32 throws if the duration
                // exceeds the int range.
                long currentSessionDuration = PSUtil.GetCurrentTimestamp() - UIController.instance.sessionStartTime;

                if (!PlayerPrefs.HasKey("TOTAL_SESSION_TIME"))
                {
                    PlayerPrefs.SetInt("TOTAL_SESSION_TIME", 0);
                }

                int totalSessionDuration = PlayerPrefs.GetInt("TOTAL_SESSION_TIME") + Convert.ToInt32(currentSessionDuration);

                long newUserTime = PSUtil.GetCurrentTimestamp() - Convert.ToInt64(PlayerPrefs.GetString("NEW_USER_LOGIN_TIME"));

                // 240 and 600 are in PSUtil.GetCurrentTimestamp units. In the example, 190 is not
                // above 240, so if no more than 600 have passed since first login, the total is
                // saved and the notification is rescheduled. Once either limit is exceeded, the
                // check is disarmed permanently.
                if (totalSessionDuration > 240 || newUserTime > 600)
                {
                    PlayerPrefs.DeleteKey("TOTAL_SESSION_TIME");
                    PlayerPrefs.DeleteKey("CHECK_D0_QUICK_DROP_OFF");
                    if (PlayerPrefs.HasKey("D0_QUICK_DROP_OFF_NOTIF_TIME"))
                    {
                        PlayerPrefs.DeleteKey("D0_QUICK_DROP_OFF_NOTIF_TIME");
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("TOTAL_SESSION_TIME", totalSessionDuration);

                    LocalNotification.ScheduleD0QuickDropOffNotif();
                }

                // Persists the changes from both branches immediately.
                PlayerPrefs.Save();
            }
        }
    }

    public static void CheckAndScheduleD1NonReturnerNotif()
    {
        if (!FTUE.FtueGameStarted)
        {
            // Skipped after CheckAndStartD1ReturnerBotGames has scheduled its bot game, so that
            // notification is not cancelled here.
            if (!d1MpbotGameScheduled)
            {
                LocalNotification.CancelNotification(-16);
                LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-16);
            }

            if (PlayerPrefs.HasKey("NEW_USER_LOGIN_TIME") && PlayerPrefs.HasKey("CHECK_D1_NON_RETURNER"))
            {
                long newUserLoginTime = Convert.ToInt64(PlayerPrefs.GetString("NEW_USER_LOGIN_TIME"));
                DateTime dt = PSUtil.ConvertTimestampToDateTime(newUserLoginTime);
                DateTime dt2 = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

                // Schedules only on the same calendar day as first login; on any later day the
                // check is disarmed instead.
                if (dt.Date == dt2.Date)
                {
                    System.DateTime now = System.DateTime.Now;
                    System.DateTime day = now.Date.AddHours(11);
                    System.DateTime day2 = day.AddDays(1);
                    // Whole seconds from now until 11:00 local time tomorrow, multiplied by 1000.
                    // At 20:00 that is 54000 seconds, giving 54000000.
                    long d1ScheduleDelayInSeconds = (long)(day2 - now).TotalSeconds * 1000;

                    MultiPlayerGame botGame = null;
                    foreach (MultiPlayerGame game in UIController.instance.mlGameList)
                    {
                        // Picks the first game whose opponent id contains %BOT% but is not exactly
                        // %BOT%, and which has at least one turn played. If one exists, its chat
                        // notification is used instead of a new bot-game invite.
                        if (game.GetOpponentRefId().Contains("%BOT%") && game.GetOpponentRefId() != "%BOT%" && game.TurnCount > 0)
                        {
                            botGame = game;
                            break;
                        }
                    }

                    if (botGame != null)
                    {
                        LocalNotifHandler.instance.ManageBotChatNotif(3, botGame, d1ScheduleDelayInSeconds);
                    }
                    else
                    {
                        LocalNotification.ScheduleMpBotSingleStartGame(d1ScheduleDelayInSeconds);
                    }
                }
                else
                {
                    PlayerPrefs.DeleteKey("CHECK_D1_NON_RETURNER");
                }
            }
        }
    }

    public static void CheckAndStartD1ReturnerBotGames()
    {
        if (!FTUE.FtueGameStarted)
        {
            // Unlike the non-returner path, this cancels -16 regardless of the scheduled flag.
            LocalNotification.CancelNotification(-16);
            if (PlayerPrefs.HasKey("NEW_USER_LOGIN_TIME") && PlayerPrefs.HasKey("CHECK_D1_NON_RETURNER"))
            {
                long newUserLoginTime = Convert.ToInt64(PlayerPrefs.GetString("NEW_USER_LOGIN_TIME"));
                DateTime dtCreate = PSUtil.ConvertTimestampToDateTime(newUserLoginTime);
                DateTime dtNow = PSUtil.ConvertTimestampToDateTime(PSUtil.GetCurrentTimestamp());

                DateTime d1;
                d1 = dtCreate.Date.AddDays(1);
                // The returner window is the day after first login, up to 11:00 that day. Example:
                // first login on day N and now at 09:00 on day N+1 passes; 12:00 on day N+1, or
                // any time on day N+2, disarms the check.
                var d1SecondWindow = d1.AddHours(11);

                if (dtCreate.Date == dtNow.Date)
                { // Same Day
                    // Leaves the flag set, so the non-returner path can still schedule on the
                    // first day.
                    return;
                }

                if (dtCreate.Date.AddDays(1) != dtNow.Date || d1SecondWindow < dtNow)
                {
                    PlayerPrefs.DeleteKey("CHECK_D1_NON_RETURNER");
                    return;
                }

                // An empty ymList requests a bot game now and schedules a start-game notification
                // with 30000; a count of 1 or 2 only schedules; a larger count does neither. The
                // flag is cleared in every case that reaches here, so this runs once.
                int won = UIController.ymList.Count;
                if (won == 0)
                {
                    //send direct bot GAME
                    UIController.instance.SendRequestForBotGame(null);
                    LocalNotification.ScheduleMpBotSingleStartGame(30000);
                    d1MpbotGameScheduled = true;
                }
                else if (won <= 2)
                {
                    LocalNotification.ScheduleMpBotSingleStartGame(30000);
                    d1MpbotGameScheduled = true;
                }

                PlayerPrefs.DeleteKey("CHECK_D1_NON_RETURNER");
            }
        }
    }
}
