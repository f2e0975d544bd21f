using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Shared setup: remote config through the game's own sync reply, scene singletons.</summary>
public static class SharedFixture
{
	/// <summary>Feeds a successful runtime sync reply ("key,value;...") to the handler the transport routes it to.</summary>
	public static void SyncRuntimes(string pairs, long serverTime = 0)
	{
		Clock();
		string inner = "{\"r\":\"" + pairs + "\"}";
		string reply = "{\"a\":\"sync\",\"s\":true,\"d\":{\"runtime\":\"" + inner.Replace("\"", "\\\"") + "\",\"lastSync\":\"" +
			(serverTime == 0 ? PSUtil.GetCurrentTimestamp() : serverTime) + "\"}}";
		RuntimeWrapper.RespHandler(reply);
	}

	/// <summary>The scene's UIController as the game reads it through instance, with the network up; its Awake
	/// (the whole login start) is not run: StartTests runs it.</summary>
	public static UIController UIController()
	{
		// A fresh scene: only its own objects listen for economy refreshes, not those of scenes torn down before.
		GameEvents.OnQuickRefreshEconomy = null;
		GameEvents.OnRefreshEconomyWithAnim = null;
		var go = new GameObject("UIController");
		go.SetActive(false);
		var ui = go.AddComponent<UIController>();
		ui.networkAvailable = true;
		ui.mlGameList = new List<MultiPlayerGame>();
		global::UIController.instance = ui;
		return ui;
	}

	public static void SetStatic(Type type, string field, object value) =>
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);

	public static void SetField(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);

	public static object GetField(object target, string field) =>
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);

	/// <summary>Sets the player's move count without the setter's milestone work (best-match rebuild needs the login scene).</summary>
	public static void SetTotalTurnCount(int turns) => SetStatic(typeof(Game), "totalTurnCount", turns);

	/// <summary>The scene's TimeManager, which holds the server clock, synced to now.</summary>
	public static void Clock()
	{
		if (TimeManager.Instance != null) return;
		new GameObject("TimeManager").AddComponent<TimeManager>();
		Game.ServerTime = Now;
	}

	/// <summary>Util keeps the save folder it first read; each test has its own, so point Util at this test's.</summary>
	public static void FreshSaves() => SetStatic(typeof(Util), "persistentDataPath", null);

	/// <summary>The shipped asset bundles (folders under streaming assets), loaded afresh from this test's folder.</summary>
	public static void Bundles(params string[] names)
	{
		ZallaVan.ObsaRioAssetLoader.Instance._assetBundles = null;
		foreach (var name in names) System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, name));
	}

	/// <summary>The toaster prefab from the shipped "common" bundle and the canvas it shows on (Toaster.instance is the last shown).</summary>
	public static void Toasters(UIController ui)
	{
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, "common"));
		AssetBundle.RegisterPrefab("Toaster", go =>
		{
			var toaster = go.AddComponent<Toaster>();
			go.AddComponent<CanvasGroup>();
			toaster.toasterText = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
			toaster.toasterText.transform.SetParent(go.transform);
			foreach (var kind in new[] { "success", "error", "warning", "info" })
			{
				var child = new GameObject(kind);
				child.SetActive(false);
				child.transform.SetParent(go.transform);
				typeof(Toaster).GetField(kind).SetValue(toaster, child);
			}
		});
		ui.animatingCanvas = new GameObject("AnimatingCanvas");
		Toaster.instance = null;
	}

	public static long Now => PSUtil.GetCurrentTimestamp();

	/// <summary>The scene's SoundController with its two sources and the tap clip from the shipped sounds bundle.</summary>
	public static SoundController Sound()
	{
		var go = new GameObject("SoundController");
		go.SetActive(false);
		var sound = go.AddComponent<SoundController>();
		sound.soundSource = go.AddComponent<AudioSource>();
		sound.soundSourceBackground = go.AddComponent<AudioSource>();
		sound.soundSourceBackground.clip = new AudioClip();
		// The clips' bundle as shipped (the stand-in's art is a placeholder).
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, "sounds"));
		System.IO.File.WriteAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "sounds", "tap.wav"), "");
		sound.tap = new ZallaVan.AssetBundleReference<AudioClip> { BundleName = "sounds", AssetName = "tap" };
		go.SetActive(true);
		return sound;
	}
}

/// <summary>Tests that put state back: the game keeps much of its state in statics for the whole process, so the values these
/// tests change that other areas read are put back afterwards, and the asset loader's bundle cache (pointing at
/// this test's deleted folder) is dropped. CleanUp drops whatever else a test set.</summary>
public abstract class StateRestoringTest : GameTest, System.IDisposable
{
	private readonly bool adsUp = AdNetwork.isSdkInitialised;
	private readonly long freePowerupAt = Game.LastPowerupRewardVideoWatchTime;
	private readonly WeeklyQuest weeklyQuest = WeeklyQuests.CurrentQuest;
	private readonly int cash = Economy.TotalCash;
	private readonly int turns = Game.TotalTurnCount;
	private readonly bool payer = Game.IsPayer;
	private readonly string syncId = UserWrapper.SyncId;
	private readonly long lastLaunch = Game.LastLaunchTime;
	private readonly string created = Game.Created;
	private readonly bool subscriber = Game.IsSubscriber;
	private readonly bool ruxFlows = LocalSessionDataManager.RuxFlowsEnabled;
	private readonly int level = LevelProgressionManager.CurrentLevel, levelsOn = LevelProgressionManager.ManagerData.EnableFlag;

	public new void Dispose()
	{
		ZallaVan.ObsaRioAssetLoader.Instance._assetBundles = null;
		CleanUp();
		AdNetwork.isSdkInitialised = adsUp;
		Game.LastPowerupRewardVideoWatchTime = freePowerupAt;
		WeeklyQuests.CurrentQuest = weeklyQuest;
		Economy.AddCash(cash - Economy.TotalCash);
		SharedFixture.SetTotalTurnCount(turns);
		Game.IsPayer = payer;
		UserWrapper.SyncId = syncId;
		Game.LastLaunchTime = lastLaunch;
		Game.Created = created;
		Game.IsSubscriber = subscriber;
		LocalSessionDataManager.RuxFlowsEnabled = ruxFlows;
		LevelProgressionManager.CurrentLevel = level;
		LevelProgressionManager.ManagerData.EnableFlag = levelsOn;
		base.Dispose();
	}

	protected virtual void CleanUp() { }
}
