using UnityEngine;
using Xunit;

public class TimeManagerTests : AppShellTest
{
	[Fact]
	public void ServerTimeTakesForwardJumpsAndTicksEachSecond()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();

		TimeManager.CheckAndUpdateTime(1000);
		FrameLoop.Run(60 * 3 + 1);
		Assert.Equal(1003, TimeManager.ServerTime);
		Assert.True(TimeManager.Instance.timeFetched);

		TimeManager.CheckAndUpdateTime(1005);
		Assert.Equal(1003, TimeManager.ServerTime);
		TimeManager.CheckAndUpdateTime(900);
		Assert.Equal(1003, TimeManager.ServerTime);
		TimeManager.CheckAndUpdateTime(1008);
		Assert.Equal(1008, TimeManager.ServerTime);
	}

	[Fact]
	public void PauseMarksTimeAsStale()
	{
		var clock = new GameObject("TimeManager").AddComponent<TimeManager>();
		TimeManager.CheckAndUpdateTime(1000);

		FrameLoop.SendPause(true);

		Assert.False(clock.timeFetched);
	}
}
