using System;
using System.Reflection;

/// <summary>Sets and reads the private fields that the Inspector or a scene would fill.</summary>
internal static class PrivateFields
{
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	static FieldInfo Find(Type type, string name)
	{
		for (var t = type; t != null; t = t.BaseType)
		{
			var f = t.GetField(name, All);
			if (f != null) return f;
		}
		throw new MissingFieldException(type.Name, name);
	}

	public static T Set<T>(this T target, string name, object value) where T : class
	{
		Find(target.GetType(), name).SetValue(target, value);
		return target;
	}

	public static void SetStatic(Type type, string name, object value) => Find(type, name).SetValue(null, value);
	public static object Get(object target, string name) => Find(target.GetType(), name).GetValue(target);
	public static object GetStatic(Type type, string name) => Find(type, name).GetValue(null);
}

/// <summary>Puts the server-sent runtime values and experiment variants in place, and the scene's UIController.</summary>
internal static class ServerValues
{
	internal static readonly System.Collections.Generic.List<string> RuntimeKeys = new System.Collections.Generic.List<string>();
	internal static readonly System.Collections.Generic.List<string> ExperimentNames = new System.Collections.Generic.List<string>();

	public static void Runtime(string key, string value)
	{
		RuntimeKeys.Add(key);
		PrivateFields.SetStatic(typeof(RuntimeWrapper), "dataLoaded", true);
		((JSONObject)PrivateFields.GetStatic(typeof(RuntimeWrapper), "runtimeJson")).SetField(key, value);
	}

	public static void Experiment(string name, int variant)
	{
		ExperimentNames.Add(name);
		PrivateFields.SetStatic(typeof(ExperimentWrapper), "expLoaded", true);
		var map = (System.Collections.Generic.Dictionary<string, Experiment>)PrivateFields.GetStatic(typeof(ExperimentWrapper), "_experimentsMap");
		map[name] = new Experiment().Set("expName", name).Set("chosenVariant", variant).Set("version", -1);
	}

	/// <summary>The scene's UIController, not awake (its start-up is the host's job).</summary>
	public static UIController Controller()
	{
		var go = new UnityEngine.GameObject("UIController");
		go.SetActive(false);
		var ui = go.AddComponent<UIController>();
		ui.mlGameList = new System.Collections.Generic.List<MultiPlayerGame>();
		ui.compGameList = new System.Collections.Generic.List<MultiPlayerGame>();
		ui.randomPlayersFromServer = new JSONObject("[]");
		foreach (var list in new[] { "ymList", "tmList" })
			if (PrivateFields.GetStatic(typeof(UIController), list) == null)
				PrivateFields.SetStatic(typeof(UIController), list, new System.Collections.Generic.List<MultiPlayerGame>());
		UIController.instance = ui;
		PrivateFields.SetStatic(typeof(Game), "blockedRefids", new System.Collections.Generic.HashSet<string>());
		PrivateFields.SetStatic(typeof(Game), "blockedByRefids", new System.Collections.Generic.HashSet<string>());
		return ui;
	}

	/// <summary>Server clock at the given time; Clear hands back the local clock.</summary>
	public static void ServerClock(long time)
	{
		if (TimeManager.Instance == null) new UnityEngine.GameObject("TimeManager").AddComponent<TimeManager>();
		Game.ServerTime = time;
	}

	public static void ClearServerClock() => PrivateFields.SetStatic(typeof(Game), "serverTime", 0L);
}

/// <summary>
/// GameTest with the game's cached file folders pointed at this test's folder: the game caches the player folder
/// once (Util), and the native side's folder (IntentReceiver), as a device never changes them.
/// </summary>
public abstract class ServerValuesTest : GameTest, IDisposable
{
	protected ServerValuesTest()
	{
		PrivateFields.SetStatic(typeof(Util), "persistentDataPath", "");
		IntentReceiver.internalPath = string.Empty;
	}

	/// <summary>Takes back the runtime values and experiments the test put in place.</summary>
	public new void Dispose()
	{
		var runtime = (JSONObject)PrivateFields.GetStatic(typeof(RuntimeWrapper), "runtimeJson");
		foreach (var key in ServerValues.RuntimeKeys) runtime.RemoveField(key);
		var experiments = (System.Collections.Generic.Dictionary<string, Experiment>)PrivateFields.GetStatic(typeof(ExperimentWrapper), "_experimentsMap");
		foreach (var name in ServerValues.ExperimentNames) experiments.Remove(name);
		ServerValues.RuntimeKeys.Clear();
		ServerValues.ExperimentNames.Clear();
		PrivateFields.SetStatic(typeof(Util), "persistentDataPath", "");
		base.Dispose();
	}
}
