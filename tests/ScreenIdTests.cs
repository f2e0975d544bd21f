using UnityEngine;
using Xunit;

/// <summary>
/// The screens' ids, which the code keeps for the screen in focus and compares, from the host's start.
/// </summary>
public class ScreenIdTests : GameTest
{
	// With events on (the servers' stand-in's experiments), the bottom bar shows its create button only on the home list:
	// a returning player taps it, goes back home with the back key, and taps it again.
	[Fact]
	public void WithEventsOnTheCreateButtonReachesTheCreateScreenEachTimeThePlayerIsBackHome()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		StartTests.SaveReturningPlayer();
		string exceptions = StartTests.RunStart("the home list with events on", () => StartTests.Home() && EventsDataManager.IsEventsEnabled);
		for (int visit = 1; visit <= 2; visit++)
		{
			Pointer.Press(Object.FindObjectOfType<BottomButtonPanel>().transform.Find("createButton").gameObject);
			exceptions += StartTests.RunFrames("the create screen", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)));
			Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(CreateScreen)), "visit " + visit + exceptions);
			exceptions += StartTests.Escape("the home list", StartTests.Home);
		}

		Assert.True(exceptions == "", exceptions);
	}
}
