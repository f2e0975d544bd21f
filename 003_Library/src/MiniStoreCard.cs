/*
 * Shows one coin package in a mini store and runs its purchase. Init takes the package, coin
 * prefab, coin counter and parent panel, fills the texts and wires the buy button. A tap checks
 * connectivity and the coin cap, then starts the store purchase with GrantCoinsAfterPurchase
 * subscribed to IAPManager.packagePurchaseSuccessful; on success the coins are added, tracked and
 * animated toward the counter, and disabling the card unsubscribes.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using WELREREN;

public class MiniStoreCard : MonoBehaviour
{
    private const string TITLE_SUFFFIX = " Coins";
    private const int MAX_STORED_COINS = 50000;
    [SerializeField] private Button buyButton;
    [SerializeField] private WELRERENText coinsPrice;
    [SerializeField] private WELRERENText coinsValue;
    [SerializeField] private Image coinsImage;
    [SerializeField] private IAPPackage miniStoreCoinPackage;

    private GameObject _coinPrefab;
    private CoinsCounterObj _coinsCounterObj;
    private GameObject _miniStorePanel;
    /// <summary>
    /// Arguments are positional and cast with as, so a wrong type at any index leaves that field
    /// null.
    /// </summary>
    public void Init(params object[] args)
    {
        miniStoreCoinPackage = args[0] as IAPPackage;
        _coinPrefab = args[1] as GameObject;
        _coinsCounterObj = args[2] as CoinsCounterObj;
        _miniStorePanel = args[3] as GameObject;
        RefreshData();
        RefreshClickAction();
    }

    private void RefreshData()
    {
        coinsValue.text = GetCoinGrantValue() + TITLE_SUFFFIX;
        coinsPrice.text = miniStoreCoinPackage.price;
    }

    private string GetCoinGrantValue()
    {
        StringBuilder sb = new StringBuilder();
        // N0 adds group separators and no decimals, padded to at least three characters; 5000
        // becomes "5,000" under a culture that groups with commas.
        return sb.AppendFormat("{0,3:N0}", miniStoreCoinPackage.grantValue).ToString();
    }

    private void RefreshClickAction()
    {
        // Refreshes the button Click
        buyButton.onClick.RemoveAllListeners();
        // Clearing first keeps repeated Init calls from stacking purchase handlers on the button.
        buyButton.onClick.AddListener(BuyCoinsButtonClicked);
    }

    private const string COIN_LIMIT_TEXT = "You have reached your limit!";
    private void BuyCoinsButtonClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet())
        {
            // No Internet
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else if (Economy.TotalCash + miniStoreCoinPackage.grantValue > MAX_STORED_COINS) // When coins limit exceed
        {
            // Example: 48,000 held plus a 5,000 package is 53,000, above the 50,000 cap, so the
            // purchase never reaches the store.
            UIController.instance.ShowToaster(COIN_LIMIT_TEXT, Toaster.Type.WARNING);
        }
        else
        {
            RunPlatformSpecificTask();
        }
    }

    /// <summary>
    /// A disabled card stops receiving purchase results and so can't grant coins.
    /// </summary>
    private void OnDisable()
    {
        IAPManager.packagePurchaseSuccessful -= GrantCoinsAfterPurchase;
    }

    private void RunPlatformSpecificTask()
    {
        // Making sure there is no other function subscribed to the packagePurchaseSuccessful event
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;

        // A false return means the store call itself failed; the handler remains subscribed until
        // OnDisable or the next purchase resets the event.
        bool isSuccess = IAPManager.BuyProductID(miniStoreCoinPackage.productId);
        if (!isSuccess)
        {
            //IAP BUY CALL FAILED
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
    }

    private void RunEditorSpecificTask()
    {
        GrantCoinsAfterPurchase(miniStoreCoinPackage.productId);
    }

    /// <summary>
    /// The amount comes from this card's package; productId is used only for tracking.
    /// </summary>
    private void GrantCoinsAfterPurchase(string productId)
    {
        UIController.instance.ShowToaster("Success", Toaster.Type.SUCCESS);
        Economy.AddCash(miniStoreCoinPackage.grantValue);
        PlayCoinAnimation();
        Track.TrackCounter("dialog", WordStrikeManager.Instance.GetGameIdForTracking(WordStrikeManager.Instance.CurrentGame), "", "buy_coins", productId, "", "", "", "");
    }

    private void PlayCoinAnimation()
    { // Start from buy white rect and go to coins location
        Vector2 startPos = (Vector2)coinsImage.GetComponent<RectTransform>().position; 
        Vector2 endPos = _coinsCounterObj.CoinPos;
        // The burst is parented under the mini store panel and gets
        // GameEvents.RaiseOnRefreshEconomyWithAnim as its callback.
        StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(
            _coinPrefab, startPos, endPos, GameEvents.RaiseOnRefreshEconomyWithAnim, _miniStorePanel.transform));
    }
}
