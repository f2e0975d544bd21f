/*
 * Runs a welcome-back popup that offers a returning player a set of games and starts the ones they
 * pick. On Initialize it shows the horizontal layout. It fills the classic-game panel with an
 * opponent: the first active friend whose profile loads, or else a random bot. It shows either the
 * solo-series panel or the smart-bot panel, depending on whether solo series is locked. It then
 * stores the current time as the last launch, which CheckForReturningPlayer later measures against
 * to decide whether the popup is due. On Play with internet, either the panel toggles pick the
 * games (CheckAndStartRUXGames) or the entries gathered from toggle events into dataList are
 * started one by one.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Library;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WellaLor;
using WELREREN;

public class ReturningPlayer : PopupScreen
{
	/// <summary>
	/// Set in Awake; CheckForReturningPlayer reads it so it reports nothing while this popup is
	/// already active.
	/// </summary>
	public static ReturningPlayer instance;
	/// <summary>
	/// Number of prefab panels MakePanels builds; it indexes dataList up to this count, so dataList
	/// must hold at least this many entries first.
	/// </summary>
	const int NO_OF_RETURN_PLAYER_PANELS = 3;

	#region Inspector Variables

	[Space] [Header("FOR ANIMATION")] [SerializeField]
	private GameObject panel;
	[SerializeField] private Image blackOverlay;

	[Space] [Header("PUBLIC GAMEOBJECT REFERENCES")] [SerializeField]
	private Transform panelContainer;
	[SerializeField] private Button playButton;
	[SerializeField] private WELRERENText playButtonText;
	[SerializeField] private GameObject closeButton;

	[Space] [Header("PREFAB REFRENCE")] [SerializeField]
	private GameObject returningPlayerPanelPrefab;
	[SerializeField] private GameObject horizontalPanelsContainer;
	[SerializeField] private GameObject verticalPanelsContainer;

	[Space] [Header("HORIZONTAL PANEL REFERENCES")] [SerializeField]
	private WelcomeBackHorizontalPanel classicGamePanel;
	[SerializeField] private WelcomeBackSoloSeriesPanel soloSeriesPanel;
	[SerializeField] private GameObject smartBotPanel;

	[Space] [Header("SMART BOT TOGGLE")] [SerializeField]
	private Toggle smartBotToggle;

	#endregion

	#region RUX Variables

	/// <summary>
	/// Opponent picked in SetupPanelsForRUXFlows and reused when the classic game starts, so the
	/// game is against the player the panel showed.
	/// </summary>
	private ProfileData opponentProfileDataRUXGame;

	#endregion

	#region Private Properties

	/// <summary>
	/// Selected game entries, each a ProfileData or a BroadcastGameInfo; StartGames chooses what to
	/// do by each entry's runtime type.
	/// </summary>
	private List<object> dataList = new List<object>();
	/// <summary>
	/// Toggles currently on, kept free of duplicates by RegisterToggle; their order sets the order
	/// of dataList.
	/// </summary>
	private List<Toggle> activeToggles = new List<Toggle>();
	private bool startGames = false;
	bool ruxFlowsEnabled = true;

	#endregion

	#region Unity Methods

	void Awake()
	{
		instance = this;
		// Static event subscription, removed in OnDestroy so a destroyed popup is not called back.
		TogglePanel.onToggleButtonClicked += RefreshReturnPlayerList;
	}

	public override BaseScreen Initialize(params object[] parameters)
	{
		// Panels are set up and the view tracked before base initialization, and the launch time
		// is reset at the same moment the popup appears.
		PostShow();
		SetLastLaunchTime();
		return base.Initialize(parameters);
	}

	#endregion

	#region Panel Behaviour

	public override void IntroAnimation()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
	}

	#endregion

	#region Private Methods

	private void PostShow()
	{
		verticalPanelsContainer.SetActive(false);
		horizontalPanelsContainer.SetActive(true);
		SetupPanelsForRUXFlows();

		// With the gate at 1 the close button is hidden and HardwareBackButtonPressed also ignores
		// back, so the player has to use the play or not-now actions.
		if (Runtime.RUXWelcomeBackGate == 1)
		{
			closeButton.SetActive(false);
		}
		else
		{
			closeButton.SetActive(true);
		}

		Track.TrackCounter("dialog", "", "", "welcome_back", "view", "", "", "", "");
	}

	private void SetupPanelsForRUXFlows()
	{
		ProfileData profileData = GetProfileDataForPlayerSurfacingRUX();
		opponentProfileDataRUXGame = profileData;
		classicGamePanel.Init(profileData);
		// When solo series is locked the smart-bot panel takes its slot; CheckAndStartRUXGames
		// tests the same property to know which toggle to read.
		if (IsSoloSeriesLocked)
		{
			soloSeriesPanel.gameObject.SetActive(false);
			smartBotPanel.SetActive(true);
		}
		else
		{
			smartBotPanel.SetActive(false);
			soloSeriesPanel.gameObject.SetActive(true);
			soloSeriesPanel.Init();
		}
	}

	/// <summary>
	/// True only when level progression is on and the solo-series reward is not unlocked; with the
	/// feature off, solo series counts as unlocked.
	/// </summary>
	private static bool IsSoloSeriesLocked => LevelProgressionManager.IsFeatureOn && !LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockSoloSeries);

	private ProfileData GetProfileDataForPlayerSurfacingRUX()
	{
		ProfileData profileData = null;
		// Takes the first of up to ten active friends whose profile loads; if the list is empty or
		// none loads, a random bot's profile is tried. CreateMpGame returns early if the result is
		// still null.
		List<string> friendsList = FriendsDataManager.GetActiveFriendsList(10);
		if (friendsList.Count > 0)
		{
			foreach (string friendRefId in friendsList)
			{
				ProfileData _profileData = ProfileManager.GetProfileData(friendRefId,false);
				if (_profileData != null)
				{
					profileData = _profileData;
					break;
				}
			}
		}

		if (profileData == null)
		{
			string botRefId = UIController.instance.GetRandomBotInfo()["refid"];
			profileData = ProfileManager.GetProfileData(botRefId, false);
		}

		return profileData;
	}

	void FillDataList()
	{
		FillRandomMpGames();
	}

	private void MakePanels()
	{
		// Each panel takes the entry at its own index and is appended as the last child, so panels
		// appear in dataList order.
		var dataCloneList = new List<object>(dataList);
		for (int i = 0; i < NO_OF_RETURN_PLAYER_PANELS; i++)
		{
			var obj = Instantiate(returningPlayerPanelPrefab, panelContainer);
			obj.transform.SetAsLastSibling();
			obj.GetComponent<WelcomeBackPanel>().Init(dataCloneList[i]);
			obj.SetActive(true);
		}
	}

	void FillRandomMpGames()
	{
		// Adds up to three distinct random server players whose profile loads and who are not
		// blocked from surfacing. Example: with 5 server players of whom 2 fail, all 5 indices may
		// be drawn before three are added.
		int index = 0, random;
		HashSet<int> randomSet = new HashSet<int>();
		int noOfBots = 3;

		var randomList = new List<JSONObject>(UIController.instance.randomPlayersFromServer.list);
		int length = randomList.Count;

		while (index < length && noOfBots > 0 && randomSet.Count < length)
		{
			random = PSUtil.getRandomIntInRange(0, length);
			// Redraws until an untried index comes up; the outer condition randomSet.Count <
			// length ensures one is left.
			while (randomSet.Contains(random))
			{
				random = PSUtil.getRandomIntInRange(0, length);
			}

			randomSet.Add(random);

			var refId = randomList[random].GetField("r").str;
			ProfileData data = ProfileManager.GetProfileData(refId, false);
			if (data == null || Game.BlockUserSurfacing(refId))
			{
			}
			else
			{
				dataList.Add(data);
				index++;
				noOfBots--;
			}
		}

		// Any shortfall is filled from bot indices counted up from 0, skipping bots without a
		// profile or blocked from surfacing, until three are added or the index bound is reached.
		if (noOfBots > 0)
		{
			int botIndex = 0;
			randomSet.Clear();
			while (noOfBots > 0 && botIndex < 56)
			{
				Dictionary<string, string> botInfo = Constants.GET_BOT_INFO(botIndex);
				if (!randomSet.Contains(botIndex))
				{
					string refId = botInfo["refid"];
					ProfileData data = ProfileManager.GetProfileData(refId, false);
					if (data == null || Game.BlockUserSurfacing(refId))
					{
						botIndex++;
						continue;
					}

					dataList.Add(data);
					index++;
					noOfBots--;
				}

				botIndex++;
			}
		}
	}

	void FillRandomBroadcastGames()
	{
		List<BroadcastGameInfo> list = BroadcastDataManager.GenerateBroadcastGamesList(false);
		// Drops the first broadcast entry, picks a random one from the rest, and adds it only when
		// that player's profile loads.
		list = list.GetRange(1, list.Count - 1);
		int random = PSUtil.getRandomIntInRange(1, list.Count - 1);
		ProfileData friendData = ProfileManager.GetProfileData(list[random].PlayerId, false);

		if (friendData != null)
		{
			dataList.Add(list[random]);
		}
	}

	public void NotNowButtonClicked()
	{
		Track.TrackDialog("welcome_back", "not_now", "", "", "", "");
		SoundController.data.playTap();
		CheckHide();
	}

	public override void OutroAnimation(Action outroCallback)
	{
		// OnKill runs when the tween ends, including after completion, so user input is turned
		// back on in either case.
		AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay)
			.OnComplete(outroCallback.Invoke)
			.OnKill(() => { Util.EnableUserInputs(true); });
	}

	private void OnDisable()
	{
		// Disabling destroys the popup, so each showing uses a fresh instance and OnDestroy
		// unsubscribes the toggle event.
		Destroy(gameObject);
	}

	void RefreshReturnPlayerList(Toggle toggle)
	{
		if (toggle.isOn)
			RegisterToggle(toggle);
		else
			UnRegisterToggle(toggle);
		// dataList is rebuilt in activeToggles order from the DataObject of the panel that holds
		// each toggle, then the play button follows whether anything is selected.
		dataList.Clear();
		int length = activeToggles.Count;
		for (int i = 0; i < length; i++)
		{
			object d = activeToggles[i].GetComponent<WelcomeBackPanel>().DataObject;
			dataList.Add(d);
		}

		SetPlayButtonState();
	}
	
	void StartGames()
	{

		// Only the first entry opens the game start screen; the rest are created in the
		// background. Example: three profiles give three games, with the screen shown for the
		// first.
		int length = dataList.Count;
		Track.TrackCounter("dialog","","","welcome_back","play_selected",length.ToString(),"","","");
		bool showGameStartScreen = false;
		
		for (int i = 0; i < length; i++)
		{
			if (i == 0)
				showGameStartScreen = true;
			else
				showGameStartScreen = false;
			if (dataList[i] is ProfileData)
				CreateMpGame((ProfileData)dataList[i],showGameStartScreen);
			else if (dataList[i] is BroadcastGameInfo)
				BroadcastController.instance.JoinBroadcast((BroadcastGameInfo)dataList[i],showGameStartScreen, "welcome_back");
		}
	}

	void CreateMpGame(ProfileData profileData, bool showGameStartScreen = false)
	{
		if (profileData == null)
		{
			return;
		}
		// Creates a classic-grid game against the given profile and stores its start tracking
		// under welcome_back.
		MultiPlayerGame mMultiPlayerGame = new MultiPlayerGame();
		mMultiPlayerGame.CreateNewGame(profileData.RefId, profileData.FbId, profileData.Name,GRIDTYPE.CLASSIC,false,0);
		mMultiPlayerGame.StoreGameStartTracking("", "welcome_back","multi_bot", profileData.RefId);
		// The shown game becomes the current game before its start screen opens; a background game
		// is only synced to the server.
		if (showGameStartScreen)
		{
			Debug.LogError("Will show game start screen for " + mMultiPlayerGame.GameId);
			GameController.currentGame = mMultiPlayerGame;
			UIController.instance.ShowGameStartScreen(mMultiPlayerGame);
		}
		else
		{
			Debug.LogError("Will not show game start screen for " + mMultiPlayerGame.GameId);
			mMultiPlayerGame.syncToServer(false);
		}
	}

	void SetPlayButtonState()
	{
		if (dataList.Count == 0)
			playButton.enabled = false;
		else
			playButton.enabled = true;
	}

	public void PlayNowButtonClicked()
	{
		{
			SoundController.data.playTap();
			// Without internet a notice appears and the popup stays open; with internet CheckHide
			// runs after the games start.
			if (UIController.instance.CheckForInternet())
			{
				if (ruxFlowsEnabled)
				{
					CheckAndStartRUXGames();
				}
				else
				{
					startGames = true;
					if (startGames)
					{
						StartGames();	
					}
					
				}
				CheckHide();
			}
			else
			{
				UIController.instance.ShowInPlayNotif("", "noInternet");
			}
		}
	}

	/// <summary>
	/// Solo series, or the smart bot when solo series is locked, comes first. If its toggle is on,
	/// a ticked classic game is also created in the background before that game launches. The
	/// classic game gets the start screen only when it is the sole choice. The tracked label is
	/// solo_series, smart_bot, both, classic_game, or empty.
	/// </summary>
	private void CheckAndStartRUXGames()
	{
		string trackO = string.Empty;

		if (!IsSoloSeriesLocked && soloSeriesPanel.Toggle.isOn)
		{
			trackO = "solo_series";
			if (classicGamePanel.Toggle.isOn)
			{
				CreateMpGame(opponentProfileDataRUXGame);
				trackO = "both";
			}
			SoloPlayManager.PanelClick(false);
		}
		else if (IsSoloSeriesLocked&& smartBotToggle.isOn)
		{
			trackO = "smart_bot";
			if (classicGamePanel.Toggle.isOn)
			{
				CreateMpGame(opponentProfileDataRUXGame);
				trackO = "both";
			}
			SmartBotPanelClicked();
		}
		else if (classicGamePanel.Toggle.isOn)
		{
			trackO = "classic_game";
			CreateMpGame(opponentProfileDataRUXGame, true);
		}
		
		Track.TrackCounter("dialog","","","welcome_back","play_selected",trackO,"","","");
		
	}

	#endregion

	private void OnDestroy()
	{
		TogglePanel.onToggleButtonClicked -= RefreshReturnPlayerList;
	}

	public void UpdatePlayButtonText()
	{
		if (!ruxFlowsEnabled)
		{
			return;
		}
		// The label depends on the classic and solo-series toggles only.
		if (this.classicGamePanel.Toggle.isOn || this.soloSeriesPanel.Toggle.isOn)
		{
			this.playButtonText.text = "Play Selected";
		}
		else
		{
			this.playButtonText.text = "Continue";
		}
	}

	public void RegisterToggle(Toggle toggle)
	{
		if (!activeToggles.Contains(toggle))
		{
			activeToggles.Add(toggle);
		}
	}

	public void UnRegisterToggle(Toggle toggle)
	{
		if (activeToggles.Contains(toggle))
		{
			activeToggles.Remove(toggle);
		}
	}

	public void CloseReturningPlayerPopup()
	{
		CheckHide();
	}

	public static bool CheckForReturningPlayer()
	{
		// False while a popup instance is active; otherwise true once the current timestamp
		// exceeds the stored last launch by more than WAIT_PERIOD, in PSUtil.GetCurrentTimestamp's
		// units.
		const long WAIT_PERIOD = 259200L;

		long currTS = PSUtil.GetCurrentTimestamp();

		if (instance != null && instance.gameObject != null && instance.gameObject.activeSelf)
		{
			return false;
		}

		if (currTS - Game.LastLaunchTime > WAIT_PERIOD)
		{
			return true;
		}

		return false;
	}

	public override void DoBeforeHide()
	{
		Track.TrackCounter("dialog", "", "", "welcome_back", "close", "", "", "", "");
	}

	public static void SetLastLaunchTime()
	{
		Game.LastLaunchTime = PSUtil.GetCurrentTimestamp();
	}

	void SendTracking(string track_p = "", string track_o = "", string track_s = "")
	{
		Track.TrackCounter("game", track_p, "start", track_o, "welcome_back", "", track_s, "", "");
	}

	public override void HardwareBackButtonPressed()
	{
		// Back is ignored under the same gate that hides the close button.
		if (Runtime.RUXWelcomeBackGate == 1)
		{
			return;
		}
		base.HardwareBackButtonPressed();
	}

	public void SmartBotPanelClicked()
	{
		SoundController.data.playTap();
		UIController.instance.CreateNewBotGame("", "", false, false, "solo", "", 0);
	}
}
