/*
 * Fills one coin-package store panel and runs its real-money purchase. Init unpacks positional
 * arguments, writes the value, description, price and a bundle sprite chosen by list position,
 * then wires both buttons to one click handler. A click checks connectivity and a 50000 cash cap
 * before asking IAPManager to buy; the success callback adds cash, sends tracking and bursts coins
 * toward the counter.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;

public class StoreScreenIAPPanel : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES

    [Space] [Header("GAMEOBJECT REFERENCES")] [SerializeField]
    private Image coinsImage;

    [SerializeField] private TMP_Text coinsValue;
    [SerializeField] private Button coinsButton;
    [SerializeField] private Button panelButton;
    [SerializeField] private TMP_Text coinsPrice;
    [SerializeField] private WELRERENText coinsDescription;

    #endregion

    #region DATA VARIABLES

    [Space] [Header("DATA VARIABLES")]
    [Header("NOTICE: ONLY FOR DEBUGGIN PURPOSE. DO NOT ASSIGN ANY DEFAULT VALUES")] [SerializeField]
    private IAPPackage _package;

    private StoreScreenV2 _storeScreenV2;
    private GameObject _coinPrefab;
    private CoinsCounterObj _coinsCounterObj;
    private string FONT_SIZE_DESC = WELRERENTheme.GetFontSizeOfType(WELRERENTextType.Subtitle2);
    private string COLOR_DESC_VALUE = WELRERENColorInPalette.GetHexForColor(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
    private const string COIN_LIMIT_TEXT = "You have reached your limit!";
    private const string SIZE_OPEN_TAG = "<size=%FONT_VALUE%>";
    private const string SIZE_CLOSE_TAG = "</size>";
    private const string COLOR_OPEN_TAG = "<color=%COLOR_VALUE%>";
    private const string COLOR_CLOSE_TAG = "</color>";
    private const string IAP_BUNDLE_SPRITE_PREFIX = "Coin stack ";
    /// <summary>
    /// Stays -1 until Init, which stores the zero-based list index plus one, so the first package
    /// gets 1.
    /// </summary>
    private int _bundleIndex = -1;

    #endregion

    #region INIT

    public void Init(params object[] args)
    {
        // Expected order is package, store screen, coin prefab, coins counter, zero-based index;
        // the 'as' casts yield null on a type mismatch, while the unboxing int cast throws.
        _package = args[0] as IAPPackage;
        _storeScreenV2 = args[1] as StoreScreenV2;
        _coinPrefab = args[2] as GameObject;
        _coinsCounterObj = args[3] as CoinsCounterObj;
        _bundleIndex = (int)args[4] + 1;

        RefreshDataInPanel();
        RefreshClickAction();

        Logger.Log(Logger.Type.STORE_SCREEN, "Init for store screen iap panel called");
    }

    private void RefreshDataInPanel()
    {
        coinsValue.text = GetCoinGrantValue();
        coinsDescription.text = _package.description;

        // Collapse the vertical offsets of the value text if there is no description.
        if (_package.description == "")
        {
            // Zeroing both y offsets stretches the text to the parent's full height while keeping
            // its horizontal insets.
            RectTransform valuePanelRect = coinsValue.GetComponent<RectTransform>();
            valuePanelRect.offsetMin = new Vector2(valuePanelRect.offsetMin.x, 0);
            valuePanelRect.offsetMax = new Vector2(valuePanelRect.offsetMax.x, 0);
        }

        coinsPrice.text = _package.price;

        LoadBundleSprite();
    }

    private void LoadBundleSprite()
    {
        // The index is capped at 6, so the seventh and later packages reuse "Coin stack 6", while
        // the first package loads "Coin stack 1".
        string assetName = IAP_BUNDLE_SPRITE_PREFIX + (Mathf.Min(_bundleIndex, 6));
        coinsImage.sprite = WarsAssetLoader.LoadAsset<Sprite>(coinsImage.sprite,
            AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, assetName, "popupassetbundle");
        // Position and scale are set by hand for each bundle index; index 7 only moves the image,
        // and indices above 7 keep the prefab's layout.
        if (_bundleIndex == 1)
        {
            RectTransform rect = coinsImage.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0, 90);
            rect.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (_bundleIndex == 2)
        {
            RectTransform rect = coinsImage.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(0, 65);
            rect.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
        else if (_bundleIndex == 3)
        {
            RectTransform rect = coinsImage.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(10, 50);
            rect.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        }
        else if (_bundleIndex == 4)
        {
            RectTransform rect = coinsImage.GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(20, 40);
            rect.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else if (_bundleIndex == 5)
        {
            coinsImage.GetComponent<RectTransform>().pivot = new Vector2(1f, 0.5f);
            coinsImage.GetComponent<RectTransform>().transform.rotation = Quaternion.Euler(0, 180, 0);
            coinsImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(30, 20);
        }
        else if (_bundleIndex == 6)
        {
            coinsImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(40, 20);
        }
        else if (_bundleIndex == 7)
        {
            coinsImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(40, 20);
        }
    }
    
    private string GetCoinGrantValue()
    {
        StringBuilder coinValue = new StringBuilder();

        // Right-aligns to at least three characters with group separators and no decimals: 50
        // becomes " 50" and 2500 becomes "2,500" under an English culture.
        return coinValue.AppendFormat("{0,3:N0}", _package.grantValue).ToString();
    }

    private void RefreshClickAction()
    {
        // Clearing first keeps a repeated Init from attaching the handler twice;
        // RemoveAllListeners leaves Inspector-assigned listeners in place.
        panelButton.onClick.RemoveAllListeners();
        coinsButton.onClick.RemoveAllListeners();

        panelButton.onClick.AddListener(BuyCoinsButtonClicked);
        coinsButton.onClick.AddListener(BuyCoinsButtonClicked);
    }

    #endregion

    #region CLICK_RELATED  

    private void BuyCoinsButtonClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
        {
            // Tracked before the cap check, so blocked attempts are recorded too.
            Track.TrackCounter("dialog", "", "", "store", $"b_{_package.grantValue}");

            // Blocks only when the total would pass 50000: 49000 plus 2000 is 51000 and shows the
            // warning, while reaching exactly 50000 is allowed.
            if (Economy.TotalCash + _package.grantValue > 50000)
            {
                UIController.instance.ShowToaster(COIN_LIMIT_TEXT, Toaster.Type.WARNING);
            }
            else
                RunPlatformSpecificTask();
        }
    }

    private void RunPlatformSpecificTask()
    {
        // Assigning null drops every handler added earlier, including those of other panels,
        // before this panel's grant is attached.
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;

        // On true the loading overlay is shown over the store screen; this panel hides it again in
        // OnApplicationPause.
        bool purchaseResult = IAPManager.BuyProductID(_package.productId);

        if (purchaseResult)
        {
            UIController.instance.ToggleLoadingIconScreen(true, _storeScreenV2.transform, "Loading..");
        }
        else
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
    }

    private void RunEditorSpecificTask()
    {
        GrantCoinsAfterPurchase(_package.productId);
    }

    private void GrantCoinsAfterPurchase(string productId)
    {
        // The amount comes from this panel's package; productId is used only in the failure
        // tracking below.
        Economy.AddCash(_package.grantValue);

        // Substring(1) drops the first character of each price string, so "$0.99" gives "0.99";
        // each price needs at least one character.
        Track.TrackCounter("cash", "purchase",
            _package.price.Substring(1).Trim(), _package.dollarPrice.Substring(1).Trim(),
            Economy.TotalCash.ToString(), _package.grantValue.ToString());

        Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource());

        try
        {
            // Cash is already added above, so an exception while animating, for example from
            // objects destroyed before the callback arrives, is only tracked.
            PlayCoinAnimation();
        }
        catch (Exception)
        {
            Track.TrackCounter("debug", "purchase", "delayed_callback", productId, "iap_panel");
        }
    }

    private void PlayCoinAnimation()
    {
        // Coins start at the bundle image's world position and fly to the counter's CoinPos,
        // spawned under the store screen.
        Vector2 origin = coinsImage.GetComponent<RectTransform>().transform.position;
        Vector2 finalCoinPos = _coinsCounterObj.CoinPos;
        Action todo = () => GameEvents.RaiseOnRefreshEconomyWithAnim();

        StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab, origin,
            finalCoinPos, todo, _storeScreenV2.transform, 10, .5f));
    }

    private void OnApplicationPause(bool pause)
    {
        // Runs on both pause and resume, so returning from the platform purchase UI clears the
        // overlay whatever the outcome.
        UIController.instance.ToggleLoadingIconScreen(false);
    }
    #endregion
}
