/*
 * Lays out a word as a row of letter tiles, with a score badge after the last tile. Each call
 * clears the previous tiles but keeps the last child. The method itself moves the badge to that
 * last position, so the badge survives every later call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProfileScreenV2WordLettersDisplay : MonoBehaviour
{
    [SerializeField] private GameObject wordScoreImage;

    [SerializeField] public GameObject tileImage;


    public void MakeWord(string word, int score)
    {
        wordScoreImage.SetActive(true);
        float horizontalSpace;

        int i = 0;
        // Destroys every child except the last; Destroy takes effect at frame end, so childCount
        // stays fixed while the loop runs.
        for (; i < gameObject.transform.childCount - 1; i++)
        {
            GameObject child = gameObject.transform.GetChild(i).gameObject;
            Destroy(child);
        }


        horizontalSpace = 33f;

        float verticalSpace = -50f;

        foreach (char c in word)
        {
            // Tiles start at x 33 and step 70, all at y -50; three letters sit at 33, 103 and 173.
            GameObject tile = Instantiate(tileImage, new Vector3(horizontalSpace, verticalSpace, 0), Quaternion.identity);
            tile.transform.GetChild(0).GetComponent<TMP_Text>().text = c.ToString().ToUpper();
            horizontalSpace += 70f;
            tile.transform.SetParent(gameObject.transform, false);
            tile.transform.SetAsLastSibling();
            tile.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        wordScoreImage.transform.GetChild(0).GetComponent<TMP_Text>().text = score.ToString();
        // The badge sits 38 right and 30 up from the last child, which is the newest tile because
        // each tile was moved to the end.
        wordScoreImage.transform.localPosition = gameObject.transform.GetChild(gameObject.transform.childCount - 1).localPosition + new Vector3(38, 30, 0);
        wordScoreImage.transform.SetAsLastSibling();
    }
}
