/*
 * Keeps the game's word list in static maps. LoadWordDictionaryNew fills word-to-id, id-to-word
 * and word-to-score maps from a bundled asset, with ids starting at 1. It also builds the
 * explicit-word set, the list of good words and the prefix set. It then merges extra words from an
 * appended asset and from a cached dictionary.txt, which is downloaded when it is absent or has
 * another version. Merged words take the next free ids, and their prefixes are added through a
 * trie. Public word checks lower-case their input, except ContainsKeyAsPrefix. All of these need
 * the load to have run, because the maps start null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AlgoLib;
using commonInfra.Unity;
using UnityEngine;

public static class WordListManager
{
	/// <summary>
	/// Start time of the last download request; it allows at most one fetch per 120 units of
	/// GetCurrentTimestamp unless the fetch is forced.
	/// </summary>
	private static long lastServerSyncStart = 0L;

	private const int MAX_WORDS = 270000;

	private const string FILE_WORD_LIST = "dictionary.txt";

	private static Dictionary<int, string> indexWordDictMap;

	/// <summary>
	/// Maps a word to its score; scores above 110 count as common.
	/// </summary>
	private static Dictionary<string, int> scoreIndexDictMap;

	private static Dictionary<string, int> wordIndexDictMap;

	private static HashSet<string> prefixes;

	/// <summary>
	/// Words of 4 to 6 letters that score above 110 and are not explicit.
	/// </summary>
	private static List<string> goodWords;

	private static HashSet<string> explicitWords;

	private static string prefsInternalPath;

	/// <summary>
	/// Set once the base load finishes; LoadNewWordsIntoDictionary does nothing before that.
	/// </summary>
	private static bool dictionaryLoaded;

	public static bool DictionaryLoaded => dictionaryLoaded;

	public static List<string> GoodWords => goodWords;

	public static Dictionary<string, int> ScoreDictMap => scoreIndexDictMap;

	private static StringListScriptableObject ExplicitWordsScriptableObject
	{
		get
		{
			StringListScriptableObject so = null;
			return (StringListScriptableObject)WarsAssetLoader.LoadAsset(so, AssetLoader.AssetTypes.ASSET_TYPE_SCRIPTABLEOBJECT, "explicitWords", "popupassetbundle");
		}
	}

	public static bool IsCommonWord(string word)
	{
		word = word.ToLower();
		int num = 0;
		if (scoreIndexDictMap.ContainsKey(word))
		{
			num = scoreIndexDictMap[word];
		}
		// Unknown words count as score 0, so they are never common.
		return num > 110;
	}

	public static void LoadWordDictionaryNew(DictionaryScriptableObject obj)
	{
		scoreIndexDictMap = new Dictionary<string, int>(270000);
		indexWordDictMap = new Dictionary<int, string>(270000);
		wordIndexDictMap = new Dictionary<string, int>(270000);
		// The explicit set must exist before the loop, which filters good words against it.
		LoadExplicitWordsList();
		goodWords = new List<string>();
		for (int i = 0; i < obj.words.Length; i++)
		{
			// A word listed twice keeps the later id and score, while its earlier id still maps to
			// it.
			indexWordDictMap[i + 1] = obj.words[i];
			scoreIndexDictMap[obj.words[i]] = obj.scores[i];
			wordIndexDictMap[obj.words[i]] = i + 1;
			if (obj.words[i].Length > 3 && obj.words[i].Length < 7 && obj.scores[i] > 110 && !explicitWords.Contains(obj.words[i]))
			{
				goodWords.Add(obj.words[i]);
			}
		}
		StringListScriptableObject prefixScriptableObject = WarsAssetLoader.instance.PrefixScriptableObject;
		prefixes = new HashSet<string>(prefixScriptableObject.arr);
		// Set before merging extra words, which are ignored while this flag is false.
		dictionaryLoaded = true;
		LoadExtraWordsIntoDictionary();
	}

	public static void LoadExtraWordsIntoDictionary()
	{
		PSThreadDispatcher.RunOnMainThread(LoadExtraWordsIntoDictionaryCoroutine());
	}

	private static System.Collections.IEnumerator LoadExtraWordsIntoDictionaryCoroutine()
	{
		// Appended asset words merge before server words, and existing words are skipped, so the
		// earlier source keeps its score. Any exception is logged and reported to Crashlytics, and
		// the merge stops.
		try
		{
			DictionaryScriptableObject dictionaryAppendScriptableObject = WarsAssetLoader.instance.DictionaryAppendScriptableObject;
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			for (int i = 0; i < dictionaryAppendScriptableObject.words.Length; i++)
			{
				dictionary[dictionaryAppendScriptableObject.words[i]] = dictionaryAppendScriptableObject.scores[i];
			}
			LoadNewWordsIntoDictionary(dictionary);
			Dictionary<string, int> newWords = LoadDictionaryDataFromServer();
			if (newWords != null)
			{
				LoadNewWordsIntoDictionary(newWords);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(string.Concat("Error loading extra words in Dictionary: ", e.Message, "\n", e.StackTrace));
			FirebaseCrashlyticsManager.LogException(new Exception("Error loading extra words in Dictionary: " + e.Message + "\n" + e.StackTrace));
			yield break;
		}
	}

	private static void LoadExplicitWordsList()
	{
		StringListScriptableObject explicitWordsScriptableObject = WarsAssetLoader.instance.ExplicitWordsScriptableObject;
		explicitWords = new HashSet<string>(explicitWordsScriptableObject.arr);
	}

	public static string GetWordForIndex(int index)
	{
		string result = "";
		// An unknown id returns an empty string and triggers a server sync.
		if (indexWordDictMap.ContainsKey(index))
		{
			result = indexWordDictMap[index];
		}
		else
		{
			RuntimeWrapper.SyncToServer(true);
		}
		return result;
	}

	private static bool ContainsKey(string key)
	{
		if (!wordIndexDictMap.ContainsKey(key))
		{
			return false;
		}
		return true;
	}

	public static bool CheckIfWordPlayable(string word)
	{
		word = word.ToLower();
		return wordIndexDictMap.ContainsKey(word) && !explicitWords.Contains(word);
	}

	public static bool CheckIfExplicitWord(string word)
	{
		word = word.ToLower();
		return explicitWords.Contains(word);
	}

	public static int GetWordId(string word)
	{
		word = word.ToLower();
		int result = -1;
		if (ContainsKey(word))
		{
			result = wordIndexDictMap[word];
		}
		return result;
	}

	public static bool ContainsKeyAsPrefix(string key)
	{
		if (key == null)
		{
			throw new ArgumentNullException("key");
		}
		if (prefixes.Contains(key))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Built once from the stored INTERNAL_PATH; stays null while that key is missing.
	/// </summary>
	public static string PrefsInternalPath
	{
		get
		{
			if (string.IsNullOrEmpty(prefsInternalPath) && PlayerPrefs.HasKey("INTERNAL_PATH"))
			{
				prefsInternalPath = PlayerPrefs.GetString("INTERNAL_PATH") + "/dictionary.txt";
			}
			return prefsInternalPath;
		}
	}

	/// <summary>
	/// Reads the cached file at prefsInternalPath if it exists. Otherwise, or when reading fails,
	/// it requests a download and returns null, so nothing is merged from this call.
	/// </summary>
	public static Dictionary<string, int> LoadDictionaryDataFromServer()
	{
		Dictionary<string, int> result = null;
		if ((!string.IsNullOrEmpty(prefsInternalPath) && File.Exists(prefsInternalPath)) || File.Exists(prefsInternalPath))
		{
			string fileData = string.Empty;
			try
			{
				fileData = Util.LoadTextFromFile("dictionary.txt", true);
			}
			catch (Exception ex)
			{
				Debug.LogError("error while loading dictionary file: " + ex.Message);
				FetchAndLoadWordData();
			}
			if (!string.IsNullOrEmpty(fileData))
			{
				result = ParseWordListFile(fileData);
			}
		}
		else
		{
			FetchAndLoadWordData();
		}
		return result;
	}

	/// <summary>
	/// Expects a "version:" line, a "--WORDS--" marker and then "word,score" lines; lines before
	/// the marker and lines without a comma are skipped. A version that differs from
	/// Runtime.QuestBundleVersion requests a download, but parsing goes on. A duplicate word or a
	/// non-numeric score throws, and the words read so far are returned. Example:
	/// "version:3\n--WORDS--\ncat,120" yields {cat: 120}.
	/// </summary>
	public static Dictionary<string, int> ParseWordListFile(string fileData)
	{
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		string[] array = fileData.Split('\n');
		bool flag = false;
		try
		{
			string[] array2 = array;
			foreach (string text in array2)
			{
				if (text.ToLower().Contains("version:"))
				{
					int num = Convert.ToInt32(text.ToLower().Replace("version:", "").Trim());
					if (num != Runtime.QuestBundleVersion)
					{
						FetchAndLoadWordData();
					}
				}
				else if (text.Equals("--WORDS--"))
				{
					flag = true;
				}
				else
				{
					if (!flag)
					{
						continue;
					}
					string[] array3 = text.Split(',');
					if (array3.Length > 1)
					{
						dictionary.Add(array3[0], Convert.ToInt32(array3[1]));
					}
				}
			}
			return dictionary;
		}
		catch (Exception ex)
		{
			Debug.LogError("Issue while parsing file containing new dictionary words: " + ex.Message);
			return dictionary;
		}
	}

	public static void FetchAndLoadWordData(bool force = false)
	{
		// A server version of zero or below skips the download.
		if (Runtime.DictionaryVersionOnServer <= 0)
		{
			return;
		}
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		if ((currentTimestamp - lastServerSyncStart < 120) && !force)
		{
			return;
		}
		lastServerSyncStart = currentTimestamp;
		string url = Constants.Setting("DICTIONARY_SERVER", "http://dictionary-files.example/") + "misc_web_server/wordwars/dictionary/staging/v" + Runtime.DictionaryVersionOnServer.ToString() + "/dictionary.txt";
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("fileName", "dictionary.txt");
		// The request carries the file name as JSON metadata.
		ConnectionWrapper.Conn.DownloadFile(url, "dictionary", "fetch", jSONObject.Print(false));
	}

	/// <summary>
	/// Parses first, then caches the raw text so later loads can read it from disk, then merges the
	/// words.
	/// </summary>
	public static void HandleDownloadedData(string fileData)
	{
		Dictionary<string, int> newWords = ParseWordListFile(fileData);
		SaveDictionaryData(fileData);
		LoadNewWordsIntoDictionary(newWords);
	}

	public static void SaveDictionaryData(string dataString)
	{
		Util.WriteTextToFile("dictionary.txt", dataString);
	}

	public static void LoadNewWordsIntoDictionary(Dictionary<string, int> newWords)
	{
		if (!dictionaryLoaded)
		{
			return;
		}
		List<string> list = new List<string>();
		// New ids continue after the current count: with 1000 words loaded, two new words get ids
		// 1001 and 1002.
		int num = wordIndexDictMap.Count;
		foreach (KeyValuePair<string, int> newWord in newWords)
		{
			if (!wordIndexDictMap.ContainsKey(newWord.Key))
			{
				indexWordDictMap[num + 1] = newWord.Key;
				scoreIndexDictMap[newWord.Key] = newWord.Value;
				wordIndexDictMap[newWord.Key] = num + 1;
				// As in the initial load, extra words are checked against the explicit list
				// before going into goodWords.
				if (newWord.Key.Length > 3 && newWord.Key.Length < 7 && newWord.Value > 110 && !explicitWords.Contains(newWord.Key))
				{
					goodWords.Add(newWord.Key);
				}
				list.Add(newWord.Key);
				num++;
			}
		}
		// The trie holds only this batch's new words, so only their prefixes are added to the
		// existing set.
		AlgoLib.Trie<int> trie = new AlgoLib.Trie<int>();
		long currentTimestampInMs = PSUtil.GetCurrentTimestampInMs();
		for (int i = 0; i < list.Count; i++)
		{
			string word = list[i];
			if (!trie.ContainsKey(word))
			{
				trie.Add(word, i + 1);
			}
		}
		List<string> collection = trie.ComputePrefixesForTrie();
		prefixes.UnionWith(collection);
	}
}
