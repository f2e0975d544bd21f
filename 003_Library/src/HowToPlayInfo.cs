/*
 * Popup that, when a game controller exists, pauses the game and turns its camera off while shown
 * and undoes both before hiding. It logs a view with its first parameter and a close when the user
 * taps Close.
 */
using WellaLor;
using UnityEngine;

public class HowToPlayInfo : PopupScreen
{

	public override BaseScreen Initialize(params object[] parameters)
	{
		if (GameController.data != null)
		{
			GameController.data.paused = true;
			GameController.data.ToggleCamera(false);
		}
		// Needs at least one parameter, either a string or null; any other type makes this cast
		// throw.
		string trackString = (string)parameters[0];
		Track.TrackCounter("dialog", "", "", "progress_map_info", "view", "", trackString, "", "");
		return base.Initialize(parameters);
	}

	public override void DoBeforeHide()
	{
		if (GameController.data != null)
		{
			GameController.data.paused = false;
			GameController.data.ToggleCamera(true);
		}
	}
        
	public void Close()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "", "progress_map_info", "close", "", "user_triggered");
		CheckHide();
	}

}
