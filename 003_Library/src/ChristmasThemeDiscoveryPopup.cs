/*
 * A popup that offers the Christmas theme in one of four variants, chosen by the first Initialize
 * parameter. PostShow turns on the objects for that variant, sets the height of the bottom
 * section, fills in the coin price and stores a tracking label that every button handler later
 * reuses. Buying checks the connection and the coin balance, spends the coins, adds the theme to
 * the inventory and refreshes the screen underneath. Claiming for free sets the theme and a
 * session flag instead. Hiding records the variant as seen, and the static gameboard check reads
 * that record along with other flags.
 */
using DG.Tweening;
using WELREREN;
using WellaLor;
using UnityEngine;

public class ChristmasThemeDiscoveryPopup : PopupScreen
{
	[SerializeField] private GameObject freeClaimButton;
	[SerializeField] private GameObject buyButton;
	[SerializeField] private WELRERENText buyButtonText;
	[SerializeField] private GameObject freeClaimExpiredButtonSection;
	[SerializeField] private WELRERENText freeClaimExpiredButtonText;
	[SerializeField] private GameObject freeClaimAndBuyButtonSection;
	[SerializeField] private WELRERENText freeClaimBuyButtonText;
	[SerializeField] private GameObject freeClaimContent;
	[SerializeField] private GameObject buyContent;
	[SerializeField] private GameObject freeClaimExpiredContent;
	[SerializeField] private GameObject freeClaimAndBuyContent;
	[SerializeField] private RectTransform bottomSectionRectTransform;
	[SerializeField] private WELRERENImage topSectionImage;
	[SerializeField] private GameObject newTag;
	[SerializeField] private GameObject crossButton;

	/// <summary>
	/// With NONE, PostShow turns nothing on and tracks an empty label.
	/// </summary>
	private ChristmasThemePopupType _type = ChristmasThemePopupType.NONE;

	/// <summary>
	/// The small height is used by the single-button variants (BUY, FREE_CLAIM) and the big height
	/// by FREE_CLAIM_AND_BUY and FREE_CLAIM_EXPIRED.
	/// </summary>
	private const int BOTTOM_SECTION_HEIGHT_SMALL = 353;
	private const int BOTTOM_SECTION_HEIGHT_BIG = 500;
	/// <summary>
	/// This tracking label is set in PostShow and reused by the buy, claim, deny and close events,
	/// so those events depend on PostShow having run first.
	/// </summary>
	private string trackO = "";
	private const string BUY_BUTTON_TEXT = "Yes! ";
	public Color32 TOP_PANEL_GREEN;
	private bool _fromProfile = false;

	public override BaseScreen Initialize(params object[] parameters)
	{
		// parameters[0] must be a ChristmasThemePopupType. An optional bool in parameters[1] marks
		// an opening from the profile, which makes a successful buy or claim go to the home screen
		// afterwards.
		_type = (ChristmasThemePopupType) parameters[0];
		if (parameters.Length > 1)
		{
			_fromProfile = (bool) parameters[1];
		}
		return base.Initialize(parameters);
	}

	public override void PostShow()
	{
		if (_type == ChristmasThemePopupType.BUY)
		{
			buyButton.SetActive(true);
			buyContent.SetActive(true);
			buyButtonText.text = Runtime.ChristmasThemeCoinCount.ToString();
			bottomSectionRectTransform.sizeDelta = new Vector2(bottomSectionRectTransform.sizeDelta.x, BOTTOM_SECTION_HEIGHT_SMALL);
			trackO = "xmas_intro";
		}
		else if (_type == ChristmasThemePopupType.FREE_CLAIM)
		{
			freeClaimButton.SetActive(true);
			freeClaimContent.SetActive(true);
			bottomSectionRectTransform.sizeDelta = new Vector2(bottomSectionRectTransform.sizeDelta.x, BOTTOM_SECTION_HEIGHT_SMALL);
			trackO = "xmas_free_claim";
		}
		else if (_type == ChristmasThemePopupType.FREE_CLAIM_AND_BUY)
		{
			freeClaimAndBuyContent.SetActive(true);
			freeClaimAndBuyButtonSection.SetActive(true);
			freeClaimBuyButtonText.text = Runtime.ChristmasThemeCoinCount.ToString();
			bottomSectionRectTransform.sizeDelta = new Vector2(bottomSectionRectTransform.sizeDelta.x, BOTTOM_SECTION_HEIGHT_BIG);
			trackO = "xmas_claim_purchase";
		}
		else if (_type == ChristmasThemePopupType.FREE_CLAIM_EXPIRED)
		{
			freeClaimExpiredContent.SetActive(true);
			freeClaimExpiredButtonSection.SetActive(true);
			// The price gets a fixed prefix here, so a price of 150 reads "Yes! 150", while the
			// other variants show the bare number.
			freeClaimExpiredButtonText.text = BUY_BUTTON_TEXT + Runtime.ChristmasThemeCoinCount.ToString();
			newTag.SetActive(false);
			bottomSectionRectTransform.sizeDelta = new Vector2(bottomSectionRectTransform.sizeDelta.x, BOTTOM_SECTION_HEIGHT_BIG);
			topSectionImage.color = TOP_PANEL_GREEN;
			topSectionImage.GetComponent<WELRERENGradient>().enabled = false;
			trackO = "xmas_validity_over";
			// For the expired variant, the active theme is switched to ThemeWWCurrent as soon as
			// the popup shows, and the top panel changes to a flat green without its gradient.
			WELRERENThemeEngine.currentTheme = WELRERENTheme.ThemeWWCurrent;
		}
		Track.TrackCounter("dialog", "", "", trackO, "view", "", "", "", "");
	}

