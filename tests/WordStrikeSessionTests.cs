/*
 * Checks that a Word Strike manager loads its word list on creation. It also checks that the
 * manager reads level, streaks, medals, ad turn count and power-up flags from an event's encoded
 * JSON, and writes changes back as strings. Initialising with an event id that has no data falls
 * back to level 1 and no medals. The event entry is removed in finally so that other tests never
 * see it.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class WordStrikeSessionTests : AppShellTest
{
	private const int EventId = 9071;

	[Fact]
	public void SessionStateComesFromTheEventDataAndIsWrittenBack()
	{
		AppShellTestScene.FreshFolders();
		File.WriteAllText(Path.Combine(AppShellTestScene.Bundle("contentassetbundle"), "WordStrikeWordListScriptableObject.asset"),
			"{\"m_Script\":\"WordStrikeWordListScriptableObject\",\"words\":[\"brave\",\"raven\"],\"scores\":[120,130]}");
		var eventData = new MiniGameEventData { EncodedDataJson = new JSONObject("{\"PlayerLevel\":\"3\",\"PlayerWinStreak\":\"2\",\"PlayerLossStreak\":\"0\",\"Medals\":\"10\",\"TurnCountSinceLastAd\":\"4\",\"WordRevealUsed\":true,\"PowerupsUsed\":false,\"wordStrikeGames\":{}}") };
		EventsDataManager.EventDataMap[EventId] = eventData;
		try
		{
			var manager = new GameObject("WordStrikeManager").AddComponent<WordStrikeManager>();
			Assert.Contains("raven", manager.WORD_LIST);

			manager.InitialiseWsManager(EventId);
			Assert.Equal(3, manager.PlayerLevel);
			Assert.Equal(2, manager.PlayerWinStreak);
			Assert.Equal(10, manager.Medals);
			Assert.Equal(4, manager.TurnCountSinceLastAd);
			Assert.True(manager.WordRevealUsed);

			manager.Medals = 13;
			// A negative loss streak is written back as 0.
			manager.PlayerLossStreak = -2;
			manager.UpdateEventEncodedString();
			Assert.Equal("13", eventData.EncodedDataJson.GetField("Medals").str);
			Assert.Equal("0", eventData.EncodedDataJson.GetField("PlayerLossStreak").str);

			manager.InitialiseWsManager(EventId + 1);
			Assert.Equal(1, manager.PlayerLevel);
			Assert.Equal(0, manager.Medals);
		}
		finally
		{
			EventsDataManager.EventDataMap.Remove(EventId);
		}
	}
}
