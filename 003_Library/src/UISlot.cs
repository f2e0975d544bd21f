/*
 * Holds one public reference to a UI tile GameObject for this slot.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISlot : MonoBehaviour
{
    
    public GameObject UITile;
}
