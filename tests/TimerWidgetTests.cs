/*
 * Builds a Timer with a label and a countdown length, then runs frames. It checks the label text
 * for each format and that OnTimerEnd fires exactly once.
 */
using UnityEngine;
using Xunit;

public class TimerWidgetTests : AppShellTest
{
	private static Timer Countdown(double seconds, TimerFormat format = TimerFormat.HMS)
	{
		var timer = new GameObject("Timer").AddComponent<Timer>();
		timer.timerLabel = new GameObject("Label").AddComponent<TMPro.TextMeshProUGUI>();
		timer.timerFormat = format;
		// The length is added to whatever finalTime the component already holds.
		timer.finalTime += seconds;
		return timer;
	}

	[Theory]
	[InlineData(TimerFormat.HMS, "01h : 02m : 05s")]
	[InlineData(TimerFormat.HMSNoExtensions, "01:02:05")]
	[InlineData(TimerFormat.HM1, "01h:02m")]
	[InlineData(TimerFormat.SS, "3725")]
	public void CountdownShowsTimeLeftInItsFormat(TimerFormat format, string label)
	{
		// 3725.5 s is 1 h 2 min 5.5 s. After one frame each format shows 01, 02 and 05, and the
		// seconds format shows 3725 with the fraction dropped.
		var timer = Countdown(3725.5, format);

		FrameLoop.RunFrame();

		Assert.Equal(label, timer.timerLabel.text);
	}

	[Fact]
	public void CountdownEndsOnce()
	{
		var timer = Countdown(2);
		int ended = 0;
		timer.OnTimerEnd = () => ended++;

		FrameLoop.Run(100);
		// 100 frames is about 1.67 s, still short of the 2 s end.
		Assert.Equal(0, ended);
		FrameLoop.Run(60);

		// 60 more frames pass the end, yet the callback has fired only once.
		Assert.Equal(1, ended);
	}
}
