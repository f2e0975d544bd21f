/*
 * With no friends or players to choose from, GetMOTD returns a type 3 pick whose RefId is kept in
 * MotdRidString, and returns the same object again on repeat. After a reset, restoring only
 * MotdRidString and MotdLastSync rebuilds a pick with the same id and name.
 */
using Xunit;

public class MatchOfTheDayTests : ServerValuesTest
{
	[Fact]
	public void WithoutFriendsOrPlayersABotIsPickedAndKeptForTheInterval()
	{
		UserWrapper.SyncId = "me";
		ServerValues.Controller();
		MatchOfTheDay.ResetMOTDLocalData();

		var pick = MatchOfTheDay.GetMOTD();

		Assert.Equal(3, pick.TypeOfFriend);
		Assert.Contains(pick.RefId, MatchOfTheDay.MotdRidString);
		Assert.Same(pick, MatchOfTheDay.GetMOTD());

		string saved = MatchOfTheDay.MotdRidString;
		long lastSync = MatchOfTheDay.MotdLastSync;
		MatchOfTheDay.ResetMOTDLocalData();
		MatchOfTheDay.MotdRidString = saved;
		MatchOfTheDay.MotdLastSync = lastSync;
		var reloaded = MatchOfTheDay.GetMOTD();

		Assert.Equal(pick.RefId, reloaded.RefId);
		Assert.Equal(pick.Name, reloaded.Name);
	}
}
