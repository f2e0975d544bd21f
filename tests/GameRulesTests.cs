using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board as the game joins it: the dictionary loaded by WarsAssetLoader from its content bundle,
/// a signed-in user, a game created by MultiPlayerGame.CreateNewGame and shown by GameController.
/// </summary>
public abstract class GameRulesTest : GameTest, System.IDisposable
{
	protected const string Me = "me1", Opp = "opp1";
	protected static readonly string[] Words = { "cat", "cats", "at", "act", "acts", "ta", "sat", "as", "tea", "eat", "ate", "tat", "hell", "quiz", "qi", "za", "ax", "pirates" };
	protected GameController board;

	protected GameRulesTest()
	{
		UserWrapper.SyncId = Me;
		Game.Reset();
		GameController.currentGame = null;   // an earlier test's game: the new board's OnEnable would show it and search its moves
		FillLoadedUserData();
		string bundle = Path.Combine(Application.streamingAssetsPath, WarsAssetLoader.CONTENT_ASSET_BUNDLE);
		Directory.CreateDirectory(bundle);
		foreach (string other in new[] { "atlasbundlew", "popupassetbundle", "gameboard" }) // the art bundles, and the board prefab's
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, other));
		string Quote(IEnumerable<string> s) => string.Join(",", s.Select(w => "\"" + w + "\""));
		var prefixes = Words.SelectMany(w => Enumerable.Range(1, w.Length).Select(n => w.Substring(0, n))).Distinct();
		File.WriteAllText(Path.Combine(bundle, "dictionary.asset"), "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[" + Quote(Words) + "],\"scores\":[" + string.Join(",", Words.Select(w => "120")) + "]}");
		File.WriteAllText(Path.Combine(bundle, "dictionaryAppend.asset"), "{\"m_Script\":\"DictionaryScriptableObject\",\"words\":[],\"scores\":[]}");
		File.WriteAllText(Path.Combine(bundle, "prefixes.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[" + Quote(prefixes) + "]}");
		File.WriteAllText(Path.Combine(bundle, "explicitWords.asset"), "{\"m_Script\":\"StringListScriptableObject\",\"arr\":[\"hell\"]}");
		var loaded = typeof(WordListManager).GetField("dictionaryLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		loaded.SetValue(null, false);
		ZallaVan.ObsaRioAssetLoader.Instance._assetBundles = null;
		typeof(Util).GetField("persistentDataPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).SetValue(null, "");
		MainThread.Run(() => Single<WarsAssetLoader>());   // its dictionary worker completes in a frame
		Single<LoadImage>();
		Single<ResponseTimeTraining>();
		Single<Track>();
		Single<WeeklyQuests>();
		Single<ConnectionWrapper>();
		Single<CameraScale>();   // the scene's board camera and main atlas, which the board's word strength meter reads
		WarsAssetLoader.mainAtlas = new UnityEngine.U2D.SpriteAtlas();
		Single<UIController>().eventSystem = Single<UnityEngine.EventSystems.EventSystem>().gameObject;
		for (int i = 0; i < Waits.Seconds * 100 && !(bool)loaded.GetValue(null); i++) System.Threading.Thread.Sleep(10);
		Assert.True((bool)loaded.GetValue(null), Waits.Seconds + " s passed waiting for the dictionary's background load");
		FrameLoop.Run(5);
		Assert.True(WordListManager.CheckIfWordPlayable("cat"));
	}

	/// <summary>Leaves no signed-in user or cached bundle of this test's folders to the next test.</summary>
	public new void Dispose()
	{
		base.Dispose();
		ZallaVan.ObsaRioAssetLoader.Instance._assetBundles = null;
		typeof(Util).GetField("persistentDataPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");
		UserWrapper.SyncId = "";
		Util.CurScreen = 0;
		FillLoadedUserData();
	}

	/// <summary>What a signed-in user's loaded data holds: its lists and maps, empty.</summary>
	static void FillLoadedUserData()
	{
		foreach (var f in typeof(Game).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
			if (!f.IsInitOnly && !f.IsLiteral && f.GetValue(null) == null && f.FieldType.IsGenericType && f.FieldType.Namespace == "System.Collections.Generic")
				f.SetValue(null, System.Activator.CreateInstance(f.FieldType));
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
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || (f.Attributes & System.Reflection.FieldAttributes.NotSerialized) != 0 || f.GetValue(target) != null) continue;
				var ft = f.FieldType;
				object value = ft == typeof(string) ? ""
					: ft.IsArray ? System.Array.CreateInstance(ft.GetElementType(), 0)
					: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? System.Activator.CreateInstance(ft)
					: null;
				if (value != null) f.SetValue(target, value);
			}
	}

	/// <summary>A new classic game against a player, the user to move, with the racks given.</summary>
	protected MultiPlayerGame NewGame(string rack, string oppRack = null, string opp = Opp, GRIDTYPE grid = GRIDTYPE.CLASSIC)
	{
		var game = new MultiPlayerGame();
		game.CreateNewGame(opp, "", "Opponent", grid);
		PutRack(game, rack, oppRack);
		Open(game);
		return game;
	}

	/// <summary>
	/// Opens the board on the game as UIController.ContinueGame does: a bot move left pending triggered before the game is
	/// made current, the board there hidden and shown again, or else the host's board prefab instantiated
	/// (InstantiateGameBoard); the board screen is on show.
	/// </summary>
	protected GameController Open(MultiPlayerGame game)
	{
		board?.MakeBotMoveAfterAnimation();
		GameController.currentGame = game;
		Util.CurScreen = GameController.ScreenName.GAME_SCREEN;
		if (board != null)
		{
			board.gameObject.SetActive(false);
			board.gameObject.SetActive(true);
			return board;
		}
		// The scene's sound and animation managers, which the board's dialogs use.
		if (SoundController.data == null) SceneKit.Sound();
		if (AnimationManager.Style == null) Single<AnimationManager>();
		Program.RegisterScenes();
		UIController.instance.scrabblePrefab = Object.Instantiate(UIController.instance.ScrabblePrefabContainerGetter);
		return board = UIController.instance.scrabblePrefab.GetComponent<GameController>();
	}

	/// <summary>A game against a bot, whose replies the bot move manager computes in the background.</summary>
	protected MultiPlayerGame NewBotGame(string rack, string bot = "%BOT%", GRIDTYPE grid = GRIDTYPE.CLASSIC)
	{
		FrameLoop.MakeMainThread();
		if (BotMoveManager.instance == null) { Single<LocalNotifHandler>(); Single<BotMoveManager>(); }
		return NewGame(rack, opp: bot, grid: grid);
	}

	/// <summary>Runs frames until the bot manager's background move search (the player's moves are searched there too) has completed.</summary>
	protected static void BotIdle()
	{
		var bw = (System.ComponentModel.BackgroundWorker)typeof(BotMoveManager).GetField("bw", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(BotMoveManager.instance);
		GameWorld.RunUntil("the bot manager's move search done", () => !bw.IsBusy);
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

	/// <summary>Drags letters from the rack onto the classic board from (x, y) across or down.</summary>
	protected void Place(string word, int x, int y, bool across = true)
	{
		int n = GameController.currentGame.GridDim;
		for (int i = 0; i < word.Length; i++)
		{
			int id = (x + (across ? 0 : i)) * n + y + (across ? i : 0);
			if (!board.IsBoardSlotCompleted(id))
				Drop(Tile(word[i].ToString()), id);
		}
	}

	protected void Drop(UITile tile, int slotId)
	{
		Pointer.Drag(tile.gameObject, board.BoardSlots[slotId].transform.position);
		Assert.Equal(slotId, tile.boardTile.slotId);
	}

	/// <summary>Presses play and says yes to the confirmation; answers the question the dialog asked.</summary>
	protected string Play()
	{
		Pointer.Tap(GameBoardBottomHUD.instance.playButtonEnabled);
		var dialog = Object.FindObjectOfType<GameBoardConfirmationDialog>();
		string question = dialog.confirmationDialogText.text;
		Pointer.Tap(dialog.panel.transform.Find("YesButton").gameObject);
		return question;
	}
}

public class GameRulesTests : GameRulesTest
{
	[Fact]
	public void WordDraggedOntoTheBoardIsPlayedAndTheBotAnswers()
	{
		var game = NewBotGame("CATSXYZ");
		game.BotRack = "SUUUUVV";
		string header = null;
		var shown = new List<string>();
		GameBoardTopHUD.OnLastPlayedWordChanged += (text, thinking) => shown.Add(header = text);
		Place("CAT", 7, 6);

		// C3 A1 T1 across the centre's double word: (3 + 1 + 1) x 2.
		Assert.Equal("Play CAT for 10 points?", Play());
		Assert.Equal("10", game.Player1Info["sc"]);
		Assert.Equal('C', game.GridMatrix[7, 6]);
		Assert.Equal(7, game.Rack.Length);
		Assert.False(game.CheckIfSelfTurn());
		GameWorld.RunUntil("the bot's reply", game.CheckIfSelfTurn);
		Assert.Contains(" played ", header);
		Assert.NotEqual("0", game.Player2Info["sc"]);

		// After the user's own word, and then a pass, the header shows the user's turn: not the bot's older one, nor a word id.
		PutRack(game, "AUUUVVW");
		board.UpdateGameBoard(game);
		foreach (System.Action move in new System.Action[] { () => { Place("AT", 6, 8, false); Play(); }, () => board.SkipTurn() })
		{
			string older = header;
			shown.Clear();
			game.BotRack = "SUUUUVV";
			move();
			Assert.DoesNotContain(older, shown);
			Assert.DoesNotContain(shown, t => System.Text.RegularExpressions.Regex.IsMatch(t, " played [0-9]"));
			GameWorld.RunUntil("the bot's reply", game.CheckIfSelfTurn);
			Assert.Contains(" played ", header);
		}

		// The player passes and leaves the board while the bot thinks (the back key turns it off): the run's next bot game is
		// answered too, and its board shows no header of the last game.
		board.SkipTurn();
		board.gameObject.SetActive(false);
		var next = NewBotGame("CATEEEE");
		Assert.DoesNotContain(" played ", GameBoardTopHUD.instance.lastPlayedWordText.text);
		Place("CAT", 7, 6);
		Play();
		GameWorld.RunUntil("the bot's reply in the next game", next.CheckIfSelfTurn);
	}

	[Fact]
	public void AllSevenRackTilesInOneMoveEarnTheBingoBonus()
	{
		var game = NewGame("PIRATES");
		var moves = board.GetMovesForAlliancePowerup(100, false);
		Place("PIRATES", 7, 7);

		// P3 I1 R1 A1 T1 (double letter) E1 S1 from the centre's double word, and 35 for the seven tiles; the search lists it so too.
		Assert.Equal("Play PIRATES for 55 points?", Play());
		Assert.Equal("55", game.Player1Info["sc"]);
		Assert.Contains(moves, m => m.Word.ToUpper() == "PIRATES" && m.X == 7 && m.Y == 7 && m.IsAcross && m.Score == 55);
	}

	/// <summary>Plays CAT through the centre, then hands the turn back to the user with the rack given.</summary>
	MultiPlayerGame AfterCat(string nextRack, string opp = Opp)
	{
		var game = opp == Opp ? NewGame("CATUUUU") : NewBotGame("CATUUUU");
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());
		if (game.Bot) board.PlayBotMove(null);
		else game.LastPlayedBy = opp;
		PutRack(game, nextRack);
		board.UpdateGameBoard(game);
		return game;
	}

	[Theory]
	[InlineData("TCA", 7, 6, "INCORRECT WORDS: TCA")]
	[InlineData("HELL", 7, 5, "INCORRECT WORDS: HELL")] // listed, but an explicit word
	[InlineData("CAT", 3, 3, "FIRST WORD SHOULD INTERSECT CENTER TILE!")]
	public void InvalidWordIsRefused(string word, int x, int y, string error)
	{
		var game = NewGame(word + new string('U', 7 - word.Length));
		Place(word, x, y);

		Assert.False(board.CheckForValidWord());
		Assert.Equal(error, board.PlacementError);
		Assert.False(board.ApplyTurn());
		Assert.True(game.CheckIfSelfTurn());
		Assert.Equal("0", game.Player1Info["sc"]);
	}

	[Fact]
	public void TilesMustLieInOneLineWithoutGapsAndTouchTheBoard()
	{
		AfterCat("SATUUUU");
		int n = 15;
		UITile s = Tile("S"), a = Tile("A");
		Drop(s, 7 * n + 9);
		Drop(a, 8 * n + 10);
		Assert.Equal("TILES SHOULD BE IN 1 LINE!", board.PlacementError);
		Pointer.Drag(a.boardTile.gameObject, board.BoardSlots[7 * n + 11].transform.position);
		Assert.Equal("TILES SHOULD NOT HAVE SPACES!", board.PlacementError);
		Pointer.Drag(s.boardTile.gameObject, s.transform.parent.position);
		Pointer.Drag(a.boardTile.gameObject, a.transform.parent.position);
		Assert.Null(board.GetFreeUISlot());
		Drop(Tile("A"), 2 * n + 2);
		Drop(Tile("T"), 2 * n + 3);
		Assert.Equal("NO CONNECTION WITH OLD TILES!", board.PlacementError);
	}

	[Theory]
	// CATS: the centre's double word was used by CAT and does not count again.
	[InlineData(new[] { 7, 9 }, "S", "CATS", 6)]
	// AT across (T on a double letter) and TA down through the T of CAT: 3 + 3.
	[InlineData(new[] { 8, 8, 8, 9 }, "AT", "AT,TA", 6)]
	public void SecondMoveScoresNewTilesPremiumsAndCrossWords(int[] cells, string letters, string words, int score)
	{
		var game = AfterCat("SATUUUU");
		for (int i = 0; i < letters.Length; i++)
			Drop(Tile(letters[i].ToString()), cells[2 * i] * 15 + cells[2 * i + 1]);

		Assert.True(board.CheckForValidWord(), board.PlacementError);
		Assert.Equal(words.Split(',').OrderBy(w => w), board.WordsFormed.Keys.OrderBy(w => w));
		Assert.Equal(score, board.CurrentScore);
		Assert.True(board.ApplyTurn());
		Assert.Equal((10 + score).ToString(), game.Player1Info["sc"]);
	}

	[Fact]
	public void NewGameDealsOpeningRacksFromTheBag()
	{
		Game.TotalGamesCreated = 3; // the first three games start with a fixed rack
		var game = new MultiPlayerGame();
		game.CreateNewGame(Opp, "", "Opponent");

		Assert.Contains("_nogid_", game.GameId);
		Assert.Equal(7, game.Rack.Length);
		Assert.Contains('A', game.Rack);
		Assert.InRange(game.Rack.Count(c => "AEIOU".IndexOf(c) >= 0), 2, 3);
		Assert.Equal(7, game.BotRack.Length);
		Assert.Equal(100 - 14, game.GetTilesLeftCount());
		Assert.Equal(100 - 14, game.Alphabet.LettersFeed.Count);
	}

	[Fact]
	public void RackIsRefilledFromTheBagAfterAWord()
	{
		var game = NewGame("CATUUUU");
		int left = game.GetTilesLeftCount();
		Place("CAT", 7, 6);
		Assert.True(board.ApplyTurn());

		Assert.Equal(7, game.Rack.Length);
		Assert.Equal(4, game.Rack.Count(c => c == 'U'));
		Assert.Equal(left - 3, game.GetTilesLeftCount());
	}

	[Fact]
	public void SwapExchangesMarkedTilesAndUsesTheTurn()
	{
		var game = NewGame("CATUUUU");
		int left = game.GetTilesLeftCount();
		Pointer.Tap(GameBoardBottomHUD.instance.swap.gameObject);
		FrameLoop.Run(60);
		foreach (var t in board.UITiles.Where(t => t.GetComponent<UITile>().Letter == "U"))
			Pointer.Tap(t);
		Pointer.Tap(Object.FindObjectOfType<GameBoardSwapPopup>().transform.Find("panel/ConfirmButton").gameObject);
		FrameLoop.Run(60);

		Assert.Equal(7, game.Rack.Length);
		Assert.All("CAT", c => Assert.Contains(c, game.Rack));
		Assert.Equal(left, game.GetTilesLeftCount());
		Assert.Equal("-2", game.Player1Info["wl"]);
		Assert.False(game.CheckIfSelfTurn());
	}

	[Fact]
	public void SwapOffersNoSuperSwapWhenNoneAreLeft()
	{
		NewGame("CATUUUU");
		Game.PowerupSuperSwapCount = 0;
		Pointer.Tap(GameBoardBottomHUD.instance.swap.gameObject);
		FrameLoop.Run(60);

		Assert.False(GameBoardBottomHUD.instance.superSwap.gameObject.activeSelf);
	}

	[Fact]
	public void SwapIsRefusedWhenTheBagHoldsLessThanARack()
	{
		var game = NewGame("CATUUUU");
		game.LetterBag = new int[27];
		game.LetterBag[4] = 6;
		game.UpdateLettersList();
		board.canSwapTiles = true;
		Pointer.Tap(Tile("U").gameObject);

		Assert.False(board.PlaySwap());
		Assert.True(game.CheckIfSelfTurn());
	}

	[Fact]
	public void ConsecutivePassesEndTheGameWithoutLeftoverScore()
	{
		var game = AfterCat("UUUVVWW", "%BOT%");
		board.SkipTurn();
		Assert.False(game.GameOver);
		string header = null;
		GameBoardTopHUD.OnLastPlayedWordChanged += (text, thinking) => header = text;
		board.PlayBotMove(null);
		Assert.Equal("YOU WON!", header); // the result shown once the game is over

		Assert.True(game.GameOver);
		Assert.Equal("10", game.Player1Info["sc"]);
		Assert.Equal("0", game.Player2Info["sc"]);
		Assert.Equal(GameStatus.WonP1, game.GameStatus);
	}

	[Fact]
	public void EmptyBagAndRackEndTheGameAndLeftoverTilesGoToTheOtherSide()
	{
		var game = AfterCat("S", "%BOT%");
		game.Player1Info["wl"] = "1,2,3"; // some turns into the game, as its save holds it
		game.BotRack = "QZ";
		game.LetterBag = new int[27];
		game.UpdateLettersList();
		Place("S", 7, 9);
		Assert.True(board.ApplyTurn());

		Assert.True(game.GameOver);
		// CAT 10, CATS 6, plus the bot's Q and Z left on its rack.
		Assert.Equal("36", game.Player1Info["sc"]);
		Assert.Equal("0", game.Player2Info["sc"]);
		Assert.Equal(GameStatus.WonP1, game.GameStatus);
	}

	[Fact]
	public void ResignGivesTheGameToTheOpponent()
	{
		var game = NewGame("CATUUUU");
		board.ResignOptionSelected();

		Assert.True(game.GameOver);
		Assert.Equal(GameStatus.ResignedP1, game.GameStatus);
	}

	[Fact]
	public void MoveSearchFindsTheBestScoringWordAsTheBoardScoresIt()
	{
		var game = NewGame("CATSUUU");
		var moves = board.GetMovesForAlliancePowerup(1, true);

		Assert.Single(moves);
		Assert.Contains(moves[0].Word.ToLower(), new[] { "cats", "acts" });
		Assert.True(board.CheckForValidWord(), board.PlacementError);
		Assert.Equal(moves[0].Score, board.CurrentScore);
	}

	// The bot lays TA down from CAT's T; the user's TA across into its A forms AT down: the search scores the cross word's new
	// T as the board does, not as a blank.
	[Fact]
	public void MoveSearchScoresACrossWordAsTheBoardScoresIt()
	{
		var game = AfterCat("TUUUUVV", "%BOT%");
		board.SkipTurn();
		game.BotRack = "AUUUUVV";
		board.PlayBotMove(new Move { Word = "TA", X = 7, Y = 8, IsAcross = false });
		BotIdle();
		var moves = board.GetMovesForAlliancePowerup(100, false).Where(m => m.Word.ToUpper() == "TA" && m.X == 8 && m.Y == 7 && m.IsAcross).ToList();
		Place("TA", 8, 7);

		Assert.True(board.CheckForValidWord(), board.PlacementError);
		Assert.NotEmpty(moves);
		Assert.All(moves, m => Assert.Equal(board.CurrentScore, m.Score));
	}

	// The bot lays TAT down from CAT's T, then ACTS up to CATS. Each move the search lists for a rack with a blank scores what the board
	// scores for its tiles laid from the rack (a listing does not say which tile the blank is): also where the search's pass through its
	// first tile finds it, that tile with its square's premium (an A on the triple letter at (9,9), an S on the double word at (4,10))
	// and, where the rack has no such letter, as a blank (the X of AX down at (3,10)).
	[Fact]
	public void MoveSearchScoresEveryMoveAsTheBoardScoresIt()
	{
		var game = AfterCat("AS*UUVV", "%BOT%");
		foreach (var (word, x, y, rack) in new[] { ("TAT", 7, 8, "ATUUUVV"), ("ACTS", 4, 9, "ACTSUUV") })
		{
			board.SkipTurn();
			game.BotRack = rack;
			board.PlayBotMove(new Move { Word = word, X = x, Y = y, IsAcross = false });
			BotIdle();
		}
		board.GetMovesForAlliancePowerup(1, false);
		var moves = game.PossibleMoves;
		game.DecodeGrid(false);
		char[,] grid = game.GridMatrix;
		int n = game.GridDim;

		Assert.Contains(moves, m => m.Word.ToUpper() == "AX" && m.X == 3 && m.Y == 10 && !m.IsAcross);
		Assert.All(moves, m =>
		{
			var placed = new Dictionary<int, char>();
			for (int i = 0; i < m.Word.Length; i++)
			{
				int x = m.X + (m.IsAcross ? 0 : i), y = m.Y + (m.IsAcross ? i : 0);
				if (grid[x, y] == '?') placed[x * n + y] = char.ToUpper(m.Word[i]);
			}
			// The blank on no tile or on one of them, as far as the rack's letters allow.
			var ways = placed.Keys.Select(id => new HashSet<int> { id }).Append(new HashSet<int>())
				.Where(blank => { var left = game.Rack.ToList(); return placed.All(p => left.Remove(blank.Contains(p.Key) ? '*' : p.Value)); });
			Assert.Contains(m.Score, ways.Select(blank => GameController.ScorePlacement(game, grid, game.IsJoker, placed, blank, out _, out _, out _)));
		});
	}

	[Fact]
	public void BotMoveIsPlayedFromItsRackAndScored()
	{
		var game = AfterCat("UUUUVVW", "%BOT%");
		board.SkipTurn();
		game.BotRack = "SUUUUVV";
		string header = null;
		GameBoardTopHUD.OnLastPlayedWordChanged += (text, thinking) => header = text;
		board.PlayBotMove(new Move { Word = "CATS", X = 7, Y = 6, IsAcross = true });

		Assert.EndsWith(" played CATS for 6 points", header);
		Assert.Equal("6", game.Player2Info["sc"]);
		Assert.Equal('S', game.GridMatrix[7, 9]);
		Assert.Equal(7, game.BotRack.Length);
		Assert.True(game.CheckIfSelfTurn());
	}

	[Fact]
	public void ServerReplyToStartGivesTheGameItsId()
	{
		FirebaseDB.InitializeDBRefs(); // as once Firebase has started
		var game = NewGame("CATUUUU");
		Place("CAT", 7, 6);
		board.ApplyTurn();
		game.responseHandler(@"{""c"":""mpGame"",""a"":""start"",""s"":true,""d"":{""mpGame"":""{\""id\"":\""g42\"",\""lp\"":1700000000,\""gs\"":5,\""pid\"":\""me1\""}""}}");

		Assert.Equal("g42", game.GameId);
	}

	[Theory]
	// A new game (turn 0) is forfeited after 3 days without a move; the side to move loses.
	[InlineData(2, false, 0)]
	[InlineData(4, true, GameStatus.ResultTimedOutP1)]
	public void IdleGameIsForfeitedByTheSideToMove(int daysIdle, bool forfeits, int status)
	{
		var game = NewGame("CATUUUU");
		game.LastPlayed = PSUtil.GetCurrentTimestamp() - daysIdle * 86400L;

		Assert.Equal(forfeits, game.CheckIfGameShouldForfeit());
		if (!forfeits) return;
		game.ForfeitGame();
		Assert.True(game.GameOver);
		Assert.Equal(status, game.GameStatus);
	}

	[Fact]
	public void OpponentMoveFromTheServerIsLoadedAndAnOlderCopyIgnored()
	{
		var game = NewGame("CATUUUU");
		Place("CAT", 7, 6);
		board.ApplyTurn();
		game.DecodeGrid(true);
		game.UpdateGrid(7, 9, 'S');
		game.UpdateOriginalGrid();
		game.EncodeGrid();
		string grid = game.Grid;
		game.UpdateGrid(7, 9, '?');
		game.UpdateOriginalGrid();
		game.EncodeGrid();
		JSONObject Meta(string name, int score, string wl, string rack)
		{
			var m = new JSONObject();
			m.AddField("nm", name); m.AddField("fid", ""); m.AddField("sc", score); m.AddField("wl", wl); m.AddField("sl", wl == "" ? "" : score.ToString());
			m.AddField("wi", ""); m.AddField("ver", 10); m.AddField("rc", rack); m.AddField("rs", false);
			return m;
		}
		JSONObject Copy(long lp)
		{
			var g = new JSONObject();
			g.AddField("id", "g7"); g.AddField("b", false); g.AddField("go", false); g.AddField("lp", lp); g.AddField("tc", 2);
			g.AddField("lpb", Opp); g.AddField("pid", Me); g.AddField("oid", Opp); g.AddField("gr", grid); g.AddField("gs", 5);
			g.AddField("ni", ""); g.AddField("lb", PSUtil.IntArrayToString(game.LetterBag));
			g.AddField("pm", Meta("Me", 10, "1", game.Rack)); g.AddField("opm", Meta("Opponent", 6, "2", "EEEEEEE"));
			return g;
		}

		Assert.False(game.LoadGameObjServer(Copy(game.LastPlayed - 100)));
		Assert.Equal('?', game.GridMatrix[7, 9]);
		Assert.True(game.LoadGameObjServer(Copy(game.LastPlayed + 100)));

		Assert.Equal("g7", game.GameId);
		Assert.Equal('S', game.GridMatrix[7, 9]);
		Assert.Equal("6", game.Player2Info["sc"]);
		Assert.True(game.CheckIfSelfTurn());
		board.UpdateGameBoard(game);
		Assert.True(board.IsBoardSlotCompleted(7 * 15 + 9));
	}
}
