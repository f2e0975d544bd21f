using UnityEngine;

/// <summary>The scene's swipe-input component; callers switch it off while something else takes the touches.</summary>
public class Swiper : MonoBehaviour
{
    public static Swiper instance;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }
}
