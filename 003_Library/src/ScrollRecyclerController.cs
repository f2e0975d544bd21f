/*
 * Shows a horizontally swiping carousel over listCount data items using a pool of five recycled
 * element views. Show builds the pool, assigns each view to one of five slots (two left, current,
 * two right) and places them at multiples of the card spacing. A swipe rotates the slot indices by
 * one and wraps them over the pool, tweens every view to its new slot's position and rebinds data
 * around the new current index. scrollInProgress blocks new swipes until the tween finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using WELREREN;

public class ScrollRecyclerController : MonoBehaviour
{

    
    public List<RecyclerElement> elements = new List<RecyclerElement>();

    [Header("Settings")]
    [Range(0,1)]
    public float swipeThreshold;
    /// <summary>
    /// Fraction of a card's width that neighbouring cards overlap; negative values leave gaps
    /// between them.
    /// </summary>
    [Range(-1, 1)]
    public float cardDistance;
    public GameObject elementPrefab;
    public RectTransform content;

    [Header("======================================================================")]
    [Header("Note : Code driven values, for reference only. do not change manually")]
    [Header("======================================================================")]
    [Space]
    public int previousID;
    public int currentID;
    public int nextID;
    public float scrollWidth;
    public float cardWidth;
    public bool scrollInProgress;
    public int listCount;

    public int previousplusElementID;
    public int previousElementID;
    public int currentElementID;
    public int nextElementID;
    public int nextPlusElementID;

    public float previousElementPos;
    public float nextElementPos;
    public float currentElementPos;

    public void Show(int listElementCount, int id = 0)
    {

        if(Experiments.D0Ftue == 0 && PSScreenManager.IsScreenAlive(typeof(HomeFtue)))
        {
            HomeFtue.RaiseOnCloseFtue();
        }

        gameObject.SetActive(true);


        scrollWidth = gameObject.GetComponent<RectTransform>().rect.width;
        cardWidth = elementPrefab.transform.GetChild(0).GetComponent<RectTransform>().rect.width;




        nextPlusElementID = 0;
        nextElementID = 1;
        currentElementID = 2;
        previousElementID = 3;
        previousplusElementID = 4;

        // Spacing is the card width reduced by the overlap. Example: cardWidth 400 and
        // cardDistance 0.25 give 300, so the slots sit at 600, 300, 0, -300 and -600.
        nextElementPos = cardWidth - (cardDistance * cardWidth);
        previousElementPos = -nextElementPos;

        // The prefab object itself becomes element 0 and four copies are made under content; Hide
        // keeps element 0 and destroys the copies for this reason.
        if (elements.Count < 5)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i == 0)
                {
                    elements.Add(elementPrefab.GetComponent<RecyclerElement>());
                }
                else
                {
                    elements.Add(UnityEngine.Object.Instantiate(elementPrefab.GetComponent<RecyclerElement>(), content));
                }
                elements[i].scrollRecyclerController = this;
            }
        }


        listCount = listElementCount;

        elements[nextPlusElementID].rect.anchoredPosition = new Vector2(2 * nextElementPos, 0);
        elements[nextElementID].rect.anchoredPosition = new Vector2(nextElementPos, 0);
        elements[currentElementID].rect.anchoredPosition = Vector2.zero;
        elements[previousElementID].rect.anchoredPosition = new Vector2(previousElementPos, 0);
        elements[previousplusElementID].rect.anchoredPosition = new Vector2(2 * previousElementPos, 0);

        // previousID is overwritten by UpdateData below, which derives both neighbours from
        // currentID.
        previousID = listElementCount;
        currentID = id;
        nextID = currentID + 1;

        UpdateData();
    }

    public void Hide()
    {
        SoundController.data.playTap();
        for (int i = 1; i < elements.Count; i++)
        {
            elements[i].transform.SetParent(null);
            Destroy(elements[i].gameObject);
        }

        elements.Clear();
        gameObject.SetActive(false);
    }

    public void SwipedLeft()
    {

        if(scrollInProgress)
        {
            return;
        }
        // The far-right view wraps round to become the far-left slot, so it is hidden while it
        // crosses the carousel and shown again when its tween completes.
        elements[nextPlusElementID].gameObject.SetActive(false);
        nextPlusElementID =(int) Mathf.Repeat(nextPlusElementID + 1, elements.Count);
        nextElementID = (int)Mathf.Repeat(nextElementID + 1, elements.Count);
        currentElementID = (int)Mathf.Repeat(currentElementID + 1, elements.Count);
        previousElementID = (int)Mathf.Repeat(previousElementID + 1, elements.Count);
        previousplusElementID = (int)Mathf.Repeat(previousplusElementID + 1, elements.Count);
        ArrangeElements();
        // Swiping left moves the data index back with wrap-around. Example: listCount 3 and
        // currentID 0 give 2.
        currentID = (int)Mathf.Repeat(currentID - 1, listCount);
        UpdateData();

    }

    public void SwipedRight()
    {
        if (scrollInProgress)
        {
            return;
        }
        // The mirror of SwipedLeft: the far-left view wraps to the far-right slot, so it is hidden
        // during its tween.
        elements[previousplusElementID].gameObject.SetActive(false);
        nextPlusElementID = (int)Mathf.Repeat(nextPlusElementID - 1, elements.Count);
        nextElementID = (int)Mathf.Repeat(nextElementID - 1, elements.Count);
        currentElementID = (int)Mathf.Repeat(currentElementID - 1, elements.Count);
        previousElementID = (int)Mathf.Repeat(previousElementID - 1, elements.Count);
        previousplusElementID = (int)Mathf.Repeat(previousplusElementID - 1, elements.Count);
        ArrangeElements();
        // Wraps forward. Example: listCount 3 and currentID 2 give 0.
        currentID = (int)Mathf.Repeat(currentID + 1, listCount);
        UpdateData();
    }

    public void ArrangeElements()
    {
        // Both outer tweens last as long as the others, and each one re-enables its view and
        // clears scrollInProgress when it completes, whichever of them had been hidden.
        scrollInProgress = true;
        elements[nextPlusElementID].rect.DOAnchorPosX(2 * nextElementPos, .25f).OnComplete(() =>
        {
            elements[nextPlusElementID].gameObject.SetActive(true);
            scrollInProgress = false;
        });
        elements[nextElementID].rect.DOAnchorPosX(nextElementPos, .25f).SetEase(Ease.OutSine);
        elements[currentElementID].rect.DOAnchorPosX(0, .25f);
        elements[previousElementID].rect.DOAnchorPosX(previousElementPos, .25f);
        elements[previousplusElementID].rect.DOAnchorPosX(2 * previousElementPos, .25f).OnComplete(() =>
        {
            elements[previousplusElementID].gameObject.SetActive(true);
            scrollInProgress = false;
        });
        
    }

    public void UpdateData()
    {
        // Example: listCount 5 and currentID 0 give previousID 4 and nextID 1. Only the three
        // middle views are rebound; the two outer views keep their earlier content.
        nextID = (int)Mathf.Repeat(currentID + 1, listCount);
        previousID = (int)Mathf.Repeat(currentID - 1, listCount);

       
        elements[previousElementID].PostInitialize(previousID);
        elements[currentElementID].Initialize(currentID);
        // Moving the current view last in the sibling order draws it on top of the overlapping
        // neighbours.
        elements[currentElementID].gameObject.transform.SetAsLastSibling();
        elements[nextElementID].PreInitialize(nextID);
        
    }
}
