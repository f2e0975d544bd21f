/*
 * Readies a letter tile by resetting its local position and its RectTransform anchors and offsets,
 * then shows the upper-cased letter and its score from WordStrike.GetLetterScore.
 */
using TMPro;
using UnityEngine;

public class WSBoardTile : MonoBehaviour
{
    [SerializeField] private TMP_Text letterText;
    [SerializeField] private TMP_Text scoreText;

    public void Init(string letter, ScoreMultiplier scoreMultiplierType)
    {
        ResetPosition();
        ResetRectTransform();
        // Upper-casing before both uses means the score lookup always receives the upper-case
        // letter.
        letter = letter.ToUpper();
        letterText.text = letter;
        scoreText.text = WordStrike.GetLetterScore(letter).ToString();
    }

    private void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }

    private void ResetRectTransform()
    {
        GetComponent<RectTransform>().offsetMax = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().offsetMin = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().anchorMin = Constants.VECTOR3_ZERO;
        GetComponent<RectTransform>().anchorMax = Constants.VECTOR3_ONE;
    }
}
