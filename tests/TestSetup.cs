using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game runs on one frame loop with static state, as in Unity: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh frame loop and its own player folders.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string Folder;

	protected GameTest()
	{
		Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Folder, "persistent"));
		Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Path.Combine(Folder, "streaming"));
		FrameLoop.Reset();
		// The game caches these for the life of the process, as a device never changes them.
		ZallaVan.ObsaRioAssetLoader.Instance._assetBundles = null;
		typeof(Util).GetField("persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
		IntentReceiver.internalPath = string.Empty;
	}

	public void Dispose()
	{
		FrameLoop.Reset();
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
