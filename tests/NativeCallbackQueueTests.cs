using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class NativeCallbackQueueTests : AppShellTest
{
	private readonly List<string> consents = new List<string>();

	public NativeCallbackQueueTests()
	{
		GameEvents.OnUserConsentUpdated = (granted, reason) => consents.Add(granted + "/" + reason);
		// A new player process: the manager has not started yet.
		typeof(NativeCallbackManager).GetField("_isInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	[Fact]
	public void StoredNativeCallbackRunsItsMethodAndLeavesTheQueue()
	{
		var manager = new GameObject("NativeCallbackManager").AddComponent<NativeCallbackManager>();
		FrameLoop.RunFrame();

		manager.ParseInfoFromStorageAndExecuteCallBacks("NativeCallbackManager.UpdateUserConsent:true$cn:7_Other.Thing:x:8");

		Assert.Equal(new[] { "True/cn" }, consents);
		Assert.Empty(WriteableCallBackInfo.getListOfCallbacks());
	}

	[Fact]
	public void CallbacksStoredBeforeStartRunOnceStartedAndConsentWaitsForTheAdSdk()
	{
		AdNetwork.isSdkInitialised = false;
		var manager = new GameObject("NativeCallbackManager").AddComponent<NativeCallbackManager>();
		manager.ParseInfoFromStorageAndExecuteCallBacks("NativeCallbackManager.UpdateUserConsent:false$eu:3");

		FrameLoop.Run(60);
		Assert.Empty(consents);

		AdNetwork.isSdkInitialised = true;
		FrameLoop.Run(60);
		AdNetwork.isSdkInitialised = false;

		Assert.Equal(new[] { "False/eu" }, consents);
	}

	protected override void PutBack()
	{
		GameEvents.OnUserConsentUpdated = null;
	}
}
