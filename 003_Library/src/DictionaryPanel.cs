/*
 * Fills one card for a word: letter tiles, phonetic text, a part-of-speech title and a numbered
 * definition list cut to about 70 characters. The button handlers use the word and WordInstance
 * stored by init. They play speech, share a screenshot, open the full dictionary view or close the
 * popup, and each one logs a tracking counter. When no share link is stored, init starts creating
 * one. The panel destroys itself whenever it is disabled.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DictionaryPanel : MonoBehaviour
{
	[Space]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public Transform wordContainer;

	public GameObject crossButton;

	public TMP_Text phonetic;

	public TMP_Text descTitle;

	public TMP_Text descBody;

	[Space]
	[Header("PREFAB REFRENCES")]
	public GameObject tilePrefab;

	private float gapXL = 60f;

	private float gapX = 50f;

	private string word = "";

	private WordInstance wd;

	private const int MAX_LETTERS_ALLOWED = 70;

	public static DictionaryPanel instance;

	private bool stringShortened;

	public Transform SharepointA;

	public Transform SharepointB;

	public Transform SharepointC;

	private void Awake()
	{
		instance = this;
	}

	public void init(WordInstance wd, bool hideCrossButton = false)
	{
		word = wd.Wotd;
		this.wd = wd;
		CreateWord();
		ShowPhonetic();
		SetPosAndDefinition(wd);
		CheckForDeepLink();
		// With hideCrossButton the close button is destroyed rather than hidden, so it cannot be
		// shown again.
		if (hideCrossButton)
		{
			UnityEngine.Object.Destroy(crossButton);
		}
	}

	/// <summary>
	/// num counts the characters used by earlier parts of speech and num2 those of the current one.
	/// Once the total passes 70, the last definition is rebuilt word by word while it stays under
	/// 70, ending with "...", and no further parts of speech are read. Example: a 60-character
	/// definition followed by "small furry animal" gives 78, which falls back to 60; "small" fits
	/// (66), but "furry" would reach 71, so the entry becomes " small...". The title shows the last
	/// part of speech read.
	/// </summary>
	private void SetPosAndDefinition(WordInstance wotd)
	{
		string text = "";
		string text2 = "";
		int num = 0;
		int num2 = 0;
		bool flag = false;
		foreach (KeyValuePair<string, string> item in wotd.PosDefMap)
		{
			if (flag)
			{
				break;
			}
			text = item.Key.ToUpper();
			num2 = 0;
			string[] array = item.Value.Split(new string[1] { "$$" }, StringSplitOptions.None);
			List<string> list = new List<string>();
			string[] array2 = array;
			foreach (string text3 in array2)
			{
				num2 += text3.Length;
				list.Add(text3);
				if (num2 + num > 70)
				{
					num2 -= text3.Length;
					flag = true;
					break;
				}
			}
			if (flag)
			{
				string[] array3 = list[list.Count - 1].Split(' ');
				string text4 = "";
				string[] array4 = array3;
				foreach (string text5 in array4)
				{
					if (num2 + num + text5.Length < 70)
					{
						text4 = text4 + " " + text5;
						num2 += text5.Length + 1;
						continue;
					}
					text4 += "...";
					break;
				}
				list[list.Count - 1] = text4;
			}
			else
			{
				num += num2;
			}
			text2 += RefactorString(list);
		}
		// When every definition is empty, a fixed message replaces the body.
		if (string.IsNullOrEmpty(text2.Trim()))
		{
			Debug.Log("Definition not found..");
			text2 = "This is a valid Word Wars word, but no definition was found.";
		}
		descTitle.text = text;
		descBody.text = text2;
	}

	/// <summary>
	/// Numbers entries by their position and skips empty ones without renumbering, so ["", "run"]
	/// gives "2. run"; slashes become double quotes.
	/// </summary>
	private string RefactorString(List<string> arr)
	{
		string text = "";
		int num = 0;
		while (num < arr.Count)
		{
			if (!string.IsNullOrEmpty(arr[num]))
			{
				arr[num] = arr[num].Replace("/", "\"");
				text = text + (num + 1) + ". " + arr[num] + "\n";
			}
			num++;
		}
		return text;
	}

	private void CreateWord()
	{
		wordContainer.GetComponent<LetterTileDisplay>().Init(word, "");
	}

	private void ShowPhonetic()
	{
		phonetic.text = wd.Phonetic;
	}

	public void PlayTextToSpeech()
	{
		Util.PlayTextToSpeech(word);
		Track.TrackCounter("dialog", "", "", "meaning", "sound");
	}

	public void ShareButtonClicked()
	{
		if (!UIController.instance.CheckForInternet())
		{
			UIController.instance.ShowInPlayNotif("", "noInternet");
			return;
		}
		SoundController.data.playTap();
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(Library.Strings.DICTIONARY_PANEL_SHARE_TEXT);
		string text = "'" + word.ToUpper() + "'";
		string @string = PlayerPrefs.GetString("SHARE_DICTIONARY_DYNAMIC_LINK");
		stringBuilder.Replace("%WORD%", text);
		string sprite = "ww_dict_panel_" + word;
		UIController.instance.ShareWithScreenShot(SharepointA, SharepointB, SharepointC, "", stringBuilder.ToString(), sprite, word.ToUpper(), @string, 5, "meaning");
		Track.TrackCounter("dialog", "", "", "meaning", "share");
	}

	public void OpenDictionaryView()
	{
		SoundController.data.playTap();
		// Hides the popup through its static instance before opening the full view.
		DictionaryMeaningPopup.instance.Screen.SetActive(value: false);
		GameController.data.OpenDictionaryViewScreen(wd, "game");
		Track.TrackCounter("dialog", "", "", "meaning", "full_definition");
	}

	public void CloseDictionaryMeaningPopup()
	{
		SoundController.data.playTap();
		PSScreenManager.BackActionOnFocus();
		Track.TrackCounter("dialog", "", "", "meaning", "close");
		GameController.data.CheckAndShowChatSuggestionsPopupVar1(justHideView: true);
	}

	private void OnDisable()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void CheckForDeepLink()
	{
		string @string = PlayerPrefs.GetString("SHARE_DICTIONARY_DYNAMIC_LINK");
		if (string.IsNullOrEmpty(@string))
		{
			FirebaseDynamicLink.instance.CreateAndDisplayUnguessableShortLinkAsync(User.EncodeDataForDeepLink(6), true, true, 6);
		}
	}
}
