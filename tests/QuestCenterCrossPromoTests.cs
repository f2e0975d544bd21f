using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WELREREN;
using Xunit;
using static Quests;

/// <summary>Another game's install quest in the quest popup's cross-promo panel.</summary>
public class QuestCenterCrossPromoTests : StateRestoringTest
{
	protected override void CleanUp()
	{
		Quests.Reset();
		QuestsWrapper.CurrQuestsDict.Clear();
		QuestsWrapper.AllQuestsDict.Clear();
		SharedFixture.SetStatic(typeof(QuestsWrapper), "crossGameProgress", new JSONObject());
	}

	// The saved quest state: one install quest hosted by game 9, its cross-game progress at the status given.
	private static QuestCenterParsedQuestData SavedInstallQuest(string status)
	{
		SharedFixture.FreshSaves();
		Quests.Reset();
		QuestsWrapper.CurrQuestsDict.Clear();
		QuestsWrapper.AllQuestsDict.Clear();
		UserWrapper.SyncId = "me";
		PlayerPrefs.SetInt("D0_FTUE_FLOW", 0);
		string dir = Application.persistentDataPath;
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "wp_quests2.json"),
			"{\"curQuestsVersion\":\"1\",\"allQuestsVersion\":\"1\",\"dollarValue\":10,\"inGameProgress\":{}," +
			"\"crossGameProgress\":{\"x1\":{\"id\":\"x1\",\"status\":\"" + status + "\",\"params\":[\"0\"]}},\"lastVersionFetch\":0,\"lastDollarFetch\":0,\"lastInGameFetch\":0,\"lastInGameUpdate\":0," +
			"\"lastCrossGameFetch\":0,\"lastCrossGameUpdate\":0,\"inGameLastUpdate\":0,\"crossGameLastUpdate\":0," +
			"\"inGameLastLocalUpdate\":0,\"crossGameLastLocalUpdate\":0}");
		string quests = "{\"x1\":{\"qt\":\"installXGame\",\"pa\":\"9:install:x1\",\"re\":2,\"gh\":9,\"b\":121,\"p\":1,\"cg\":1,\"d\":\"Install and play\"}}";
		File.WriteAllText(Path.Combine(dir, "cur_quests2.json"), quests);
		File.WriteAllText(Path.Combine(dir, "all_quests.json"), quests);
		QuestsWrapper.Load();
		var map = (Dictionary<string, QuestCenterParsedQuestData>)typeof(Quests).GetField("questProgressMap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		return map["x1"];
	}

	private static T Ui<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// The panel as the quest popup's prefab holds it.
	private static CrossPromoDailyQuestPanel Panel()
	{
		var root = new GameObject("CrossPromoPanel", typeof(RectTransform));
		var panel = root.AddComponent<CrossPromoDailyQuestPanel>();
		foreach (var name in new[] { "backgroundShadow", "background", "questIcon", "playerImage", "socialQuestIcon" })
			SharedFixture.SetField(panel, name, Ui<WELRERENImage>(root, name));
		foreach (var name in new[] { "coinRewardValue", "description", "coinVaueText", "claimCoinValue", "nameLetter" })
			SharedFixture.SetField(panel, name, Ui<WELRERENText>(root, name));
		foreach (var name in new[] { "claimIcon", "claimButton", "coinReward", "wotdPanel", "profileImageObject" })
			SharedFixture.SetField(panel, name, Ui<RectTransform>(root, name).gameObject);
		SharedFixture.SetField(panel, "backgroundGradient", Ui<WELRERENGradient>(root, "gradient"));
		SharedFixture.SetField(panel, "progressBar", Ui<RectTransform>(root, "progress"));
		return panel;
	}

	[Fact]
	public void TappingAnOpenInstallQuestStartsItForTheInstallReward()
	{
		ExperimentTests.ForgetExperiments();   // a player in no social quest variant
		var quest = SavedInstallQuest("0");
		SharedFixture.UIController();
		SharedFixture.Sound();
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();   // sends the Adjust click and impression
		var panel = Panel();

		panel.init(quest);
		FrameLoop.Run(10);
		Assert.Equal("Install and play", ((WELRERENText)SharedFixture.GetField(panel, "description")).text);
		Assert.Equal("20", ((WELRERENText)SharedFixture.GetField(panel, "coinRewardValue")).text);   // 2 dollars at 10 coins a dollar

		panel.PanelButtonClicked();

		// Started: the install found on a later visit grants the reward. The stand-in's platform opens no store.
		Assert.Equal("1", QuestsWrapper.GetStatusOfQuest("x1"));
	}

	// The quest was marked social while a top friend was at hand; none is found when the panel is built.
	[Fact]
	public void ASocialQuestWithNoTopFriendShowsTheGameIcon()
	{
		ExperimentTests.ForgetExperiments();   // a player in no social quest variant: no top friend
		var quest = SavedInstallQuest("0");
		quest.IsSocialQuest = true;
		SharedFixture.UIController();
		SharedFixture.Sound();
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();   // sends the Adjust impression
		var panel = Panel();

		panel.init(quest);
		FrameLoop.Run(10);

		Assert.True(((WELRERENImage)SharedFixture.GetField(panel, "questIcon")).gameObject.activeSelf);
		Assert.False(((GameObject)SharedFixture.GetField(panel, "profileImageObject")).activeSelf);
	}

	// The quest center's card for a social install quest, with no top friend found when it is drawn.
	[Fact]
	public void ASocialQuestsCardWithNoTopFriendShowsTheGameIcon()
	{
		ExperimentTests.ForgetExperiments();   // a player in no social quest variant: no top friend
		var quest = SavedInstallQuest("0");
		quest.QcQuestType = QuestCenterQuestType.installGame;
		quest.IsSocialQuest = true;
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();   // sends the Adjust impression
		var go = new GameObject("QuestCenterHorizontalCard", typeof(RectTransform));
		var card = go.AddComponent<QuestCenterHorizontalCard>();
		GameWorld.Wire(card);
		SharedFixture.SetField(card, "panelBackground", Ui<WELRERENImage>(go, "panelBackground"));
		foreach (var name in new[] { "socialQuestIconBg", "socailQuestGameIconBg" })
			SharedFixture.SetField(card, name, Ui<WELRERENGradient>(go, name));
		((GameObject)SharedFixture.GetField(card, "questInProgressBg")).AddComponent<WELRERENGradient>();

		card.Setup(quest, null);
		FrameLoop.Run(10);

		Assert.True(((UnityEngine.UI.Image)SharedFixture.GetField(card, "questIcon")).gameObject.activeSelf);
		Assert.False(((GameObject)SharedFixture.GetField(card, "profileImageObj")).activeSelf);
	}

	[Fact]
	public void ACompletedInstallQuestIsNotTappedAgain()
	{
		var quest = SavedInstallQuest("2");
		SharedFixture.UIController();
		SharedFixture.Sound();
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();   // sends the Adjust click and impression
		var panel = Panel();
		panel.init(quest);

		panel.PanelButtonClicked();

		Assert.Equal("2", QuestsWrapper.GetStatusOfQuest("x1"));
	}
}
