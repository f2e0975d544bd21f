/*
 * Checks head-to-head stats per opponent. Stats are downloaded, finished games are added, and the
 * result is saved, reset and reloaded. A failed fetch should flag a retry except on access denied.
 * The constructor clears folders and local stats before each test.
 */
using UnityEngine;
using Xunit;

public class HeadToHeadStatsTests : AppShellTest
{
	public HeadToHeadStatsTests()
	{
		AppShellTestScene.FreshFolders();
		UserWrapper.SyncId = "me";
		VersusStatManager.ResetLocalInformation();
	}

	private static MultiPlayerGame FinishedGame(int status, string selfScore, string oppScore)
	{
		var game = new MultiPlayerGame { Player1RefId = "me", Player2RefId = "bob", GameStatus = status, GameOver = true, TurnCount = 10 };
		game.Player1Info["sc"] = selfScore;
		game.Player2Info["sc"] = oppScore;
		return game;
	}

	[Fact]
	public void StatsFetchedFromStorageAddUpFinishedGamesAndSurviveReload()
	{
		new GameObject("LoadImage").AddComponent<LoadImage>();
		// The asserts fix the fields: bob starts with scores 100 and 80, 2 games and 1 win each.
		VersusStatManager.DownloadVersusStatsCallback("50:\nbob:Suggested:100:80:2:1:1:5:5", "");

		// With the user as player 1, WonP1 counts as a self win and WonP2 as an opponent win.
		VersusStatManager.UpdateVersusStats(FinishedGame(GameStatus.WonP1, "300", "250"), "bob");
		VersusStatManager.UpdateVersusStats(FinishedGame(GameStatus.WonP2, "200", "260"), "bob");
		VersusStatManager.Save();
		// Resetting before Load proves the totals come back from what Save wrote.
		VersusStatManager.ResetLocalInformation();
		VersusStatManager.Load();

		var stat = VersusStatManager.GetVersusStatObject("bob");
		// 2 + 2 = 4 games, self score 100 + 300 + 200 = 600 and opponent score 80 + 250 + 260 =
		// 590.
		Assert.Equal(4, stat.TotalGames);
		Assert.Equal(2, stat.TotalSelfWins);
		Assert.Equal(2, stat.TotalOppWins);
		Assert.Equal(600, stat.TotalSelfGameScore);
		Assert.Equal(590, stat.TotalOppGameScore);
		Assert.Null(VersusStatManager.GetVersusStatObject("carol"));
	}

	/// <summary>
	/// Code 500 sets the retry flag and code 403 leaves it unset.
	/// </summary>
	[Theory]
	[InlineData(500, true)]
	[InlineData(403, false)]
	public void FailedFetchIsFlaggedForRetryUnlessAccessIsDenied(long code, bool flagged)
	{
		VersusStatManager.VersusStatsFailureCallback(code, "error");

		Assert.Equal(flagged, PlayerPrefs.HasKey(VersusStatManager.VSTAT_FAILURE_FLAG));
	}
}
