/*
 * Popup card that presents one powerup: Word Radar, or any other type shown as Super Swap. It lets
 * the player buy that powerup or open the store. Initialize takes the powerup type as its first
 * parameter, fills the card's sprite, title, price and arrow position, and pauses the game.
 * DoBeforeHide, reached when the card hides, unpauses it. Each view and button tap sends a
 * tracking counter labelled with the card's type.
 */
using DG.Tweening;
using WellaLor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MiniPowerUpCard : PopupScreen
{
    #region PUBLIC VARIABLES

    [SerializeField] private Image powerUp;

    [SerializeField] private GameObject arrow;
    [SerializeField] private TMP_Text powerUpTitle;
    [SerializeField] private TMP_Text powerUpPrice;
    [SerializeField] private Image backgroundArt;
    [SerializeField] private Sprite superSwapSprite;
    [SerializeField] private Sprite wordRadarSprite;

    #endregion

    #region PRIVATE VARIABLES

    /// <summary>
    /// Set in Initialize and read by the button handlers to pick tracking labels and the powerup to
    /// buy.
    /// </summary>
    private PowerupTypes powerupType;

    #endregion

    #region CONSTANTS

    private string WORD_RADAR_TITLE = "WORD RADAR";
    private string SUPER_SWAP_TITLE = "SUPER SWAP";

    #endregion

    #region CALLBACK FUNCTIONS

    public override BaseScreen Initialize(params object[] parameters)
    {
        // parameters[0] must be a PowerupTypes; an empty array or a value of another type throws
        // before the card is set up.
        powerupType = (PowerupTypes) parameters[0];
        init(powerupType);
        // Stays paused until DoBeforeHide clears the flag, so every way of closing the card must
        // go through the hide flow.
        GameController.data.paused = true;
        return base.Initialize(parameters);
    }

    #endregion

    #region UTILITY FUNCTIONS

    private void init(PowerupTypes poweruptype)
    {
        // Only WordRadar takes this branch; every other value falls to the Super Swap layout.
        if (poweruptype == PowerupTypes.WordRadar)
        {
            Track.TrackCounter("dialog", "", "", "word_radar_card", "view", "", "", "", "");
            powerUp.sprite = wordRadarSprite;
            // The arrow's x offset (0 here, -150 for Super Swap) is the only layout difference
            // between the two cards.
            arrow.GetComponent<RectTransform>().localPosition = new Vector3(0, -224.5f, 0);
            powerUpTitle.text = WORD_RADAR_TITLE;
            // The purchase value is turned into text by concatenating it with an empty string.
            powerUpPrice.text = PowerupDataManager.GetPowerupPurchaseValue(PowerupTypes.WordRadar) + "";
            backgroundArt.sprite = PowerupUIManager.LoadPowerupArtSprite(PowerupTypes.SuperSwap, false);
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "super_swap_card", "view", "", "", "", "");
            powerUp.sprite = superSwapSprite;
            arrow.GetComponent<RectTransform>().localPosition = new Vector3(-150, -224.5f, 0);
            powerUpTitle.text = SUPER_SWAP_TITLE;
            powerUpPrice.text = PowerupDataManager.GetPowerupPurchaseValue(PowerupTypes.SuperSwap) + "";
            backgroundArt.sprite = PowerupUIManager.LoadPowerupArtSprite(PowerupTypes.WordRadar, false);
        }

        // Records that the player has seen a card of this kind; later views leave the flag
        // unchanged.
        if (!Game.MiniPowerupCardSeen)
        {
            Game.MiniPowerupCardSeen = true;
        }
    }

    #endregion

    #region CALLBACKS

    public void StoreButtonClicked()
    {
        SoundController.data.playTap();
        if (powerupType == PowerupTypes.WordRadar)
        {
            Track.TrackCounter("dialog", "", "", "word_radar_card", "store", "", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "super_swap_card", "store", "", "", "", "");
        }

        Track.TrackCounter("dialog", "", "", "store", "view", "", "", "", "");
        // Opens the store with the source tag pu_card; the card itself is not hidden here.
        UIController.instance.ShowStoreScreen(null, "pu_card", "");
    }

    public void OverLayClicked()
    {
        SoundController.data.playTap();
        CheckHide();
    }

    public void BuyPowerupClicked()
    {
        SoundController.data.playTap();
        if (powerupType == PowerupTypes.WordRadar)
        {
            Track.TrackCounter("dialog", "", "", "word_radar_card", "purchase", "", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "super_swap_card", "purchase", "", "", "", "");
        }
       
        // Records the purchase first, then raises the count-updated event so listeners refresh
        // before the card closes.
        PowerupDataManager.PowerupPurchased(powerupType);
        PowerupManager.OnPowerupCountUpdated.Invoke();
        CheckHide();
    }

    public override void DoBeforeHide()
    {
        GameController.data.paused = false;
    }

    #endregion
}
