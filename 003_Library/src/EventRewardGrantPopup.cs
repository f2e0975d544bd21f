/*
 * Shows the player's final rank and coin reward for an ended event and pays it out with a coin
 * animation. Initialize takes the values by position, and PostShow writes them into the texts. The
 * claim button starts a burst of coins that flies to the coin counter. Only when the burst
 * finishes is the economy refreshed and the popup hidden.
 */
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class EventRewardGrantPopup : PopupScreen
{
	[SerializeField] private Image blackOverlay;
	[SerializeField] private RectTransform panel;

	[SerializeField] private WELRERENText desc;
	[SerializeField] private WELRERENText coinsText;
	[SerializeField] private GameObject coinsIcon;

	private Transform eventScreenTransform;
	private CoinsCounterObj _coinsCounterObj;
	private int userRank;
	private int rewardCoins;
	private int eventId;
	private string miniGame;

	public override BaseScreen Initialize(params object[] parameters)
	{
		// Callers must pass all five values in order: transform, coin counter, rank, coins and
		// event id. The int slots are unboxed, so any value there that is not a boxed int throws.
		if (parameters.Length > 0)
		{
			eventScreenTransform = parameters[0] as Transform;
			_coinsCounterObj = parameters[1] as CoinsCounterObj;
			userRank = (int) parameters[2];
			rewardCoins = (int) parameters[3];
			eventId = (int)parameters[4];
			miniGame = ((MiniGameType)EventsDataManager.EventsMap[eventId].MiniGameId).ToString();
		}
		Track.TrackCounter("dialog", "", "","event_end", "view", eventId.ToString(), miniGame,"", "");
		return base.Initialize(parameters);
	}

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
	}

	public override void OutroAnimation(System.Action outroCallback)
	{
		AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(()=>outroCallback());
	}

	public override void PostShow()
	{
		// Rank 3 and 500 coins give "You have secured rank 3 on Word Strike!" and "500 COINS".
		desc.text = "You have secured rank " + userRank + " on Word Strike!";
		coinsText.text = rewardCoins + " COINS";
	}

	public void ClaimNowClicked()
	{
		SoundController.data.playTap();
		Track.TrackCounter("dialog", "", "","event_end", "claim", eventId.ToString(), miniGame, "", "");
		PlayCoinAnimation();
	}

	private void PlayCoinAnimation()
	{
		Vector2 start = coinsIcon.transform.position;
		Vector2 end = _coinsCounterObj.CoinPos;
		StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(UIController.instance.CoinPrefabGetter, start, end,
			OnAnimComplete, transform, 10, 1f, true, 150f, 0.25f));
	}

	private void OnAnimComplete()
	{
		GameEvents.RaiseOnRefreshEconomyWithAnim();
		CheckHide();
	}
	
	/// <summary>
	/// Left empty so the back button does nothing, and the popup closes only through the claim
	/// flow.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{
	}
}
