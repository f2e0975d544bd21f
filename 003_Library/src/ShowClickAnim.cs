/*
 * Shows or hides the assigned click object by toggling it active.
 */
using UnityEngine;

public class ShowClickAnim : MonoBehaviour 
{
	public GameObject click;
	
	public void ShowClicAnim () 
	{
		click.SetActive (true);
	}

	public void HideClickAnim() 
	{
		click.SetActive(false);
	}
}
