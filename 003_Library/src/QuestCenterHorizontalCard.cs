/*
 * Draws one horizontal quest-center card from CardData and handles the taps on its buttons.
 * Refresh sets the header and picks an icon by quest type: a friend's picture or a downloaded game
 * icon for install-style quests, and a mapped or atlas sprite for other types. It then calls
 * RefreshProgress, RefreshRewards, RefreshInteractable and CheckAndShowHeaderText in that order.
 * The click handlers open games, stores or the create screen. CollectButtonPressed claims a
 * finished reward, grants cash and redraws the card once the coin burst ends. Game icons load in a
 * coroutine and are cached through QuestCenterScreen, so later cards reuse the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELREREN;
using static Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestCenterHorizontalCard : QuestCenterCard
{
	/// <summary>
	/// Starts false and is set true at the end of each Refresh, so the install-game view tracking
	/// in Refresh fires only on this card's first Refresh unless something outside resets it.
	/// </summary>
	public bool sameQuestSession = false;

	/// <summary>
	/// Quest types whose progress RefreshProgress shows as a slider with a "cur/req" label while
	/// the quest is not started or started.
	/// </summary>
	private readonly QuestCenterQuestType[] _barTypes = new QuestCenterQuestType[8]
	{
		QuestCenterQuestType.playMoves,
		QuestCenterQuestType.startChats,
		QuestCenterQuestType.startGames,
		QuestCenterQuestType.useRadar,
		QuestCenterQuestType.useSwap,
		QuestCenterQuestType.playMotd,
		QuestCenterQuestType.playConsecutiveDays,
		QuestCenterQuestType.installAndCompletePuzzles
	};

	/// <summary>
	/// Quest types for which RefreshProgress turns on progressText while the quest is not started
	/// or started. A type in neither array gets no bar and no text.
	/// </summary>
	private readonly QuestCenterQuestType[] _textTypes = new QuestCenterQuestType[2]
	{
		QuestCenterQuestType.InviteMessage,
		QuestCenterQuestType.installGame
	};
	/// <summary>
	/// Each read runs a Linq Contains against the current CardData type, so the result follows any
	/// later change to CardData.
	/// </summary>
	public bool IsProgressBarType => _barTypes.Contains(CardData.QcQuestType);
	public bool IsProgressTextType => _textTypes.Contains(CardData.QcQuestType);
	public QuestCenterQuestType QuestType => CardData.QcQuestType;


	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	[Space]
	[SerializeField]
	WELRERENImage panelBackground;
	[SerializeField]
	TMP_Text headerText;
	[SerializeField]
	GameObject completedNotifDot;

	[SerializeField]
	Image questIcon;
	[SerializeField]
	GameObject questCompletedBg;
	[SerializeField]
	GameObject questInProgressBg;
	[SerializeField]
	GameObject progressBar;
	[SerializeField]
	GameObject progressBarText;
	[SerializeField]
	TMP_Text progressText;
	[SerializeField]
	GameObject progressCollectButton;
	[SerializeField]
	GameObject timerContainer;
	[SerializeField]
	TMP_Text timerText;
	[SerializeField]
	TMP_Text rewardQty;
	/// <summary>
	/// Searched in list order by Refresh, and the first entry with a matching questType wins. Types
	/// with no entry fall back to a main-atlas sprite named by Quests.QcTypeIconMap.
	/// </summary>
	[SerializeField]
	List<QuestIconMap> questIcons;
	[SerializeField] GameObject profileImageObj;
	[SerializeField] Image playerImage;
	[SerializeField] TMP_Text nameLetter;
	[SerializeField] TMP_Text socialQuestText;
	[SerializeField] Image socialQuestGameIcon;
	/// <summary>
	/// These two gradients are recoloured together with questInProgressBg in RefreshProgress, but
	/// only for social install-style quests.
	/// </summary>
	[SerializeField] WELRERENGradient socialQuestIconBg;
	[SerializeField] WELRERENGradient socailQuestGameIconBg;
	[SerializeField]
	public GameObject bottomLineObj;

	/// <summary>
	/// A completed social quest shows the text from GetSocialHeaderText, and every other case shows
	/// CardData.Desc.
	/// </summary>
	private string HeaderTextVal
	{
		get
		{
			if(CardData.IsSocialQuest && CardData.Status == QuestCenterQuestStatus.QuestCompleted)
			{
				return GetSocialHeaderText();
			}

			return CardData.Desc;
		}
	}

	/// <summary>
	/// Gives "You played " followed by the game name from QuestCenterScreen.
	/// </summary>
	private string GetSocialHeaderText()
	{
		ProfileData socialOpp = Quests.GetTopFriendForSocialQuest();
		StringBuilder sb = new StringBuilder();
		sb.Append("You played ");
		sb.Append(QuestCenterScreen.GetGameNameFromQCData());

		return sb.ToString();
	}
	public override void Refresh()
	{
		headerText.text = HeaderTextVal;
		
		bool isQuestIconFound = false;
		// An install-game quest requests an ad signature on every Refresh, while its view tracking
		// below is limited by sameQuestSession.
		if (CardData.QcQuestType == QuestCenterQuestType.installGame)
		{
			socialQuestText.text = QuestCenterScreen.GetSocialQuestText();
			CheckAndSetIcon();
			
			PSPNSkAdNetwork.FetchAdSignatureDelayed(Quests.GetGameIdFromPSPNQuestId(CardData.Id), PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);
			
			if (!sameQuestSession)
			{
				Quests.HitAdjustTracking(1, CardData.Id);
				Track.TrackCounter("xpromo", CardData.Id, "", "quest_center", "view", QuestCenterScreen.TrackF);
			}
		}
		else if (CardData.QcQuestType == QuestCenterQuestType.installAndCompletePuzzles)
		{
			socialQuestText.text = CardData.Desc;
			CheckAndSetIcon();
		}
		else
		{
			// Walks the serialized map first; the atlas lookup is used only when no entry matches.
			foreach (QuestIconMap questIcon in this.questIcons)
			{
				if (questIcon.questType == CardData.QcQuestType)
				{
					isQuestIconFound = true;
					this.questIcon.sprite = questIcon.questIconSprite;
					break;
				}
			}

			if (!isQuestIconFound)
			{
				questIcon.sprite = WarsAssetLoader.mainAtlas.GetSprite(Quests.QcTypeIconMap[CardData.QcQuestType]);
			}
		}

		// Set after the branch above, so the first Refresh still reads false.
		sameQuestSession = true;
		
		// RefreshProgress turns progressText on or off, and CheckAndShowHeaderText runs last. So
		// the final visibility of the header, progress and social texts comes from
		// CheckAndShowHeaderText.
		RefreshProgress();
		RefreshRewards();
		RefreshInteractable();
		CheckAndShowHeaderText();
	}

	/// <summary>
	/// Only QuestCompleted counts as completed here. A non-social installGame quest in QuestClaimed
	/// or QuestCompletedBeforeStart therefore falls through to the installGame branch and shows
	/// both header and progress text.
	/// </summary>
	private void CheckAndShowHeaderText()
	{
		if (CardData.IsSocialQuest)
		{
			if(CardData.Status == QuestCenterQuestStatus.QuestCompleted)
			{
				headerText.gameObject.SetActive(true);
				progressText.gameObject.SetActive(false);
				socialQuestText.gameObject.SetActive(false);

			}
			else
			{
				headerText.gameObject.SetActive(false);
				progressText.gameObject.SetActive(false);
				socialQuestText.gameObject.SetActive(true);
			}
			return;
		}
		if (CardData.Status == QuestCenterQuestStatus.QuestCompleted)
		{
			headerText.gameObject.SetActive(true);
			progressText.gameObject.SetActive(false);
			socialQuestText.gameObject.SetActive(false);
			return;
		}
		if (CardData.QcQuestType == QuestCenterQuestType.installGame)
		{
			headerText.gameObject.SetActive(true);
			progressText.gameObject.SetActive(true);
			socialQuestText.gameObject.SetActive(false);
		}
		else if(CardData.QcQuestType == QuestCenterQuestType.installAndCompletePuzzles && CardData.Status == QuestCenterQuestStatus.QuestNotStarted)
		{
			headerText.gameObject.SetActive(false);
			progressText.gameObject.SetActive(false);
			socialQuestText.gameObject.SetActive(true);
		}
		else
		{
			headerText.gameObject.SetActive(true);
			progressText.gameObject.SetActive(false);
			socialQuestText.gameObject.SetActive(false);
		}
	}

	private void CheckAndSetIcon()
	{
		// These two toggles run right before LoadFriendProfilePic, so its fallback choice shows
		// questIcon for a social quest with no friend.
		profileImageObj.SetActive(CardData.IsSocialQuest);
		questIcon.gameObject.SetActive(!CardData.IsSocialQuest);
		// A non-social quest draws the downloaded game icon straight into questIcon.
		if (CardData.IsSocialQuest)
		{
			// Set profile pic of your friend
			LoadFriendProfilePic();
		}
		else
		{
			SetGameIcon(questIcon);
		}
	}

	/// <summary>
	/// With a top friend, the friend's picture goes into playerImage and nameLetter, and the game
	/// icon into the small socialQuestGameIcon. With none, the card falls back to the non-social
	/// layout, with the game icon in questIcon.
	/// </summary>
	private void LoadFriendProfilePic()
	{
		ProfileData socialOpp = Quests.GetTopFriendForSocialQuest();

		if(socialOpp == null)
		{
			SetGameIcon(questIcon);
			profileImageObj.SetActive(false);
			questIcon.gameObject.SetActive(true);
			// The three SetActive calls after this override its choice for those texts, leaving
			// header and progress text on and social text off.
			CheckAndShowHeaderText();
			progressText.gameObject.SetActive(true);
			headerText.gameObject.SetActive(true);
			socialQuestText.gameObject.SetActive(false);
		}
		else
		{
			LoadImage.instance.LoadLocalImage(playerImage, nameLetter, socialOpp.RefId, socialOpp.FbId, socialOpp.Name,"",null,true, 0, null, socialOpp.ProfilePicId, true);
			SetGameIcon(socialQuestGameIcon);
		}
	}

	public override void RefreshRewards()
	{
		// The reward amount is prefixed with a single space.
		rewardQty.text = " " + CardData.Reward.ToString();
	}

	/// <summary>
	/// Hides every status-specific object first, so a card whose status changed since the last draw
	/// starts from a blank state. The timer shows only for timed quests.
	/// </summary>
	public override void RefreshProgress()
	{
		progressBar.SetActive(false);
		progressText.gameObject.SetActive(false);
		progressCollectButton.SetActive(false);
		completedNotifDot.SetActive(false);
		questCompletedBg.SetActive(false);
		questInProgressBg.SetActive(false);
		timerContainer.SetActive(CardData.IsTimedQuest);

		if (CardData.IsTimedQuest)
		{
			this.timerText.text = Util.GetQuestTime(CardData.TimeLimit);
		}

		if (CardData.Status == QuestCenterQuestStatus.QuestNotStarted || CardData.Status == QuestCenterQuestStatus.QuestStarted)
		{
			questInProgressBg.SetActive(true);
			
            // Only the two install-style types get the themed in-progress gradient and panel
            // colour. The gradients are re-themed by OnThemedSetup after each palette change.
            if (CardData.QcQuestType == QuestCenterQuestType.installGame 
                || CardData.QcQuestType == QuestCenterQuestType.installAndCompletePuzzles)
            {
                WELRERENGradient gradient = questInProgressBg.GetComponent<WELRERENGradient>();
                gradient.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._23);
                gradient.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._24);
                gradient.OnThemedSetup();
                
                if(CardData.IsSocialQuest)
                {
	                socialQuestIconBg.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._23);
	                socialQuestIconBg.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._24);
	                socialQuestIconBg.OnThemedSetup();
	                socailQuestGameIconBg.m_Color1_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._23);
	                socailQuestGameIconBg.m_Color2_In_Palette = new WELRERENColorInPalette(WELRERENColorType.Gradients2, WELRERENIndexInPalette._24);
	                socailQuestGameIconBg.OnThemedSetup();
                }

                // All three checks must pass for the Supporting _4 panel colour; if any one fails,
                // the panel gets Supporting _19.
                if (Experiments.PspnQuestCenterChanges == 1 && PSPNEligibilitiesAndTriggers.IsEligibleForQuestCenterChanges &&
                    Runtime.PSPNHighlightInstallQuestPanel)
                {
	                panelBackground.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._4);
                }
                else
                {
	                panelBackground.themedColor = new WELRERENColorInPalette(WELRERENColorType.Supporting, WELRERENIndexInPalette._19);
                }
                panelBackground.OnThemedSetup();
            }
			

			if (IsProgressTextType)
			{
				progressText.gameObject.SetActive(true);
			}

			// A not-started installAndCompletePuzzles quest shows no bar. It is a bar type, so the
			// bar appears once the quest has started.
			if (CardData.Status == QuestCenterQuestStatus.QuestNotStarted 
                && CardData.QcQuestType == QuestCenterQuestType.installAndCompletePuzzles)
			{
			}
			else
			{
				if (IsProgressBarType)
				{
					progressBar.SetActive(true);
					progressBarText.SetActive(true);
                    progressBarText.GetComponent<TMP_Text>().text = CardData.CurProgress.ToString() + "/" + CardData.ReqProgress.ToString();
					var slider = progressBar.GetComponent<Slider>();
					var normalizedValue = Util.NormalizedProgressValue(CardData.CurProgress, CardData.ReqProgress);
					// A value strictly between 0 and 0.08 is raised to 0.08, so a little progress
					// stays visible. For example, 0.02 shows as 0.08, 0 stays 0 and 0.5 is
					// unchanged.
					slider.value = normalizedValue < 0.08f && normalizedValue > 0 ? 0.08f : normalizedValue;
				}
			}
		}
		else if (CardData.Status == QuestCenterQuestStatus.QuestCompleted || CardData.Status == QuestCenterQuestStatus.QuestCompletedBeforeStart)
		{
			questCompletedBg.SetActive(true);
			progressCollectButton.SetActive(true);
			panelBackground.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._19);
			panelBackground.OnThemedSetup();
			completedNotifDot.SetActive(true);
			headerText.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysBlackMed;
			rewardQty.GetComponent<WELRERENText>().textColor = WELRERENTextColors.AlwaysBlackMed;
			headerText.GetComponent<WELRERENText>().OnThemedSetup();
			rewardQty.GetComponent<WELRERENText>().OnThemedSetup();

		}
		else if (CardData.Status == QuestCenterQuestStatus.QuestClaimed)
		{
			questCompletedBg.SetActive(true);
		}
	}


	/// <summary>
	/// The guards run in order: no internet shows a notice, and any status other than the two
	/// completed ones returns quietly. The sound plays before the Parent check, so a card without
	/// Parent plays it but claims nothing.
	/// </summary>
	public void CollectButtonPressed()
	{
		if (!UIController.instance.CheckForInternet())

		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		if (CardData.Status != QuestCenterQuestStatus.QuestCompleted && CardData.Status != QuestCenterQuestStatus.QuestCompletedBeforeStart)
		{
			return;
		}
		
		SoundController.data.BuyCoins();

		if(Parent != null)
		{
			
			Track.TrackCounter("main", "footer", "quest_center", "lq_claim", CardData.BucketId.ToString(), CardData.Id, CardData.Reward.ToString());

			// The cross-game update is used only for install-style quests that carry non-empty
			// crossGameData. Every other quest, including an install-style one with empty data,
			// uses UpdateInGameQuestStatus.
			if ((CardData.QcQuestType == (QuestCenterQuestType.installGame) ||
			     CardData.QcQuestType == (QuestCenterQuestType.installAndCompletePuzzles)) &&
			    !string.IsNullOrEmpty(CardData.crossGameData))
			{
				Quests.UpdateCrossGameStatus(CardData.Id, "3", CardData.CurProgress);
				
				XpromoUtil.PostXpromoRewardGranted();
			}
			else
			{
				Quests.UpdateInGameQuestStatus(CardData.Id, "3");
			}
			
			if (CardData.QcQuestType == (QuestCenterQuestType.installGame))
			{
				Track.TrackCounter("xpromo", CardData.Id, "", "quest_center", "lq_claim", QuestCenterScreen.TrackF);
			}
            Track.TrackCounter("debug", "", "", PSUtil.GetInternetSource(), "", "");
			// The status must be QuestClaimed before the burst callback runs Refresh, so the card
			// redraws with the claimed background and the collect button hidden. The status guard
			// above also rejects a second tap, because the status is then QuestClaimed.
			CardData.Status = QuestCenterQuestStatus.QuestClaimed;
			if(CardData.IsSocialQuest)
			{
				Quests.GetTopFriendForSocialQuest(true);
			}
			// Cash is added before the tracking below, so the TotalCash it logs is the balance
			// after this reward.
			Economy.AddCash(CardData.Reward);
			// Disabling the button stops taps during the burst animation. The Refresh in the
			// callback then hides it.
			if (progressCollectButton != null)
			{
				var buttonComp = progressCollectButton.GetComponent<Button>();
				if (buttonComp != null)
				{
					buttonComp.interactable = false;
				}
			}
			Track.TrackCounter("cash", "earn", "quest_center", CardData.Id, Economy.TotalCash.ToString(), CardData.Reward.ToString(), "coins");

			//animation coin
			StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(UIController.instance.CoinPrefabGetter,
			                                                                   progressCollectButton.transform.position,
			                                                                   Parent.coinsButtonPosition,
			                                                                   () =>
			{
				// Runs after the burst. Refresh redraws the card as claimed, then Parent arranges
				// the slide animation, then the economy refresh event fires.
				Refresh();
				Parent.SetupCardsForSlideAnimation(gameObject);
				GameEvents.RaiseOnRefreshEconomyWithAnim();
			},
			                                                                   Parent.gameObject.transform,
			                                                                   CardData.Reward,
			                                                                   0.5f,
			                                                                   true,
			                                                                   150f,
			                                                                   0.25f));
		}
	}

	/// <summary>
	/// Returns early only for QuestCompleted, so other statuses reach the store redirect. The
	/// cross-game status is updated with progress 0 before the redirect.
	/// </summary>
	public void SerializedClickInstallGame()
	{
		if (!UIController.instance.CheckForInternet())

		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}

		if (CardData.Status == QuestCenterQuestStatus.QuestCompleted)
		{
			return;
		}

		SoundController.data.playTap();
		// crossGameData is split on ':'. appId is read only when there are at least three fields,
		// and a null crossGameData gives a null appId.
		var crossGameData = CardData.crossGameData?.Split(':');

		var appId = crossGameData != null && crossGameData.Length > 2 ? crossGameData[2] : null;

		Quests.UpdateCrossGameStatus(CardData.Id, "1", 0);

		QuestsWrapper.ResetCrossGameDataAvailable();
		
		Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId.ToString(), CardData.Id);
		Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId.ToString(), CardData.Id);

		// The game host comes from the quest entry keyed by CardData.Id in
		// QuestsWrapper.CurrQuestsDict.
		var gameId = QuestsWrapper.CurrQuestsDict[CardData.Id].GameHost; 
		XpromoUtil.RedirectToStore(gameId, PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);
		
		Track.TrackCounter("xpromo", CardData.Id, "", "quest_center", "click", QuestCenterScreen.TrackF);
	}


	/// <summary>
	/// Differs from SerializedClickInstallGame by keeping CurProgress in the status update and by
	/// calling Refresh before leaving the screen.
	/// </summary>
	public void SerializedClickInstallGameAndCompletePuzzles()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}
		if (CardData.Status == QuestCenterQuestStatus.QuestCompleted)
		{
			return;
		}

		SoundController.data.playTap();
		var crossGameData = CardData.crossGameData?.Split(':');

		var appId = crossGameData != null && crossGameData.Length > 2 ? crossGameData[2] : null;

		Quests.UpdateCrossGameStatus(CardData.Id, "1", CardData.CurProgress);
		QuestsWrapper.ResetCrossGameDataAvailable();
		
        Refresh();
        
		Track.TrackCounter("main", "footer", "quest_center", "start", CardData.BucketId.ToString(), CardData.Id);
		Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId.ToString(), CardData.Id);
		var gameId = QuestsWrapper.CurrQuestsDict[CardData.Id].GameHost;
		int platform = PSUtil.GetPlatform();
		// Only game hosts listed in PSGAMES are handled; for others nothing happens after the
		// tracking.
		if (QuestsWrapper.PSGAMES.ContainsKey(gameId))
		{
			// The PSGAMES entry is indexed by platform. Platform 0 checks and opens index 0, and
			// platform 1 checks and opens index 1.
			if (Util.IsAppInstalled(QuestsWrapper.PSGAMES[gameId][platform == 0 ? 0 : 1]))
			{
				Util.OpenGame(QuestsWrapper.PSGAMES[gameId][platform == 1 ? 1 : 0]);
			}
			else
			{
				XpromoUtil.RedirectToStore(gameId, PSConstants.SKADNETWORK_CAMPAIGNS.QUEST_CENTER);
			}
		}
	}

	/// <summary>
	/// No internet check here. With no games in ymList it opens the create screen, and otherwise it
	/// continues the first game in ymList.
	/// </summary>
	public void SerializedClickOpenGameBoard()
	{
		if (CardData.Status == QuestCenterQuestStatus.QuestCompleted)
		{
			return;
		}

		SoundController.data.playTap();
		Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId.ToString(), CardData.Id);

		if (UIController.ymList.Count == 0)
		{
			UIController.instance.ShowCreateGameScreen();
			return;
		}
		
		MultiPlayerGame game = UIController.ymList[0];
		UIController.instance.ContinueGame(game);
	}

	public void SerializedClickOpenCreateScreen()
	{
		if (CardData.Status == QuestCenterQuestStatus.QuestCompleted)
		{
			return;
		}

		SoundController.data.playTap();

		UIController.instance.ShowCreateGameScreen();

		Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId.ToString(), CardData.Id);
	}

	public void SerializedClickCreateMotdGame()
	{
		if (CardData.Status == QuestCenterQuestStatus.QuestCompleted)
		{
			return;
		}

		SoundController.data.playTap();

		Track.TrackCounter("main", "footer", "quest_center", "lq_click", CardData.BucketId.ToString(), CardData.Id);

		// Continues the first game in mlGameList marked MatchOfTheDay. Only when none is found
		// does it start a new game against the player from MatchOfTheDay.GetMOTD.
		foreach (MultiPlayerGame game in UIController.instance.mlGameList)
		{
			if (game.MatchOfTheDay)
			{
				UIController.instance.ContinueGame(game);
				return;
			}
		}

		MatchOfTheDay motd = MatchOfTheDay.GetMOTD();
		Library.PlayerInfo player = new Library.PlayerInfo(motd.Name, motd.FbId, motd.RefId);
		UIController.instance.StartNewGame(player, false, "", "", true);
	}

	void SetGameIcon(Image icon)
	{
		Sprite gameSprite = null;
		// The file name "icon_<GameHost>.png" is both the cache key and the last part of the
		// download path.
		var gameIcon = "icon_" + QuestsWrapper.CurrQuestsDict[CardData.Id].GameHost.ToString() + ".png";
		
		StartCoroutine(DownloadIconForGame(gameIcon, icon));
	}

	/// <summary>
	/// A cached sprite is assigned at once. On a miss the icon is downloaded from the QUESTS_SERVER
	/// setting plus a fixed path. A failed download is logged and leaves the sprite unchanged,
	/// while a successful one is cached for later cards.
	/// </summary>
	IEnumerator DownloadIconForGame(string gameIcon, Image icon)
	{
		var cachedIcon = QuestCenterScreen.GetIconForGame(gameIcon);
		if(cachedIcon == null)
		{
			string url = Constants.Setting("QUESTS_SERVER", "https://quests.example/") + "misc_web_server/quests/images/icons/" + gameIcon;
			WWW www = new WWW(url);
			// LoadImageIntoTexture resizes the texture to the downloaded image, so the sprite rect
			// uses tex.width and tex.height read after loading.
			Texture2D tex = new Texture2D(128, 128, TextureFormat.RGB565, false);

			yield return www;
			if (www.error != null)
			{
				Debug.LogError("Issue while downloading  game Icon" + www.error);
			}
			else
			{
				www.LoadImageIntoTexture(tex);
				Sprite gameSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				icon.sprite = gameSprite;
				QuestCenterScreen.AddIconToMap(gameIcon, gameSprite);
			}
		}
		else
		{
			icon.sprite = cachedIcon;
		}
		// The tint is set to white in every case, including after a failed download.
		icon.color = Constants.COLOR_TEXT_WHITE;
	}
}
