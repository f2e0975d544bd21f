/*
 * Builds a word display by cloning a template tile once per letter under this panel, staggering
 * each clone's scale-in and fade-in. The final letter also decides whether the score bubble shows.
 * When that letter's scale tween completes, the animation container is switched on.
 */
using DG.Tweening;
using UnityEngine;

public class SpecialBingoWordPanel : MonoBehaviour
{
    #region UNITY_INSPECTOR_FIELDS

    [SerializeField] public GameObject tileImage;
    [SerializeField] private GameObject bubbleScore;
    [SerializeField] private TMPro.TMP_Text bubbleScoreText;
    [SerializeField] private GameObject animationContainer;

    #endregion

    #region PUBLIC_METHODS

    public void Init(string word, string wordScore = "")
    {
        for (int i = 0; i < word.Length; i++)
        {
            // Clones are added as children on each call; earlier ones are not removed here.
            var tile = Instantiate(tileImage, transform);
            tile.SetActive(true);
            tile.GetComponent<LetterTileDisplayTile>().Init(word[i].ToString().ToUpper());
            if (i == word.Length - 1)
            {
                if (!string.IsNullOrEmpty(wordScore))
                {
                    bubbleScore.SetActive(true);
                    // Moving the bubble to the last sibling after the final tile keeps it after
                    // every letter in layout order.
                    bubbleScore.GetComponent<RectTransform>().SetAsLastSibling();
                    bubbleScoreText.text = wordScore;
                }
                else
                    bubbleScore.SetActive(false);

                // Each tile starts 0.1 s after the previous one: for a five-letter word the last
                // starts at 0.4 s and the container appears at 0.6 s.
                tile.transform.DOScale(0.703125f, 0.2f)
                    .SetDelay(0.1f * i)
                    .SetEase(Ease.OutBack)
                    .OnComplete(SetAnimationContainer);
            }
            else
            {
                tile.transform.DOScale(0.703125f, 0.2f)
                    .SetDelay(0.1f * i)
                    .SetEase(Ease.OutBack);
            }

            // Fades use half the scale stagger, 0.05 s per letter, so each letter is visible
            // before it finishes growing.
            tile.GetComponent<CanvasGroup>().DOFade(1, 0.1f).SetDelay(0.05f * i);
        }
    }

    #endregion PUBLIC_METHODS

    #region PRIVATE_METHODS

    private void SetAnimationContainer()
    {
        animationContainer.SetActive(true);
    }
    

    #endregion PRIVATE_METHODS
}
