/*
 * Grants a fixed 50-coin reward when the popup is shown, marks it claimed, then plays a timed coin
 * animation. After one second it shows the counter at the old balance and bursts coins from the
 * bundle image toward the counter. A second later it raises the economy refresh event, and a
 * second after that it hides the counter.
 */
using WellaLor;
using WELREREN;
using System.Collections;
using TMPro;
using UnityEngine;

public class CharityRewardClaimPopup : PopupScreen
{
    [SerializeField] CoinsCounterObj _coinsCounterObj;
    [SerializeField] WELRERENText _coinsCounterText;
    [SerializeField] Transform _coinBundleImageTransform;

    public override void PostShow()
    {
        Economy.AddCash(50);
        Game.CharityRewardClaimed = true;
        StartCoroutine(PlayCoinAnimation(50));
    }

    IEnumerator PlayCoinAnimation(int rewardCoins)
    {
        Vector2 startPos = _coinBundleImageTransform.position;
        Vector2 endPos = _coinsCounterObj.CoinPos;

        yield return new WaitForSeconds(1f);
        _coinsCounterObj.gameObject.SetActive(true);
        // Cash was already added in PostShow, so subtracting the reward shows the pre-reward
        // balance; with 200 coins after the add, the counter reads 150.
        _coinsCounterText.text = (Economy.TotalCash - rewardCoins).ToString();

        AnimationManager.Style.BurstAnimation(UIController.instance.CoinPrefabGetter, transform, startPos, endPos, 10, 0.5f, 0f, 0.4f, 0.5f, 0.25f, 1f, true);

        yield return new WaitForSeconds(1f);
        GameEvents.RaiseOnRefreshEconomyWithAnim();

        yield return new WaitForSeconds(1f);
        _coinsCounterObj.gameObject.SetActive(false);
    }
}
