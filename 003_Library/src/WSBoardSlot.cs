/*
 * Sets up one board cell from an integer score multiplier. Zero gives a plain cell; any other
 * value shows its label and a tinted, outlined slot image in place of the cell's own Image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WSBoardSlot : MonoBehaviour
{
    [SerializeField] private TMP_Text scoreMultiplierText;
    [SerializeField] private Image boardSlotImage;
    [SerializeField] private Transform parentForUITile;

    private ScoreMultiplier scoreMultiplier;
    public ScoreMultiplier ScoreMultiplier => scoreMultiplier;
    public Transform ParentForUITile => parentForUITile;

    public void Init(int scoreMultiplierValue)
    {
        InitData(scoreMultiplierValue);
        InitUI();
    }

    private void InitData(int scoreMultiplierValue)
    {
        scoreMultiplier = (ScoreMultiplier)scoreMultiplierValue;
    }

    private void InitUI()
    {
        scoreMultiplierText.gameObject.SetActive(true);
        scoreMultiplierText.text = (int)scoreMultiplier == 0 ? string.Empty : scoreMultiplier.ToString();
        boardSlotImage.gameObject.GetComponent<Outline>().enabled = false;
        GetComponent<Image>().enabled = true;

        if ((int)scoreMultiplier != 0)
        {
            // The tint comes from WordStrike.smTileColorMap, so each non-zero multiplier used
            // needs an entry there.
            boardSlotImage.color = WordStrike.smTileColorMap[scoreMultiplier];
            boardSlotImage.gameObject.GetComponent<Outline>().enabled = true;
            GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Reset hides the outline and the root Image but leaves the tint and the multiplier text as
    /// they were.
    /// </summary>
    public void Reset()
    {
        boardSlotImage.gameObject.GetComponent<Outline>().enabled = false;
        GetComponent<Image>().enabled = false;
    }
}
