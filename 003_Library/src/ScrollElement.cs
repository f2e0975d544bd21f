/*
 * Adds this element's RectTransform as a page to the nearest ScrollViewController on this object
 * or a parent while the element is enabled, and takes it out again when it is disabled. Both paths
 * switch the controller off while its lists change and back on afterward. A page pointer and its
 * indicator are added only when both references are set. The three initialize hooks only log the
 * element ID.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScrollElement : MonoBehaviour
{
    [Header("Define Sort Order ID")]
    public int elementSortOrder = 0;
    [Header("======================================================================")]
    [Header("Page Indicator References")]
    [Header("Note : Leave these to null if you don't want to show indicators")]
    [Space]
    public GameObject pagePointer;
    public GameObject pagePointerIndicator;
    public GameObject pointerFill;

    /// <summary>
    /// Found on the first enable or disable by searching this object and its parents, then reused.
    /// </summary>
    ScrollViewController scrollViewController;

    private void OnEnable()
    {
        AddCurrentElement();
    }

    private void OnDisable()
    {
        RemoveCurrentElement();
    }

    private void AddCurrentElement()
    {
        if (scrollViewController == null)
        {
            scrollViewController = transform.GetComponentInParent<ScrollViewController>();
        }
        // Switching the controller off and on around the edit makes Unity run its OnDisable and
        // OnEnable, if it defines them, with the updated page list.
        scrollViewController.enabled = false;
        scrollViewController.pages.Add(GetComponent<RectTransform>());
        // With either reference null, the page is added without a pointer.
        if (pagePointerIndicator != null && pagePointer != null)
        {
            scrollViewController.pointerInidicators.Add(pagePointerIndicator);
            // Moving the pointer to the end of its parent's children puts pointers in the order
            // their elements were enabled.
            pagePointer.transform.SetAsLastSibling();
            pagePointer.SetActive(true);
            pagePointerIndicator.SetActive(false);
        }
        scrollViewController.enabled = true;

    }

    private void RemoveCurrentElement()
    {
        if (scrollViewController == null)
        {
            scrollViewController = transform.GetComponentInParent<ScrollViewController>();
        }
        scrollViewController.enabled = false;
        scrollViewController.pages.Remove(GetComponent<RectTransform>());
        if (pagePointerIndicator != null && pagePointer != null)
        {
            scrollViewController.pointerInidicators.Remove(pagePointerIndicator);
            pagePointer.SetActive(false);
            pagePointerIndicator.SetActive(false);
        }
        scrollViewController.enabled = true;
    }

    /// <summary>
    /// This hook and the next two only write the element ID to the log.
    /// </summary>
    public void PreInitialize(int elementID)
    {
        Debug.Log("Before Element View : " + elementID);
    }

    public void Initialize(int elementID)
    {
        Debug.Log("Element In view : " + elementID);
    }

    public void PostInitialize(int elementID)
    {
        Debug.Log("After In view : " + elementID);
    }
}
