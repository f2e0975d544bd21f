/*
 * Plays the score-gain effect after a move. The board's old score block shrinks, and four fading
 * copies of its score fly across the UI canvas to the score area of whoever made the last move.
 * That player's HUD image then pulses three times, and the turn passes via SwitchPlayer. It is a
 * coroutine, so callers start it with StartCoroutine, and it reads shared state from
 * GameController.data and GameBoardTopHUD.instance.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class ScoreUpdateAnimation : MonoBehaviour
{
	GameObject uiScoreBubble;
	/// <summary>
	/// Loads the ScoreBlock prefab on first access and caches it.
	/// </summary>
	public GameObject UiScoreBubble
	{
		get
		{
			if (uiScoreBubble == null)
			{
				uiScoreBubble = (GameObject) WarsAssetLoader.LoadAsset(uiScoreBubble, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "ScoreBlock", "common");
			}

			return uiScoreBubble;
		}
	}
	
	public GameObject p1scoreDestination;
	public GameObject p2scoreDestination;

	GameObject spriteScoreBubble;

	public RectTransform crystalStartposition;
	public RectTransform crystalDestination;
	public RectTransform crystalDestinationVar1;

	RectTransform CanvasRect;

	Transform playerScoreBlock;

	public IEnumerator PlayScoreUpdateAnimation()
	{
		spriteScoreBubble = GameController.data.oldScoreBlock;
		CanvasRect = GameController.data.AnimationCanvas.GetComponent<RectTransform>();

		AnimationManager.Style.AnimateScale(GameController.data.oldScoreBlock.transform,new Vector3(0.3f,0.3f,0.3f),0.25f);
		yield return new WaitForSeconds(0.25f);

		for (int i = 1; i < 5; i++)
		{
			var trail = Instantiate(UiScoreBubble, transform);
			// Converts the board block's world position to viewport coordinates, then to anchored
			// coordinates centred on the canvas. Example: viewport x 0.75 on a 1000-wide canvas
			// gives 750 - 500 = 250.
			Vector2 ViewportPosition = CameraScale.instance._camera.WorldToViewportPoint(spriteScoreBubble.transform.position);
			Vector2 WorldObject_ScreenPosition = new Vector2(((ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)), ((ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));
			trail.GetComponent<RectTransform>().anchoredPosition = WorldObject_ScreenPosition;
			trail.transform.GetChild(0).GetComponent<TMPro.TMP_Text>().text = spriteScoreBubble.transform.GetChild(0).GetComponent<TextMesh>().text;
			// Copy i starts at scale 1/i and grows to full size over i/3.5 s, fades to alpha 0.6 -
			// 0.1i, and travels in i/6 s. Example: i = 2 starts at 0.5, fades to 0.4 and arrives
			// in about 0.33 s.
			trail.GetComponent<RectTransform>().transform.localScale = new Vector3(1f/i,1f/i,1f/i);
			AnimationManager.Style.AnimateScale(trail.GetComponent<RectTransform>().transform,new Vector3(1,1,1),i/3.5f);
			AnimationManager.Style.AnimateAlpha(null,trail.GetComponent<CanvasGroup>(),null,0.6f-(i*0.1f),0.25f);
			Debug.Log(0.5f-(i*0.1f));
			// Copies go to p1 when the local user made the last move, otherwise to p2;
			// playerScoreBlock is the matching HUD image that pulses afterwards.
			if (GameController.data.CurrentGame.LastPlayedBy == UserWrapper.SyncId)
			{
				playerScoreBlock = GameBoardTopHUD.instance.UserImageBlock.GetComponent<RectTransform>().transform;
				AnimationManager.Style.AnimateLocalMove(trail.GetComponent<RectTransform>().transform,p1scoreDestination.GetComponent<RectTransform>().transform.localPosition,i/6f).OnComplete(() => 
				{ 
					AnimationManager.Style.AnimateScale(trail.GetComponent<RectTransform>().transform,new Vector3(0.5f,0.5f,0.5f),0.15f);
					AnimationManager.Style.AnimateAlpha(null,trail.GetComponent<CanvasGroup>(),null,0.0f,0.25f).OnComplete(() =>
					{
						Destroy(trail);
					});
				});
			}
			else
			{
				playerScoreBlock = GameBoardTopHUD.instance.OpponentImageBlock.GetComponent<RectTransform>().transform;
				AnimationManager.Style.AnimateLocalMove(trail.GetComponent<RectTransform>().transform,p2scoreDestination.GetComponent<RectTransform>().transform.localPosition,i/6f).OnComplete(() => 
				{ 
					AnimationManager.Style.AnimateScale(trail.GetComponent<RectTransform>().transform,new Vector3(0.5f,0.5f,0.5f),0.15f);
					AnimationManager.Style.AnimateAlpha(null,trail.GetComponent<CanvasGroup>(),null,0.0f,0.25f).OnComplete(() =>
					{
						Destroy(trail);
					});
				});
			}
			
		}
		AnimationManager.Style.AnimateScale(GameController.data.oldScoreBlock.transform,new Vector3(0.2f,0.2f,0.2f),0.25f);
		// 0.2857143 equals 1/3.5, the first copy's grow time.
		yield return new WaitForSeconds(0.2857143f);
		for (int i = 0; i < 3; i++)
		{
			// A pulse starts every 0.15 s; SwitchPlayer runs after the third wait.
			playerScoreBlock.DOScale(new Vector3(0.55f,0.55f,0.55f),0.075f).OnComplete(() => {
				playerScoreBlock.DOScale(new Vector3(0.45f,0.45f,0.45f),0.05f);
				playerScoreBlock.DOScale(new Vector3(0.55f,0.55f,0.55f),0.075f);
				});
			yield return new WaitForSeconds(0.15f);
			if (i == 2)
			{
				GameController.data.SwitchPlayer(true);
			}
		}
	}
}