	public void BuyButtonClicked()
	{
		SoundController.data.playTap();
		if (UIController.instance.CheckForInternet() == false)
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		// When coins are short, the popup stays open and nothing is spent; the store opens over it
		// instead.
		if (Economy.TotalCash < Runtime.ChristmasThemeCoinCount)
		{
			UIController.instance.ShowToaster("Insufficient coins !\nWatch a video or make a purchase.", Toaster.Type.WARNING);
			Track.TrackCounter("dialog", "", "", "coins_na", "view", "", "", "", "");
			UIController.instance.ShowStoreScreen();
		}
		else
		{
			Economy.SubtractCash(Runtime.ChristmasThemeCoinCount);
			GameEvents.RaiseOnRefreshEconomyWithAnim();
			WELRERENThemeEngine.currentTheme = WELRERENTheme.ChristmasTheme;
			Inventory.AddTheme((int) WELRERENThemes.ChristmasTheme);
			Track.TrackCounter("cash", "spend", "theme", WELRERENThemes.ChristmasTheme.ToString(),
				Economy.TotalCash.ToString(), Runtime.ChristmasThemeCoinCount.ToString(), "", "", "");
			GameEvents.RaiseOnHideXmasBanner();
			// The screen under the popup is refreshed so the new theme shows at once: the profile
			// screen toggles its inventory, and the gameboard resets its camera colour when a
			// GameController exists.
			System.Type r = PSScreenManager.GetTopMostTweenedScreen().GetType();
			if (r == typeof(ProfileScreenV3))
				(PSScreenManager.GetTopMostTweenedScreen() as ProfileScreenV3)?.ToggleInventory();
			else if (r == typeof(GameboardScreen) && GameController.data != null)
				GameController.data.SetCameraColor();
			
			Track.TrackCounter("dialog", "", "", trackO, "purchase", "", "", "", "");
			Track.TrackCounter("theme", "purchase", "", WELRERENThemes.ChristmasTheme.ToString(), Inventory.ThemeCount().ToString(), "", "", "", "");

			CheckHide();
			if (_fromProfile)
			{
				PSScreenManager._instance.ShowHomeScreen();
			}
		}
	}

	public void FreeClaimClicked()
	{
		SoundController.data.playTap();
		WELRERENThemeEngine.currentTheme = WELRERENTheme.ChristmasTheme;
		// This flag is one of the conditions CanShowChristmasPopupOnGameboard requires before the
		// expired variant can appear.
		LocalSessionDataManager.ChristmasThemeFreeClaimed = true;
		ChristmasThemeBanner.RaiseOnUpdateXmasBanner();
		Track.TrackCounter("dialog", "", "", trackO, "claim", "", "", "", "");
		CheckHide();

		if (_fromProfile)
		{
			PSScreenManager._instance.ShowHomeScreen();
		}
	}

	public void DontBuyClicked()
	{
		SoundController.data.playTap();

		// Declining only resets the theme if the Christmas theme is the active one, for example
		// after a free claim or a preview.
		if (WELRERENThemeEngine.currentTheme.Theme == WELRERENThemes.ChristmasTheme)
			WELRERENThemeEngine.currentTheme = WELRERENTheme.ThemeWWCurrent;

		System.Type r = PSScreenManager.GetTopMostTweenedScreen().GetType();
		if (r == typeof(ProfileScreenV3))
			(PSScreenManager.GetTopMostTweenedScreen() as ProfileScreenV3)?.ToggleInventory();
		else if (r == typeof(GameboardScreen) && GameController.data != null)
			GameController.data.SetCameraColor();

		Track.TrackCounter("dialog", "", "", trackO, "deny", "", "", "", "");
		CheckHide();
	}

	public override void DoBeforeHide()
	{
		// Recording the variant as seen is what keeps CanShowChristmasPopupOnGameboard from
		// offering FREE_CLAIM_EXPIRED a second time.
		LocalSessionDataManager.AddToChristmasPopupSeenList(_type);
		if (BottomButtonPanel.instance != null)
		{
			BottomButtonPanel.ShowOrHideStoreTabNotifDot(true);
		}
	}

	public override void HardwareBackButtonPressed()
	{
		// For the expired variant, the back button counts as declining, so the theme is reset and
		// "deny" is tracked before "close".
		if (_type == ChristmasThemePopupType.FREE_CLAIM_EXPIRED)
		{
			DontBuyClicked();
		}
		Track.TrackCounter("dialog", "", "", trackO, "close", "", "", "", "");
		base.HardwareBackButtonPressed();
	}

	public static bool CanShowChristmasPopupOnGameboard()
	{
		// All five conditions must hold: the expired popup has not been seen yet, the free claim
		// was taken, the free period is over, the theme was not bought, and the experiment value
		// is non-zero.
		return !LocalSessionDataManager.ContainsInChristmasPopupSeenList(ChristmasThemePopupType.FREE_CLAIM_EXPIRED) &&
		       LocalSessionDataManager.ChristmasThemeFreeClaimed && LocalSessionDataManager.IsChristmasThemeFreePeriodOver()
		       && !LocalSessionDataManager.IsChristmasThemePurchased() && Experiments.ChristmasTheme != 0;
	}

	public enum ChristmasThemePopupType
	{
		NONE,
		FREE_CLAIM,
		BUY,
		FREE_CLAIM_EXPIRED,
		FREE_CLAIM_AND_BUY
	}
}
