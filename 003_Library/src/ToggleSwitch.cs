/*
 * Animated on/off switch that slides a knob to the right or left edge and recolors the knob and
 * the background. OnTrue or OnFalse fires when the slide ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleSwitch : MonoBehaviour
{
	public bool state;

	public float transitionTime;

	public Color enabledColor;

	public Color disabledColor;

	public RectTransform knob;

	public UnityEvent OnTrue;

	public UnityEvent OnFalse;

	private Button button;

	private bool animationInProgress;

	private void Awake()
	{
		if (GetComponent<Button>() != null)
		{
			button = GetComponent<Button>();
			button.onClick.AddListener(delegate
			{
				if (!animationInProgress)
				{
					ToggleState(!state);
				}
			});
		}
	}

	public void SetState(bool state)
	{
		if (!animationInProgress)
		{
			ToggleState(state);
		}
	}

	public void ToggleState(bool state)
	{
		// User input is disabled before the in-progress check. A call that returns early leaves it
		// disabled until the running punch tween finishes and re-enables it.
		Util.EnableUserInputs(enable: false);
		knob.localScale = new Vector3(1.4f, 1.4f, 1.4f);
		if (animationInProgress)
		{
			return;
		}
		animationInProgress = true;
		if (state)
		{
			// The anchors at x 1 and a pivot of 0.75 keep the knob inside the right edge. The off
			// branch mirrors this with 0 and 0.25.
			knob.DOAnchorMin(new Vector2(1f, 0.5f), transitionTime);
			knob.DOAnchorMax(new Vector2(1f, 0.5f), transitionTime);
			// The 0.5s punch ends the animation: it restores the 1.4 scale, clears the busy flag
			// and re-enables input. This is independent of transitionTime.
			knob.DOPunchScale(Vector3.one * 0.2f, 0.5f).OnComplete(delegate
			{
				knob.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				animationInProgress = false;
				Util.EnableUserInputs(enable: true);
			});
			knob.DOPivot(new Vector2(0.75f, 0.5f), transitionTime).OnComplete(delegate
			{
				OnTrue.Invoke();
			});
			knob.GetComponent<Image>().DOColor(enabledColor, transitionTime);
			GetComponent<Image>().DOColor(enabledColor, transitionTime);
		}
		else
		{
			knob.DOAnchorMin(new Vector2(0f, 0.5f), transitionTime);
			knob.DOAnchorMax(new Vector2(0f, 0.5f), transitionTime);
			knob.DOPunchScale(Vector3.one * 0.2f, 0.5f).OnComplete(delegate
			{
				knob.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				animationInProgress = false;
				Util.EnableUserInputs(enable: true);
			});
			knob.DOPivot(new Vector2(0.25f, 0.5f), transitionTime).OnComplete(delegate
			{
				OnFalse.Invoke();
			});
			knob.GetComponent<Image>().DOColor(disabledColor, transitionTime);
			GetComponent<Image>().DOColor(disabledColor, transitionTime);
		}
		// state changes immediately, before the tweens finish. OnTrue or OnFalse only fires later,
		// when the pivot tween completes.
		this.state = state;
	}
}
