using Xunit;

public class EventsDataTests : GameTest
{
	[Theory]
	[InlineData(1, 100)]
	[InlineData(2, 75)]
	[InlineData(3, 50)]
	[InlineData(10, 25)]
	[InlineData(11, 0)]
	public void RankRewardsFollowTheWordStrikeTable(int rank, int coins)
	{
		Assert.Equal(coins, EventsDataManager.GetRewardValue(rank));
	}
}
