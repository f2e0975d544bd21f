/*
 * Counts down to an absolute target held in finalTime and, each frame, writes the remaining time
 * to a label in a format chosen by the mode flags. curTime starts at the local or server timestamp
 * when the component is enabled, advances by frame time in Update, and is resynced when the app
 * resumes from pause. Once curTime reaches finalTime, each mode runs its own end action, often the
 * OnTimerEnd callback. OnEnable overwrites any finalTime set before it, making finalTime equal to
 * curTime.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
	/// <summary>
	/// When set, the fallback format branch still computes the text but leaves the label unchanged.
	/// </summary>
	public bool				dontUpdateLabel;

	[HideInInspector]
	public double			finalTime = 0;
	private double			curTime = 0;
		
	public TMP_Text			timerLabel;
	[HideInInspector]
	public bool				forBotMove = false;
	public bool				forPowerup = false;
	public bool				forAlliance = false;
	public bool				forPowerupReward = false;
	public bool				forCoinReward = false;
	public bool				forLeaderboardEnd = false;
	public bool				forMiniGameMove = false;
	public bool				forTicketRefill = false;
	public bool 			forUrgencyTimer = false;
	/// <summary>
	/// Set when the fallback branch expires, so that branch stops running and raises OnTimerEnd
	/// only once.
	/// </summary>
	public bool				_finishedTimer = false;
    /// <summary>
    /// With TimerFormat.SS, shows elapsed seconds (duration minus remaining) instead of remaining
    /// seconds.
    /// </summary>
    public bool countUpTimer;

	/// <summary>
	/// When set, resuming does not resync curTime, so time spent paused is not counted.
	/// </summary>
	public bool				ignoreAppPause = false;
	/// <summary>
	/// When true, OnEnable and resume read the clock from Game.ServerTime instead of the local
	/// timestamp.
	/// </summary>
	[SerializeField]
	private bool			useServerTime = false;

	public TimerFormat				timerFormat;
    public System.Action OnTimerEnd;

	/// <summary>
	/// One builder shared by every Timer instance; the alliance branch clears it before each use.
	/// </summary>
	public static System.Text.StringBuilder s = new System.Text.StringBuilder();

    /// <summary>
    /// Total length in seconds, read only by the count-up SS display.
    /// </summary>
    public double duration;

    public void RaiseOnTimerEnd()
    {
        OnTimerEnd?.Invoke();
    }

	void Start () {
		
	}
    private void OnEnable()
    {
        // Both values start at now, so every mode reads as expired until finalTime is moved ahead.
        finalTime = curTime = System.Convert.ToDouble(PSUtil.GetCurrentTimestamp());
        if (useServerTime) finalTime = curTime = System.Convert.ToDouble(Game.ServerTime);
		
    }
    void Update () {
        // Accumulates frame time, so no clock query is needed per frame.
        curTime += Time.deltaTime;
		// Flags are checked in this order and only the first set one runs; the fallback branch
		// runs only when none is set.
		if (forBotMove) {
			if (finalTime > curTime) {
				// Integer division splits the remaining seconds into whole minutes and leftover
				// seconds: 125 s gives 2 and 5, shown as 2min 5 sec.
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;
				
				string _nextBotMoveText = "Smart Bot's next move in ";
				if (timeLeft > 0) {
					_nextBotMoveText = _nextBotMoveText + timeLeft + "min ";
				}
				_nextBotMoveText = _nextBotMoveText + sec + " sec";

                timerLabel.text = _nextBotMoveText;
			} else {
                timerLabel.text = "Next move in 0 sec";
                // Clearing the flag makes the notification and the UI dismissal happen once.
                if (forBotMove) {
                    forBotMove = false;
                    LocalNotifHandler.instance.TriggerLocalNotif(false);
                    GameController.data.DismissBotMoveUI();
                }
			}
		} else if (forPowerup) {
			if (finalTime > curTime) {
				
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;	
				
				// Example: 3725 s left gives 62 minutes and 5 s, then 1 hour and 2 minutes, shown
				// as 01:02:05.
				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;
                string _powerupTimeText = "Available in " + hours.ToString("D2") + ":" + timeLeft.ToString("D2") + ":" + sec.ToString("D2");

				timerLabel.text = _powerupTimeText;
			}
		} else if (forAlliance) {
			if (finalTime > curTime) {
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;

				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;

                s.Length = 0;
                s.Append("Reset in - ");
                s.Append(hours.ToString("D2"));
                s.Append(":");
                s.Append(timeLeft.ToString("D2"));
                s.Append(":");
                s.Append(sec.ToString("D2"));
                s.Append("");
                timerLabel.text = s.ToString();

			} else {
				
				// No flag is cleared here, so these three calls repeat on each frame after expiry.
				MessageCenter.instance.ActivateOrDeactivatePanels (true);
				MessageCenter.instance.SetupProgressSection ();
				MessageCenter.instance.CheckAndFillBar (false);


			}
		} else if (forPowerupReward) {
			if (finalTime > curTime) {
				
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;

				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;

				string s = "";				
				s = hours.ToString("D2") + ":"+timeLeft.ToString("D2") + ":"+sec.ToString("D2");

				timerLabel.text = s;
			}else{
                // The flag stays set, so OnTimerEnd is raised on each frame after expiry until a
                // caller changes the state.
                RaiseOnTimerEnd();
            }
		} else if (forCoinReward) {
			if (finalTime > curTime) {
				
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;
				
				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;
				
				string s = "";				
				s = hours.ToString("D2") + ":"+timeLeft.ToString("D2") + ":"+sec.ToString("D2");
				
				timerLabel.text = s;
			}else{
                RaiseOnTimerEnd();
			}
		} else if (forLeaderboardEnd) {
			if (finalTime > curTime) {
				
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;
				
				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;
				
				string _leftText = hours.ToString("D2") + "h : " + timeLeft.ToString("D2") + "m : " + sec.ToString("D2")+"s";
				timerLabel.text = _leftText;
			} else {
                forLeaderboardEnd = false;
                // Clearing the flag first makes the leaderboard refresh run a single time.
                LeaderboardDataManager.CheckAndSetCurrentLeaderboard("timer");
                LeaderboardScreen.OnPostShowCall();
            }
		} else if (forMiniGameMove) {
			if (finalTime > curTime) {
				
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;			
				
				// Minutes within the hour; the label itself shows only whole seconds, such as 42s.
				long min = timeLeft % 60;
				
				string s = "";				
				s = ((long)(finalTime - curTime)) + "s";
                // The HUD's static flag gates only the label; the countdown continues either way.
                if (WSGameboardTopHUD.updateTimer)
                {
                    timerLabel.text = s;
                }
                
				// Raised on each frame whose remaining time truncates to 5 seconds, which can be
				// more than one frame.
				if(min == 0 && sec == 5) {
					//Show time up
					WSGameboardTopHUD.RaiseOnLessTimeLeft();
				}
			}else{
                RaiseOnTimerEnd();
			}
		} else if (forTicketRefill) {
			if (finalTime > curTime) {

                System.Text.StringBuilder _sb = new System.Text.StringBuilder();
                // Remaining seconds are truncated to an int and only nonzero parts are written:
                // 3725 s gives Next ticket in 1h 2m 5s, and 120 s gives Next ticket in 2m.
                System.TimeSpan _timeDifference = new System.TimeSpan(0, 0, 0, (int)(finalTime - curTime));
                var _hours = _timeDifference.Hours;
                var _minutes = _timeDifference.Minutes;
                var _seconds = _timeDifference.Seconds;
                _sb.Append("Next ticket in ");
                if (_hours > 0) {
                    _sb.Append(_hours);
                    _sb.Append("h");
                    _sb.Append(" ");
                }
                if (_minutes > 0)
                {
                    _sb.Append(_minutes);
                    _sb.Append("m");
                    _sb.Append(" ");
                }
                if (_seconds > 0)
                {
                    _sb.Append(_seconds);
                    _sb.Append("s");
                }
                timerLabel.text = _sb.ToString();
			}else{
                RaiseOnTimerEnd();
			}
		} else if (forUrgencyTimer) {
			// Nothing happens on expiry, so the label keeps its last text.
			if (finalTime > curTime) {
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;

				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;
                // Hours are left out when zero: 125 s shows Expires in : 02m : 05s.
                if (hours == 0)
                {
                    string timeLabel = timeLeft.ToString("D2") + "m : " + sec.ToString("D2") + "s";
                    timerLabel.text = "Expires in : " + timeLabel;
                }
                else
                {
                    string timeLabel = hours.ToString("D2") + "h : " + timeLeft.ToString("D2") + "m : " + sec.ToString("D2") + "s";
                    timerLabel.text = "Expires in : " + timeLabel;
                }               
            }
		} else if (!_finishedTimer){
			if (finalTime > curTime) {
				
				long timeLeft = (long)(finalTime - curTime) / 60;
				long sec = (long)(finalTime - curTime) % 60;
				
				long hours = timeLeft / 60;
				timeLeft = timeLeft % 60;
				
				string s;
				switch (timerFormat)
                {
                    case TimerFormat.HMS:
                        s = hours.ToString("D2") + "h : " + timeLeft.ToString("D2") + "m : " + sec.ToString("D2") + "s";
                        break;
                    case TimerFormat.HMSNoExtensions:
                        s = hours.ToString("D2") + ":" + timeLeft.ToString("D2") + ":" + sec.ToString("D2");
                        break;
                    case TimerFormat.HM1:
                        // HM1 switches to minutes and seconds under an hour: 3725 s gives 01h:02m,
                        // and 125 s gives 02m:05s.
                        if (hours > 0) s = hours.ToString("D2") + "h:" + timeLeft.ToString("D2") + "m";
                        else s = timeLeft.ToString("D2") + "m:" + sec.ToString("D2") + "s";
                        break;
                    case TimerFormat.SS:
                        // Count-up example: a duration of 30 with 12 s left shows 18.
                        if(countUpTimer)
                            s = ((int)(duration - (finalTime - curTime)))+ "";
                        else
                            s = ((int)(finalTime - curTime)) + "";
                        break;
                    // Formats without a case here, such as MS, leave the text empty.
                    default:
                        s = "";
                        break;
                }
                

				if(!dontUpdateLabel) timerLabel.text = s;
			}else{
				// Marking the timer finished before raising the event keeps this branch from
				// firing again.
				_finishedTimer = true;
                RaiseOnTimerEnd();
            }
		}

        

	}

    /// <summary>
    /// Computes the same hour, minute and second split on demand from the current curTime and
    /// finalTime; HM1 and SS have no case and return an empty string.
    /// </summary>
    public string GetTimeFormatted(TimerFormat format = TimerFormat.HMS)
    {
        long timeLeft = (long)(finalTime - curTime) / 60;
        long sec = (long)(finalTime - curTime) % 60;
        
        long hours = timeLeft / 60;
        timeLeft = timeLeft % 60;
        
        string s = "";
        if (format == TimerFormat.HMS)
            s = hours.ToString("D2") + "h : " + timeLeft.ToString("D2") + "m : " + sec.ToString("D2") + "s";
        else if (format == TimerFormat.HMSNoExtensions)
            s = hours.ToString("D2") + ":" + timeLeft.ToString("D2") + ":" + sec.ToString("D2");
        else if (format == TimerFormat.MS)
            s = timeLeft.ToString("D2") + "m : " + sec.ToString("D2") + "s";
        else if (format == TimerFormat.MSNoExtenions)
            s = timeLeft.ToString("D2") + ":" + sec.ToString("D2");
        return s;
    }

	/// <summary>
	/// Update does not run while paused, so on resume curTime is reset from the wall or server
	/// clock to cover the paused interval.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (ignoreAppPause == false) {
			if (!pause) {
				curTime = PSUtil.GetCurrentTimestamp();
				if (useServerTime) curTime = System.Convert.ToDouble(Game.ServerTime);
            }
		}
	}

	/// <summary>
	/// Switches the clock source at runtime and moves curTime to server time; finalTime is compared
	/// against it, so it needs to be a server-clock value too.
	/// </summary>
	public void SetToUseServerTime()
	{
		useServerTime = true;
		curTime = Game.ServerTime;
	}
}
