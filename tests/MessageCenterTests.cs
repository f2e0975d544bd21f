/*
 * Feeds the same fetchRequests reply twice and expects a single token. Id 2 is dropped as used, id
 * 3 as two days old, and the repeated reply adds no duplicate of id 1; dirtyBit ends set.
 */
using System.Linq;
using Xunit;

public class MessageCenterTests : ServerValuesTest
{
	[Fact]
	public void FetchedRequestsKeepOnlyFreshUnusedTokensOnce()
	{
		MessageCenterDataManager.ClearData();
		new UnityEngine.GameObject("LoadImage").AddComponent<LoadImage>();
		PrivateFields.SetStatic(typeof(ProfileManager), "lastSyncTime", PSUtil.GetCurrentTimestamp());
		long now = PSUtil.GetCurrentTimestamp();
		// Quotes are escaped twice because r carries the token list as a JSON string inside the
		// JSON reply.
		string Token(int id, bool used, long created) =>
			"{\\\"tid\\\":" + id + ",\\\"srid\\\":\\\"f" + id + "\\\",\\\"rrid\\\":\\\"me\\\",\\\"tp\\\":0,\\\"u\\\":" + (used ? "true" : "false") + ",\\\"c\\\":" + created + "}";
		string reply = "{\"a\":\"fetchRequests\",\"s\":true,\"d\":{\"r\":\"[" +
			Token(1, false, now - 60) + "," + Token(2, true, now - 60) + "," + Token(3, false, now - 2 * 86400) + "]\"}}";

		MessageCenterDataManager.responseHandler(reply);
		MessageCenterDataManager.responseHandler(reply);

		var tokens = MessageCenterDataManager.MsgCenterTokensList;
		Assert.Equal(new[] { 1 }, tokens.Select(t => t.TokenId));
		Assert.Equal("f1", tokens[0].SenderRefId);
		Assert.Equal(now - 60, tokens[0].Created);
		Assert.True(MessageCenterDataManager.dirtyBit);
	}
}
