using System;
using System.Reflection;

/// <summary>Sets and reads the private fields that the Inspector or a scene would fill.</summary>
internal static class Part3Fields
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
internal static class Part3Game
{
	internal static readonly System.Collections.Generic.List<string> RuntimeKeys = new System.Collections.Generic.List<string>();
	internal static readonly System.Collections.Generic.List<string> ExperimentNames = new System.Collections.Generic.List<string>();

	public static void Runtime(string key, string value)
	{
		RuntimeKeys.Add(key);
		Part3Fields.SetStatic(typeof(RuntimeWrapper), "dataLoaded", true);
		((JSONObject)Part3Fields.GetStatic(typeof(RuntimeWrapper), "runtimeJson")).SetField(key, value);
	}

	public static void Experiment(string name, int variant)
	{
		ExperimentNames.Add(name);
		Part3Fields.SetStatic(typeof(ExperimentWrapper), "expLoaded", true);
		var map = (System.Collections.Generic.Dictionary<string, Experiment>)Part3Fields.GetStatic(typeof(ExperimentWrapper), "_experimentsMap");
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
			if (Part3Fields.GetStatic(typeof(UIController), list) == null)
				Part3Fields.SetStatic(typeof(UIController), list, new System.Collections.Generic.List<MultiPlayerGame>());
		UIController.instance = ui;
		Part3Fields.SetStatic(typeof(Game), "blockedRefids", new System.Collections.Generic.HashSet<string>());
		Part3Fields.SetStatic(typeof(Game), "blockedByRefids", new System.Collections.Generic.HashSet<string>());
		return ui;
	}

	/// <summary>Server clock at the given time; Clear hands back the local clock.</summary>
	public static void ServerClock(long time)
	{
		if (TimeManager.Instance == null) new UnityEngine.GameObject("TimeManager").AddComponent<TimeManager>();
		Game.ServerTime = time;
	}

	public static void ClearServerClock() => Part3Fields.SetStatic(typeof(Game), "serverTime", 0L);
}

/// <summary>
/// GameTest with the game's cached file folders pointed at this test's folder: the game caches the player folder
/// once (Util), and the native side's folder (IntentReceiver), as a device never changes them.
/// </summary>
public abstract class Part3Test : GameTest, IDisposable
{
	protected Part3Test()
	{
		Part3Fields.SetStatic(typeof(Util), "persistentDataPath", "");
		IntentReceiver.internalPath = string.Empty;
	}

	/// <summary>Takes back the runtime values and experiments the test put in place.</summary>
	public new void Dispose()
	{
		var runtime = (JSONObject)Part3Fields.GetStatic(typeof(RuntimeWrapper), "runtimeJson");
		foreach (var key in Part3Game.RuntimeKeys) runtime.RemoveField(key);
		var experiments = (System.Collections.Generic.Dictionary<string, Experiment>)Part3Fields.GetStatic(typeof(ExperimentWrapper), "_experimentsMap");
		foreach (var name in Part3Game.ExperimentNames) experiments.Remove(name);
		Part3Game.RuntimeKeys.Clear();
		Part3Game.ExperimentNames.Clear();
		Part3Fields.SetStatic(typeof(Util), "persistentDataPath", "");
		base.Dispose();
	}
}
