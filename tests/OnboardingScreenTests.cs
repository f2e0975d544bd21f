/*
 * TutorialSequence gives an ActionSequenceManager one sequence, FTUE_Sequence_1, whose only action
 * is a blocking ReleasedByTestAction, so once started it stays in play. Prefab adds the
 * description text and progress bar the screen uses. With the turn count at 0, the screen is
 * shown: the sequence must not be in play at four seconds, but must be a little past five, with
 * the bar full.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The day-0 onboarding screen starts the tutorial sequence when its five
// second bar fills; a player who has played before goes to the login screen instead.
public class OnboardingScreenTests : FreshStartTest, System.IDisposable
{
	/// <summary>
	/// Captured at construction and restored in Dispose, which also releases the blocking action
	/// before the base cleanup.
	/// </summary>
	private readonly int turns = Game.TotalTurnCount;
	public new void Dispose() { SharedFixture.SetTotalTurnCount(turns); ReleasedByTestAction.Release(); base.Dispose(); }

	private static ActionSequenceManager TutorialSequence()
	{
		var executor = new GameObject("GameActionsExecutor");
		var seq = ScriptableObject.CreateInstance<GameActionSequenceScriptableObject>();
		seq.sequenceName = "FTUE_Sequence_1";
		seq.requirements = "";
		var wait = ScriptableObject.CreateInstance<ReleasedByTestAction>();
		wait.blocking = true;
		seq.actionsList.Add(wait);
		executor.AddComponent<GameActionExecutor>().seqList = new List<GameActionSequenceScriptableObject> { seq };
		var manager = GameWorld.Add<ActionSequenceManager>();
		manager.gameActionsExecutor = executor;
		return manager;
	}

	private static void Prefab(System.Type type, GameObject go)
	{
		// Screen types other than OnboardingScreen pass through unchanged.
		if (type != typeof(OnboardingScreen)) return;
		var screen = go.GetComponent<OnboardingScreen>();
		AppShellTestScene.Set(screen, "description", AppShellTestScene.Child(go, "Description").AddComponent<WELREREN.WELRERENText>());
		AppShellTestScene.Set(screen, "progressBar", AppShellTestScene.Child(go, "Bar").AddComponent<WELREREN.WELRERENImage>());
	}

	[Fact]
	public void TheFilledBarStartsTheTutorialSequence()
	{
		GameWorld.UI();
		var manager = TutorialSequence();
		AppShellTestScene.StartScreenManager(new[] { typeof(OnboardingScreen) }, Prefab);
		FrameLoop.RunFrame();
		// A count of 0 marks a new player, as opposed to one who has played before and goes to the
		// login screen.
		SharedFixture.SetTotalTurnCount(0);

		var screen = PSScreenManager.ShowScreen<OnboardingScreen>("p_no_such_profile", "Let us play");
		FrameLoop.Run(4 * 60);
		Assert.False(manager.IsSequenceInPlay("FTUE_Sequence_1"));
		FrameLoop.Run(70);

		Assert.True(manager.IsSequenceInPlay("FTUE_Sequence_1"));
		Assert.Equal(1f, ((WELREREN.WELRERENImage)SharedFixture.GetField(screen, "progressBar")).fillAmount, 2);
	}
}
