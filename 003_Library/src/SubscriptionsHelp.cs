/*
 * Backs the buttons of a help popup. The FAQ button opens the help center only when online and
 * otherwise shows a no-internet notice; Back hands off to the screen manager.
 */
using WellaLor;
using UnityEngine;

public class SubscriptionsHelp : PopupScreen
{
	public void CheckFaqClicked()
	{
		SoundController.data.playTap();
		if (UIController.instance.CheckForInternet())
		{
			Util.ShowHelpCenter();
			CheckHide();
		}
		else
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
		}
	}

	public void BackButtonClicked()
	{
		SoundController.data.playTap();
		PSScreenManager.BackActionOnFocus();
	}
}
