/*
 * Runs a two-step tracking-permission prompt on iOS. Initialize takes a bool and an
 * IosIdfaPopupData, fills the texts, and picks one of two layouts. When the bool is false the
 * sign-in buttons are hidden, and Yes passes control to IosIDFAPseudoNativePopup. When it is true,
 * Google and Facebook sign-in buttons appear for any account not yet connected, and Yes grants the
 * pseudo permission directly. While shown, the game is paused and its camera turned off; both are
 * restored before hiding. Each action sends a tracking counter labelled by the layout.
 */
using System;
using WellaLor;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using WELREREN;
using DG.Tweening;
using Library;
using Google;

public class IosIDFAPopup : PopupScreen
{
	public struct IosIdfaPopupData
	{
		public string Title;
		public string Body;
		public string CtaYes;
		public string CtaNo;

		public IosIdfaPopupData(string title, string body, string ctaYes, string ctaNo)
		{
			Title = title;
			Body = body;
			CtaYes = ctaYes;
			CtaNo = ctaNo;
		}
	}

	[SerializeField]
	private Image blackOverlay;
	[SerializeField]
	private RectTransform panel;

	[SerializeField]
	private WELRERENText titleText;
	[SerializeField]
	private WELRERENText bodyText;
	[SerializeField]
	private WELRERENText ctaYesText;
	[SerializeField]
	private WELRERENText ctaNoText;
	[SerializeField]
	private GameObject loginDivider;
	[SerializeField]
	private GameObject noCta;
	[SerializeField]
	private GameObject googleSignInButton;
	[SerializeField]
	private GameObject facebookSignInButton;

	/// <summary>
	/// True in the layout without sign-in buttons; it decides where Yes leads and which tracking
	/// label is used.
	/// </summary>
	private bool _var1FirstShow;
	/// <summary>
	/// True only when both Google and Facebook are already connected; this switches the tracking
	/// label to no_signin.
	/// </summary>
	private bool _noSignIn;

	private string TrackG_SignIn { get => _noSignIn ? "no_signin" : "signin"; }

	#region Animations and Show/Hide

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
	}

	public override void OutroAnimation(Action outroCallback)
	{
		AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
	}

	public override void PostShow()
	{
		// Guarded because the popup can show when no game controller exists.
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

	public override BaseScreen Initialize(params object[] parameters)
	{
		// With fewer than two parameters no text or button is changed and the prefab's own setup
		// stays.
		if (parameters.Length > 1)
		{
			var noSignIn = (bool) parameters[0];
			var idfaPopupData = (IosIdfaPopupData) parameters[1];
			_var1FirstShow = !noSignIn;

			titleText.text = idfaPopupData.Title;
			bodyText.text = idfaPopupData.Body;
			ctaNoText.text = idfaPopupData.CtaNo;
			ctaYesText.text = idfaPopupData.CtaYes;

			if (!noSignIn)
			{
				googleSignInButton.SetActive(false);
				facebookSignInButton.SetActive(false);
				loginDivider.SetActive(false);
				Track.TrackCounter("dialog", "", "", "idfa_context", "view", "normal", "", "", "");
			}
			else
			{
				var isGoogleLoggedIn = GoogleSignIn.GoogleIdConnected;
				var isFbLoggedIn = Util.IsFbLoggedIn();
				_noSignIn = isGoogleLoggedIn && isFbLoggedIn;
				googleSignInButton.SetActive(!isGoogleLoggedIn);
				facebookSignInButton.SetActive(!isFbLoggedIn);
				// The divider shows whenever at least one sign-in button is visible.
				loginDivider.SetActive(!isGoogleLoggedIn || !isFbLoggedIn);
				Track.TrackCounter("dialog", "", "", "idfa_context", "view", TrackG_SignIn, "", "", "");
				// The No button is hidden only in the sign-in layout.
				noCta.SetActive(false);
			}
		}
		return base.Initialize(parameters);
	}

	#endregion

	#region Clicked events

	public void GoogleSignInClicked()
	{
		SoundController.data.playTap();
		// Stops before any sign-in call or tracking when offline, and shows a no-internet notice
		// instead.
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}

		GoogleSignIn.AttemptSignIn();
		Util.fireAdjustEvent("b9t21g", "google_login");
		FirebaseEvents.FireFirebaseEvent("google_login");
		Track.TrackCounter("dialog", "", "", "idfa_context", "google_login", "signin", "", "", "");
		// The loading screen is shown after the sign-in request has started.
		GameController.data.ShowLoadingScreen();
	}

	public void FacebookSignInClicked()
	{
		SoundController.data.playTap();
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
			return;
		}
		FaceBookInitializer.instance.Login();
		Util.fireAdjustEvent("b9t21g", "fb_login");
		FirebaseEvents.FireFirebaseEvent("fb_login");
		Track.TrackCounter("dialog", "", "", "idfa_context", "fb_connect", "signin", "", "", "");
		GameController.data.ShowLoadingScreen();
	}

	public void YesCtaClicked()
	{
		SoundController.data.playTap();
		// In the first layout this popup closes and the pseudo-native popup asks for permission;
		// otherwise Yes grants the pseudo permission here.
		if (_var1FirstShow)
		{
			HardwareBackButtonPressed();
			Track.TrackCounter("dialog", "", "", "idfa_context", "allow", "normal", "", "", "");
			PSScreenManager.ShowPopup<IosIDFAPseudoNativePopup>();
		}
		else
		{
			Game.IdfaPseudoPermissionGranted = true;
			Track.TrackCounter("dialog", "", "", "idfa_context", "allow", TrackG_SignIn, "", "", "");
			HardwareBackButtonPressed();
		}
	}

	public void NoCtaClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "idfa_context", "not_allow", "normal", "", "", "");
		HardwareBackButtonPressed();
	}

	public void CrossButtonClicked()
	{
		SoundController.data.playTap();
		// The close event keeps the layout's label, so it can be matched with the view event.
		Track.TrackCounter("dialog", "", "", "idfa_context", "closed", _var1FirstShow ? "normal" : TrackG_SignIn, "", "", "");
		HardwareBackButtonPressed();
	}

	#endregion

}
