using UnityEngine;
using Xunit;

// The profile share card fills its stats when it opens.
public class ProfileShareCardTests : FreshStartTest, System.IDisposable
{
	private readonly int won = Game.WinValue, lost = Game.LossValue, best = Game.BestWordScore, high = Game.HighestScore;
	private readonly string quests = Game.QuestsCompleted;

	public new void Dispose()
	{
		Game.WinValue = won; Game.LossValue = lost; Game.BestWordScore = best; Game.HighestScore = high; Game.QuestsCompleted = quests;
		base.Dispose();
	}

	[Fact]
	public void TheCardShowsWinsLossesAndTheirShareAndHidesEmptyRows()
	{
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		Game.WinValue = 3;
		Game.LossValue = 1;
		Game.HighestScore = 250;
		Game.BestWordScore = 0;
		Game.QuestsCompleted = "";
		var go = new GameObject("ProfileScreenShare", typeof(RectTransform));
		go.SetActive(false);
		var card = go.AddComponent<ProfileScreenShare>();
		GameWorld.Wire(card);
		card.wordContainer.SetParent(GameWorld.Add<RectTransform>(go, "WordRow"), false);
		card.badgeHolder.SetParent(GameWorld.Add<RectTransform>(go, "BadgeRow"), false);

		go.SetActive(true);

		Assert.Equal("75 %", card.winPercentage.text);
		Assert.Equal("25 %", card.lostPercentage.text);
		Assert.Equal("3 Won", card.winCount.text);
		Assert.Equal("1 Lost", card.lostCount.text);
		Assert.Equal("250", card.highestGameScore.text);
		Assert.Equal(0.75f, card.winLostPercentage.value, 3);
		Assert.False(card.wordContainer.parent.gameObject.activeSelf);
		Assert.False(card.badgeHolder.parent.gameObject.activeSelf);
	}
}
