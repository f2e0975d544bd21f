/*
 * Handles the reminder's check-now tap: logs it, closes the in-play notification, then opens the
 * quest center.
 */
using UnityEngine;

public class DailyQuestReminderNotif : MonoBehaviour
{
    public void ShowQuestCenter()
    {
        Track.TrackCounter("dialog","","","dq_reminder","check_now","","","","");
        NotifPanel.instance.CrossButtonClickedOnInPlayNotif();
        UIController.instance.ShowQuestCenterScreen(true);
    }
}
