/*
 * Holds the player's cash and event tickets as static state. Cash is a capped base value plus
 * pending increments and decrements; while a sync runs, new changes go to separate temporary
 * counters until ResetCashValues commits them. Both sets are written to and read from JSON under
 * short keys. Tickets refill from server time up to Runtime.MaxTicketLimit using
 * ticketLastRefillTime as the refill clock, and each change sets Game.dirtyBit.
 */
using UnityEngine;

public static class Economy {

	#region Private
	/// <summary>
	/// Starting grant: 100 when the level progression feature is on, 150 otherwise.
	/// </summary>
	private const int CASH_START_VALUE_NEW = 150;
	private const int CASH_START_VALUE_NEW_PLP = 100;

	/// <summary>
	/// cash is the base value; cashIncrement and cashDecrement collect changes on top of it, and
	/// the Temp pair collects changes made while Game.syncInProgress is set.
	/// </summary>
	private static int cash = 0;
	private static int cashIncrement = 0;
	private static int cashDecrement = 0;
	private static int cashIncrementTemp = 0;
	private static int cashDecrementTemp = 0;
	private static int tickets = 0;
	/// <summary>
	/// Server time, in seconds since the interval is minutes × 60, from which the next ticket is
	/// counted; 0 means the refill clock is stopped.
	/// </summary>
	private static long ticketLastRefillTime = 0;
	#endregion

	#region Public
	public static long WalletBalanceAtSessionStart = 0;

	public static int CASH_START_VALUE
	{
		get {
				if(LevelProgressionManager.IsFeatureOn)
				{
					return CASH_START_VALUE_NEW_PLP;
				}
				else
				return CASH_START_VALUE_NEW;
		}
	}

    public const int CASH_MAX_VALUE = 50000;

	public static int Cash 
	{
		get { return cash; }
		set
		{
			cash = value;
			// Only the base value is capped at 50000; increments are not, so TotalCash can exceed
			// the cap.
			if (cash > CASH_MAX_VALUE) {
				cash = CASH_MAX_VALUE;
			}
		}
	}

	public static int TotalCash
	{
		// Example: cash 150, increment 40, decrement 10, temp increment 5 and temp decrement 0
		// give 185.
		get { return cash + cashIncrement - cashDecrement + cashIncrementTemp - cashDecrementTemp; }
	}

	public static int CashIncrement
	{
		get {return cashIncrement;}
		set {cashIncrement = value;}
	}

	public static int CashDecrement
	{
		get {return cashDecrement;}
		set {cashDecrement = value;}
	}

	public static int Tickets
	{
		get { return tickets; }
		set {
			tickets = value;
			// Writes through this setter mark the game dirty; the methods below that write the
			// field directly call SetGameDirtyBit themselves.
			SetGameDirtyBit ();
		}
	}

	private static void SetGameDirtyBit()
	{
		Game.dirtyBit = true;
	}

	public static JSONObject AddEconomyFields(JSONObject jObj)
	{
		jObj.AddField ("csh", cash.ToString ());
		jObj.AddField ("cshi", cashIncrement.ToString ());
		jObj.AddField ("cshd", cashDecrement.ToString ());
		jObj.AddField ("tkt", tickets.ToString());
		return jObj;
	}

	public static JSONObject AddTempEconomyFields(JSONObject jObj)
	{
		jObj.AddField ("cshit", cashIncrementTemp.ToString ());
		jObj.AddField ("cshdt", cashDecrementTemp.ToString ());
		jObj.AddField ("tlrt", ticketLastRefillTime.ToString ());
		return jObj;
	}

	public static void AddCash(int cashToAdd)
	{
		if (Game.syncInProgress)
			cashIncrementTemp += cashToAdd;
		else
			CashIncrement += cashToAdd;

		SetGameDirtyBit();
	}

	public static void SubtractCash(int cashToSubtract)
	{
		if (Game.syncInProgress)
			cashDecrementTemp += cashToSubtract;
		else
			CashDecrement += cashToSubtract;

		SetGameDirtyBit();
	}

	public static void ResetTempCashIncrementAndDecrement ()
	{
		cashIncrementTemp = 0;
		cashDecrementTemp = 0;
	}

	public static void ResetCashValues ()
	{
		//Commit the increment and decrement values
		CashIncrement = cashIncrementTemp;
		CashDecrement = cashDecrementTemp;
		ResetTempCashIncrementAndDecrement ();
	}

	public static void SetLastUpdatedTime()
	{
	}

	/// <summary>
	/// A value that fails to parse becomes 0. Ticket fields are read only when "tkt" exists;
	/// otherwise the in-memory tickets and refill clock are kept.
	/// </summary>
	public static void Load (JSONObject jObj)
	{
		int.TryParse(jObj.GetField ("csh").str, out cash);
		int.TryParse(jObj.GetField ("cshi").str, out cashIncrement);
		int.TryParse(jObj.GetField ("cshd").str, out cashDecrement);
		int.TryParse(jObj.GetField ("cshit").str, out cashIncrementTemp);
		int.TryParse(jObj.GetField ("cshdt").str, out cashDecrementTemp);
        if (jObj.HasField("tkt"))
        {
		    int.TryParse(jObj.GetField ("tkt").str, out tickets);
		    long.TryParse(jObj.GetField ("tlrt").str, out ticketLastRefillTime);
        }
		WalletBalanceAtSessionStart = Economy.TotalCash;
	}

