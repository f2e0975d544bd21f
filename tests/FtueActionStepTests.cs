/*
 * Runs a first-time-user action sequence frame by frame. The sequence is built from an asset
 * holding blocking steps and named "d0". seq holds the pending steps, and SequenceCompleted
 * reports the sequence's name once every step has finished.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FtueActionStepTests : AppShellTest
{
	/// <summary>
	/// done collects the name each completion reports, so a test can tell whether the sequence
	/// finished.
	/// </summary>
	private static GameActionSequence Sequence(List<string> done, params GameAction[] actions)
	{
		var asset = ScriptableObject.CreateInstance<GameActionSequenceScriptableObject>();
		asset.actionsList = new List<GameAction>(actions);
		var sequence = new GameObject("Ftue").AddComponent<GameActionSequence>();
		sequence.Setup(asset, "d0");
		sequence.SequenceCompleted += (name, sub) => done.Add(name);
		return sequence;
	}

	private static T Step<T>(string param1) where T : GameAction
	{
		var step = ScriptableObject.CreateInstance<T>();
		step.param1 = param1;
		step.blocking = true;
		return step;
	}

	[Fact]
	public void SequenceWaitsForTimeThenForTheNamedGameAction()
	{
		var done = new List<string>();
		var sequence = Sequence(done, Step<WaitForTimeGameAction>("1.5"), Step<WaitForNextGameAction>("OnButtonPressed"));

		sequence.ExecuteSequence();
		// The 1.5 time step is still pending after 60 frames and gone after 100. The named-action
		// step then waits however many frames pass, with nothing completing.
		FrameLoop.Run(60);
		Assert.Equal(2, sequence.seq.Count);
		FrameLoop.Run(40);
		Assert.Single(sequence.seq);
		FrameLoop.Run(30);
		Assert.Empty(done);

		// Raising the action named in the step's param1 ends the last step, and the sequence
		// reports "d0".
		GameEvents.RaiseGameActionComplete(Constants.GameActionType.OnButtonPressed);
		FrameLoop.Run(3);

		Assert.Equal(new[] { "d0" }, done);
	}

	/// <summary>
	/// An empty action name, or a time that is not a number, gives the step nothing to wait on. The
	/// step finishes at once and the whole sequence completes.
	/// </summary>
	[Theory]
	[InlineData(typeof(WaitForNextGameAction), "")]
	[InlineData(typeof(WaitForTimeGameAction), "soon")]
	public void StepWithoutUsableParameterCompletesAtOnce(System.Type type, string param1)
	{
		var done = new List<string>();
		var step = (GameAction)ScriptableObject.CreateInstance(type);
		step.param1 = param1;
		step.blocking = true;
		var sequence = Sequence(done, step);

		sequence.ExecuteSequence();
		FrameLoop.Run(3);

		Assert.Empty(sequence.seq);
		Assert.Contains("d0", done);
	}
}
