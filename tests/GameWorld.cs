using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tests from a fresh start: a fresh frame loop and player folders (GameTest), and the game's per-process file caches
/// pointed at this test's folders, as a fresh start of the game would find them.
/// </summary>
public abstract class FreshStartTest : GameTest
{
	protected FreshStartTest()
	{
		typeof(Util).GetField("persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
		ZallaVan.ObsaRioAssetLoader.Instance._assetBundles?.Clear();
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
	}
}

/// <summary>
/// What the scene and the server give the game before a job runs: scene objects built as a scene
/// would hold them, runtime settings and experiments as their server replies set them, the server clock.
/// </summary>
static class GameWorld
{
	/// <summary>Runtime settings through the game's own runtime sync reply ("key,value" entries).</summary>
	public static void Runtime(params string[] entries)
	{
		RuntimeWrapper.GetRuntimeString("");
		var inner = new JSONObject();
		inner.AddField("r", string.Join(";", entries));
		var d = new JSONObject();
		d.AddField("runtime", Escaped(inner));
		d.AddField("lastSync", Game.ServerTime.ToString());
		RuntimeWrapper.RespHandler(Reply("runtime", "sync", d));
	}

	/// <summary>Puts the user in an experiment's variant, as a synced allocation leaves it in the experiment map.</summary>
	public static void Experiment(string name, int variant)
	{
		ExperimentWrapper.GetChosenVariant(name);
		var map = (Dictionary<string, Experiment>)typeof(ExperimentWrapper).GetField("_experimentsMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		var exp = new Experiment { ExpName = name, Version = -1 };
		exp.assignVariant(variant);
		map[name] = exp;
	}

	/// <summary>The scene singletons the game reads through their instance fields and no code creates.</summary>
	public static void Scene()
	{
		ServerTime(PSUtil.GetCurrentTimestamp());
		Add<ResponseTimeTraining>();
		Add<LocalNotifHandler>();
		Add<LoadImage>();
		Add<ConnectionWrapper>();
		Add<AnimationManager>();
		Add<FirebaseDynamicLink>();
		var sound = new GameObject("SoundController");
		sound.SetActive(false);
		var sc = sound.AddComponent<SoundController>();
		sc.soundSource = sound.AddComponent<AudioSource>();
		sc.soundSourceBackground = sound.AddComponent<AudioSource>();
		// Each clip reference names its clip in the sounds bundle (the clips themselves are art the stand-in does not carry).
		Bundle("sounds");
		foreach (var f in typeof(SoundController).GetFields())
			if (f.FieldType == typeof(ZallaVan.AssetBundleReference<AudioClip>))
				f.SetValue(sc, new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "sounds", AssetName = f.Name });
		sound.SetActive(true);
	}

