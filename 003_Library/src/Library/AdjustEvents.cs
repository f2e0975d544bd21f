/*
 * Sends analytics events to Adjust, and for most of them also to Firebase, when a player reaches
 * retention, game-completion or watch-count milestones. Each static method reads shared state from
 * Game, UserWrapper or LocalSessionDataManager and is meant to be called right after that state
 * may have crossed a threshold. Only the retention events are remembered in PlayerPrefs, so they
 * are not sent again.
 */
using System;

namespace Library
{
	public class AdjustEvents
	{
		public static void FireRetentionEvent()
		{
			// With no sync id, no retention event is sent and nothing is stored.
			if (string.IsNullOrEmpty(UserWrapper.SyncId))
			{
				return;
			}
			long currentTimestamp = PSUtil.GetCurrentTimestamp();
			long createdTimestamp = Convert.ToInt64(Game.Created);
			// Whole days since creation, with both timestamps treated as seconds. For example,
			// 200000 seconds elapsed gives 2.31, which floors to 2 and selects the day-2 event.
			int daysSinceCreated = UnityEngine.Mathf.FloorToInt((float)(currentTimestamp - createdTimestamp) / 86400f);
			// Only days 1, 2, 3 and 7 send an event. Any other day, including 0, logs a warning.
			if (daysSinceCreated != 1)
			{
				if (daysSinceCreated != 2)
				{
					if (daysSinceCreated != 3)
					{
						if (daysSinceCreated != 7)
						{
							UnityEngine.Debug.LogWarning("Ravi ne event nahi diya");
						}
						else if (!UnityEngine.PlayerPrefs.HasKey("d7_retained_users"))
						{
							Util.fireAdjustEvent("mph7lc", "d7_retained_users", null);
							FirebaseEvents.FireFirebaseEvent("d7_retained_users", false, new object[0]);
							// Saving the key right after sending stops later calls on day 7 from
							// sending the event a second time.
							UnityEngine.PlayerPrefs.SetInt("d7_retained_users", 1);
							UnityEngine.PlayerPrefs.Save();
						}
					}
					else if (!UnityEngine.PlayerPrefs.HasKey("d3_retained_users"))
					{
						Util.fireAdjustEvent("jw9nhr", "d3_retained_users", null);
						FirebaseEvents.FireFirebaseEvent("d3_retained_users", false, new object[0]);
						UnityEngine.PlayerPrefs.SetInt("d3_retained_users", 1);
						UnityEngine.PlayerPrefs.Save();
					}
				}
				else if (!UnityEngine.PlayerPrefs.HasKey("d2_retained_users"))
				{
					Util.fireAdjustEvent("k30eh0", "d2_retained_users", null);
					FirebaseEvents.FireFirebaseEvent("d2_retained_users", false, new object[0]);
					UnityEngine.PlayerPrefs.SetInt("d2_retained_users", 1);
					UnityEngine.PlayerPrefs.Save();
				}
			}
			else if (!UnityEngine.PlayerPrefs.HasKey("d1_retained_users"))
			{
				Util.fireAdjustEvent("h7rn7j", "d1_retained_users", null);
				FirebaseEvents.FireFirebaseEvent("d1_retained_users", false, new object[0]);
				UnityEngine.PlayerPrefs.SetInt("d1_retained_users", 1);
				UnityEngine.PlayerPrefs.Save();
			}
		}

		public static void CheckAndFireGamesCompletedEvent()
		{
			// Full games and mini games are counted together. A first completion inside one day,
			// or a second inside two days, qualifies. No PlayerPrefs flag is kept, so calling
			// again at the same count sends the event again.
			if (Game.TotalCompletedGameCount + Game.TotalCompletedMiniGameCount == 1 && Util.GetDaysSinceInstall() < 1)
			{
				Util.fireAdjustEvent("up2qar", "game_complete_1_24hrs", null);
			}
			if (Game.TotalCompletedGameCount + Game.TotalCompletedMiniGameCount == 2 && Util.GetDaysSinceInstall() < 2)
			{
				Util.fireAdjustEvent("xcqjh4", "game_complete_2_48hrs", null);
			}
		}

		public static void FireAdEvent(string eventStr, string eventName)
		{
			// Sends to Adjust only, never to Firebase.
			Util.fireAdjustEvent(eventStr, eventName, null);
		}

		public static void CheckAndFireW2EEvent()
		{
			// Only exact counts send an event, so a count of 4 sends nothing. Repeated calls at
			// the same count send the event again.
			switch (LocalSessionDataManager.W2ESeenCount)
			{
			case 3:
				Util.fireAdjustEvent("vlr8c1", "w2e_3_watched", null);
				FirebaseEvents.FireFirebaseEvent("w2e_3_watched", false, new object[0]);
				return;
			case 5:
				Util.fireAdjustEvent("uufr7m", "w2e_5_watched", null);
				FirebaseEvents.FireFirebaseEvent("w2e_5_watched", false, new object[0]);
				return;
			case 10:
				Util.fireAdjustEvent("kl1ffh", "w2e_10_watched", null);
				FirebaseEvents.FireFirebaseEvent("w2e_10_watched", false, new object[0]);
				return;
			case 15:
				Util.fireAdjustEvent("8w6ysi", "w2e_15_watched", null);
				FirebaseEvents.FireFirebaseEvent("w2e_15_watched", false, new object[0]);
				return;
			case 20:
				Util.fireAdjustEvent("qczkoy", "w2e_20_watched", null);
				FirebaseEvents.FireFirebaseEvent("w2e_20_watched", false, new object[0]);
				return;
			default:
				return;
			}
		}
	}
}
