using Xunit;

public class PopupRulesTests : StateRestoringTest
{
	// Notification-permission prompt: seenAtTurn/seenAgo 0 mean never seen; installedAgo is seconds since first launch.
	[Theory]
	[InlineData(15, 0, 0, 60, false)]        // never seen: 15 turns against no human lift the cooldown
	[InlineData(14, 0, 0, 60, true)]         // never seen, fresh install, 14 turns: still waiting
	[InlineData(0, 0, 0, 3601, false)]       // never seen, an hour since install
	[InlineData(139, 100, 400000, 0, true)]  // seen at turn 100: 40 turns must pass
	[InlineData(140, 100, 400000, 0, false)] // 40 turns and over three days since
	[InlineData(140, 100, 86400, 0, true)]   // 40 turns but only one day since
	public void NotificationPermissionPromptCooldown(int turns, int seenAtTurn, long seenAgo, long installedAgo, bool inCooldown)
	{
		long now = SharedFixture.Now;
		SharedFixture.SetTotalTurnCount(turns);
		Game.LastMoveNotifPermissionPopupSeenAt = seenAtTurn;
		Game.LastSeenNotifPermissionPopupTimeStamp = seenAgo == 0 ? 0 : now - seenAgo;
		Game.FirstLaunchTime = now - installedAgo;

		Assert.Equal(inCooldown, Requirements.IsNotifPermissionResurfacingPopupInCooldown);
	}

	[Fact]
	public void GlobalCooldownAppliesOnlyToListedPopups()
	{
		Assert.True(Requirements.IsGlobalCooldownApplicableForPopup(typeof(RatePopupV2)));
		Assert.True(Requirements.IsGlobalCooldownApplicableForPopup(typeof(SubscriptionPopup)));
		Assert.False(Requirements.IsGlobalCooldownApplicableForPopup(typeof(QuitScreen)));
		Assert.False(Requirements.IsGlobalCooldownApplicableForPopup(null));
	}

	[Fact]
	public void ReturningPlayerMoveLimitsFollowTheirRuntimesAndEndTheFlows()
	{
		SharedFixture.SyncRuntimes("noads_rux,3:5:8");
		LocalSessionDataManager.RuxFlowsEnabled = true;
		LocalSessionDataManager.MovesPlayedByReturningPlayer = 5;

		Assert.True(Requirements.IsMovesConditionForAdsRUXSatisfied);
		Assert.False(Requirements.IsMovesConditionForPopupRUXSatisfied);
		Assert.True(Requirements.IsMovesConditionForBotResponseLogicRUXSatisfied);

		// Past the largest limit the returning-player flows end.
		LocalSessionDataManager.MovesPlayedByReturningPlayer = 9;
		Assert.False(Requirements.IsRUXFlowEnabled);
		Assert.False(Requirements.IsMovesConditionForBotResponseLogicRUXSatisfied);
	}

	[Fact]
	public void GameboardPopupsNeedATurnPlayedOnTheBoard()
	{
		GameController.turnPlayedOnGameboard = false;
		var gameboardPopups = Requirements.PopupConfigsMap[typeof(GameboardScreen)];

		Assert.False(gameboardPopups[typeof(NewNextGamePanel)].requirements());
		Assert.False(gameboardPopups[typeof(CreateBroadcastPopup)].requirements());
	}
}
