/*
 * Accepts powerup cards dropped on the board. A usable card is held where it was dropped, marked
 * as used and passed to PowerupManager to start its effect. A rejected drop only warns the player,
 * and only when the device is offline. Offline play is allowed only against the bot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class CardDropZone : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        if (PowerupManager.instance.BoardPanel.activeSelf)
        {
            PowerupManager.instance.BoardPanel.SetActive(false);
        }
		// pointerDrag is the dragged object, and anything without a PowerUpCard falls to the else
		// branch like a rejected card.
		var card = eventData.pointerDrag.GetComponent<PowerUpCard> ();
		if (card != null && CanApplyPowerup() && !card.deactivate)
		{
			if (Experiments.Powerups == 2)
				card.transform.localScale = card.SCALE_POWERUP_CARD_SMALL;
			// OnPointerUp runs before OnDrop in Unity's input module and has already started the
			// return tween. Killing it without completing keeps the card at the drop point and
			// skips its EnableCardPick callback.
			card.returnCardTween.Kill (false);
			card.GetComponent<CanvasGroup> ().blocksRaycasts = false;
			card.powerUpparticles.gameObject.SetActive (true);
			// With deactivate set, a second drop of the same card is rejected and further drags no
			// longer move it.
			card.deactivate = true;
			switch (card.powerUpType) {
			case PowerUpCard.PowerUpType.SuperSwap:	
				card.GetComponent<CanvasGroup> ().DOFade (0, 0.5f);
				SoundController.data.SuperSwap();
				card.inUse = true;
				PowerupManager.instance.SuperSwapPowerupApplied ();
				break;
			case PowerUpCard.PowerUpType.WordRadar:
				Track.TrackCounter("game", GameController.currentGame.GameId, "powerup_use", card.powerUpType.ToString(), "", "", "", "", "");				SoundController.data.WordRadar();
				// The Word Radar card comes back half transparent once its fade ends. A Super Swap
				// card stays hidden with inUse set until ResetPowerUpCardEnabled.
				card.GetComponent<CanvasGroup> ().DOFade (0, 0.5f).OnComplete(()=>card.ResetPowerUpCardDeactivated());
				PowerupManager.instance.WordRadarPowerupApplied ();
                break;
			}
		}
		else
		{
			if(!UIController.instance.CheckForInternet(false))
				{
					UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
				}
		}
    }
    
    bool CanApplyPowerup()
    {
        if(GameController.currentGame.GetOpponentRefId() == "%BOT%")
        {
            return true;
        }
        else
        {
            return UIController.instance.CheckForInternet(false);
        }
    }
}
