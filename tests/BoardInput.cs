using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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

	static GameObject Under<T>(PointerEventData e)
	{
		var hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(e, hits);
		var handler = hits.Count == 0 ? null : (Component)(object)hits[0].gameObject.GetComponentInParent<T>();
		return handler == null ? null : handler.gameObject;
	}
}

/// <summary>
/// What the board prefab wires for play, until the host's prefab builder holds it: the bottom HUD's play button
/// calling PlayButtonClicked, and the confirmation dialog whose yes button calls YesButtonClicked; the board screen
/// is the one on show.
/// </summary>
public static class BoardPrefab
{
	public static void Wire(GameController board, GameBoardBottomHUD hud)
	{
		if (SoundController.data == null) Part2Kit.Sound();
		if (AnimationManager.Style == null) new GameObject("AnimationManager").AddComponent<AnimationManager>();
		hud.playButtonEnabled = NewButton("PlayButton", null, new Vector3(0, 500), hud.PlayButtonClicked);
		var prefab = new GameObject("GameBoardConfirmationDialog");
		prefab.SetActive(false);
		var dialog = prefab.AddComponent<GameBoardConfirmationDialog>();
		dialog.confirmationDialogText = Part<TextMeshProUGUI>("Text", prefab);
		dialog.panel = Part<RectTransform>("Panel", prefab).gameObject;
		dialog.blackOverlay = Part<Image>("Overlay", prefab);
		NewButton("YesButton", prefab.transform, new Vector3(300, 500), dialog.YesButtonClicked);
		board.confirmationDialogPrefab = prefab;
		Util.CurScreen = GameController.ScreenName.GAME_SCREEN;
	}

	static T Part<T>(string name, GameObject prefab) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(prefab.transform, false);
		return go.AddComponent<T>();
	}

	static GameObject NewButton(string name, Transform parent, Vector3 position, UnityEngine.Events.UnityAction onClick)
	{
		var go = new GameObject(name, typeof(RectTransform), typeof(Image));
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		go.AddComponent<Button>().onClick.AddListener(onClick);
		return go;
	}
}
