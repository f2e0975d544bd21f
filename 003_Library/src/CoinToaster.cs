/*
 * Shows a temporary toaster that fades in, waits, and then flies coins into the visible coin
 * counter before removing itself. ShowToaster stores this object in the static panel and schedules
 * one of two hide methods by name after the given duration. Each hide path fades out and, one
 * second later, deactivates and destroys the panel before asking the top tweened screen to show
 * its next queued popup. IsCoinToasterAlive reports whether a panel is still present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using System;
using TMPro;

public class CoinToaster : MonoBehaviour
{
	public enum Type
	{
		COINS
	}

	public static CoinToaster instance;

	public static GameObject panel;

	public TMP_Text toasterText;
	public GameObject coins;

	private CoinToaster.Type currentType;

	public void ShowToaster(string message, CoinToaster.Type type = Type.COINS, float duration = 2.0f, bool forPspnProf = false, bool genericCoinToaster = false)
	{
		currentType = type;
		instance 	= this;
		panel 		= gameObject;
		// Marks a toaster shown for the profile reward, which pays that reward when it hides.
		forPspn     = forPspnProf;

		toasterText.text = message;

		if (type.Equals(Type.COINS))
			coins.SetActive(true);

		panel.GetComponent<CanvasGroup>().alpha = 0.0f;
		panel.GetComponent<CanvasGroup>().DOFade(1.0f, 0.5f);

		// Invoke looks up the hide method by its string name, so renaming either method would
		// break the hide silently.
		Invoke(genericCoinToaster ? "HideToasterCoinsGeneric" : "HideToaster", duration);
	}

	private void HideToasterCoinsGeneric()
    {
		// The generic path plays the coins without refreshing the balance, leaving the counter
		// update to other code.
		PlayCoinsAnimation(false);
		panel.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).OnComplete(() => {
			StartCoroutine(DestroyToaster());
		});
	}

	public void HideToaster()
	{
		// Only coin toasters are hidden here; a toaster of any other type would stay on screen.
		if (currentType.Equals(Type.COINS))
		{
			Debug.LogError("Hiding toaster and will play coins animation");
			if(forPspn)
            {
				// The reward is added before the animation runs, so the counter refresh triggered
				// by the burst already includes it.
				Economy.AddCash(PSPNProfileOptimization.GetRewardValue());
				PSPNProfileOptimization.UpdateRewardCollectedStatus();
			}
			
			PlayCoinsAnimation();

			panel.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f).OnComplete(() => 
			{
				StartCoroutine(DestroyToaster());
			});
		}
	}

	IEnumerator DestroyToaster()
	{
		yield return new WaitForSeconds(1.0f);
		panel.SetActive(false);
		DestroyPanel();
		// Queued popups wait until the toaster has been removed.
		PSScreenManager.GetTopMostTweenedScreen().ShowNextPopupInQueue();
	}

	public void DestroyPanel()
	{
		GameObject.Destroy(panel);
		panel = null;
	}

	public void PlayCoinsAnimation(bool instantUpdate = true)
    {
		var coinSrc = coins.GetComponent<RectTransform>().position;

		// On the gameboard, 10 coins burst from the toaster's coin icon to the gameboard counter.
		// Otherwise the game list counter is the target, and its burst raises the refresh event
		// itself when it finishes. If neither target exists, no animation plays.
		if (PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen)))
		{
			//Side animation using the new AnimationManager
			if (GameController.data != null)
			{
				var coinDstn = GameController.data.coinsCounterObj.GetComponent<CoinsCounterObj>().CoinPos;
				AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, transform.parent, coinSrc, coinDstn, 10, 1.0f, 5.0f,0.4f,0.5f,0.25f);
				if(instantUpdate) {
					GameController.data.UpdateCoins();
					GameEvents.RaiseOnRefreshEconomyWithAnim();
				}						
			}

			return;
		}

		//Below is fallback scenario .. playing the old burst animation
		if (MpGameListV2.instance != null)
		{
			var coinDstn = MpGameListV2.instance.CoinsCounterObj.GetComponent<CoinsCounterObj>().CoinPos;

			StartCoroutine(
				AnimationManager.Style.PlayBurstAnimationEnumerator(UIController.instance.CoinPrefabGetter, coinSrc, coinDstn, GameEvents.RaiseOnRefreshEconomyWithAnim, MpGameListV2.instance.transform, 10, 0.5f));
		}
	}

	public static bool IsCoinToasterAlive
	{
		get
		{
			return panel != null;
		}
	}

	private bool forPspn = false;

}
