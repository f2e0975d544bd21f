using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class Part1BoosterTests : Part1Test
{
	[Fact]
	public void BoosterBoughtWithCoinsAddsBoostedMovesAndButtonThenShowsThem()
	{
		Part1World.UI();
		Part1World.Runtime("booster_value,30:5");
		Game.BoosterCount = 0;
		Economy.AddCash(100);
		var button = Part1World.Add<BoosterButton>();
		var parent = new GameObject("BoosterRow");
		var uiButton = Part1World.Add<Button>(parent, "Button");
		button.buttonText = Part1World.Add<WELRERENText>(button.gameObject, "Label");
		button.boosterText = Part1World.Add<TextMeshProUGUI>(button.gameObject, "Count");
		Part1World.Set(button, "boosterButton", uiButton);
		Part1World.Set(button, "coinObj", new GameObject("Coin"));
		Part1World.Set(button, "uiGradient", Part1World.Add<WELRERENGradient>(button.gameObject, "Gradient"));
		Part1World.Set(button, "buttonShadow", Part1World.Add<WELRERENImage>(button.gameObject, "Shadow"));
		button.InitButton(parent.transform, "leaderboard");
		Assert.Equal("30", button.boosterText.text);
		Assert.True(uiButton.enabled);
		int cash = Economy.TotalCash;

		button.BoosterButtonClicked();
		button.InitButton(parent.transform, "leaderboard");

		Assert.Equal(cash - 30, Economy.TotalCash);
		Assert.Equal(LeaderboardDataManager.BoosterMoveCount, Game.BoosterCount);
		Assert.Equal(Game.BoosterCount.ToString(), button.boosterText.text);
		Assert.False(uiButton.enabled);      // one booster at a time
	}
}
