using System.Text;
using DG.Tweening;
using WELREREN;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class StoreV3IAPCard : MonoBehaviour
{
    private const string COIN_LIMIT_TEXT = "You have reached your limit!";

    private const string IAP_BUNDLE_SPRITE_PREFIX = "Coin stack ";

    private const string TITLE_SUFFFIX = " Coins";

    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Image coinsImage;

    [SerializeField]
    private WELREREN.WELRERENText coinsValue;

    [SerializeField]
    private Button coinsButton;

    [SerializeField]
    private Button panelButton;

    [SerializeField]
    private WELREREN.WELRERENText coinsPrice;

    [SerializeField]
    private WELREREN.WELRERENText coinsDescription;

    [Space]
    [Header("DATA VARIABLES")]
    [Header("NOTICE: ONLY FOR DEBUGGIN PURPOSE. DO NOT ASSIGN ANY DEFAULT VALUES")]
    [SerializeField]
    private IAPPackage _package;

    private int _bundleIndex = -1;

    private StoreScreenV3 _storeScreenV3;

    private GameObject _coinPrefab;

    private CoinsCounterObj _coinsCounterObj;

    public void Init(params object[] args)
    {
        _package          = args[0] as IAPPackage;
        _storeScreenV3    = args[1] as StoreScreenV3;
        _coinPrefab       = args[2] as GameObject;
        _coinsCounterObj  = args[3] as CoinsCounterObj;
        _bundleIndex      = (int) args[4] + 1;
        RefreshDataInPanel();
        RefreshClickAction();
    }

    private void RefreshDataInPanel()
    {
        coinsValue.text       = GetCoinGrantValue() + TITLE_SUFFFIX;
        coinsDescription.text = _package.description;
        coinsPrice.text       = _package.price;
        LoadBundleSprite();
    }

    private void LoadBundleSprite()
    {
        if (_bundleIndex > 6)
        {
            Quaternion rot = coinsImage.transform.localRotation;
            rot.y = 180;
            coinsImage.transform.localRotation = rot;
            _bundleIndex = 6;
        }

        string spriteName = IAP_BUNDLE_SPRITE_PREFIX + _bundleIndex;
        
        coinsImage.sprite = WarsAssetLoader.LoadAsset<Sprite>(
            coinsImage.sprite,
            AssetLoader.AssetTypes.ASSET_TYPE_SPRITE,
            spriteName,
            "popupassetbundle");

        if (_bundleIndex < 4)
            coinsImage.transform.localScale = Vector3.one;
        else
        {
            coinsImage.transform.localScale = new Vector3(0.8f, 0.7f, 1);
            var localPos = coinsImage.transform.localPosition;
            coinsImage.transform.localPosition = new Vector3(localPos.x, localPos.y / 2, localPos.z);
        }
    }

    private string GetCoinGrantValue()
    {
        var formatter = new StringBuilder();
        return formatter.AppendFormat("{0,3:N0}", _package.grantValue).ToString();
    }

    private void RefreshClickAction()
    {
        panelButton.onClick.RemoveAllListeners();
        coinsButton.onClick.RemoveAllListeners();
        panelButton.onClick.AddListener(BuyCoinsButtonClicked);
        coinsButton.onClick.AddListener(BuyCoinsButtonClicked);
    }

    private void BuyCoinsButtonClicked()
    {
        SoundController.data.playTap();
#if UNITY_EDITOR
        RunEditorSpecificTask();
#else
        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif(string.Empty,
                "noInternet",
                null);
            return;
        }

        Track.TrackCounter("dialog", string.Empty, string.Empty, "store",
            "b_" + _package.grantValue);

        if (Economy.TotalCash + _package.grantValue > 50000)
        {
            UIController.instance.ShowToaster(COIN_LIMIT_TEXT, Toaster.Type.WARNING);
            return;
        }

        RunPlatformSpecificTask();
#endif
    }

    private void RunPlatformSpecificTask()
    {
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += GrantCoinsAfterPurchase;

        bool res = IAPManager.BuyProductID(_package.productId);
        if (res)
            UIController.instance.ToggleLoadingIconScreen(true, _storeScreenV3.transform);
        else
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
    }

    private void RunEditorSpecificTask()
    {
        GrantCoinsAfterPurchase(_package.productId);
    }

    private void GrantCoinsAfterPurchase(string productId)
    {
        Economy.AddCash(_package.grantValue);
        LocalSessionDataManager.IapPackageBoughtFromBubble = false;

        Track.TrackCounter(
            "cash",
            "purchase",
            _package.price.Substring(1).Trim(),
            _package.dollarPrice.Substring(1).Trim(),
            Economy.TotalCash.ToString(),
            _package.grantValue.ToString());

        Track.TrackCounter(
            "debug",
            string.Empty,
            string.Empty,
            PSUtil.GetInternetSource());

        try
        {
            PlayCoinAnimation();
        }
        catch (System.Exception)
        {
            Track.TrackCounter(
                "debug",
                "purchase",
                "delayed_callback",
                productId,
                "iap_card");
        }
    }

    private void PlayCoinAnimation()
    {
        Vector2 coinStackPosition = coinsImage.GetComponent<RectTransform>().position;
        Vector2 counterPosition   = _coinsCounterObj.CoinPos;
        StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab,
                                                                           coinStackPosition,
                                                                           counterPosition,
                                                                           GameEvents.RaiseOnRefreshEconomyWithAnim,
                                                                           _storeScreenV3.transform));
    }

    private void OnApplicationPause(bool pause)
    {
        UIController.instance.ToggleLoadingIconScreen(false, null);
    }
}
