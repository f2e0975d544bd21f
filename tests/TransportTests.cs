using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class TransportTests : FreshStartTest
{
	/// <summary>A game server on this machine: decrypts the game's request and answers with the reply built from it, encrypted.</summary>
	sealed class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Url;
		public JSONObject Request;

		public Server(Func<JSONObject, string> answer)
		{
			Url = "http://127.0.0.1:" + TestServers.FreePort() + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(() =>
			{
				var ctx = listener.GetContext();
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				var form = System.Web.HttpUtility.ParseQueryString(body);
				long ts = long.Parse(form["ts"]);
				Request = new JSONObject(EncryptionUtil.DecryptData(Convert.FromBase64String(form["msg"]), ts));
				byte[] reply = Encoding.UTF8.GetBytes(Convert.ToBase64String(EncryptionUtil.Encrypt(answer(Request), ts)));
				ctx.Response.OutputStream.Write(reply, 0, reply.Length);
				ctx.Response.Close();
			});
		}

		public void Dispose()
		{
			Assert.True(FrameLoop.WaitForWebRequests(TimeSpan.FromSeconds(Waits.Seconds)), Waits.Seconds + " s passed waiting for the requests to this server to be answered");
			listener.Close();
		}
	}

	[Fact]
	public void EncryptedRequestReachesServerAndReplyIsRoutedToItsController()
	{
		GameWorld.ServerTime(1_700_000_000);
		var conn = GameWorld.Add<ConnectionWrapper>();
		var d = new JSONObject();
		d.AddField("runtime", "{\\\"r\\\":\\\"p1_transport,ok\\\"}");
		d.AddField("lastSync", "1700000500");
		using var server = new Server(req => GameWorld.Reply(req.GetField("c").str, "sync", d));

		conn.SendRequest(server.Url, "getRuntime", "runtime", new JSONObject());
		GameWorld.RunUntil("the runtime reply handled", () => RuntimeWrapper.GetRuntimeString("p1_transport") != "");

		Assert.Equal("getRuntime", server.Request.GetField("a").str);
		Assert.Equal("runtime", server.Request.GetField("c").str);
		Assert.Equal("ok", RuntimeWrapper.GetRuntimeString("p1_transport"));
		Assert.Equal(1_700_000_500, Game.ServerTime);
	}

	// A request failing while another is in flight (a time request to a server that is down, say) leaves the other's
	// reply to its handler: the server holds the runtime reply back until the failed user request has been handled.
	[Fact]
	public void RequestFailingWhileAnotherIsInFlightLeavesTheOthersReplyToItsHandler()
	{
		GameWorld.ServerTime(1_700_000_000);
		var conn = GameWorld.Add<ConnectionWrapper>();
		var d = new JSONObject();
		d.AddField("runtime", "{\\\"r\\\":\\\"p1_overlap,ok\\\"}");
		d.AddField("lastSync", "1700000500");
		using var held = new System.Threading.ManualResetEventSlim();
		using var server = new Server(req => { held.Wait(); return GameWorld.Reply("runtime", "sync", d); });
		conn.SendRequest(server.Url, "getRuntime", "runtime", new JSONObject());
		GameWorld.RunUntil("the runtime request at the server", () => server.Request != null);

		UserWrapper.syncInProgress = true;
		conn.SendRequest(TestServers.Root, "sync", "user", new JSONObject());   // nothing listens there
		GameWorld.RunUntil("the failed user request handled", () => !UserWrapper.syncInProgress);
		held.Set();
		GameWorld.RunUntil("the held runtime reply handled", () => RuntimeWrapper.GetRuntimeString("p1_overlap") != "");

		Assert.Equal("ok", RuntimeWrapper.GetRuntimeString("p1_overlap"));
	}

	[Fact]
	public void FailedInventoryReadStillReachesInventory()
	{
		var conn = GameWorld.Add<ConnectionWrapper>();
		var fetched = typeof(Inventory).GetField("inventoryFetched", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		fetched.SetValue(null, false);

		// The Android bridge hands the reply over as a JSON string nested inside the bridge's JSON.
		var wrapped = new JSONObject();
		wrapped.AddField("response", GameWorld.Reply("inventory", "getInventory", new JSONObject(), success: false).Replace("\"", "\\\""));
		conn.HandleResultFromAndroid(wrapped.Print(false));

		Assert.True((bool)fetched.GetValue(null));
	}
}
