/*
 * Keeps one shared countdown to a daily berserk window that opens at
 * Runtime.LeaderboardBerserkModeStartTimeSeconds and lasts
 * Runtime.LeaderboardBerserkModeDurationSeconds, measured in seconds since the start of the
 * server-time day. The first read of Instance runs SetTimer, which adds a Timer component to the
 * leaderboard UI object and points it at whichever boundary comes next. When that timer ends,
 * StartBerserkMode re-arms it for the window's end, and EndBerserkMode marks the window over. Each
 * transition raises a static event. OnApplicationPause must be called on resume so the countdown
 * is rebuilt from fresh server time.
 */
using System;
using Library;

public class BerserkModeTimer
{
	private Timer _timer;
	
	//***** Event Action
	public static event Action OnBerserkModeStarted;
	private void RaiseOnBerserkModeStarted()
	{
		OnBerserkModeStarted?.Invoke();
	}
	
	public static event Action OnBerserkModeOver;
	private void RaiseOnBerserkModeOver()
	{
		OnBerserkModeOver?.Invoke();
	}
	
	//***** Class Public Properties
	private static BerserkModeTimer _instance;
	public static BerserkModeTimer Instance
	{
		get
		{
			// Lazy creation also arms the timer, so reading Instance adds a Timer component to the
			// leaderboard UI object and needs that object to exist.
			if (_instance == null)
			{
				_instance = new BerserkModeTimer();
				_instance.SetTimer();
			}
			
			return _instance;
		}
	}

	~BerserkModeTimer()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Both flags false means the countdown is to the window's start; started and not ended means
	/// it runs to the end; ended means no countdown is running.
	/// </summary>
	public bool HasBerserkModeTimeStarted { get; private set; }
	
	public bool HasBerserkModeTimeEnded { get; private set; }
	
	//***** Class Private methods
	private void SetTimer()
	{
		var serverTime = PSUtil.ConvertTimestampToDateTime(Game.ServerTime);
		// Time of day in seconds, e.g. 09:30 gives 34200; all window bounds are compared on this
		// daily scale.
		var serverTimeSeconds = (serverTime - serverTime.Date).TotalSeconds;
		double leaderboardBerserkModeEndTimeSeconds =
			 Runtime.LeaderboardBerserkModeStartTimeSeconds + Runtime.LeaderboardBerserkModeDurationSeconds;
         _timer = LeaderboardUIManager.instance.gameObject.AddComponent(typeof(Timer)) as Timer;
         _timer.dontUpdateLabel = true;
         _timer.SetToUseServerTime();
		
		// Example with start 36000 and duration 3600: at 34200 the timer ends 1800 s from now and
		// fires StartBerserkMode; at 36900 it ends 2700 s from now and fires EndBerserkMode; at
		// 39600 or later the window is over for the day.
		if (serverTimeSeconds >= 0 && serverTimeSeconds < Runtime.LeaderboardBerserkModeStartTimeSeconds)
		{
			var diffSeconds = Runtime.LeaderboardBerserkModeStartTimeSeconds - serverTimeSeconds;
			_timer.finalTime = Game.ServerTime + diffSeconds;
			_timer.OnTimerEnd += StartBerserkMode;
			HasBerserkModeTimeStarted = false;
			HasBerserkModeTimeEnded = false;
		}
		else if (serverTimeSeconds >= Runtime.LeaderboardBerserkModeStartTimeSeconds &&
		         serverTimeSeconds < leaderboardBerserkModeEndTimeSeconds)
		{
			var diffSeconds = leaderboardBerserkModeEndTimeSeconds - serverTimeSeconds;
			_timer.finalTime = Game.ServerTime + diffSeconds;
			_timer.OnTimerEnd += EndBerserkMode;
			HasBerserkModeTimeStarted = true;
			HasBerserkModeTimeEnded = false;
		}
		else
		{
			LeaderboardUIManager.DestoryBerskModeTimer();
			HasBerserkModeTimeStarted = false;
			HasBerserkModeTimeEnded = true;
		}
		
		// The timer is enabled only when there is a boundary left to count down to.
		if (!HasBerserkModeTimeEnded)
		{
			_timer.enabled = true;
		}

		// If the last pause fell on an earlier day than the current server time, berserk values
		// from that day are cleared.
		if (Util.GetDayDiffBetweenTimestamps(Game.LastPauseTime, Game.ServerTime) > 0)
		{
			Game.ResetBerserkValues();
		}
	}

	private void StartBerserkMode()
	{
		// Unsubscribes before the timer is replaced, so this handler cannot fire twice.
		_timer.OnTimerEnd -= StartBerserkMode;
		LeaderboardUIManager.DestoryBerskModeTimer();
		
		_timer = LeaderboardUIManager.instance.gameObject.AddComponent(typeof(Timer)) as Timer;
		_timer.dontUpdateLabel = true;
		_timer.SetToUseServerTime();
		var serverTime = PSUtil.ConvertTimestampToDateTime(Game.ServerTime);
		var serverTimeSeconds = (serverTime - serverTime.Date).TotalSeconds;
		double leaderboardBerserkModeEndTimeSeconds =
			Runtime.LeaderboardBerserkModeStartTimeSeconds + Runtime.LeaderboardBerserkModeDurationSeconds;
		// The end offset is recomputed from current server time rather than assumed to be the full
		// duration, so a late-firing start timer still ends on schedule.
		var diffSeconds = leaderboardBerserkModeEndTimeSeconds - serverTimeSeconds;
		_timer.finalTime = Game.ServerTime + diffSeconds;
        _timer.OnTimerEnd += EndBerserkMode;
		HasBerserkModeTimeStarted = true;
		HasBerserkModeTimeEnded = false;
		
		Game.ResetBerserkValues();
		
		RaiseOnBerserkModeStarted();
	}
	
	private void EndBerserkMode()
	{
		_timer.OnTimerEnd -= EndBerserkMode;

		LeaderboardUIManager.DestoryBerskModeTimer();
		HasBerserkModeTimeStarted = false;
		HasBerserkModeTimeEnded = true;
		
		RaiseOnBerserkModeOver();
	}
	
	//***** Public methods
	public string GetTimeFormatted(TimerFormat format)
	{
		// Returns an empty string once the window has ended, since no countdown is running then.
		if (!HasBerserkModeTimeEnded)
		{
			return _timer.GetTimeFormatted(format);
		}

		return "";
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false) //resuming
		{
			// Old handlers are detached and the old timer dropped only while one is running;
			// SetTimer then chooses the phase again from fresh server time.
			if (!HasBerserkModeTimeEnded)
			{
				_timer.OnTimerEnd -= StartBerserkMode;
				_timer.OnTimerEnd -= EndBerserkMode;
				LeaderboardUIManager.DestoryBerskModeTimer();
			}

			SetTimer();
		}
	}
}
