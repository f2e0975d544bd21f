using UnityEngine;
using Xunit;

public class SpellTestTests : StateRestoringTest
{
	// ad_mini: show-all:gaps:puzzles per round:seconds:auto-popup:quest rewards:campaigns:creatives:networks:expiry hours.
	private static void FreshSpellTest(string runtime)
	{
		SharedFixture.SyncRuntimes("ad_mini," + runtime);
		SharedFixture.SetStatic(typeof(SpellTestManager), "_instance", null);
		PlayerPrefs.SetInt("D0_FTUE_FLOW", 0);
	}

	[Fact]
	public void WinningAQuestsRoundsGrantsItsReward()
	{
		FreshSpellTest("1:2$5$5:3:40:3:-2$-1$-30::::36");
		SharedFixture.SetTotalTurnCount(1);
		Assert.True(SpellTestManager.CanShowSpellTest());
		int superSwaps = Game.PowerupSuperSwapCount;

		for (int round = 1; round <= 3; round++)
		{
			Assert.Equal(round, SpellTestManager.GetCurrentRoundNumber());
			for (int puzzle = 0; puzzle < 3; puzzle++) SpellTestManager.PuzzleCompleted();
			Assert.True(SpellTestManager.AllPuzzlesCompleted);
			SpellTestManager.RoundWon();
			SpellTestManager.ResetRoundProgress();
			if (round < 3) Assert.Equal(superSwaps, Game.PowerupSuperSwapCount);
		}

		// The first quest has three rounds and a super swap (-2) as its reward.
		Assert.Equal(superSwaps + 1, Game.PowerupSuperSwapCount);
		Assert.Equal(4, SpellTestManager.GetCurrentRoundNumber());
		// Round 4, puzzle 1 is the tenth puzzle (index 9) with three puzzles a round.
		Assert.Equal(9, SpellTestManager.GetPuzzleIndex());
	}

	[Theory]
	[InlineData("1:2$5:3:40:3:0::::36", 2, true)]    // shown to all, within the first gap
	[InlineData("1:2$5:3:40:3:0::::36", 3, false)]   // past the first gap before it was ever checked
	[InlineData("0:2$5:3:40:3:0:cmp:cr:nw:36", 1, false)] // only for attributed users: an organic one is not
	public void OfferedByTurnCountAndAttribution(string runtime, int turns, bool shown)
	{
		FreshSpellTest(runtime);
		SharedFixture.SetTotalTurnCount(turns);

		Assert.Equal(shown, SpellTestManager.CanShowSpellTest());
	}

	[Fact]
	public void ExpiredRoundCountsAMissAndTwoMissesEndTheOffer()
	{
		FreshSpellTest("1:2$5:3:40:3:0::::36");
		SharedFixture.SetTotalTurnCount(10);   // a new player, under the classic-game move limit
		SharedFixture.Clock();
		Game.ServerTime = SharedFixture.Now;
		var data = SpellTestManager.ManagerData;

		data.SpellTestRoundStartedAt = Game.ServerTime - 37 * 3600;
		SpellTestManager.CheckForExpiryAndReset();
		Assert.Equal(1, data.NumberOfTimesRoundExpiredInContinuity);
		Assert.Equal(Game.ServerTime, data.SpellTestRoundStartedAt);
		Assert.False(SpellTestManager.IsSpellTestIconExpired());

		data.SpellTestRoundStartedAt = Game.ServerTime - 37 * 3600;
		SpellTestManager.CheckForExpiryAndReset();
		Assert.Equal(2, data.NumberOfTimesRoundExpiredInContinuity);
		Assert.True(SpellTestManager.IsSpellTestIconExpired());
		Assert.Equal(0, data.SpellTestRoundStartedAt);
	}
}
