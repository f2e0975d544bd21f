using UnityEngine;
using Xunit;

public class SoloSeriesTests : Part5Test
{
	private static SoloPlayManagerData FreshSeries(int experiment, int level)
	{
		Part5Fixture.SetStatic(typeof(SoloPlayManager), "_instance", null);
		SoloPlayManagerData.ManagerDataLoaded = false;
		var data = SoloPlayManager.ManagerData;
		data.SavedExperiment = experiment;
		data.CurrentLevel = level;
		return data;
	}

	[Fact]
	public void WinningTheFirstLevelGrantsCoinsAfterTheCelebrationAndMovesOn()
	{
		Part5Fixture.SyncRuntimes("smart_bot_level1_coin_reward,25");
		var data = FreshSeries(0, 1);
		int cash = Economy.TotalCash, granted = 0;
		SoloPlayManager.coinsGrantedAction = count => granted = count;

		SoloPlayManager.WonGame();
		Assert.Equal(2, data.CurrentLevel);
		FrameLoop.Run(60 * 6);
		Assert.Equal(cash, Economy.TotalCash);
		FrameLoop.Run(60 * 3, () => granted != 0);

		Assert.Equal(cash + 25, Economy.TotalCash);
		Assert.Equal(25, granted);
	}

	[Theory]
	[InlineData(0, 5, true)]    // five-level series: the fifth win ends it
	[InlineData(1, 5, false)]   // ten-level series goes on
	[InlineData(1, 10, true)]
	public void SeriesLengthFollowsTheSavedExperiment(int experiment, int level, bool completed)
	{
		FreshSeries(experiment, level);
		SoloPlayManager.coinsGrantedAction = null;

		SoloPlayManager.WonGame();

		Assert.Equal(completed, SoloPlayManager.IsSoloPlaySeriesCompleted);
		FrameLoop.Run(60 * 9);   // let the delayed level reward land within this test
	}

	[Fact]
	public void SavedSeriesLoadsBack()
	{
		var data = FreshSeries(1, 4);
		data.RandomSeed = 77;
		data.OwlPosition = 112;
		data.RoundNo = 3;
		data.OwlCatchStatus = "1,0:0,1";
		data.RoundInfoPopupSeen = true;

		var loaded = new SoloPlayManagerData();
		loaded.LoadFromString(data.ToString());
		SoloPlayManagerData.ManagerDataLoaded = false;

		Assert.Equal(4, loaded.CurrentLevel);
		Assert.Equal(77, loaded.RandomSeed);
		Assert.Equal(112, loaded.OwlPosition);
		Assert.Equal(3, loaded.RoundNo);
		Assert.Equal("1,0:0,1", loaded.OwlCatchStatus);
		Assert.True(loaded.RoundInfoPopupSeen);
		Assert.Equal(1, loaded.SavedExperiment);
	}
}
