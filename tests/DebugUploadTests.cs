/*
 * Checks that a user's local data is posted to the upload address under a generated file name. The
 * module initializer puts a local address in the environment before Constants reads it. The test
 * then listens on that address with HttpListener, runs the upload, waits for the request and
 * checks the body. The body must hold the data, the text userLocalData_st, and a name built from
 * the version, the sync id and a timestamp taken during the test.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DebugUploadTests : StateRestoringTest
{
	// Constants reads the upload address once, so it points at this machine before any test touches Constants.
	private static string uploadUrl;

	/// <summary>
	/// Runs once when the test assembly loads, before any test class is touched. An address already
	/// set in the environment is left as it is.
	/// </summary>
	[ModuleInitializer]
	internal static void PointUploadSettingHere()
	{
		if (Environment.GetEnvironmentVariable("GAME_SERVER_UPLOAD_URL") != null) return;
		// HttpListener prefixes must end with a slash, so the address ends in "/upload/".
		uploadUrl = "http://127.0.0.1:" + TestServers.FreePort() + "/upload/";
		Environment.SetEnvironmentVariable("GAME_SERVER_UPLOAD_URL", uploadUrl);
	}

	[Fact]
	public void LocalDataIsUploadedUnderANameWithVersionUserAndTime()
	{
		// If Constants had read the setting before the initializer ran, the upload would go
		// elsewhere and the listener would never be served.
		Assert.Equal(uploadUrl, Constants.GAME_SERVER_UPLOAD);
		using var listener = new HttpListener();
		listener.Prefixes.Add(uploadUrl);
		listener.Start();
		string body = null;
		// GetContext blocks until one request arrives, so it runs on a task. Only that first
		// request's body is kept.
		var served = Task.Run(() =>
		{
			var ctx = listener.GetContext();
			body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			ctx.Response.Close();
		});
		new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();
		UserWrapper.SyncId = "u42";
		// Taken before the upload so the stamp in the name can be checked against a range.
		long before = PSUtil.GetCurrentTimestamp();

		S3Uploader.UploadUserLocalFileToS3("games", "saved data");
		GameWorld.RunUntil("the upload served", () => served.IsCompleted);

		Assert.Contains("saved data", body);
		Assert.Contains("userLocalData_st", body);
		// Worked: version 1.2.3 gives the prefix games_1-2-3_u42_.
		string prefix = "games_" + Application.version.Replace(".", "-") + "_u42_";
		int at = body.IndexOf(prefix, StringComparison.Ordinal);
		Assert.True(at >= 0, body);
		// Reads the text between the prefix and the next ".txt". For example,
		// games_1-2-3_u42_1000.txt yields 1000.
		string stamp = body.Substring(at + prefix.Length, body.IndexOf(".txt", at, StringComparison.Ordinal) - at - prefix.Length);
		// The stamp may be at most 5 later than the value read before the upload.
		Assert.InRange(long.Parse(stamp), before, before + 5);
	}
}
