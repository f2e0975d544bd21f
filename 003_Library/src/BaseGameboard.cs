/*
 * Collects the board's slot objects from the configured rows and themes the background sprite;
 * SetBoardSlots must run before BoardSlots is read, and Setup is an empty hook for subclasses to
 * override.
 */
using WELREREN;
using System.Collections.Generic;
using UnityEngine;

public class BaseGameboard : MonoBehaviour
{

    private const string TAG_BOARD_SLOT = "BoardSlot";

    //helper variables for slot setting
    [SerializeField]
    private GameObject[] rows;
    [SerializeField]
    protected CameraScale cameraScale;
    [SerializeField]
    protected Camera gameboardCamera;
    public List<GameObject> BoardSlots { get; } = new List<GameObject>();
    public GameObject wordRadarPowerUpBoardParticleEffect;
    public GameObject shineEffect;
    public GameObject bg;

    /// <summary>
    /// Fills BoardSlots only while it is empty, so a second call adds no duplicates; slots keep row
    /// order, then child order, and only direct children tagged BoardSlot count.
    /// </summary>
    public void SetBoardSlots()
    {
        if (BoardSlots.Count == 0)
        {
            for (int i = 0; i < rows.Length; ++i)
            {
                int childCount = rows[i].transform.childCount;
                for (int j = 0; j < childCount; ++j)
                {
                    GameObject child = rows[i].transform.GetChild(j).gameObject;
                    if (child.CompareTag(TAG_BOARD_SLOT))
                        BoardSlots.Add(child);
                }
            }
        }

    }

    public void SetGameBoardBg()
    {
        // bg must carry a WELRERENSpriteRenderer; without one GetComponent yields null and the
        // next line throws.
        var bgSpriteRenderer = bg.GetComponent<WELRERENSpriteRenderer>();
        bgSpriteRenderer.themedColor = new WELRERENColorInPalette(WELRERENColorType.Sprites, WELRERENIndexInPalette._6);
        bgSpriteRenderer.OnThemedSetup();
    }
    protected virtual void Setup()
    {
    }
}
