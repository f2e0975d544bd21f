/*
 * Builds a DictionaryScreen by hand, each serialized field on its own GameObject, over a
 * dictionary of cat, act and at. A stored server reply gives cat a meaning. The constructor runs
 * before each test and Dispose destroys the screen. The tests submit a search: a listed word shows
 * one tile per letter and its numbered meaning, and an unlisted word shows the invalid message
 * with the results hidden.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class DictionaryTests : GameTest, System.IDisposable
{
	private readonly DictionaryScreen screen;

	public DictionaryTests()
	{
		SceneKit.ProfileScene();
		UserWrapper.SyncId = "me";
		SceneKit.SilentConnection();
		SceneKit.Dictionary("cat", "act", "at");
		new GameObject("UIController").AddComponent<UIController>().eventSystem = new GameObject("EventSystem");
		// A meaning looked up before: the dictionary server's reply, which the game keeps.
		OnlineDictionaryManager.LoadLocalData();
		// wordData is itself a JSON document held as a string, hence the doubled escaping. It is
		// given after LoadLocalData has run.
		OnlineDictionaryManager.ResponseHandler("{\"s\":true,\"d\":{\"wordData\":\"{\\\"wd\\\":\\\"cat\\\",\\\"dfn\\\":[{\\\"pos\\\":\\\"noun\\\",\\\"txt\\\":\\\"a small furry animal\\\"}]}\"}}");

		// The screen as its prefab holds it.
		var go = new GameObject("DictionaryScreen");
		// Kept inactive while fields are wired, so Unity runs the screen's Awake and OnEnable only
		// at activation below, with every reference set.
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		screen = go.AddComponent<DictionaryScreen>();
		screen.wordContainer = Child<RectTransform>("word").transform;
		screen.phonetic = Child<Text>("phonetic");
		screen.contentContainer = Child<RectTransform>("content").transform;
		screen.scrollView = Child<RectTransform>("scroll").gameObject;
		screen.noWordDefPanel = Child<RectTransform>("noWord").gameObject;
		screen.shareButton = Child<Button>("share").gameObject;
		screen.collapsePanel = Child<Button>("collapse").gameObject;
		// Child adds no RectTransform, so the collapse and scroll objects are given one here.
		screen.collapsePanel.AddComponent<RectTransform>();
		screen.scrollView.AddComponent<RectTransform>();
		screen.invalidText = Child<WELRERENText>("invalid");
		screen.searchInputfieldV2 = Child<WELRERENInputField>("search");
		screen.soundButtonV2 = Child<Button>("sound").gameObject;
		screen.bodyTextPrefab = Child<TextMeshProUGUI>("body");
		// The tile prefab is Tile > face > letter (a WELRERENText) and score.
		var tile = new GameObject("Tile");
		tile.AddComponent<RectTransform>();
		var face = new GameObject("face");
		face.transform.SetParent(tile.transform);
		new GameObject("letter").AddComponent<WELRERENText>().transform.SetParent(face.transform);
		new GameObject("score").transform.SetParent(face.transform);
		// tilePrefab is not public, so it is set by reflection.
		typeof(DictionaryScreen).GetField("tilePrefab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, tile);
		go.SetActive(true);
		FrameLoop.RunFrame();
	}

	/// <summary>
	/// Makes a new, unparented GameObject holding only a T.
	/// </summary>
	private T Child<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Destroys the screen's object, then runs the inherited Dispose.
	/// </summary>
	void System.IDisposable.Dispose()
	{
		Object.DestroyImmediate(screen.gameObject);
		Dispose();
	}

	[Fact]
	public void SearchedWordShowsItsTilesAndMeaning()
	{
		// Mixed case still finds cat. Three tiles are expected, one per letter.
		screen.searchInputfieldV2.text = "Cat";
		screen.SearchWordOnSubmit();
		// Ten frames give the tiles and meaning time to be built.
		FrameLoop.Run(10);

		Assert.Equal(3, screen.wordContainer.childCount);
		Assert.True(screen.scrollView.activeSelf);
		Assert.False(screen.invalidText.gameObject.activeSelf);
		// Definitions are numbered from 1. Inactive children are searched too.
		Assert.Contains("1. a small furry animal", screen.contentContainer.GetComponentInChildren<TMP_Text>(true).text);
	}

	[Fact]
	public void WordNotInTheListIsReportedInvalid()
	{
		// tac uses the letters of cat and act but is not listed. The result is checked with no
		// frames run, so it shows at once.
		screen.searchInputfieldV2.text = "tac";
		screen.SearchWordOnSubmit();

		Assert.True(screen.invalidText.gameObject.activeSelf);
		Assert.Contains("not a valid", screen.invalidText.text);
		Assert.False(screen.scrollView.activeSelf);
		Assert.False(screen.soundButtonV2.activeSelf);
	}
}
