using Xunit;

public class QuestCenterAnimationTests : AppShellTest
{
	// What the bottom panel and the board icon ask before shaking the quest-center button.
	private static bool Surfaces() => TriggerQuestCenterAnimation.CheckTriggers() && TriggerQuestCenterAnimation.CheckEligibility() && TriggerQuestCenterAnimation.Surfacing();

	public QuestCenterAnimationTests()
	{
		AppShellTestScene.FreshFolders();
		LocalSessionDataManager.LastDayOfQuestCenterView = -1;
		// The player's saved game data holds the per-day state (empty: nothing recorded yet).
		Game.QuestCenterAnimationData = "";
	}

	[Fact]
	public void BalanceAtTriggerShakesTheButtonOnceThenCooldownHoldsItBack()
	{
		AppShellRuntime.Set(("pspn_quest_center_anim", "1000:1000:2:1000:1000:1000$1000:1000:1000:1000:1000:60:3:3:" + int.MaxValue));
		TriggerQuestCenterAnimation.UpdateDataQuestCenter();

		TriggerQuestCenterAnimation.OnEconomyRefresh();
		Assert.True(Surfaces());
		TriggerQuestCenterAnimation.OnEconomyRefresh();
		Assert.False(Surfaces());
		Assert.Equal(1, TriggerQuestCenterAnimation.GameData.QcAnimSurfacing);
	}

	[Fact]
	public void PlayerOutsideTheInstallWindowIsNotEligible()
	{
		AppShellRuntime.Set(("pspn_quest_center_anim", "5:30:2:1000:1000:1000$1000:1000:1000:1000:1000:0:3:3:500"));
		TriggerQuestCenterAnimation.UpdateDataQuestCenter();

		Assert.False(TriggerQuestCenterAnimation.CheckEligibility());
	}
}
