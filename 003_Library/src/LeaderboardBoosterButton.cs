/*
 * Sets up a booster button on the leaderboard screen, hiding its parent while the alert box is
 * shown. It is initialised when the screen raises its initialised event and re-initialised after
 * any booster click or when berserk mode starts or ends. Clicks fire a leaderboard booster
 * tracking counter.
 */
using System;

public class LeaderboardBoosterButton : BoosterButton
{
  private LeaderboardScreen _leaderboardScreen;

  private void Awake()
  {
    LeaderboardScreen.onLeaderboardScreenInitialised += new LeaderboardScreen.OnLeaderboardScreenInitialised(this.Init);
    BoosterButton.onBoosterButtonClicked += new Action(this.Reinitialise);
    BerserkModeTimer.OnBerserkModeStarted += new Action(this.Reinitialise);
    BerserkModeTimer.OnBerserkModeOver += new Action(this.Reinitialise);
    this.OnClickedFireTrackings += new Action(this.FireOnClickedTrackings);
  }

  private void Init(params object[] args)
  {
    this.boosterButton.transform.parent.gameObject.SetActive(!LeaderboardScreen.showAlertBox);
    if (!this.boosterButton.transform.parent.gameObject.activeSelf || LeaderboardScreen.showAlertBox)
      return;
    // If several LeaderboardScreen arguments are passed, the last one is kept.
    for (int index = 0; index < args.Length; ++index)
    {
      if (args[index] is LeaderboardScreen)
        this._leaderboardScreen = (LeaderboardScreen) args[index];
    }
    this.InitButton(this._leaderboardScreen.transform, "leaderboard");
  }

  private void Reinitialise()
  {
    // Called with no arguments, so it relies on the screen stored by an earlier call from the
    // screen's initialised event.
    this.Init();
  }

  private void FireOnClickedTrackings()
  {
    Track.TrackCounter("main", "footer", "leaderboard", "booster", "");
  }

  private void OnDestroy()
  {
    LeaderboardScreen.onLeaderboardScreenInitialised -= new LeaderboardScreen.OnLeaderboardScreenInitialised(this.Init);
    BoosterButton.onBoosterButtonClicked -= new Action(this.Reinitialise);
    BerserkModeTimer.OnBerserkModeStarted -= new Action(this.Reinitialise);
    BerserkModeTimer.OnBerserkModeOver -= new Action(this.Reinitialise);
    this.OnClickedFireTrackings -= new Action(this.FireOnClickedTrackings);
  }
}
