/*
 * Checks the cross-promotion features against server-set experiments and runtime strings: the
 * game-over promo's trigger, eligibility, daily cap and reward, its payer-group limit, the
 * game-over and carousel panels for a social quest with no top friend, the profile promo's install
 * reward and the Instagram follow popup's spacing. Each test sets an experiment variant together
 * with the runtime string whose key carries that variant number. The panel tests build the
 * component on a bare GameObject, wire its fields by name, call init and run frames. Statics the
 * tests change are put back in finally blocks.
 */
using UnityEngine;
using WELREREN;
using Xunit;

public class CrossPromoTests : ServerValuesTest
{
	[Fact]
	public void GameOverPromoNeedsEnoughGamesThenKeepsItsDailyCap()
	{
		LocalSessionDataManager.LoadLocalData();
		ServerValues.Experiment("pspn_game_over", 1);
		ServerValues.Runtime("pspn_game_over_var1", "-1:-1:2:-1:-1:2:-1:-1:-1:1:1:50");

		// One completed game is too few under this string; two are enough for the trigger and for
		// eligibility.
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 1;
		Assert.False(GameOverXpromo.TriggersForGameOverXpromo());
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 2;
		Assert.True(GameOverXpromo.TriggersForGameOverXpromo());
		Assert.True(GameOverXpromo.EligibilitiesForGameOverXpromo());

		// After one recorded view the trigger still holds with two games, but eligibility stays
		// false. Trigger and eligibility are separate checks, and only the eligibility check
		// counts views.
		LocalSessionDataManager.UpdateDataAfterGameOverXpromoView();
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 1;
		Assert.False(GameOverXpromo.EligibilitiesForGameOverXpromo());
		LocalSessionDataManager.GameCompleteCountSinceLastXpromoView = 2;
		Assert.True(GameOverXpromo.TriggersForGameOverXpromo());
		Assert.False(GameOverXpromo.EligibilitiesForGameOverXpromo());
		// 50 is the last value in the runtime string.
		Assert.Equal(50, GameOverXpromo.RewardValueForGameOverXpromo);
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void PromoIsLimitedToTheConfiguredPayerGroup(bool isPayer, bool eligible)
	{
		LocalSessionDataManager.LoadLocalData();
		// Under variant 2 a non-payer is eligible and a payer is not.
		Game.IsPayer = isPayer;
		ServerValues.Experiment("pspn_game_over", 2);
		ServerValues.Runtime("pspn_game_over_var2", "-1:-1:1:-1:-1:0:-1:-1:-1:-1:-1:50");

		Assert.Equal(eligible, GameOverXpromo.EligibilitiesForGameOverXpromo());
	}

	// The quest was marked social while a top friend was at hand; none is found when the game over panel is filled.
	[Fact]
	public void GameOverPromoForASocialQuestWithNoTopFriendShowsTheGameIcon()
	{
		LocalSessionDataManager.LoadLocalData();
		// The panel's init counts a view in these two values, so they are saved here and restored
		// in finally to keep later game-over tests unaffected.
		long day = LocalSessionDataManager.GameOverXpromoLastSurfacingDay, views = LocalSessionDataManager.GameOverXpromoSameDaySurfacingCount;
		QuestsWrapper.CurrQuestsDict["x1"] = new QuestConfigData { Id = "x1", GameHost = 9 };
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();   // sends the Adjust impression
		var go = new GameObject("GameOverXpromo", typeof(RectTransform));
		var promo = go.AddComponent<GameOverXpromo>();
		GameWorld.Wire(promo);
		// Each field the panel uses is given a child object by name before init, which would
		// otherwise find it unset.
		foreach (var f in new[] { "gameIcon", "playerImage", "socialQuestGameIcon" })
			GameWorld.Set(promo, f, GameWorld.Add<WELRERENImage>(go, f));
		foreach (var f in new[] { "questDesc", "nameLetter", "rewardQty" })
			GameWorld.Set(promo, f, GameWorld.Add<WELRERENText>(go, f));
		try
		{
			promo.init(new Quests.QuestCenterParsedQuestData { Id = "x1", Desc = "Install and play", IsSocialQuest = true });
			// Frames run so that whatever the panel starts after init has finished before its
			// icons are read.
			FrameLoop.Run(10);

			Assert.True(((WELRERENImage)GameWorld.Get(promo, "gameIcon")).gameObject.activeSelf);
			Assert.False(((GameObject)GameWorld.Get(promo, "profileImageObject")).activeSelf);
		}
		finally
		{
			QuestsWrapper.CurrQuestsDict.Remove("x1");
			LocalSessionDataManager.GameOverXpromoLastSurfacingDay = day;   // the view the panel counted
			LocalSessionDataManager.GameOverXpromoSameDaySurfacingCount = views;
		}
	}

	// The carousel's quest was marked social while a top friend was at hand; none is found when its banner is shown.
	[Fact]
	public void CarouselBannerForASocialQuestWithNoTopFriendShowsTheGameIcon()
	{
		QuestsWrapper.CurrQuestsDict["x1"] = new QuestConfigData { Id = "x1", GameHost = 9 };
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();   // sends the Adjust impression
		var go = new GameObject("PspnCarousel", typeof(RectTransform));
		// A component added to an inactive GameObject does not get Awake or OnEnable until the
		// object is activated, so the fields are wired and init is called before the banner runs.
		go.SetActive(false);
		var banner = go.AddComponent<PspnCarousel>();
		GameWorld.Wire(banner);
		foreach (var f in new[] { "questIcon", "playerImage", "socialQuestIcon" })
			GameWorld.Set(banner, f, GameWorld.Add<WELRERENImage>(go, f));
		foreach (var f in new[] { "nameLetter", "questTitle", "coinValue" })
			GameWorld.Set(banner, f, GameWorld.Add<WELRERENText>(go, f));
		try
		{
			banner.init(new Quests.QuestCenterParsedQuestData { Id = "x1", Desc = "Install and play", IsSocialQuest = true });
			go.SetActive(true);
			FrameLoop.Run(10);

			Assert.True(((WELRERENImage)GameWorld.Get(banner, "questIcon")).gameObject.activeSelf);
			Assert.False(((GameObject)GameWorld.Get(banner, "profileImageObject")).activeSelf);
		}
		finally
		{
			QuestsWrapper.CurrQuestsDict.Remove("x1");
		}
	}

	// On an Android device the profile offers Word Trip (9) and Guess Up (12), neither installed; the player taps both, installs
	// only Word Trip, and comes back: the app resumes and the home list offers the reward.
	[Fact]
	public void ProfilePromoRewardCountsOnlyTheClickedGameThatWasInstalled()
	{
		ServerValues.Experiment("pspnprofileopt", 2);
		// The platform value is restored to -2 in finally.
		PrivateFields.SetStatic(typeof(PSUtil), "platform", 0);
		Util.isAppInstalled["in.playsimple.wordtrip"] = false;
		Util.isAppInstalled["in.playsimple.guessup_emoji"] = false;
		try
		{
			PSPNProfileOptimization.SetPSPNInstallGameData(new System.Collections.Generic.List<int> { 9, 12 });
			// Both games are recorded as clicked, but only game 9's install flag turns true before
			// UpdatePSPNInstallGameData reads the flags again.
			PSPNProfileOptimization.SetLastClickedGameId(9);
			PSPNProfileOptimization.SetLastClickedGameId(12);
			Util.isAppInstalled["in.playsimple.wordtrip"] = true;
			PSPNProfileOptimization.UpdatePSPNInstallGameData();

			Assert.True(PSPNProfileOptimization.IsRewardExperimentOn() && PSPNProfileOptimization.IsUserEligibleForReward());
			// The whole toaster text is compared, so both its wording and its coin amount are
			// checked.
			Assert.Equal("Congratulations! you have earned 101 coins for installing other games. Keep Playing!", PSPNProfileOptimization.GetToasterText());
		}
		finally
		{
			PSPNProfileOptimization.ResetData();
			Util.isAppInstalled.Clear();
			PrivateFields.SetStatic(typeof(PSUtil), "platform", -2);
		}
	}
}

public class InstagramPopupTests : ServerValuesTest
{
	[Theory]
	[InlineData(-1, 0, true)]
	[InlineData(1, 1, false)]
	[InlineData(2, 1, true)]
	[InlineData(3, 3, false)]
	[InlineData(8, 20, true)]
	public void FollowPopupWaitsOneDayMorePerViewUpToAWeek(int daysAgo, int views, bool shown)
	{
		// The account is dated thirty days back.
		Game.Created = (PSUtil.GetCurrentTimestamp() - 30 * 86400).ToString();
		var quests = (System.Collections.Generic.Dictionary<string, Quests.QuestCenterParsedQuestData>)PrivateFields.GetStatic(typeof(Quests), "questProgressMap");
		// The quest map is private and static, so it is cleared first. Only the follow-Instagram
		// quest added here is then open for CanShowPopup.
		quests.Clear();
		quests["ig"] = new Quests.QuestCenterParsedQuestData { Id = "ig", QcQuestType = Quests.QuestCenterQuestType.followInstagram };
		// The data string is the last view's timestamp and the view count, joined by a colon; an
		// empty string means the popup was never shown. Traced cases: after one view, one day is
		// too soon and two days are enough; after three views, three days are too soon; after
		// twenty views, eight days are enough.
		Game.InstagramPopupDataString = daysAgo < 0 ? "" : (PSUtil.GetCurrentTimestamp() - daysAgo * 86400) + ":" + views;

		Assert.Equal(shown, InstagramQuestManager.CanShowPopup());
	}

	[Fact]
	public void ViewIsCountedAndBlocksTheRestOfTheDay()
	{
		Game.Created = (PSUtil.GetCurrentTimestamp() - 30 * 86400).ToString();
		var quests = (System.Collections.Generic.Dictionary<string, Quests.QuestCenterParsedQuestData>)PrivateFields.GetStatic(typeof(Quests), "questProgressMap");
		quests.Clear();
		quests["ig"] = new Quests.QuestCenterParsedQuestData { Id = "ig", QcQuestType = Quests.QuestCenterQuestType.followInstagram };
		Game.InstagramPopupDataString = (PSUtil.GetCurrentTimestamp() - 5 * 86400) + ":2";
		Assert.True(InstagramQuestManager.CanShowPopup());

		// Recording the view raises the count from 2 to 3. Once the view has just been made, the
		// popup is refused.
		InstagramQuestManager.SetPopupViewFields();

		Assert.EndsWith(":3", Game.InstagramPopupDataString);
		Assert.False(InstagramQuestManager.CanShowPopup());
	}
}
