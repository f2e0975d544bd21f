/*
 * Hides the first child of this object whenever the component is disabled.
 */
using DG.Tweening;
using UnityEngine;

public class NextGameButton : MonoBehaviour
{
    private void OnDisable()
    {
        gameObject.transform.GetChild(0).gameObject.SetActive(false);
    }
}
