/*
 * Checks how a runtime sync reply is applied. A successful reply parses the runtime string into
 * the static Runtime values, saves it to runtime3.dat, records the server time and raises
 * OnRuntimesLoaded. A reply marked failed changes nothing.
 */
using Xunit;

public class RuntimeConfigTests : StateRestoringTest
{
	[Fact]
	public void SyncReplyStoresRuntimesSavesThemAndRaisesLoaded()
	{
		SharedFixture.FreshSaves();
		bool loaded = false;
		GameEvents.OnRuntimesLoaded = () => loaded = true;

		long serverTime = SharedFixture.Now + 1000;
		// Within resp_time, the second point value (50) becomes silver, the fourth (150) the bonus
		// level, and the fourth penalty (5) the forfeit, as the asserts read back.
		SharedFixture.SyncRuntimes("popup_cd,240;;resp_time,20#50#100#150:1#2#3#5#4", serverTime);

		Assert.True(loaded);
		Assert.Equal(serverTime, Game.ServerTime);
		Assert.Equal(240, Runtime.PopupCooldown);
		Assert.Equal(50, Runtime.RespTimeSilverPoints);
		Assert.Equal(150, Runtime.RespTimeBonusLevelPoints);
		Assert.Equal(5, Runtime.RespTimePenaltyForfeitGame);
		string saved = Util.LoadTextFromFile("runtime3.dat", true);
		Assert.Contains("popup_cd", saved);
	}

	[Fact]
	public void FailedSyncReplyKeepsTheRuntimes()
	{
		SharedFixture.SyncRuntimes("popup_cd,300");
		bool loaded = false;
		GameEvents.OnRuntimesLoaded = () => loaded = true;

		// The reply carries "s":false, so its popup_cd of 1 must not replace the 300 set above,
		// and no loaded event fires.
		RuntimeWrapper.RespHandler("{\"a\":\"sync\",\"s\":false,\"d\":{\"runtime\":\"{\\\"r\\\":\\\"popup_cd,1\\\"}\",\"lastSync\":\"5\"}}");

		Assert.False(loaded);
		Assert.Equal(300, Runtime.PopupCooldown);
	}
}
