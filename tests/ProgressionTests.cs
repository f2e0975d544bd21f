using Xunit;

public class ProgressionTests : GameTest
{
	[Fact]
	public void LevelHintShowsWhileEnoughPointsAreNeededAndWaitsItsMovesAfterAReset()
	{
		// A fresh run: no reset of the move count yet.
		typeof(PlayerLevelProgressionNotif).GetField("showNotifAfterOneMove", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		LevelProgressionManager.CurrentLevel = 3;
		LevelProgressionManager.NextLevelTarget = 100;
		int margin = PlayerLevelProgressionNotif.NotifXp, moves = PlayerLevelProgressionNotif.NotifMoveCount[1];

		LevelProgressionManager.CurrentLevelProgress = 100 - margin;
		Assert.False(PlayerLevelProgressionNotif.CanShowNotif());
		LevelProgressionManager.CurrentLevelProgress = 100 - margin - 1;
		Assert.True(PlayerLevelProgressionNotif.CanShowNotif());

		PlayerLevelProgressionNotif.ResetMoveCount();
		PlayerLevelProgressionNotif.moveCount = moves - 1;
		Assert.False(PlayerLevelProgressionNotif.CanShowNotif());
		PlayerLevelProgressionNotif.moveCount = moves;
		Assert.True(PlayerLevelProgressionNotif.CanShowNotif());
	}
}
