/*
 * Renders one powerup purchase card and handles buying it. Init checks the argument types, fills
 * the card model with the type and its price, sets the art, and wires buttons, price and title
 * only when powerups are unlocked. A click checks the connection and coin balance, records the
 * purchase, sends tracking and plays a claim animation toward the matching icon in the
 * PowerupsContainer passed to Init. The static purchase event, which PowerupsContainer listens to,
 * is raised only through RaiseOnSuccessfullPowerupPurchase.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using WELREREN;
using UnityEngine.UI;

public class StoreScreenV3Card : MonoBehaviour
{
    public delegate void OnPowerupSuccessfullyPurchased(PowerupTypes powerupType);

    [System.Serializable]
    struct StoreScreenPowerupCardModel
    {
        public PowerupTypes _powerUpType;
        public Sprite powerupSprite;
        public int powerupPurchaseValue;
    }

    /// <summary>
    /// These are the card titles. Alliance is shown as "Word Reveal", and a type missing here makes
    /// the title lookup throw.
    /// </summary>
    static Dictionary<PowerupTypes, string> POWERUP_TYPE_TO_NAME_MAP_FOR_CARD = new Dictionary<PowerupTypes, string>()
    {
        { PowerupTypes.SuperSwap , "Super Swap"},
        { PowerupTypes.WordRadar , "Word Radar"},
        { PowerupTypes.Alliance , "Word Reveal"}
    };

    public static OnPowerupSuccessfullyPurchased onPowerupSuccessfullyPurchased;

    public static void RaiseOnSuccessfullPowerupPurchase(PowerupTypes powerupType)
    {
        onPowerupSuccessfullyPurchased?.Invoke(powerupType);
    }

    public Button panelAction;
    public Button action;
    public WELRERENText actionText;
    public WELRERENImage art;
    public WELRERENText title;
    public WELRERENText info;

    [Space]
    [SerializeField]
    [Header("DATA VARIABLES")]
    StoreScreenPowerupCardModel storeScreenPowerupCardModel;

    StoreScreenV3 _storeScreenV3;
    bool arePowerupsUnlocked = false;
    GameObject _coinPrefab;
    CoinsCounterObj _coinsCounterObj;
    PowerupsContainer _powerupsContainer;

    public void Init(params object[] args)
    {
        // Expected layout is [0] PowerupTypes, [1] StoreScreenV3 and [2] PowerupsContainer. Fewer
        // than three elements throws. A wrong [1] throws on the cast, while a wrong [2] leaves the
        // container null, which the animation later needs.
        if (args.Length > 0 && args[0] is PowerupTypes)
        {
            SetupPowerupCardModel(args);
            SetupPowerupCard();
            _storeScreenV3 = (StoreScreenV3)args[1];
            _powerupsContainer = args[2] as PowerupsContainer;
        }
        else
        {
            // The log names the runtime type of args[0], or "none" when it is missing or null.
            Debug.LogError("Wrong type sent in the init method. Something is wrong please correct the issue :" + (args.Length > 0 && args[0] != null ? args[0].GetType().ToString() : "none"));
        }
    }

    private void SetupPowerupCardModel(params object[] args)
    {
        if (args[0] is PowerupTypes)
        {
            storeScreenPowerupCardModel._powerUpType = (PowerupTypes)args[0];
            storeScreenPowerupCardModel.powerupPurchaseValue = PowerupDataManager.GetPowerupPurchaseValue(storeScreenPowerupCardModel._powerUpType);
        }
    }

    void SetupPowerupCard()
    {
        arePowerupsUnlocked = PowerupDataManager.ArePowerupsUnlocked();
        SetupPowerupArtImage();

        // When powerups are locked only the art is set, and buttons, price and title are left as
        // they are.
        if (arePowerupsUnlocked)
        {
            SetupButtonClick();
            SetupPurchaseValue();
            SetupPowerupCountText();
        }
    }

    private void SetupPowerupArtImage()
    {
        art.sprite = PowerupUIManager.LoadPowerupSprite(storeScreenPowerupCardModel._powerUpType , false);
    }

    void SetupButtonClick()
    {
        // Clearing first keeps repeated Init calls from stacking handlers, which would run the
        // purchase several times per click.
        panelAction.onClick.RemoveAllListeners();
        action.onClick.RemoveAllListeners();
        panelAction.onClick.AddListener(PurchasePowerupCardClicked);
        action.onClick.AddListener(PurchasePowerupCardClicked);
    }

    void SetupPurchaseValue()
    {
        actionText.text = storeScreenPowerupCardModel.powerupPurchaseValue.ToString();
    }

    void SetupPowerupCountText()
    {
        // The quantity label is always "x3" whatever the type.
        StringBuilder sb = new StringBuilder();
        sb.Append('x');
        sb.Append(3);
        info.text = sb.ToString();

        title.text = POWERUP_TYPE_TO_NAME_MAP_FOR_CARD[storeScreenPowerupCardModel._powerUpType];
    }

    public void PurchasePowerupCardClicked()
    {
        SoundController.data.playTap();

        if(!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
            return;
        }

        // A balance equal to the price is enough; 100 coins against a price of 100 proceeds.
        if (Economy.TotalCash < storeScreenPowerupCardModel.powerupPurchaseValue)
        {
            UIController.instance.ShowToaster("Insufficient coins !\nWatch a video or make a purchase.", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "coins_na", "view", "", "", "", "");
            return;
        }


        // The purchase is recorded before tracking and the animation, and this method raises no
        // event itself.
        PowerupDataManager.PowerupPurchased(storeScreenPowerupCardModel._powerUpType);
        SendTracking();

        ShowPowerupRewardAnimation();
    }

    private void ShowPowerupRewardAnimation()
    {
        RectTransform powerupPos;

        // Types other than SuperSwap and WordRadar animate toward the alliance icon.
        if (storeScreenPowerupCardModel._powerUpType == PowerupTypes.SuperSwap)
        {
            powerupPos = _powerupsContainer.SuperSwapPos;
        }
        else if (storeScreenPowerupCardModel._powerUpType == PowerupTypes.WordRadar)
        {
            powerupPos = _powerupsContainer.WordRadarPos;
        }
        else
        {
            powerupPos = _powerupsContainer.AlliancePos;
        }

        PSScreenManager.ShowPopup<StorePowerupClaimAnimation>(3, storeScreenPowerupCardModel._powerUpType, powerupPos);
    }

    void SendTracking()
    {
        // The event name is "b_" plus the type, for example "b_word_radar", and any other type
        // falls to "b_alliance".
        string powerupAction = "b_";
        if (storeScreenPowerupCardModel._powerUpType == PowerupTypes.SuperSwap)
        {
            powerupAction += "super_swap";
        }
        else if (storeScreenPowerupCardModel._powerUpType == PowerupTypes.WordRadar)
        {
            powerupAction += "word_radar";
        }
        else
        {
            powerupAction += "alliance";
        }
        Track.TrackCounter("dialog", "", "", "store", powerupAction, "", "", "", "");
    }
}
