using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerupTests : GameRulesTest
{
	[Fact]
	public void PurchaseSpendsItsPriceAndGrantsThree()
	{
		Economy.AddCash(500);
		int cash = Economy.TotalCash, price = PowerupDataManager.GetPowerupPurchaseValue(PowerupTypes.WordRadar);
		Assert.True(price > 0);

		PowerupDataManager.PowerupPurchased(PowerupTypes.WordRadar);

		Assert.Equal(cash - price, Economy.TotalCash);
		Assert.Equal(3, Game.PowerupWordRadarCount);
		Assert.Equal(0, Game.PowerupSuperSwapCount);
	}

	[Fact]
	public void ANewPlayersFirstBoardGrantsTheStarterPowerupsAndCoinsOnce()
	{
		int cash = Economy.TotalCash;
		var game = NewGame("CATUUUU");
		int granted = Game.PowerupSuperSwapCount;
		Game.PowerupSuperSwapCount = 0;
		Game.PowerupWordRadarCount = 0;
		board.UpdateGameBoard(game);

		Assert.Contains(granted, new[] { PowerupDataManager.POWERUP_START_COUNT, PowerupDataManager.POWERUP_START_COUNT_PLP });
		Assert.Equal(0, Game.PowerupSuperSwapCount);
		Assert.Equal(cash + Economy.CASH_START_VALUE, Economy.TotalCash);
	}

	[Fact]
	public void AllianceLaysTheBestWordOnTheBoardAndSpendsOne()
	{
		Game.PowerupAllianceCount = 2;
		var game = NewGame("CATSUUU");
		board.AlliancePowerupApplied(false);

		Assert.Equal(1, Game.PowerupAllianceCount);
		Assert.Equal(game.TurnCount, game.powerupAllianceTurn);
		Assert.True(board.IsPlacementValid);
		Assert.Contains(board.WordsFormed.Keys.Single(), new[] { "CATS", "ACTS" });
	}

	[Fact]
	public void SuperSwapChangesTheWholeRackWithoutUsingTheTurn()
	{
		Game.PowerupSuperSwapCount = 1;
		var game = NewGame("UUUUVVW");
		int left = game.GetTilesLeftCount();
		board.ApplySuperSwap();

		Assert.Equal(0, Game.PowerupSuperSwapCount);
		Assert.Equal(7, board.UITiles.Count(t => t.GetComponent<UITile>().Letter != ""));
		Assert.True(game.CheckIfSelfTurn());
		Assert.Equal(left, game.Alphabet.LettersFeed.Count);
	}

	[Fact]
	public void WordRadarMarksTheEmptySlotsOfTheBestMoves()
	{
		Game.PowerupWordRadarCount = 1;
		var game = NewGame("CATSUUU");
		board.WordRadarSelected();

		Assert.Equal(0, Game.PowerupWordRadarCount);
		Assert.Contains(7 * 15 + 7, game.wordRadarSlotIds);
		Assert.InRange(game.wordRadarSlotIds.Count, 4, 12);

		// CAT, then A under its T. The search lists TA across at (8,7) twice; the radar marks the best three moves: AT and TA, their
		// T at (8,7), and TAT, its T at (9,8).
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());
		game.LastPlayedBy = Opp;
		PutRack(game, "AUUUVVW");
		board.UpdateGameBoard(game);
		Drop(Tile("A"), 8 * 15 + 8);
		Assert.True(board.ApplyTurn());
		game.LastPlayedBy = Opp;
		PutRack(game, "TUUUVVW");
		board.UpdateGameBoard(game);
		board.WordRadarSelected();
		Assert.Equal(new[] { 8 * 15 + 7, 9 * 15 + 8 }, game.wordRadarSlotIds.OrderBy(id => id));
	}

	[Fact]
	public void MysteryBoxesAreCountedByKindAndUsed()
	{
		Game.MysteryBoxList = new List<int>();   // a new player's: no box stored yet
		Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.SILVER, "test");
		Game.MysteryBox.MysteryBoxEarned(MysteryBox.Mbox.SILVER, "test");
		Game.MysteryBox.MysteryBoxUsed(MysteryBox.Mbox.SILVER);
		Game.MysteryBox.MysteryBoxUsed(MysteryBox.Mbox.GOLD);

		Assert.Equal(new[] { 0, 1, 0 }, Game.MysteryBoxList);
	}
}
