/*
 * Builds the bar by hand with a fill image, a mystery box, a progress marker, a reroll button and
 * one level object per sub-quest, then calls Init with the current sub-quest's progress. Init
 * reads the current quest, the sub-quest index and the completed flag from static state, so each
 * test sets these before building the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The weekly-quest progress bar of the quest screen fills to the current
// sub-quest's share and marks each level done, in progress or locked.
public class WeeklyQuestProgressBarTests : StateRestoringTest
{
	/// <summary>
	/// Each level gets tick and lock images, which Init toggles and the tests read back to see each
	/// level's state.
	/// </summary>
	private static ProgressBarQuest Bar(int levels)
	{
		var go = new GameObject("ProgressBarQuest", typeof(RectTransform));
		var bar = go.AddComponent<ProgressBarQuest>();
		bar.fillBar = new GameObject("Fill").AddComponent<Image>();
		bar.mysteryBox = new GameObject("MysteryBox");
		bar.curSubQuestProgressObj = new GameObject("Marker", typeof(RectTransform));
		bar.rerollButton = new GameObject("Reroll", typeof(RectTransform));
		bar.rerollButton.AddComponent<Image>();
		bar.rerollButton.AddComponent<Coffee.UIExtensions.UIGradient>();
		SharedFixture.SetField(bar, "reRollButtonCanvasGroup", new GameObject("RerollOff").AddComponent<CanvasGroup>());
		bar.questLevels = new GameObject[levels];
		for (int i = 0; i < levels; i++)
		{
			var level = new GameObject("Level" + i, typeof(RectTransform)).AddComponent<ProgressBarQuestLevel>();
			level.tickImage = new GameObject("Tick");
			level.lockImage = new GameObject("Lock");
			bar.questLevels[i] = level.gameObject;
		}
		return bar;
	}

	[Fact]
	public void LevelsBeforeTheCurrentSubQuestAreTickedAndTheBarShowsItsProgress()
	{
		// Three sub-quests separated by pipes, with sub-quest 1 current, so level 0 is ticked and
		// levels 1 and 2 are not.
		WeeklyQuests.CurrentQuest = new WeeklyQuest(1, "3$2|6$1|16$1", SharedFixture.Now, SharedFixture.Now + 86400, "badge", "This week");
		Game.CurrentQuestSubId = 1;
		Game.IsAlternateQuestInUse = false;
		var bar = Bar(3);

		// A progress of 3 out of 4 gives the expected fill of 3 / 4 = 0.75.
		bar.Init(3, 4);

		Assert.Equal(0.75f, bar.fillBar.fillAmount);
		Assert.True(bar.mysteryBox.activeSelf);
		bool[] ticked = System.Array.ConvertAll(bar.questLevels, l => l.GetComponent<ProgressBarQuestLevel>().tickImage.activeSelf);
		Assert.Equal(new[] { true, false, false }, ticked);
		Assert.True(bar.curSubQuestProgressObj.activeSelf);
		Assert.Equal(new Vector2(0, 0), bar.curSubQuestProgressObj.GetComponent<RectTransform>().anchoredPosition);   // centred over level 2
	}

	[Fact]
	public void ACompletedWeekTicksEveryLevelAndHidesTheMarker()
	{
		WeeklyQuests.CurrentQuest = new WeeklyQuest(1, "3$2|6$1|16$1", SharedFixture.Now, SharedFixture.Now + 86400, "badge", "This week");
		// With the quest marked completed, every level is ticked whatever the sub-quest index and
		// the 1-of-1 progress, and the marker is hidden.
		WeeklyQuests.CurrentQuest.QuestCompleted = true;
		Game.CurrentQuestSubId = 2;
		var bar = Bar(3);

		bar.Init(1, 1);

		Assert.All(bar.questLevels, l => Assert.True(l.GetComponent<ProgressBarQuestLevel>().tickImage.activeSelf));
		Assert.False(bar.curSubQuestProgressObj.activeSelf);
	}
}
