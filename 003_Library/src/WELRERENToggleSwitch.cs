/*
 * Animated on/off switch: a click on an attached Button or a SetState call slides the knob right
 * for on or left for off with DOTween, swaps the background and knob gradient palette entries, and
 * invokes OnTrue or OnFalse once the pivot tween ends. animationInProgress rejects new toggles
 * until the punch-scale tween finishes, and user input stays disabled across that time.
 */
using UnityEngine;
using WELREREN;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
public class WELRERENToggleSwitch : MonoBehaviour
{
	public bool state;
	public float transitionTime;
	private Gradient enabledGradient;
	private Gradient disabledGradient;
	private GradientColorKey[] enabledColorKey;
	private GradientColorKey[] disabledColorKey;
	private GradientAlphaKey[] enabledAlphaKey;
	private GradientAlphaKey[] disabledAlphaKey;
	public RectTransform knob;

	public UnityEvent OnTrue;
	public UnityEvent OnFalse;
	Button button;
	/// <summary>
	/// Cleared only by the 0.5-second punch-scale callback, not by the transitionTime tweens.
	/// </summary>
	bool animationInProgress;
	void Awake()
	{
		// Without a Button the switch reacts only to SetState or direct ToggleState calls.
		if(GetComponent<Button>()!=null)
		{
			button = GetComponent<Button>();
			button.onClick.AddListener(delegate
			{
				if (!animationInProgress)
					ToggleState(!state);
			});
		}
	}
	public void SetState(bool state)
	{
		if (!animationInProgress)
			ToggleState(state);
	}
	public void ToggleState(bool state)
	{
		// Input is disabled before the busy check; if a toggle is already running, its own
		// punch-scale callback re-enables input.
		Util.EnableUserInputs(false);
		knob.localScale = new Vector3(1.4f, 1.4f, 1.4f);
		WELREREN.WELRERENGradient backgroundGradient = GetComponent<WELREREN.WELRERENGradient>();
		WELREREN.WELRERENGradient knobGradient = knob.GetComponent<WELREREN.WELRERENGradient>();
		if(!animationInProgress)
		{
			animationInProgress = true;
			if(state)
			{
				knob.DOAnchorMin(new Vector2(1, 0.5f), transitionTime);
				knob.DOAnchorMax(new Vector2(1, 0.5f), transitionTime);
				knob.DOPunchScale(Vector3.one * 0.2f, 0.5f, 1).OnComplete(() =>
				{
					knob.localScale = new Vector3(1.4f, 1.4f, 1.4f);
					animationInProgress = false;
					Util.EnableUserInputs(true);
				});
				// OnTrue fires after transitionTime, separately from the punch-scale callback that
				// ends the busy state.
				knob.DOPivot(new Vector2(0.75f, 0.5f), transitionTime).OnComplete(() =>
				{
					OnTrue.Invoke();
				});
				// On uses Gradients1 entries _5 and _6, off uses _11 and _12; OnThemedSetup
				// applies the new colours.
				backgroundGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
				backgroundGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
				knobGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
				knobGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
				backgroundGradient.OnThemedSetup();
				knobGradient.OnThemedSetup();
			}
			else
			{
				knob.DOAnchorMin(new Vector2(0, 0.5f), transitionTime);
				knob.DOAnchorMax(new Vector2(0, 0.5f), transitionTime);
				knob.DOPunchScale(Vector3.one * 0.2f, 0.5f, 1).OnComplete(() =>
				{
					knob.localScale = new Vector3(1.4f, 1.4f, 1.4f);
					animationInProgress = false;
					Util.EnableUserInputs(true);
				});
				knob.DOPivot(new Vector2(0.25f,0.5f),transitionTime).OnComplete(()=>
				{
					OnFalse.Invoke();
				});
				backgroundGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
				backgroundGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
				knobGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
				knobGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
				backgroundGradient.OnThemedSetup();
				knobGradient.OnThemedSetup();
			}
			// state changes as the animation starts, so it reads the new value while the knob is
			// still moving.
			this.state = state;
		}
	}
}
