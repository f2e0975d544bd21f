using UnityEngine;
using I2.Loc;

/// <summary>
/// This script exists for setting the animation booleans.
/// This gets set at the last frame of the popup in and popup out animations to disable the animator (so gameobject doesn't look active in the editor when it is not), or to set the animation boolean to closed (so if closed using back, it can animate out again)
/// We need these functions to set animation booleans as Animator.SetBool is not a function that can be called in a unity event like prop changes, start and end of animations etc.
/// </summary>

public class DisableAnimator : MonoBehaviour {

	public void DisableAnim()
	{
		GetComponent<Animator>().enabled = false;
	}

	public void SetBoolForMorePanel()
	{
	}

	public void SetBoolForPopupSlideUp()
	{
        // Does nothing while QuestBadgeShare.instance exists.
        if (QuestBadgeShare.instance != null)
            return;
		if(GetComponent<Animator>().GetBool("closePopup"))
		{
			GameObject screen = this.gameObject;

            //Hide play screen pop-up
			if(Util.CurScreen == 3 && GameController.data != null)
            {
                GameController.data.ToggleCamera(true);
				GameController.data.paused = false;
            }

			screen.SetActive(false);
			// These tagged popups are created per use, so they are destroyed on close rather than
			// only hidden.
			switch(screen.tag)
			{
				case "ReturnPlayer":
				case "RateGame":
				case "ConnectAndPlay":
				case "WordenGameFtue":
				case "PowerupsIntro":
				Destroy(screen);
				break;
			}
			// Cleared so that a popup that is shown again can animate out again when closed.
			GetComponent<Animator>().SetBool("closePopup", false);
		}
	}

	//New Turns Panel
	public void HideNudgeButton()
	{
		GameObject screen = this.gameObject;
		Debug.Log("Hide Nudge Button as animation is now completed");
		// Depends on child order: child 3 is the nudge button and child 4 is its replacement.
		screen.transform.GetChild(3).gameObject.SetActive(false);
		screen.transform.GetChild(4).gameObject.SetActive(true);
		screen.GetComponent<Animator>().enabled = false;
	}

	public void SetBoolForTileSwaping()
	{
		GameController.data.canSwapTiles = true;
	}
}
