/*
 * Finds and gathers tile rack slots by scanning the children of one parent Transform in order, and
 * sends tiles back from a set of slots. Each child is expected to carry a WSTileRackSlot; a child
 * without one fails on the null result. The static instance points to the last rack that woke.
 */
using System.Collections.Generic;
using UnityEngine;
using WellaLor;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class WSTileRack : MonoBehaviour {
    public static WSTileRack instance;
    [SpaceAttribute]
    [HeaderAttribute("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Transform _tileRackParent = default;
    public Transform TileRackParent {
        get => _tileRackParent;
    }

    private void Awake() {
        instance = this;
    }

    /// <summary>
    /// GetEmptySlot
    /// </summary>
    /// <returns></returns>
    public WSTileRackSlot GetEmptySlot() {
        // Returns the first child, in child order, that is empty, active and holds no tile, or
        // null when none qualifies.
        int childLength = _tileRackParent.childCount;
        for (int num = 0; num < childLength; num++) {
            WSTileRackSlot child = _tileRackParent.GetChild(num).GetComponent<WSTileRackSlot>();
            // activeSelf ignores whether a parent is active, so only the slot's own hidden state
            // excludes it.
            if (child.IsEmpty && child.gameObject.activeSelf && child.WSUiTile == null) {
                return child;
            }
        }
        return default;
    }

    /// <summary>
    /// Recall
    /// </summary>
    /// <param name="tileRackSlots"></param>
    /// <param name="animate"></param>
    public void Recall(WSTileRackSlot[] tileRackSlots, bool animate = true) {
        // Slots without a tile are skipped, and the animate flag is passed on to each tile's own
        // Recall.
        for (int index = 0; index < tileRackSlots.Length; index++) {
            WSTileRackSlot rackSlot = tileRackSlots[index];
            if (rackSlot.WSUiTile != null) {
                rackSlot.WSUiTile.Recall(animate);
            }
        }
    }

    /// <summary>
    /// GetActiveTileRackSlots - Get childs with uiTile.
    /// </summary>
    /// <returns></returns>
    public List<WSTileRackSlot> GetActiveTileRackSlots() {
        // Builds a new list each call, so later changes to the slots do not update it. A slot
        // counts only when it holds a tile and is not flagged empty.
        int childCount = _tileRackParent.childCount;
        List<WSTileRackSlot> activeTileRackSlots = new List<WSTileRackSlot>();
        for (int index = 0; index < childCount; index++) {
            var child = _tileRackParent.GetChild(index).GetComponent<WSTileRackSlot>();
            if (child.WSUiTile != null && !child.IsEmpty) {
                activeTileRackSlots.Add(child);
            }
        }
        return activeTileRackSlots;
    }

}
