/// <summary>
/// Holds one leaderboard row: a rank, a score and a player reference id.
/// </summary>
public class WSLeaderboardData
{
	public int rank;
	public int score;
	public string refId;

	public WSLeaderboardData(int rank, int score, string refId)
	{
		this.rank = rank;
		this.score = score;
		this.refId = refId;
	}
}
