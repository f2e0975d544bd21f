using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The input module's part for a finger on the screen: each event goes to the handler above the first graphic that
/// the event system's raycast finds under the finger, as Unity's input module sends it.
/// </summary>
public static class Pointer
{
	public static void Drag(GameObject from, Vector3 to)
	{
		var e = new PointerEventData(EventSystem.current) { position = from.transform.position };
		e.pointerDrag = Under<IBeginDragHandler>(e);
		e.dragging = true;
		e.pointerDrag.GetComponent<IBeginDragHandler>().OnBeginDrag(e);
		e.position = to;
		e.pointerDrag.GetComponent<IDragHandler>().OnDrag(e);
		Under<IDropHandler>(e)?.GetComponent<IDropHandler>().OnDrop(e);
		e.pointerDrag.GetComponent<IEndDragHandler>().OnEndDrag(e);
	}

	public static void Tap(GameObject target)
	{
		var e = new PointerEventData(EventSystem.current) { position = target.transform.position };
		Under<IPointerClickHandler>(e).GetComponent<IPointerClickHandler>().OnPointerClick(e);
	}

	/// <summary>A tap on a button that no graphic lays out (the blank prefab's): the click the input module sends it.</summary>
	public static void Press(GameObject button)
		=> button.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData(EventSystem.current));

	/// <summary>A finger put down on the target and lifted, as a power-up reads its press.</summary>
	public static void Hold(GameObject target)
	{
		var e = new PointerEventData(EventSystem.current);
		target.GetComponent<IPointerDownHandler>().OnPointerDown(e);
		target.GetComponent<IPointerUpHandler>().OnPointerUp(e);
	}

	static GameObject Under<T>(PointerEventData e)
	{
		var hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(e, hits);
		var handler = hits.Count == 0 ? null : (Component)(object)hits[0].gameObject.GetComponentInParent<T>();
		return handler == null ? null : handler.gameObject;
	}
}
