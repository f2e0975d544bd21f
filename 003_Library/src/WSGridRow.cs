/*
 * One row of the word board. It shows as many board slots as its row data asks for, each set to
 * its score multiplier. When a word is played, it writes the score into the row's score slot and
 * spawns one letter tile per character in the matching slot. EnableGridRow reveals a row that
 * started behind a disabled overlay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using WELREREN;

public class WSGridRow : MonoBehaviour
{
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private WSBoardSlot[] _boardSlots;
    [SerializeField]
    private WSScoreSlot _scoreSlot;
    [SerializeField]
    private GameObject disabledRow;
    
    private WSGridRowData _gridRowData;

    public WSGridRowData GridRowData => _gridRowData;
    public WSBoardSlot[] BoardSlots => _boardSlots;
    public WSScoreSlot WSScoreSlot => _scoreSlot;

    public void Init(WSGridRowData rowData)
    {
        _gridRowData = rowData;
        InitUI();
    }

    private void InitUI()
    {
        // Slots past noOfBoardSlotsToBeShown are hidden, and scoreMultiplierPosData needs an entry
        // for each shown slot.
        for (int i = 0; i < _boardSlots.Length; i++)
        {
            if (i < _gridRowData.noOfBoardSlotsToBeShown)
            {
                _boardSlots[i].gameObject.SetActive(true);
                _boardSlots[i].Init(_gridRowData.scoreMultiplierPosData[i]);
            }
            else
            {
                _boardSlots[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Needs a CanvasGroup on this same object, which fades to full opacity over 0.5 s once the
    /// overlay is hidden.
    /// </summary>
    public void EnableGridRow()
    {
        disabledRow.SetActive(false);
        CanvasGroup      rowObject = this.GetComponent<CanvasGroup>();
        rowObject.DOFade(1f, 0.5f);
    }

    public void PlayWord(string wordPlayed, string score, GameObject prefabToSpawn, int roundNo = -1)
    {
        _scoreSlot.SetScore(score);

        // Letter i goes into slot i, so the word must not be longer than the slot array. Each slot
        // is reset before its tile is spawned, and the tile gets that slot's multiplier.
        for (int i = 0; i < wordPlayed.Length; i++)
        {
            Transform       parent                    = _boardSlots[i].ParentForUITile;
            _boardSlots[i].Reset();
            var             mul                       = _boardSlots[i].ScoreMultiplier;
            var             tile                      = Instantiate(prefabToSpawn,parent);

            var             gameplayTile              = tile.GetComponent<WSBoardTile>();
            gameplayTile.Init(wordPlayed[i].ToString(), mul);
        }
    }
}
