using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerLevelTests : ServerValuesTest
{
	public PlayerLevelTests()
	{
		PlayerPrefs.SetInt("D0_FTUE_FLOW", 0);
		ServerValues.Experiment("player_level_progression", 1);
		ServerValues.Runtime("player_level_progression_A", "4:100$200$300:200:300:500:1000:30$25$20:1:2$2:1$2:1:3:200");
		PrivateFields.SetStatic(typeof(Game), "totalTurnCount", 0);
		PrivateFields.SetStatic(typeof(LevelProgressionManager), "_instance", null);
		LevelProgressionManager.CurrentLevel = -1;
		LevelProgressionManager.CurrentLevelProgress = 0;
		LevelProgressionManager.NextLevelTarget = 0;
	}

	[Fact]
	public void MoveXpFillsFirstLevelInFixedStepsThenCarriesOverLevels()
	{
		for (int i = 0; i < 3; i++) LevelProgressionManager.GrantXP(7, "move");
		Assert.Equal(0, LevelProgressionManager.CurrentLevel);
		Assert.Equal(60f, LevelProgressionManager.CurrentLevelProgress);

		LevelProgressionManager.GrantXP(7, "move");
		Assert.Equal(1, LevelProgressionManager.CurrentLevel);
		Assert.Equal(100f, LevelProgressionManager.NextLevelTarget);
		Assert.False(LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockQC));

		LevelProgressionManager.GrantXP(150, "move");
		Assert.Equal(2, LevelProgressionManager.CurrentLevel);
		Assert.Equal(50f, LevelProgressionManager.CurrentLevelProgress);
		Assert.Equal(200f, LevelProgressionManager.NextLevelTarget);
		Assert.True(LevelProgressionManager.CheckIfRewardUnlocked(LevelReward.UnlockQC));
		Assert.Equal(178f, LevelProgressionManager.ManagerData.TotalUserXP);
		Assert.True(LevelProgressionManager.ManagerData.ShowLevelUpScreen);
	}

	[Fact]
	public void NoXpWhileTheFeatureIsOff()
	{
		ServerValues.Experiment("player_level_progression", 0);

		LevelProgressionManager.GrantXP(50, "move");

		Assert.Equal(-1, LevelProgressionManager.CurrentLevel);
	}
}

/// <summary>
/// Player levels on the board, from the host's start with the servers' stand-in.
/// </summary>
public class PlayerLevelUpTests : StateRestoringTest
{
	// From the host's start, a returning player last here yesterday (not back after days away, whose first moves show no
	// popups), at level 0, with the power-up card seen and no daily quest done, plays against the bot by taps: a move that
	// gains no level shows no level-up screen; one move short of level 1, that move brings the level-up screen up on the board.
	[Fact]
	public void AMoveThatGainsALevelShowsTheLevelUpScreenOnTheBoard()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		string id = StartTests.SaveReturningPlayer(60, ("%BOT%", g => { }))[0].GameId;
		Game.LastLaunchTime = PSUtil.GetCurrentTimestamp() - 86400;
		Game.MiniPowerupCardSeen = true;
		Game.SaveGameData();
		SharedFixture.SetStatic(typeof(LevelProgressionManager), "_instance", null);
		LevelProgressionManager.CurrentLevel = 0;
		LevelProgressionManager.IsEnabled(true);
		LevelProgressionManager.Save();
		SharedFixture.SetStatic(typeof(DailyQuestsManager), "dailyQuests", new System.Collections.Generic.Dictionary<DailyQuestType, DailyQuest>());
		string exceptions = StartTests.RunStart("the home list with player levels on", () => StartTests.Home() && LevelProgressionManager.IsFeatureOn);
		var game = UIController.ymList.Find(g => g.GameId == id);
		exceptions += HomeListAndBoardTests.OpenBoard(game);
		LevelProgressionManager.NextLevelTarget = LevelProgressionConstants.ProgressionMapData[1].XpNeeded;
		LevelProgressionManager.CurrentLevelProgress = 0;
		bool LevelUp() => Object.FindObjectsOfType<LevelUpScreen>().Any(s => s.gameObject.activeInHierarchy);
		bool Free(int turn) => game.TurnCount == turn && !GameController.data.paused && UIController.instance.eventSystem.activeSelf
			&& !PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen() && game.MovesComputedForTurn == turn && game.PossibleMoves.Count > 0;

		exceptions += StartTests.RunFrames("the board free for the first move", () => Free(0));
		StartTests.Move(game);
		exceptions += StartTests.RunFrames("the bot's reply and the board free for the next move, with no popup on it", () => Free(2));
		Assert.False(LevelUp());
		Assert.Equal(0, LevelProgressionManager.CurrentLevel);
		LevelProgressionManager.CurrentLevelProgress = LevelProgressionManager.NextLevelTarget - 1;
		StartTests.Move(game);
		exceptions += StartTests.RunFrames("the level-up screen after the move that gains level 1", LevelUp);

		Assert.True(exceptions == "", exceptions);
		Assert.Equal(1, LevelProgressionManager.CurrentLevel);
		Assert.True(PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)));
	}

	// From the host's start, a returning player at level 2 taps the level button on the home list: each panel of the level map
	// shows its own level number in its own parts.
	[Fact]
	public void EachPanelOfTheLevelMapShowsItsOwnLevelNumber()
	{
		using var server = new GameServer.Server(TestServers.Root, Constants.GAME_SERVER);
		StartTests.SaveReturningPlayer();
		SharedFixture.SetStatic(typeof(LevelProgressionManager), "_instance", null);
		LevelProgressionManager.CurrentLevel = 2;
		LevelProgressionManager.IsEnabled(true);
		LevelProgressionManager.Save();
		string exceptions = StartTests.RunStart("the home list with player levels on", () => StartTests.Home() && LevelProgressionManager.IsFeatureOn);
		Pointer.Press(EventAndSocialScreensTests.Stored(Object.FindObjectOfType<MpGameListHeader>(), nameof(MpGameListHeader.ShowLevelProgressionScreen)));
		exceptions += StartTests.RunFrames("the level map", () => PSScreenManager.IsTopTweenedScreenOfType(typeof(LevelProgressionScreen)));
		var panels = Object.FindObjectOfType<LevelProgressionScreen>().GetComponentsInChildren<LevelPanel>();
		string Number(LevelPanel p) => string.Join(",", p.gameObject.GetComponentsInChildren<WELREREN.WELRERENText>().Select(t => t.text).Where(t => t != "" && t.All(char.IsDigit)));

		Assert.Equal(Enumerable.Range(1, LevelProgressionConstants.ProgressionMapData.Count).Reverse().Select(l => l.ToString()), panels.Select(Number));
		Assert.True(exceptions == "", exceptions);
	}
}
