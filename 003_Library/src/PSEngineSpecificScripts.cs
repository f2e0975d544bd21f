/*
 * Adds PSDummyManager to this GameObject when it wakes.
 */
using UnityEngine;

public class PSEngineSpecificScripts : MonoBehaviour
{
    void Awake()
    {
        this.gameObject.AddComponent<PSDummyManager>();
    }
}
