using Xunit;

public class CrossPromoTests : Part3Test
{
	[Fact]
	public void GameOverPromoNeedsEnoughGamesThenKeepsItsDailyCap()
	{
		LocalSessionDataManager.LoadLocalData();
		Part3Game.Experiment("pspn_game_over", 1);
		Part3Game.Runtime("pspn_game_over_var1", "-1:-1:2:-1:-1:2:-1:-1:-1:1:1:50");

		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 1;
		Assert.False(GameOverXpromo.TriggersForGameOverXpromo());
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 2;
		Assert.True(GameOverXpromo.TriggersForGameOverXpromo());
		Assert.True(GameOverXpromo.EligibilitiesForGameOverXpromo());

		LocalSessionDataManager.UpdateDataAfterGameOverXpromoView();
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 1;
		Assert.False(GameOverXpromo.EligibilitiesForGameOverXpromo());
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 2;
		Assert.True(GameOverXpromo.TriggersForGameOverXpromo());
		Assert.False(GameOverXpromo.EligibilitiesForGameOverXpromo());
		Assert.Equal(50, GameOverXpromo.RewardValueForGameOverXpromo);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void PromoIsLimitedToTheConfiguredPayerGroup(bool isPayer, bool eligible)
	{
		LocalSessionDataManager.LoadLocalData();
		Game.IsPayer = isPayer;
		Part3Game.Experiment("pspn_game_over", 2);
		Part3Game.Runtime("pspn_game_over_var2", "-1:-1:1:-1:-1:0:-1:-1:-1:-1:-1:50");

		Assert.Equal(eligible, GameOverXpromo.EligibilitiesForGameOverXpromo());
	}
}
