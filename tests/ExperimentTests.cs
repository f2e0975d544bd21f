/*
 * Passes experiment sync replies to ExperimentWrapper.respHandler and checks the chosen variants.
 * It also checks reloading from file, keeping or redrawing a pick by version, and ignoring replies
 * that fail or are for another user. The constructor sets the ref id, resets the wrapper and
 * points storage at this test's folder. ForgetExperiments clears the in-memory state so Load must
 * read the file again.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ExperimentTests : GameTest
{
	private const string RefId = "exp-user";

	public ExperimentTests()
	{
		UserWrapper.SyncId = RefId;
		ExperimentWrapper.Reset();
		SceneKit.UseThisTestsFolder();
		new GameObject("WeeklyQuests").AddComponent<WeeklyQuests>();
		SceneKit.SilentConnection();
	}

	internal static void ForgetExperiments()
	{
		((IDictionary)typeof(ExperimentWrapper).GetField("_experimentsMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		ExperimentWrapper.Reset();
		typeof(ExperimentWrapper).GetField("loadTried", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	/// <summary>
	/// userExp is a JSON object carried as a string, so its quotes are escaped. exp is inserted as
	/// it stands.
	/// </summary>
	private static string SyncReply(string userExp, string exp)
	{
		string user = "{\"RefId\":\"" + RefId + "\",\"Experiment\":\"" + userExp + "\"}";
		return "{\"s\":true,\"c\":\"exp\",\"a\":\"sync\",\"d\":{\"refid\":\"" + RefId + "\",\"lastUpdate\":\"5\",\"userExp\":\"" +
			user.Replace("\"", "\\\"") + "\",\"exp\":\"" + exp + "\"}}";
	}

	[Fact]
	public void ServerSyncAssignsVariantsAndTheyAreReloadedFromFile()
	{
		ExperimentWrapper.respHandler(SyncReply("t2_layout:2:1", "t2_layout:2:0:1:1:[0.5,0.5];t2_price:1:0:1:1:[0,0,1]"));

		Assert.True(ExperimentWrapper.ExpLoaded);
		// The server's stored pick wins; an experiment it has not stored is drawn by weight.
		Assert.Equal(1, ExperimentWrapper.GetChosenVariant("t2_layout"));
		// The weights [0,0,1] put all weight on index 2, so the draw can only be 2.
		Assert.Equal(2, ExperimentWrapper.GetChosenVariant("t2_price"));

		ForgetExperiments();
		Assert.True(ExperimentWrapper.Load());
		Assert.Equal(1, ExperimentWrapper.GetChosenVariant("t2_layout"));
		Assert.Equal(2, ExperimentWrapper.GetChosenVariant("t2_price"));
		// An experiment never synced reads as variant 0.
		Assert.Equal(0, ExperimentWrapper.GetChosenVariant("t2_unknown"));
		ForgetExperiments();
	}

	[Fact]
	public void LocalPickIsKeptForTheSameVersionAndRedrawnForANewOne()
	{
		ExperimentWrapper.respHandler(SyncReply("", "t2_flow:1:0:1:1:[0,1]"));
		Assert.Equal(1, ExperimentWrapper.GetChosenVariant("t2_flow"));

		// Same version: kept even though the weights now point elsewhere.
		ExperimentWrapper.respHandler(SyncReply("", "t2_flow:1:0:1:1:[0,0,1]"));
		Assert.Equal(1, ExperimentWrapper.GetChosenVariant("t2_flow"));

		// Only the second field changes, from 1 to 2, and the pick is redrawn from the new
		// weights, giving 2.
		ExperimentWrapper.respHandler(SyncReply("", "t2_flow:2:0:1:1:[0,0,1]"));
		Assert.Equal(2, ExperimentWrapper.GetChosenVariant("t2_flow"));
		ForgetExperiments();
	}

	[Fact]
	public void ReplyForAnotherUserOrFailedIsIgnored()
	{
		// One reply carries refid other, the other s false; neither assigns a variant.
		ExperimentWrapper.respHandler(SyncReply("", "t2_gone:1:0:1:1:[0,1]").Replace("\"refid\":\"" + RefId, "\"refid\":\"other"));
		ExperimentWrapper.respHandler(SyncReply("", "t2_gone:1:0:1:1:[0,1]").Replace("\"s\":true", "\"s\":false"));

		Assert.Equal(0, ExperimentWrapper.GetChosenVariant("t2_gone"));
		ForgetExperiments();
	}
}
