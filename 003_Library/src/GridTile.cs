/*
 * Only logs a message on drop and on mouse down.
 */
using UnityEngine;

public class GridTile : MonoBehaviour
{
    public void onDrop()
    {
        Debug.Log("on drop");

    }

    public void onMouseDown()
    {
        Debug.Log("on mouse down");

    }


}
