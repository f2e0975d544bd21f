/*
 * Buys a leaderboard booster with coins through BoosterButton, then checks the price, the moves
 * granted and the button state. GameWorld.Set fills the button's private fields before InitButton
 * reads them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class BoosterTests : FreshStartTest
{
	[Fact]
	public void BoosterBoughtWithCoinsAddsBoostedMovesAndButtonThenShowsThem()
	{
		GameWorld.UI();
		GameWorld.Runtime("booster_value,30:5");
		Game.BoosterCount = 0;
		Economy.AddCash(100);
		var button = GameWorld.Add<BoosterButton>();
		var parent = new GameObject("BoosterRow");
		var uiButton = GameWorld.Add<Button>(parent, "Button");
		button.buttonText = GameWorld.Add<WELRERENText>(button.gameObject, "Label");
		button.boosterText = GameWorld.Add<TextMeshProUGUI>(button.gameObject, "Count");
		GameWorld.Set(button, "boosterButton", uiButton);
		GameWorld.Set(button, "coinObj", new GameObject("Coin"));
		GameWorld.Set(button, "uiGradient", GameWorld.Add<WELRERENGradient>(button.gameObject, "Gradient"));
		GameWorld.Set(button, "buttonShadow", GameWorld.Add<WELRERENImage>(button.gameObject, "Shadow"));
		// The runtime value makes the price 30, shown while no booster is held. After buying, cash
		// drops by 30, the booster count equals LeaderboardDataManager.BoosterMoveCount and the
		// button is disabled.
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
