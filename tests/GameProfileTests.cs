using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game server on this machine: answers the game's encrypted POSTs (msg=&amp;ts=&amp;e=2) with a
/// reply the test writes, encrypted with the same key, and keeps the decrypted requests.
/// </summary>
public sealed class ProfileTestServer : IDisposable
{
	// Constants reads GAME_SERVER_URL once: point it at this machine before any test touches it.
	[ModuleInitializer]
	internal static void PointGameServerHere()
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + TestServers.FreePort() + "/");
	}

	private readonly HttpListener listener = new HttpListener();
	private readonly Func<JSONObject, string> answer;
	public readonly List<JSONObject> Requests = new List<JSONObject>();

	/// <summary>Listens at the game server's address, or at the one given (ending in "/").</summary>
	public ProfileTestServer(Func<JSONObject, string> answer, string url = null)
	{
		this.answer = answer;
		listener.Prefixes.Add(url ?? (Constants.GAME_SERVER.EndsWith("/") ? Constants.GAME_SERVER : Constants.GAME_SERVER + "/"));
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	private void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = listener.GetContext(); } catch (Exception) { return; }
			// A request is answered in its own form, encrypted (msg, ts) or plain (data); anything else is not
			// found here, and a request whose answer fails is a server error, as a server answers them.
			string reply = "";
			int status = 404;
			try
			{
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				var form = System.Web.HttpUtility.ParseQueryString(body);
				bool encrypted = form["ts"] != null;
				if (encrypted || form["data"] != null)
				{
					long ts = encrypted ? long.Parse(form["ts"]) : 0;
					var request = new JSONObject(encrypted ? EncryptionUtil.DecryptData(Convert.FromBase64String(form["msg"]), ts) : form["data"]);
					lock (Requests) Requests.Add(request);
					reply = answer(request);
					if (encrypted) reply = Convert.ToBase64String(EncryptionUtil.Encrypt(reply, ts));
					status = 200;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				status = 500;
				reply = "";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (ObjectDisposedException) { return; }   // the test ended and closed the listener
		}
	}

	/// <summary>Closes once the game's requests on their way here are answered.</summary>
	public void Dispose()
	{
		Assert.True(FrameLoop.WaitForWebRequests(TimeSpan.FromSeconds(Waits.Seconds)), Waits.Seconds + " s passed waiting for the requests to this server to be answered");
		listener.Close();
	}
}

public class GameProfileTests : GameTest, System.IDisposable
{
	void System.IDisposable.Dispose()
	{
		SceneKit.ForgetServerTime();
		Dispose();
	}

	private const string RefId = "profile-user";

	public GameProfileTests()
	{
		UserWrapper.SyncId = RefId;
		Game.syncInProgress = false;
		SceneKit.ProfileScene();
	}

	/// <summary>The sync reply's "d" as the server writes it: the stored profile as an escaped JSON string.</summary>
	internal static string SyncReply(string refid, bool syncAhead, string gameFields)
	{
		string game = "{\"refid\":\"" + refid + "\",\"c\":1600000000,\"ls\":1700000000,\"nm\":\"Server Name\"" + gameFields + "}";
		return "{\"s\":true,\"c\":\"game\",\"a\":\"sync\",\"d\":{\"syncAhead\":\"" + (syncAhead ? "true" : "false") +
			"\",\"game\":\"" + game.Replace("\"", "\\\"") + "\"}}";
	}

	private const string Stats = ",\"tws\":900,\"twp\":60,\"hs\":320,\"dgc\":1,\"lgc\":4,\"wgc\":7,\"tcgc\":12,\"stcg\":2400," +
		"\"pp\":3,\"ttc\":150,\"bw\":0,\"bws\":0,\"lwi\":0,\"lwl\":0,\"lws\":0,\"csh\":110";

	[Fact]
	public void SaveGoesToServerAndItsSyncReplyRestoresTheProfile()
	{
		var conn = new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();
		conn.nativeSwitch = false;
		Economy.Load(new JSONObject("{\"csh\":\"100\",\"cshi\":\"30\",\"cshd\":\"10\",\"cshit\":\"0\",\"cshdt\":\"0\"}"));
		Game.TotalTurnCount = 5;
		using (var server = new ProfileTestServer(req => req.GetField("a").str == "save" ? SyncReply(RefId, true, Stats) : "{\"s\":false}"))
		{
			Game.syncToServer(true);
			GameWorld.RunUntil("the profile's save answered", () => !Game.syncInProgress);

			JSONObject sent;
			lock (server.Requests) sent = server.Requests.Find(r => r.GetField("a").str == "save");
			Assert.Equal("game", sent.GetField("c").str);
			Assert.Equal("save", sent.GetField("a").str);
			Assert.Equal("5", sent.GetField("d").GetField("ttc").str);
			Assert.Equal("100", sent.GetField("d").GetField("csh").str);
		}

		Assert.False(Game.syncInProgress);
		Assert.Equal("Server Name", Game.Name);
		Assert.Equal(150, Game.TotalTurnCount);
		Assert.Equal(320, Game.HighestScore);
		Assert.Equal(7, Game.WinValue);
		// The client's 100 + 30 - 10 beats the server's 110, and the pending changes are folded in.
		Assert.Equal(120, Economy.Cash);
		Assert.Equal(120, Economy.TotalCash);
		Assert.Equal(1700000000, TimeManager.ServerTime);
	}

	[Fact]
	public void SyncReplyForAnotherAccountIsRejected()
	{
		Game.TotalTurnCount = 5;
		Game.syncInProgress = true;

		Game.responseHandler(SyncReply("someone-else", true, Stats));

		Assert.False(Game.syncInProgress);
		Assert.Equal(5, Game.TotalTurnCount);
	}

	[Fact]
	public void PullSyncKeepsLocalStats()
	{
		Game.TotalTurnCount = 5;

		Game.responseHandler(SyncReply(RefId, false, Stats));

		Assert.Equal("Server Name", Game.Name);
		Assert.Equal(5, Game.TotalTurnCount);
	}

	[Fact]
	public void DeclinesAboveTheBenchmarkStartTheCooldown()
	{
		Game.HistoricalAcceptRejectList.Clear();
		var coolDown = typeof(Game).GetField("coolDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		coolDown.SetValue(null, false);
		Game.RecordAccept();
		for (int i = 0; i < 7; i++) Game.RecordDecline();
		Assert.False((bool)coolDown.GetValue(null));

		// The history keeps the last nine answers; the share is out of ten.
		for (int i = 0; i < 5; i++) Game.RecordDecline();
		Assert.Equal(9, Game.HistoricalAcceptRejectList.Count);
		Assert.Equal(0.9f, Game.GetDeclinePercentage(), 3);
		Assert.True((bool)coolDown.GetValue(null));
		coolDown.SetValue(null, false);
	}
}
