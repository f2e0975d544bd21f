/*
 * Writes scriptable-object assets as JSON into the content bundle folder under streaming assets,
 * then loads the word dictionary through WarsAssetLoader and WordListManager. It checks
 * playability, explicit words, ids, scores and prefixes. Two more tests cover the server word file
 * parser and IntentReceiver building the dictionary trie on its own.
 */
using System.ComponentModel;
using System.IO;
using UnityEngine;
using Xunit;
using ZallaVan;

public class DictionaryLoadTests : ServerValuesTest
{
	/// <summary>
	/// Creates the folder if needed and writes name.asset. The m_Script field names the
	/// scriptable-object type, and the given JSON fields follow it.
	/// </summary>
	private static void WriteAsset(string name, string script, string fields)
	{
		var folder = Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE);
		Directory.CreateDirectory(folder);
		File.WriteAllText(Path.Combine(folder, name + ".asset"), "{\"m_Script\":\"" + script + "\"," + fields + "}");
	}

	[Fact]
	public void WordListLoadsFromContentBundleWithExplicitWordsAndExtraWords()
	{
		// Drops any cached content bundle so the loader reads the files written below.
		ObsaRioAssetLoader.Instance._assetBundles?.Remove(WarsAssetLoader.CONTENT_ASSET_BUNDLE);
		WriteAsset("dictionary", "DictionaryScriptableObject", "\"words\":[\"cat\",\"house\",\"damn\",\"tree\"],\"scores\":[200,150,300,90]");
		WriteAsset("dictionaryAppend", "DictionaryScriptableObject", "\"words\":[\"zebra\",\"cat\"],\"scores\":[120,5]");
		WriteAsset("explicitWords", "StringListScriptableObject", "\"arr\":[\"damn\"]");
		WriteAsset("prefixes", "StringListScriptableObject", "\"arr\":[\"c\",\"ca\",\"h\"]");
		var holder = new GameObject("Assets");
		// The holder is inactive, so Unity holds back the new loader's Awake until the object is
		// activated.
		holder.SetActive(false);
		WarsAssetLoader.instance = holder.AddComponent<WarsAssetLoader>();

		WordListManager.LoadWordDictionaryNew(WarsAssetLoader.instance.DictionaryScriptableObject);
		// Two frames are run before any lookup is checked.
		FrameLoop.Run(2);

		Assert.True(WordListManager.CheckIfWordPlayable("HOUSE"));
		// Lookups ignore case: HOUSE is playable. damn is in the dictionary but is listed as
		// explicit, so it is not playable.
		Assert.False(WordListManager.CheckIfWordPlayable("damn"));
		Assert.True(WordListManager.CheckIfExplicitWord("Damn"));
		Assert.False(WordListManager.CheckIfWordPlayable("dog"));
		// Worked ids: cat 1, house 2, damn 3, tree 4. The append file adds zebra as 5, and its
		// repeated cat takes no new id.
		Assert.Equal(2, WordListManager.GetWordId("house"));
		Assert.Equal(-1, WordListManager.GetWordId("dog"));
		Assert.Equal(new[] { "house", "zebra" }, WordListManager.GoodWords);
		Assert.Equal(5, WordListManager.GetWordId("zebra"));
		// cat keeps the score of 200 from the first file; the append file's 5 does not replace it.
		Assert.Equal(200, WordListManager.ScoreDictMap["cat"]);
		// zeb is not in the prefixes asset; the prefix comes from zebra in the append file.
		Assert.True(WordListManager.ContainsKeyAsPrefix("zeb"));
		Assert.True(WordListManager.IsCommonWord("Cat"));
		Assert.False(WordListManager.IsCommonWord("tree"));
	}

	[Fact]
	public void ServerWordFileStopsAtBadLineAndKeepsWordsBefore()
	{
		// Lines before --WORDS-- are skipped. beta,x has no numeric score, so parsing stops there
		// and gamma after it is lost too.
		var words = WordListManager.ParseWordListFile("ignored,1\n--WORDS--\nalpha,120\nbeta,x\ngamma,130");

		Assert.Equal(new[] { "alpha" }, words.Keys);
	}

	[Fact]
	public void TrieLoadsWordsDespiteRepeatsThenMarksDictionaryLoaded()
	{
		var receiver = new GameObject("IntentReceiver").AddComponent<IntentReceiver>();
		receiver.trieScriptableObject = ScriptableObject.CreateInstance<DictionaryScriptableObject>();
		receiver.trieScriptableObject.words = new[] { "ape", "bee", "ape" };

		// Called directly as a BackgroundWorker DoWork handler with a null sender. The repeated
		// ape does not stop the load.
		receiver.LoadTrie(null, new DoWorkEventArgs(null));

		Assert.True(receiver.DictionaryLoaded);
		Assert.True(GameController.DictionaryTrie.ContainsKey("bee"));
		Assert.True(GameController.DictionaryTrie.ContainsKey("ape"));
		// Only whole words are keys; be, a prefix of bee, is not.
		Assert.False(GameController.DictionaryTrie.ContainsKey("be"));
	}
}
