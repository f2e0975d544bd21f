/*
 * Makes the Canvas on its own GameObject override sorting and picks its sorting order from the
 * GameObject's name. The five known canvases stack from PowerupManager (9) up to
 * LetterTileCanvasStreched (13); any other name is passed to PSUtil.ThrowException.
 */
using UnityEngine;

public class SetCanvasSortingOrder : MonoBehaviour
{
    private void Awake()
    {
        string name = gameObject.name;

        // Requires a Canvas component on this same GameObject.
        Canvas canvas = gameObject.GetComponent<Canvas>();
        canvas.overrideSorting = true;

        switch (name)
        {
            case "PowerupManager":
                {
                    canvas.sortingOrder = 9;
                    break;
                }

            case "UpperCanvas":
                {
                    canvas.sortingOrder = 10;
                    break;
                }

            case "LowerCanvas":
                {
                    canvas.sortingOrder = 11;
                    break;
                }

            case "LetterTileCanvas":
                {
                    canvas.sortingOrder = 12;
                    break;
                }

            case "LetterTileCanvasStreched":
                {
                    canvas.sortingOrder = 13;
                    break;
                }

            default:
                {
                    PSUtil.ThrowException("Wrong canvas passed");
                }
                break;
        }
    }
}
