/*
 * Maps each feature to an experiment variant number. Every property except D0FtueFlow and D0Ftue
 * passes a fixed key to ExperimentWrapper.GetChosenVariant and returns the result. Nothing is
 * cached here, so every read queries again. D0FtueFlow instead draws a variant locally from a
 * weighted loot table, keeps it in PlayerPrefs and tracks the draw, and D0Ftue reads that stored
 * value. The nested classes name variant 0 for two experiments.
 */
using commonInfra.Unity.LootTable;
using UnityEngine;

public class Experiments
{
	/// <summary>
	/// The key string is the only link to the experiment. Renaming a property changes nothing, but
	/// editing its string reads a different experiment.
	/// </summary>
	private static int GetExperimentVariant(string expName) => ExperimentWrapper.GetChosenVariant(expName);
	public static int AdsBanner => GetExperimentVariant("ads_banner_new");
	public static int AdsInterstitial => GetExperimentVariant("ads_interstital_new");
	public static int AdsBannerGameboard => GetExperimentVariant("banner_gameboard");
	public static int W2eTileRack => GetExperimentVariant("w2e_tile_rack_v2");
	public static int RetentionBot => GetExperimentVariant("retention_bot");
	public static int AdWall => GetExperimentVariant("adwall");
	public static int SocialQuest => GetExperimentVariant("social_quest");
	public static int PspnW2eQuest => GetExperimentVariant("pspn_w2e_quest");
	public static int PSPNProfileOptimization => GetExperimentVariant("pspnprofileopt");
	public static int BubblePop => GetExperimentVariant("pspn_bubble_pop");
	/// <summary>
	/// Compare with SubscriptionsState.Off, which names variant 0 as off.
	/// </summary>
	public static int Subscriptions => GetExperimentVariant("sub");
	public static int IosIDFA => GetExperimentVariant("ios_idfa");
	public static int IosIdfaV3 => GetExperimentVariant("idfa_attstatus");
	/// <summary>
	/// Compare with VintageThemeState.Off, which names variant 0 as off.
	/// </summary>
	public static int VintageTheme => GetExperimentVariant("vintage_theme");
	public static int ChristmasTheme => GetExperimentVariant("christmas_theme");
	public static int InterstitialsTracker => GetExperimentVariant("interstitials_tracker");
	public static bool D0FtueFlow
	{
		get
		{
			// Once the key is stored, later reads return here, so the draw and its tracking event
			// happen only on the first read while the key stays in PlayerPrefs.
			if (PlayerPrefs.HasKey("D0_FTUE_FLOW"))
				return PlayerPrefs.GetInt("D0_FTUE_FLOW") > 0;
			GenericLootTable<int> loot = new GenericLootTable<int>();
			loot.AddEntry(0, 5);
			loot.AddEntry(1, 0);
			loot.AddEntry(2, 0);
			var v = loot.ChooseWeightedRandomItem();
			// Stored before tracking and returning, so the value reported now is the same one
			// every later read will see.
			PlayerPrefs.SetInt("D0_FTUE_FLOW", v);
			// Logs the drawn variant as text, for example "1".
			Track.TrackCounter("experiment", "d0_ftue", "", string.Format("{0}",v), "", "", "", "", "");
			return v > 0;
		}
		
	}
	
	/// <summary>
	/// Reading D0FtueFlow first makes sure the key exists before GetInt. A stored 2 yields 2, while
	/// a stored 0 or negative value yields 0.
	/// </summary>
	public static int D0Ftue => D0FtueFlow ? PlayerPrefs.GetInt("D0_FTUE_FLOW") : 0;
	
	public static int DailyLoginRewards => GetExperimentVariant("daily_login_rewards");
	public static int MiniGames => GetExperimentVariant("mini_games");
	public static int IdfaAdOpts => GetExperimentVariant("idfa_adopts");
	public static int SoloSeriesV2 => GetExperimentVariant("solo_series_v2");
	public static int SourceSurvey => GetExperimentVariant("source_survey");
	public static int QcAnimation => GetExperimentVariant("pspn_qc_animation");

	public static int W2ETileRackJoin => GetExperimentVariant("w2e_tile_rack_join");

	public static int PspnYMQuest => GetExperimentVariant("pspn_ym_quest");

	public static int CharityPopup => GetExperimentVariant("charity");

	public static int PspnSkAdNetworkExp => GetExperimentVariant("pspnSKAdNetwork");

	public static int UseOldServerUrl => GetExperimentVariant("old_server_url");
	
	public static int QueuedAdRequests => GetExperimentVariant("queue_ad_req");

	public static int PspnQuestCenterChanges => GetExperimentVariant("pspn_quest_center_changes");

	public static int BugsnagInitialize => GetExperimentVariant("bugsnag");	

	public static int PopupManager => GetExperimentVariant("popup_manager");	

	public static int UnityRequest => GetExperimentVariant("unity_request");	

	public static int AllowSelfCertValidation => GetExperimentVariant("cert_valid_2");

	public static int MoPubReqExp => GetExperimentVariant("mopub_req");	
	public static int PowerupPrompts => GetExperimentVariant("powerup_prompts");
	public static int PspnGameOver => GetExperimentVariant("pspn_game_over");
	public static int HowToPlay => GetExperimentVariant("how_to_play");
	public static int NextGameAutoPopup => GetExperimentVariant("next_game_autopopup");
	
	public static int W2eClickRewardVar => GetExperimentVariant("w2e_click_rewards");

	public static int IapPricing => GetExperimentVariant("iap_pricing");
	public static int PlayerLevelProgression => GetExperimentVariant("player_level_progression");
	public static int AdMediation => GetExperimentVariant("ad_mediation");
	public static int NewUILayout => GetExperimentVariant("new_ui_layout");
	public static int ResponseTimeTrainingV2 => GetExperimentVariant("response_time_training_v2");
	public static int WeeklyQuests => GetExperimentVariant("weekly_quests");
	public static int Powerups => GetExperimentVariant("powerups");
	public static int ContactsSurfacing => GetExperimentVariant("contacts_surfacing");
	public static int NonAppUserInvite => GetExperimentVariant("non_app_user_invite");
	public static int HomeScreenInvite => GetExperimentVariant("home_screen_invite");

	/// <summary>Variant 0 of the subscriptions and vintage-theme experiments: the feature is off.</summary>
	public static class SubscriptionsState { public const int Off = 0; }
	public static class VintageThemeState { public const int Off = 0; }
}
