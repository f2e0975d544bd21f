/*
 * Drives LocalSessionDataManager's static state. The random-invite popup is refused after two
 * clicks and allowed after three. After a 1.5 cooldown is saved and reloaded, four clicks are
 * refused and reqdRandomOpponentCLicks reads 4. The scam check counts the words from scam_wl,
 * split on ^, against scammer_word_count.
 */
using Xunit;

public class LocalSessionTests : ServerValuesTest
{
	[Fact]
	public void RandomInviteNeedsClicksAndADayAndItsCooldownSurvivesRestart()
	{
		LocalSessionDataManager.LoadLocalData();
		LocalSessionDataManager.IncrementRandomOpponentClicks();
		LocalSessionDataManager.IncrementRandomOpponentClicks();
		Assert.False(LocalSessionDataManager.CanShowRandomInvitePopup());
		LocalSessionDataManager.IncrementRandomOpponentClicks();
		Assert.True(LocalSessionDataManager.CanShowRandomInvitePopup());
		LocalSessionDataManager.UpdateRandomInviteClickCooldown(1.5);
		LocalSessionDataManager.SaveLocalData();

		LocalSessionDataManager.LoadLocalData();
		for (int i = 0; i < 4; i++) LocalSessionDataManager.IncrementRandomOpponentClicks();

		Assert.False(LocalSessionDataManager.CanShowRandomInvitePopup());
		Assert.Equal(4L, PrivateFields.GetStatic(typeof(LocalSessionDataManager), "reqdRandomOpponentCLicks"));
	}

	[Theory]
	[InlineData(new[] { "CASH now", "cash cash", "send cash" }, true)]
	[InlineData(new[] { "cash", "paypal", "western union" }, false)]
	[InlineData(new[] { "cash", "paypal", "western union", "paypal cash" }, true)]
	public void ScammerTripsOnOneWordOverTheLimitOrFiveInAll(string[] messages, bool scammer)
	{
		UserWrapper.SyncId = "me";
		Game.IsScammer = false;
		ServerValues.Runtime("scam_wl", "cash^paypal^western union");
		ServerValues.Runtime("scammer_word_count", "2");
		ServerValues.Controller().messenger = Messenger.getMessenger();
		LocalSessionDataManager.LoadLocalData();

		foreach (var m in messages) LocalSessionDataManager.RunScammersCheck(m);

		Assert.Equal(scammer, LocalSessionDataManager.CheckIfScammer());
	}
}
