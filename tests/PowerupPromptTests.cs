using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The board's power-up prompt as a player meets it, from the host's start with the servers' stand-in.</summary>
public class PowerupPromptTests : Part5Test
{
	// A returning player past the prompts' unlock, two tiles left on her rack in her bot game, opens its board from its
	// panel, goes home and opens it again (the board's power-up manager is up from then on): the board prompts a word
	// radar, whose bubble bobs up and down without end. She goes home at once, before the prompt's own animation ends and
	// hides it; ten seconds on, the frames still run.
	[Fact]
	public void TheGameRunsOnWhileAPromptLeftOnTheBoardBobs()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		EventsDataManager.EventsMap.Clear();   // a new process holds no event of an earlier test's
		string id = StartTests.SaveReturningPlayer(20, ("%BOT%", g => g.Rack = "AT"))[0].GameId;
		string exceptions = StartTests.RunStart(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) && MpGameList.instance.HomePanelMap.ContainsKey(id) && Experiments.PowerupPrompts != 0);
		Button Panel() => (Button)Part1World.Get(MpGameList.instance.HomePanelMap[id].GetComponent<YourMovePanel>(), "button");
		Panel().onClick.Invoke();
		exceptions += StartTests.RunFrames(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)));
		exceptions += StartTests.Escape(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)) && MpGameList.instance.HomePanelMap.ContainsKey(id));
		Assert.True(MpGameList.instance.HomePanelMap.ContainsKey(id), exceptions);
		Panel().onClick.Invoke();
		exceptions += StartTests.RunFrames(() => Part1World.Get(PowerupManager.instance, "tween") != null);
		exceptions += StartTests.Escape(() => PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)));
		float until = Time.time + 10;
		var frames = new System.Threading.Thread(() => { FrameLoop.MakeMainThread(); exceptions += StartTests.RunFrames(() => Time.time > until); }) { IsBackground = true };
		frames.Start();

		Assert.True(frames.Join(30000), "a frame has not ended");
		Assert.True(exceptions == "", exceptions);
	}
}
