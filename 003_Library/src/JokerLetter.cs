/*
 * Caches the text of a nested label at start and passes it to the shared joker selector on each
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using WELREREN;

public class JokerLetter : MonoBehaviour, IPointerClickHandler
{
  string _letter;
  void Start()
  {
    // The text is read once from the first child's first child, so later label changes are not
    // seen.
    TMP_Text panelText = transform.GetChild(0).GetChild(0).GetComponent<WELRERENText>();
    _letter = panelText.text;
  }
  public void OnPointerClick(PointerEventData data)
  {
    GameBoardSelectJoker.instance.ApplyJokerTile(_letter);
  }
}
