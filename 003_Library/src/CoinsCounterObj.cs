/*
 * Displays the player's coin balance in a store button, with a count-up animation, a daily
 * notification dot, a plus icon and an optional glowing outline. Static delegates let other code
 * trigger coin bursts or set the label without a reference. Instances subscribe to these and to
 * the economy refresh events in OnEnable and unsubscribe in OnDisable, and OnEnable also records
 * the current balance as the animation's starting value. Init configures visibility, label, dot,
 * icon, click handler and glow for the screen the counter sits on. The store is treated as in view
 * either when Init is called with inStore or when the store is the top base screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using WELREREN;
using System;

public class CoinsCounterObj : MonoBehaviour
{
	#region variables
	private readonly Color32 GLOW_START_COLOR = new Color32(255, 255, 255, 255);
	private readonly Color32 GLOW_END_COLOR = new Color32(255, 255, 255, 0);
	private readonly Color32 TRANSPARENT_COLOR = new Color32(0,0,0,0);
	private readonly Color32 BLACK_COLOR = new Color32(0,0,0,100);
	const float GLOW_WIDTH_FACTOR = 75f;
	
	[Space(10)]
	[Header("GAMEOBJECT REFERENCES")]
	[SerializeField] TMP_Text coinsCountText;
	[SerializeField] GameObject coin;
	[SerializeField] GameObject plusImage;
	[SerializeField] Button coinsCounterButton;
	[SerializeField] GameObject notifDot;
	[SerializeField] Image glowImage;
	[SerializeField] GameObject outlineImage;
	[SerializeField] Image coinTextContainerImage;
	
	private static Action OnSuccessfullObjInited;
	public static DoCoinBurstAnimation OnDoCoinBurstAnimation;
	public static DoCoinBurstAnimationWithVariation OnDoCoinBurstAnimationWithVariation;
	public static SetCoinsCounterText OnSetCoinsCounterText;

	/// <summary>
	/// Value the label currently represents, used as the start point of the next count-up
	/// animation.
	/// </summary>
	private int _currCoinsValue = 0;

	public Vector2 CoinPos
	{
		get
		{
			return coin.transform.position;
		}
	}
	#endregion

	#region static methods
	public static void RaiseOnSuccessfullObjInited()
	{
		OnSuccessfullObjInited?.Invoke();
	}
	public static void RaiseCoinBurstAnimation(int count)
	{
		OnDoCoinBurstAnimation?.Invoke(count);
	}
	public static void RaiseCoinBurstAnimationWithVariation(int count, int xyVar)
	{
		OnDoCoinBurstAnimationWithVariation?.Invoke(count, xyVar);
	}
	public static void RaiseOnSetCoinsCounterText(int count)
	{
		OnSetCoinsCounterText?.Invoke(count);
	}
	#endregion

    #region setup
	// Set by the store screens that place this counter themselves (inStore), which count as the store being in view.
	private bool _inStore;

    public void Init(bool inStore = false)
    {
		_inStore = inStore;
		// The order matters: the object is activated first, because RefreshCoinsLabel only starts
		// the glow-width coroutine on an active object.
		CheckAndShowCoinsCounterObj();
		RefreshCoinsLabel();	
		CheckAndShowNotifDot();
		CheckAndShowPlusIcon();
		CheckAndSetButtonClick();

		CheckAndShowGlowAnimation();
	}

	private void OnEnable()
	{
		GameEvents.OnRefreshEconomyWithAnim += RefreshCoinsWithAnimation;
		GameEvents.OnQuickRefreshEconomy += RefreshCoinsLabel;
		OnSetCoinsCounterText += OnSetCoinsCounterTextEvent;
		OnDoCoinBurstAnimation += CoinBurstAnimation;
		OnDoCoinBurstAnimationWithVariation += CoinBurstAnimation;

		// Snapshot of the balance so that a later animated refresh counts up from what was shown
		// to the new total.
		_currCoinsValue	= Economy.TotalCash;
	}

	private void CoinBurstAnimation(int count, int xyvar)
	{
		StartCoroutine(CoinBurstAnimationCoroutine(count, xyvar));
	}

	void OnSetCoinsCounterTextEvent(int count)
	{
		_currCoinsValue = count;
		// A direct set wins over a running count-up, so that the animation does not overwrite the
		// new text.
		if(_currentlyPlayingCunterAnim != null)
        {
			StopCoroutine(_currentlyPlayingCunterAnim);
        }

		coinsCountText.text = count + "";
	}

	#endregion

	#region handler methods
	void CheckAndSetButtonClick()
	{
		// All listeners are removed first so that repeated Init calls do not stack handlers;
		// inside the store the button gets no click action.
		coinsCounterButton.onClick.RemoveAllListeners();
		if(IsStoreScreenInView())
		{
			return;
		}
		coinsCounterButton.onClick.AddListener(CoinsCounterButtonClicked);	
	}
	void CoinBurstAnimation(int count)
	{
		StartCoroutine(CoinBurstAnimationCoroutine(count));
	}
	IEnumerator CoinBurstAnimationCoroutine(int count, int xyVar = 150)
	{
		// Waits one second, then bursts coins from screen position zero to this counter. The
		// default spread is 150, and the burst raises the animated refresh when it finishes.
		yield return new WaitForSeconds(1f);

        StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(UIController.instance.CoinPrefabGetter, Vector2.zero, transform.position,GameEvents.RaiseOnRefreshEconomyWithAnim, transform.parent, count, 1f, true, xyVar));
	}
	public void CoinsCounterButtonClicked()
	{
		SoundController.data.playTap();

		if (gameObject.activeSelf)
		{
			// Clicking while the glow runs counts as having seen it, so later Init calls leave the
			// glow off.
			if (glowAnimationRunning) hasSeenGlowAnimation = true;
			
			MultiPlayerGame cg = null;
			// Only from the gameboard is the current game passed to the store screen; from the
			// screensaver the compact coin popup opens instead.
			if(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen))){
				cg = GameController.currentGame;
			}
			
			if (PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)))
			{
				//if coin button clicked from the screensaver, then show the compact store popup
				PSScreenManager.ShowPopupImmediate<MiniStoreCoins>();
				return;
			}
			UIController.instance.ShowStoreScreen(cg);
		}
    }
	#endregion

	#region utility methods
	void CheckAndShowCoinsCounterObj() 
	{
		gameObject.SetActive(true);
	}
	void RefreshCoinsLabel()
	{
		coinsCountText.text = Economy.TotalCash + "";
		_currCoinsValue = Economy.TotalCash;
		SetGlowWidht();
	}

	private void SetGlowWidht()
    {
		if (gameObject.activeSelf)
		{
			StartCoroutine("ChangeGlowWidth");
		}
	}

	IEnumerator ChangeGlowWidth()
    {
		// Waits until the end of the frame so that the outline's width reflects the new label
		// before the glow is sized; for example, an outline 120 wide gives a glow 195 wide.
		yield return new WaitForEndOfFrame();
		float outlineWidth = outlineImage.GetComponent<RectTransform>().rect.width;
		var rt = glowImage.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(outlineWidth + GLOW_WIDTH_FACTOR, rt.sizeDelta.y);
	}

	void CheckAndShowNotifDot()
	{
		bool active = false;
		long curTimestamp = PSUtil.GetCurrentTimestamp();
		// The dot is only considered while the current time is later than the last reward-video
		// timestamp.
		if(curTimestamp > Game.LastPowerupRewardVideoWatchTime) 
		{ // have not watched any video
			
			if (PlayerPrefs.HasKey("COIN_NOTIF_DOT"))
			{
				long lastShownTime;
				long.TryParse(PlayerPrefs.GetString("COIN_NOTIF_DOT"), out lastShownTime);
				// Shows the dot at most once per 86400 seconds (one day) after the stored time,
				// and the stored time is reset whenever it shows. The dot can still be suppressed
				// below after that reset.
				if(curTimestamp - lastShownTime >= 86400)
				{
					//red dot is shown after a day
					active = true;
					PlayerPrefs.SetString("COIN_NOTIF_DOT", curTimestamp+"");
				}
			}
			else
			{
				//show red dot for the first time
				PlayerPrefs.SetString("COIN_NOTIF_DOT", curTimestamp+"");
				active = true;
			}
			PlayerPrefs.Save();
		}

		// dont show in Store Screen and disable in-app notif
		if (active && IsStoreScreenInView() || HideNotifDot())
		{
			active = false;
		}

		notifDot.SetActive(active);
	}

	/// <summary>
	/// Returns true if the top base screen is the WSGameboardScreen
	/// </summary>
	bool HideNotifDot()
    {
		return PSScreenManager.IsTopBaseScreenOfType(typeof(WSGameboardScreen));

	}
	void CheckAndShowPlusIcon()
	{
		if (IsStoreScreenInView() || PSScreenManager.IsTopTweenedScreenOfType(typeof(WSGameboardScreen)))
		{
			plusImage.SetActive(false);
		}
		else
		{
			plusImage.SetActive(true);
		}		
	}

	void RefreshCoinsWithAnimation()
	{
		// The coroutine is kept in a field so that a direct label set can stop it. When it
		// finishes, it clears the field and snaps the label to the exact total.
		_currentlyPlayingCunterAnim = PlayCoinsCounterAnim(_currCoinsValue, Economy.TotalCash);
		StartCoroutine(_currentlyPlayingCunterAnim);
	}

	private IEnumerator _currentlyPlayingCunterAnim = null;
	IEnumerator PlayCoinsCounterAnim(int current, int finalValue)
	{
		float duration = 0.5f;
		float timer = 0f;
		while(timer < duration)
		{
			var progress = timer / duration;
			// Linear count between the two values, for example from 100 to 200 it reads 150 at
			// 0.25 s of the 0.5 s animation.
			coinsCountText.text = ((int)Mathf.Lerp(current, finalValue, progress)).ToString();
			yield return null;
			timer += Time.deltaTime;
		}
		_currentlyPlayingCunterAnim = null;
		RefreshCoinsLabel();

	}

	private void OnDisable()
	{
		GameEvents.OnRefreshEconomyWithAnim -= RefreshCoinsWithAnimation;
		GameEvents.OnQuickRefreshEconomy -= RefreshCoinsLabel;
		OnSetCoinsCounterText -= OnSetCoinsCounterTextEvent;
		OnDoCoinBurstAnimation -= CoinBurstAnimation;
		OnDoCoinBurstAnimationWithVariation -= CoinBurstAnimation;
	}
	#endregion


	private bool IsStoreScreenInView()
	{
		return _inStore || PSScreenManager.IsTopBaseScreenOfType(typeof(StoreScreenV3));
	}

	/// <summary>
	/// These flags are static, so all counters share the glow state.
	/// </summary>
	public static bool glowAnimationRunning = false;
	public static bool hasSeenGlowAnimation = false;

	private void CheckAndShowGlowAnimation()
    {

		// The glow only exists when the subscriptions experiment enables the coin outline glow.
		if (Experiments.Subscriptions != WelcomeScreenSubscriptions.ENABLE_COIN_OUTLINE_BOX_GLOW)
		{
			return;
		}
		// The glow needs three things: it has not been seen yet, a reward-video timestamp exists,
		// and the store is not in view. It replaces the outline with a color that fades between
		// alpha 100 and 0 every half second, yoyo looping forever.
		if(!hasSeenGlowAnimation && Game.LastPowerupRewardVideoWatchTime > 0 && !IsStoreScreenInView()) 
		{
			outlineImage.GetComponent<Image>().DOFade(0, 0);
			glowImage.gameObject.SetActive(true);

			if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)))
            {
				glowImage.GetComponent<WELRERENImage>().DOColor(new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._4, 100), 0);
				glowImage.GetComponent<WELRERENImage>().DOColor(new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._4, 0), 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
				glowImage.GetComponent<WELRERENImage>().DOColor(new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._1, 100), 0);
				glowImage.GetComponent<WELRERENImage>().DOColor(new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._1, 0), 0.5f).SetLoops(-1, LoopType.Yoyo);
			}

			glowAnimationRunning = true;
		} 
		else
        {
			// Otherwise the outline is restored instantly and the glow object is hidden.
			outlineImage.GetComponent<Image>().DOFade(1, 0);
			glowImage.gameObject.SetActive(false);
			coinTextContainerImage.DOKill();
		}
	}
	public delegate void DoCoinBurstAnimation(int count);
	public delegate void DoCoinBurstAnimationWithVariation(int count, int xyVar);
	public delegate void SetCoinsCounterText(int count);

}
