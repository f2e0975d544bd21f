/*
 * A slide-up popup for buying coins. Initialize fills a fixed set of scene cards, one for each
 * mini-store coin package, and records a view. The coin counter is visible only between the end of
 * the intro animation and the start of the outro.
 */
using WellaLor;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MiniStoreCoins : PopupScreen
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Image blackOverlay;
    /// <summary>
    /// These cards are filled in the enumeration order of IAPManager.MiniStoreCoinsId. Having more
    /// packages than cards would index past the end of this array.
    /// </summary>
    [SerializeField]
    private GameObject[] cardPrefab;
    [SerializeField]
    private CoinsCounterObj coinCounterMini;
    private List<GameObject> cardList = new List<GameObject>();

    public override BaseScreen Initialize(params object[] parameters)
    {
        this.Init();
        return base.Initialize(parameters);
    }
    private void Init(params object[] args)
    {
        coinCounterMini.Init();
        this.MiniStorePackages(args);
    }

    /// <summary>
    /// The card index follows the enumeration order of the packages.
    /// </summary>
    private void MiniStorePackages(params object[] args)
    {
        int i = 0;
        foreach (KeyValuePair<string, IAPPackage> keyValuePair in IAPManager.MiniStoreCoinsId)
        {
            this.cardPrefab[i].GetComponent<MiniStoreCard>().Init(keyValuePair.Value, UIController.instance.CoinPrefabGetter, this.coinCounterMini, this.panel);
            i++;
        }
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "buy_coins", "view", "", "", "", "");
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay).OnComplete(() => coinCounterMini.gameObject.SetActive(true));
    }
    /// <summary>
    /// Hides the counter before sliding down, and calls the callback only after the animation
    /// completes.
    /// </summary>
    public override void OutroAnimation(Action outroCallback)
    {
        coinCounterMini.gameObject.SetActive(false);
        AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay).OnComplete(outroCallback.Invoke);
    }

    #region Buttons

    public void CloseButtonClicked()
    {
        SoundController.data.playTap();
        CheckHide();
    }

    #endregion
}
