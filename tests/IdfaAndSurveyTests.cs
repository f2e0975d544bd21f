using Xunit;

public class IdfaAndSurveyTests : ServerValuesTest
{
	[Theory]
	[InlineData(1, false, false)]
	[InlineData(2, false, true)]
	[InlineData(4, true, false)]
	[InlineData(5, false, false)]
	public void SourceSurveyShowsInsideItsDayRangeUntilSeen(int days, bool seen, bool shown)
	{
		ServerValues.Experiment("source_survey", 1);
		ServerValues.Runtime("source_survey_android", "2:5:0:0:150:Where did you hear of us?^Thanks");
		PrivateFields.SetStatic(typeof(IosIdfaV3), "sourceSurveyData", null);
		PrivateFields.SetStatic(typeof(IosIdfaV3), "_gameData", null);
		Game.IosIdfaV3Data = new IosIdfaV3.IosIdfaV3Data { SeenSurvey = seen }.ToString();
		Game.DaysSinceInstall = days;
		// The first read of GameData hands out a blank record and loads the saved one on the next read.
		_ = IosIdfaV3.GameData;

		Assert.Equal(shown, IosIdfaV3.CheckAndShowSourceSurvey());
	}

	[Fact]
	public void AttPromptStaysOffOffIos()
	{
		ServerValues.Experiment("idfa_attstatus", 1);

		Assert.False(IosIdfaV3.IsEnabled());
		Assert.False(IosIdfaV3.CheckAndShowPopup());
	}
}
