using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Paged carousel. ScrollElement pages register themselves in pages (and their indicators in
/// pointerInidicators) with the controller disabled; on enable the pages are ordered by their
/// elementSortOrder. With an auto-scroll time set, it moves to the next page after that many
/// seconds on a page.
/// </summary>
public class ScrollViewController : MonoBehaviour
{
    public List<RectTransform> pages = new List<RectTransform>();
    public List<GameObject> pointerInidicators = new List<GameObject>();
    [SerializeField] private RectTransform content;
    [SerializeField] private float pageChangeDuration = 0.3f;

    private float autoScrollTime;
    private float timeOnPage;
    private int currentPage;

    public void SetAutoScrollTime(float seconds)
    {
        autoScrollTime = seconds;
        timeOnPage = 0f;
    }

    private void OnEnable()
    {
        pages.RemoveAll(page => page == null);
        pages.Sort((a, b) => SortOrder(a).CompareTo(SortOrder(b)));
        for (int i = 0; i < pages.Count; i++)
        {
            pages[i].SetSiblingIndex(i);
        }
        ShowPage(Mathf.Clamp(currentPage, 0, Mathf.Max(0, pages.Count - 1)), 0f);
    }

    private void Update()
    {
        if (autoScrollTime <= 0f || pages.Count < 2)
        {
            return;
        }
        timeOnPage += Time.deltaTime;
        if (timeOnPage >= autoScrollTime)
        {
            ShowPage((currentPage + 1) % pages.Count, pageChangeDuration);
        }
    }

    private static int SortOrder(RectTransform page)
    {
        ScrollElement element = page.GetComponent<ScrollElement>();
        return element != null ? element.elementSortOrder : 0;
    }

    private void ShowPage(int index, float duration)
    {
        currentPage = index;
        timeOnPage = 0f;
        foreach (GameObject indicator in pointerInidicators)
        {
            indicator.SetActive(false);
        }
        if (pages.Count == 0)
        {
            return;
        }
        if (content != null)
        {
            content.DOAnchorPosX(-pages[index].anchoredPosition.x, duration);
        }
        ScrollElement element = pages[index].GetComponent<ScrollElement>();
        if (element != null && element.pagePointerIndicator != null)
        {
            element.pagePointerIndicator.SetActive(true);
        }
    }
}
