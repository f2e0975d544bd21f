using System.Reflection;
using UnityEngine;

/// <summary>What the scene and a fresh start hold for the tests that use them.</summary>
public static class SceneKit
{
	/// <summary>
	/// Util keeps the persistent folder it first read; each test has its own, so the cache is dropped.
	/// </summary>
	public static void UseThisTestsFolder()
	{
		typeof(Util).GetField("persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
	}

	/// <summary>The scene's connection, its requests handed to the native bridge, which is silent off Android.</summary>
	public static ConnectionWrapper SilentConnection()
	{
		var conn = new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();
		conn.nativeSwitch = true;
		return conn;
	}

	/// <summary>
	/// The word list as the game loads it from its content bundle: these words (score 120 each) and
	/// all their prefixes, no explicit or extra words.
	/// </summary>
	public static void Dictionary(params string[] words)
	{
		var holder = new GameObject("WarsAssetLoader");
		holder.SetActive(false);
		var loader = holder.AddComponent<WarsAssetLoader>();
		WarsAssetLoader.instance = loader;
		var prefixes = new System.Collections.Generic.HashSet<string>();
		foreach (string w in words)
			for (int i = 1; i <= w.Length; i++) prefixes.Add(w.Substring(0, i));
		var prefixList = ScriptableObject.CreateInstance<StringListScriptableObject>();
		prefixList.arr = new System.Collections.Generic.List<string>(prefixes).ToArray();
		var explicitList = ScriptableObject.CreateInstance<StringListScriptableObject>();
		explicitList.arr = new string[0];
		typeof(WarsAssetLoader).GetField("prefixScriptableObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loader, prefixList);
		typeof(WarsAssetLoader).GetField("explicitWordsScriptableObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loader, explicitList);
		var noExtraWords = ScriptableObject.CreateInstance<DictionaryScriptableObject>();
		noExtraWords.words = new string[0];
		noExtraWords.scores = new int[0];
		typeof(WarsAssetLoader).GetField("dictionaryAppendScriptableObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loader, noExtraWords);
		var dictionary = ScriptableObject.CreateInstance<DictionaryScriptableObject>();
		dictionary.words = words;
		dictionary.scores = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(120, words.Length));
		WordListManager.LoadWordDictionaryNew(dictionary);
	}

	/// <summary>The scene's sound player, its tap and panel sounds in a bundle under streaming assets.</summary>
	public static SoundController Sound()
	{
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, "part2sounds"));
		var sound = new GameObject("SoundController").AddComponent<SoundController>();
		sound.soundSource = sound.gameObject.AddComponent<AudioSource>();
		sound.tap = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "part2sounds", AssetName = "tap" };
		sound.moreOpen = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "part2sounds", AssetName = "moreOpen" };
		sound.moreClose = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "part2sounds", AssetName = "moreClose" };
		return sound;
	}

	/// <summary>As before the first server reply: the game's clock is the device's again (for the tests after).</summary>
	public static void ForgetServerTime()
	{
		Game.ServerTime = 0;
	}

	/// <summary>Scene singletons the profile code reads through their instance.</summary>
	public static void ProfileScene()
	{
		UseThisTestsFolder();
		new GameObject("TimeManager").AddComponent<TimeManager>();
		new GameObject("ResponseTimeTraining").AddComponent<ResponseTimeTraining>();
		// At start the game loads the saved profile; a new player has none.
		Game.LoadGameData();
	}

	/// <summary>What the database holds at path, read as the game reads it: a value listener's first snapshot.</summary>
	public static object DatabaseNode(string path)
	{
		object node = null;
		System.EventHandler<Firebase.Database.ValueChangedEventArgs> read = (sender, args) => node = args.Snapshot.Value;
		var reference = Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference(path);
		reference.ValueChanged += read;
		reference.ValueChanged -= read;
		return node;
	}
}
