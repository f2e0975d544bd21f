/*
 * Each time the popup is enabled it plays a sound, clears the three word rows and rebuilds each
 * non-empty row as one tile per upper-cased letter. SetupWordContainer lays the tiles out left to
 * right on a fixed 60-unit step, starting from a point worked out from the word length, so rows of
 * different lengths start at different x positions.
 */
using System;
using UnityEngine;
using DG.Tweening;
using TMPro;
public class AlliancePowerupMiniPopup : MonoBehaviour
{
    [Header("Data")]
    public string wordA;
    public string wordB;
    public string wordC;

    [Header("References")]
    public RectTransform wordContainerA;
    public RectTransform wordContainerB;
    public RectTransform wordContainerC;
    public GameObject tileImage;
    private void OnEnable()
    {
        SoundController.data.AlliancePowerupV1();
        // Destroy the previous items.
        for (int i = 0; i < wordContainerA.childCount; i++)
            Destroy(wordContainerA.GetChild(i).gameObject);

        for (int i = 0; i < wordContainerB.childCount; i++)
            Destroy(wordContainerB.GetChild(i).gameObject);

        for (int i = 0; i < wordContainerC.childCount; i++)
            Destroy(wordContainerC.GetChild(i).gameObject);

        if (!String.IsNullOrEmpty(wordA))
        {
            SetupWordContainer(wordA, wordContainerA);
        }
        if (!String.IsNullOrEmpty(wordB))
        {
            SetupWordContainer(wordB, wordContainerB);
        }
        if (!String.IsNullOrEmpty(wordC))
        {
            SetupWordContainer(wordC, wordContainerC);
        }
    }

    public void SetupWordContainer(string word, RectTransform wordContainer)
    {
        int wordLength = word.Length;
        // Integer division: a 4-letter word starts at 340 - 2*70 = 200, giving tiles at 200, 260,
        // 320 and 380; a 5-letter word also gets 200, then 170 after the odd-length shift below.
        float startX = 340 - (wordLength / 2) * 70;
        float yPos = -50;

        if (wordLength % 2 == 1)
        {
            startX -= 30;
        }

        foreach (char letter in word)
        {
            GameObject tileObject = Instantiate(tileImage);
            tileObject.transform.GetChild(0).GetComponent<TMP_Text>().text = letter.ToString().ToUpper();
            tileObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(startX, -27.5f, 0);
            startX += 60;
            tileObject.transform.SetParent(wordContainer.transform, false);
            tileObject.transform.SetAsLastSibling();
        }
    }
}
