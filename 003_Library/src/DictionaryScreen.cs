/*
 * Shows a word's dictionary entry: `Initialize` unpacks its parameters into `setup`, which draws
 * the word as letter tiles and its phonetic text. It also builds a rich-text body from numbered
 * definitions and example sentences, or shows a fixed message for unplayable or blank words.
 * Searches from the input field or a last-played word go through `SearchWordMeaning`. That either
 * re-enters `Initialize` with a meaning `OnlineDictionaryManager` already has, or subscribes to
 * its refresh event and starts a 4-second `CheckForResponse` timeout. While the game board
 * (`scrabblePrefab`) is active, opening the screen pauses the game and turns the camera off, and
 * `Hide` turns both back on. `wd`/`word` hold the word on display, `scrollText` is one reused body
 * text, and `panelState` tracks the collapse panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;
using WellaLor;
using I2.Loc;

public class DictionaryScreen : TweenedScreen
{
	/// <summary>
	/// Horizontal step between letter tiles in CreateWord: 72 for words of up to 13 letters drawn
	/// at half scale, 50 for longer words drawn at 0.3 scale.
	/// </summary>
	float gapXL = 72, gapX = 50;
	[Space]
	[Header("PUBLIC GAMEOBJECT REFRENCES")]
	public GameObject screen;
	public Transform wordContainer;
	public Text phonetic;
	public Transform contentContainer;
	public GameObject scrollView;
	public GameObject noWordDefPanel;
	public GameObject shareButton;
	public GameObject collapsePanel;
	public WELREREN.WELRERENText invalidText;
	public WELREREN.WELRERENInputField searchInputfieldV2;
	public GameObject crossButton;
	public GameObject soundButtonV2;
	public GameObject wordPanel;
	public TMP_Text shareText;
	public Image poweredByPanel;
	public TMP_Text noWordPanelText;
	[Space]
	[Header("PREFAB REFERENCES")]
	private GameObject tilePrefab;
	public TMP_Text bodyTextPrefab;
	/// <summary>
	/// True from the moment an online lookup is started until ReloadScreenWithWordData receives its
	/// result; CheckForResponse only reports a failure while this is still true.
	/// </summary>
	bool waitingForWordMeaning = false;
	string word, wordDesc;
	WordInstance wd;
	/// <summary>
	/// Created once from bodyTextPrefab on the first ShowWordDesc and then reused;
	/// UnpopulateContentChildren detaches and hides it, and ShowWordDesc parents it back under
	/// contentContainer.
	/// </summary>
	private TMP_Text scrollText;
	public static DictionaryScreen instance;
	/// <summary>
	/// True while the collapse panel is in its raised position; ShowPannel flips it on every call.
	/// </summary>
	private bool panelState = true;
    const string TITLE_COLOR_TAG_OLD_UI = "<color=#000000de>";		//For old UI
	const string TITLE_COLOR_TAG_NEW_UI = "<color=#000000de>";	//For new UI
	const string CONTENT_COLOR_TAG_OLD_UI = "<color=#000000de>";	//For old UI
	const string CONTENT_COLOR_TAG_NEW_UI = "<color=#000000de>";	//For new UI
	string titleColorTag;
	string contentColorTag;
    const string TITLE_SIZE_TAG_OLD_UI = "<size=50>";		//For old UI
	const string TITLE_SIZE_TAG_NEW_UI = "<size=49>";		//For new UI
	const string CONTENT_SIZE_TAG_OLD_UI = "<size=45>";		//For old UI
	const string CONTENT_SIZE_TAG_NEW_UI = "<size=41>";		//For new UI
	string titleSizeTag;
	string contentSizeTag;

	public GameObject TilePrefab
	{
		get
		{
			// The tile prefab is loaded from the "common" asset bundle on first access and cached
			// in the field for later words.
			if(tilePrefab == null)
			{
				tilePrefab = (GameObject)WarsAssetLoader.LoadAsset(tilePrefab, AssetLoader.AssetTypes.ASSET_TYPE_GAMEOBJECT, "Tile", "common");
			}
			return tilePrefab;
		}
	}

	void Awake ()
	{
		// Static handle for other code; if several instances awake, the last one wins.
		instance = this;
	}

	void OnDestroy()
	{
		// Removes a handler that SearchWordMeaning may have left subscribed while a lookup was
		// still pending when the screen was destroyed.
		OnlineDictionaryManager.OnUiRefreshDataFetch -= ReloadScreenWithWordData;
	}

	void Start ()
	{
		// Clearing first means a click runs only the handler added here, even if Start runs again
		// or the button already had listeners.
		collapsePanel.GetComponent<Button>().onClick.RemoveAllListeners();
		shareButton.GetComponent<Button>().onClick.RemoveAllListeners();
		collapsePanel.GetComponent<Button>().onClick.AddListener(ShowPannel);
		shareButton.GetComponent<Button>().onClick.AddListener(ShareButtonClicked);
	}

	void OnEnable()
	{
		// Subscribed on enable and removed in OnDisable, so pressing submit only searches while
		// the screen is shown, and re-enabling never adds the handler twice.
		searchInputfieldV2.OnSubmit += SearchWordOnSubmit;
		//Set text to empty string
		screen = gameObject;
		searchInputfieldV2.text = string.Empty;
		// A panel left collapsed from the last visit is animated back up, so each opening starts
		// with panelState true.
		if(!panelState)
			ShowPannel();
		// Over a running game, touches are blocked, the game is paused and the camera is turned
		// off; Hide undoes all three.
		if(UIController.instance.scrabblePrefab != null)
		{
			if(UIController.instance.scrabblePrefab.activeSelf == true)
			{
				GameController.data.ignoreTouchLayer.SetActive(true);
				GameController.data.paused = true;
                GameController.data.ToggleCamera(false);
			}
		}
		ResetScaleAndPosition();
		// Detaches the previous description so no stale definition shows before the new one is
		// built.
		UnpopulateContentChildren();
	}

	void OnDisable()
	{
		searchInputfieldV2.OnSubmit -= SearchWordOnSubmit;
	}

	public void SearchWordOnSubmit()
	{
		SearchWordMeaning();
	}

	//Call this method to reset the scale of the screen on the screen manager
	void ResetScaleAndPosition()
	{
		// Zero offsetMin and offsetMax make the rect fill its anchors exactly, undoing any scale
		// or offset left on the screen object.
		screen.transform.localScale = Vector3.one;
		screen.transform.localPosition = Vector3.zero;
		screen.transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		screen.transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
	}

	void ShowKeyBoard()
	{
		StartCoroutine(ShowKeyboardEnumerator());
	}

	IEnumerator ShowKeyboardEnumerator()
	{
		// Realtime wait, so the delay still ends while the game is paused and the time scale may
		// be zero.
		yield return new WaitForSecondsRealtime(0.5f);
		searchInputfieldV2.Select();
	}

	/// <summary>
	/// Parameters: [0] the WordInstance to show, [1] an optional last-played word, [2] an optional
	/// bool meaning the word came from the word of the day; missing optional entries default to ""
	/// and false.
	/// </summary>
	public override BaseScreen Initialize(params object [] parameters)
	{
		string lastPlayedWord = "";
		bool fromWotd = false;
		if(parameters.Length > 2)
		{
			fromWotd = (bool)parameters[2];
		}
		if(parameters.Length > 1)
		{
			lastPlayedWord = (string)parameters[1];
		}
		WordInstance meaning = (WordInstance)parameters[0];
		// setup runs before the base Initialize, so the content is already filled when the base
		// screen logic runs.
		setup(meaning.Stripped(), lastPlayedWord, fromWotd);
		return base.Initialize(parameters);
	}

	/// <summary>
	/// With no word instance, it searches lastPlayedWord or focuses the search field instead.
	/// Otherwise it picks one of three cases. A playable word gets its full description, or a
	/// fallback message when all parts are blank. A non-playable word opened from the word of the
	/// day still gets its description. Any other word gets the "not valid" message.
	/// </summary>
	public void setup (WordInstance wd, string lastPlayedWord = "", bool fromWotd = false)						
	{
		if(wd == null)
		{
			if(!string.IsNullOrEmpty(lastPlayedWord))
			{
				SearchWordMeaning(lastPlayedWord);
			}
			else
			{
				ShowKeyBoard();
			}
			noWordDefPanel.SetActive(true);
		}
		else
		{
			noWordDefPanel.SetActive(false);
			word = wd.Wotd;
			this.wd = wd;
			CreateWord();
			ShowPhonetic();
			if(WordListManager.CheckIfWordPlayable(word) && wd != null)
			{
				EnableSoundAndShareButton();
				wordDesc = CreatePosAndDefinition(wd);
				wordDesc += CreateExamples(wd);
				// Both builders return "" when they have nothing, so whitespace-only text means no
				// content. For example, an empty PosDefMap and empty Sentences give "", which
				// selects the fallback message.
				if(string.IsNullOrEmpty(wordDesc.Trim()))
				{
					// ShowWordDesc compares against this exact text to show invalidText instead of
					// the scroll view, so the two must match.
					wordDesc = "This is a valid Word Wars word, but no definition was found.";
					HideSoundAndShareButton();
					//Track
					Track.TrackCounter("dictionary", word, "ww_valid", "", "", "", "", "", "");
				}
				else
				{
				  	//Track
					Track.TrackCounter("dictionary", word, "valid", "", "", "", "", "", "");
				}
				ShowWordDesc(wordDesc);
			}
			else if(wd != null & fromWotd)
			{
				EnableSoundAndShareButton();
				wordDesc = CreatePosAndDefinition(wd);
				wordDesc += CreateExamples(wd);
				ShowWordDesc(wordDesc);
			}
			else
			{
				wordDesc = "This is not a valid Word Wars word.";
				ShowWordDesc(wordDesc);
				HideSoundAndShareButton();
			}
		}
		if(UIController.instance.scrabblePrefab != null)
		{
			if(UIController.instance.scrabblePrefab.activeSelf == true)
			{
				GameController.data.ignoreTouchLayer.SetActive(true);
				GameController.data.paused = true;
                GameController.data.ToggleCamera(false);
			}
		}
	}

	void HideSoundAndShareButton()
	{
	  	soundButtonV2.SetActive(false);
		collapsePanel.SetActive(false);
	}

	void EnableSoundAndShareButton()
	{
	  	soundButtonV2.SetActive(true);
		collapsePanel.SetActive(true);
	}

	void CreateWord()
	{
		//Destroy all the tile objects in the word panel container
		for(int i = 0; i < wordContainer.childCount; i ++)
		{
			GameObject instance = wordContainer.GetChild(i).gameObject;
			if(instance != null)
			{
				Destroy(instance);
			}
		}

		float gap = 0;
		wordContainer.gameObject.SetActive(true);
		Vector3 localScale;
		if (word.Length > 13)
		{
			gap = gapX;
			localScale = new Vector3(0.3f, 0.3f, 0.3f);
		}
		else
		{
			gap = gapXL;
			localScale = new Vector3(0.5f, 0.5f, 0.5f);
		}

		// Tiles start at x = 22 and move right by the gap. "cat" gives tiles at 22, 94 and 166 at
		// scale 0.5, and a 14-letter word gives 22, 72, … 672 at scale 0.3.
		float i_X = 22f;
		foreach(char c in word)
		{
			// Create new instances of tiles.
			GameObject newTile = (GameObject)Instantiate(TilePrefab);
			newTile.transform.GetChild(0).GetChild(0).GetComponent<WELREREN.WELRERENText>().text = c.ToString().ToUpper();
			// Only the letter text is used on a dictionary tile; the second child of the tile's
			// first child is hidden.
			newTile.transform.GetChild (0).GetChild (1).gameObject.SetActive (false);
			newTile.GetComponent<RectTransform>().anchoredPosition = new Vector3(i_X, 27.5f, 0);
			i_X += gap;
			// worldPositionStays is false, so the anchoredPosition set above is kept relative to
			// wordContainer.
			newTile.transform.SetParent(wordContainer.transform, false);
			newTile.transform.SetAsLastSibling();
			newTile.transform.localScale = localScale;
		}
	}

	void ShowPhonetic()
	{
		phonetic.text = wd.Phonetic;
	}

	public void PlayTextToSpeech()
	{
		Util.PlayTextToSpeech(word);
		Track.TrackCounter("dialog", "", "", "dictionary", "sound", "", "", "", "");
	}

	public void ShareButtonClicked()
	{
		SoundController.data.playTap();
		// The localized template has %WORD% replaced by the quoted upper-case word, and the stored
		// link is appended; the link is "" if that PlayerPrefs key was never set.
		StringBuilder message = new StringBuilder(Library.Strings.DICTIONARY_PANEL_SHARE_TEXT);
		var worddef = "\'" + word.ToUpper() + "\'";
		var dyLink = PlayerPrefs.GetString("SHARE_DICTIONARY_DYNAMIC_LINK");

		message.Replace("%WORD%", worddef);
		message.Append(dyLink);
		var cloudPlatformType = PSUtil.GetTrackingClient();
		// Client 0 shares through Util.shareText and 1 through IOSBridge; any other value shares
		// nothing but is still tracked.
		if (cloudPlatformType == 0)
			Util.shareText(message.ToString(), "", "wotd");
		else if (cloudPlatformType == 1)
			IOSBridge.ShareText(message.ToString());

		Track.TrackCounter("dialog", "", "", "dictionary", "share", "", "", "", "");
	}

	public void BackButtonClicked()
	{
		SoundController.data.playTap();
		GameController.ResetHelpTimers();
		PSScreenManager.BackActionOnFocus();
		Track.TrackCounter("dialog", "", "", "wotd", "close", "", "", "", "");
	}

	/// <summary>
	/// Produces a header followed by numbered sentences split on "$$". "A b.$$C d." becomes the
	/// header, "1. A b." and "2. C d.". When the first piece is empty, for instance when Sentences
	/// is "", the result is "" and the header is dropped too.
	/// </summary>
	string CreateExamples(WordInstance wotd)
	{
		string examples = "";
		string header = "<size=55>" + Util.ReturnStringInTitleCase("EXAMPLE SENTENCE") + "</size>";
		examples = header;
		string[] arr = wotd.Sentences.Trim().Split(new string[]{"$$"}, System.StringSplitOptions.None);
		if(arr.Length != 0 && !string.IsNullOrEmpty(arr[0]))
		{
			examples += RefactorString(arr);
		}
		else
		{
			examples = "";
		}
		return examples;
	}

	/// <summary>
	/// Concatenates every part of speech's "$$"-separated definitions into one list, in the map's
	/// enumeration order, and drops empty pieces. Numbering runs on across parts of speech, so
	/// "x$$y" and "z" become 1. x, 2. y, 3. z.
	/// </summary>
	string CreatePosAndDefinition(WordInstance wotd)
	{
		string posAndDefinitions = "";
		var posDefArr = new List<string>();
		foreach (var a in wotd.PosDefMap)
			posDefArr.AddRange(a.Value.Split(new string[] { "$$" }, System.StringSplitOptions.None));
		for (int i = posDefArr.Count - 1; i >= 0; i--)
			if (string.IsNullOrEmpty(posDefArr[i]))
				posDefArr.RemoveAt(i);
		posAndDefinitions += RefactorString(posDefArr.ToArray());
		return posAndDefinitions;
	}

	/// <summary>
	/// Writes each entry back into the passed array with every "/" turned into a double quote. Each
	/// entry is wrapped at size 35 with a 1-based number and followed by a blank line.
	/// </summary>
	string RefactorString(string[] arr)
	{
		string refStr = "";
		for(int i = 0; i < arr.Length; i++)
		{
			arr[i] = arr[i].Replace("/","\"");
			if(i == 0)
			{
				refStr = refStr + "<size=35>" + (i + 1) + ". " + arr[i] + "</size> \n\n";
			}
			else
			{
				refStr = refStr + "<size=35>" + (i + 1) + ". " + arr[i] + "</size> \n\n";
			}
		}
		return refStr;
	}

	void ShowWordDesc(string wordDesc)
	{
		if(scrollText == null)
		{
			scrollText = (TMP_Text)Instantiate(bodyTextPrefab);
		}
		// Empty text becomes one of the three fixed messages, which the next check routes to
		// invalidText.
		if(string.IsNullOrEmpty(wordDesc))
		{
			wordDesc = "VALID WW WORD.. NO DEFINITION AVAILABLE";
		}
		if(wordDesc == "This is not a valid Word Wars word." || wordDesc == "This is a valid Word Wars word, but no definition was found." || wordDesc == "VALID WW WORD.. NO DEFINITION AVAILABLE")
		{
			scrollView.gameObject.SetActive(false);
			collapsePanel.gameObject.SetActive(false);
			invalidText.text = wordDesc;
			invalidText.gameObject.SetActive(true);
		}
		else
		{
			scrollView.gameObject.SetActive(true);
			collapsePanel.gameObject.SetActive(true);
			invalidText.gameObject.SetActive(false);

			// The content is scrolled back to the top before the new text goes in.
			contentContainer.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			scrollText.text = wordDesc;
			scrollText.transform.SetParent(contentContainer, false);
			scrollText.gameObject.SetActive(true);
			scrollText.transform.SetAsLastSibling();
			//Invoke callback to reset the container's position
			Invoke("ResetContentContainer", 0.1f);
		}
	}

	void ResetContentContainer()
	{
		// Switching the container off and on after the text is set makes its components go through
		// disable and enable again with the new content in place.
		contentContainer.gameObject.SetActive(false);
		contentContainer.gameObject.SetActive(true);
	}

	//During searching of word we wont check if the word is playable or not
	void SearchWordMeaning(string lastPlayedWord = "")
	{
		//Track
		Track.TrackCounter("dialog", "", "", "dictionary", "search", "", "", "", "");
		if(!UIController.instance.CheckForInternet(false))
		{
			UIController.instance.ShowInPlayNotif("", "noInternet",null, 0);
		}
		else
		{
			// The shared word-data map is cleared before every lookup, so GetMeaningForWord works
			// from an empty map here.
			OnlineDictionaryManager.wordDataMap.Clear();
			string enteredWord = "";
			if(!string.IsNullOrEmpty(lastPlayedWord))
			{
				enteredWord = lastPlayedWord;
			}
			else
			{
				// Typed text is lower-cased; a lastPlayedWord is used exactly as passed.
				enteredWord = searchInputfieldV2.text.ToLower();
			}

			// Searching the word already on display does nothing, which also avoids a second
			// fetch.
			if(wd != null && wd.Wotd == enteredWord)
			{
				Debug.Log("same word was searched again");
				return;
			}

			if (string.IsNullOrEmpty(enteredWord))
				return;

			if(Util.hasOnlyAlphabets(enteredWord))
			{
				UnpopulateContentChildren();
				// Spaces are removed only after the alphabet check has passed.
				enteredWord = enteredWord.Replace(" ", "");
				if(WordListManager.CheckIfWordPlayable (enteredWord))
				{
					WordInstance meaning = OnlineDictionaryManager.GetMeaningForWord(enteredWord);
					if (meaning == null)
					{
						// Subscribed per lookup and removed in ReloadScreenWithWordData,
						// CheckForResponse and OnDestroy.
						OnlineDictionaryManager.OnUiRefreshDataFetch += ReloadScreenWithWordData;
						waitingForWordMeaning = true;
						// Cancelling any earlier timeout leaves one 4-second timer, counted from
						// the latest lookup.
						if (IsInvoking("CheckForResponse"))
							CancelInvoke("CheckForResponse");
						Invoke("CheckForResponse", 4f);
						// The spinner shown depends on whether the board is active;
						// ReloadScreenWithWordData and CheckForResponse test the same condition to
						// hide the matching one.
						if (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf == true)
						{
							GameController.data.spinnerLoadingDictCanvas.SetActive(true);
						}
						else
						{
							UIController.instance.loadingIconScreen.SetActive(true);
							UIController.instance.loadingIconScreen.transform.SetAsLastSibling();
							UIController.instance.loadingText.text = "";
						}
					}
					else
					{
						Initialize(meaning);
					}
				}
				else
				{
					// An unplayable word still gets a bare instance, so setup draws its tiles with
					// the "not a valid" message.
					WordInstance wrongWord = new WordInstance();
					wrongWord.Wotd = enteredWord;
					Initialize(wrongWord);
					Track.TrackCounter("dictionary", enteredWord, "invalid", "", "", "", "", "", "");
				}
			}
			else
			{
				Track.TrackCounter("dictionary", enteredWord, "invalid", "", "", "", "", "", "");
				Util.ShowMessage("No definition available");
				Debug.Log("Word contains numbers...");
			}
		}
	}

	void ReloadScreenWithWordData(WordInstance w)
	{
		// Unsubscribing first means each lookup reloads the screen at most once; clearing the flag
		// makes the pending CheckForResponse do nothing.
		OnlineDictionaryManager.OnUiRefreshDataFetch -= ReloadScreenWithWordData;
		waitingForWordMeaning = false;
		if (UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf == true)
		{
			GameController.data.spinnerLoadingDictCanvas.SetActive(false);
		}
		else
		{
			UIController.instance.loadingIconScreen.SetActive(false);
		}
		Initialize(w);
	}

	void UnpopulateContentChildren()
	{
		GameObject instance = null;
		List<GameObject> children = new List<GameObject>();
		// Children are collected first because SetParent(null) changes childCount and the indices
		// during the loop. They are detached and hidden, not destroyed, which is how scrollText
		// survives for reuse.
		for(int i = 0; i < contentContainer.childCount; i ++)
		{
			instance = contentContainer.GetChild(i).gameObject;
			if(instance != null)
			{
				children.Add(instance);
			}
		}
		int len = children.Count;
		for(int i = 0; i < len; i ++)
		{
			Debug.Log("Obj name is : " + children[i].name);
			children[i].transform.SetParent(null, false);
			children[i].gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		if(GameController.data != null)
		{
			if(GameController.data.dictionaryCanvas.activeSelf == true)
			  GameController.data.dictionaryCanvas.SetActive(false);
		}
		if(UIController.instance.scrabblePrefab != null)
		{
			if(UIController.instance.scrabblePrefab.activeSelf == true)
			{
				GameController.data.ignoreTouchLayer.SetActive(false);
				GameController.data.paused = false;
                GameController.data.ToggleCamera(true);
				// Marks the play screen as current again when returning to a running game; the
				// same value is checked elsewhere to decide whether to resume play.
				Util.CurScreen = 3;
			}
		}
		// Deactivating the screen also runs OnDisable, which removes the submit handler.
		screen.SetActive(false);
	}

	void CheckForResponse()
	{
		if(waitingForWordMeaning == true)
		{
			// Runs 4 seconds after a lookup and only acts if no result arrived. The global loading
			// icon is hidden whenever the in-game spinner is not the one showing.
			if(UIController.instance.scrabblePrefab != null && UIController.instance.scrabblePrefab.activeSelf == true && GameController.data.spinnerLoadingDictCanvas.activeSelf)
			{
				GameController.data.spinnerLoadingDictCanvas.SetActive(false);
			}
			else
			{
				UIController.instance.loadingIconScreen.SetActive(false);
			}
			OnlineDictionaryManager.OnUiRefreshDataFetch -= ReloadScreenWithWordData;
			//Track
			Track.TrackCounter("dialog", "", "", "dictionary", "not_available", "", "", "", "");
			Util.ShowMessage("Oops! We could not get the definition for you. Please try again");
		}
	}

	public void ShowPannel()
	{
		RectTransform rect = collapsePanel.GetComponent<RectTransform>();
		float yLength = 275f;
		float duration = 0.25f;
		// Collapsing slides the panel down 275 units and makes the scroll view 275 taller over
		// 0.25 s; expanding reverses both, so the two moves always stay paired.
		if (panelState)
		{
			collapsePanel.GetComponent<RectTransform>().DOLocalMove(new Vector2(rect.localPosition.x, rect.localPosition.y - yLength), duration);
			scrollView.GetComponent<RectTransform>().DOSizeDelta(new Vector2(scrollView.GetComponent<RectTransform>().sizeDelta.x, scrollView.GetComponent<RectTransform>().sizeDelta.y + yLength), duration);
			panelState = false;
		}
		else
		{
			collapsePanel.GetComponent<RectTransform>().DOLocalMove(new Vector2(rect.localPosition.x, rect.localPosition.y + yLength), duration);
			scrollView.GetComponent<RectTransform>().DOSizeDelta(new Vector2(scrollView.GetComponent<RectTransform>().sizeDelta.x, scrollView.GetComponent<RectTransform>().sizeDelta.y - yLength), duration);
			panelState = true;
		}
	}


	public void SearchButtonV2Clicked()
	{
		SoundController.data.playTap();
		// Clears the search field rather than starting a search.
		searchInputfieldV2.text = "";
	}

	public void ToggleCrossButton()
	{
		string txt = searchInputfieldV2.text;
		// The clear button is shown only while the field holds text.
		if(string.IsNullOrEmpty(txt))
		{
			crossButton.SetActive(false);
		}
		else
		{
			crossButton.SetActive(true);
		}
	}

	public void InputFieldCloseButtonClicked ()
	{
		searchInputfieldV2.text = string.Empty;
	}
}
