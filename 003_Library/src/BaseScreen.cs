/*
 * A base class for screens. Show subscribes to the global close-screen and back-button events,
 * then calls PostShow. Hide unsubscribes and destroys the GameObject. Each event carries a screen
 * type, and only an instance whose runtime type equals that type responds.
 */
using System;
using UnityEngine;

namespace WellaLor {
public abstract partial class BaseScreen : MonoBehaviour, IBaseScreen
{
	public virtual void Hide()
	{
		GameEvents.OnUiEventCloseScreen -= new GameEvents.UiEventCloseScreen(this.CheckHide);
        GameEvents.OnUiEventOnBackButtonPressed -= new GameEvents.UiEventCloseScreen(this.CheckBack);
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
	}

	public virtual void PostShow()
	{
	}

	public virtual void Show()
	{
		GameEvents.OnUiEventCloseScreen += new GameEvents.UiEventCloseScreen(this.CheckHide);
        GameEvents.OnUiEventOnBackButtonPressed += new GameEvents.UiEventCloseScreen(this.CheckBack);
        this.PostShow();
	}

	public virtual void CheckBack(Type baseScreen)
	{
		// `this != null` uses Unity's overloaded check, so a destroyed screen still subscribed
		// ignores the event.
		if (this != null && gameObject != null && GetType() == baseScreen)
		{
			Back();
		}
	}

	public virtual void Back()
	{
	}

	public void CheckHide(Type baseScreen)
	{
		if (this != null && gameObject != null && GetType() == baseScreen)
		{
			if (gameObject != null)
			{
				Hide();
			}
		}
	}
}
}
