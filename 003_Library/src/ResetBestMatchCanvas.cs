/*
 * Sets CreateScreen's best-match canvas to unit scale and a height of 645 while keeping its width.
 * Does nothing when the canvas is null.
 */
using UnityEngine;

public class ResetBestMatchCanvas : MonoBehaviour {
  public static GameObject bestMatchCanvas;

  public static void ResetScale() {
    bestMatchCanvas = CreateScreen.instance.bestMatchCanvas;

    if(bestMatchCanvas != null) {
      bestMatchCanvas.transform.localScale = Constants.VECTOR3_ONE;
      bestMatchCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(bestMatchCanvas.GetComponent<RectTransform>().sizeDelta.x, 645f);
    }
  }
}
