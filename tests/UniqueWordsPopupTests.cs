/*
 * Opens UniqueWordsFormedPopup over a plain screen, using a popup prefab built by hand, and checks
 * its word rows. Of six unique words formed, the popup lists the last five, newest first, each as
 * letter tiles showing the letter and its score. The row divider shows on the first row but not
 * the last, and the default text stays hidden while there are words.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The unique words popup (UniqueWordsFormedPopup) opened from the profile.
public class UniqueWordsPopupTests : FreshStartTest
{
	/// <summary>
	/// The tile template starts inactive, with its letter and score texts set into the display's
	/// fields through AppShellTestScene.Set.
	/// </summary>
	private static GameObject Tile()
	{
		var tile = new GameObject("TileImage", typeof(RectTransform));
		tile.SetActive(false);
		AppShellTestScene.Child(tile, "gradient");
		var display = tile.AddComponent<LetterTileDisplayTile>();
		AppShellTestScene.Set(display, "letterText", AppShellTestScene.Child(tile, "letter").AddComponent<TextMeshProUGUI>());
		AppShellTestScene.Set(display, "scoreText", AppShellTestScene.Child(tile, "score").AddComponent<TextMeshProUGUI>());
		return tile;
	}

	// The popup prefab (opened over the profile screen, here a plain screen): a container for word rows, a row template (its first child a divider) and a tile template.
	private static void Build(GameObject go)
	{
		// Build runs only for the popup type, on the object the screen manager creates.
		var popup = go.GetComponent<UniqueWordsFormedPopup>();
		AppShellTestScene.Set(popup, "panel", AppShellTestScene.Child(go, "panel"));
		AppShellTestScene.Set(popup, "blackOverlay", AppShellTestScene.Child(go, "overlay").AddComponent<Image>());
		AppShellTestScene.Set(popup, "wordPanelContainer", AppShellTestScene.Child(go, "container"));
		var row = AppShellTestScene.Child(go, "wordPanel");
		AppShellTestScene.Child(row, "divider");
		// The row template is inactive, and its first child, the divider, is what the test reads
		// per row.
		row.SetActive(false);
		AppShellTestScene.Set(popup, "wordPanel", row);
		var text = AppShellTestScene.Child(go, "default").AddComponent<TextMeshProUGUI>();
		text.gameObject.SetActive(false);
		AppShellTestScene.Set(popup, "defaultText", text);
		AppShellTestScene.Set(popup, "tileImage", Tile());
	}

	[Fact]
	public void PopupShowsTheLastFiveUniqueWordsNewestFirstAsScoredTiles()
	{
		AppShellTestScene.StartScreenManager(new[] { typeof(ScreenFrameworkOtherScreen), typeof(UniqueWordsFormedPopup) }, (t, go) => { if (t == typeof(UniqueWordsFormedPopup)) Build(go); });
		string[] words = { "cat", "act", "tea", "eat", "rat", "quiz" };
		GameWorld.Dictionary(words);
		UserWrapper.SyncId = "me";
		Game.LoadGameData();
		// UniqueWordsFormed is static game data, so it is cleared both here and in finally.
		Game.UniqueWordsFormed.Clear();
		try
		{
			// Ids are added oldest first, from cat to quiz, so quiz is expected in the top row.
			foreach (var w in words) Game.UniqueWordsFormed.Add(WordListManager.GetWordId(w));

			PSScreenManager.ShowScreen<ScreenFrameworkOtherScreen>();
			var popup = PSScreenManager.ShowPopupImmediate<UniqueWordsFormedPopup>(new object[] { false });
			FrameLoop.Run(30);

			var container = ((GameObject)GameWorld.Get(popup, "wordPanelContainer")).transform;
			var rows = Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i)).ToList();
			string Word(Transform row) => string.Concat(row.GetComponentsInChildren<LetterTileDisplayTile>().Select(t => ((TMP_Text)GameWorld.Get(t, "letterText")).text));
			// Letters show upper-case, and cat, the oldest of the six, is left out.
			Assert.Equal(new[] { "QUIZ", "RAT", "EAT", "TEA", "ACT" }, rows.Select(Word));
			var q = rows[0].GetComponentsInChildren<LetterTileDisplayTile>()[0];
			Assert.Equal("10", ((TMP_Text)GameWorld.Get(q, "scoreText")).text);
			Assert.True(rows[0].GetChild(0).gameObject.activeSelf);
			// The divider is on for the first row and off for the last.
			Assert.False(rows[4].GetChild(0).gameObject.activeSelf);
			Assert.False(((TMP_Text)GameWorld.Get(popup, "defaultText")).gameObject.activeSelf);
		}
		finally { Game.UniqueWordsFormed.Clear(); UserWrapper.SyncId = ""; }
	}
}
