using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board as the game joins it: the dictionary loaded by WarsAssetLoader from its content bundle,
/// a signed-in user, a game created by MultiPlayerGame.CreateNewGame and shown by GameController.
/// </summary>
public abstract class GameRulesTest : GameTest
{
	protected const string Me = "me1", Opp = "opp1";
	protected static readonly string[] Words = { "cat", "cats", "at", "act", "acts", "ta", "sat", "as", "tea", "eat", "ate", "tat", "hell", "quiz", "qi", "za", "ax" };
	protected GameController board;

	protected GameRulesTest()
	{
		UserWrapper.SyncId = Me;
		Game.Reset();
		// What a signed-in user's loaded data holds.
		foreach (var f in typeof(Game).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
			if (!f.IsInitOnly && !f.IsLiteral && f.GetValue(null) == null && f.FieldType.IsGenericType && f.FieldType.Namespace == "System.Collections.Generic")
				f.SetValue(null, System.Activator.CreateInstance(f.FieldType));
		string bundle = Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE);
		Directory.CreateDirectory(bundle);
		string Quote(IEnumerable<string> s) => string.Join(",", s.Select(w => "\"" + w + "\""));
		var prefixes = Words.SelectMany(w => Enumerable.Range(1, w.Length).Select(n => w.Substring(0, n))).Distinct();
		File.WriteAllText(Path.Combine(bundle, "dictionary.asset"), "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[" + Quote(Words) + "],\"scores\":[" + string.Join(",", Words.Select(w => "120")) + "]}");
		File.WriteAllText(Path.Combine(bundle, "dictionaryAppend.asset"), "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[],\"scores\":[]}");
		File.WriteAllText(Path.Combine(bundle, "prefixes.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[" + Quote(prefixes) + "]}");
		File.WriteAllText(Path.Combine(bundle, "explicitWords.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[\"hell\"]}");
		var loaded = typeof(WordListManager).GetField("dictionaryLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		loaded.SetValue(null, false);
		Single<WarsAssetLoader>();
		Single<LoadImage>();
		Single<ResponseTimeTraining>();
		Single<Track>();
		Single<WeeklyQuests>();
		Single<ConnectionWrapper>();
		Single<UIController>();
		for (int i = 0; i < 500 && !(bool)loaded.GetValue(null); i++) System.Threading.Thread.Sleep(10);
		FrameLoop.Run(5);
		Assert.True(WordListManager.CheckIfWordPlayable("cat"));
	}

	/// <summary>A scene-level singleton as the scene holds it: serialized fields empty, not null.</summary>
	protected static T Single<T>() where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		var c = go.AddComponent<T>();
		Deserialize(c, 0);
		go.SetActive(true);
		return c;
	}

	static void Deserialize(object target, int depth)
	{
		const System.Reflection.BindingFlags Fields = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
		for (var t = target.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(Fields))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null) continue;
				var ft = f.FieldType;
				object value = ft == typeof(string) ? ""
					: ft.IsArray ? System.Array.CreateInstance(ft.GetElementType(), 0)
					: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? System.Activator.CreateInstance(ft)
					: null;
				if (value != null) f.SetValue(target, value);
			}
	}

	/// <summary>A new classic game against a player, the user to move, with the racks given.</summary>
	protected MultiPlayerGame NewGame(string rack, string oppRack = null, string opp = Opp)
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame(opp, "", "Opponent");
		PutRack(game, rack, oppRack);
		board = Single<GameController>();
		if (GameBoardBottomHUD.instance == null) { Single<GameBoardBottomHUD>(); Single<GameBoardTopHUD>(); }
		board.UpdateGameBoard(game);
		return game;
	}

	/// <summary>Gives the racks named, the tiles going back into and out of the bag.</summary>
	protected static void PutRack(MultiPlayerGame game, string rack, string oppRack = null)
	{
		var bag = game.LetterBag;
		foreach (char c in game.Rack) bag[c == '*' ? 26 : c - 'A']++;
		foreach (char c in rack) bag[c == '*' ? 26 : c - 'A']--;
		game.Rack = rack;
		game.UpdateLettersList();
	}

	protected UITile Tile(string letter) =>
		board.UITiles.Select(t => t.GetComponent<UITile>()).First(t => t.Letter == letter && !t.IsPlaced && !t.finished);

	/// <summary>Places letters from the rack on the classic board from (x, y) across or down.</summary>
	protected void Place(string word, int x, int y, bool across = true)
	{
		int n = GameController.currentGame.GridDim;
		for (int i = 0; i < word.Length; i++)
		{
			int id = (x + (across ? 0 : i)) * n + y + (across ? i : 0);
			if (!board.IsBoardSlotCompleted(id))
				Assert.True(board.PlaceTileOnSlot(Tile(word[i].ToString()), id));
		}
	}
}

public class GameRulesTests : GameRulesTest
{
	[Fact]
	public void WordPlacedOnBoardIsScoredAndPlayed()
	{
		var game = NewGame("CATSXYZ");
		Place("CAT", 7, 6);

		Assert.True(board.CheckForValidWord());
		// C3 A1 T1 across the centre's double word: (3 + 1 + 1) x 2.
		Assert.Equal(10, board.CurrentScore);
		Assert.Equal(new[] { "CAT" }, board.WordsFormed.Keys);
		Assert.True(board.ApplyTurn());

		Assert.Equal("10", game.Player1Info["sc"]);
		Assert.Equal('C', game.GridMatrix[7, 6]);
		Assert.Equal(7, game.Rack.Length);
		Assert.False(game.CheckIfSelfTurn());
	}
}
