/*
 * Holds one rack position: its index, whether it holds a tile, and a score multiplier that sets
 * its label and color. Init must run before use, because until then the index is -1.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;



public class WSTileRackSlot : MonoBehaviour {
    #region VARIABLES

    [SerializeField]
    private bool isEmpty = false;
    [SerializeField]
    private WSUITile _uiTile = default;
    [SerializeField]
    private ScoreMultiplier scoreMultiplier;

    int index = -1;

    #endregion



    #region PROPERTIES

    public bool IsEmpty { get => isEmpty; }
    public WSUITile WSUiTile { get => _uiTile; }
    public int Index { get => index; }
    public ScoreMultiplier ScoreMultiplier { get => scoreMultiplier; }
    #endregion



    #region PUBLIC CALLS

    /// <summary>
    /// Slot UI stuff inc
    /// </summary>
    /// <param name="index"></param>
    /// <param name="showSlot"></param>
    /// <param name="sm"></param>
    public void Init(int index, bool showSlot = false, int sm = 0) {
        // Clears the tile state before the index and multiplier are set, so a reused slot starts
        // empty.
        isEmpty = true;
        _uiTile = null;
        ShowSlot(showSlot);
        this.index = index;
        InitUI(sm);
    }

    /// <summary>
    /// InitUI
    /// </summary>
    /// <param name="scoreMultiplierValue"></param>
    private void InitUI(int scoreMultiplierValue) {
        // The int is cast straight to the enum. No2X shows no label; any other value shows its
        // enum name, and the color comes from the map keyed by that value.
        scoreMultiplier = (ScoreMultiplier)scoreMultiplierValue;
        // Needs a TMP_Text on the first child and an Image on this object.
        transform.GetChild(0).GetComponent<TMP_Text>().text = scoreMultiplier == ScoreMultiplier.No2X ? string.Empty : scoreMultiplier.ToString();
        GetComponent<Image>().color = WordStrike.smTileColorMap[scoreMultiplier];
    }

    public void SetUITile(WSUITile wsUITile) {
        // A null tile is ignored, so clearing a slot has to go through ResetTileRackSlot.
        if (wsUITile != null) {

            //Update for tile in slot
            _uiTile = wsUITile;
            isEmpty = false;
        }
    }

    public void ShowSlot(bool showSlot) {
        // Passing true changes nothing; only false clears the slot.
        if (!showSlot) {
            ResetTileRackSlot();
        }
    }

    /// <summary>
    /// Reset slot
    /// </summary>
    public void ResetTileRackSlot() {
        isEmpty = true;
        _uiTile = null;
    }
    #endregion
}
