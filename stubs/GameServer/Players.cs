// Stands in for the game's servers: the players who log in and what the servers keep for them (profile, experiments,
// friends, blocks, inventory, subscription, quest progress, message-center tokens, leaderboard and event buckets,
// requests from other games, the account chosen of two), and the handlers of every controller but mpgame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GameServer
{
	public sealed partial class Server
	{
		sealed class Player
		{
			public string Id, Uid = "", Name = "", Email = "", Gender = "", FbId = "", AdId = "", Referrer = "";
			public long Created, GameCreated, LastSeen;
			public JSONObject Profile;
			public string UserExp = "", Inventory, SubId = "", InGameProgress;
			public bool SubActive;
			public long InGameUpdate;
			public int ReferralsCounted;
			public readonly HashSet<string> Friends = new HashSet<string>(), Blocked = new HashSet<string>();
			public string Stat(string key) => Str(Profile, key);
		}

		sealed class Token
		{
			public int Id, Type;
			public string From, To;
			public bool Used;
			public long Created;
		}

		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly List<Token> tokens = new List<Token>();
		readonly Dictionary<string, List<string>> buckets = new Dictionary<string, List<string>>();
		readonly Dictionary<string, int> eventScores = new Dictionary<string, int>();
		readonly Dictionary<string, string> crossGameProgress = new Dictionary<string, string>();
		readonly Dictionary<string, string> syncIds = new Dictionary<string, string>(); // an id a player left -> the one it chose
		readonly Dictionary<string, string> requests = new Dictionary<string, string>(); // advertiser id -> its requests, as its game last sent them

		Dictionary<string, Func<JSONObject, JSONObject>> Handlers() => new Dictionary<string, Func<JSONObject, JSONObject>>
		{
			{ "user/login2", Login }, { "user/dailyPing2", d => Reply("user", UserLine(Me(d), Now)) }, { "user/updateSyncId", UpdateSyncId },
			{ "ip/privacy", d => Reply("v", Setting("privacy_version"), "p", Setting("privacy_law")) },
			{ "requests/getRequestsData", d => Reply("r", Nested(requests.TryGetValue(Str(d, "receiverAdId"), out var sent) ? Reply("o", sent) : Obj())) },
			{ "requests/updateRequests", d => { requests[Str(d, "receiverAdId")] = Str(d, "oldRequestList"); return null; } },
			{ "game/getTime", d => Reply("st", Now.ToString()) }, { "game/save", SaveProfile }, { "game/findOldUser", FindOldUser },
			{ "game/randomPlayers5", RandomPlayers }, { "game/getOnlineStatus", OnlineStatus }, { "game/getSingleOnlineStatus", SingleOnlineStatus },
			{ "game/getImportantFieldsProfile", d => Reply("profiles", string.Join(",", Known(Str(d, "rids")).Select(p => p.Id + ":" + p.LastSeen))) },
			{ "game/getPlayerStatus2", d => Reply("plArr", string.Join(",", Known(Str(d, "refids")).Select(p => p.Id + ":" + Clean(p.Name) + ":" + p.FbId + ":" + p.LastSeen))) },
			{ "game/getReferrals", Referrals }, { "game/searchByUsername", SearchByUsername }, { "game/searchForLoginData", SearchForLoginData },
			{ "game/getBotStats", BotStats }, { "game/blockOrUnblockUser", Block }, { "game/getUwf", UniqueWords },
			{ "game/nudge", Push }, { "game/chatPushNotif", Push }, { "game/notifyFriends", NotifyFriends },
			{ "exp/fetch", Experiments }, { "exp/update", d => { Me(d).UserExp = Str(d, "userExp"); return null; } },
			{ "runtime/getRuntime", d => Reply("runtime", Nested(Reply("r", Entries("runtime.txt"))), "lastSync", Now.ToString()) },
			{ "track/sync", d => Reply("lastSync", Now.ToString(), "trackId", Str(d, "tid"), "savedCount", List(Str(d, "tr"), "^").Length.ToString()) },
			{ "friend/af", d => { Me(d).Friends.Add(Str(d, "oid")); return Reply("data", Str(d, "oid")); } },
			{ "friend/rf", d => { Me(d).Friends.Remove(Str(d, "oid")); return Reply("data", Str(d, "oid")); } },
			{ "friend/getMF", MutualFriends }, { "psfriends/sync2", PsFriends },
			{ "msgCenter/fetchRequests", FetchTokens }, { "msgCenter/askFriends", AskFriends }, { "msgCenter/helpFriend", HelpFriend },
			{ "msgCenter/claimHelp", d => { UseToken(Long(d, "tid")); return null; } },
			{ "leaderboard/allocateLb", d => Reply("lbId", Str(d, "lbId"), "bucketId", Allocate(n => "lb" + Str(d, "lbId") + "_" + n, Me(d), RealPlayers("leaderboards.json", "id", Str(d, "lbId")))) },
			{ "leaderboard/fetchLbPlayers", LeaderboardPlayers },
			{ "mgEvents/allocateMgEvent", d => Reply("bucketId", Allocate(n => "mgev_" + n + "_" + Str(d, "mgEventId"), Me(d), RealPlayers("events.json", "eventId", Str(d, "mgEventId")))) },
			{ "mgEvents/fetchAndUpdateMgEventPlayers", EventPlayers },
			{ "mgEvents/updateMgEventScore", d => { eventScores[Me(d).Id + "/" + Str(d, "eventId")] = (int)Long(d, "score"); return null; } },
			{ "wotd/fetchWotdData", WordsOfTheDay },
			{ "quests/checkVersion", d => Reply("v", Setting("quests_version")) }, { "quests/getDollar", d => Reply("d", Setting("dollar_value")) },
			{ "quests/getInGameProgress", InGameProgress }, { "quests/updateInGameProgress", d => { var p = Me(d); p.InGameProgress = Str(d, "progress"); p.InGameUpdate = Now; return null; } },
			{ "quests/getCrossGameProgress", CrossGameProgress }, { "quests/updateCrossGameProgress", d => { crossGameProgress[Str(d, "advertiserId")] = Reply("i", Str(d, "advertiserId"), "q", Str(d, "progress"), "l", Now.ToString(), "agd", Str(d, "agd")).Print(); return null; } },
			{ "subs/sync", Subscription }, { "subs/activate", d => { var p = Me(d); p.SubId = Str(d, "subId"); p.SubActive = p.SubId != ""; return null; } },
			{ "inventory/getInventory", d => Me(d).Inventory == null ? throw new Refused("no inventory yet") : Reply("inventory", Nested(Reply("thm", Me(d).Inventory))) },
			{ "inventory/update", d => { Me(d).Inventory = Str(d, "thm"); return Reply("inventory", Nested(Reply("thm", Me(d).Inventory))); } },
			{ "mpgame/start", StartGame }, { "mpgame/createMiniBotBroadcastGame", StartGame }, { "mpgame/updategame", UpdateGame }, { "mpgame/completeGame", UpdateGame },
			{ "mpgame/openGames", OpenGames }, { "mpgame/completedGames", CompletedGames }, { "mpgame/fetchGame", FetchGame },
			{ "mpgame/fetchDlinkGame", JoinLinkGame }, { "mpgame/handleOldDlinkGame", d => Reply("mpGame", Nested(Find(Str(d, "gameid"))), "removeGame", "0", "oldGameId", "") },
			{ "mpgame/updateMiniBroadcastData", UpdateBroadcast }, { "mpgame/miniBroadcastGames", Broadcasts }, { "mpgame/fetchMiniBroadcastGamesStatus", Broadcasts },
			{ "mpgame/fetchMiniBroadcastInfoForGameId", d => Reply("game", Nested(broadcasts.TryGetValue(Str(d, "gameId"), out var b) ? b : Obj())) },
			{ "mpgame/fetchMiniBroadcastGame", JoinBroadcast }, { "fbRequest/store", d => { invites[Str(d, "reqId")] = Str(d, "gid"); return null; } },
			{ "fbRequest/gamesFromInvites", GamesFromInvites },
		};

		// A reply's "d" from key/value pairs (a value is a string or a JSONObject).
		static JSONObject Reply(params object[] pairs)
		{
			var o = Obj();
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				if (pairs[i + 1] is JSONObject j) o.AddField((string)pairs[i], j); else o.AddField((string)pairs[i], (string)pairs[i + 1]);
			return o;
		}

		/// <summary>The player a request comes from. A player this run does not hold yet is taken in under the id it brings.</summary>
		Player Me(JSONObject d)
		{
			string id = new[] { "syncId", "refid", "refId", "rid" }.Select(k => Str(d, k)).FirstOrDefault(v => v != "");
			if (id == null) throw new Refused("no player id");
			return Take(id, d);
		}

		Player Take(string id, JSONObject d)
		{
			Player p;
			string chosen;
			if (syncIds.TryGetValue(id, out chosen)) id = chosen;
			if (!players.TryGetValue(id, out p))
			{
				long created;
				players[id] = p = new Player { Id = id, Created = long.TryParse(Str(d, "created"), out created) && created > 0 ? created : Now };
			}
			p.LastSeen = Now;
			return p;
		}

		IEnumerable<Player> Known(string ids) => List(ids).Where(players.ContainsKey).Select(id => players[id]);

		// A value the servers are set up with (server.txt: privacy, quests, coins), one "key,value" a line.
		static string Setting(string key) => Entries("server.txt").Split(';').Select(e => e.Split(',')).Where(kv => kv[0] == key).Select(kv => kv[1]).FirstOrDefault() ?? "";

		static string Clean(string s) => new string((s ?? "").Where(ch => ":,;^".IndexOf(ch) < 0).ToArray());

		// ----- user -----

		// A guest gets a new id; a returning player logs in with the id it holds, or with its linked sign-in id.
		JSONObject Login(JSONObject d)
		{
			string id = Str(d, "syncId") != "" ? Str(d, "syncId") : Str(d, "refId"), uid = Str(d, "uid");
			Player p = id != "" ? Take(id, d) : uid != "" ? players.Values.FirstOrDefault(x => x.Uid == uid) : null;
			bool created = p == null;
			if (created) p = Take("g" + Guid.NewGuid().ToString("N").Substring(0, 12), Obj());
			if (uid != "") p.Uid = uid;
			if (Str(d, "name") != "") p.Name = Str(d, "name");
			if (Str(d, "email") != "") p.Email = Str(d, "email");
			if (Str(d, "gender") != "") p.Gender = Str(d, "gender");
			if (Str(d, "fbId") != "") p.FbId = Str(d, "fbId");
			// The game takes created == lastUpdate as a new account.
			long lastUpdate = created ? p.Created : Math.Max(Now, p.Created + 1);
			return Reply("reqId", Str(d, "reqId"), "xid", p.Id, "gpsid", p.Id, "user", UserLine(p, lastUpdate), "additionalInfoHash", "", "additionalUser", "",
				"agi", "", "gi", "gi" + p.Id, "infoHash", "ih" + p.Id, "xh", "xh" + p.Id);
		}

		// A player with two accounts chose one: requests under the id it leaves (oldSyncId) are the chosen one's (newSyncId).
		JSONObject UpdateSyncId(JSONObject d)
		{
			Player chosen;
			if (!players.TryGetValue(Str(d, "newSyncId"), out chosen)) throw new Refused("no such player");
			syncIds[Str(d, "oldSyncId")] = chosen.Id;
			return Reply("syncId", chosen.Id);
		}

		// UserWrapper.LoadServerObj's '^' record: id, created, last update, -, sync id, -, -, email, -, name, -, gender.
		static string UserLine(Player p, long lastUpdate) =>
			string.Join("^", p.Id, p.Created, lastUpdate, "", p.Id, "", "", Clean(p.Email), "", Clean(p.Name), "", Clean(p.Gender));

		// ----- game -----

		// Profile fields the game reads as text; the rest it reads as numbers or flags.
		static readonly HashSet<string> textFields = new HashSet<string>(("nm un bbyrids referrer ftue uwf brids qc cqp wms pupc tps wls wtps wtmp mBox trtp drtp ertt " +
			"cbid ab ocwl awsl agsl acmb btu lbcbid lbnbid mpdl msdl mpl lspcd ludd pspngir").Split(' '));

		// The profile is kept as the game pushes it. Where the server holds more play than the device sends
		// (another device of the same player), it answers with its copy (syncAhead) for the game to take.
		JSONObject SaveProfile(JSONObject d)
		{
			Player p = Me(d);
			bool push = p.Profile != null && Long(p.Profile, "ttc") > Long(d, "ttc");
			var game = Obj();
			if (push)
				foreach (string key in p.Profile.keys)
				{
					string v = Str(p.Profile, key);
					long n;
					if (textFields.Contains(key)) game.AddField(key, v);
					else if (v == "True" || v == "False") game.AddField(key, v == "True");
					else if (long.TryParse(v, out n)) game.AddField(key, n);
				}
			else p.Profile = new JSONObject(d.Print());
			if (p.GameCreated == 0) p.GameCreated = Long(d, "created") > 0 ? Long(d, "created") : Now;
			if (Str(d, "pname").Trim() != "") p.Name = Str(d, "pname").Trim();
			if (Str(d, "fbid") != "") p.FbId = Str(d, "fbid");
			p.AdId = Str(d, "adid");
			p.Referrer = Str(d, "referrer");
			game.SetField("refid", p.Id);
			game.SetField("c", p.GameCreated);
			game.SetField("ls", Now);
			game.SetField("nm", p.Name);
			game.SetField("csh", Long(p.Profile, "csh") + Long(p.Profile, "cshi") - Long(p.Profile, "cshd"));
			string blockedBy = string.Join("|", players.Values.Where(x => x.Blocked.Contains(p.Id)).Select(x => x.Id));
			if (blockedBy != "") game.SetField("bbyrids", blockedBy);
			return Reply("syncAhead", push ? "true" : "false", "game", Nested(game));
		}

		// A new install asks whether its advertiser id played before.
		JSONObject FindOldUser(JSONObject d)
		{
			Player old = players.Values.FirstOrDefault(p => p.AdId != "" && p.AdId == Str(d, "adid"));
			return Reply("syncAhead", "false", "game", Nested(Reply("refid", old?.Id ?? "", "nm", old?.Name ?? "")));
		}

		// Other players, most recently seen first: refid:name:fbid:last seen:type:open games not played ("d" null when none).
		JSONObject RandomPlayers(JSONObject d)
		{
			Player me = Me(d);
			var others = players.Values.Where(p => p != me && p.Name != "" && !me.Blocked.Contains(p.Id) && !p.Blocked.Contains(me.Id)).OrderByDescending(p => p.LastSeen).Take(20).ToList();
			return others.Count == 0 ? new JSONObject()
				: Reply("plArr", string.Join(",", others.Select(p => p.Id + ":" + Clean(p.Name) + ":" + p.FbId + ":" + p.LastSeen + ":0:" + Long(p.Profile, "nopg"))));
		}

		// ProfileManager's record: refid:last played:level:name:won:lost:abandoned:picture:games after:tiles:subs:can subscribe:quests:dice:subs end.
		static string ProfileLine(Player p) => string.Join(":", p.Id, p.LastSeen, Long(p.Profile, "lvl"), Clean(p.Name), Long(p.Profile, "wgc"), Long(p.Profile, "lgc"), 0,
			Long(p.Profile, "pp"), 0, Long(p.Profile, "ttu"), 0, 0, Clean(p.Stat("qc")), "", 0);

		JSONObject OnlineStatus(JSONObject d) => Reply("games", string.Join(",", Known(Str(d, "rids")).Select(ProfileLine)), "lst", Now.ToString());

		JSONObject SingleOnlineStatus(JSONObject d)
		{
			Player p;
			if (!players.TryGetValue(Str(d, "rid"), out p)) throw new Refused("error");
			return Reply("game", ProfileLine(p));
		}

		// Players who came in with this player as referrer, counted once each.
		JSONObject Referrals(JSONObject d)
		{
			Player me = Me(d);
			int all = players.Values.Count(p => p.Referrer == me.Id);
			int fresh = all - me.ReferralsCounted;
			me.ReferralsCounted = all;
			return Reply("refCount", fresh.ToString());
		}

		JSONObject SearchByUsername(JSONObject d)
		{
			string q = Str(d, "un").ToLowerInvariant();
			var found = players.Values.Where(p => q != "" && (p.Name.ToLowerInvariant().Contains(q) || p.Stat("un").ToLowerInvariant().Contains(q))).ToList();
			return found.Count == 0 ? new JSONObject() : Reply("users", string.Join(",", found.Select(p => p.Id + ":" + Clean(p.Name) + ":" + p.FbId + ":" + p.LastSeen)));
		}

		// id:name:fbid:picture:cash:average word score:level of the account asked for.
		JSONObject SearchForLoginData(JSONObject d)
		{
			Player p;
			if (!players.TryGetValue(Str(d, "sid"), out p)) throw new Refused("no such player");
			return Reply("userData", string.Join(":", p.Id, Clean(p.Name), p.FbId, Long(p.Profile, "pp"), Long(p.Profile, "csh"), Long(p.Profile, "avg"), Long(p.Profile, "lvl")));
		}

		// Each bot's wins and losses against this player, from the bot games held: bot:won:lost.
		JSONObject BotStats(JSONObject d)
		{
			Player me = Me(d);
			var lines = games.Values.Where(g => Bool(g, "b") && Bool(g, "go") && Str(g, "pid") == me.Id).GroupBy(g => Str(g, "oid"))
				.Select(b => b.Key + ":" + b.Count(g => Winner(g) == b.Key) + ":" + b.Count(g => Winner(g) == me.Id));
			return Reply("bs", string.Join(",", lines));
		}

		// The words the player formed in the games held (word ids, each once), compressed as the game stores them.
		// A turn's words in "wl" are ':'-joined, turns ','-joined; a pass or swap is a negative number.
		JSONObject UniqueWords(JSONObject d)
		{
			string me = Me(d).Id;
			var ids = games.Values.Select(g => Str(g, "pid") == me ? g.GetField("pm") : Str(g, "oid") == me ? g.GetField("opm") : null).Where(m => m != null)
				.SelectMany(m => Str(m, "wl").Split(',', ':')).Where(w => long.TryParse(w, out long id) && id > 0).Distinct();
			return Reply("uwf", PSUtil.compressText(string.Join(",", ids)));
		}

		// A push (a nudge, a chat line) to the player push_refid names: it reaches that player's device when its game gave a push id.
		JSONObject Push(JSONObject d)
		{
			Me(d);
			Player to;
			bool sent = players.TryGetValue(Str(d, "push_refid"), out to) && to.Stat("pushid") != "";
			return Reply("push_refid", Str(d, "push_refid"), "sent", sent ? "true" : "false");
		}

		// A new player's Facebook friends who play (fids) are told of it: the players held under those Facebook ids.
		JSONObject NotifyFriends(JSONObject d)
		{
			Player me = Me(d);
			var fids = new HashSet<string>(List(Str(d, "fids")));
			return Reply("rids", string.Join(",", players.Values.Where(p => p != me && fids.Contains(p.FbId)).Select(p => p.Id)));
		}

		JSONObject Block(JSONObject d)
		{
			Player me = Me(d);
			if (Bool(d, "block")) me.Blocked.Add(Str(d, "opprefid")); else me.Blocked.Remove(Str(d, "opprefid"));
			return null;
		}

		// ----- experiments -----

		// The catalog from the data file; the variants this player was given, as the game last sent them.
		JSONObject Experiments(JSONObject d)
		{
			Player me = Me(d);
			string catalog = Entries("experiments.txt");
			return Reply("refid", me.Id, "lastUpdate", (catalog.GetHashCode() & 0xFFFFFF).ToString(), "userExp", Nested(Reply("RefId", me.Id, "Experiment", me.UserExp)), "exp", catalog);
		}

		// ----- friends -----

		// Friends of the players asked about, but for the asker: friend:through whom, each followed by a comma.
		JSONObject MutualFriends(JSONObject d)
		{
			Player me = Me(d);
			var asked = new HashSet<string>(List(Str(d, "rids")));
			var pairs = Known(Str(d, "rids")).SelectMany(p => p.Friends.Where(f => f != me.Id && !asked.Contains(f)).Select(f => f + ":" + p.Id + ","));
			return Reply("data", string.Concat(pairs));
		}

		// The players among the Facebook friends of the account the token is for: name,refid,fbid;...
		JSONObject PsFriends(JSONObject d)
		{
			Player me = Me(d);
			var fbFriends = FacebookFriends(Str(d, "fbAccessToken"));
			var friends = players.Values.Where(p => p != me && p.FbId != "" && fbFriends.Contains(p.FbId)).Select(p => Clean(p.Name) + "," + p.Id + "," + p.FbId);
			return Reply("psfriends", Nested(Reply("Friends", string.Join(";", friends))));
		}

		// Facebook answers for its own tokens: here its stand-in's account (the file it signs in, FACEBOOK_ACCOUNT or the one
		// beside it), whose friends' Facebook ids a token of that account gets.
		static HashSet<string> FacebookFriends(string token)
		{
			string file = Environment.GetEnvironmentVariable("FACEBOOK_ACCOUNT") is string f && f != "" ? f : Path.Combine(AppContext.BaseDirectory, "Facebook", "account.json");
			var account = File.Exists(file) ? new JSONObject(File.ReadAllText(file)) : Obj();
			if (token == "" || Str(account, "token") != token) throw new Refused("invalid Facebook token");
			return new HashSet<string>((account.GetField("friends")?.list ?? new List<JSONObject>()).Select(friend => Str(friend, "id")));
		}

		// ----- message center -----

		JSONObject FetchTokens(JSONObject d)
		{
			Player me = Me(d);
			return Reply("r", Nested(Array(tokens.Where(t => t.To == me.Id).Select(t =>
			{
				var o = Reply("srid", t.From, "rrid", t.To);
				o.AddField("tid", t.Id);
				o.AddField("tp", t.Type);
				o.AddField("u", t.Used);
				o.AddField("c", t.Created);
				return o;
			}))));
		}

		void AddToken(int type, string from, string to) => tokens.Add(new Token { Id = tokens.Count + 1, Type = type, From = from, To = to, Created = Now });

		// Uses the open token of that id; false when none is open.
		bool UseToken(long id)
		{
			Token t = tokens.FirstOrDefault(x => x.Id == id);
			if (t == null || t.Used) return false;
			t.Used = true;
			return true;
		}

		// A help request (type 0) to each friend asked.
		JSONObject AskFriends(JSONObject d)
		{
			string from = Str(d, "senderRefId") != "" ? Str(d, "senderRefId") : Me(d).Id;
			foreach (string to in List(Str(d, "reqRefids"))) AddToken(0, from, to);
			return null;
		}

		// Helping uses the request and sends the asker a claim (type 1); a request already helped is not helped again. A bot's
		// help answers no request held and is sent in the bot's name.
		JSONObject HelpFriend(JSONObject d)
		{
			if (Str(d, "botrid") == "" && !UseToken(Long(d, "tid"))) throw new Refused("no help request " + Str(d, "tid") + " open");
			AddToken(1, Str(d, "botrid") != "" ? Str(d, "botrid") : Me(d).Id, Str(d, "srid"));
			return null;
		}

		// ----- leaderboards and events -----

		// The bucket the player is in, else the first with room for another real player (the board's players less its bots).
		string Allocate(Func<int, string> bucket, Player me, int room)
		{
			for (int n = 0; ; n++)
			{
				List<string> members;
				if (!buckets.TryGetValue(bucket(n), out members)) buckets[bucket(n)] = members = new List<string>();
				if (members.Contains(me.Id)) return bucket(n);
				if (members.Count < Math.Max(1, room)) { members.Add(me.Id); return bucket(n); }
			}
		}

		// A board's player count less its bots, from its row in the data file (the game reads the same columns).
		static int RealPlayers(string file, string idKey, string boardId)
		{
			var json = new JSONObject(Data(file));
			var schema = json.GetField("schema").list.Select(s => s.str).ToList();
			foreach (JSONObject row in json.GetField("config").list)
				if (row.list[schema.IndexOf(idKey)].i.ToString() == boardId)
				{
					long count = row.list[schema.IndexOf("pcount")].i;
					return (int)(count - count * row.list[schema.IndexOf("bot_perc")].i / 100);
				}
			return 0;
		}

		// The other players of the bucket with their leaderboard scores (from their profiles), and the friends asked about.
		JSONObject LeaderboardPlayers(JSONObject d)
		{
			Player me = Me(d);
			List<string> members;
			buckets.TryGetValue(Str(d, "lbid"), out members);
			Func<Player, string> score = p => p.Id + ":" + Long(p.Profile, "lbs");
			var friends = Known(Str(d, "friends")).Where(p => p.Stat("lcei") != "" && p.Stat("lcei") == me.Stat("lcei"));
			return Reply("data", string.Join(",", Known(string.Join(",", members ?? new List<string>())).Where(p => p != me).Select(score)),
				"friends", string.Join(",", friends.Select(score)));
		}

		JSONObject EventPlayers(JSONObject d)
		{
			Player me = Me(d);
			string bucket = Str(d, "ebid"), eventId = List(bucket, "_").Length > 2 ? List(bucket, "_")[2] : "";
			List<string> members;
			buckets.TryGetValue(bucket, out members);
			var others = (members ?? new List<string>()).Where(id => id != me.Id).Select(id => id + ":" + (eventScores.TryGetValue(id + "/" + eventId, out int s) ? s : 0));
			return Reply("eventId", eventId, "data", string.Join(",", others));
		}

		// ----- word of the day -----

		// The days asked for, from "date" on; each day's word taken in turn from the word list beside the server.
		JSONObject WordsOfTheDay(JSONObject d)
		{
			var words = new JSONObject(Data("words.json")).list;
			DateTime first;
			if (!DateTime.TryParse(Str(d, "date"), out first)) throw new Refused("no date");
			var days = Obj();
			for (int i = 0; i < Math.Min(Long(d, "days"), 60); i++)
			{
				DateTime day = first.AddDays(i);
				days.AddField(day.ToString("yyyy-MM-dd"), words[(int)((day - DateTime.UnixEpoch).TotalDays % words.Count)]);
			}
			return Reply("wotdData", Nested(days));
		}

		// The online dictionary: a word's meaning from the same list; a word it holds no meaning for comes back with none.
		static string Meaning(string word)
		{
			JSONObject entry = new JSONObject(Data("words.json")).list.FirstOrDefault(w => Str(w, "wd").Equals(word, StringComparison.OrdinalIgnoreCase)) ?? Reply("wd", word);
			var reply = Obj();
			reply.AddField("s", true);
			reply.AddField("d", Reply("wordData", Nested(entry)));
			return reply.Print();
		}

		// ----- quests and subscriptions -----

		JSONObject InGameProgress(JSONObject d)
		{
			Player me = Me(d);
			if (me.InGameProgress == null) return new JSONObject(); // nothing kept yet: "d" is null
			return Reply("q", Nested(Reply("i", me.Id, "l", me.InGameUpdate.ToString(), "q", me.InGameProgress)));
		}

		JSONObject CrossGameProgress(JSONObject d)
		{
			string kept;
			if (!crossGameProgress.TryGetValue(Str(d, "advertiserId"), out kept)) return new JSONObject();
			return Reply("q", Nested(new JSONObject(kept)));
		}

		// Unpaid unless the game activated a subscription it was sold (only a test's own purchase gets that far).
		JSONObject Subscription(JSONObject d)
		{
			Player me = Me(d);
			bool paid = me.SubActive && me.SubId == Str(d, "subId");
			var sub = Reply("s", Str(d, "subId"), "p", "", "g", "10");
			sub.AddField("cl", 0);
			sub.AddField("a", paid);
			sub.AddField("ls", paid ? 4 : 3); // purchased, or cancelled
			sub.AddField("lu", Now);
			sub.AddField("l", Now);
			sub.AddField("cs", paid);
			sub.AddField("c", 0);
			sub.AddField("tc", 0);
			sub.AddField("j", false);
			return Reply("sub", sub);
		}
	}
}
