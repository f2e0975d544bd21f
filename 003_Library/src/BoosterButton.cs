/*
 * Drives the leaderboard booster button. InitButton records the store tracking label and then sets
 * the button's look and label for one of three states, checked in this order: berserk mode active,
 * booster already active, or neither. The button can be pressed only in the last state. A click
 * either opens the store when cash is short, or buys the booster, plays the claim animation and
 * raises the static onBoosterButtonClicked action. Leaderboard data must be loaded before
 * InitButton, because an inactive leaderboard hides the whole button container.
 */
using System;
using WellaLor;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using WELREREN;
using DG.Tweening;

public class BoosterButton : MonoBehaviour
{
    /// <summary>
    /// Raised on every click, before the cash check, so clicks that end in the store are tracked
    /// too.
    /// </summary>
    public event Action OnClickedFireTrackings;
    public void RaiseOnClickedFireTrackings()
    {
        OnClickedFireTrackings?.Invoke();
    }
    
    public WELRERENText buttonText;
    public TMPro.TMP_Text boosterText;
    
    [SerializeField] protected Button boosterButton;
    [SerializeField] private GameObject coinObj;
    [SerializeField] private WELRERENGradient uiGradient;
    [SerializeField] private WELRERENImage buttonShadow;

    /// <summary>
    /// Static, so any listener hears clicks from every booster button; raised only after a
    /// successful purchase.
    /// </summary>
    public static Action onBoosterButtonClicked;

    private Transform _parent;
    private string _trackGForStoreScreen;
    private readonly Vector4 TEXT_MARGIN_OFF = Vector4.zero;
    private readonly Vector4 TEXT_MARGIN_ON = new Vector4(130,0,0,0);

    public static void RaiseOnBoosterButtonClicked()
    {
	    onBoosterButtonClicked?.Invoke();
    }

    /// <summary>
    /// screenTrack is passed later to the store screen if the player cannot afford the booster.
    /// </summary>
    public void InitButton(Transform parent, string screenTrack)
    {
	    _parent = parent;
	    _trackGForStoreScreen = screenTrack;
	    CheckAndSetButtonState();
	    CheckAndInitBoosterCoinText();
    }

    private void CheckAndSetButtonState()
    {
	    //if leaderboard is active its data is required to be taken before calling this method.
	    if (LeaderboardDataManager.CurrentLeaderboard != null 
	        && LeaderboardDataManager.CurrentLeaderboard.State == LEADERBOARD_STATE.INACTIVE)
	    {
		    // Hides the parent container rather than the button alone, and skips all styling.
		    boosterButton.transform.parent.gameObject.SetActive(false);
		    return;
	    }
	    
	    // Berserk mode is tested before the booster, so it wins when both are active.
	    if (Game.IsBerserkModeActive())
	    {
		    boosterButton.enabled = false;
		    uiGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
		    uiGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
		    buttonShadow.themedColor = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._2);
		    coinObj.SetActive(false);
		    
	    }
	    else if (Game.IsBoosterActive())
	    {
		    boosterButton.enabled = false;
		    uiGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._11);
		    uiGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._12);
		    buttonShadow.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._14);
		    coinObj.SetActive(false);
	    }
	    else
	    {
		    boosterButton.enabled = true;
		    uiGradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._5);
		    uiGradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._6);
		    buttonShadow.themedColor = new WELRERENColorInPalette(WELRERENColorType.Gradients1, WELRERENIndexInPalette._2);
		    coinObj.SetActive(true);
	    }
	    
	    // The palette values above take effect only after these setup calls.
	    uiGradient.OnThemedSetup();
	    buttonShadow.OnThemedSetup();
    }

    private void CheckAndInitBoosterCoinText()
    {
	    RectTransform rect = boosterText.gameObject.GetComponent<RectTransform>();
	    // The branch order matches CheckAndSetButtonState, so label and styling always describe
	    // the same state.
	    if (Game.IsBerserkModeActive())
	    {
		    boosterText.text = "FREE";
		    buttonText.textColor = WELRERENTextColors.AlwaysWhiteMax;
		    rect.offsetMin = new Vector2(20, 0);
		    rect.offsetMax = new Vector2(-20, 0);
	    }
	    else if (Game.IsBoosterActive())
	    {
		    boosterText.text = Game.BoosterCount.ToString();
		    buttonText.textColor = WELRERENTextColors.AlwaysWhiteMed;
		    rect.offsetMin = new Vector2(20, 0);
		    rect.offsetMax = new Vector2(-20, 0);
	    }
	    else
	    {
		    // The wider left offset of 120 leaves room for the coin icon, which is shown only in
		    // this state.
		    boosterText.text = Runtime.LeaderboardBoosterCost.ToString();
		    buttonText.textColor = WELRERENTextColors.AlwaysWhiteMax;
		    rect.offsetMin = new Vector2(120, 0);
		    rect.offsetMax = new Vector2(-20, 0);
	    }
	    
	    buttonText.OnThemedSetup();
    }

    public void BoosterButtonClicked()
    {
	    SoundController.data.playTap();
	    RaiseOnClickedFireTrackings();
	    // Example: with a cost of 50 and 40 in cash, the store opens and nothing is bought.
	    if (Economy.TotalCash < Runtime.LeaderboardBoosterCost)
	    {
		    OpenStoreScreen();
		    return;
	    }

	    Game.BuyLeaderboardBooster("");
	    ShowBoosterAnimation();

	    RaiseOnBoosterButtonClicked();
    }

    private void OpenStoreScreen()
    {
	    UIController.instance.ShowStoreScreen((MultiPlayerGame)null, _trackGForStoreScreen, "");
    }

    private void ShowBoosterAnimation()
    {
	    PSScreenManager.ShowPopupImmediate<StorePowerupClaimAnimation>(LeaderboardDataManager.BoosterMoveCount, PowerupTypes.Booster);
    }
}
