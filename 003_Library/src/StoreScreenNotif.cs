/*
 * Banner that offers a free reward in the store notification panel. Each time it is enabled, it
 * sets its fixed text and Word Radar icon and rebinds both buttons. It also stores the current
 * timestamp as the free powerup's last view time and tracks a view. Clicking either button raises
 * the notification-click event and opens the store, passing the current game only when the
 * gameboard screen is on top.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreScreenNotif : MonoBehaviour
{
    #region CONSTANTS

    private const string FREE_POWERUP_TEXT = "Your free reward is ready. Watch a video to earn";

    #endregion

    #region GAMEOBJECT REFERENCES

    [Space, Header("GAMEOBJECT REFERENCES")]

    [SerializeField] private Button notifPanelButton;
    [SerializeField] private Button claimButton;
    [SerializeField] private Image icon;
    [SerializeField] private TMP_Text notifText;

    #endregion

    #region INGAMEBANNER FUNCTIONS

    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        InitNotifText(); //set notification text
        InitNotifIcon(); //set notif icon type
        InitNotifButton();
        
        // This runs on every enable, so the stored timestamp is always the most recent display.
        Game.SetFreePowerupLastViewTs(PSUtil.GetCurrentTimestamp());

        Track.TrackCounter("dialog", "", "", "w2e_pu", "view", "", "", "", "");
    }

    #endregion

    #region ADHOC DIVERSITY SUPPORT FUNCTIONS
    private void InitNotifText()
    {

        notifText.text = FREE_POWERUP_TEXT;
    }

    #endregion

    private void InitNotifButton()
    {
        // Listeners are removed first because OnEnable runs on every enable; without this, each
        // display would add another handler and one click would open the store several times.
        claimButton.onClick.RemoveAllListeners();
        notifPanelButton.onClick.RemoveAllListeners();

        claimButton.onClick.AddListener(IngameNotifClicked);
        notifPanelButton.onClick.AddListener(IngameNotifClicked);
    }

    private void IngameNotifClicked()
    {
        SoundController.data.playTap();

        MultiPlayerGame mp = null;
        if (PSScreenManager.IsTopBaseScreenOfType(typeof(GameboardScreen)))
        {
            mp = GameController.currentGame;
        }

        NotifPanel.RaiseOnIngameNotifClicked();
        // If the coin counter's glow animation is still running, it is marked as seen before the
        // store opens.
        if (CoinsCounterObj.glowAnimationRunning)
        {
            CoinsCounterObj.hasSeenGlowAnimation = true;
        }

        UIController.instance.ShowStoreScreen(mp, "", "");
        
        Track.TrackCounter("dialog", "", "", "w2e_pu", "check", "", "", "", "");
        Track.TrackCounter("dialog","","","store","view","w2e_pu","","","");
    }

    private void InitNotifIcon()
    {
        icon.sprite = PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar, false);
    }
}