	/// <summary>An asset bundle in StreamingAssets (a folder) holding the named prefabs, built empty.</summary>
	public static void Bundle(string bundle, params string[] prefabs)
	{
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, bundle));
		foreach (var prefab in prefabs) AssetBundle.RegisterPrefab(prefab, go => { });
	}

	/// <summary>The profile fields a loaded profile always holds (bingo counters, blocked lists).</summary>
	public static void Profile()
	{
		var flags = BindingFlags.NonPublic | BindingFlags.Static;
		typeof(Game).GetField("wowMomentsStr", flags).SetValue(null, "0$0$0$0");
		typeof(Game).GetField("blockedRefids", flags).SetValue(null, new HashSet<string>());
		Game.BlockedByRefids = new HashSet<string>();
	}

	/// <summary>The content bundle's word list (with its prefixes, explicit words and appended words) loaded as the game loads it.</summary>
	public static void Dictionary(params string[] words)
	{
		string folder = System.IO.Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE);
		System.IO.Directory.CreateDirectory(folder);
		var prefixes = new HashSet<string>();
		foreach (var w in words) for (int i = 1; i <= w.Length; i++) prefixes.Add(w.Substring(0, i));
		string List(IEnumerable<string> items) => "[" + string.Join(",", System.Linq.Enumerable.Select(items, x => "\"" + x + "\"")) + "]";
		string scores = "[" + string.Join(",", System.Linq.Enumerable.Repeat("100", words.Length)) + "]";
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "dictionary.asset"), "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":" + List(words) + ",\"scores\":" + scores + "}");
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "dictionaryAppend.asset"), "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[],\"scores\":[]}");
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "prefixes.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":" + List(prefixes) + "}");
		System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "explicitWords.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[\"damn\"]}");
		// The loader wakes with a background load of the dictionary: let it finish before the test reads the words.
		var loaded = typeof(WordListManager).GetField("dictionaryLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		loaded.SetValue(null, false);
		WarsAssetLoader loader = null;
		MainThread.Run(() => loader = Add<WarsAssetLoader>());
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!(bool)loaded.GetValue(null) && clock.Elapsed.TotalSeconds < Waits.Seconds) System.Threading.Thread.Sleep(2);
		Xunit.Assert.True((bool)loaded.GetValue(null), Waits.Seconds + " s passed waiting for the dictionary's background load");
		System.Threading.Thread.Sleep(20);
		WordListManager.LoadWordDictionaryNew(loader.DictionaryScriptableObject);
	}

	/// <summary>The login scene's UIController with the objects the scene wires into it (as the host builds it).</summary>
	public static UIController UI()
	{
		Scene();
		Profile();
		Bundle("login", "WelcomeScreen");
		var go = new GameObject("UIController");
		go.SetActive(false);
		var ui = go.AddComponent<UIController>();
		ui.mainCamera = new GameObject("Main Camera");
		ui.mainCanvas = new GameObject("Canvas", typeof(RectTransform));
		ui.animatingCanvas = new GameObject("AnimatingCanvas", typeof(RectTransform));
		ui.eventSystem = new GameObject("EventSystem");
		ui.homeCanvas = Add<RectTransform>(ui.mainCanvas, "HomeCanvas").gameObject;
		ui.loadingIconScreen = Add<RectTransform>(ui.mainCanvas, "LoadingIconScreen").gameObject;
		ui.loadingAnimationPanel = Add<RectTransform>(ui.mainCanvas, "LoadingAnimationPanel").gameObject;
		ui.notifPanel = Add<RectTransform>(ui.mainCanvas, "NotifPanel").gameObject;
		ui.notifPanelComp = ui.notifPanel.AddComponent<NotifPanel>();
		Wire(ui.notifPanelComp);
		go.SetActive(true);
		return ui;
	}

	/// <summary>The scene's ad network with its config asset in the content bundle, started with the given mediation.</summary>
	public static global::AdNetwork AdNetwork(int mediation)
	{
		UI();
		Experiment("ad_mediation", mediation);
		string bundle = System.IO.Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE);
		System.IO.Directory.CreateDirectory(bundle);
		System.IO.File.WriteAllText(System.IO.Path.Combine(bundle, "AdNetworkConfig.asset"),
			"{\"m_Script\":\"AdNetworkConfigScripatableObject\",\"_ironSourceConfig\":{\"appKey\":\"key\",\"_bannerAdPosition\":\"bottom\"}}");
		var go = new GameObject("AdNetwork");
		go.SetActive(false);
		var ads = go.AddComponent<global::AdNetwork>();
		Set(ads, "_scripatableObject", new ZallaVan.AssetBundleReference<AdNetworkConfigScripatableObject> { BundleName = WarsAssetLoader.CONTENT_ASSET_BUNDLE, AssetName = "AdNetworkConfig" });
		Set(ads, "topAdBannerBG", new GameObject("BannerBG"));
		go.SetActive(true);
		FrameLoop.Run(2);
		return ads;
	}

	/// <summary>Runs frames until done, what is waited for, holds, giving real work (HTTP) real time, at most Waits.Seconds;
	/// fails there, naming what it waited for, if it does not.</summary>
	public static void RunUntil(string waitedFor, Func<bool> done)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew();
		bool met;
		while (!(met = done()) && watch.Elapsed.TotalSeconds < Waits.Seconds)
		{
			FrameLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		if (!met) Xunit.Assert.Fail(Waits.Seconds + " s passed waiting for " + waitedFor);
	}

	/// <summary>Runs frames until done, what is waited for, holds, at most the frames given (the game's own time); fails
	/// there, naming what it waited for, if it does not.</summary>
	public static void RunFramesUntil(string waitedFor, int frames, Func<bool> done)
	{
		bool met = false;
		FrameLoop.Run(frames, () => met = done());
		if (!met) Xunit.Assert.Fail(frames + " frames passed waiting for " + waitedFor);
	}

	/// <summary>The screen is shown, as it is a frame after it is made: it hears the screens' close event.</summary>
	public static bool Shown(WellaLor.BaseScreen screen) => Array.Exists(GameEvents.OnUiEventCloseScreen?.GetInvocationList() ?? new Delegate[0], d => d.Target == screen);

	/// <summary>A fresh server clock (the scene's TimeManager) set to the given time.</summary>
	public static void ServerTime(long time)
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		Game.ServerTime = time;
	}

	/// <summary>A JSON text inside a string field, escaped as the server sends it (the game strips the backslashes).</summary>
	public static string Escaped(JSONObject inner) => inner.Print(false).Replace("\"", "\\\"");

	public static string Reply(string controller, string action, JSONObject d, bool success = true)
	{
		var j = new JSONObject();
		j.AddField("s", success);
		j.AddField("c", controller);
		j.AddField("a", action);
		j.AddField("d", d);
		return j.Print(false);
	}

	/// <summary>A component on a new active object, its serialized fields filled as the scene file does.</summary>
	public static T Add<T>(GameObject parent = null, string name = null) where T : Component
	{
		// UI components sit on objects with a RectTransform, as in a canvas.
		bool ui = typeof(T) == typeof(RectTransform) || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(typeof(T));
		var go = ui ? new GameObject(name ?? typeof(T).Name, typeof(RectTransform)) : new GameObject(name ?? typeof(T).Name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>
	/// Wires a prefab's references as the prefab file would: every empty GameObject field gets a child object and
	/// every empty field of an engine or UI component type a child carrying that component.
	/// </summary>
	public static void Wire(Component target)
	{
		for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(target) as UnityEngine.Object != null) continue;
				var type = f.FieldType == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : f.FieldType;
				if (type == typeof(GameObject))
					f.SetValue(target, Add<RectTransform>(target.gameObject, f.Name).gameObject);
				else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly != typeof(UIController).Assembly)
				{
					var child = new GameObject(f.Name, typeof(RectTransform));
					child.transform.SetParent(target.transform, false);
					f.SetValue(target, child.GetComponent(type) ?? child.AddComponent(type));
				}
			}
	}

	public static void Set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	public static object Get(object target, string field)
	{
		for (var t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(target is Type ? null : target);
		}
		throw new MissingFieldException(target.ToString(), field);
	}
}
