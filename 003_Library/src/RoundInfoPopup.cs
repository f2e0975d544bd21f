/*
 * Shows a brief popup that pauses the game while up, either for the current solo round or for
 * whose turn it is in the D0FTUE flow. Initialize reads the type from parameters[0]. The round
 * variant fades itself out after SHOW_TIME seconds. The turn variant needs parameters[1] as a
 * filter and, for a bot, parameters[2] as its ref id. DoBeforeHide unpauses and raises the static
 * DoOnClose.
 */
using DG.Tweening;
using DG.Tweening;
using WellaLor;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class RoundInfoPopup : PopupScreen
{
	 public enum PopupType
	 {
		 ROUND_INFO_POPUP,
		 D0FTUE_TURN_POPUP
	 };
	 
	[SerializeField] private CanvasGroup panel;

	[SerializeField] private GameObject roundNoTextPanel;
	[SerializeField] private WELRERENText currRound;
	[SerializeField] private WELRERENText totalRounds;
	[SerializeField] private GameObject d0FtueTextPanel;
	[SerializeField] private WELRERENText popupText;
	
	public static System.Action DoOnClose;
	const float SHOW_TIME = 1.5f;
	/// <summary>
	/// The {} becomes a first name plus 'S, or YOUR. Example: if getFirstName returns Max, the text
	/// reads MAX'S, then TURN on the next line.
	/// </summary>
	const string DESCRIPTION = "{}\nTURN";
	const string BOT_FLAG = "bot";
	const string YOUR = "YOUR";
	const string PUNCTUATION = "'S";
	static void RaiseDoOnClose()
	{
		if(DoOnClose != null)
		{
			DoOnClose();
		}
	}
	void Awake()
	{
		// Paused on creation; DoBeforeHide undoes it.
		if(GameController.data != null)
			GameController.data.paused = true;
	}
	public override BaseScreen Initialize(params object[] parameters)
	{
		PopupType popupType = (PopupType) parameters[0];
		if(popupType == PopupType.ROUND_INFO_POPUP)
		{
			SetRoundInfoPopup();
			// Invoke finds ClosePopup by name, so renaming that method stops the auto-close.
			Invoke("ClosePopup", SHOW_TIME);
		}
		else if(popupType == PopupType.D0FTUE_TURN_POPUP)
		{
			SetPopupForD0Ftue(parameters);
		}
		return base.Initialize(parameters);
	}
	private void SetRoundInfoPopup()
	{
		currRound.text = SoloPlayManager.ManagerData.RoundNo.ToString();
		totalRounds.text = 5.ToString();
		roundNoTextPanel.SetActive(true);
		d0FtueTextPanel.SetActive(false);
	}

	private void SetPopupForD0Ftue(params object[] parameters)
	{
		string filterType = (string)parameters[1];
		if (filterType == BOT_FLAG)
		{
			string refId = (string) parameters[2];
			ProfileData botProfileData = ProfileManager.GetProfileData(refId);
			// If the bot profile does not load, popupText keeps whatever text it already had.
			if (botProfileData != null)
			{
				string name = Util.getFirstName(botProfileData.Name).ToUpper();
				name += PUNCTUATION;
				popupText.text = DESCRIPTION.Replace("{}", name);
			}
		}
		else
		{
			popupText.text = DESCRIPTION.Replace("{}", YOUR);
		}
		roundNoTextPanel.SetActive(false);
		d0FtueTextPanel.SetActive(true);
	}

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateAlpha(null, panel, null, 1.0f, 0.25f);
	}

	public void ClosePopup()
	{
		AnimationManager.Style.AnimateAlpha(null, panel, null, 0.0f, 0.25f).OnComplete(() => 
		{
			CheckHide();
		});
	}

	public override void DoBeforeHide()
	{
		if(GameController.data != null)
			GameController.data.paused = false;
		RaiseDoOnClose();
	}

	/// <summary>
	/// Back does nothing; the popup closes only through ClosePopup or its own timer.
	/// </summary>
	public override void HardwareBackButtonPressed()
	{}
}
