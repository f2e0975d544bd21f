using System.Reflection;
using UnityEngine;

/// <summary>What the scene and a fresh start hold for the part-2 tests.</summary>
public static class Part2Kit
{
	/// <summary>
	/// Util keeps the persistent folder it first read; each test has its own, so the cache is dropped.
	/// </summary>
	public static void UseThisTestsFolder()
	{
		typeof(Util).GetField("persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
	}

	/// <summary>Runs frames until the condition holds, giving real time to work done off the frame loop (HTTP).</summary>
	public static bool RunUntil(System.Func<bool> until, int milliseconds = 5000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!until() && clock.ElapsedMilliseconds < milliseconds)
		{
			FrameLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return until();
	}

	/// <summary>The scene's connection, its requests handed to the native bridge, which is silent off Android.</summary>
	public static ConnectionWrapper SilentConnection()
	{
		var conn = new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();
		conn.nativeSwitch = true;
		return conn;
	}

	/// <summary>Scene singletons the profile code reads through their instance.</summary>
	public static void ProfileScene()
	{
		UseThisTestsFolder();
		new GameObject("TimeManager").AddComponent<TimeManager>();
		new GameObject("ResponseTimeTraining").AddComponent<ResponseTimeTraining>();
	}
}
