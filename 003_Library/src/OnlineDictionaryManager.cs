/*
 * Caches word definitions as raw JSON text keyed by lower-cased word. The local file is read on
 * the first lookup, and unknown playable words are requested from a dictionary server. A cache hit
 * returns a WordInstance at once. A miss returns null, and the answer arrives later through
 * ResponseHandler, which parses it, adds it to the cache, marks the cache dirty and hands it to
 * listeners through CheckAndSendDataToUi. SaveWordDataLocally writes the merged cache back, and
 * only after a new word was added. All state is static and shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineDictionaryManager {
    public delegate void UiRefreshDataFetch(WordInstance w);

    public delegate void UiRefreshDictionaryFetch(Dictionary<string, WordInstance> wdm);

    private const string DICTIONARY_FILE = ".onlineDictionaryData.txt";

    private static readonly string DICTIONARY_URL = Constants.Setting("ONLINE_DICTIONARY_SERVER", "https://words.example/") + "misc_web_server/dictionary/";
    /// <summary>
    /// Word to definition JSON text; a hit re-parses the text into a new WordInstance every time.
    /// </summary>
    private static Dictionary<string, string> dictionary = new Dictionary<string, string>();
    private static bool localDataLoaded = false;
    /// <summary>
    /// Set when ResponseHandler adds a new word; SaveWordDataLocally writes nothing while it is
    /// false.
    /// </summary>
    private static bool dirtyBit = false;
    private static string searchedWord = null;
    private static long startTime = -1;

    /// <summary>
    /// Word to the time its first pending request started, used to report the request duration when
    /// the answer arrives; each entry is removed once its response is handled.
    /// </summary>
    private static Dictionary<string, long> requestLog = new Dictionary<string, long>();

    /// <summary>
    /// WordInstances gathered for the current gameboard; CheckAndSendDataToUi raises the batch
    /// event when the count equals the game's requested word count.
    /// </summary>
    public static Dictionary<string, WordInstance> wordDataMap = new Dictionary<string, WordInstance>();
    public static UiRefreshDictionaryFetch OnUiRefreshDictionaryFetch;
    public static UiRefreshDataFetch OnUiRefreshDataFetch;


    //--------------------------------------methods-------------------------------------

    public static WordInstance GetMeaningForWord(string word) {
        // Null or empty input returns null and does not count as a search.
        if (string.IsNullOrEmpty(word) == true) {
            return null;
        }

        WordInstance wordMeaning = null;

        if (localDataLoaded == false) {
            LoadLocalData();
        }
        //converting all the words to lower case just to maintain the uniformity
        word = word.ToLower();

        // Hit: the decoded instance is also recorded in wordDataMap, though no UI event fires on
        // this path.
        if (dictionary.ContainsKey(word)) {
            wordMeaning = new WordInstance();
            wordMeaning.DecodeJSON(new JSONObject(dictionary[word]));
            wordDataMap[word] = wordMeaning;
        }
        else if (WordListManager.CheckIfWordPlayable(word)) {
            FetchMeaningForWord(word);
        }

        // Counted for every non-empty lookup, whether it hit, started a fetch or was ignored.
        ClassifierDataTracking.UpdateDictionarySearchesCount(1);
        return wordMeaning;
    }

    private static void FetchMeaningForWord(string word) {
        Debug.Log("Fetching meaning for word " + word);
        searchedWord = word;
        startTime = PSUtil.GetCurrentTimestamp();
        // A repeat request for a word still pending keeps the first start time, so the reported
        // duration runs from the first request.
        if (requestLog.ContainsKey(searchedWord) == false) {
            requestLog.Add(searchedWord, startTime);
        }

        // Two transports: a native Android request with no callback attached here, or a GET whose
        // response is passed to ResponseHandler.
        if (ConnectionWrapper.Conn.nativeSwitch) {
            Util.AndroidRequest(DICTIONARY_URL + word, "dictionary", "getWord", string.Empty);
        }
        else {
            ConnectionWrapper.Conn.SendGetRequest(DICTIONARY_URL + word, delegate(string response) {
                ResponseHandler(response);
            });
        }

        Track.TrackCounter("debug", "dictionary", "request_start",
            searchedWord);
    }

    public static void ResponseHandler(string data) {
        Debug.Log("Response received from dictionary " + data);
        try {
            //dropping the \\\ which has been added to maintain JSON format
            data = data.Replace("\\\\\\\"", "/");
            var test = new JSONObject(data);
            // Expected shape: "s" is true and "d" holds "wordData" as a JSON string, which is
            // sanitized and parsed a second time; any other payload is ignored.
            if (test.HasField("s") && test.GetField("s").b == true) {
                var dataObject = test.GetField("d");
                var innerData = dataObject.GetField("wordData");
                var wordInformation = innerData.str;
                wordInformation = Util.SanitizeData(wordInformation);
                var currentWordInstance = new JSONObject(wordInformation);
                var wordData = new WordInstance();
                wordData.DecodeJSON(currentWordInstance);

                string requestedWord = wordData.Wotd;
                if (requestLog.ContainsKey(requestedWord) == true) {
                    long requestStartTime = requestLog[requestedWord];
                    long requestEndTime = PSUtil.GetCurrentTimestamp();
                    Track.TrackCounter("debug", "dictionary", "request_end", requestedWord,
                        (requestEndTime - requestStartTime).ToString(),
                        PSUtil.GetInternetSource());
                    requestLog.Remove(requestedWord);
                }

                // An existing entry is never overwritten; only a new word sets the dirty bit.
                if (dictionary.ContainsKey(requestedWord) == false) {
                    dictionary.Add(wordData.Wotd, wordInformation);
                    dirtyBit = true;
                }

                CheckAndSendDataToUi(wordData);
            }
        }
        catch (System.Exception e) {
            // A parse failure, including a missing field, is reported by message only.
            PSUtil.ThrowException(e.Message);
        }
    }

    public static void LoadLocalData() {
        // Keeps the entries gathered in memory before the file was read, so they can be laid over
        // the file's contents below.
        var newDictionary = dictionary;
        try {
            var rawData = Util.LoadTextFromFile(DICTIONARY_FILE);
            // The stored values are quoted objects; stripping the quotes lets them parse as nested
            // objects, and Print turns each one back into text.
            rawData = rawData.Replace("\"{", "{");
            rawData = rawData.Replace("}\"", "}");
            var dictionaryData = new JSONObject(rawData);
            dictionary = new Dictionary<string, string>();
            foreach (var key in dictionaryData.keys) {
                dictionary.Add(key, dictionaryData.GetField(key).Print(false));
            }

            // When a key exists in both, the in-memory entry replaces the file's.
            foreach (var wordMeaning in newDictionary) {
                if (dictionary.ContainsKey(wordMeaning.Key)) {
                    dictionary[wordMeaning.Key] = wordMeaning.Value;
                }
                else {
                    dictionary.Add(wordMeaning.Key, wordMeaning.Value);
                }
            }
        }
        catch (System.Exception e) {
            Debug.LogError("Error while loading online dictionary local content" + e.Message);
        }

        if (dictionary == null) {
            dictionary = new Dictionary<string, string>();
        }

        // Set even when loading failed, so the file is not read again in this session.
        localDataLoaded = true;
    }

    public static void SaveWordDataLocally() {
        if (dirtyBit == false) {
            return;
        }

        // An empty cache is never written.
        if (dictionary.Count == 0) {
            return;
        }

        // Loading first merges the file's entries in, so the write below keeps words stored
        // earlier.
        if (localDataLoaded == false) {
            LoadLocalData();
        }

        var encodedString = new JSONObject(dictionary).Print(false);
        Util.WriteTextToFile(DICTIONARY_FILE, encodedString);
    }

    public static void RaiseUiRefreshDictionaryFetch(Dictionary<string, WordInstance> wdm) {
        OnUiRefreshDictionaryFetch?.Invoke(wdm);
    }

    public static void RaiseUiRefreshDataFetch(WordInstance w) {
        OnUiRefreshDataFetch?.Invoke(w);
    }

    public static void CheckAndSendDataToUi(WordInstance w) {
        RaiseUiRefreshDataFetch(w);
        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(GameboardScreen)) && GameController.data != null) {
            if (wordDataMap.ContainsKey(w.Wotd) == false) {
                wordDataMap.Add(w.Wotd, w);
            }

            if (wordDataMap.Count == GameController.data.requestedWordCount) {
                RaiseUiRefreshDictionaryFetch(wordDataMap);
            }
        }
    }
}
