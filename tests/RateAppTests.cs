using UnityEngine;
using Xunit;

public class RateAppTests : StateRestoringTest
{
	private const long Day = 86400;

	// rated/cooldown: the player's last answer; since: seconds since it; olderBuild: the answer came on an older build.
	[Theory]
	[InlineData(false, false, 0, false, 2, true)]         // no answer yet, even session: ask
	[InlineData(false, false, 0, false, 3, false)]        // odd session: not now
	[InlineData(false, true, 1 * Day, false, 2, false)]   // closed a day ago: still cooling down
	[InlineData(true, false, 4 * Day, true, 2, true)]     // rated on an older build, over three days ago: ask again
	[InlineData(true, false, 4 * Day, false, 2, false)]   // rated on this build: never again
	[InlineData(true, false, 1 * Day, true, 2, false)]    // rated on an older build but too recently
	public void RatePromptAsksByAnswerCooldownBuildAndSession(bool rated, bool cooldown, long since, bool olderBuild, int session, bool asks)
	{
		SharedFixture.UIController();
		RatePopupV2.instance = null;
		Game.Rated = rated;
		Game.RateCoolDown = cooldown;
		Game.RateCoolDownTime = SharedFixture.Now - since;
		Game.OldbuildVersion = Util.GetVersionCode() - (olderBuild ? 1 : 0);
		Game.SessionCount = session;
		PlayerPrefs.SetInt("VIEW", 4);

		Assert.Equal(asks, RatePopupV2.CheckForRateUsPopup());
		if (asks) Assert.False(Game.Rated);
	}

	[Fact]
	public void CooldownEndsAfterThreeDaysAndTheNextCheckAsks()
	{
		SharedFixture.UIController();
		RatePopupV2.instance = null;
		Game.Rated = false;
		Game.RateCoolDown = true;
		Game.RateCoolDownTime = SharedFixture.Now - 4 * Day;
		Game.SessionCount = 2;
		PlayerPrefs.SetInt("VIEW", 0);

		Assert.False(RatePopupV2.CheckForRateUsPopup());
		Assert.False(Game.RateCoolDown);
		Assert.True(RatePopupV2.CheckForRateUsPopup());
		Assert.Equal(Util.GetVersionCode(), Game.OldbuildVersion);
	}

	[Fact]
	public void NoPromptWhileOffline()
	{
		SharedFixture.UIController().networkAvailable = false;
		RatePopupV2.instance = null;
		Game.Rated = false;
		Game.RateCoolDown = false;
		Game.SessionCount = 2;

		Assert.False(RatePopupV2.CheckForRateUsPopup());
	}
}
