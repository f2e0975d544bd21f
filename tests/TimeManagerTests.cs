/*
 * Checks TimeManager's server clock. A fetched time is taken and then advanced by one each second
 * of frames. A later fetch replaces the clock only when it runs far enough ahead, and pausing the
 * app marks the time as not fetched.
 */
using UnityEngine;
using Xunit;

public class TimeManagerTests : AppShellTest
{
	[Fact]
	public void ServerTimeTakesForwardJumpsAndTicksEachSecond()
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		long start = PSUtil.GetCurrentTimestamp();

		TimeManager.CheckAndUpdateTime(start);
		// 181 frames is just over three seconds, so the clock moves from start to start + 3.
		FrameLoop.Run(60 * 3 + 1);
		Assert.Equal(start + 3, TimeManager.ServerTime);
		Assert.True(TimeManager.Instance.timeFetched);

		TimeManager.CheckAndUpdateTime(start + 5);
		// Worked example: start + 5 is only 2 s ahead of the clock and start - 100 is behind, so
		// both are ignored. Start + 8, 5 s ahead, is taken.
		Assert.Equal(start + 3, TimeManager.ServerTime);
		TimeManager.CheckAndUpdateTime(start - 100);
		Assert.Equal(start + 3, TimeManager.ServerTime);
		TimeManager.CheckAndUpdateTime(start + 8);
		Assert.Equal(start + 8, TimeManager.ServerTime);
	}

	[Fact]
	public void PauseMarksTimeAsStale()
	{
		var clock = new GameObject("TimeManager").AddComponent<TimeManager>();
		TimeManager.CheckAndUpdateTime(PSUtil.GetCurrentTimestamp());

		FrameLoop.SendPause(true);

		Assert.False(clock.timeFetched);
	}
}
