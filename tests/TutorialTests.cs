/*
 * Runs tutorial sequences through ActionSequenceManager, using an executor whose sequences each
 * hold one blocking practice-match action. A sequence whose requirement fails stays NONE and
 * raises no completion. One whose requirement holds completes and raises OnSequenceComplete. A
 * sequence asked for while another runs waits and runs after it. ReleasedByTestAction is a
 * blocking step that ends only when the test calls Release.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TutorialTests : FreshStartTest
{
	/// <summary>The scene's sequence manager with the executor prefab holding the named sequences, each one practice-match action.</summary>
	static ActionSequenceManager Sequences(string requirement, params string[] names)
	{
		GameWorld.UI();
		var executor = new GameObject("GameActionsExecutor");
		var list = new List<GameActionSequenceScriptableObject>();
		foreach (var name in names)
		{
			var seq = ScriptableObject.CreateInstance<GameActionSequenceScriptableObject>();
			seq.sequenceName = name;
			seq.requirements = requirement;
			var action = ScriptableObject.CreateInstance<CreateFtueGameAction>();
			action.blocking = true;
			action.param1 = "p1_no_such_profile";
			seq.actionsList.Add(action);
			list.Add(seq);
		}
		// The executor holds its list before the manager is added and pointed at it, and the frame
		// run afterwards lets the manager start with that wiring in place.
		executor.AddComponent<GameActionExecutor>().seqList = list;
		var manager = GameWorld.Add<ActionSequenceManager>();
		manager.gameActionsExecutor = executor;
		FrameLoop.RunFrame();
		return manager;
	}

	[Theory]
	[InlineData(100, ActionSequenceManager.ActionExecutionStatus.COMPLETE)]
	[InlineData(10, ActionSequenceManager.ActionExecutionStatus.NONE)]     // requirement not met: dropped
	public void OnboardingSequenceRunsWhenItsRequirementHolds(int turns, ActionSequenceManager.ActionExecutionStatus status)
	{
		var manager = Sequences("BroadcastDataManager.CheckIfBroadcastUnlocked", "OnboardingScreenSequence");
		// Per the test data, 100 turns meets the CheckIfBroadcastUnlocked requirement and 10 does
		// not.
		Game.TotalTurnCount = turns;
		var completed = new List<string>();
		System.Action<string> onComplete = completed.Add;
		GameEvents.OnSequenceComplete += onComplete;
		// The handler is static, so finally removes it even when an assertion fails; a leftover
		// would collect completions from later tests.
		try
		{
			manager.ExecuteSequence("OnboardingScreenSequence");
			FrameLoop.Run(5);
		}
		finally { GameEvents.OnSequenceComplete -= onComplete; }

		Assert.Equal(status, manager.GetSequenceStatus("OnboardingScreenSequence"));
		Assert.Equal(status == ActionSequenceManager.ActionExecutionStatus.COMPLETE, completed.Contains("OnboardingScreenSequence"));
		// In both cases nothing is left in play once the run is over.
		Assert.False(manager.IsAnySequenceInPlay());
	}

	[Fact]
	public void SequenceAskedForWhileOneRunsIsQueuedAndRunsAfterIt()
	{
		var manager = Sequences("", "OnboardingScreenSequence", "FTUE_Sequence_1");

		// A running sequence holds the executor until its blocking action completes.
		var executor = manager.gameActionsExecutor.GetComponent<GameActionExecutor>();
		var waiting = ScriptableObject.CreateInstance<ReleasedByTestAction>();
		waiting.blocking = true;
		// The first sequence's action is swapped so that it blocks until Release is called.
		executor.seqList[0].actionsList[0] = waiting;

		manager.ExecuteSequence("OnboardingScreenSequence");
		manager.ExecuteSequence("FTUE_Sequence_1");
		Assert.True(manager.IsSequenceInPlay("OnboardingScreenSequence"));
		// The second request arrives while the first runs; its NONE status shows it is queued, not
		// started.
		Assert.Equal(ActionSequenceManager.ActionExecutionStatus.NONE, manager.GetSequenceStatus("FTUE_Sequence_1"));

		ReleasedByTestAction.Release();
		// Release completes the running step, and five frames let the queue go on to run the
		// second sequence to completion.
		FrameLoop.Run(5);

		Assert.True(manager.IsSequenceCompleted("OnboardingScreenSequence"));
		Assert.True(manager.IsSequenceCompleted("FTUE_Sequence_1"));
	}
}

/// <summary>A blocking tutorial step that ends when the test says so (as a tap on a tutorial screen ends one).</summary>
public class ReleasedByTestAction : GameAction
{
	/// <summary>
	/// This holds the last started instance; it is null when nothing is waiting.
	/// </summary>
	static ReleasedByTestAction running;
	/// <summary>
	/// running is cleared before the completion call, so a step started by that call keeps its
	/// slot, and a second Release does nothing.
	/// </summary>
	public static void Release() { var r = running; running = null; r?.OnGameActionCompleted(); }
	/// <summary>
	/// The step registers itself and returns at once; it completes only through Release.
	/// </summary>
	public override System.Collections.IEnumerator GameActionLogicEnumerator() { running = this; yield break; }
}
