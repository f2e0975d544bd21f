/*
 * Checks Track's event queue. TrackCounter events are saved to track2.dat with spaces and symbols
 * turned into dashes, and identical events are stored once. The queue survives destroying and
 * recreating the component, and a server sync ack removes saved events only when its trackId names
 * the first queued one. The constructor clears the static lists so nothing carries over between
 * tests.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TrackingTests : AppShellTest
{
	public TrackingTests()
	{
		AppShellTestScene.FreshFolders();
		AppShellTestScene.ClearStatic(typeof(Track), "trackingData");
		AppShellTestScene.ClearStatic(typeof(Track), "scheduledTracking");
		AppShellTestScene.ClearStatic(typeof(Track), "tempTracking");
	}

	private static int Saved(string marker)
	{
		Track.instance.Save();
		// This forces a save, then counts regex matches of the marker in the file, so the marker
		// is read as a pattern.
		return Regex.Matches(Util.LoadTextFromFile("track2.dat"), marker).Count;
	}

	[Fact]
	public void EventsAreQueuedSanitisedWithoutDuplicatesAndReloadedAfterRestart()
	{
		var track = new GameObject("Track").AddComponent<Track>();

		Track.TrackCounter("board", "play", "word", "q u!z", "x");
		Track.TrackCounter("board", "play", "word", "q u!z", "x");
		Track.TrackCounter("board", "play", "word", "other", "x");
		// "q u!z" is saved once as "q-u-z" despite the two identical calls.
		Assert.Equal(1, Saved("q-u-z"));

		Object.Destroy(track.gameObject);
		FrameLoop.RunFrame();
		// The in-memory list is cleared, so the new component can only get events back from the
		// file.
		AppShellTestScene.ClearStatic(typeof(Track), "trackingData");
		new GameObject("Track").AddComponent<Track>();

		Assert.Equal(1, Saved("q-u-z"));
		Assert.Equal(1, Saved("other"));
	}

	[Fact]
	public void ServerAckDropsTheSavedEventsOnlyWhenItNamesTheFirstQueued()
	{
		new GameObject("Track").AddComponent<Track>();
		// This is the index the first event is expected to get.
		int first = Track.GetNextTrackingIndex() + 1;
		Track.TrackCounter("first");
		Track.TrackCounter("second");

		Track.RespHandler("{\"c\":\"track\",\"a\":\"sync\",\"s\":true,\"d\":{\"lastSync\":\"5\",\"trackId\":\"" + (first + 7) + "\",\"savedCount\":\"1\"}}");
		// A trackId seven past the first matches nothing, so both events stay saved.
		Assert.Equal(1, Saved(":first:"));

		Track.RespHandler("{\"c\":\"track\",\"a\":\"sync\",\"s\":true,\"d\":{\"lastSync\":\"5\",\"trackId\":\"" + first + "\",\"savedCount\":\"1\"}}");
		// A matching trackId with savedCount 1 drops only the first event.
		Assert.Equal(0, Saved(":first:"));
		Assert.Equal(1, Saved(":second:"));
	}
}
