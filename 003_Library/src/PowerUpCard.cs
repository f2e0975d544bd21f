/*
 * A draggable powerup card on the game board. A press lifts the card, and under experiment 2 also
 * enlarges it. A drag makes it follow the pointer and shows the drop zone, and a release tweens it
 * back to cardPos unless CardDropZone's OnDrop cuts that return short. The card coordinates with
 * PowerupManager.instance through shared flags: initialtap makes drag and release handlers skip
 * and clear it, powerupCardTweenInProgress blocks dragging during lift tweens, and ftueActive
 * suppresses the counter swap and the return. The deactivate field gates every use, and
 * ShowToaster explains why when a disabled card is tapped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;

public class PowerUpCard : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// The enum values (SuperSwap 0, WordRadar 1) are the reverse of cardId, which OnEnable maps
    /// the other way. ShowToaster uses list index 0 for Super Swap and 1 for Word Radar.
    /// </summary>
    public enum PowerUpType
    {
        SuperSwap = 0,
        WordRadar
    }

	/// <summary>
	/// CardDropZone sets this when a Super Swap is dropped, and ResetPowerUpCardEnabled acts only
	/// while it is true.
	/// </summary>
	public bool inUse = false;

    /// <summary>
    /// Passed to PowerupManager's DisableCardPick and DisableCardinteractable: 1 for Super Swap, 0
    /// for Word Radar.
    /// </summary>
    private int cardId;

    public PowerUpType powerUpType = PowerUpType.SuperSwap;

    /// <summary>
    /// Set once a drag begins. OnPointerUp reads it to tell a plain tap, which shows the hint, from
    /// a drag, then clears it.
    /// </summary>
    public bool dragged = false;

    [Space]
    [Header("Card references")]
	public Transform cardPos;

	public GameObject info;

	/// <summary>
	/// While true, drags do not move the card, drops are rejected, the static clone stays hidden
	/// and a tap explains why.
	/// </summary>
	public bool deactivate;

	public ParticleSystem powerUpparticles;

	public bool interactable;

    /// <summary>
    /// The tweens are stored so that a new press, drag or drop can kill the running animation
    /// before starting another.
    /// </summary>
    public Tween scaleTween;

    public Tween slideCardTween;

    public Tween returnCardTween;

    public Tween cardTouchTween;

    public Image overLay;

    public GameObject powerupcardClone;

    public TMP_Text powerupcardCloneCounterText;

    public Image powerupcardCloneCounterBG;

    public TMP_Text powerupCounterText;

    public Image powerupCounterBG;

    const string POWERUP_CONTEXTUAL_INVITE_PANEL = "PowerupContextualInvitePanel";

    /// <summary>
    /// Under experiment 2 the card rests at 0.6 scale, grows to 0.8 while held and shrinks to 0.625
    /// on a successful drop.
    /// </summary>
    private const float SCALE_UP_VALUE = 0.8f;

    private const float SCALE_DOWN_VALUE = 0.6f;

    private const float SCALE_TWEEN_TIME = 0.1f;

    public readonly Vector3 SCALE_POWERUP_CARD_SMALL = new Vector3(0.625f, 0.625f, 0.625f);

	private void Update()
	{
		// Any new press anywhere closes the info bubble, unless it lands on the invite section of
		// the contextual popup.
		if(Input.GetMouseButtonDown(0) && UnityEngine.EventSystems.EventSystem.current != null)
        {
            if(!CheckIfPointerOverContextualPopupInviteSection())
            {
                if (info.gameObject.activeSelf)
                    info.gameObject.SetActive(false);
            }
        }
	}

    bool CheckIfPointerOverContextualPopupInviteSection()
    {
        if (!UIController.instance.eventSystem.activeSelf)
        {
            return false;
        }

        var pointerEventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
        {
            position = Input.mousePosition
        };

        var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerEventData, raycastResults);

        // Only the topmost hit counts, because the loop returns on its first element. A tagged
        // object lying under another hit therefore gives false.
        if (raycastResults.Count > 0)
        {
            foreach (var go in raycastResults)
            {
                if (go.gameObject.tag == POWERUP_CONTEXTUAL_INVITE_PANEL)
                    return true;
                else
                    return false;
            }
        }
        return false;        
    }

    void OnEnable()
    {
        if(powerUpType == PowerUpType.SuperSwap)
        {
            cardId = 1;
        }
        else if(powerUpType == PowerUpType.WordRadar)
        {
            cardId = 0;
        }

		// Each enable turns raycasts back on, repositions the info arrow and refreshes both
		// counters from the current Game totals.
		GetComponent<CanvasGroup> ().blocksRaycasts = true;

        SetInfoPointerPosition();
        SetPowerupCountForMovableCard();
        SetPowerupCountForStaticCard();

        // The last child of info is the button that opens the mystery box description popup and
        // closes the bubble.
        info.transform.GetChild(info.transform.childCount - 1).GetComponent<Button>().onClick.AddListener(() => 
        {
            UIController.instance.ShowMysteryBoxDescPopup(2,true,"oopu");
            info.SetActive(false);
        });


        
		info.gameObject.SetActive (false);
	}

    void SetInfoPointerPosition()
    {
        // These x offsets place the info arrow under the matching card, and experiment 1 uses
        // different positions from the other layouts.
        if (Experiments.Powerups == 1)
        {
            if (powerUpType == PowerUpType.SuperSwap)
                info.transform.GetChild(0).gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-375, -109, 0f);
            else if (powerUpType == PowerUpType.WordRadar)
                info.transform.GetChild(0).gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-70, -109, 0f);
        }
        else
        {
            if (powerUpType == PowerUpType.SuperSwap)
                info.transform.GetChild(0).gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-425, -109, 0f);
            else if (powerUpType == PowerUpType.WordRadar)
                info.transform.GetChild(0).gameObject.GetComponent<RectTransform>().localPosition = new Vector3(-225, -109, 0f);
        }
    }

    public void SetPowerupCountForMovableCard()
    {
        // This is the counter on the card itself. A positive total shows the number on white, and
        // zero or less shows a plus sign on black: 3 shows "3", 0 shows "+".
        int powerupCount = 0;

        if (powerUpType == PowerUpType.WordRadar)
        {
            powerupCount = Game.PowerupWordRadarCount;
        }
        else if (powerUpType == PowerUpType.SuperSwap)
        {            
            powerupCount = Game.PowerupSuperSwapCount;
        }

        if(powerupCount > 0)
        {
            powerupCounterBG.color = Constants.COLOR_POWERUP_COUNT_WHITE;
            powerupCounterText.color = Color.black;
            powerupCounterText.text = powerupCount.ToString();
        }
        else
        {
            powerupCounterBG.color = Constants.COLOR_POWERUP_COUNT_BLACK;
            powerupCounterText.color = Color.white;
            powerupCounterText.text = "+";
        }
    }

    public void SetPowerupCountForStaticCard()
    {
        int powerupCount = 0;

        if (powerUpType == PowerUpType.WordRadar)
        {
            // The clone under a lifted card shows one fewer, the count left after this use. A
            // total of 1 gives 0, so the clone shows "+".
            powerupCount = Game.PowerupWordRadarCount - 1;
        }
        else if (powerUpType == PowerUpType.SuperSwap)
        {
            powerupCount = Game.PowerupSuperSwapCount - 1;
        }

        if (powerupCount > 0)
        {
            powerupcardCloneCounterBG.color = Constants.COLOR_POWERUP_COUNT_WHITE;
            powerupcardCloneCounterText.color = Color.black;
            powerupcardCloneCounterText.text = powerupCount.ToString();
        }
        else
        {
            powerupcardCloneCounterBG.color = Constants.COLOR_POWERUP_COUNT_BLACK;
            powerupcardCloneCounterText.color = Color.white;
            powerupcardCloneCounterText.text = "+";
        }
    }

	public void OnDisable()
	{
		// Returns the card to its slot's local origin so it reappears in place on the next enable.
		transform.GetComponent<RectTransform> ().transform.localPosition = Vector3.zero;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
        // While initialtap is set the whole gesture is ignored; OnPointerUp or OnEndDrag clears
        // the flag.
        if(PowerupManager.instance.initialtap)
        {
            return;
        }

        if (PowerupManager.instance.FTUE.gameObject.activeSelf)
        {
            PowerupManager.instance.HidePowerUpFTUE();
        }

		if (!deactivate)
        {
            dragged = true;
            cardTouchTween.Kill(false);
            scaleTween.Kill();
            returnCardTween.Kill();
            // The flag is cleared here because the killed touch tween can no longer run its
            // completion callback, which would otherwise unblock OnDrag.
            PowerupManager.instance.powerupCardTweenInProgress = false;
            info.gameObject.SetActive (false);
            // The drop zone is shown only for the length of a drag, and OnEndDrag hides it again.
            PowerupManager.instance.cardDropZone.SetActive (true);
		}
		else
			ShowToaster ();
	}

	public void OnDrag(PointerEventData eventData)
	{
        // Movement waits while a lift or scale tween holds the shared flag.
        if (PowerupManager.instance.initialtap || PowerupManager.instance.powerupCardTweenInProgress)
        {
            return;
        }
            
		if (!powerupcardClone.activeSelf)
        {
            TogglePowerupCounter(true);
        }
			
		if (!deactivate) 
        {			
			info.gameObject.SetActive (false);
			// The pointer is converted to world space through the scaled camera, and z is set to 0
			// so the card keeps a depth of 0.
			Vector3 screenToWorld = CameraScale.instance._camera.ScreenToWorldPoint (Input.mousePosition);
            screenToWorld.z = 0;

            transform.position = screenToWorld;
		}

        // ShowToaster exits early while the bubble is open, so calling it on every drag frame
        // repeats no work.
        if (GameController.currentGame.LastPlayedBy == User.RefId && PowerupManager.instance.FTUE.activeSelf)
        {
            ShowToaster();
        }
	}

	public void OnEndDrag(PointerEventData eventData)
	{
        if (PowerupManager.instance.initialtap)
        {
            PowerupManager.instance.initialtap = false;
            return;
        }

        // Unity delivers OnDrop before OnEndDrag, so any drop has already been handled by the time
        // the zone is hidden here.
        PowerupManager.instance.cardDropZone.SetActive(false);
        
        if (PowerupManager.instance.powerupCardTweenInProgress)
		{
            return;
		}

        if (!deactivate && !PowerupManager.instance.ftueActive)
        {
            info.gameObject.SetActive(false);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        // Whichever of this handler and OnEndDrag runs first clears initialtap, ending the ignored
        // gesture.
        if (PowerupManager.instance.initialtap)
        {
            PowerupManager.instance.initialtap = false;
            return;
        }

        if (Experiments.Powerups == 2)
        {
            scaleTween.Kill();
            scaleTween = transform.DOScale(SCALE_DOWN_VALUE, SCALE_TWEEN_TIME);
        }

        if (PowerupManager.instance.BoardPanel.activeSelf){
            PowerupManager.instance.BoardPanel.SetActive(false);
            PowerupManager.instance.HidePowerUpFTUE();
        }

        GameController.ResetHelpTimers();
        if (!PowerupManager.instance.ftueActive)
        {
            if (!dragged)
            {
                ShowToaster();
            }
            dragged = false;
            // Other cards stay unpickable while this one travels back over 0.5 seconds. The
            // completion callback re-enables them and swaps the clone back for the card's own
            // counter. A valid drop kills this tween before it finishes.
            PowerupManager.instance.DisableCardPick(cardId);
            returnCardTween = GetComponent<RectTransform>().DOMove(cardPos.transform.position, 0.5f).OnComplete(()=> 
            {
                PowerupManager.instance.EnableCardPick();
                TogglePowerupCounter(false);
            });
		}
    }

	public void OnPointerDown(PointerEventData eventData)
	{
        Track.TrackCounter("game", GameController.currentGame.GameId, "powerup_tap", powerUpType.ToString(), "", "", "", "", "");
        GameController.data.GameboardActionPerformed(13);
        SoundController.data.playTap();
        // The tutorial opens only when FTUETrigger is set and both powerups are in stock, and
        // Super Swap skips it when the tile bag is empty.
        if (PowerupManager.instance.FTUETrigger && !PowerupManager.instance.initialtap && Game.PowerupSuperSwapCount != 0 && Game.PowerupWordRadarCount != 0)
        {
            if (powerUpType == PowerUpType.SuperSwap && GameController.currentGame.Alphabet.LettersFeed.Count == 0)
            {
                return;
            }

            FTUEInitialize();
        }
		else
		{
            if (Experiments.Powerups == 2)
            {
                // The flag blocks OnDrag during the 0.1 second grow. This tween and the lift below
                // both clear it on completion, so it is lifted when the first of them finishes.
                PowerupManager.instance.powerupCardTweenInProgress = true;
                scaleTween.Kill();
                scaleTween = transform.DOScale(SCALE_UP_VALUE, SCALE_TWEEN_TIME).OnComplete(()=>
                {
                    PowerupManager.instance.powerupCardTweenInProgress = false;
                });
            }            
            TogglePowerupCounter(true);

            if (!PowerupManager.instance.FTUE.activeSelf)
            {
                PowerupManager.instance.powerupCardTweenInProgress = true;
                // Raises the card one world unit above its slot while keeping its current x and z.
                cardTouchTween = GetComponent<RectTransform>().DOMove(new Vector3(transform.position.x, cardPos.transform.position.y + 1f, transform.position.z), 0.5f).OnComplete(()=>
                {
                    PowerupManager.instance.powerupCardTweenInProgress = false;
                });       
            }
            PowerupManager.instance.DisableCardinteractable(cardId);
		}
    }

    public void CannotBeInteractable()
	{
		// With raycasts off, the card receives no pointer or drag events until OnEnable or a reset
		// turns them back on.
		GetComponent<CanvasGroup> ().blocksRaycasts = false;
	}

	public void LiftCard()
	{
        // Under experiment 2 the card and the tutorial ghost grow and the card rises 50 local
        // units above its slot; otherwise it rises 25.
        if (Experiments.Powerups == 2)
        {
            transform.DOScale(SCALE_UP_VALUE, SCALE_TWEEN_TIME);
            PowerupManager.instance.FTUECardGhost.transform.DOScale(SCALE_UP_VALUE, SCALE_TWEEN_TIME);
        }

        if (Experiments.Powerups == 2)
        {
            transform.DOLocalMoveY(cardPos.localPosition.y + 50f, 0.25f);
        }
        else
        {
            transform.DOLocalMoveY(cardPos.localPosition.y + 25f, 0.25f);
        }
    }

    public void PutDownCard()
    {
        if (Experiments.Powerups == 2)
        {
            transform.DOScale(SCALE_DOWN_VALUE, SCALE_TWEEN_TIME);
        }
        
        // Reverses LiftCard: the ghost is hidden, the card returns to its slot height and the
        // clone is swapped back for the counter.
        PowerupManager.instance.FTUECardGhost.SetActive(false);
        transform.DOMoveY(cardPos.position.y, 0.25f);
        TogglePowerupCounter(false);
    }

	public void ShowEnabledCard()
	{
        // Unlike ActivateCard, ShowEnabledCard and ShowDisabledCard also make the parent visible.
        // Particles are hidden in both states.
        transform.parent.gameObject.SetActive(true);
		deactivate = false;
		this.powerUpparticles.gameObject.SetActive (false);
		this.GetComponent<CanvasGroup> ().DOFade (1, 0.5f);
	}

    public void ShowDisabledCard()
    {
        transform.parent.gameObject.SetActive(true);
        deactivate = true;
		this.powerUpparticles.gameObject.SetActive (false);
		this.GetComponent<CanvasGroup> ().DOFade (0.5f, 0.5f);
    }

	public void ActivateCard()
	{
		this.GetComponent<CanvasGroup> ().DOFade (1, 0.5f);
		deactivate = false;
		powerUpparticles.gameObject.SetActive (false);
	}

	public void DeactivateCard()
	{
        // This only fades the card and sets the flag; particles and raycasts are left as they are.
        this.GetComponent<CanvasGroup> ().DOFade (0.5f, 0.5f);
		deactivate = true;
	}

	public void ShowToaster()
	{
        // Nothing happens while the bubble is already shown, so repeated calls do not restart its
        // 5 second timer.
        if (!info.gameObject.activeSelf)
        {
            string text = "";
            string toast = "";
            if(powerUpType == PowerUpType.SuperSwap)
            {
                PowerupManager.instance.powerupCardsList[0].info.gameObject.SetActive(false);
                // Reasons are checked in order and the first match wins: game over, empty tile
                // bag, no stock left, the user played last, or already used this turn. If none
                // match, text stays empty and nothing is shown.
                if(deactivate)
                {
                    if (GameController.currentGame.GameOver)
                    {
                        toast = "Game completed!";
                        text = "Power ups cannot be used";
                    }
                    else if(GameController.currentGame.Alphabet.LettersFeed.Count == 0)
                    {
                        toast = "Super Swap";
                        text = "No letters in the tile bag to swap with";
                    }
                    else if(Game.PowerupSuperSwapCount == 0)
                    {
                        // With no stock left, the contextual popup replaces the toast, and text
                        // stays empty so the bubble stays closed.
                        PowerupManager.instance.ShowSuperSwapContextualPopup();
                    }
                    else if(GameController.currentGame.LastPlayedBy == User.RefId)
                    {
                        toast = "Not your turn!";
                        text = "Use Super Swap when it's your turn";
                    }
                    else if(GameController.currentGame.TurnCount == GameController.currentGame.powerupSuperSwapTurn)
                    {
                        toast = "Super Swap";
                        text = "Only 1 use allowed each turn";
                    }
                }
                else
                {
                    toast = "Super Swap";
                    text = "<size=32px>Drag on the board to swap without losing a turn</size>";
                }   
            }
            else if(powerUpType == PowerUpType.WordRadar)
            {
                PowerupManager.instance.powerupCardsList[1].info.gameObject.SetActive(false);
                if(deactivate)
                {
                    if (GameController.currentGame.GameOver)
                    {
                        toast = "Game completed!";
                        text = "Power ups cannot be used";
                    }
                    else if(Game.PowerupWordRadarCount == 0)
                    {
                        PowerupManager.instance.ShowWordRadarContextualPopup();
                    }
                    else if(GameController.currentGame.LastPlayedBy == User.RefId)
                    {
                        toast = "Not your turn!";
                        text = "Use Word Radar when it's your turn";
                    }
                    else if(GameController.currentGame.TurnCount == GameController.currentGame.powerupWordRadarTurn)
                    {
                        toast = "Word Radar";
                        text = "Already active!";
                    }
                }
                else
                {
                    toast = "Word Radar";
                    text = "<size=32px>Drag on the board to see possible word locations</size>";
                }                
            }

            if(!string.IsNullOrEmpty(text))
            {
                // Child 2 of info holds the title and child 3 the body, and the bubble closes
                // itself after 5 seconds.
                info.transform.GetChild (2).GetComponent<Text> ().text = toast;
                info.transform.GetChild (3).GetComponent<TMP_Text> ().text = text;
                info.gameObject.SetActive (true);
                CancelInvoke ("HideToaster");
                Invoke ("HideToaster", 5f);
            }
        }
	}

	public void HideToaster()
	{
		info.gameObject.SetActive (false);
	}

    public void TriggerFTUE()
    {
        PowerupManager.instance.ShowFTUE(powerUpType);
    }

    void FTUEInitialize()
    {
        TriggerFTUE();
    }

    public void ResetPowerUpCardEnabled()
    {
        // Only a card consumed by Super Swap is reset. It returns to its slot, fades back in and
        // becomes usable again, and other cards stay unpickable until the return ends.
        if (inUse)
		{
            PowerupManager.instance.DisableCardPick(cardId);
            returnCardTween = GetComponent<RectTransform>().DOMove(cardPos.transform.position, 0.5f).OnComplete(()=>
            {
                PowerupManager.instance.EnableCardPick();
                TogglePowerupCounter(false);
            });			
			this.GetComponent<CanvasGroup> ().DOFade (1, 0.5f);
            this.powerUpparticles.gameObject.SetActive (false);
            this.inUse = false;
            this.GetComponent<CanvasGroup>().blocksRaycasts = true;
            deactivate = false;
		}
    }

    public void ResetPowerUpCardDeactivated()
    {
        // This is called once the Word Radar card has faded out. The card snaps back at half alpha
        // with its counts refreshed, but deactivate stays true, so it cannot be dragged until
        // ActivateCard or ShowEnabledCard.
        transform.position = cardPos.transform.position;
        gameObject.SetActive(true);
        this.inUse = false;
        this.GetComponent<CanvasGroup>().alpha = 0.5f;
        this.GetComponent<CanvasGroup> ().blocksRaycasts = true;
        TogglePowerupCounter(false);
        SetPowerupCountForStaticCard();
        SetPowerupCountForMovableCard();
        if (Experiments.Powerups == 2)
        {
            transform.DOScale(SCALE_DOWN_VALUE, SCALE_TWEEN_TIME);
        }
        PowerupManager.instance.EnableCardPick();
    }

    public void ContextualAnimation()
    {
        // Starts from the slot position, then punches 20 units upward for one second with 4
        // vibrations.
        GetComponent<RectTransform>().position = cardPos.transform.position;
        transform.DOPunchPosition(new Vector3(0, 20, 0), 1f, 4, 2);
    }

    public void TogglePowerupCounter(bool showStaticCard)
    {
        // true shows the static clone with the after-use count and hides the card's own counter,
        // and is ignored for a disabled card or during the tutorial. false restores the card's
        // counter.
        if (showStaticCard)
        {
            if (deactivate || PowerupManager.instance.ftueActive)
            {
                return;
            }

            powerupcardClone.SetActive(true);
            powerupCounterBG.gameObject.SetActive(false);
        }
        else
        {
            powerupcardClone.SetActive(false);
            powerupCounterBG.gameObject.SetActive(true);
        }
    }

    public void KillAllCardTweens()
    {
        // Kill stops each stored tween without running its completion callback.
        scaleTween.Kill();
        cardTouchTween.Kill();
        slideCardTween.Kill();
        returnCardTween.Kill();
    }
}
