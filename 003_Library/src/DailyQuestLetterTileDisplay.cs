/*
 * Builds one letter tile per character of word, using the active tile where progress has the same
 * character and the disabled tile otherwise, after clearing tiles left by earlier calls.
 */
using UnityEngine;

public class DailyQuestLetterTileDisplay : MonoBehaviour
{
    [SerializeField]
    public GameObject tileImage;

    [SerializeField]
    private GameObject disabledTile;

    public void Init(string word, string progress)
    {
        DestroyOldPrefabs();
        for (int i = 0; i < word.Length; i++)
        {
            GameObject letterTile;
            // progress must be at least as long as word. Example: "cat" with "c_t" gives active,
            // disabled, active.
            if (word[i] == progress[i])
            {
                letterTile = Instantiate(tileImage, transform);
            }
            else
            {
                letterTile = Instantiate(disabledTile, transform);
            }
            letterTile.SetActive(true);
            letterTile.GetComponent<LetterTileDisplayTile>().Init(word[i].ToString().ToUpper());
        }
    }

    public void DestroyOldPrefabs()
    {
        Transform parent = gameObject.transform;
        // Children at indexes 0 to 2 are kept. Destroy takes effect at frame end, so childCount
        // does not shrink during the loop.
        for (int i = 3; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }
}
