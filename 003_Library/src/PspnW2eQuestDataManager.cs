/*
 * Keeps the saved state that decides when a popup for another game replaces the default earn popup
 * after a rewarded video, and pays the reward once a clicked game turns up installed. All state
 * lives in static fields that Load fills from a JSON file and Save writes back under short keys,
 * which must match in both methods. CheckAndShowXpromoPopup checks the experiment, payer status,
 * install age, cooldown, daily cap and video count, then shows the first eligible ad-wall game in
 * key order and counts a view for it. UpdateDataAfterGameClicked records a click with its reward,
 * and CheckAndGrantRewardsForXpromoInstall later pays it if the game is installed within the
 * attribution window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PspnW2eQuestDataManager {

	/// <summary>
	/// Time of the last xpromo popup, in the unit of PSUtil.GetCurrentTimestamp; the cooldown check
	/// treats it as seconds by multiplying hours by 3600.
	/// </summary>
	private static long xpromoLastSurfacedTimestamp = 0;
	/// <summary>
	/// Xpromo popups shown on the current day since install; it restarts together with the video
	/// count when that day changes.
	/// </summary>
	private static int xpromoPopupSeenInDay = 0;
	/// <summary>
	/// Rewarded videos watched since the last xpromo popup or day change; a popup needs this to
	/// reach Runtime.PspnW2eNthViewSurfacing.
	/// </summary>
	private static int videosWatchedForXpromoSurfacing = 0;
	/// <summary>
	/// Day since install of the last rewarded video, compared to detect that a new day has started.
	/// </summary>
	private static int lastDayOfVideoView = 0;

	/// <summary>
	/// Picks the close-button delay tier in GetCloseButtonFadeInDelay and drops back to zero when a
	/// new variant starts.
	/// </summary>
	private static int xpromoPopupViewCount = 0;
	private static long xpromoLastSceneTimeVar = 0;

	/// <summary>
	/// Keyed by game id text, each value holds "views" and "clicks" counters; a game is skipped
	/// once either counter reaches its runtime cap.
	/// </summary>
	private static JSONObject xpromoGameShowCooldowns = new JSONObject ();
	/// <summary>
	/// Keyed by game id text, each value holds the last click's timestamp, quest id and
	/// "Type:amount" reward text until that game is installed.
	/// </summary>
	private static JSONObject xpromoGameClicks = new JSONObject ();

	private const string FILE_PSPN_W2E_QUEST = "pspnw2equest.dat";

	public static int VideosWatchedForXpromoSurfacing {
		get {
			return videosWatchedForXpromoSurfacing;
		}
	}

	/// <summary>
	/// A missing file, a read error or empty text leaves the in-memory values as they are. The last
	/// two keys are read only if present, so a file saved without them still loads and those two
	/// counters keep their current values.
	/// </summary>
	public static void Load () {
		string fileContent = string.Empty;
		try {
			fileContent = Util.LoadTextFromFile (FILE_PSPN_W2E_QUEST, true);
		} catch (Exception e) {
			Debug.LogError ("Could not load from pspn w2e quest file : " + e.Message);
		}
		if (String.IsNullOrEmpty (fileContent)) {
			return;
		}
		JSONObject data = new JSONObject (fileContent);
		xpromoLastSurfacedTimestamp = data.GetField ("xlst").i;
		xpromoPopupSeenInDay = (int)data.GetField ("xpsid").i;
		videosWatchedForXpromoSurfacing = (int)data.GetField ("vwfxs").i;
		lastDayOfVideoView = (int)data.GetField ("ldovv").i;
		xpromoGameShowCooldowns = data.GetField ("xgscd");
		xpromoGameClicks = data.GetField ("xgc");

		if (data.HasField ("xpvc"))
			xpromoPopupViewCount = (int)data.GetField ("xpvc").i;

		if (data.HasField ("xplstv"))
			xpromoLastSceneTimeVar = data.GetField ("xplstv").i;
	}

	/// <summary>
	/// Writes every field, the two optional ones included, so the next Load restores all of them.
	/// </summary>
	public static void Save () {
		JSONObject temp = new JSONObject ();
		temp.AddField ("xlst", xpromoLastSurfacedTimestamp);
		temp.AddField ("xpsid", xpromoPopupSeenInDay);
		temp.AddField ("vwfxs", videosWatchedForXpromoSurfacing);
		temp.AddField ("ldovv", lastDayOfVideoView);
		temp.AddField ("xgscd", xpromoGameShowCooldowns);
		temp.AddField ("xgc", xpromoGameClicks);

		temp.AddField ("xpvc", xpromoPopupViewCount);
		temp.AddField ("xplstv", xpromoLastSceneTimeVar);

		Util.WriteTextToFile (FILE_PSPN_W2E_QUEST, temp.Print ());
	}

	/// <summary>
	/// The first video of a new day restarts both daily counters before counting itself; e.g. last
	/// day 4 with 2 videos counted, now day 5: the counters reset and the video count becomes 1.
	/// </summary>
	public static void UpdateDataAfterRewardedVideoView () {
		int daysSinceInstall = Util.GetDaysSinceInstall ();
		if (lastDayOfVideoView != daysSinceInstall) {
			lastDayOfVideoView = daysSinceInstall;
			videosWatchedForXpromoSurfacing = 0;
			xpromoPopupSeenInDay = 0;
		}
		videosWatchedForXpromoSurfacing++;
	}

	/// <summary>
	/// Starts the cooldown from now and restarts the video count, so the next popup must wait out
	/// the hour cooldown and another N videos.
	/// </summary>
	static void UpdateDataAfterXpromoPopupView () {
		xpromoLastSurfacedTimestamp = PSUtil.GetCurrentTimestamp ();
		videosWatchedForXpromoSurfacing = 0;
		xpromoPopupSeenInDay++;

		Quests.GetTopFriendForSocialQuest (true); // Fetch top friend for social quest asynchronously after XPromo variant is shown 
	}

	public static void UpdateXpromoPopupViewCount () {
		xpromoPopupViewCount++;
	}

	/// <summary>
	/// Stores the current DAU day value and restarts the view count that drives the close-button
	/// delay tiers.
	/// </summary>
	public static void ResetXpromoDataForNewVariant () {
		UpdateXpromoLastSceneTimeVar ();
		xpromoPopupViewCount = 0;
	}

	/// <summary>
	/// Entries are read in order. An entry that splits on '$' into exactly two parts applies when
	/// the view count is at most its first number; any other entry applies unconditionally and ends
	/// the scan. Example: entries "2$3", "5$1", "0" with 4 views: 4 &gt; 2 skips the first, 4 &lt;=
	/// 5 gives 1. Unparsable numbers become 0, and with no match or an exception the delay stays 0.
	/// </summary>
	public static float GetCloseButtonFadeInDelay () {
		float delay = 0;
		try {
			var delaysFromRuntime = Runtime.PspnW2eCloseButtonDelay;

			for (int i = 0; i < delaysFromRuntime.Count; ++i) {
				var arr = delaysFromRuntime [i].Split ('$');
				if (arr.Length == 2) {
					// popup count based delay
					int popupCount, fadeIn;
					int.TryParse (arr [0], out popupCount);
					if (xpromoPopupViewCount <= popupCount) {
						int.TryParse (arr [1], out fadeIn);
						delay = fadeIn;
						break;
					}
				} else {
					int fadeIn;
					int.TryParse (arr [0], out fadeIn);
					delay = fadeIn;
					break;
				}
			}
		} catch (Exception e) {
			Debug.LogError ("Exception in GetCloseButtonFadeInDelay : " + e.Message);
		}
		Debug.LogError ("=-=- Popup count : " + xpromoPopupViewCount + "; delay : " + delay);
		return delay;
	}

	/// <summary>
	/// Restores the counters, timestamps and per-game view/click cooldowns to their starting
	/// values.
	/// </summary>
	public static void ResetData () {
		xpromoLastSurfacedTimestamp = 0;
		xpromoPopupSeenInDay = 0;
		videosWatchedForXpromoSurfacing = 0;
		lastDayOfVideoView = 0;

		xpromoPopupViewCount = 0;
		xpromoLastSceneTimeVar = 0;

		xpromoGameShowCooldowns = new JSONObject ();
	}

	/// <summary>
	/// Experiment 0 shows nothing and 1 always takes the earn path; other values try the xpromo
	/// popup first and fall back to the earn popup when any check fails or no game qualifies.
	/// </summary>
	public static void CheckAndShowXpromoPopup (PspnW2eQuestPopup.RewardType rewardType) {
		if (Experiments.PspnW2eQuest == 0) {
			return;
		}
		if (Experiments.PspnW2eQuest == 1) {
			CheckAndShowEarnPopup (rewardType);
			return;
		}

		bool returnFlag = false;
		long nowTime = PSUtil.GetCurrentTimestamp ();
		int showToPayer = Runtime.PspnW2eShowToPayer;
		int daysSinceInstall = Util.GetDaysSinceInstall ();

		// A runtime value of 0 keeps payers out and 1 keeps non-payers out; any other value lets
		// both through.
		if ((showToPayer == 0 && Game.IsPayer) || (showToPayer == 1 && !Game.IsPayer)) {
			returnFlag = true;
		}
		// The cooldown is set in hours; e.g. 6 means 21600 seconds must pass since the last popup.
		if (daysSinceInstall < Runtime.PspnW2eMinDaysToShow
			|| nowTime - xpromoLastSurfacedTimestamp < (long)(Runtime.PspnW2ePopupSurfacingCooldown * 3600d)
			|| xpromoPopupSeenInDay >= Runtime.PspnW2eMaxPopupViewPerDay
			|| videosWatchedForXpromoSurfacing < Runtime.PspnW2eNthViewSurfacing) {
			returnFlag = true;
		}

		if (returnFlag) {
			CheckAndShowEarnPopup (rewardType);
			return;
		}

		// May clear every game's counters first, so a top list that has reached all its caps
		// starts over instead of blocking the popup for good.
		CheckAndResetGameCooldowns ();

		var topWGames = Quests.AdWallQuests;
		int topXGames = Runtime.PspnW2eTopXAdwallGames;
		// Ad-wall keys are sorted ascending and only the first topXGames are tried, so lower keys
		// come first.
		var keys = topWGames.Keys.ToList ();
		keys.Sort ();
		for (int i = 0; i < keys.Count && i < topXGames; ++i) {
			int val = keys [i];
			int gameId = topWGames [val].GameHost;
			string questId = topWGames [val].Id;
			if (!XpromoUtil.IsGameEligibleForXpromo (gameId, questId))
				continue;
			if (IsGameViewOrClickCooldownReached (gameId))
				continue;
			// Creates the counter entry that IncrementGameViewCount and UpdateDataAfterGameClicked
			// expect to find.
			if (!xpromoGameShowCooldowns.HasField (gameId.ToString ())) {
				var temp = new JSONObject ();
				temp.AddField ("views", 0);
				temp.AddField ("clicks", 0);
				xpromoGameShowCooldowns.SetField (gameId.ToString (), temp);
			}

			// Only the first game that qualifies is shown on each call.
			IncrementGameViewCount (gameId);
			PSScreenManager.ShowPopup<PspnW2eQuestPopup> (PspnW2eQuestPopup.PopupType.XpromoInstall, rewardType, gameId, questId);
			UpdateDataAfterXpromoPopupView ();
			return;
		}

		CheckAndShowEarnPopup (rewardType);
	}

	/// <summary>
	/// For experiments 2 to 4, the runtime value decides who sees the default popup: 0 everyone, 1
	/// payers only, 2 non-payers only, any other value nobody.
	/// </summary>
	static void CheckAndShowEarnPopup (PspnW2eQuestPopup.RewardType rewardType) {
		if ((Experiments.PspnW2eQuest == 2 || Experiments.PspnW2eQuest == 3 || Experiments.PspnW2eQuest == 4)) {
			int showOnlyEarnQuest = Runtime.PspnW2eShowOnlyInstallQuest;

			if (!((showOnlyEarnQuest == 0) || (showOnlyEarnQuest == 1 && Game.IsPayer) || (showOnlyEarnQuest == 2 && !Game.IsPayer)))
				return;
		}

		PSScreenManager.ShowPopup<PspnW2eQuestPopup> (PspnW2eQuestPopup.PopupType.DefaultEarn, rewardType);
	}

	/// <summary>
	/// A game with no entry yet is never on cooldown.
	/// </summary>
	static bool IsGameViewOrClickCooldownReached (int gameId) {
		if (xpromoGameShowCooldowns.HasField (gameId.ToString ())) {
			var temp = xpromoGameShowCooldowns.GetField (gameId.ToString ());
			int views = (int)temp.GetField ("views").i;
			int clicks = (int)temp.GetField ("clicks").i;
			if (views >= Runtime.PspnW2eGameViewCooldown || clicks >= Runtime.PspnW2eGameClickCooldown)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Expects the entry to exist; CheckAndShowXpromoPopup creates it just before this call.
	/// </summary>
	static void IncrementGameViewCount (int gameId) {
		JSONObject gameCooldown = xpromoGameShowCooldowns.GetField (gameId.ToString ());
		var val = (int)gameCooldown.GetField ("views").i + 1;
		gameCooldown.SetField ("views", val);
		xpromoGameShowCooldowns.SetField (gameId.ToString (), gameCooldown);
	}

	/// <summary>
	/// Reached only after UpdateDataAfterGameClicked has confirmed that the entry exists.
	/// </summary>
	static void IncrementGameClickCount (int gameId) {
		JSONObject gameCooldown = xpromoGameShowCooldowns.GetField (gameId.ToString ());
		var val = (int)gameCooldown.GetField ("clicks").i + 1;
		gameCooldown.SetField ("clicks", val);
		xpromoGameShowCooldowns.SetField (gameId.ToString (), gameCooldown);
	}

	/// <summary>
	/// Clicks on games that never got a cooldown entry, and so were never shown here, are ignored.
	/// The reward is frozen as "Type:amount" text at click time, e.g. Coins with a multiplier of
	/// 2.5 stores "Coins:25". A new click on the same game replaces the earlier record.
	/// </summary>
	public static void UpdateDataAfterGameClicked (int gameId, string questId, PspnW2eQuestPopup.RewardType popupType) {
		if (!xpromoGameShowCooldowns.HasField (gameId.ToString ()))
			return;

		QuestsWrapper.MakeRelatedQuestsStatusStarted (questId);

		IncrementGameClickCount (gameId);
		var temp = new JSONObject ();
		temp.AddField ("ts", PSUtil.GetCurrentTimestamp ());
		temp.AddField ("questId", questId);

		if (popupType == PspnW2eQuestPopup.RewardType.Coins && PspnW2eQuestPopup.isThisNewVariantXpromo) {
			temp.AddField ("reward", popupType + ":" + PspnW2eQuestPopup.CoinRewardForXpromoVar);
		} else if (popupType == PspnW2eQuestPopup.RewardType.Coins) {
			temp.AddField ("reward", popupType + ":" + (10d * Runtime.PspnW2ERewardMultiplier));
		} else {
			temp.AddField ("reward", popupType + ":" + 3);
		}

		xpromoGameClicks.SetField (gameId.ToString (), temp);
	}

	/// <summary>
	/// Clears all counters only when none of the top games is both eligible and under its caps; an
	/// empty ad-wall list or a topX of zero also clears them.
	/// </summary>
	public static void CheckAndResetGameCooldowns () {
		var allGames = Quests.AdWallQuests;
		var topWGames = Runtime.PspnW2eTopXAdwallGames;
		var keys = allGames.Keys.ToList ();
		keys.Sort ();
		bool resetCooldown = true;
		for (int i = 0; i < keys.Count && i < topWGames; ++i) {
			int val = keys [i];
			int gameId = allGames [val].GameHost;
			string questId = allGames [val].Id;
			if (XpromoUtil.IsGameEligibleForXpromo (gameId, questId) && !IsGameViewOrClickCooldownReached (gameId)) {
				resetCooldown = false;
				break;
			}
		}
		if (resetCooldown) {
			xpromoGameShowCooldowns = new JSONObject ();
		}
	}

	/// Return true after granting reward
	public static bool CheckAndGrantRewardsForXpromoInstall () {
		// Rewards are granted only while one of these screens is on top.
		if (!PSScreenManager.IsTopBaseScreenOfType (typeof (MpGameListV2)) && !PSScreenManager.IsTopBaseScreenOfType (typeof (StoreScreenV3)) &&
			!PSScreenManager.IsTopBaseScreenOfType (typeof (GameboardScreen)) && !PSScreenManager.IsTopBaseScreenOfType (typeof (PspnW2eQuestPopup)))
			return false;

		if (PSUtil.IsJsonObjectNull (xpromoGameClicks))
			return false;

		bool rewardGranted = false;
		long curTime = PSUtil.GetCurrentTimestamp ();
		// The attribution window is set in hours and converted to seconds, like the cooldown.
		long attributionWindow = (long)(Runtime.PspnW2eAttributionWindow * 3600d);

		List<string> toDeleteKeys = new List<string> ();
		// Each stored click whose game is now installed is removed, paid or not; it pays nothing
		// if its quest status is "3" or the window has passed. Clicks for games not yet installed
		// stay for later calls. The loop stops after the first reward, so each call shows at most
		// one reward popup.
		foreach (var tempClickedGameId in xpromoGameClicks.keys) {
			int gameId = Convert.ToInt32 (tempClickedGameId);
			if (!XpromoUtil.IsGameInstalled (gameId))
				continue;

			JSONObject questdata = xpromoGameClicks.GetField (tempClickedGameId);
			string questId = questdata.GetField ("questId").str;
			long clickTs = questdata.GetField ("ts").i;

			string currentQuestStatus = QuestsWrapper.GetStatusOfQuest (questId);
			if (currentQuestStatus != "3" && clickTs + attributionWindow >= curTime) {
				string reward = questdata.GetField ("reward").str;
				string rewardType = reward.Split (':') [0];
				// The amount is parsed as a double and converted to int; e.g. "Coins:25" gives 25,
				// and Convert.ToInt32 rounds halves to even.
				int rewardAmount = Convert.ToInt32 (Convert.ToDouble (reward.Split (':') [1]));

				if (rewardType == PspnW2eQuestPopup.RewardType.Coins.ToString ()) {
					Economy.AddCash (rewardAmount);
					Track.TrackCounter ("cash", "earn", "w2e_pspn_quest", "", Economy.TotalCash.ToString (), rewardAmount.ToString (), "", "", "");
					GameEvents.RaiseOnRefreshEconomyWithAnim ();
					GameEvents.RaiseOnQuickRefreshEconomy ();
					PSScreenManager.ShowPopup<PspnW2eQuestPopup> (PspnW2eQuestPopup.PopupType.XpromoEarn, PspnW2eQuestPopup.RewardType.Coins, gameId, questId, rewardAmount);
					rewardGranted = true;
				} else if (rewardType == PspnW2eQuestPopup.RewardType.Superswap.ToString ()) {
					PowerupDataManager.AddPowerups (PowerupTypes.SuperSwap, rewardAmount);
					Track.TrackCounter ("super_swap", "earn", "w2e_pspn_quest", "",
							Game.PowerupSuperSwapCount.ToString (), rewardAmount.ToString (), "", "", "");
					StoreScreenV3Card.RaiseOnSuccessfullPowerupPurchase (PowerupTypes.SuperSwap);
					PowerupManager.RaiseOnPowerupCountUpdated ();
					PSScreenManager.ShowPopup<PspnW2eQuestPopup> (PspnW2eQuestPopup.PopupType.XpromoEarn, PspnW2eQuestPopup.RewardType.Superswap, gameId, questId, rewardAmount);
					rewardGranted = true;
				} else if (rewardType == PspnW2eQuestPopup.RewardType.Wordradar.ToString ()) {
					PowerupDataManager.AddPowerups (PowerupTypes.WordRadar, rewardAmount);
					Track.TrackCounter ("word_radar", "earn", "w2e_pspn_quest", "",
							Game.PowerupWordRadarCount.ToString (), rewardAmount.ToString (), "", "", "");
					StoreScreenV3Card.RaiseOnSuccessfullPowerupPurchase (PowerupTypes.WordRadar);
					PowerupManager.RaiseOnPowerupCountUpdated ();
					PSScreenManager.ShowPopup<PspnW2eQuestPopup> (PspnW2eQuestPopup.PopupType.XpromoEarn, PspnW2eQuestPopup.RewardType.Wordradar, gameId, questId, rewardAmount);
					rewardGranted = true;
				} else if (rewardType == PspnW2eQuestPopup.RewardType.Alliance.ToString ()) {
					PowerupDataManager.AddPowerups (PowerupTypes.Alliance, rewardAmount);
					Track.TrackCounter ("alliance", "earn", "w2e_pspn_quest", "",
							Game.PowerupAllianceCount.ToString (), rewardAmount.ToString (), "", "", "");
					StoreScreenV3Card.RaiseOnSuccessfullPowerupPurchase (PowerupTypes.Alliance);
					PowerupManager.RaiseOnPowerupCountUpdated ();
					PSScreenManager.ShowPopup<PspnW2eQuestPopup> (PspnW2eQuestPopup.PopupType.XpromoEarn, PspnW2eQuestPopup.RewardType.Alliance, gameId, questId, rewardAmount);
					rewardGranted = true;
				}

				// Runs for every click inside the window, even when the reward type matches none
				// of the branches above.
				QuestsWrapper.MakeRelatedQuestsStatusClaimed (questId);

				// post reward granted work
				XpromoUtil.PostXpromoRewardGranted ();
			}

			toDeleteKeys.Add (tempClickedGameId);
			if (rewardGranted) {
				break;
			}
		}

		// Keys are removed after the loop because the loop was enumerating xpromoGameClicks.keys.
		foreach (var key in toDeleteKeys) {
			xpromoGameClicks.RemoveField (key);
		}

		return rewardGranted;
	}

	public static void UpdateXpromoLastSceneTimeVar () {
		xpromoLastSceneTimeVar = Game.DauDays;
	}

	public static int ReturnViewCount () {
		return xpromoPopupViewCount;
	}

	public static long ReturnXpromoLastSceneTimeVar () {
		return xpromoLastSceneTimeVar;
	}
}
