/*
 * Animation event target that reports through Scene that the splash animation has finished.
 */
using UnityEngine;

public class SplashAnimation : MonoBehaviour
{
    public void OnAnimationComplete()
    {
        Scene.RaiseOnAnimationComplete();
    }
}
