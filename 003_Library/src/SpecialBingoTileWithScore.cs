/*
 * Fills a letter tile's letter and score labels, hiding the score block when the score is the
 * empty string.
 */
using TMPro;
using UnityEngine;

public class SpecialBingoTileWithScore : MonoBehaviour
{
    #region UNITY_INSPECTOR_FIELDS

    [SerializeField] private TMP_Text leterText;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private GameObject scoreBlock;

    #endregion

    #region PUBLIC_METHODS

    public void Init(string letter, string score = "")
    {
        // This only hides the block; a non-empty score leaves its active state as set in the
        // scene.
        if (score == "")
            scoreBlock.SetActive(false);

        leterText.text = letter;
        scoreText.text = score;
    }

    #endregion PUBLIC_METHODS
}
