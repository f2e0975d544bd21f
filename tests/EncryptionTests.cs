/*
 * Builds the reply the Android bridge hands to ConnectionWrapper. It is a getTime reply encrypted
 * with one key, sent with currentTs carrying another. The reply is handled only when the two
 * match, which shows as ServerTime taking the reply's value.
 */
using System;
using UnityEngine;
using Xunit;

public class EncryptionTests : GameTest, System.IDisposable
{
	void System.IDisposable.Dispose()
	{
		SceneKit.ForgetServerTime();
		Dispose();
	}

	/// <summary>
	/// Fills the bridge fields: lt empty, objectListIndex -1, the Base64 of the encrypted reply,
	/// and currentTs as text.
	/// </summary>
	private static string BridgeReply(string reply, long encryptedWith, long deliveredWith)
	{
		var obj = new JSONObject();
		obj.AddField("lt", "");
		obj.AddField("objectListIndex", "-1");
		obj.AddField("encryptedString", Convert.ToBase64String(EncryptionUtil.Encrypt(reply, encryptedWith)));
		obj.AddField("currentTs", deliveredWith.ToString());
		return obj.Print(false);
	}

	[Theory]
	[InlineData(7, 7, true)]
	[InlineData(8, 8, true)]
	[InlineData(7, 8, false)]
	public void EncryptedReplyIsDecryptedWithTheRequestsKeyAndHandled(long encryptedWith, long deliveredWith, bool handled)
	{
		new GameObject("TimeManager").AddComponent<TimeManager>();
		var conn = new GameObject("ConnectionWrapper").AddComponent<ConnectionWrapper>();
		long before = TimeManager.ServerTime;

		conn.HandleEncryptedResultFromAndroid(BridgeReply("{\"s\":true,\"c\":\"game\",\"a\":\"getTime\",\"d\":{\"st\":\"1800000000\"}}",
			encryptedWith, deliveredWith));

		// In the 7/8 case, decrypting with 8 does not recover the reply, so ServerTime keeps its
		// earlier value.
		Assert.Equal(handled ? 1800000000 : before, TimeManager.ServerTime);
	}
}
