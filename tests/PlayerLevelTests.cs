using UnityEngine;
using Xunit;

public class PlayerLevelTests : Part3Test
{
	public PlayerLevelTests()
	{
		PlayerPrefs.SetInt("D0_FTUE_FLOW", 0);
		Part3Game.Experiment("player_level_progression", 1);
		Part3Game.Runtime("player_level_progression_A", "4:100$200$300:200:300:500:1000:30$25$20:1:2$2:1$2:1:3:200");
		Part3Fields.SetStatic(typeof(Game), "totalTurnCount", 0);
		Part3Fields.SetStatic(typeof(LevelProgressionManager), "_instance", null);
		LevelProgressionManager.CurrentLevel = -1;
		LevelProgressionManager.CurrentLevelProgress = 0;
		LevelProgressionManager.NextLevelTarget = 0;
	}

	[Fact]
	public void MoveXpFillsFirstLevelInFixedStepsThenCarriesOverLevels()
	{
		for (int i = 0; i < 3; i++) LevelProgressionManager.GrantXP(7, "move");
		Assert.Equal(0, LevelProgressionManager.CurrentLevel);
		Assert.Equal(60f, LevelProgressionManager.CurrentLevelProgress);

		LevelProgressionManager.GrantXP(7, "move");
		Assert.Equal(1, LevelProgressionManager.CurrentLevel);
		Assert.Equal(100f, LevelProgressionManager.NextLevelTarget);
		Assert.False(LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockQC));

		LevelProgressionManager.GrantXP(150, "move");
		Assert.Equal(2, LevelProgressionManager.CurrentLevel);
		Assert.Equal(50f, LevelProgressionManager.CurrentLevelProgress);
		Assert.Equal(200f, LevelProgressionManager.NextLevelTarget);
		Assert.True(LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockQC));
		Assert.Equal(178f, LevelProgressionManager.ManagerData.TotalUserXP);
		Assert.True(LevelProgressionManager.ManagerData.ShowLevelUpScreen);
	}

	[Fact]
	public void NoXpWhileTheFeatureIsOff()
	{
		Part3Game.Experiment("player_level_progression", 0);

		LevelProgressionManager.GrantXP(50, "move");

		Assert.Equal(-1, LevelProgressionManager.CurrentLevel);
	}
}
