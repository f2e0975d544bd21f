/*
 * Sets the turn count and blocked ids, opens the developer dashboard with PostShow and checks that
 * its fields show them. It then edits the fields and checks that SaveClicked writes the values
 * back. Dispose puts the counters back before the shared teardown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

// The developer dashboard (opened from the settings panel): the player's counters shown for editing and saved back.
public class DeveloperDashboardTests : FreshStartTest, System.IDisposable
{
	/// <summary>
	/// The values found before the test changes them, kept so Dispose can restore them.
	/// </summary>
	private int cashIncrement, turns;

	[Fact]
	public void DashboardShowsThePlayersCountersAndSavesTheEditedOnes()
	{
		GameWorld.Scene();
		GameWorld.Profile();
		cashIncrement = Economy.CashIncrement;
		turns = Game.TotalTurnCount;
		Game.TotalTurnCount = 12;
		Game.BlockedByRefids = new HashSet<string> { "r1" };
		var go = new GameObject("IngameDashboardPopup", typeof(RectTransform));
		var dashboard = go.AddComponent<IngameDashboardPopup>();
		GameWorld.Wire(dashboard);
		TMP_InputField Field(string name) => (TMP_InputField)GameWorld.Get(dashboard, name);

		dashboard.PostShow();

		Assert.Equal("12", Field("totalTurnCount").text);
		Assert.Equal("0", Field("cashIncrement").text);
		Assert.Equal("r1", Field("blockedByList").text);

		Field("totalTurnCount").text = "30";
		Field("cashIncrement").text = "500";
		// Ids are separated by '|', so "r1|r2" saves as two blocked ids.
		Field("blockedByList").text = "r1|r2";
		dashboard.SaveClicked();

		Assert.Equal(30, Game.TotalTurnCount);
		Assert.Equal(500, Economy.CashIncrement);
		Assert.Equal(new HashSet<string> { "r1", "r2" }, Game.BlockedByRefids);
	}

	/// <summary>
	/// Hides the base Dispose. It restores the counters, empties the blocked set, then runs the
	/// base teardown.
	/// </summary>
	public new void Dispose()
	{
		Economy.CashIncrement = cashIncrement;
		Game.TotalTurnCount = turns;
		Game.BlockedByRefids = new HashSet<string>();
		base.Dispose();
	}
}
