// Stands in for the game's servers: the multiplayer games (controller mpgame), their moves as the players' devices
// send them, open challenges (broadcasts) and invite games. Bot games are the game's own: the device plays the bot
// and sends its moves like any other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		readonly Dictionary<string, JSONObject> games = new Dictionary<string, JSONObject>();
		readonly Dictionary<string, string> startedIds = new Dictionary<string, string>(); // a device's "nogid" id -> the game's id
		readonly Dictionary<string, JSONObject> broadcasts = new Dictionary<string, JSONObject>();
		readonly Dictionary<string, string> invites = new Dictionary<string, string>(); // Facebook request id -> game id

		/// <summary>
		/// The game as a device sends it, in the form the game reads from the server (MultiPlayerGame.LoadGameObjServer):
		/// flags and counts typed, each player's meta an object with that player's rack (rc) and result-seen flag (rs).
		/// The sender's rack is "rc"; the other's is "br" (a bot), "orc" (a new game) or the one held. Last played (lp) is the
		/// time the servers record the move.
		/// </summary>
		static JSONObject Record(JSONObject d, string id, string sender, JSONObject held)
		{
			var g = Reply("id", id);
			foreach (string k in new[] { "lpb", "pid", "oid", "grt", "gr", "ni", "lb", "gt" }) g.AddField(k, Str(d, k));
			foreach (string k in new[] { "b", "go", "motd" }) g.AddField(k, Bool(d, k));
			foreach (string k in new[] { "tc", "gs" }) g.AddField(k, Long(d, k));
			g.AddField("lp", Now);
			bool first = sender == Str(d, "pid");
			JSONObject other = held?.GetField(first ? "opm" : "pm");
			string otherRack = d.HasField("br") ? Str(d, "br") : d.HasField("orc") ? Str(d, "orc") : Str(other, "rc");
			g.AddField("pm", Meta(Str(d, "pm"), first ? Str(d, "rc") : otherRack, first ? Bool(d, "rs") : Bool(other, "rs")));
			g.AddField("opm", Meta(Str(d, "opm"), first ? otherRack : Str(d, "rc"), first ? Bool(other, "rs") : Bool(d, "rs")));
			return g;
		}

		static JSONObject Meta(string sent, string rack, bool sawResult)
		{
			JSONObject info = Unnested(sent), m = Obj();
			foreach (string k in new[] { "nm", "fid", "wl", "sl" }) m.AddField(k, Str(info, k));
			m.AddField("sc", Long(info, "sc"));
			foreach (string k in info.keys ?? new List<string>())
				if (k == "ver") m.AddField(k, Long(info, k));
				else if (!m.HasField(k) && k != "rc" && k != "rs") m.AddField(k, Str(info, k));
			m.AddField("rc", rack);
			m.AddField("rs", sawResult);
			return m;
		}

		JSONObject Find(string id)
		{
			JSONObject g;
			if (!games.TryGetValue(id, out g)) throw new Refused("No matching game found");
			return g;
		}

		// Player 1 wins with 1, -4 or -6 and player 2 with 2, -3 or -5 (MultiPlayerGame.CheckIfGameWon).
		static string Winner(JSONObject g)
		{
			long s = Long(g, "gs");
			return s == 1 || s == -4 || s == -6 ? Str(g, "pid") : s == 2 || s == -3 || s == -5 ? Str(g, "oid") : "";
		}

		IEnumerable<JSONObject> GamesOf(string id, bool over) =>
			games.Values.Where(g => Bool(g, "go") == over && (Str(g, "pid") == id || Str(g, "oid") == id)).OrderByDescending(g => Long(g, "lp"));

		// A new game gets its id (its creator's id first, as invite links read it); a start sent again is the same game.
		JSONObject StartGame(JSONObject d)
		{
			Player me = Me(d);
			string id;
			if (!startedIds.TryGetValue(Str(d, "id"), out id)) startedIds[Str(d, "id")] = id = Str(d, "pid") + "_" + (games.Count + 1) + "_" + Now;
			JSONObject held;
			games.TryGetValue(id, out held);
			if (held == null || Long(d, "tc") >= Long(held, "tc")) games[id] = Record(d, id, me.Id, held);
			return Reply("mpGame", Nested(games[id]));
		}

		// A move (or the last move, or a resignation) is kept when the device is not behind the game held; a device
		// that is behind gets the game held to take (rj), which is how a move reaches the opponent's device.
		JSONObject UpdateGame(JSONObject d)
		{
			Player me = Me(d);
			string id = Str(d, "id");
			JSONObject held = Find(id);
			if (Str(held, "pid") != me.Id && Str(held, "oid") != me.Id) throw new Refused("not a player of this game");
			bool behind = Long(d, "tc") < Long(held, "tc");
			if (!behind) games[id] = held = Record(d, id, me.Id, held);
			var reply = new JSONObject(held.Print());
			reply.AddField("rj", behind);
			return Reply("mpGame", Nested(reply), "lastSync", Now.ToString());
		}

		// The player's games not over, newest first, a page at a time.
		JSONObject OpenGames(JSONObject d)
		{
			Player me = Me(d);
			const int page = 20;
			var open = GamesOf(me.Id, false).ToList();
			int start = (int)Long(d, "startIndex");
			return Reply("rid", me.Id, "ver", "1", "moreGames", start + page < open.Count ? "true" : "false", "startIndex", start.ToString(),
				"nextStartIndex", (start + page).ToString(), "mpGames", Nested(Array(open.Skip(start).Take(page))));
		}

		JSONObject CompletedGames(JSONObject d)
		{
			Player me = Me(d);
			return Reply("rid", me.Id, "mpGames", Nested(Array(GamesOf(me.Id, true).Take((int)Math.Max(1, Long(d, "gc"))))));
		}

		JSONObject FetchGame(JSONObject d)
		{
			JSONObject g = Find(Str(d, "gameid"));
			string me = Me(d).Id;
			if (Str(g, "pid") != me && Str(g, "oid") != me) throw new Refused("not a player of this game");
			return Reply("mpGame", Nested(g));
		}

		// An invite (link or Facebook request) names a game whose second player is not a player yet: the one who
		// follows it takes that seat.
		JSONObject Join(JSONObject g, JSONObject d)
		{
			Player me = Me(d);
			if (Str(g, "pid") == me.Id || Str(g, "oid") == me.Id) return g;
			if (Bool(g, "b") || players.ContainsKey(Str(g, "oid"))) throw new Refused("the game has its players");
			g.SetField("oid", me.Id);
			g.GetField("opm").SetField("nm", Str(d, "pname") != "" ? Str(d, "pname") : me.Name);
			g.GetField("opm").SetField("fid", Str(d, "fbid"));
			return g;
		}

		JSONObject JoinLinkGame(JSONObject d)
		{
			JSONObject g = Find(Str(d, "gameid"));
			if (Str(g, "pid") == Me(d).Id) throw new Refused("own game");
			return Reply("mpGame", Nested(Join(g, d)), "removeGame", "0", "oldGameId", "");
		}

		JSONObject GamesFromInvites(JSONObject d)
		{
			var joined = List(Str(d, "reqIds")).Where(r => invites.ContainsKey(r) && games.ContainsKey(invites[r])).Select(r => games[invites[r]])
				.Where(g => Str(g, "pid") != Me(d).Id && !Bool(g, "b") && (!players.ContainsKey(Str(g, "oid")) || Str(g, "oid") == Me(d).Id)).Select(g => Join(g, d)).ToList();
			return Reply("mpGames", Nested(Array(joined)), "oldGameIds", "");
		}

		// ----- open challenges -----

		JSONObject UpdateBroadcast(JSONObject d)
		{
			Me(d);
			var b = Obj();
			foreach (string k in new[] { "id", "pid", "pname", "pfbid", "wp", "ut" }) b.AddField(k, Str(d, k));
			foreach (string k in new[] { "st", "ppid", "aws", "wr", "ws", "cc" }) b.AddField(k, Long(d, k));
			b.AddField("bot", Bool(d, "bg"));
			broadcasts[Str(d, "id")] = b;
			return Reply("game", Nested(b));
		}

		// The challenges asked for by id ("[*]"-joined), else the newest of other players.
		JSONObject Broadcasts(JSONObject d)
		{
			string me = Me(d).Id;
			string[] asked = List(Str(d, "gameIds"), "[*]");
			var list = asked.Length > 0 ? asked.Where(broadcasts.ContainsKey).Select(id => broadcasts[id])
				: broadcasts.Values.Where(b => Str(b, "pid") != me).OrderByDescending(b => Long(b, "st")).Take(20);
			return Reply("games", Nested(Array(list)));
		}

		// Joining a challenge starts a game from its creator's challenge game, the joiner as second player.
		JSONObject JoinBroadcast(JSONObject d)
		{
			Player me = Me(d);
			string challenge = Str(d, "gameId");
			var g = new JSONObject(Find(challenge).Print());
			string id = Str(g, "pid") + "_" + (games.Count + 1) + "_" + Now;
			g.SetField("id", id);
			g.SetField("oid", me.Id);
			g.GetField("opm").SetField("nm", Str(d, "pname"));
			g.GetField("opm").SetField("fid", Str(d, "fbid"));
			games[id] = g;
			JSONObject b;
			if (broadcasts.TryGetValue(challenge, out b)) b.SetField("cc", Long(b, "cc") + 1);
			return Reply("mpGame", Nested(g));
		}
	}
}
