/*
 * Shows a native system dialog that asks for tracking permission, behind a dimmed overlay.
 * Initialize marks the dialog as seen, opens it and tracks the view. Allow sets the pseudo
 * permission flag and closes; deny only tracks and closes. As in IosIDFAPopup, the game is paused
 * and its camera turned off while the popup is shown.
 */
using WellaLor;
using UnityEngine;
using UnityEngine.Assertions;
using WELREREN;
using DG.Tweening;
using Library;
using pingak9;

public class IosIDFAPseudoNativePopup : PopupScreen
{
	[SerializeField]
	private WELRERENImage backgroundOverlay;

	#region Implemented Methods

	public override void IntroAnimation()
	{
		// Sets the overlay fully transparent at once, then fades it to 75 percent over a quarter
		// second.
		backgroundOverlay.DOFade(0f, 0f);
		backgroundOverlay.DOFade(0.75f, 0.25f);
	}

	public override BaseScreen Initialize(params object[] parameters)
	{
		// Marked seen before the dialog opens, so the flag is set even if neither button is
		// pressed.
		IosIDFA.SeenIdfaPseudoNative = true;
		NativeDialog.OpenDialog("\"Word Wars\" would like permission to track you across apps and websites owned by other companies.", "Your data will be used to deliver personalized ads to you.", "Allow Tracking", "Ask App Not to Track", NativeYesClicked, NativeNoClicked);
		Track.TrackCounter("dialog", "", "", "idfa_pseudo_native", "view", "", "", "", "");
		return base.Initialize(parameters);
	}

	private void NativeYesClicked()
	{
		Game.IdfaPseudoPermissionGranted = true;
		Track.TrackCounter("dialog", "", "", "idfa_pseudo_native", "allow", "", "", "", "");
		HardwareBackButtonPressed();
	}

	private void NativeNoClicked()
	{
		Track.TrackCounter("dialog", "", "", "idfa_pseudo_native", "not_allow", "", "", "", "");
		HardwareBackButtonPressed();
	}

	#endregion

	#region Show/Hide

	public override void PostShow()
	{
		if (GameController.data != null)
		{
			GameController.data.paused = true;
			GameController.data.ToggleCamera(false);
		}
	}

	public override void DoBeforeHide()
	{
		if (GameController.data != null)
		{
			GameController.data.paused = false;
			GameController.data.ToggleCamera(true);
		}
	}

	#endregion
}
