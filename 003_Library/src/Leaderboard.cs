/// <summary>
/// Holds one leaderboard's settings and works out, once in the constructor, when its active window
/// ends and whether the server time falls inside that window. The state is not recomputed later, so
/// it reflects the server time at construction only.
/// </summary>
public class Leaderboard
{
  private int id;
  private long startTs;
  private long endTs;
  private int lbActiveDays;
  private string lbName;
  private int playersCount;
  private int botPercentage;
  private LEADERBOARD_STATE state;
  private long lbActiveEndTs;

  public Leaderboard(int id, long start, long end, int lbActiveDays, string lbName, int count, int botPerc)
  {
    this.id = id;
    this.startTs = start;
    this.endTs = end;
    this.lbActiveDays = lbActiveDays;
    this.lbName = lbName;
    this.playersCount = count;
    this.botPercentage = botPerc;
    // Must run before the state is set, because the state check compares against lbActiveEndTs.
    this.SetLeaderboardEndTs();
    this.state = this.SetLeaderboardState();
  }

  private void SetLeaderboardEndTs()
  {
    // Days are turned into seconds, e.g. startTs 1000 with 2 active days gives 1000 + 172800 =
    // 173800.
    this.lbActiveEndTs = (long) this.lbActiveDays * 86400L + this.startTs;
  }

  private LEADERBOARD_STATE SetLeaderboardState()
  {
    long serverTime = Game.ServerTime;
    // Both bounds are inclusive, and endTs plays no part here; only the start and the computed
    // active end decide the state.
    if (this.startTs <= serverTime && serverTime <= this.lbActiveEndTs)
      return LEADERBOARD_STATE.ACTIVE;
    return LEADERBOARD_STATE.INACTIVE;
  }

  public int Id => this.id;

  public long StartTs => this.startTs;

  public long EndTs => this.endTs;

  public string LbName => this.lbName;

  public int PlayersCount => this.playersCount;

  public int BotPercentage => this.botPercentage;

  public int LbActiveDays => this.lbActiveDays;

  public LEADERBOARD_STATE State => this.state;

  public long LbActiveEndTs => this.lbActiveEndTs;
}
