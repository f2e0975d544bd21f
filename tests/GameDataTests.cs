/*
 * Checks the online dictionary's cache and file, and that a mini game uses the 9 by 9 board. The
 * dictionary test looks a word up before and after a server reply, and the board test opens the
 * game and places a word before applying the turn.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameDataTests : GameRulesTest
{
	[Fact]
	public void DictionaryReplyIsCachedSavedAndServedLocally()
	{
		WordInstance shown = null;
		OnlineDictionaryManager.OnUiRefreshDataFetch = w => shown = w;
		// With no reply yet, an unknown word has no meaning.
		Assert.Null(OnlineDictionaryManager.GetMeaningForWord("zzz")); // reads the local cache first
		OnlineDictionaryManager.ResponseHandler(@"{""s"":true,""d"":{""wordData"":""{\""wd\"":\""tat\"",\""nt\"":\""a rough knot\""}""}}");
		OnlineDictionaryManager.SaveWordDataLocally();

		Assert.Equal("tat", shown.Wotd);
		// Looking up "TAT" finds the entry stored as "tat", so the lookup ignores case.
		var cached = OnlineDictionaryManager.GetMeaningForWord("TAT");
		Assert.Equal("tat", cached.Wotd);
		Assert.Equal("a rough knot", cached.Note);
		Assert.Single(Directory.GetFiles(Application.persistentDataPath, ".onlineDictionaryData.txt", SearchOption.AllDirectories));
	}

	[Fact]
	public void MiniGameUsesTheNineByNineBoardAndItsBag()
	{
		Game.TotalGamesCreated = 3;
		var game = new MultiPlayerGame();
		game.CreateNewGame(Opp, "", "Opponent", GRIDTYPE.MINI_9);
		// CAT is placed along row 4 from column 3, so C lands at [4,3], A at [4,4] and T at [4,5].
		// The asserts check A on [4,4] and 81 = 9 × 9 slots.
		PutRack(game, "CATUUUU");
		Open(game);
		Place("CAT", 4, 3);

		Assert.StartsWith("m9_", game.GameId);
		Assert.Equal(81, board.BoardSlots.Count);
		Assert.True(board.CheckForValidWord(), board.PlacementError);
		Assert.True(board.ApplyTurn());
		Assert.Equal('A', game.GridMatrix[4, 4]);
	}
}
