/*
 * Covers the text file helpers, which write under persistent data and still succeed when the
 * internal path in player prefs can't be written, and the time formatter, which shows only the
 * largest whole unit.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class UtilFileAndTimeTests : AppShellTest
{
	public UtilFileAndTimeTests() { AppShellTestScene.FreshFolders(); }

	[Fact]
	public void TextFileRoundTripsUnderPersistentData()
	{
		Util.WriteTextToFile("openGames2.dat", "g1[*]g2");

		Assert.Equal("g1[*]g2", Util.LoadTextFromFile("openGames2.dat"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "openGames2.dat")));
	}

	[Fact]
	public void UnwritableInternalStorageFallsBackToPersistentData()
	{
		// A folder that doesn't exist forces the fallback.
		PlayerPrefs.SetString("INTERNAL_PATH", Path.Combine(Folder, "missing", "internal"));

		Util.WriteTextToFile("playerInfo2.txt", "saved");

		Assert.Equal("saved", Util.LoadTextFromFile("playerInfo2.txt"));
	}

	[Theory]
	[InlineData(0, "")]
	[InlineData(59, "59s")]
	[InlineData(60, "1m")]
	[InlineData(7199, "1h")]
	[InlineData(3 * 86400 + 5, "3d")]
	public void TimeLeftIsShownInItsLargestUnit(int seconds, string text)
	{
		Assert.Equal(text, Util.getStringFormatForTime(seconds));
	}
}