	public static void RewardInitialCash()
	{
		// The "csh" FTUE entry makes the starting cash a one-time grant.
		if (Game.HasSeenFTUE ("csh"))
			return;
		
		AddCash (CASH_START_VALUE);
		Track.TrackCounter ("cash", "earn", "free_coins", "auto_grant", TotalCash.ToString (), CASH_START_VALUE.ToString(), "", "", "");
		Game.AddToFtueSeenList ("csh");
	}

	public static void CheckAndRewardCoins(MultiPlayerGame mp)
	{
		int coinReward = Runtime.GameCompleteCoinReward;
		var multiplier = GetCoinRewardMultiplier(mp);
		// The product is truncated: a reward of 25 at 0.5 gives 12.
		coinReward = (int)(coinReward * multiplier);
		AddCash(coinReward);
	}

	/// <summary>
	/// A forfeited game earns 0. Every other result uses tile usage: above 0.5 gives 1, above 0.1
	/// gives 0.5, anything lower gives 0. For example, 0.3 gives 0.5. The win check comes first, so
	/// a won game is never treated as forfeited.
	/// </summary>
	public static float GetCoinRewardMultiplier(MultiPlayerGame mp)
	{
		var m = 1.0f;

		if (mp.CheckIfGameWon())
		{
			var tileUsageP = mp.ComputeTileUsagePercentage();

			if (tileUsageP > 0.5f)
				m = 1.0f;
			else if (tileUsageP > 0.1f)
				m = 0.5f;
			else
				m = 0f;

			return m;
		}

		if (mp.CheckIfGameForfeited())
		{
			m = 0f;
			return m;
		}

		if (mp.CheckIfGameLost())
		{
			var tileUsageP = mp.ComputeTileUsagePercentage();

			if (tileUsageP > 0.5f)
				m = 1.0f;
			else if (tileUsageP > 0.1f)
				m = 0.5f;
			else
				m = 0f;

			return m;
		}

		var tileUsage = mp.ComputeTileUsagePercentage ();
		if (tileUsage >0.5f)
			m = 1.0f;
		else if (tileUsage > 0.1f)
			m = 0.5f;
		else
			m = 0f;

		return m;
	}

	public static void Initialize()
	{
		// Each server time fetch runs the ticket refill check.
		TimeManager.OnServerTimeFetched += CheckAndRefillTickets;
		Logger.Log (15, "ADD method attached : FRIENDS");
	}

	public static void CheckAndRefillTickets()
	{
		// At or above the limit the count is clamped and nothing else changes, and the dirty bit
		// is not set.
		if (tickets >= Runtime.MaxTicketLimit) {
			tickets = Runtime.MaxTicketLimit;
			return;
		}

		var serverTime = Game.ServerTime;
		// The first check with a stopped clock only starts it at the current server time.
		if (ticketLastRefillTime == 0)
		{
			ticketLastRefillTime = serverTime;
			SetGameDirtyBit ();
			return;
		}

		var diff = serverTime - ticketLastRefillTime;
		var timeInterval = Runtime.TicketRefillIntervalMinutes * 60;

		// Whole intervals only. With a 30-minute interval (1800 s) and diff 4000, 2 tickets are
		// added and the clock moves on 3600 s, keeping the 400 s already counted toward the next
		// ticket.
		var ticketsToAdd = (int)(diff / timeInterval);

		if (ticketsToAdd > 0)
		{
			var currentTicketCount = tickets;
			tickets += ticketsToAdd;

			if (tickets >= Runtime.MaxTicketLimit)
			{
				tickets = Runtime.MaxTicketLimit;
				// Reaching the limit stops the clock so time spent full does not accumulate.
				ticketLastRefillTime = 0;
			}
			else
				ticketLastRefillTime += ticketsToAdd * timeInterval;

			Track.TrackCounter ("ticket", "earn", "timer", "", tickets.ToString (), (tickets - currentTicketCount).ToString (), "", "", "");
			GameEvents.RaiseOnTicketCountChanged ();
		}

		SetGameDirtyBit ();
	}

	public static void TicketConsumed(string trackO = "", string trackC = "event_play")
	{
		if (tickets <= 0)
		{
			Debug.LogError ("Ticket count is wrong : " + tickets);
            tickets = 0;
		}
		else
			tickets--;

		// Consuming a ticket while the clock is stopped starts refill timing from now.
		if (ticketLastRefillTime == 0)
			ticketLastRefillTime = Game.ServerTime;

		Track.TrackCounter ("ticket", "spend", trackC.ToString(), trackO, tickets.ToString (), "1", "", "", "");
		GameEvents.RaiseOnTicketCountChanged ();
		SetGameDirtyBit ();
	}

	public static void RewardTicket(int qty = 1)
	{
		tickets += qty;
		if (tickets >= Runtime.MaxTicketLimit)
		{
			tickets = Runtime.MaxTicketLimit;
			ticketLastRefillTime = 0;
		}

		GameEvents.RaiseOnTicketCountChanged ();
		SetGameDirtyBit ();
	}

	public static long GetNextTicketRefillTime()
	{
		long nextTicketTime = 0;
		// Returns 0 when tickets are at the limit; otherwise one interval after the last refill
		// time.
		if (tickets < Runtime.MaxTicketLimit) {
			var timeInterval = Runtime.TicketRefillIntervalMinutes * 60;
			nextTicketTime = ticketLastRefillTime + timeInterval;
		}

		return nextTicketTime;
	}
    #endregion
}
