/*
 * Tests how NativeCallbackManager handles callback strings taken from native storage, and, in a
 * second class, that PSGameManager writes registered managers to dummyInfo.dat. Entries have the
 * form Class.Method:args and are joined by underscores. Only NativeCallbackManager entries run,
 * and UpdateUserConsent with args like true$pipl:7 raises OnUserConsentUpdated with the flag and
 * the reason pipl.
 */
using UnityEngine;
using Xunit;

public class NativeBridgeTests : GameTest
{
	// The bridge starts once a run: a fresh one has not started yet.
	public NativeBridgeTests() => typeof(NativeCallbackManager).GetField("_isInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);

	[Fact]
	public void ConsentFromNativeStorageWaitsForTheAdSdkThenIsRaised()
	{
		AdNetwork.isSdkInitialised = false;
		bool? consent = null; string reason = null;
		GameEvents.OnUserConsentUpdated = (granted, why) => { consent = granted; reason = why; };
		var go = new GameObject("NativeCallbackManager");
		var bridge = go.AddComponent<NativeCallbackManager>();
		// Arrives before Start: queued.
		bridge.ParseInfoFromStorageAndExecuteCallBacks("NativeCallbackManager.UpdateUserConsent:true$pipl:7");
		// Sixty frames with the SDK flag still false: the queued call must keep waiting.
		FrameLoop.Run(60);
		Assert.Null(consent);

		AdNetwork.isSdkInitialised = true;
		FrameLoop.Run(60);
		Assert.True(consent);
		Assert.Equal("pipl", reason);
	}

	[Fact]
	public void CallbackAfterStartRunsAtOnceAndOtherClassesAreIgnored()
	{
		bool? consent = null;
		GameEvents.OnUserConsentUpdated = (granted, why) => consent = granted;
		var bridge = new GameObject("NativeCallbackManager").AddComponent<NativeCallbackManager>();
		FrameLoop.Run(2);

		bridge.ParseInfoFromStorageAndExecuteCallBacks("Other.UpdateUserConsent:true$a:1");
		Assert.Null(consent);
		// The two entries run in order, so the later true replaces the earlier false.
		bridge.ParseInfoFromStorageAndExecuteCallBacks("NativeCallbackManager.UpdateUserConsent:false$a:1_NativeCallbackManager.UpdateUserConsent:true$b:2");
		Assert.True(consent);
	}
}

public class SaveFrameworkTests : GameTest
{
	// Util keeps the player folder it first saw, as for a whole run of the game.
	public SaveFrameworkTests() => typeof(Util).GetField("persistentDataPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");

	[Fact]
	public void RegisteredManagersAreSavedToTheirFileWhenTheyAsk()
	{
		new GameObject("PSGameManager").AddComponent<PSGameManager>();
		// Sixteen seconds of frames, at 60 a second, give the manager time to ask for its save.
		FrameLoop.Run(60 * 16);

		// The file must hold the scriptsData wrapper with PSDummyManager's entry and its dint key.
		string saved = Util.LoadTextFromFile("dummyInfo.dat");
		Assert.Contains("scriptsData", saved);
		Assert.Contains("PSDummyManager", saved);
		Assert.Contains("dint", saved);
	}
}
