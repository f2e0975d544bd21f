/*
 * Keeps a local cache of word-of-the-day entries in "wotd.txt", keyed by "yyyy-MM-dd" date
 * strings, and asks the game server for more when the cache falls short of the 30-day window.
 * Reading Wotd loads today's entry from the file and, if there is none, sends a throttled server
 * request. The server's reply comes back through responseHandler, which merges the new entries
 * into the file through Save, and Save then reloads today's word. The static fields hold the
 * cached word, the last file contents and the last request time, and every call shares them.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using DG.Tweening;
using BugsnagUnity;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Handles the server response.
/// It is also an interface between word data retrival.
/// </summary>
public class WOTDManager
{
	private static long lastSyncTime = 0L;

	private static WordInstance wotd;

	private static string fileData = "";

	public const int MAX_WORD_ALLOWED = 30;

	private const long WOTD_SYNC_INTERVAL = 120L;

	public static WordInstance Wotd
	{
		get
		{
			if (wotd == null)
			{
				LoadWordOfTheDay();
				FetchWordData();
			}
			return wotd;
		}
	}

	public static void FetchWordData()
	{
		long currentTimestamp = PSUtil.GetCurrentTimestamp();
		// Returns early unless WOTD_SYNC_INTERVAL has passed on the PSUtil timestamp since the
		// last request, so repeated Wotd reads do not each hit the server. The time is stored
		// before the days check, so a request skipped there still restarts the interval.
		if ((double)(currentTimestamp - lastSyncTime) < (double)WOTD_SYNC_INTERVAL)
		{
			return;
		}
		lastSyncTime = currentTimestamp;
		JSONObject jSONObject = new JSONObject();
		JSONObject wordData = GetWordData();
		// Zero means the file already holds the date 29 days ahead, so nothing is requested.
		if (wordData.HasField("days") && System.Convert.ToInt32(wordData.GetField("days").str) == 0)
		{
			return;
		}
		jSONObject.AddField("d", wordData);
		jSONObject.AddField("c", "wotd");
		jSONObject.AddField("a", "fetchWotdData");
		ConnectionWrapper connectionWrapper = ConnectionWrapper.Conn;
		connectionWrapper.SendRequest(Constants.GAME_SERVER, jSONObject, (object)null, true);
	}

	private static JSONObject GetWordData()
	{
		JSONObject jSONObject = new JSONObject();
		int wordListCountFromLocalFile = GetWordListCountFromLocalFile();
		jSONObject.AddField("days", wordListCountFromLocalFile.ToString());
		// The date is today plus the days already covered. For example, with "days" at 5, the date
		// is today plus 25.
		DateTime dateTime = PSUtil.GetSystemDate().AddDays(MAX_WORD_ALLOWED - wordListCountFromLocalFile);
		jSONObject.AddField("date", dateTime.ToString("yyyy-MM-dd"));
		return jSONObject;
	}

	private static int GetWordListCountFromLocalFile()
	{
		int result = 0;
		string text = GetFileData();
		if (!string.IsNullOrEmpty(text))
		{
			DateTime endDate = PSUtil.GetSystemDate().AddDays(29.0);
			JSONObject jSONObject = new JSONObject(text);
			// A file with fewer than two keys is treated as holding no words, and the full 30 days
			// are requested.
			if (jSONObject.keys.Count < 2)
			{
				result = MAX_WORD_ALLOWED;
			}
			else if (jSONObject.keys.Contains(endDate.ToString("yyyy-MM-dd")))
			{
				result = 0;
			}
			else
			{
				Debug.Log((object)"WOTD data is not present, fetching data");
				// The second-to-last key is taken as the latest stored date. The count is the
				// number of days from it to the end date, so a latest date 20 days before the end
				// gives 20.
				string text2 = jSONObject.keys[jSONObject.keys.Count - 2];
				if (!string.IsNullOrEmpty(text2))
				{
					DateTime.TryParse(text2, out var result2);
					result = endDate.Subtract(result2).Days;
				}
				else
				{
					result = MAX_WORD_ALLOWED;
				}
			}
		}
		else
		{
			result = MAX_WORD_ALLOWED;
		}
		return result;
	}

	public static void LoadWordOfTheDay()
	{
		string text = GetFileData();
		string empty = string.Empty;
		if (string.IsNullOrEmpty(text))
		{
			wotd = null;
			return;
		}
		empty = PSUtil.GetSystemDate().ToString("yyyy-MM-dd");
		JSONObject jSONObject = new JSONObject(text);
		if (jSONObject.HasField(empty))
		{
			string text2 = jSONObject.GetField(empty).str;
			// Entries are stored as stringified JSON by Save, so the escape backslashes are
			// removed before parsing.
			text2 = text2.Replace("\\", "");
			JSONObject json = new JSONObject(text2);
			wotd = new WordInstance();
			wotd.DecodeJSON(json);
		}
		else
		{
			wotd = null;
		}
	}

	public static void Save(JSONObject obj = null)
	{
		string text = GetFileData();
		// Existing entries are kept, and keys from obj are added to them.
		JSONObject jSONObject = ((!string.IsNullOrEmpty(text)) ? new JSONObject(text) : new JSONObject());
		if (obj != null)
		{
			foreach (string key in obj.keys)
			{
				string json = PSUtil.StringifyInnerJson(obj.GetField(key));
				jSONObject.AddField(key, json);
			}
		}
		jSONObject.SetField("expVar", "1");
		fileData = jSONObject.Print(false);
		Util.WriteTextToFile("wotd.txt", fileData);
		LoadWordOfTheDay();
	}

	public static string GetFileData()
	{
		fileData = Util.LoadTextFromFile("wotd.txt", true);
		return fileData;
	}

	public static void responseHandler(string data)
	{
		data = data.Replace("\\\\\\\"", "/");
		JSONObject jSONObject = new JSONObject(data);
		// Replies with any other action are ignored.
		if (jSONObject.GetField("a").str == "fetchWotdData")
		{
			JSONObject field = jSONObject.GetField("d");
			JSONObject field2 = field.GetField("wotdData");
			string text = field2.str;
			text = Util.SanitizeData(text);
			JSONObject obj = new JSONObject(text);
			Save(obj);
		}
	}
}
