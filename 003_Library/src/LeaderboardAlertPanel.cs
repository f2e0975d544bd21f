/*
 * Shows or hides a leaderboard alert panel each time the leaderboard screen raises its initialised
 * event. When the alert box is flagged and no timer alert is due, the panel is shown, two tracking
 * counters fire, and its title and subtitle are filled from the event's string arguments. Awake
 * subscribes and OnDestroy unsubscribes.
 */
using TMPro;
using UnityEngine;

public class LeaderboardAlertPanel : MonoBehaviour
{
  private string alertMessage = string.Empty;
  private string alertTitleMessage = string.Empty;
  [SerializeField]
  [Space]
  [Header("GAMEOBJECT REFERENCES")]
  private TMP_Text alertSubtitle;
  [SerializeField]
  private TMP_Text alertTitle;

  private void Awake()
  {
    LeaderboardScreen.onLeaderboardScreenInitialised += new LeaderboardScreen.OnLeaderboardScreenInitialised(this.Init);
  }

  private void Init(params object[] args)
  {
    if (LeaderboardScreen.showAlertBox && !LeaderboardScreen._showTimerAlert)
    {
      this.gameObject.SetActive(true);
      this.SendTracking();
      bool flag1 = false;
      // The first string goes to the subtitle and any later string to the title, so ("a", "b",
      // "c") gives subtitle "a" and title "c".
      for (int index = 0; index < args.Length; ++index)
      {
        if (args[index] is string && !flag1)
        {
          this.alertMessage = (string) args[index];
          flag1 = true;
        }
        else if (args[index] is string)
          this.alertTitleMessage = (string) args[index];
      }
      if (LeaderboardScreen.showAlertBox)
      {
        // A null or empty message leaves the panel's existing text unchanged.
        if (!string.IsNullOrEmpty(this.alertMessage))
          this.alertSubtitle.text = this.alertMessage;
        if (!string.IsNullOrEmpty(this.alertTitleMessage))
          this.alertTitle.text = this.alertTitleMessage;
      }
    }
    else
      this.gameObject.SetActive(false);
  }

  private void SendTracking()
  {
    Track.TrackCounter("main", "footer", "leaderboard", "lbna", "");
    Track.TrackCounter("dialog", "", "", "lbna", "view");
  }

  private void OnDestroy()
  {
    // Removing an equal delegate drops the subscription made in Awake, so the static event stops
    // calling into a destroyed panel.
    LeaderboardScreen.onLeaderboardScreenInitialised -= new LeaderboardScreen.OnLeaderboardScreenInitialised(this.Init);
  }
}
