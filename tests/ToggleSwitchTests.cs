/*
 * Builds a ToggleSwitch on an inactive button object, wires its knob and events, then activates it
 * and taps it. While the knob moves, the controller's event system is off, and a second tap during
 * the move is ignored. After the transition the switch reports on exactly once, with the knob
 * anchored at the right edge.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToggleSwitchTests : AppShellTest
{
	[Fact]
	public void TapSlidesTheKnobOnBlocksInputWhileMovingThenReportsOn()
	{
		var ui = AppShellTestScene.SleepingController();
		ui.eventSystem = new GameObject("EventSystem");
		// The controller is made the shared instance so that its eventSystem is the one observed;
		// PutBack nulls it.
		UIController.instance = ui;
		var go = new GameObject("SoundToggle", typeof(RectTransform));
		// The object stays inactive until the knob and events are set, because Unity holds back
		// Awake and OnEnable of components added to an inactive object.
		go.SetActive(false);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		var toggle = go.AddComponent<ToggleSwitch>();
		toggle.transitionTime = 0.3f;
		toggle.knob = AppShellTestScene.Child(go, "Knob").GetComponent<RectTransform>();
		toggle.knob.gameObject.AddComponent<Image>();
		toggle.OnTrue = new UnityEngine.Events.UnityEvent();
		toggle.OnFalse = new UnityEngine.Events.UnityEvent();
		int on = 0, off = 0;
		toggle.OnTrue.AddListener(() => on++);
		toggle.OnFalse.AddListener(() => off++);
		go.SetActive(true);

		button.onClick.Invoke();
		Assert.False(ui.eventSystem.activeSelf);
		// Six frames is 0.1 s, inside the 0.3 s transition, so the second tap lands mid-move.
		FrameLoop.Run(6);
		button.onClick.Invoke();
		FrameLoop.Run(40);

		Assert.True(toggle.state);
		Assert.Equal((1, 0), (on, off));
		// An anchorMin of (1, 0.5) puts the knob at the right edge, the on position.
		Assert.Equal(new Vector2(1f, 0.5f), toggle.knob.anchorMin);
		Assert.True(ui.eventSystem.activeSelf);
	}

	protected override void PutBack() => UIController.instance = null;
}
