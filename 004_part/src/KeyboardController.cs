/*
 * Keeps a keyboard-shown flag, reachable statically through the first instance to wake.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyboardController : MonoBehaviour 
{
	public static KeyboardController instance;

	public bool keyboardShown;

	public void Awake ()
	{
		// Later instances leave the first one in place.
		if (instance == null) {
			instance = this;
		}
	}
}
