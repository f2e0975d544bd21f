using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// The game runs on one frame loop with static state, as in Unity: tests run one at a time, in a
// fixed order, so that a run here and a run in CI see the same state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("OrderedTests", "Tests")]
[assembly: TestCaseOrderer("OrderedTests", "Tests")]

public class OrderedTests : ITestCollectionOrderer, ITestCaseOrderer
{
	public OrderedTests(IMessageSink sink) { }

	public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		=> collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);

	public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
		=> testCases.OrderBy(t => t.DisplayName, StringComparer.Ordinal);
}

static class TestServers
{
	/// <summary>Where the server settings point: a free port on this machine, closed but while a test's own listener (the servers' stand-in) is on it.</summary>
	public static string Root { get; private set; }

	/// <summary>
	/// A port nothing listens at, below the ports Linux gives outgoing connections (32768 up): a port from that range may be
	/// an outgoing connection's own, of this run or another, when a test's listener wants it.
	/// </summary>
	public static int FreePort()
	{
		var random = new System.Random();
		while (true)
		{
			int port = random.Next(10000, 32768);
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
			try { probe.Start(); probe.Stop(); return port; }
			catch (System.Net.Sockets.SocketException) { }
		}
	}

	/// <summary>
	/// Server settings are read once per process: unless a run sets them, they point at a port on this machine
	/// that nothing listens at, so a job that syncs in passing sends nothing beyond it.
	/// </summary>
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void PointServersAtThisMachine()
	{
		Root = "http://127.0.0.1:" + FreePort() + "/";
		// GAME_SERVER_URL and GAME_SERVER_UPLOAD_URL point at the listeners of the tests that play the server
		// (GameProfileTests, DebugUploadTests).
		foreach (var setting in new[] { "LOGIN_SERVER_LOGIN", "LOGIN_SERVER_REST",
			"CONFIG_SERVER", "TRACKING_SERVER", "ADJUST_URL", "ADJUST_IMPRESSION_URL", "CDN_SERVER", "ASSETS_SERVER",
			"QUESTS_CDN_SERVER", "QUESTS_SERVER", "ONLINE_DICTIONARY_SERVER", "DICTIONARY_SERVER", "IMAGES_SERVER",
			"VERSUS_STATS_SERVER", "PIPELINE_SERVER", "API_SERVER", "FRIENDS_SYNC_SERVER", "UPLOADS_SERVER", "AD_SIGNATURE_SERVER" })
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(setting)))
				Environment.SetEnvironmentVariable(setting, Root + setting.ToLowerInvariant() + "/");
	}
}

/// <summary>The wall time a test's wait for work done on its own time (replies, background work) gives it before it fails: only a
/// hang reaches it, also on a loaded machine.</summary>
static class Waits
{
	public const int Seconds = 300;
}

/// <summary>
/// Game code a test runs between frames, run as on Unity's main thread: what it starts in the background (a worker whose
/// completion logs through the game's one shared log builder, say) completes in a frame, not on another thread beside the test.
/// The test's own context is put back after: set in a test's constructor, the frame loop's would be wrapped by the test
/// framework, which then waits for work that no frame may run.
/// </summary>
static class MainThread
{
	public static void Run(Action gameCode)
	{
		var outer = System.Threading.SynchronizationContext.Current;
		FrameLoop.MakeMainThread();
		try { gameCode(); }
		finally { System.Threading.SynchronizationContext.SetSynchronizationContext(outer); }
	}
}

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
		// An earlier start's experiments (the variants the servers' stand-in gave) are not held against this test.
		ExperimentTests.ForgetExperiments();
		// A worker thread left over from an earlier test may have made the dispatcher during the reset.
		var dispatcher = typeof(commonInfra.Unity.PSThreadDispatcher);
		dispatcher.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var pending = (System.Collections.Generic.Queue<Action>)dispatcher.GetField("pending", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		lock (pending) pending.Clear();
		// The game's static events still hold the handlers of an earlier test's objects, gone with its frame loop
		// (each TimeManager asks the server's time on every resume): only the handlers of live objects stay.
		foreach (var f in typeof(GameEvents).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			if (f.GetValue(null) is Delegate handlers)
				f.SetValue(null, handlers.GetInvocationList().Where(h => !(h.Target is UnityEngine.Object o) || o != null).Aggregate((Delegate)null, (all, h) => Delegate.Combine(all, h)));
	}

	public void Dispose()
	{
		FrameLoop.Reset();
		try { Directory.Delete(Folder, true); } catch (IOException) { }
	}
}
