/*
 * Keeps the panel's anchors matched to a rectangle that, as computed here, always covers the whole
 * screen, and reapplies them in Update only when that rectangle changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetCanvasBounds : MonoBehaviour
{
	public RectTransform canvas;
	public RectTransform panel;

	Rect lastSafeArea = new Rect (0, 0, 0, 0);

	Rect GetSafeArea ()
	{
		float x = 0;
		float y = 0;
		float width = Screen.width;
		float height = Screen.height;

		return new Rect (x, y, width, height);
	}

	void Start()
	{
	}

	void ApplySafeArea (Rect area)
	{
		// Converts pixels to 0–1 anchors: on a 1080×1920 screen the full rectangle gives anchorMin
		// (0,0) and anchorMax (1,1). Because lastSafeArea starts at all zeros, the first Update
		// applies them.
		Vector2 anchorMin = area.position;
		Vector2 anchorMax = area.position + area.size;
		anchorMin.x /= Screen.width;
		anchorMin.y /= Screen.height;
		anchorMax.x /= Screen.width;
		anchorMax.y /= Screen.height;
		panel.anchorMin = anchorMin;
		panel.anchorMax = anchorMax;
		lastSafeArea = area;
	}

	void Update ()
	{
		Rect safeArea = GetSafeArea ();

		if (safeArea != lastSafeArea)
			ApplySafeArea (safeArea);
	}
}
