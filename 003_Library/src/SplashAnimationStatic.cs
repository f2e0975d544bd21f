/*
 * Static splash variant that reports the animation as complete as soon as the object wakes.
 */
using UnityEngine;

public class SplashAnimationStatic : MonoBehaviour
{
    private void Awake()
    {
        Scene.RaiseOnAnimationComplete();
    }
}
