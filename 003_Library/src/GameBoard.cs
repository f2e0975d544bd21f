/*
 * Logs a message when its pointer-up handler is called.
 */
using UnityEngine;

public class GameBoard : MonoBehaviour {

	public void onPointerUp()
    {
        Debug.Log("on Pointer up");
    }

}
