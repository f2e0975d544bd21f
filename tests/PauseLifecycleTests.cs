/*
 * Calls the UI controller's non-public pause handler by reflection, as the engine would, and
 * checks that a pause stamps the pause time and writes the player's data and open games to the
 * save folder.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The pause/resume lifecycle (UIController.OnApplicationPause, called by the engine).
public class PauseLifecycleTests : AppShellTest
{
	private static void Pause(UIController ui, bool pause) =>
		typeof(UIController).GetMethod("OnApplicationPause", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, new object[] { pause });

	[Fact]
	public void PauseSavesThePlayersDataAndGamesAndStampsThePauseTime()
	{
		var ui = GameWorld.UI();
		if (FirebaseNotificationInitializer.instance == null) GameWorld.Add<FirebaseNotificationInitializer>();
		UserWrapper.SyncId = "me";
		Game.LoadGameData();
		var game = new MultiPlayerGame();
		game.CreateNewGame("opp", "", "Rival", GRIDTYPE.WxW, false, 0);
		ui.mlGameList.Add(game);
		string dir = Application.persistentDataPath;
		// Both save files are deleted first, so the checks below can pass only on files this pause
		// wrote.
		File.Delete(Path.Combine(dir, "gameInfo2.dat"));
		File.Delete(Path.Combine(dir, "openGames2.dat"));
		long before = PSUtil.GetCurrentTimestamp();
		try
		{
			Pause(ui, true);

			// The slack of two covers the clock moving on between reading the time before and the
			// pause.
			Assert.InRange(Game.LastPauseTime, before, before + 2);
			Assert.NotEmpty(game.GameId);
			Assert.Contains(game.GameId, File.ReadAllText(Path.Combine(dir, "openGames2.dat")));
			Assert.Contains("\"refid\":\"me\"", File.ReadAllText(Path.Combine(dir, "gameInfo2.dat")));
		}
		finally { ui.mlGameList.Remove(game); }
	}
}
