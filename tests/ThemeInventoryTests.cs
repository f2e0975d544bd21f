using System.IO;
using UnityEngine;
using WELREREN;
using Xunit;

public class ThemeInventoryTests : Part3Test
{
	[Fact]
	public void LoadGivesDefaultThemesThenServerListReplacesThemAndIsSaved()
	{
		Inventory.ResetData();
		Inventory.Load();
		Assert.True(Inventory.HasTheme((WELRERENThemes)0));
		Assert.True(Inventory.HasTheme((WELRERENThemes)1));
		Assert.False(Inventory.HasTheme((WELRERENThemes)2));

		Inventory.ResponseHandler("{\"a\":\"getInventory\",\"s\":true,\"d\":{\"inventory\":\"{\\\\\\\"thm\\\\\\\":\\\\\\\"0|2\\\\\\\"}\"}}");
		Inventory.Save();
		Inventory.ResetData();
		Inventory.Load();

		Assert.True(Inventory.HasTheme((WELRERENThemes)2));
		Assert.False(Inventory.HasTheme((WELRERENThemes)1));
		Assert.Equal(2, Inventory.ThemeCount());
	}

	[Fact]
	public void FailedFetchFallsBackToDefaultThemes()
	{
		Inventory.ResetData();

		Inventory.ResponseHandler("{\"a\":\"getInventory\",\"s\":false}");

		Assert.Equal(2, Inventory.ThemeCount());
	}
}
