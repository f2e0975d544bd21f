/*
 * Builds a minimal board: a sleeping UIController set as the instance, a GameController holding
 * the meter icon, and a More panel with a hand-made toggle switch and a CanvasGroup on its icon.
 * Two clicks of the meter button move the stored WORD_STRENGTH_METER_STATE from unset to 1 and
 * back to 0. PutBack clears both statics and the key, so the next test starts unset.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

// The board's "More" menu: the word strength meter switch, kept in PlayerPrefs and shown on the board.
public class InGameMoreMenuTests : AppShellTest
{
	/// <summary>
	/// Makes a toggle from a gradient-coloured object with a gradient-coloured knob child, a 0.2 s
	/// transition, and OnTrue and OnFalse events assigned so neither is null.
	/// </summary>
	private static WELRERENToggleSwitch Switch(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<WELRERENGradient>();
		var knob = new GameObject("Knob").AddComponent<RectTransform>();
		knob.gameObject.AddComponent<WELRERENGradient>();
		knob.SetParent(go.transform);
		var toggle = go.AddComponent<WELRERENToggleSwitch>();
		toggle.knob = knob;
		toggle.transitionTime = 0.2f;
		toggle.OnTrue = new UnityEngine.Events.UnityEvent();
		toggle.OnFalse = new UnityEngine.Events.UnityEvent();
		return toggle;
	}

	[Fact]
	public void MeterSwitchTurnsTheWordStrengthMeterOnAndOff()
	{
		var ui = AppShellTestScene.SleepingController();
		ui.eventSystem = new GameObject("EventSystem");
		UIController.instance = ui;
		var board = new GameObject("GameController").AddComponent<GameController>();
		var meter = new GameObject("WordStrengthMeter");
		board.wordStrengthMeterIcon = meter;
		var more = new GameObject("GameBoardMorePanel").AddComponent<GameBoardMorePanel>();
		more.wsmToggleSwitch = Switch("WsmToggle");
		more.wsmMorePanelIcon = new GameObject("WsmIcon").AddComponent<Image>();
		var icon = more.wsmMorePanelIcon.gameObject.AddComponent<CanvasGroup>();
		PlayerPrefs.DeleteKey("WORD_STRENGTH_METER_STATE");

		more.WordStrengthMeterButtonClicked();   // no setting yet counts as off
		// At 60 frames a second, 40 frames outlast the 0.2 s transition, so the switch state and
		// the icon alpha have settled before the checks.
		FrameLoop.Run(40);

		Assert.Equal(1, PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE"));
		Assert.True(more.wsmToggleSwitch.state);
		Assert.Equal(1f, icon.alpha);
		Assert.False(meter.activeSelf);            // no tile on the board yet: nothing to rate

		more.WordStrengthMeterButtonClicked();
		FrameLoop.Run(40);

		Assert.Equal(0, PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE"));
		Assert.False(more.wsmToggleSwitch.state);
		// Off dims the icon to 0.6 alpha, compared to three decimal places because the value is a
		// float.
		Assert.Equal(0.6f, icon.alpha, 3);
		Assert.False(meter.activeSelf);
	}

	protected override void PutBack()
	{
		UIController.instance = null;
		GameController.data = null;
		PlayerPrefs.DeleteKey("WORD_STRENGTH_METER_STATE");
	}
}
