using Xunit;

// Power-up prompts the player keeps closing without a tap move the player
// to a lower prompt frequency, a tap restarts the count, and the game's save keeps the state in its file.
public class PowerupPromptRulesTests : GameRulesTest, System.IDisposable
{
	private static void Forget()
	{
		PrivateFields.SetStatic(typeof(PowerupPromptsManager), "_gameData", null);
		PrivateFields.SetStatic(typeof(PowerupPromptsManager), "PromptsData", string.Empty);
	}

	public new void Dispose() { Forget(); SharedFixture.SetTotalTurnCount(0); base.Dispose(); }

	private static void ShowAndClose(int times, bool tapped = false)
	{
		for (int i = 0; i < times; i++)
		{
			PowerupPromptsManager.UpdateDataAfterPromptView(PowerupPromptType.lessThan7TilesLeft);
			PowerupPromptsManager.UpdateDataAfterPromptClosed(tapped);
		}
	}

	[Fact]
	public void TenUntappedPromptsInARowLowerTheFrequencyAndTheBucketIsSaved()
	{
		Forget();
		SharedFixture.SetTotalTurnCount(100);
		var data = PowerupPromptsManager.GameData;
		Assert.Equal(PowerupPromptsManager.PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY, data.CurrentPromptBucket);

		ShowAndClose(9);
		ShowAndClose(1, tapped: true);
		ShowAndClose(9);
		Assert.Equal(PowerupPromptsManager.PROMPT_FREQUENCY_BUCKET.HIGH_FREQUENCY, data.CurrentPromptBucket);
		Assert.Equal(100, data.TurnCountOfLastTextPrompt);
		ShowAndClose(1);

		Assert.Equal(PowerupPromptsManager.PROMPT_FREQUENCY_BUCKET.LOW_FREQUENCY, data.CurrentPromptBucket);
		Assert.Equal(-1, data.TurnCountOfFirstPromptInCurrentBucket);
		UIController.instance.SaveAll();
		Forget();
		PowerupPromptsManager.Load();
		Assert.Equal(PowerupPromptsManager.PROMPT_FREQUENCY_BUCKET.LOW_FREQUENCY, PowerupPromptsManager.GameData.CurrentPromptBucket);
	}
}
