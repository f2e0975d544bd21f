using System.Linq;
using Xunit;

/// <summary>
/// Two players on the servers' stand-in: a move one player's device sends reaches the other player's device.
/// </summary>
public class GameServerTests : GameRulesTest
{
	// One device plays both parts: the first player's move goes out with the game's own sync, then the device,
	// signed in as the opponent, fetches its open games and gets the game with that move, its turn to play.
	[Fact]
	public void AMoveSentByOnePlayerReachesTheOther()
	{
		using var server = new GameServer.Server(Constants.GAME_SERVER);
		var game = NewGame("CATUUUU");
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());
		GameWorld.RunUntil("the game's id from the servers", () => !game.GameId.Contains("nogid"));

		UserWrapper.SyncId = Opp;
		MultiPlayerGame.GetOpenMultiPlayerGamesData(0, true);
		GameWorld.RunUntil("the game on the opponent's list", () => UIController.instance.mlGameList.Any(g => g != game && g.GameId == game.GameId));

		var received = UIController.instance.mlGameList.Single(g => g.GameId == game.GameId);
		Assert.NotSame(game, received);
		Assert.Equal('C', received.GridMatrix[7, 6]);
		Assert.Equal(Me, received.LastPlayedBy);
		Assert.Equal("10", received.Player1Info["sc"]);
		Assert.True(received.CheckIfSelfTurn());
		Assert.Equal(game.BotRack, received.Rack);
	}
}
