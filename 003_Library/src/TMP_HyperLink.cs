/*
 * Opens the URL passed to Setup when the attached TextMeshPro text is clicked, and ignores clicks
 * while no link is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
[RequireComponent(typeof(TextMeshProUGUI))]
public class TMP_HyperLink : MonoBehaviour, IPointerClickHandler
{
    private string linkToOpen;

    public void Setup(string link)
    {
        linkToOpen = link;
    }

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if (!string.IsNullOrEmpty(linkToOpen))
            Application.OpenURL(linkToOpen);
    }
}
