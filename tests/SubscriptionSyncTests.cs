/*
 * Feeds subscription service "sync" replies into Subscriptions.ResponseHandler. After each reply
 * it checks the in-memory active flag and what was written to sub.dat. The constructor starts from
 * fresh folders with the client flag off. PutBack sets the private server and client flags back to
 * false and empties the subscription id, so the next test starts unsubscribed.
 */
using Xunit;

public class SubscriptionSyncTests : AppShellTest
{
	public SubscriptionSyncTests()
	{
		AppShellTestScene.FreshFolders();
		Subscriptions.SetActiveOnClient(false);
	}

	// A "sync" reply of the login server's subscription service, as ConnectionWrapper hands it on.
	private static string SyncReply(bool active, int status, int renewals, int totalRenewals) =>
		"{\"s\":true,\"a\":\"sync\",\"c\":\"subs\",\"d\":{\"sub\":{\"s\":\"sub-1\",\"p\":\"pack.monthly\",\"g\":\"10\",\"cl\":1,\"a\":" + (active ? "true" : "false")
		+ ",\"ls\":" + status + ",\"lu\":5,\"l\":6,\"cs\":true,\"c\":" + renewals + ",\"tc\":" + totalRenewals + ",\"j\":false}}}";

	/// <summary>
	/// The file is parsed anew on each call, so every assertion sees what the last reply wrote.
	/// </summary>
	private static JSONObject Saved() => new JSONObject(Util.LoadTextFromFile("sub.dat"));

	[Fact]
	public void ServerSyncSetsWhetherTheSubscriptionIsActiveAndSavesIt()
	{
		// The active flag in the reply decides IsSubscriptionActive and is saved under act, with
		// the subscription id saved under subid.
		Subscriptions.ResponseHandler(SyncReply(true, 4, 0, 0));
		Assert.True(Subscriptions.IsSubscriptionActive());
		Assert.True(Saved().GetField("act").b);
		Assert.Equal("sub-1", Saved().GetField("subid").str);

		Subscriptions.ResponseHandler(SyncReply(false, 3, 0, 0));
		Assert.False(Subscriptions.IsSubscriptionActive());
		Assert.False(Saved().GetField("act").b);
	}

	[Fact]
	public void RestartAfterCancellationClearsTheRenewalsOfTheCancelledRun()
	{
		// Worked example: a cancelled run at 2 renewals of 5 in total, then a restart. The saved
		// renewal count drops to 0 and the total to 3, which is 5 less the 2 of the cancelled run.
		Subscriptions.ResponseHandler(SyncReply(false, 3, 2, 5));
		Subscriptions.ResponseHandler(SyncReply(true, 4, 2, 5));

		Assert.Equal(0, Saved().GetField("rc").i);
		Assert.Equal(3, Saved().GetField("trc").i);
	}

	protected override void PutBack()
	{
		// GetField needs NonPublic | Static to reach private statics, and SetValue takes null as
		// the target for a static field.
		foreach (var field in new[] { "activeOnServer", "activeOnClient" }) typeof(Subscriptions).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		typeof(Subscriptions).GetField("subscriptionId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");
	}
}
