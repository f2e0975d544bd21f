// Stands in for the game's servers (game, login, config, quests and quests CDN, assets and CDN, images, dictionary
// and online dictionary, versus stats, tracking, pipeline, API, friends sync, uploads, ad signature): one plain HTTP
// server, in memory for the run. It reads the game's requests as ConnectionWrapper sends them (a form body msg/ts/e
// encrypted with the game's own EncryptionUtil and PSConstants keys, or plain data=), answers each from the request
// and the state it holds (encrypted where the request was), keeps the files the game uploads and serves the files it
// downloads from the data beside it (GameServerData).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
	public sealed partial class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Dictionary<string, Func<JSONObject, JSONObject>> handlers;
		readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
		static readonly bool verbose = Environment.GetEnvironmentVariable("DEBUG_CONSOLE") == "1";
		static readonly string dataFolder = Path.Combine(AppContext.BaseDirectory, "GameServerData");

		// The action a reply carries where it is not the request's, as the game's handlers read it.
		static readonly Dictionary<string, string> replyActions = new Dictionary<string, string>
		{
			{ "user/login2", "save" }, { "game/save", "sync" }, { "exp/fetch", "sync" }, { "runtime/getRuntime", "sync" }, { "psfriends/sync2", "sync" },
		};

		/// <summary>Listens at each root given (http://host:port/) and below it; answers one request at a time.</summary>
		public Server(params string[] roots)
		{
			handlers = Handlers();
			foreach (string root in roots) listener.Prefixes.Add(root.EndsWith("/") ? root : root + "/");
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "GameServer" }.Start();
		}

		/// <summary>Closes once the game's requests on their way here are answered.</summary>
		public void Dispose()
		{
			UnityEngine.FrameLoop.WaitForWebRequests(TimeSpan.FromSeconds(20));
			try { listener.Close(); } catch (ObjectDisposedException) { }
		}

		static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); } catch (Exception) { return; }
				int status = 200;
				byte[] body;
				try
				{
					var request = ctx.Request;
					byte[] raw;
					using (var ms = new MemoryStream()) { request.InputStream.CopyTo(ms); raw = ms.ToArray(); }
					string query = request.QueryString["data"];
					if (request.HttpMethod == "POST" && (request.ContentType ?? "").StartsWith("multipart/form-data"))
						body = Upload(raw, request.ContentType);
					else if (request.HttpMethod == "POST" || query != null)
						body = Request(request.HttpMethod == "POST" ? Encoding.UTF8.GetString(raw) : "data=" + WebUtility.UrlEncode(query), ref status);
					else
						body = Download(request.Url.AbsolutePath, ref status);
				}
				catch (Exception e)
				{
					status = 500;
					body = Encoding.UTF8.GetBytes(e.Message);
					Console.WriteLine("[GameServer] " + e);
				}
				try
				{
					ctx.Response.StatusCode = status;
					ctx.Response.ContentLength64 = body.Length;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
				catch (Exception) { }
			}
		}

		// A game request: decrypted with the request's timestamp key when it came encrypted, answered the same way.
		byte[] Request(string form, ref int status)
		{
			var fields = System.Web.HttpUtility.ParseQueryString(form);
			long ts = 0;
			bool encrypted = fields["msg"] != null && long.TryParse(fields["ts"], out ts);
			string text = encrypted ? EncryptionUtil.DecryptData(Convert.FromBase64String(fields["msg"]), ts) : fields["data"];
			var request = new JSONObject(text);
			if (request.IsNull)
			{
				status = 400;
				return Encoding.UTF8.GetBytes("unreadable request");
			}
			string reply = Dispatch(request).Print();
			return Encoding.UTF8.GetBytes(encrypted ? Convert.ToBase64String(EncryptionUtil.Encrypt(reply, ts)) : reply);
		}

		/// <summary>One handler per controller/action, an action without one refused; a reply routed as ConnectionWrapper.HandleResult routes it.</summary>
		JSONObject Dispatch(JSONObject request)
		{
			var reply = new JSONObject();
			string c = Str(request, "c"), a = Str(request, "a"), key = c + "/" + a;
			// The ad signature service's form carries no controller: signing needs a key this stand-in does not hold.
			if (c == "")
			{
				reply.AddField("s", false);
				reply.AddField("e", "no signing key");
				return reply;
			}
			JSONObject d = request.GetField("d") ?? Obj();
			JSONObject data;
			bool ok = true;
			try
			{
				if (!Signed(d)) throw new Refused("Invalid hash passed");
				Func<JSONObject, JSONObject> handler;
				if (!handlers.TryGetValue(key, out handler)) throw new Refused("unknown action " + key);
				data = handler(d) ?? Obj();
			}
			catch (Refused e)
			{
				ok = false;
				data = Obj();
				data.AddField("m", e.Message);
			}
			string replyAction;
			reply.AddField("s", ok);
			reply.AddField("c", c == "mpgame" ? "mpGame" : c);
			reply.AddField("a", replyActions.TryGetValue(key, out replyAction) ? replyAction : a);
			reply.AddField("d", data);
			if (verbose) Console.WriteLine("[GameServer] " + key + " -> " + (c == "mpgame" ? "mpGame" : c) + "/" + (replyAction ?? a) + (ok ? "" : " refused: " + data.GetField("m").str));
			return reply;
		}

		// A signed request's hInfo is the game's HMAC of the rest of "d" at hTs (ConnectionWrapper.HashDataForRequest).
		static bool Signed(JSONObject d)
		{
			if (!d.HasField("hInfo")) return true;
			var rest = new JSONObject(d.Print());
			long ts;
			long.TryParse(Str(rest, "hTs"), out ts);
			foreach (string k in new[] { "hInfo", "hTs", "hEngine" }) rest.RemoveField(k);
			return Util.HashHMACHex(rest.PrintHash(), ts) == Str(d, "hInfo");
		}

		sealed class Refused : Exception
		{
			public Refused(string message) : base(message) { }
		}

		// ----- files -----

		// Uploads (profile pictures, versus stats, logs) are kept by file name and served back under it.
		byte[] Upload(byte[] raw, string contentType)
		{
			string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
			var fields = new Dictionary<string, string>();
			byte[] file = null;
			foreach (string part in Encoding.Latin1.GetString(raw).Split(boundary))
			{
				int split = part.IndexOf("\r\n\r\n");
				var name = Regex.Match(part, "\\bname=\"?([^\";\r\n]+)");
				if (split < 0 || !name.Success) continue;
				string content = part.Substring(split + 4, part.Length - split - 6);
				if (part.Substring(0, split).Contains("filename=")) file = Encoding.Latin1.GetBytes(content);
				else fields[name.Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(content));
			}
			string fileName;
			if (file == null || !fields.TryGetValue("filename", out fileName)) return Encoding.UTF8.GetBytes("nothing uploaded");
			string old;
			if (fields.TryGetValue("oldfilename", out old)) uploads.Remove(old);
			uploads[fileName] = file;
			if (verbose) Console.WriteLine("[GameServer] upload " + fileName + " (" + file.Length + " bytes)");
			return Encoding.UTF8.GetBytes("uploaded " + fileName);
		}

		// The files the game downloads: configs and quests from the data beside the server, uploads by name, blank art.
		byte[] Download(string path, ref int status)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			byte[] uploaded;
			string text = null;
			if (uploads.TryGetValue(name, out uploaded)) return uploaded;
			if (path.Contains("/vs_st/")) status = 403; // no stats uploaded yet: the game takes 403 as "none"
			else if (path.Contains("/leaderboards/") && name == "config.json") text = Current(Data("leaderboards.json"));
			else if (path.Contains("/events/") && name == "config.json") text = Current(Data("events.json"));
			else if (path.Contains("/runtimes/quests/")) text = Data("quest_runtimes.json");
			else if (path.Contains("/quests/staging/") && name.EndsWith("_quests.json")) text = Data("quests.json");
			else if (path.Contains("/weeklyquests/staging/")) text = Current(Data("weekly_quests.cfg"));
			else if (path.Contains("/misc_web_server/dictionary/")) text = Meaning(WebUtility.UrlDecode(name));
			else if (Regex.IsMatch(name, @"\.(png|jpe?g)$")) return File.ReadAllBytes(Path.Combine(dataFolder, "blank.png"));
			else if (path.Contains("/adjust/")) text = "OK";
			else status = 404;
			if (verbose) Console.WriteLine("[GameServer] GET " + path + " -> " + status);
			return Encoding.UTF8.GetBytes(text ?? "");
		}

		static string Data(string file) => File.ReadAllText(Path.Combine(dataFolder, file));

		// A data file written one entry a line, as the game reads such a list: its entries joined by ';'.
		static string Entries(string file) => string.Join(";", Data(file).Split('\n').Select(l => l.Trim()).Where(l => l != ""));

		// Dated files hold times from when they were written: moved on by whole weeks so the first entry runs now.
		static string Current(string text)
		{
			var times = Regex.Matches(text, @"\b1[5-9]\d{8}\b");
			long first = long.MaxValue;
			foreach (Match m in times) first = Math.Min(first, long.Parse(m.Value));
			long shift = first == long.MaxValue || Now < first ? 0 : (Now - first) / 604800 * 604800;
			return Regex.Replace(text, @"\b1[5-9]\d{8}\b", m => (long.Parse(m.Value) + shift).ToString());
		}

		// ----- JSON helpers -----

		static JSONObject Obj() => new JSONObject("{}");
		static string Str(JSONObject o, string key) => o?.GetField(key)?.str ?? "";
		static long Long(JSONObject o, string key)
		{
			JSONObject f = o?.GetField(key);
			long v;
			return f == null ? 0 : f.str != null ? (long.TryParse(f.str, out v) ? v : 0) : f.i;
		}
		static bool Bool(JSONObject o, string key)
		{
			JSONObject f = o?.GetField(key);
			return f != null && (f.str != null ? f.str.Equals("true", StringComparison.OrdinalIgnoreCase) : f.b);
		}
		// JSON sent inside a string field, quotes escaped, as the game's handlers unescape it.
		static JSONObject Nested(JSONObject o) => JSONObject.CreateStringObject(o.Print().Replace("\"", "\\\""));
		static JSONObject Unnested(string s) => new JSONObject(s.Replace("\\\"", "\""));
		static string[] List(string s, string separator = ",") => s.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
		static JSONObject Array(IEnumerable<JSONObject> items)
		{
			var a = new JSONObject("[]");
			foreach (JSONObject item in items) a.Add(item);
			return a;
		}
	}
}
