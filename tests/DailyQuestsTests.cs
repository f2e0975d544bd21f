/*
 * Drives DailyQuestsManager through new quest sets drawn from a config dictionary and through sets
 * saved in its daily quest file. It checks progress, completion, claiming, saving and reloading.
 * The manager's state is static, so the constructor loads a zero-cash economy and ForgetQuests
 * clears the quests and load flags held in memory. The next GetCurrentDailyQuests then reads the
 * file or draws a new set. Tests that set the config put back an empty one in their finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DailyQuestsTests : GameTest
{
	private const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;

	public DailyQuestsTests()
	{
		SceneKit.ProfileScene();
		Game.LoadGameData();
		Game.TotalTurnCount = 0;
		Game.syncInProgress = false;
		new GameObject("NotifPanel").AddComponent<NotifPanel>();
		SceneKit.SilentConnection();
		UIController.ymList = new List<MultiPlayerGame>();
		Economy.Load(new JSONObject("{\"csh\":\"0\",\"cshi\":\"0\",\"cshd\":\"0\",\"cshit\":\"0\",\"cshdt\":\"0\"}"));
		ForgetQuests();
	}

	/// <summary>As at a fresh start: nothing loaded yet, nothing held in memory.</summary>
	internal static void ForgetQuests()
	{
		((Dictionary<DailyQuestType, DailyQuest>)typeof(DailyQuestsManager).GetField("dailyQuests", Statics).GetValue(null)).Clear();
		typeof(DailyQuestsManager).GetField("localDataLoaded", Statics).SetValue(null, false);
		typeof(DailyQuestsManager).GetField("lastDailyQuestEndTime", Statics).SetValue(null, 0L);
		typeof(DailyQuestsManager).GetField("lastWatchVideosQuestEndTime", Statics).SetValue(null, 0L);
	}

	/// <summary>
	/// Desc holds the %value% placeholder, which a drawn quest fills with its target; the reward
	/// defaults to 1.
	/// </summary>
	private static QuestConfigData Config(string id, DailyQuestType type, int bucket, string param, float reward = 1f)
	{
		return new QuestConfigData { Id = id, QuestType = type.ToString(), BucketId = bucket, Params = param, Reward = reward, Desc = "Do it %value% times" };
	}

	/// <summary>
	/// Keyed by Id, so a repeated Id replaces the earlier config.
	/// </summary>
	private static void WithConfig(params QuestConfigData[] quests)
	{
		var dict = new Dictionary<string, QuestConfigData>();
		foreach (var q in quests) dict[q.Id] = q;
		QuestsWrapper.CurrQuestsDict = dict;
	}

	/// <summary>A saved quest set in the daily quest file's format.</summary>
	private static void SavedSet(long endTime, params string[] quests)
	{
		var obj = new JSONObject();
		// "ldqet" is the set's end time. The quests are joined by "[*]", and the other flags are
		// written false.
		obj.AddField("ldqet", endTime);
		obj.AddField("lwvqet", 0L);
		obj.AddField("dq", string.Join("[*]", quests));
		obj.AddField("mqbi", false);
		obj.AddField("sapog", false);
		obj.AddField("dqs", false);
		obj.AddField("sqcnd", false);
		Util.WriteTextToFile("dailyQuests.dat", obj.Print(false));
	}

	/// <summary>
	/// Writes one quest in the file's field order: id, type, description, progress, target, the two
	/// misc fields, reward and status. The fields are joined by "[#]", with a fixed last field.
	/// </summary>
	private static string Quest(string id, DailyQuestType type, int progress, int target, string miscProgress, string miscTarget, int reward, DailyQuest.Status status)
	{
		return string.Join("[#]", id, type.ToString(), "desc", progress.ToString(), target.ToString(), miscProgress, miscTarget, reward.ToString(), status.ToString(), "127");
	}

	[Fact]
	public void NewDayGivesThreeQuestsWhoseProgressAndClaimPayCoins()
	{
		WithConfig(Config("games", DailyQuestType.dailyWarsStartGame, 125, "2", 2f),
			Config("watch", DailyQuestType.dailyWarsWatchToEarn, 126, "1"),
			Config("dw", DailyQuestType.dailyWarsCoverDW, 127, "2:4"));
		try
		{
			var quests = DailyQuestsManager.GetCurrentDailyQuests();
			Assert.Equal(3, quests.Count);
			// Params "2" becomes the target and fills the description's %value%.
			Assert.Equal(2, quests[DailyQuestType.dailyWarsStartGame].target);
			Assert.Equal("Do it 2 times", quests[DailyQuestType.dailyWarsStartGame].desc);
			// The cover quest's "2:4" gives a target of 2.
			Assert.Equal(2, quests[DailyQuestType.dailyWarsCoverDW].target);

			DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsStartGame);
			// One game out of two leaves the quest in progress, so nothing is waiting to be
			// claimed yet.
			Assert.False(DailyQuestsManager.AreDailyQuestsUnclaimed());
			DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsStartGame);
			Assert.Equal(DailyQuest.Status.COMPLETED, quests[DailyQuestType.dailyWarsStartGame].status);
			Assert.True(DailyQuestsManager.CanShowDqAutoPopupVar1());

			DailyQuestsManager.GrantRewardAndUpdateQuestStatus(DailyQuestType.dailyWarsStartGame);
			// Claiming pays into the economy that was loaded at zero, leaving 10 coins.
			Assert.Equal(10, Economy.TotalCash);
			DailyQuestsManager.Save();

			// Forgetting after Save makes the reload below come from the file, which keeps the
			// claimed status and the quest id.
			ForgetQuests();
			var reloaded = DailyQuestsManager.GetCurrentDailyQuests();
			Assert.Equal(3, reloaded.Count);
			Assert.Equal(DailyQuest.Status.CLAIMED, reloaded[DailyQuestType.dailyWarsStartGame].status);
			Assert.Equal("games", reloaded[DailyQuestType.dailyWarsStartGame].questId);
		}
		finally
		{
			QuestsWrapper.CurrQuestsDict = new Dictionary<string, QuestConfigData>();
		}
	}

	[Fact]
	public void WordOfTheDayFillsItsLettersOnceEach()
	{
		SavedSet(PSUtil.GetCurrentTimestamp() + 3600,
			Quest("wotd", DailyQuestType.dailyWarsFormWotd, 0, 5, "_____", "LEVEL", 20, DailyQuest.Status.IN_PROGRESS));
		var quest = DailyQuestsManager.GetCurrentDailyQuests()[DailyQuestType.dailyWarsFormWotd];

		// Each letter of the word played fills at most one matching blank. "EEL" fills L in the
		// first place and E in the second and fourth, giving "LE_E_" and progress 3. "VOLT" then
		// fills V and the last L, while O and T fill nothing.
		DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFormWotd, 1, "EEL");
		Assert.Equal("LE_E_", quest.miscProgress);
		Assert.Equal(3, quest.curProgress);

		DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFormWotd, 1, "VOLT");
		Assert.Equal("LEVEL", quest.miscProgress);
		Assert.Equal(DailyQuest.Status.COMPLETED, quest.status);

		// Its panel, as the host builds it, shows a tile for each letter of the word, and no other.
		var panel = (DailyQuestPanel)Prefabs.Blank(new GameObject("DailyQuestPanel"), typeof(DailyQuestPanel));
		panel.init(quest, panel.transform, null);
		Assert.Equal(new[] { "L", "E", "V", "E", "L" }, panel.GetComponentsInChildren<LetterTileDisplayTile>().Select(tile => ((TMPro.TMP_Text)GameWorld.Get(tile, "letterText")).text));
	}

	[Fact]
	public void CountedQuestsAddUpToTheirTargetAndScoreQuestNeedsOneWord()
	{
		SavedSet(PSUtil.GetCurrentTimestamp() + 3600,
			Quest("tiles", DailyQuestType.dailyWarsPlayTiles, 0, 8, "", "", 20, DailyQuest.Status.IN_PROGRESS),
			Quest("word", DailyQuestType.dailyWarsFormWordWithScore, 0, 30, "", "", 20, DailyQuest.Status.IN_PROGRESS));
		var quests = DailyQuestsManager.GetCurrentDailyQuests();

		// Two plays of five tiles stop at the target of 8 rather than reaching 10.
		DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsPlayTiles, 5);
		DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsPlayTiles, 5);
		Assert.Equal(8, quests[DailyQuestType.dailyWarsPlayTiles].curProgress);
		Assert.Equal(DailyQuest.Status.COMPLETED, quests[DailyQuestType.dailyWarsPlayTiles].status);

		// The score quest counts a single word at its target or above: 29 leaves it at zero, and
		// 31 completes it at once.
		DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFormWordWithScore, 29);
		Assert.Equal(0, quests[DailyQuestType.dailyWarsFormWordWithScore].curProgress);
		DailyQuestsManager.UpdateDailyQuestProgress(DailyQuestType.dailyWarsFormWordWithScore, 31);
		Assert.Equal(DailyQuest.Status.COMPLETED, quests[DailyQuestType.dailyWarsFormWordWithScore].status);
	}

	[Fact]
	public void ExpiredSetPaysUnclaimedRewardsAndAvoidsItsQuestTypes()
	{
		// This saved set ended a minute ago, so loading replaces it.
		SavedSet(PSUtil.GetCurrentTimestamp() - 60,
			Quest("a", DailyQuestType.dailyWarsStartGame, 2, 2, "", "", 40, DailyQuest.Status.COMPLETED),
			Quest("b", DailyQuestType.dailyWarsCoverDW, 0, 2, "", "", 20, DailyQuest.Status.IN_PROGRESS),
			Quest("c", DailyQuestType.dailyWarsPlayTiles, 0, 8, "", "", 20, DailyQuest.Status.CLAIMED));
		WithConfig(Config("games", DailyQuestType.dailyWarsStartGame, 125, "2"),
			Config("random", DailyQuestType.dailyWarsStartRandomGame, 125, "1"),
			Config("watch", DailyQuestType.dailyWarsWatchToEarn, 126, "1"),
			Config("dw", DailyQuestType.dailyWarsCoverDW, 127, "2:4"),
			Config("tl", DailyQuestType.dailyWarsCoverTL, 127, "1:3"));
		try
		{
			var quests = DailyQuestsManager.GetCurrentDailyQuests();

			// Only the completed, unclaimed quest's 40 coins are paid; the claimed quest and the
			// one in progress pay nothing.
			Assert.Equal(40, Economy.TotalCash);
			// The new set takes one config from each bucket (125, 126, 127). It passes over
			// start-game and cover-DW because the expired set held those types.
			Assert.Equal(new[] { DailyQuestType.dailyWarsStartRandomGame, DailyQuestType.dailyWarsWatchToEarn, DailyQuestType.dailyWarsCoverTL },
				new List<DailyQuestType>(quests.Keys).ToArray());
		}
		finally
		{
			QuestsWrapper.CurrQuestsDict = new Dictionary<string, QuestConfigData>();
		}
	}
}
