/*
 * Builds and orders the home screen's game list on top of MpGameList, placing sections under
 * panelContainer and extra cards under yourMovePanelContainer. PanelMaker destroys every panel in
 * HomePanelMap and rebuilds the containers from the lists on UIController. PopulateMainList then
 * runs the CheckAndShow steps in a fixed order, and because each step appends its section as the
 * last sibling, that order is the on-screen order. Steps that find a game without a panel add it
 * to gamePanelsToCreate, and PopulateMainList hands those games to UIController afterwards. A
 * header prefab, chosen by whether level progression is on, is rebuilt in Awake and on every
 * PostShow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using commonInfra.Unity;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using ZallaVan;
using WellaLor;

public class MpGameListV2 : MpGameList
{
	/// <summary>
	/// Static handle to the most recently woken list, set in Awake before base.Awake runs.
	/// </summary>
	public static MpGameListV2 instance;
	GameObject soloPlayPanel;
	/// <summary>
	/// Holds whichever solo prefab was first requested; CheckAndShowSoloPlayPanel clears it to
	/// switch between the locked and unlocked variants.
	/// </summary>
	GameObject soloPlayPanelPrefab;
	
	[SerializeField] 
	AssetBundleReference<GameObject> soloPlayPanelPrefabAsset;
	[SerializeField] 
	AssetBundleReference<GameObject> soloPlayLockedPanelPrefabAsset;
	
	[SerializeField] 
	private MpGameListHeader mpGameListHeader;

	[SerializeField] 
	private AssetBundleReference<GameObject> plpOffHeader;
	[SerializeField] 
	private AssetBundleReference<GameObject> plpOnHeader;

	[Space]
	public GameObject carouselAndBroadcastSection;

	/// <summary>
	/// Builds the header before base.Awake so that a header component exists once the base class
	/// starts.
	/// </summary>
	protected override void Awake()
	{
		instance = this;
		RefreshHeaderForPlp();
		base.Awake();
	}

	/// <summary>
	/// Instantiates the on or off header under this transform, destroys the previous header if
	/// there is one, and rebinds mpGameListHeader to the new copy. Because PostShow calls it too,
	/// the header is replaced each time the screen is shown, and the friends button is set up again
	/// on the new copy.
	/// </summary>
	private void RefreshHeaderForPlp()
	{
		GameObject newHeader;
		if (LevelProgressionManager.IsFeatureOn)
		{
			newHeader = Instantiate(plpOnHeader.GetAsset(), transform);
		}
		else
		{
			newHeader = Instantiate(plpOffHeader.GetAsset(), transform);
		}

		if (mpGameListHeader != null)
			Destroy(mpGameListHeader.gameObject);

		mpGameListHeader = newHeader.GetComponent<MpGameListHeader>();
		mpGameListHeader.parent = this;
		CheckAndShowFriendsIconAndNotifDot();
	}

	/// <summary>
	/// Once the cache is filled, the locked argument is ignored; asking for the other variant only
	/// works after soloPlayPanelPrefab has been set to null.
	/// </summary>
	public GameObject SoloPlayPanelPrefab(bool locked)
	{
		if (soloPlayPanelPrefab == null)
		{
			soloPlayPanelPrefab = locked ? soloPlayLockedPanelPrefabAsset.GetAsset() : soloPlayPanelPrefabAsset.GetAsset();
		}

		return soloPlayPanelPrefab;
	}
	
	/// <summary>
	/// Shows the solo card when level progression is on or the solo requirements are met; otherwise
	/// an existing card is only detached from its parent, not destroyed, so it can be reused later.
	/// </summary>
	public void CheckAndShowSoloPlayPanel()
	{
		if (LevelProgressionManager.IsFeatureOn || SoloPlayManager.SoloPlayRequirements)
		{
			if (!yourMoveType.activeSelf)
			{
				EnableYourMoveSection();
			}

			var isLocked = !SoloPlayManager.IsSoloPlaySeriesEnabled;
			var soloFtue = LevelProgressionManager.ShowUnlockFtue == LevelFtue.SoloSeries;
			
			if (soloPlayPanel != null)
			{
				var panelScript = soloPlayPanel.GetComponent<SoloPlayYourMovePanel>();
				
				//Handling if solo panel on switch from locked to unlocked
				if (!isLocked && panelScript is SoloPlayYourMoveLockedPanel)
				{
					Destroy(soloPlayPanel);
					soloPlayPanelPrefab = null;
					soloPlayPanel = Instantiate(SoloPlayPanelPrefab(isLocked));
				}
				else
				{
					soloPlayPanel.SetActive(true);
				}
			}
			else
			{
				soloPlayPanel = Instantiate(SoloPlayPanelPrefab(isLocked));
			}

			// The card is first appended last and then moved to index 1 below when it has priority
			// or an unlock FTUE is running.
			soloPlayPanel.transform.SetParent(yourMovePanelContainer.transform, false);
			soloPlayPanel.transform.localScale = Constants.VECTOR3_ONE;
			soloPlayPanel.transform.SetAsLastSibling();

			var script = soloPlayPanel.GetComponent<SoloPlayYourMovePanel>();
			script.Init();
			
			if (soloFtue)
			{
				soloPlayPanel.transform.SetSiblingIndex(1);
				soloFtueActive = true;
				// Subscribes to a static event, so each FTUE pass adds another handler to it.
				SoloPlayYourMovePanel.PlayUnlockAnim += script.DoUnlockAnimation;
			}
			else if (ShowSoloPanelOnPriority() || soloFtueActive)
			{
				soloPlayPanel.transform.SetSiblingIndex(1);
			}
		}
		else if (soloPlayPanel != null)
		{
			soloPlayPanel.transform.SetParent(null);
		}
	}

	private bool soloFtueActive = false;
	
	/// <summary>
	/// True only while the solo series is enabled and either a solo series game is active or
	/// surfacing mode 1 applies on home views 2 to 4. For example, on the third view
	/// HomeScreenViewCount is 3, so the card is promoted; by the fifth view it is not.
	/// </summary>
	private bool 
		ShowSoloPanelOnPriority() 
	{
		if (SoloPlayManager.IsSoloPlaySeriesEnabled)
		{
			if (SoloPlayManager.IsSoloSeriesGameActive 
			    || (Runtime.SoloSeriesSurfacing == 1 && HomeScreenViewCount > 1 && HomeScreenViewCount < 5))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Static count of home screen views, incremented in Initialize, so it is shared across
	/// instances for the life of the process.
	/// </summary>
	public static int HomeScreenViewCount = 0;
	public GameObject CoinsCounterObj => mpGameListHeader.coinsCounterObj.gameObject;

	/// <summary>
	/// Static, so the quest card outlives any one list instance and is reused when present.
	/// </summary>
	public static GameObject yourMoveQuestPanel;
	GameObject yourMoveQuestPanelPrefab;

	/// <summary>
	/// Loads the prefab through WarsAssetLoader on first access and returns the cached copy
	/// afterwards.
	/// </summary>
	public GameObject YourMoveQuestPanelPrefab
	{
		get
		{
			if (yourMoveQuestPanelPrefab == null)
			{
				yourMoveQuestPanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(yourMoveQuestPanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "XpromoYourMovePanel", "home");
			}

			return yourMoveQuestPanelPrefab;
		}
	}

	/// <summary>
	/// Shows a card for the first install-game quest that is not started or started and whose game
	/// host is a key in PSGAMES. Quests with other hosts are skipped, and the card is hidden when
	/// no quest qualifies or the quest card cannot be shown.
	/// </summary>
	public void CheckAndShowYourMoveQuestPanel()
	{
		if (!XpromoYourMovePanel.CanShowYourMoveQuestPanel())
		{
			if (yourMoveQuestPanel != null)
			{
				yourMoveQuestPanel.SetActive(false);
			}

			return;
		}

		Quests.QuestCenterParsedQuestData installQuest = null;
		List<Quests.QuestCenterParsedQuestData> allQuests = Quests.GetAllQuestParsedData();
		foreach (Quests.QuestCenterParsedQuestData quest in allQuests)
		{
			int gameHost = QuestsWrapper.CurrQuestsDict[quest.Id].GameHost;
			if (!QuestsWrapper.PSGAMES.ContainsKey(gameHost))
			{
				continue;
			}

			if (quest.QcQuestType == Quests.QuestCenterQuestType.installGame
			    && (quest.Status == Quests.QuestCenterQuestStatus.QuestNotStarted
			        || quest.Status == Quests.QuestCenterQuestStatus.QuestStarted))
			{
				installQuest = quest;
				break;
			}
		}

		if (installQuest != null)
		{
			if (!yourMoveType.activeSelf)
			{
				EnableYourMoveSection();
			}

			if (yourMoveQuestPanel != null)
			{
				yourMoveQuestPanel.SetActive(true);
			}
			else
			{
				yourMoveQuestPanel = Instantiate(YourMoveQuestPanelPrefab);
			}

			yourMoveQuestPanel.transform.SetParent(yourMovePanelContainer.transform, false);
			yourMoveQuestPanel.transform.localScale = Constants.VECTOR3_ONE;
			yourMoveQuestPanel.transform.SetAsLastSibling();

			var script = yourMoveQuestPanel.GetComponent<XpromoYourMovePanel>();
			script.init(installQuest);
		}
		else
		{
			if (yourMoveQuestPanel != null)
			{
				yourMoveQuestPanel.SetActive(false);
			}
		}
	}

	public static System.Action<Vector2> OnMpGameListScroll;
	public static System.Action<Vector2> OnMpGameListScrollVelocity;
	/// <summary>
	/// A value above -0.1 means DoBeforeHide has stored a position at least once, because the field
	/// starts at -1.
	/// </summary>
	protected override void OnEnable()
	{
		scrollView.onValueChanged.AddListener (OnScroll);
		base.OnEnable();

		if (_bakVerticalNormalizedPos > -0.1f)
		{
			// Waits until the end of the frame and then sets the list to the top, after layout
			// from base.OnEnable has run.
			StartCoroutine(SetScrollToBakValue());
		}
	}
	
	/// <summary>
	/// Forwards the normalized position and the current scroll velocity to any static subscribers.
	/// </summary>
	public void OnScroll(Vector2 scrollVector)
	{
		OnMpGameListScroll?.Invoke(scrollVector);
		OnMpGameListScrollVelocity?.Invoke(scrollView.velocity);
	}
	
	/// <summary>
	/// Removes the listener that OnEnable added, so repeated enable cycles do not stack OnScroll
	/// calls, and ends solo FTUE ordering.
	/// </summary>
	void OnDisable()
	{
		scrollView.onValueChanged.RemoveListener (OnScroll);
		soloFtueActive = false;
	}

	private float _bakVerticalNormalizedPos = -1f;

	public override void DoBeforeHide()
	{
		// Stores the position, then sets the list to the top before the base hide logic runs.
		_bakVerticalNormalizedPos =  scrollView.verticalNormalizedPosition;
		scrollView.verticalNormalizedPosition = 1;
		
		base.DoBeforeHide();
	}

	private IEnumerator SetScrollToBakValue()
	{
		yield return new WaitForEndOfFrame();
		scrollView.verticalNormalizedPosition = 1;
	}

	/// <summary>
	/// Each call counts as one home view for ShowSoloPanelOnPriority. The parameters are not passed
	/// on to base.Initialize.
	/// </summary>
	public override BaseScreen Initialize(params object[] parameters)
	{
		UIController.instance.ToggleBottomPanel(true);
		HomeScreenViewCount++;
		return base.Initialize();
	}

	public override void PanelMaker()
	{
		Logger.Log(Logger.Type.MP, "Panel maker called from child class");
		// Each panel is detached before Destroy, so it leaves the layout at once even though Unity
		// destroys it later in the frame. Entries already destroyed compare equal to null and are
		// skipped.
		foreach (KeyValuePair<string, GameObject> pair in MpGameList.instance.HomePanelMap)
		{
			if (pair.Value == null)
				continue;
			pair.Value.transform.SetParent(null);
			Destroy(pair.Value);
		}

		if (UIController.grList.Count > 0)
		{
			MakeGameResultsPanel();
		}

		if (UIController.ymList.Count > 0)
		{
			MakeYourMovePanels();
		}

		// Comes before the their-move and completed sections so the best-match section keeps its
		// place between them.
		bestMatchType.SetActive(true); //needed because mpGameListPrefab is the default enabled
		bestMatchContainer.SetActive(true);

		if (UIController.tmList.Count > 0)
		{
			MakeTheirMovePanels();
		}

		if (UIController.cmpList.Count > 0)
		{
			MakeCompletedGamesPanel();
		}

		RepopulateMainList();
		UpdateTimeForPanels();
		UIController.instance.loadingIconScreen.SetActive(false);
		UIController.instance.CheckAndMoveResultPanelsToCompleted();
	}

	private void CheckAndShowCarouselAndBroadcastSection()
	{
		carouselAndBroadcastSection.transform.SetParent(panelContainer.transform, false);
		carouselAndBroadcastSection.SetActive(true);
		carouselAndBroadcastSection.transform.localScale = Constants.VECTOR3_ONE;
	}

	/// <summary>
	/// Clears gamePanelsToCreate, lets every section step collect games that still need panels, and
	/// then creates those panels.
	/// </summary>
	public override void PopulateMainList()
	{
		Logger.Log(Logger.Type.MP, "populate main list  Called from child class");
		gamePanelsToCreate.Clear();
		CheckAndShowCarouselAndBroadcastSection();
		CheckAndShowBroadcastCarouselPanel();
		CheckAndShowMysteryBoxClaimPanel();
		CheckAndShowGameResultsSection();
		CheckAndShowYourMoveSection();
		CheckAndShowMotdPanel();
		CheckAndShowSoloPlayPanel();
		CheckAndShowYourMoveQuestPanel();
		CheckAndShowBestMatchSection();
        CheckAndShowButtonPanelSection();
		CheckAndShowTheirMoveSection();
		CheckAndShowCompletedSection();
		CheckAndShowWordStrikeSection();

		// Iterating a copy keeps the loop valid even if the UIController updates change
		// gamePanelsToCreate.
		List<MultiPlayerGame> panelsToLoad = new List<MultiPlayerGame>(gamePanelsToCreate);
		foreach (MultiPlayerGame game in panelsToLoad)
		{
			if (game.GameOver == true)
			{
				UIController.instance.UpdateGameAsCompleted(game);
			}
			else
			{
				UIController.instance.UpdateMpGameList(game);
			}
		}

		gamePanelsToCreate.Clear();
		updateOnlineStatus();

		// The empty panel is placed last, after every section.
		emptyPanel.transform.SetParent(panelContainer.transform, false);
		emptyPanel.transform.SetAsLastSibling();
		emptyPanel.SetActive(true);
	}

	GameObject _wordStrikePanel;
	GameObject _wordStrikePanelPrefab;
	private GameObject WordStrikePanelPrefab
	{
		get
		{
			if (_wordStrikePanelPrefab == null)
			{
				_wordStrikePanelPrefab = (GameObject)WarsAssetLoader.LoadAsset(_wordStrikePanelPrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "WordStrikeYourMovePanel", "wordstrike");
			}

			return _wordStrikePanelPrefab;
		}
	}

	/// <summary>
	/// Shows the word strike card only when the live event is in EventsMap, its MiniGameId equals
	/// 1, fewer than two games are in the your-move list, and event surfacing allows it; otherwise
	/// the card is hidden.
	/// </summary>
	private void CheckAndShowWordStrikeSection()
	{
		int eventId = EventsDataManager.GetCurrentLiveEventId;
		if (EventsDataManager.EventsMap.ContainsKey(eventId)
		    && EventsDataManager.EventsMap[eventId].MiniGameId == 1
		    && UIController.GamesInYmList < 2
		    && EventsDataManager.CheckEventSurfacingInYmpAndGameBoard())
		{
			if (!yourMoveType.activeSelf)
			{
				EnableYourMoveSection();
			}

			if (_wordStrikePanel != null)
			{
				_wordStrikePanel.SetActive(true);
			}
			else
			{
				_wordStrikePanel = Instantiate(WordStrikePanelPrefab);
			}

			_wordStrikePanel.transform.SetParent(yourMovePanelContainer.transform, false);
			_wordStrikePanel.transform.localScale = Constants.VECTOR3_ONE;
			_wordStrikePanel.transform.SetAsLastSibling();

			var script = _wordStrikePanel.GetComponent<WSYourMovePanel>();
			script.Init(EventsDataManager.GetCurrentLiveEventId);
		}
		else
		{
			if (_wordStrikePanel != null)
			{
				_wordStrikePanel.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Moves the existing completed panels into the completed container, destroys those for blocked
	/// opponents or solo games, and queues games that have no panel. The container is hidden when
	/// no panel is placed.
	/// </summary>
	protected override void CheckAndShowCompletedSection()
	{
		if (completedGamesPanelContainer == null)
		{
			return;
		}

		showTypePanel = false;

		List<MultiPlayerGame> cList = new List<MultiPlayerGame>(UIController.cmpList);
		if (cList != null && cList.Count > 0)
		{
			int i = 0;
			completedGameType.transform.SetParent(panelContainer.transform, false);
			completedGameType.transform.SetAsLastSibling();
			completedGamesPanelContainer.transform.SetParent(panelContainer.transform);
			completedGamesPanelContainer.transform.localScale = Constants.VECTOR3_ONE;
			completedGamesPanelContainer.transform.SetAsLastSibling();
			completedGamesPanelContainer.SetActive(true);

			foreach (MultiPlayerGame g in cList)
			{
				GameObject go = null;
				MpGameList.instance.HomePanelMap.TryGetValue(g.GameId, out go);
				if (go != null)
				{
					CompletedGamePanelV2 panel = go.GetComponent<CompletedGamePanelV2>();

					if (panel == null)
					{
						// Panels without a CompletedGamePanelV2 component are handed to
						// FixPanelPosition and are not counted.
						FixPanelPosition(go);
						continue;
					}
					else if (Game.BlockedRefids.Contains(panel.oppRefId) || g.isSoloPlayGame())
					{
						Destroy(go);
						continue;
					}

					showTypePanel = true;
					
					// i counts only placed panels, so the divider is hidden only when i equals
					// cList.Count - 1. For example, with three games and one destroyed, i never
					// reaches 2, and both placed panels keep their dividers.
					if (i >= 0 && i == cList.Count - 1)
					{
						panel.CheckAndShowDivider(false);
					}
					else
					{
						panel.CheckAndShowDivider(true);
					}
					
					go.transform.SetParent(completedGamesPanelContainer.transform, false);
					go.SetActive(true);
					go.transform.SetAsLastSibling();
					i++;
				}
				else
				{
					//don't add memes
					if (!Game.BlockedRefids.Contains(g.GetOpponentRefId()))
					{
						gamePanelsToCreate.Add(g); //create new panel
					}
				}
			}

			if (showTypePanel)
			{
				completedGameType.SetActive(true);
				// The count includes every game in cList, including ones skipped or destroyed
				// above.
				completedGameType.GetComponentInChildren<TMPro.TMP_Text>().text = "ALL COMPLETED: " + cList.Count;
			}
		}

		if (!showTypePanel)
		{
			completedGamesPanelContainer.SetActive(false);
		}
	}

	/// <summary>
	/// Works like the completed section: panels whose game already has Results set, or that lack
	/// CompletedGamePanelV2, go to FixPanelPosition; panels for blocked opponents are destroyed.
	/// </summary>
	protected override void CheckAndShowGameResultsSection()
	{
		if (resultsPanelContainer == null)
		{
			return;
		}

		showTypePanel = false;

		List<MultiPlayerGame> grList = new List<MultiPlayerGame>(UIController.grList);
		if (grList != null && grList.Count > 0)
		{
			int i = 0;
			gameResultType.transform.SetParent(panelContainer.transform, false);
			gameResultType.transform.SetAsLastSibling();
			resultsPanelContainer.transform.SetParent(panelContainer.transform);
			resultsPanelContainer.transform.localScale = Constants.VECTOR3_ONE;
			resultsPanelContainer.transform.SetAsLastSibling();
			resultsPanelContainer.SetActive(true);

			foreach (MultiPlayerGame g in grList)
			{
				GameObject go = null;
				MpGameList.instance.HomePanelMap.TryGetValue(g.GameId, out go);
				if (go == null)
				{
					//don't add memes
					if (!Game.BlockedRefids.Contains(g.GetOpponentRefId()))
					{
						gamePanelsToCreate.Add(g); //create new panel
					}

					continue;
				}

				CompletedGamePanelV2 panel = go.GetComponent<CompletedGamePanelV2>();
				if (panel == null || panel.selfGame.Results)
				{
					FixPanelPosition(go);
					continue;
				}
				else if (Game.BlockedRefids.Contains(panel.oppRefId))
				{
					Destroy(go);
					continue;
				}

				showTypePanel = true;
				
				if (i >= 0 && i == grList.Count - 1)
				{
					panel.CheckAndShowDivider(false);
				}
				else
				{
					panel.CheckAndShowDivider(true);
				}
				
				go.transform.SetParent(resultsPanelContainer.transform, false);
				go.transform.SetAsLastSibling();
				go.SetActive(true);
				i++;
			}

			if (showTypePanel)
			{
				gameResultType.SetActive(true);
			}
		}

		if (!showTypePanel)
		{
			resultsPanelContainer.SetActive(false);
		}
	}

	/// <summary>
	/// Keeps only the last five results by removing from the front. With eight results,
	/// RemoveRange(0, 3) leaves the entries that were at indices 3 to 7. It then creates one
	/// completed panel per game and registers it in HomePanelMap, replacing any older entry.
	/// </summary>
	public override void MakeGameResultsPanel()
	{
		if (UIController.grList.Count > 5)
		{
			int startIndex = UIController.grList.Count - 5;
			UIController.grList.RemoveRange(0, startIndex);
		}

		resultsPanelContainer = Instantiate(mpGameContainerPrefab, panelContainer.transform);
		resultsPanelContainer.transform.localScale = Constants.VECTOR3_ONE;
		resultsPanelContainer.transform.SetAsLastSibling();

		foreach (MultiPlayerGame game in UIController.grList)
		{
			GameObject gamePanel = Instantiate(CompletedGamePrefab, resultsPanelContainer.transform);
			if (MpGameList.instance.HomePanelMap.ContainsKey(game.GameId))
			{
				MpGameList.instance.HomePanelMap[game.GameId] = gamePanel;
			}
			else
			{
				MpGameList.instance.HomePanelMap.Add(game.GameId, gamePanel);
			}

			GamePanel _gp = gamePanel.GetComponent<GamePanel>();
			_gp.selfGame = game;
			CompletedGamePanelV2 script = gamePanel.GetComponent<CompletedGamePanelV2>();
			script.selfGame = game;
			// The rematch callback is set before init, so it is already in place when init runs.
			script.rematchCallback = new BasicMovePanel.delegateFunction(Rematch);
			script.init(game, new BasicMovePanel.delegateFunction(ContinueGame));
		}
	}

	/// <summary>
	/// Caps results plus completed games at ten, trimming only cmpList from the front before
	/// sorting. With 5 results and 8 completed games, 13 - 10 = 3 entries are removed, leaving 5.
	/// The remaining games are then sorted with CompareToDecreasing.
	/// </summary>
	public override void MakeCompletedGamesPanel()
	{
		if (UIController.grList.Count + UIController.cmpList.Count > 10)
		{
			int startIndex = UIController.grList.Count + UIController.cmpList.Count - 10;
			UIController.cmpList.RemoveRange(0, startIndex);
		}

		UIController.cmpList.Sort(MultiPlayerGame.CompareToDecreasing);

		completedGamesPanelContainer = Instantiate(mpGameContainerPrefab, panelContainer.transform);
		completedGamesPanelContainer.transform.localScale = Constants.VECTOR3_ONE;
		completedGamesPanelContainer.transform.SetAsLastSibling();

		foreach (MultiPlayerGame game in UIController.cmpList)
		{
			GameObject gamePanel = Instantiate(CompletedGamePrefab, completedGamesPanelContainer.transform);
			if (MpGameList.instance.HomePanelMap.ContainsKey(game.GameId))
			{
				MpGameList.instance.HomePanelMap[game.GameId] = gamePanel;
			}
			else
			{
				MpGameList.instance.HomePanelMap.Add(game.GameId, gamePanel);
			}

			GamePanel _gp = gamePanel.GetComponent<GamePanel>();
			_gp.selfGame = game;
			CompletedGamePanelV2 script = gamePanel.GetComponent<CompletedGamePanelV2>();
			script.selfGame = game;
			script.rematchCallback = new BasicMovePanel.delegateFunction(Rematch);
			script.init(game, new BasicMovePanel.delegateFunction(ContinueGame));
		}
	}

	public void ShowSettingsPanel()
	{
		UIController.instance.OpenSettingsPanel();
	}
	
	public void ShowProfileScreen()
	{
		UIController.instance.ProfileButtonClicked(false, "home");

		// Track click on profile button
		Track.TrackCounter("main", "footer", "game", "profile");
	}

	void CheckAndShowBroadcastCarouselPanel()
	{
		BroadcastController.instance.ShowBroadcastCarousel(panelContainer.transform, broadcastCarousel);
	}

	public void ShowLevelProgressionScreen()
	{
		// Integer percentage, truncated. For example, progress 45 toward a target of 60 gives 45 *
		// 100 / 60 = 75.
		int percent_progress =
			(int) (LevelProgressionManager.CurrentLevelProgress * 100f / LevelProgressionManager.NextLevelTarget);
		Track.TrackCounter("main", "footer", "game",
			"progress_map", LevelProgressionManager.CurrentLevel.ToString(), percent_progress.ToString());

		PSScreenManager.ShowScreen<LevelProgressionScreen>();
	}

	public void RefreshCcpaJewelNotif()
	{
		mpGameListHeader.ccpaJewelNotif.SetActive(CCPAv3.ShowJewelNotifForHelpCenter);
	}
	
	/// <summary>
	/// The coins counter is initialized on the current header before RefreshHeaderForPlp replaces
	/// it with a new header instance.
	/// </summary>
	public override void PostShow()
	{
		mpGameListHeader.coinsCounterObj.GetComponent<CoinsCounterObj>().Init();
		
		base.PostShow();
		RefreshHeaderForPlp();
		RefreshCcpaJewelNotif();
	}

	/// <summary>
	/// Hides the friends button when Experiments.Subscriptions is 0. Otherwise it shows the button,
	/// replaces its click listeners so repeated calls leave one handler, and turns child 1 on only
	/// when the friends tab dot flag is set.
	/// </summary>
	public void CheckAndShowFriendsIconAndNotifDot()
	{
		mpGameListHeader.friendsButton.SetActive(false);

		if (Experiments.Subscriptions == 0)
		{
			return;
		}

		mpGameListHeader.friendsButton.SetActive(true);
		mpGameListHeader.friendsButton.GetComponent<Button>().onClick.RemoveAllListeners();
		mpGameListHeader.friendsButton.GetComponent<Button>().onClick.AddListener(UIController.instance.FriendsButtonClicked);
		mpGameListHeader.friendsButton.transform.GetChild(1).gameObject.SetActive(false);

		if (BottomButtonPanel.showFriendsTabNotifDot)
		{
			mpGameListHeader.friendsButton.transform.GetChild(1).gameObject.SetActive(true);
		}
	}
}
