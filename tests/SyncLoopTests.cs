/*
 * Calls UIController.attemptSyncs by hand with its tick counter set to 0. The ticket refill is
 * checked after the first call, and the game-data save appears only after the third call. PutBack
 * restores the ticket count captured when the test class was built and zeroes the refill time.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The periodic sync loop (UIController.attemptSyncs, every 10 s): the tick-modulo tasks.
public class SyncLoopTests : AppShellTest
{
	/// <summary>
	/// Captured at construction so PutBack can put the ticket count back.
	/// </summary>
	private readonly int tickets = Economy.Tickets;
	protected override void PutBack()
	{
		Economy.Tickets = tickets;
		SharedFixture.SetStatic(typeof(Economy), "ticketLastRefillTime", 0L);
	}

	[Fact]
	public void EveryTickRefillsTicketsAndEveryThirdTickSavesTheGameData()
	{
		var ui = GameWorld.UI();
		UserWrapper.SyncId = "me";
		Game.LoadGameData();
		AppShellRuntime.Set(("ticket", "5:10"));
		GameWorld.ServerTime(1_700_000_000);
		Economy.Tickets = 1;
		SharedFixture.SetStatic(typeof(Economy), "ticketLastRefillTime", Game.ServerTime - 25 * 60);
		string saved = Path.Combine(Application.persistentDataPath, "gameInfo2.dat");
		// The save file is deleted first, so its presence after the third call proves that call
		// wrote it.
		File.Delete(saved);
		GameWorld.Set(ui, "tick", 0);

		ui.attemptSyncs();
		Assert.Equal(3, Economy.Tickets);    // 25 minutes at one ticket per 10 minutes: two tickets
		ui.attemptSyncs();
		// After two calls no save has happened yet.
		Assert.False(File.Exists(saved));

		ui.attemptSyncs();
		Assert.True(File.Exists(saved));
		// The saved data carries the sync id set above as refid.
		Assert.Contains("\"refid\":\"me\"", File.ReadAllText(saved));
	}
}
