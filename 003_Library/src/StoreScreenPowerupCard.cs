using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Text;
using Coffee.UIExtensions;
using WELREREN;

/// <summary>
/// Card selling one power-up type for coins. It shows a lock with the moves remaining until
/// power-ups unlock.
/// </summary>
public class StoreScreenPowerupCard : MonoBehaviour
{
    #region GAMEOBJECT REFERENCES
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField]
    private Image[] powerupImages;
    [SerializeField]
    private Button panelButton;
    [SerializeField]
    private Button powerupCardButton;
    [SerializeField]
    private TMP_Text powerupPurchaseValueText;
    [SerializeField]
    private TMP_Text powerupLockText;
    [SerializeField]
    private GameObject lockObj;
    [SerializeField]
    private WELRERENText powerupCountText;
    [SerializeField]
    private GameObject powerupCardButtonParent;
    [SerializeField]
    private Image powerupArtImage;
    [SerializeField]
    private WELRERENText powerupName;
    [SerializeField]
    private UIEffect[] _uiEffects;
    #endregion


    #region DATA VARIABLES
    [Space]
    [Header("DATA VARIABLES")]
    [SerializeField]
    private StoreScreenPowerupCardModel storeScreenPowerupCardModel;
    private StoreScreenV2 _storeScreenV2;
    private const string LOCK_TEXT = "Play %NO_OF_MOVES% moves to unlock!";
    private const string SIZE_OPEN_TAG = "<size=%FONT_SIZE%>";
    private const string SIZE_CLOSE_TAG = "</size>";
    private bool arePowerupsUnlocked = false;
    private const string FONT_SIZE_POWERUP_COUNT = "55";
    private const string FONT_SIZE_POWERUP_TEXT = "35";
    private PowerUpCounterContainer _powerUpCounterContainer;

    /// <summary>
    /// Only these two types have a display name. Looking up any other type throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<PowerupTypes, string> POWERUP_TYPE_TO_NAME_MAP_FOR_CARD = new Dictionary<PowerupTypes, string>()
    {
        { PowerupTypes.SuperSwap, "SUPER SWAP" },
        { PowerupTypes.WordRadar, "WORD RADAR" }
    };

    [Serializable]
    private struct StoreScreenPowerupCardModel
    {
        public PowerupTypes _powerUpType;
        public Sprite powerupSprite;
        public int powerupPurchaseValue;
    }
    #endregion


    #region INIT

    public delegate void OnPowerupSuccessfullyPurchased(PowerupTypes powerupType);
    public static OnPowerupSuccessfullyPurchased onPowerupSuccessfullyPurchased;

    public static void RaiseOnSuccessfullPowerupPurchase(PowerupTypes powerupType) => onPowerupSuccessfullyPurchased?.Invoke(powerupType);

    /// <summary>
    /// Expected args: PowerupTypes, StoreScreenV2, PowerUpCounterContainer.
    /// </summary>
    public void Init(params object[] args)
    {
        if (args.Length > 0 && args[0] is PowerupTypes)
        {

            // Setup uses neither the screen nor the container, so assigning them afterwards is
            // fine.
            SetupPowerupCardModel(args);
            SetupPowerupCard();
            _storeScreenV2 = (StoreScreenV2)args[1];
            _powerUpCounterContainer = args[2] as PowerUpCounterContainer;
        }
        else
        {
            Logger.LogError(Logger.Type.STORE_SCREEN, "Wrong type sent in the init method. Something is wrong please correct the issue :" + args[0].GetType());
        }
    }

    void SetupPowerupCardModel(params object[] args)
    {
        if(args[0] is PowerupTypes)
        {
            storeScreenPowerupCardModel._powerUpType = (PowerupTypes)args[0];
            storeScreenPowerupCardModel.powerupPurchaseValue = PowerupDataManager.GetPowerupPurchaseValue(storeScreenPowerupCardModel._powerUpType);

        }
    }
    private void SetupPowerupCard()
    {
        // Read once per Init. The card does not change if the unlock happens while the screen is
        // open.
        arePowerupsUnlocked = PowerupDataManager.ArePowerupsUnlocked();

        CheckAndShowCardObjects();
        SetupPowerupCardImage();
        SetupPowerupArtImage();

        // Locked cards get no listeners, price or count, so tapping them does nothing.
        if (arePowerupsUnlocked)
        {
            SetupButtonClick();
            SetupPurchaseValue();
            SetupPowerupCountText();
        }
    }

    private void SetupPowerupArtImage()
    {
        powerupArtImage.sprite = PowerupUIManager.LoadPowerupArtSprite(storeScreenPowerupCardModel._powerUpType , false);
    }

    void CheckAndShowCardObjects()
    {
        if (!arePowerupsUnlocked)
        {
            InitLockText();

            // Effects are only switched on here, never off.
            foreach (UIEffect _uIEffect in _uiEffects)
            {
                _uIEffect.enabled = true;
            }
        }

        lockObj.SetActive(!arePowerupsUnlocked);
        powerupName.gameObject.SetActive(arePowerupsUnlocked);
        powerupCountText.gameObject.SetActive(arePowerupsUnlocked);
        powerupCardButtonParent.SetActive(arePowerupsUnlocked);
    }

    void InitLockText()
    {
        StringBuilder lockText = new StringBuilder(LOCK_TEXT);
        // Remaining moves = threshold minus turns played, e.g. 50 - 38 gives "Play 12 moves to
        // unlock!".
        lockText.Replace("%NO_OF_MOVES%", (PowerupDataManager.MIN_MOVES_TO_SHOW_POWERUPS - Game.TotalTurnCount).ToString());
        powerupLockText.text = lockText.ToString();
    }

    void SetupButtonClick()
    {
        // Cleared first so a repeated Init cannot buy twice per tap.
        panelButton.onClick.RemoveAllListeners();
        powerupCardButton.onClick.RemoveAllListeners();

        powerupCardButton.onClick.AddListener(PowerupCardClicked);
        panelButton.onClick.AddListener(PowerupCardClicked);
    }

    void SetupPowerupCardImage()
    {
        storeScreenPowerupCardModel.powerupSprite = PowerupUIManager.LoadPowerupSprite(storeScreenPowerupCardModel._powerUpType, true);

        for (int i = 0; i < powerupImages.Length; i++)
        {
            powerupImages[i].sprite = storeScreenPowerupCardModel.powerupSprite;
        }


    }

    void SetupPurchaseValue()
    {
        powerupPurchaseValueText.text = storeScreenPowerupCardModel.powerupPurchaseValue.ToString();
    }
    #endregion


    #region ON_CLICK_RELATED
    public void PowerupCardClicked()
    {
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else if (Economy.TotalCash < storeScreenPowerupCardModel.powerupPurchaseValue)
        {
            UIController.instance.ShowToaster("Insufficient coins !\nWatch a video or make a purchase.", Toaster.Type.WARNING);
            Track.TrackCounter("dialog", "", "", "coins_na", "view");
        }
        else
        {
            // The purchase is recorded before tracking and the animation.
            PowerupDataManager.PowerupPurchased(storeScreenPowerupCardModel._powerUpType);
            SendTracking();
            ShowPowerupRewardAnimation();
            
            Logger.Log(Logger.Type.STORE_SCREEN, "PowerupCardClicked");
        }
    }

    void ShowPowerupRewardAnimation()
    {
        var claimAnim = Instantiate(UIController.instance.powerUpRewardAnim, _storeScreenV2.transform);
        if (claimAnim != null)
        {
            // Every type other than SuperSwap flies to the WordRadar position.
            var targetTransform = storeScreenPowerupCardModel._powerUpType == PowerupTypes.SuperSwap ? _powerUpCounterContainer.SuperSwapPos : _powerUpCounterContainer.WordRadarPos;
            // The 3 here matches the count printed on the card in SetupPowerupCountText.
            claimAnim.GetComponent<StorePowerupClaimAnimation>().
                Init(3, storeScreenPowerupCardModel._powerUpType, targetTransform, false);
        }
    }

    void SendTracking()
    {
        string buyTag = "b_";

        // Types other than these two are tracked as a bare "b_".
        if (storeScreenPowerupCardModel._powerUpType == PowerupTypes.SuperSwap)
        {
            buyTag += "super_swap";
        }
        else if (storeScreenPowerupCardModel._powerUpType == PowerupTypes.WordRadar)
        {
            buyTag += "word_radar";
        }

        Track.TrackCounter("dialog", "", "", "store", buyTag);
    }
    #endregion

    #region POWERUP COUNT SETUP
    void SetupPowerupCountText()
    {
        StringBuilder powerupCount = new StringBuilder();
        powerupCount.Append(3);
        
        powerupCountText.text = powerupCount.ToString();
        powerupName.text = POWERUP_TYPE_TO_NAME_MAP_FOR_CARD[storeScreenPowerupCardModel._powerUpType];
    }
    #endregion
}
