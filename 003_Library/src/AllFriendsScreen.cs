/*
 * Screen whose back handler plays a tap sound, then asks the screen manager to go back.
 */
using Library;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AllFriendsScreen : TweenedScreen
{
	public void BackButtonPressed()
	{
		SoundController.data.playTap();
		PSScreenManager.BackActionOnFocus();
	}
}
