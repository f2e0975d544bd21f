/*
 * Checks how BotMoveManager applies a bot's move to a MultiPlayerGame and when it schedules a
 * smart bot's turn. NewGame makes a game with a two-word dictionary and sets the bot's rack
 * directly, so each test knows which letters the bot holds.
 */
using System.Linq;
using Xunit;

public class BotMoveTests : FreshStartTest
{
	static MultiPlayerGame NewGame(string botRack)
	{
		GameWorld.Dictionary("cat", "quiz");
		GameWorld.UI();
		var game = new MultiPlayerGame();
		game.CreateNewGame("p1_opponent", "", "Opponent", GRIDTYPE.WxW, false, 0);
		game.BotRack = botRack;
		return game;
	}

	[Theory]
	[InlineData("CATQQQQ", "CAT", "CAT")]
	[InlineData("*ATQQQQ", "CAT", "*AT")]   // a letter the rack lacks is played with the blank
	public void BotMoveGoesOnBoardFromItsRackAndScoresForOpponent(string rack, string word, string fromRack)
	{
		var game = NewGame(rack);
		var bots = GameWorld.Add<BotMoveManager>();
		int centre = (game.GridDim - 1) / 2;
		int bag = game.LetterBag.Sum();
		int score = int.Parse(game.Player2Info["sc"]);
		int turn = game.TurnCount;
		// CAT goes across from the centre; for example, a 15-wide grid gives a centre of 7. The
		// score of 12 goes to player two, and three letters leave the bag to refill the rack to
		// seven. The turn then advances, with the opponent as last player.
		var move = new Move { Word = word.ToLower(), X = centre, Y = centre, IsAcross = true, Score = 12 };

		string played = bots.UpdateGameWithMove(ref game, move);

		Assert.Equal(fromRack, played);
		Assert.Equal(word, new string(Enumerable.Range(0, 3).Select(i => game.GridMatrix[centre, centre + i]).ToArray()));
		Assert.Equal(score + 12, int.Parse(game.Player2Info["sc"]));
		Assert.Equal(7, game.BotRack.Length);
		Assert.Equal(bag - 3, game.LetterBag.Sum());
		Assert.Equal(game.Player2RefId, game.LastPlayedBy);
		Assert.Equal(turn + 1, game.TurnCount);
	}

	[Fact]
	public void SmartBotsMoveIsScheduledOnceItsAnimationsWereAllShown()
	{
		GameWorld.UI();
		int shown = Game.BotAnimShown;
		Game.BotAnimShown = Runtime.BotAnimToShow + 1;   // the player has seen all the smart bot's animations
		var game = new MultiPlayerGame();
		game.CreateNewGame("%BOT%", "", "Smart Bot", GRIDTYPE.WxW, false, 0);
		game.Bot = true;
		game.LastPlayedBy = UserWrapper.SyncId;
		var bots = GameWorld.Add<BotMoveManager>();
		BotMoveManager.gamesToPerform.Add(game);
		try
		{
			// With every animation seen, the bot's reply is scheduled as a local notification for
			// this game.
			bots.CheckAndPerformBotMoves();

			Assert.True(LocalNotifHandler.instance.CheckIfGameNotifScheduled(game.GameId));
		}
		finally { Game.BotAnimShown = shown; }
	}

	[Fact]
	public void BotPassesWhenNoMoveWasFound()
	{
		var game = NewGame("CATQQQQ");
		var bots = GameWorld.Add<BotMoveManager>();

		// A Word of "-1" means no move was found. Applying it returns "pass" and leaves the rack
		// unchanged.
		var move = bots.GetBotMove(game);

		Assert.Equal("-1", move.Word);
		Assert.Equal("pass", bots.UpdateGameWithMove(ref game, move));
		Assert.Equal("CATQQQQ", game.BotRack);
	}
}
