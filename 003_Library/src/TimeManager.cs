/*
 * Keeps a server-synced clock. On resume it sends a "getTime" request to the game server unless a
 * time is already held. CheckAndUpdateTime stores an incoming time, which then ticks up by one
 * each second.
 */
using System;
using UnityEngine;

public class TimeManager : MonoBehaviour
{
	public static TimeManager Instance;

	private long curTime = 0L;

	public bool timeFetched;

	public static Action OnServerTimeFetched;

	public static void RaiseOnServerTimeFetched()
	{
		if (OnServerTimeFetched != null)
		{
			OnServerTimeFetched();
		}
	}

	private void Awake()
	{
		Instance = this;
		GameEvents.OnApplicationResumed += GetTimeFromServer;
	}

	public static long ServerTime
	{
		get
		{
			return Instance.curTime;
		}
	}

	/// <summary>
	/// Pausing clears timeFetched, so the next resume asks the server again.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			timeFetched = false;
		}
	}

	public void GetTimeFromServer()
	{
		if (curTime == 0L || !timeFetched)
		{
			JSONObject jSONObject = new JSONObject();
			ConnectionWrapper.Conn.SendRequest(Constants.GAME_SERVER, "getTime", "game", jSONObject);
		}
	}

	public static void CheckAndUpdateTime(long time)
	{
		if (Instance != null)
		{
			Instance.UpdateTime(time);
		}
	}

	/// <summary>
	/// Accepts only times at least 5 ahead of curTime. With curTime 100, a time of 103 is ignored,
	/// and 105 is stored and restarts the one-second ticker.
	/// </summary>
	private void UpdateTime(long time)
	{
		if (time - curTime >= 5)
		{
			curTime = time;
			timeFetched = true;
			CancelInvoke("IncrementTime");
			InvokeRepeating("IncrementTime", 1f, 1f);
		}
	}

	private void IncrementTime()
	{
		curTime++;
	}
}
