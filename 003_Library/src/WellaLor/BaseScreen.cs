using System;
using UnityEngine;

namespace WellaLor
{
	/// <summary>
	/// What the screen managers call on every screen and popup: Initialize shows the screen (intro
	/// animation, then Show and PostShow a frame later, after its Start), CheckHide closes it
	/// (DoBeforeHide, outro animation, then Hide). The event wiring of Show and Hide is in the older
	/// half, BaseScreen.cs.
	/// </summary>
	public abstract partial class BaseScreen
	{
		[SerializeField] private BaseScreenData screenData;
		private bool initialized;
		private bool hiding;

		public BaseScreenData ScreenData => screenData ?? (screenData = CreateScreenData());

		protected virtual BaseScreenData CreateScreenData() => new BaseScreenData(0);

		public virtual BaseScreen Initialize(params object[] parameters)
		{
			MarkAsInitialized();
			IntroAnimation();
			StartCoroutine(ShowAfterStart());
			return this;
		}

		/// <summary>The engine runs a new screen's Start in the frame after it is made: Show waits a frame for it.</summary>
		private System.Collections.IEnumerator ShowAfterStart()
		{
			yield return null;
			if (!hiding)
			{
				Show();
			}
		}

		/// <summary>For screens whose Initialize does not call the base one.</summary>
		protected void MarkAsInitialized()
		{
			initialized = true;
			hiding = false;
		}

		public virtual void IntroAnimation()
		{
		}

		public virtual void OutroAnimation(Action outroCallback)
		{
			outroCallback?.Invoke();
		}

		public virtual void DoBeforeHide()
		{
		}

		/// <summary>Closes the screen once, whatever the number of calls while the outro runs.</summary>
		public void CheckHide()
		{
			if (hiding || this == null)
			{
				return;
			}
			hiding = true;
			DoBeforeHide();
			OutroAnimation(Hide);
		}

		/// <summary>A back press before the screen is set up is ignored.</summary>
		public virtual void HardwareBackButtonPressed()
		{
			if (initialized)
			{
				CheckHide();
			}
		}
	}
}
