/*
 * Game board "more" menu. Init sets each option from the current game and saved preferences: word
 * strength meter (WSM), dictionary, pass, items hidden in finished or broadcast games, alliance
 * button and notification dot, learn-to-play and sound. It then activates the object and slides
 * the panel up. WSM and sound are saved as 0/1 ints in PlayerPrefs and toggled here, while most
 * other buttons hand off to GameController, UIController or Util. The slide-down deactivates the
 * object and OnDisable destroys it, so the panel is built fresh on each open.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameBoardMorePanel : MonoBehaviour
{
    public static GameBoardMorePanel instance;

    [Space(25)]

    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    [SerializeField]
    GameObject allianceButton;
    [SerializeField]
    GameObject newRequestNotif;

    [SerializeField]
    private GameObject learnToPlayButton;

    public GameObject passButton;
    public GameObject wsmButton;

    public GameObject dictionaryButton;
    public Image wsmMorePanelIcon;

    public Image soundIcon;
    public List<GameObject> disableOnResignItems;
    public List<GameObject> disableOnBroadcastGame;

    [Space(25)]

    [Header("TOGGLE SWITCHES")]
    public WELRERENToggleSwitch wsmToggleSwitch;
    public WELRERENToggleSwitch soundToggleSwitch;

    [Space(25)]

    [Header("FOR ANIMATION")]
    public GameObject panel;
    public Image blackOverlay;


    /// <summary>
    /// Alpha of the WSM icon's CanvasGroup when the meter is on or off.
    /// </summary>
    const float WSM_ICON_ON_STATE = 1f;
    const float WSM_ICON_OFF_STATE = 0.6f;

    void Awake() { instance = this; }

    public void Init()
    {
        CheckForDefaultWSMState();
        CheckAndShowDictionaryButton();
        CheckAndShowPassButton();
        CheckAndShowItemsToShowInResignGame();
        CheckAndShowItemsToShowInBroadcastGame();
        CheckAndShowAllianceButton();
        RefreshHelpCenterNotifDot();
        CheckAndShowLearnToPlayButton();
        SetSoundState();
        gameObject.SetActive(true);
        PlaySlideUpAnimation();
    }

    /// <summary>
    /// True only when the "powall" FTUE has been seen and the powerup manager reports alliance as
    /// unlocked.
    /// </summary>
    private bool IsAlliancePowerupUnlocked
    {
        get { return Game.HasSeenFTUE("powall") && PowerupManager.CheckIfAlliancePowerupUnlocked(); }
    }

    private void CheckAndShowAllianceButton()
    {
        if (IsAlliancePowerupUnlocked)
        {
            allianceButton.SetActive(true);
            SetAllianceButtonText();
        }
        else
            allianceButton.SetActive(false);
    }

    /// <summary>
    /// Relies on children 2 and 3 of the alliance button each carrying a WELRERENText.
    /// </summary>
    private void SetAllianceButtonText()
    {
        allianceButton.transform.GetChild(2).GetComponent<WELREREN.WELRERENText>().text =  "Coins";
        allianceButton.transform.GetChild(3).GetComponent<WELREREN.WELRERENText>().text = "Help and earn coins from friends";
    }

    public void RefreshHelpCenterNotifDot()
    {
        ToggleHelpCenterNotifDot(FriendsScreen.showMessageCenterNotifDot);
    }

    void ToggleHelpCenterNotifDot(bool value)
    {
        newRequestNotif.SetActive(value);
    }

    /// <summary>
    /// The learn-to-play button is shown only when the game is not over and alliance is still
    /// locked. The two conditions are complements, so one branch always runs.
    /// </summary>
    void CheckAndShowLearnToPlayButton()
    {
        if (GameController.currentGame.GameOver || IsAlliancePowerupUnlocked)
            learnToPlayButton.SetActive(false);
        else if (!GameController.currentGame.GameOver && !IsAlliancePowerupUnlocked)
            learnToPlayButton.SetActive(true);
    }

    public void ClickAllianceButtonShowMessageCenter()
    {
        // The dot is hidden before the message center opens, so it is gone when the player comes
        // back.
        ToggleHelpCenterNotifDot(false);
        Track.TrackCounter("dialog", string.Empty, string.Empty, "more", "message_center");
        UIController.instance.ShowMessageCenter(Util.CurScreen, "more");
    }

    /// <summary>
    /// Acts only on finished games, deactivating every listed item. In a running game the items
    /// keep whatever active state they already have.
    /// </summary>
    void CheckAndShowItemsToShowInResignGame()
    {
        if (!GameController.currentGame.GameOver)
            return;

        foreach (GameObject item in disableOnResignItems)
        {
            if (GameController.currentGame.GameOver)
                item.SetActive(false);
            else
                item.SetActive(true);
        }
    }

    /// <summary>
    /// Broadcast games deactivate every listed item; other games leave them unchanged.
    /// </summary>
    void CheckAndShowItemsToShowInBroadcastGame()
    {
        if (!GameController.currentGame.IsBroadcastInitatedGame())
            return;
        foreach (GameObject item in disableOnBroadcastGame)
            item.SetActive(false);
    }

    /// <summary>
    /// Hidden only on the player's own first move (TurnCount 0) in a mini game.
    /// </summary>
    void CheckAndShowDictionaryButton()
    {
         // hide for first turn in mini game
        if (GameController.currentGame.IsMiniGame() && GameController.currentGame.isMyMove() && GameController.currentGame.TurnCount == 0)
            dictionaryButton.SetActive(false);
        else
            dictionaryButton.SetActive(true);
    }
    
    /// <summary>
    /// With no saved key, the default is off (0) when TotalTurnCount &lt; 1 and on (1) otherwise.
    /// For example, TotalTurnCount 0 saves 0, which sets the icon to 0.6 alpha and tells
    /// GameController to hide the meter.
    /// </summary>
    void CheckForDefaultWSMState()
    {
        if (!PlayerPrefs.HasKey("WORD_STRENGTH_METER_STATE"))
        {
            bool isFirstTurn = (Game.TotalTurnCount < 1);
            if (isFirstTurn)
            {
                PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE", 0);
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE", 1);
                PlayerPrefs.Save();
            }
        }

        int wsmClosesPrefs = PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE");

        SetWSMIconAndToggleState(wsmClosesPrefs);
    }

    void CheckForWSMState()
    {
        int wsmClosesPrefs = PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE");
        SetWSMIconAndToggleState(wsmClosesPrefs);

    }

    private void PlaySlideUpAnimation()
    {
        // Slides from the panel's current y to 10.
        AnimationManager.Style.AnimateSlidePanelY(panel.GetComponent<RectTransform>().anchoredPosition.y, 10, panel, blackOverlay);
    }

    private void PlaySlideDownAnimation()
    {
        // Slides to minus the panel's height, fully below its anchor. A height of 800 ends at y =
        // -800.
        AnimationManager.Style.AnimateSlidePanelY(panel.GetComponent<RectTransform>().anchoredPosition.y, -1 * panel.GetComponent<RectTransform>().rect.height, panel, blackOverlay).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Hidden first, then shown only when the game is not over and the last play was not by this
    /// user's SyncId.
    /// </summary>
    void CheckAndShowPassButton()
    {
        passButton.SetActive(false);
        if (GameController.currentGame.GameOver || GameController.currentGame.LastPlayedBy == UserWrapper.SyncId)
            return;
        
        passButton.SetActive(true);
    }

    public void DictionaryButtonClicked()
    {
        GameController.data.CallToOpenDictionary();
    }

    public void WordStrengthMeterButtonClicked()
    {
        ChangeWordStrengthMeterSate();
    }


    /// <summary>
    /// A saved 1 becomes 0 and any other value becomes 1, so a missing key, which reads as 0, turns
    /// the meter on. The value is saved before any open WSM FTUE is dismissed and the UI is
    /// refreshed.
    /// </summary>
    void ChangeWordStrengthMeterSate()
    {
        int wsmState = PlayerPrefs.GetInt("WORD_STRENGTH_METER_STATE");
        if (wsmState == 1)
            wsmState = 0;
        else
            wsmState = 1;

        PlayerPrefs.SetInt("WORD_STRENGTH_METER_STATE", wsmState);
        PlayerPrefs.Save();

        if (WSMIcon.instance != null && WSMIcon.instance.IsFtuePanelTriggered)
            WSMIcon.instance.DismissFtue();

        SetWSMIconAndToggleState(wsmState);

        Track.TrackCounter("dialog", string.Empty, string.Empty, "more", "wsm");
    }

    /// <summary>
    /// Only 1 counts as on; every other value sets the toggle, icon alpha and meter icon to off.
    /// </summary>
    public void SetWSMIconAndToggleState(int currState, bool showWsmPanel = true)
    {
        if (currState == 1) // wsm is on
        {
            wsmToggleSwitch.ToggleState(true);
            wsmMorePanelIcon.GetComponent<CanvasGroup>().alpha = WSM_ICON_ON_STATE;
            GameController.data.ShowWordStrengthMeterIcon(true);
        }
        else // wsm is off
        {
            wsmToggleSwitch.ToggleState(false);
            wsmMorePanelIcon.GetComponent<CanvasGroup>().alpha = WSM_ICON_OFF_STATE;
            GameController.data.ShowWordStrengthMeterIcon(false);
        }
    }

    public void SoundButtonClicked()
    {
        ChangeSoundState();
    }


    /// <summary>
    /// Uses the same flip as the WSM toggle. The new value is saved before SetSoundState reads it
    /// back, and SoundController gets the same value.
    /// </summary>
    public void ChangeSoundState()
    {
        Track.TrackCounter("game", GameController.currentGame.GameIdForTracking, "sound");
        Track.TrackCounter("dialog", "", "", "more", "sound");
        int soundState = PlayerPrefs.GetInt("SOUND");
        if (soundState == 1)
            soundState = 0;
        else
            soundState = 1;

        PlayerPrefs.SetInt("SOUND", soundState);
        PlayerPrefs.Save();

        SetSoundState();
        SoundController.data.ChangeSoundState(soundState);
    }

    /// <summary>
    /// Refreshes the sound icon and toggle from the saved SOUND value, where 1 means on.
    /// </summary>
    public void SetSoundState()
    {
        int currState = PlayerPrefs.GetInt("SOUND");
        if (currState == 1)
        {
            soundIcon.sprite = WarsAssetLoader.mainAtlas.GetSprite("Sound on");
            soundToggleSwitch.SetState(true);
        }
        else
        {
            soundIcon.sprite = WarsAssetLoader.mainAtlas.GetSprite("Sound off");
            soundToggleSwitch.SetState(false);
        }
    }


    public void LearnToPlayButtonClicked()
    {
        UIController.instance.ShowHowToPlayScreen(HowToPlayTabState.Powerups, false);
    }

    public void ViewTileBagButtonClicked()
    {
        GameController.data.ViewTileBagClicked();
    }

    public void ResignButtonClicked()
    {
        GameController.data.ResignButtonClicked();
    }

    public void CloseMorePanel()
    {
        PlaySlideDownAnimation();
    }

    public void FAQButtonClicked()
    {
        SHowFAQ();
    }

    void SHowFAQ()
    {
        // The panel is closed first, so it closes even when there is no internet. In that case a
        // notification is shown and the FAQ tracking is skipped.
        CloseButtonClicked();
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
            return;
        }
        Util.ShowHelpCenter(true);

        Track.TrackCounter("dialog", "", "", "more", "faq");
    }

    public void PassButtonClicked()
    {
        GameController.data.PassButtonClicked();
    }

    void OnDisable()
    {
        Destroy(gameObject);
    }

    public void CloseButtonClicked()
    {
        // Broadcast games close through a separate GameController path.
        if (GameController.currentGame.IsBroadcastInitatedGame())
            GameController.data.CloseMorePanelForBroadcastGame();
        else
            GameController.data.CloseMorePanel();
    }

}
