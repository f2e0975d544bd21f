/*
 * Builds a row of letter tiles for a word by cloning a template tile once per character and can
 * attach a score bubble to the last tile. CheckAndDestroyTiles tears the row down after returning
 * the bubble to this object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LetterTileDisplay : MonoBehaviour
{
    [SerializeField]
    public GameObject tileImage;
    [SerializeField]
    private GameObject bubbleScore;
    [SerializeField]
    private TMP_Text bubbleScoreText;

    /// <summary>
    /// Clones created by Init, in letter order; CheckAndDestroyTiles destroys them.
    /// </summary>
    private List<GameObject> tiles = new List<GameObject>();

    public void Init(string word, string wordScore = "", bool fromMovePanel = false)
    {
        // An empty word creates no tiles and leaves the bubble's visibility as it was; each call
        // adds to any tiles already in the row.
        for (int i = 0; i < word.Length; i++)
        {
            GameObject tile = Instantiate(tileImage, transform);
            tiles.Add(tile);
            tile.SetActive(true);
            tile.GetComponent<LetterTileDisplayTile>().Init(word[i].ToString().ToUpper());

            // score bubble goes with the last tile
            if (i == word.Length - 1)
            {
                if (!string.IsNullOrEmpty(wordScore))
                {
                    bubbleScore.SetActive(true);
                    if (fromMovePanel)
                    {
                        // Reparented to the last tile; CheckAndDestroyTiles moves it back before
                        // that tile is destroyed.
                        bubbleScore.transform.SetParent(tile.transform);
                        // Puts the bubble on the last tile's top-right corner at 1.2 times normal
                        // scale.
                        bubbleScore.transform.localScale = Constants.VECTOR3_ONE * 1.2f;
                        RectTransform bubbleRect = bubbleScore.GetComponent<RectTransform>();
                        RectTransformTool.SetAnchorPreset(bubbleRect, RectTransformTool.AnchorPreset.TopRight);
                        bubbleRect.anchoredPosition = Constants.vector2_ZERO;
                    }
                    // As the last sibling it is drawn above the other children of its parent.
                    bubbleScore.GetComponent<RectTransform>().SetAsLastSibling();
                    bubbleScoreText.text = wordScore;
                }
                else
                {
                    bubbleScore.SetActive(false);
                }
            }
        }
    }

    public void CheckAndDestroyTiles()
    {
        if (tiles.Count > 0)
        {
            if (bubbleScore.transform.parent != transform)
            {
                bubbleScore.transform.SetParent(transform);
            }
            for (int i = 0; i < tiles.Count; i++)
            {
                Destroy(tiles[i]);
            }
        }
    }
}
