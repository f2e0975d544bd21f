using System.IO;
using Xunit;

public class WordDataTests : AppShellTest
{
	// The word assets of the content bundle, as the bundle build writes them.
	private static void ContentBundle()
	{
		AppShellTestScene.FreshFolders();
		var folder = AppShellTestScene.Bundle("contentassetbundle");
		void Asset(string name, string json) => File.WriteAllText(Path.Combine(folder, name + ".asset"), json);
		Asset("dictionary", "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[\"able\",\"about\",\"crap\",\"zebra\",\"zebras\",\"ox\"],\"scores\":[120,100,150,130,50,200]}");
		Asset("dictionaryAppend", "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[\"wifi\",\"able\"],\"scores\":[120,120]}");
		Asset("prefixes", "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[\"a\",\"ab\",\"abl\",\"z\",\"ze\",\"zeb\",\"zebr\"]}");
		Asset("explicitWords", "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[\"crap\"]}");
	}

	// The scene's asset loader loads the dictionary on a background worker at wake-up; the bundled extras follow on the main thread.
	private static void StartLoader()
	{
		ContentBundle();
		typeof(WordListManager).GetField("prefixes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		MainThread.Run(() => new UnityEngine.GameObject("WarsAssetLoader").AddComponent<WarsAssetLoader>());
		// The extras are queued for the main thread once the worker is done: run frames until they are in.
		GameWorld.RunUntil("the word lists with their extras", () => Loaded() && WordListManager.GetWordId("wifi") > 0);
	}

	private static bool Loaded()
	{
		try { return WordListManager.ContainsKeyAsPrefix("zeb"); }
		catch (System.NullReferenceException) { return false; }
	}

	[Fact]
	public void DictionaryLoadsInBackgroundWithGoodWordsPrefixesAndBundledExtras()
	{
		StartLoader();

		Assert.True(WordListManager.CheckIfWordPlayable("ZEBRA"));
		Assert.False(WordListManager.CheckIfWordPlayable("crap"));
		Assert.True(WordListManager.CheckIfExplicitWord("Crap"));
		Assert.Equal("zebra", WordListManager.GetWordForIndex(4));
		Assert.Equal(7, WordListManager.GetWordId("wifi"));
		Assert.Equal(new[] { "able", "zebra", "wifi" }, WordListManager.GoodWords);
		Assert.True(WordListManager.ContainsKeyAsPrefix("zeb"));
		Assert.True(WordListManager.IsCommonWord("Zebra"));
		Assert.False(WordListManager.IsCommonWord("about"));
	}

	[Fact]
	public void DownloadedWordFileAddsNewWordsAndTheirPrefixesAndIsKept()
	{
		StartLoader();

		WordListManager.HandleDownloadedData("header\n--WORDS--\nyeet,130\nzebra,10\nbad line");

		Assert.True(WordListManager.CheckIfWordPlayable("yeet"));
		Assert.True(WordListManager.ContainsKeyAsPrefix("yee"));
		Assert.Contains("yeet", WordListManager.GoodWords);
		Assert.Equal(4, WordListManager.GetWordId("zebra"));
		Assert.Contains("yeet,130", Util.LoadTextFromFile("dictionary.txt"));
	}
}
