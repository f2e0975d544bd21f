using UnityEngine;
using Xunit;

public class ProfileTests : GameRulesTest
{
	[Fact]
	public void BotProfileIsBuiltFromTheBotTableAndCached()
	{
		var pd = ProfileManager.GetProfileData("%BOT%");

		Assert.Equal(Constants.GET_BOT_INFO(-1)["name"], pd.Name);
		Assert.Same(pd, ProfileManager.GetProfileData("%BOT%"));
		Assert.False(pd.isOnline()); // the solo bot never shows online
	}

	[Fact]
	public void PlayerIsOnlineWhileTheirLastSyncIsRecent()
	{
		var pd = new ProfileData("p9");
		ProfileManager.GetProfileData("%BOT%");
		ProfileManager.profileMap["p9"] = pd;
		long now = PSUtil.GetCurrentTimestamp();

		ProfileManager.UpdateLastSyncForUser("p9", now - Runtime.OnlineInterval * 60 - 5);
		Assert.False(pd.isOnline());
		ProfileManager.UpdateLastSyncForUser("p9", now);
		Assert.True(pd.isOnline());
		ProfileManager.UpdateLastSyncForUser("p9", now - 10000);
		Assert.Equal(now, pd.LastSync);
	}
}
