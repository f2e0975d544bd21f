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
