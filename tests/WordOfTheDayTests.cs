/*
 * Feeds the word-of-the-day handler a server reply whose data field is an escaped JSON string
 * keyed by local date. It then checks that today's word becomes current and that it survives a
 * reload from the saved files. Each test starts from fresh folders, so only the reply under test
 * is on disk.
 */
using System;
using Xunit;

public class WordOfTheDayTests : AppShellTest
{
	/// <summary>
	/// The local date in yyyy-MM-dd, the form that the reply's keys use.
	/// </summary>
	private static string Day(int offset) => DateTime.Now.AddDays(offset).ToString("yyyy-MM-dd");

	/// <summary>
	/// Each entry has a word, a note, one example sentence and two noun definitions; sentences and
	/// definitions come back joined with $$ after every item.
	/// </summary>
	private static string Reply(params (string day, string word)[] words)
	{
		var entries = string.Join(",", Array.ConvertAll(words, w => "\\\"" + w.day + "\\\":{\\\"wd\\\":\\\"" + w.word
			+ "\\\",\\\"nt\\\":\\\"old\\\",\\\"ex\\\":[\\\"a " + w.word + " of light\\\"],\\\"dfn\\\":[{\\\"pos\\\":\\\"noun\\\",\\\"txt\\\":\\\"a flash\\\"},{\\\"pos\\\":\\\"noun\\\",\\\"txt\\\":\\\"a hint\\\"}]}"));
		return "{\"a\":\"fetchWotdData\",\"c\":\"wotd\",\"s\":true,\"d\":{\"wotdData\":\"{" + entries + "}\"}}";
	}

	[Fact]
	public void FetchedWordsAreKeptAndTodaysWordIsShown()
	{
		AppShellTestScene.FreshFolders();

		WOTDManager.responseHandler(Reply((Day(0), "gleam"), (Day(1), "glint")));

		var word = WOTDManager.Wotd;
		Assert.Equal("gleam", word.Wotd);
		Assert.Equal("a gleam of light$$", word.Sentences);
		Assert.Equal("a flash$$a hint$$", word.PosDefMap["noun"]);

		WOTDManager.LoadWordOfTheDay();
		Assert.Equal("gleam", WOTDManager.Wotd.Wotd);
	}

	[Fact]
	public void NoWordForTodayLeavesNoWordOfTheDay()
	{
		AppShellTestScene.FreshFolders();

		WOTDManager.responseHandler(Reply((Day(1), "glint")));

		// Only tomorrow's word is in the reply, so the private wotd field stays null.
		Assert.Null(typeof(WOTDManager).GetField("wotd", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
	}
}
