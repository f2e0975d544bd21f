/*
 * Checks which themes Inventory owns in several cases. These are the defaults after a load with no
 * saved data, the server's getInventory list replacing them and surviving save and reload, a theme
 * added while an update is in flight, and a failed fetch. Themes travel as a pipe-separated list
 * under thm inside a JSON string, hence the layered escaping.
 */
using System.IO;
using UnityEngine;
using WELREREN;
using Xunit;

public class ThemeInventoryTests : ServerValuesTest
{
	[Fact]
	public void LoadGivesDefaultThemesThenServerListReplacesThemAndIsSaved()
	{
		Inventory.ResetData();
		Inventory.Load();
		Assert.True(Inventory.HasTheme((WELRERENThemes)0));
		Assert.True(Inventory.HasTheme((WELRERENThemes)1));
		Assert.False(Inventory.HasTheme((WELRERENThemes)2));

		// The server list 0|2 replaces the defaults rather than merging with them: theme 1 is gone
		// and the count is 2.
		Inventory.ResponseHandler("{\"a\":\"getInventory\",\"s\":true,\"d\":{\"inventory\":\"{\\\\\\\"thm\\\\\\\":\\\\\\\"0|2\\\\\\\"}\"}}");
		Inventory.Save();
		Inventory.ResetData();
		Inventory.Load();

		Assert.True(Inventory.HasTheme((WELRERENThemes)2));
		Assert.False(Inventory.HasTheme((WELRERENThemes)1));
		Assert.Equal(2, Inventory.ThemeCount());
	}

	[Fact]
	public void ThemeAddedWhileAnUpdateIsSentIsKeptAndSentNext()
	{
		Inventory.ResetData();
		Inventory.ResponseHandler("{\"a\":\"getInventory\",\"s\":true,\"d\":{\"inventory\":\"{\\\\\\\"thm\\\\\\\":\\\\\\\"0|1\\\\\\\"}\"}}");
		Inventory.AddTheme(2);
		// Theme 3 is added after the update carrying 0|1|2 has gone out.
		Inventory.AddTheme(3);

		// The server answers the update that was sent before theme 3 was added.
		Inventory.ResponseHandler("{\"a\":\"update\",\"s\":true,\"d\":{\"inventory\":\"{\\\\\\\"thm\\\\\\\":\\\\\\\"0|1|2\\\\\\\"}\"}}");

		Assert.True(Inventory.HasTheme((WELRERENThemes)2));
		Assert.True(Inventory.HasTheme((WELRERENThemes)3));
		// dirtyBit stays set, so theme 3 is still pending for the next update even though the
		// reply left it out.
		Assert.True((bool)PrivateFields.GetStatic(typeof(Inventory), "dirtyBit"));
	}

	[Fact]
	public void FailedFetchFallsBackToDefaultThemes()
	{
		Inventory.ResetData();

		Inventory.ResponseHandler("{\"a\":\"getInventory\",\"s\":false}");

		// A failed reply leaves the two default themes.
		Assert.Equal(2, Inventory.ThemeCount());
	}
}
