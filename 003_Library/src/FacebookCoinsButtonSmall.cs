/*
 * Resets a small coins button's layout each time it is enabled. It shows the coins banner if one
 * is assigned, then places the Facebook icon and label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FacebookCoinsButtonSmall : MonoBehaviour
{
    [SerializeField]
    private RectTransform textTransform;
    [SerializeField]
    private GameObject coinsBanner;
    [SerializeField]
    private RectTransform fbIconTransform;

    private Vector2 backupPos = Vector2.zero;
    private Vector2 fbIconPos1 = new Vector2(22, 0);
    private Vector2 fbIconPosMpGamePanel = new Vector2(48, 0);
    public void OnEnable()
    {
        if (coinsBanner != null)
        {
            coinsBanner.SetActive(true);
        }
        if (fbIconTransform != null)
        {
            // With an icon assigned, the icon goes to (22, 0) and the label is centred on its
            // anchor.
            fbIconTransform.anchoredPosition = fbIconPos1;
            if (textTransform != null)
            {
                textTransform.anchoredPosition = Vector3.zero;
            }
        }
        else
        {
            if (textTransform != null && backupPos != Vector2.zero)
            {
                textTransform.anchoredPosition = backupPos;
            }
        }

        // This runs after the placement above, so on the multiplayer game list the icon ends at
        // (48, 0) instead of (22, 0).
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(MpGameListV2)))
        {
            fbIconTransform.anchoredPosition = fbIconPosMpGamePanel;
        }


    }
}
