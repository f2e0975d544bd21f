/*
 * Drives Economy through wallet JSON from LoadWallet and server replies passed to
 * Game.responseHandler. The tests cover ticket refill by server time, the ticket limit and the
 * countdown, coins earned during a sync, the cash cap, the one-time start grant, and saving. The
 * constructor clears syncInProgress and builds the profile scene. Dispose forgets the server time
 * so the next test starts without one.
 */
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest, System.IDisposable
{
	void System.IDisposable.Dispose()
	{
		SceneKit.ForgetServerTime();
		Dispose();
	}

	public EconomyTests()
	{
		Game.syncInProgress = false;
		SceneKit.ProfileScene();
	}

	/// <summary>
	/// Replaces the whole wallet: cash, tickets and last refill time are written as strings, and
	/// the other counters as 0.
	/// </summary>
	private static void LoadWallet(int cash, int tickets, long lastRefill)
	{
		Economy.Load(new JSONObject("{\"csh\":\"" + cash + "\",\"cshi\":\"0\",\"cshd\":\"0\",\"cshit\":\"0\",\"cshdt\":\"0\",\"tkt\":\"" +
			tickets + "\",\"tlrt\":\"" + lastRefill + "\"}"));
	}

	[Fact]
	public void TicketsRefillWhenTheServerTimeArrives()
	{
		const long lastRefill = 1700000000;
		LoadWallet(0, 1, lastRefill);
		Economy.Initialize();
		try
		{
			// 250 minutes later with the default 120-minute interval: two tickets.
			Game.responseHandler("{\"s\":true,\"c\":\"game\",\"a\":\"getTime\",\"d\":{\"st\":\"" + (lastRefill + 250 * 60) + "\"}}");
		}
		finally
		{
			// Removes the refill handler so later tests' getTime replies do not refill tickets.
			TimeManager.OnServerTimeFetched -= Economy.CheckAndRefillTickets;
		}

		// Worked: 250 minutes hold two whole 120-minute intervals, so 1 + 2 = 3 tickets. The next
		// refill counts from the last whole interval (240 minutes), not from the reply time.
		Assert.Equal(3, Economy.Tickets);
		Assert.Equal(lastRefill + 240 * 60 + 120 * 60, Economy.GetNextTicketRefillTime());
	}

	[Fact]
	public void TicketRefillStopsAtTheLimitAndConsumingRestartsTheCountdown()
	{
		// Four tickets and ten intervals passed, yet only one is added: the count stops at 5, and
		// a full stock has no refill time (0).
		LoadWallet(0, 4, 1000);
		Game.responseHandler("{\"s\":true,\"c\":\"game\",\"a\":\"getTime\",\"d\":{\"st\":\"" + (1000 + 10 * 120 * 60) + "\"}}");

		Economy.CheckAndRefillTickets();
		Assert.Equal(5, Economy.Tickets);
		Assert.Equal(0, Economy.GetNextTicketRefillTime());

		Economy.TicketConsumed();
		Assert.Equal(4, Economy.Tickets);
		// Consuming from full restarts the countdown at the current server time.
		Assert.Equal(TimeManager.ServerTime + 120 * 60, Economy.GetNextTicketRefillTime());
	}

	[Fact]
	public void CoinsEarnedDuringASyncSurviveItsCommit()
	{
		LoadWallet(100, 0, 0);
		Economy.AddCash(30);
		Game.syncInProgress = true;
		Economy.AddCash(20);
		Economy.SubtractCash(5);
		Assert.Equal(145, Economy.TotalCash);

		// The sync reply folds the committed change into the balance and keeps the ones made meanwhile.
		UserWrapper.SyncId = "wallet-user";
		Game.responseHandler(GameProfileTests.SyncReply("wallet-user", false, ",\"csh\":110"));

		// Worked: the 30 added before the sync is folded in (100 + 30 = 130). The 20 and 5 made
		// during the sync stay pending, so the total is 130 + 20 - 5 = 145.
		Assert.Equal(130, Economy.Cash);
		Assert.Equal(145, Economy.TotalCash);
		Assert.Equal(20, Economy.CashIncrement);
		Assert.Equal(5, Economy.CashDecrement);
	}

	[Fact]
	public void CashIsCappedAndTheStartGrantIsGivenOnce()
	{
		LoadWallet(0, 0, 0);
		Economy.Cash = 60000;
		Assert.Equal(Economy.CASH_MAX_VALUE, Economy.Cash);

		LoadWallet(0, 0, 0);
		// Removing csh from the seen list makes the grant available. The second call adds nothing.
		Game.FtueSeenList.Remove("csh");
		Economy.RewardInitialCash();
		Economy.RewardInitialCash();
		Assert.Equal(Economy.CASH_START_VALUE, Economy.TotalCash);
	}

	[Fact]
	public void CoinsAndTicketsAreSavedWithTheGameDataForTheNextStart()
	{
		UserWrapper.SyncId = "wallet-user";
		LoadWallet(70, 2, 0);
		Economy.AddCash(10);
		Game.SaveGameData();
		LoadWallet(0, 0, 0);

		// Worked: 70 + 10 = 80 coins and 2 tickets come back after the wallet was zeroed.
		Assert.True(Game.LoadGameData());
		Assert.Equal(80, Economy.TotalCash);
		Assert.Equal(2, Economy.Tickets);
	}
}
