/*
 * Schedules, cancels and tracks the game's local notifications. Most scheduling paths end in
 * SendNotification or SendRepeatingNotification. These pass an id, a delay in milliseconds, texts,
 * sound/vibrate/light flags, a packed RGB colour, the app identifier and a JSON payload to a
 * static Java class through AndroidJavaClass; CancelNotification calls the same class by id.
 * One-shot sends also record an absolute due time and the payload in LocalNotifHandler's stored
 * info, and several routines read or prune that stored info to avoid clashes. Each feature uses
 * fixed negative ids so its cancel and unschedule methods reach the same notifications, while
 * PlayerPrefs flags keep once-only setups from repeating.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using UnityEngine;


/// <summary>
/// Holds only static members; the one mutable collection kept here is botStartedGames, while other
/// scheduling state lives in PlayerPrefs, LocalNotifHandler's stored info and the Java side.
/// </summary>
public class LocalNotification
{
	/// <summary>
	/// Java class loaded for every SetNotification, SetRepeatingNotification and CancelNotification
	/// call, so changing it redirects all native scheduling at once.
	/// </summary>
	private static string fullClassName = "unitynotification.UnityNotificationManager";
	public const int MAX_EVENT_NOTIFS = 6;

	/// <summary>
	/// System.Random.Next never returns a negative number, so these random ids cannot clash with
	/// the fixed negative ids used elsewhere in this class. The TimeSpan is truncated to whole
	/// seconds before scaling: 90.7 s becomes 90 000 ms. The caller must keep the returned id if it
	/// wants to cancel the notification later.
	/// </summary>
	public static int SendNotification(TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string dataString = "")
	{
		int id = new System.Random().Next();
		return SendNotification(id, (long)(delay.TotalSeconds) * 1000, title, message, bgColor, sound, vibrate, lights, bigIcon, dataString);
	}

	/// <summary>
	/// Same whole-second truncation as the overload above, but with a caller-chosen id; this is
	/// what lets the fixed negative ids used across this class be cancelled later by the same
	/// number.
	/// </summary>
	public static int SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string dataString = "")
	{
		return SendNotification(id, (long)(delay.TotalSeconds) * 1000, title, message, bgColor, sound, vibrate, lights, bigIcon, dataString);
	}

	/// <summary>
	/// Central one-shot path. Unless reschedule is true, it writes the due time and dataString to
	/// LocalNotifHandler before the native call. Callers here pass true for the mini forfeit alarm,
	/// which is rebuilt from an entry already in stored info, and for the bot nudge. The id is
	/// returned whether or not the Java call succeeded, so the return value does not prove anything
	/// was scheduled.
	/// </summary>
	public static int SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string dataString = "", bool reschedule = false)
	{
		// The stored key is in seconds, on the same scale as PSUtil.GetCurrentTimestamp, and
		// delayMs / 1000 truncates (1 500 ms counts as 1 s). ScheduleMiniForfeitAlarm and
		// ScheduleD1D2Notifs read these keys back and compare them with absolute timestamps.
		long secondsToNotify = PSUtil.GetCurrentTimestamp() + delayMs / 1000;
		if (!reschedule)
		{
			LocalNotifHandler.instance.StoreNotifInfo(secondsToNotify, dataString);
		}
		try
		{
			AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
			if (jc != null)
			{
				// The Java method takes its arguments by position. The message is sent twice, the
				// booleans become 0/1 ints, the large icon is followed by the fixed small icon
				// name, and the colour is packed as r*65536 + g*256 + b. White (255,255,255)
				// therefore becomes 16777215, and alpha is dropped.
				jc.CallStatic("SetNotification", new object[]{
				id,
				(long)delayMs,
				title,
				message,
				message,
				sound?1:0,
				vibrate?1:0,
				lights?1:0,
				bigIcon,
				"app_icon",
				bgColor.r * 65536 + bgColor.g * 256 + bgColor.b,
				Application.identifier,
                dataString
                });
			}
		}
		catch (Exception e)
		{
			// Any exception from the native call stops here and is only logged, after the
			// stored-info entry above has already been written.
			Debug.Log(e);
		}
		return id;
	}

	/// <summary>
	/// Random-id variant of the repeating send. The delay and the repeat span are each truncated to
	/// whole seconds as int and then scaled to milliseconds.
	/// </summary>
	public static int SendRepeatingNotification(TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string dataString = "")
	{
		int id = new System.Random().Next();
		return SendRepeatingNotification(id, ((int)delay.TotalSeconds * 1000), ((int)timeout.TotalSeconds) * 1000, title, message, bgColor, sound, vibrate, lights, bigIcon, "");
	}

	/// <summary>
	/// Fixed-id variant that converts both spans to milliseconds in the same way before delegating.
	/// </summary>
	public static int SendRepeatingNotification(int id, TimeSpan delay, TimeSpan timeout, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string dataString = "")
	{
		return SendRepeatingNotification(id, ((int)delay.TotalSeconds) * 1000, ((int)timeout.TotalSeconds) * 1000, title, message, bgColor, sound, vibrate, lights, bigIcon, "");
	}

	/// <summary>
	/// Repeating path: callers here pass the repeat interval as timeoutMs, which sits right after
	/// the duplicated message in the Java argument list. Unlike SendNotification, it writes nothing
	/// to LocalNotifHandler and has no try/catch, so an exception from the Java call reaches the
	/// caller.
	/// </summary>
	public static int SendRepeatingNotification(int id, long delayMs, long timeoutMs, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string dataString = "")
	{
		AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
		if (jc != null)
		{
			jc.CallStatic("SetRepeatingNotification", new object[] {
				id,
				(long)delayMs,
				title,
				message,
				message,
				(long)timeoutMs,
				sound?1:0,
				vibrate?1:0,
				lights?1:0,
				bigIcon,
				"app_icon",
				bgColor.r *65536 + bgColor.g * 256 + bgColor.b,
				Application.identifier,
                dataString
            });
		}
		return id;
	}

	/// <summary>
	/// Cancels by id on the native side only. LocalNotifHandler's stored info is untouched, which
	/// is why many unschedule methods below also call RemoveEntryFromNotifInfo with the same id.
	/// </summary>
	public static void CancelNotification(int id)
	{
		AndroidJavaClass jc = new AndroidJavaClass(fullClassName);
		if (jc != null)
		{
			jc.CallStatic("CancelNotification", new object[] { id });
		}
	}

	public static void RescheduleAllNotifsIos(){
	}

	/// <summary>
	/// Spreads a delay given in seconds randomly around its target, with both buffers given in
	/// minutes. When both buffers are zero, the delay comes back unchanged. Otherwise the window
	/// runs from delay - pre*60 to delay + post*60, with the start clamped at 0. Delay 3600 with
	/// 15/15 gives 2700..4500, with 0/30 gives 3600..5400, and delay 300 with 15/15 clamps to
	/// 0..1200.
	/// </summary>
	public static long GetScheduleTimeDelay(long delay, int preScheduleBuffer, int postScheduleBuffer) {
		if (preScheduleBuffer == 0 && postScheduleBuffer == 0) {
			return delay;
		}
		int rangeStart = (int) delay - (preScheduleBuffer * 60);
		
		if (rangeStart < 0) {
			rangeStart = 0;
		}
        int rangeEnd = (int)delay + (postScheduleBuffer * 60);
		// An empty or inverted window is reported through a debug tracking counter, and the
		// unjittered delay is returned. Example: delay -100 with pre 15 and post 0 clamps the
		// start to 0 against an end of -100.
		if (rangeStart >= rangeEnd) {
			Track.TrackCounter("debug", "notif_delay", rangeStart.ToString(), rangeEnd.ToString(), delay.ToString(), preScheduleBuffer.ToString(), postScheduleBuffer.ToString(), "", "");
			return delay;
		}
        return PSUtil.getRandomIntInRange(rangeStart, rangeEnd);
	}
	
	/// <summary>
	/// Targets 14:00 local time on today's date, or on tomorrow's once the hour is past 14. At
	/// 09:30 the delay is 16 200 s; at 16:00 it is 79 200 s. The notification then repeats daily
	/// under id 0 with an empty message.
	/// </summary>
	public static void ScheduleDailyForfeitAlarm() {
		long delayForAlarmNextDay = 0;
		DateTime futureTime = System.DateTime.Now.ToLocalTime();
		if (futureTime.Hour > 14)
			futureTime = futureTime.AddDays(1);
		DateTime selectedTime = futureTime.Date + new TimeSpan(14, 0, 0);
		TimeSpan alarmTime = selectedTime - System.DateTime.Now;
		delayForAlarmNextDay = (long)alarmTime.TotalSeconds;
		Debug.Log("Scheduling daily alarm for " + delayForAlarmNextDay);
		long repeatTimer = Constants.SECONDS_IN_DAY;
		SendRepeatingNotification(0, delayForAlarmNextDay * 1000, repeatTimer * 1000, "WordWars", "", new Color32(255, 255, 255, 255));
	}
	
	/// <summary>
	/// Finds the stored MINI_FORFEIT_REMINDER_1 entry with the smallest positive due timestamp
	/// (keys are absolute seconds). It reschedules that entry natively as id -24, the id
	/// CancelMiniForfeitAlarm targets.
	/// </summary>
	public static void ScheduleMiniForfeitAlarm() {
		long minDelayForfeit = Int64.MaxValue;
		long delay;
		JSONObject botNotifJson = null;
		foreach (KeyValuePair<string, string> val in LocalNotifHandler.instance.LocalNotifInfo) {
			JSONObject json = new JSONObject(val.Value);
			string notifType= json.GetField("notifType").str;
			if (notifType == "MINI_FORFEIT_REMINDER_1") {
				
				// A key that fails to parse leaves delay at 0, which the positive check below then
				// ignores.
				Int64.TryParse(val.Key, out delay);
				if (delay > 0 && delay < minDelayForfeit) {
					botNotifJson = json;
					minDelayForfeit = delay;
				}
			}
		}
		if (botNotifJson != null) {
			string botName= botNotifJson.GetField("message").str;
			
			// The opponent name comes from the stored payload's message field and replaces the
			// placeholder in the visible text. The delay is the due time minus now, converted to
			// milliseconds. reschedule=true keeps SendNotification from storing a second copy of
			// the entry it was read from, and the stored JSON is passed on as the payload.
			string notifTitle = "1 hour left before you lose the game against <Player name>. Play Now!".Replace("<Player name>", botName);
			SendNotification(-24, (minDelayForfeit - PSUtil.GetCurrentTimestamp()) * 1000,
				"WordWars", notifTitle, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", botNotifJson.Print(false), true);
		}
	}
	
	/// <summary>
	/// Cancels the native notification only; the stored MINI_FORFEIT_REMINDER_1 entry it came from
	/// stays in stored info.
	/// </summary>
	public static void CancelMiniForfeitAlarm() {
		CancelNotification(-24);
	}
	
	/// <summary>
	/// Bot games created while building iOS invitation notifications are appended here. Nothing in
	/// this class removes them, and the setter lets other code replace the whole list.
	/// </summary>
	static List<MultiPlayerGame> botStartedGames = new List<MultiPlayerGame>();	
	public static List<MultiPlayerGame> BotStartedGames {
		get { return botStartedGames; }
		set { botStartedGames = value; }
	}
	
	/// <summary>
	/// Runs only while the MPBOT_START PlayerPrefs key is absent; the key is set at the end, so
	/// later calls do nothing. It schedules three one-shot invitations at 1 800 s (30 min), 14 400
	/// s (4 h) and 86 400 s (24 h) under ids -1, -4 and -13. The variable named delayMs holds
	/// seconds and is scaled at each call.
	/// </summary>
	public static void ScheduleMpBotStartGame() {
		Debug.Log("Scheduling auto start bot games");
		long delayMs;
		JSONObject notifData = new JSONObject();
		notifData.AddField("notifType", "MP_BOT_GAME_START");
		if (!PlayerPrefs.HasKey("MPBOT_START")) {
			string title = string.Empty;
			// On iOS, each invitation gets its own freshly created bot game. Its opponent name
			// fills the title and payload, and the game is kept in botStartedGames. On other
			// platforms the title stays empty and the payload carries only notifType. notifData is
			// reused: SetField overwrites name and gameId before each send, and each payload is
			// printed with the current values.
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				MultiPlayerGame game = UIController.instance.CreateBotStartGame();
				notifData.SetField("name", game.GetOpponentName());
				notifData.SetField("gameId", game.GameId);
				notifData.SetField("d1", "true");
				title = game.GetOpponentName() + " invited you to play";
				botStartedGames.Add(game);
			}
			delayMs = 1800;
			SendNotification(-1, delayMs * 1000,
				"WordWars", title, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				MultiPlayerGame game = UIController.instance.CreateBotStartGame();
				notifData.SetField("name", game.GetOpponentName());
				notifData.SetField("gameId", game.GameId);
				notifData.SetField("d1", "true");
				title = game.GetOpponentName() + " invited you to play";
				botStartedGames.Add(game);
			}
			delayMs = 14400;
			SendNotification(-4, delayMs * 1000,
				"WordWars", title, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				MultiPlayerGame game = UIController.instance.CreateBotStartGame();
				notifData.SetField("name", game.GetOpponentName());
				notifData.SetField("gameId", game.GameId);
				notifData.SetField("d1", "true");
				title = game.GetOpponentName() + " invited you to play";
				botStartedGames.Add(game);
			}
			delayMs = 86400;
			SendNotification(-13, delayMs * 1000,
				"WordWars", title, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			// The flag is written only after all three sends, so an exception thrown part way
			// through (for example while creating a bot game) leaves it unset, and the next call
			// schedules again.
			PlayerPrefs.SetInt("MPBOT_START", 1);
			PlayerPrefs.Save();
			Track.TrackCounter("push", "schedule", "", "new_game", "mp_bot", "image", "", "", "");
			
		}
	}
	
	/// <summary>
	/// Android and iOS take different routes but share id -2. Both stamp
	/// LAST_12_HOUR_NOTIF_SCHEDULED with the current timestamp. The absence of that key marks a
	/// first run, which adds 24 hours of extra delay.
	/// </summary>
	public static void CheckAndScheduleMpBotRepeatingNotif() {
		if (Application.platform == RuntimePlatform.Android) {
			
			// Android schedules nothing while the player already has at least one bot game. If
			// UIController does not exist yet, the check is skipped and scheduling goes ahead.
			if (UIController.instance != null) {
				if (UIController.instance.GetMultiPlayerBotGameCount() > 0) {
					return;
				}
			}
			JSONObject notifData = new JSONObject();
			notifData.AddField("notifType", "MP_BOT_GAME_START");
			long triggerTime = PSUtil.GetCurrentTimestamp();
			long delayMs;
			int delayHours;
			if (!PlayerPrefs.HasKey("LAST_12_HOUR_NOTIF_SCHEDULED")) {
				delayHours = 36;
			} else {
				delayHours = 12;
			}
			// A first run gives 36 h = 129 600 s and later runs 12 h = 43 200 s. The repeat
			// interval is NewBotGameRepeatInterval hours (a value of 24 would give 86 400 s), and
			// both values are scaled to milliseconds in the call.
			delayMs = 3600 * delayHours;
			long repeatTimer = Runtime.NewBotGameRepeatInterval * 3600;
			SendRepeatingNotification(-2, delayMs * 1000, repeatTimer * 1000,
				"WordWars", "", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			PlayerPrefs.SetString("LAST_12_HOUR_NOTIF_SCHEDULED", triggerTime.ToString());
			PlayerPrefs.Save();
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			if (UIController.instance == null) {
				return;
			}
			// iOS needs UIController because every notification creates a bot game. With fewer
			// than three bot games, one invitation goes out at extraDelay + 12 hours. The loop
			// over i = 1, 3, 5, 7, 9 then adds five more at extraDelay + 24·i hours. On a first
			// run (extraDelay 24) that gives 36 h, then 48, 96, 144, 192 and 240 h.
			int mpbotcount = UIController.instance.GetMultiPlayerBotGameCount();
			long triggerTime = PSUtil.GetCurrentTimestamp();
			long delayMs =0;
			long extraDelay = 0;
			JSONObject notifData = new JSONObject();
			notifData.AddField("notifType", "MP_BOT_GAME_START");
			if(!PlayerPrefs.HasKey("LAST_12_HOUR_NOTIF_SCHEDULED")){
				extraDelay = 24;
			}
			if (mpbotcount < 3) {
				MultiPlayerGame game = UIController.instance.CreateBotStartGame();
				notifData.SetField("name", game.GetOpponentName());
				notifData.SetField("gameId", game.GameId);
				string title = game.GetOpponentName() + " invited you to play";
				delayMs = 3600 * (extraDelay + 12);
				SendNotification(-2, delayMs * 1000,
					"WordWars", title, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
				botStartedGames.Add(game);
			}
			int hoursToWait = 0;
			for (int i = 1; i <= 9; i += 2) {
				hoursToWait = (int)extraDelay + i * 24;
				delayMs = 3600 * hoursToWait;
				MultiPlayerGame game = UIController.instance.CreateBotStartGame();
				notifData.SetField("name", game.GetOpponentName());
				notifData.SetField("gameId", game.GameId);
				string title = game.GetOpponentName() + " invited you to play";
				SendNotification(-2, delayMs * 1000,
					"WordWars", title, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
				botStartedGames.Add(game);
			}
			PlayerPrefs.SetString("LAST_12_HOUR_NOTIF_SCHEDULED", triggerTime.ToString());
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Builds day-1 and day-2 re-engagement reminders for 14:00 on the first and second days after
	/// launch, but only records them in LocalNotifHandler's stored info; no native call is made
	/// here. A slot is dropped when its time has passed, when another non-forfeit stored
	/// notification is due within the 3 hours before it, or when an auto bot game lands within 3
	/// hours of it.
	/// </summary>
	public static void ScheduleD1D2Notifs() {
		if (LocalNotifHandler.instance == null) {
			return;
		}
		// LAUNCH_TIME must hold a whole-number timestamp in seconds. Convert.ToInt64 throws on
		// other text, and a missing key reads back as an empty string, which also throws.
		long launchTime = Convert.ToInt64(PlayerPrefs.GetString("LAUNCH_TIME"));
		long currentTime = PSUtil.GetCurrentTimestamp();
		List<KeyValuePair<string, string>> tobeRemovedEntries = new List<KeyValuePair<string, string>>();
		// More than three days after launch the reminders no longer apply. Existing D1/D2 entries
		// are collected first and removed after the loop, because removing entries while
		// enumerating the stored info would break the enumeration.
		if (currentTime - launchTime > 3 * Constants.SECONDS_IN_DAY) {
			foreach (KeyValuePair<string, string> val in LocalNotifHandler.instance.LocalNotifInfo) {
				long delay = Convert.ToInt64(val.Key);
				if (val.Value.Contains("D1_NOTIF") || val.Value.Contains("D2_NOTIF")) {
					tobeRemovedEntries.Add(val);
				}
				
			}
			foreach (KeyValuePair<string, string> val in tobeRemovedEntries) {
				LocalNotifHandler.instance.LocalNotifInfo.Remove(val);
			}
			return;
		}
		
		// D1 is 14:00 on the calendar day after launch. Its offset from DateTime.Now is added to
		// the current timestamp to get an absolute due time, and D2 is exactly one day later.
		// Example: launch on Monday at 20:00 and now Tuesday at 09:00 give D1 = now + 5 h and D2 =
		// now + 29 h.
		DateTime baseTimeForD1Notif = PSUtil.ConvertTimestampToDateTime(launchTime);
		baseTimeForD1Notif = baseTimeForD1Notif.AddDays(1);
		
		DateTime desiredTimeForD1Notif = new DateTime(baseTimeForD1Notif.Year, baseTimeForD1Notif.Month, baseTimeForD1Notif.Day, 14, 0, 0);
		TimeSpan timeToD1Notif = desiredTimeForD1Notif - DateTime.Now;
		long nextD1Timestamp = currentTime + (long)timeToD1Notif.TotalSeconds;
		long nextD2Timestamp = nextD1Timestamp + Constants.SECONDS_IN_DAY;
		
		Debug.Log("Scheduling D1,D2 notifs for " + nextD1Timestamp + " " + nextD2Timestamp);
		
		bool shouldScheduleD1Notif = true;
		bool shouldScheduleD2Notif = true;
		
		// Once D2 has passed there is nothing left to schedule; once only D1 has passed, D2 is
		// still possible.
		if (currentTime > nextD2Timestamp) {
			shouldScheduleD2Notif = false;
			shouldScheduleD1Notif = false;
		} else if (currentTime > nextD1Timestamp) {
			shouldScheduleD1Notif = false;
		}
		
		if (!shouldScheduleD1Notif && !shouldScheduleD2Notif) {
			return;
		}
		
		// Every game in ymList counts as one waiting game for both slots. The chosen name is the
		// first opponent that is not one of the two fixed bot names; if every opponent is one of
		// them, the last name seen is kept.
		int waitingGamesCountD1Notif = UIController.ymList.Count;
		int waitingGamesCountD2Notif = waitingGamesCountD1Notif;
		string botNameForD1Notif = "";
		string botNameForD2Notif = "";
		string botName = "";
		
		foreach (MultiPlayerGame game in UIController.ymList) {
			botName = game.GetOpponentName();
			if (botName != "Worden" && botName != "Smart Bot") {
				botNameForD1Notif = botName;
				botNameForD2Notif = botName;
				break;
			} else {
				botNameForD1Notif = botName;
				botNameForD2Notif = botName;
			}
		}
		
		// Existing D1/D2 entries are queued for removal so the new ones replace them. For a wanted
		// slot, a non-forfeit entry due 0 to 10 799 s before it cancels the slot: with D1 at 1 000
		// 000, an entry at 995 000 blocks it. Otherwise, an earlier BOT_MOVE_NOTIF entry adds one
		// waiting game. If no real opponent name was found, the first word of that entry's message
		// becomes the name.
		foreach (KeyValuePair<string, string> val in LocalNotifHandler.instance.LocalNotifInfo) {
			long delay = Convert.ToInt64(val.Key);
			
			if (val.Value.Contains("D1_NOTIF") ||
				val.Value.Contains("D2_NOTIF")) {
				tobeRemovedEntries.Add(val);
				continue;
			}
			
			if (shouldScheduleD1Notif) {
				if (nextD1Timestamp - delay < 10800 &&
					nextD1Timestamp - delay >= 0 &&
					!val.Value.Contains("FORFEIT_REMINDER")) {
					shouldScheduleD1Notif = false;
				} else if (nextD1Timestamp > delay &&
						   val.Value.Contains("BOT_MOVE_NOTIF")) {
					if (botNameForD1Notif == "" ||
						botNameForD1Notif == "Worden" || botNameForD1Notif == "Smart Bot") {
						JSONObject notifJson = new JSONObject(val.Value);
						string message = notifJson.GetField("message").str;
						
						botName = message.Split(' ')[0];
						botNameForD1Notif = botName;
					}
					waitingGamesCountD1Notif++;
				}
			}
			
			if (shouldScheduleD2Notif) {
				if (nextD2Timestamp - delay < 10800 &&
					nextD2Timestamp - delay >= 0 &&
					!val.Value.Contains("FORFEIT_REMINDER")) {
					shouldScheduleD2Notif = false;
				} else if (nextD2Timestamp > delay &&
						   val.Value.Contains("BOT_MOVE_NOTIF")) {
					if (botNameForD2Notif == "" ||
						botNameForD2Notif == "Worden" || botNameForD2Notif == "Smart Bot") {
						JSONObject notifJson = new JSONObject(val.Value);
						string message = notifJson.GetField("message").str;
						
						botName = message.Split(' ')[0];
						botNameForD2Notif = botName;
					}
					waitingGamesCountD2Notif++;
				}
			}
		}
		
		foreach (KeyValuePair<string, string> val in tobeRemovedEntries) {
			LocalNotifHandler.instance.LocalNotifInfo.Remove(val);
		}
		
		// AUTO_BOT_START_INFO holds a start timestamp and a repeat interval in seconds, joined by
		// '_'. botGameCountLeft is how many more auto bot games the repeat count still allows
		// after the current ones.
		if (PlayerPrefs.HasKey("AUTO_BOT_START_INFO")) {
			string autoBotGameInfo = PlayerPrefs.GetString("AUTO_BOT_START_INFO");
			long botGameCountLeft = Runtime.NewBotGameRepeatCount - UIController.instance.GetMultiPlayerBotGameCount() - 1;
			string[] splits = autoBotGameInfo.Split('_');
			long autobotstarttimestampd2 = Convert.ToInt64(splits[0]);
			long repeatIntvl = Convert.ToInt64(splits[1]);
			
			// C# % keeps the sign of the dividend, so a slot before the start gives a negative
			// remainder, which the checks below shift back into 0..interval-1.
			long rem = (nextD1Timestamp - autobotstarttimestampd2) % repeatIntvl;
			long remd2= (nextD2Timestamp - autobotstarttimestampd2) % repeatIntvl;
			
			long botGameCount = (nextD1Timestamp - autobotstarttimestampd2) / repeatIntvl;
			
			if (rem < 0)
				rem = rem + repeatIntvl;
			
			if (remd2 < 0)
				remd2 = remd2 + repeatIntvl;
			
			// 3 hour buffer
			const long rangeRemForCheck = 3600 * 3;
			// A slot is suppressed when the whole intervals since the start are within the
			// remaining count and the slot lies within 3 hours of an interval boundary on either
			// side. With start 0 and interval 86 400, a slot at 90 000 has remainder 3 600 (under
			// 10 800) and 1 elapsed interval. It is therefore suppressed when at least one game is
			// left.
			if (botGameCount <= botGameCountLeft && (rem > (repeatIntvl - rangeRemForCheck) || rem < rangeRemForCheck)) {
				Debug.Log("not showing D1 as forfeit notif about to show up");
				shouldScheduleD1Notif = false;
			}
			
			botGameCount = (nextD2Timestamp - autobotstarttimestampd2) / repeatIntvl;
			if (botGameCount <= botGameCountLeft && (remd2 > (repeatIntvl - rangeRemForCheck) || remd2 < rangeRemForCheck)) {
				Debug.Log("not showing D2 as forfeit notif about to show up");
				shouldScheduleD2Notif = false;
			}
		}
		
		// One JSON object serves both slots. Print captures its text at the moment each entry is
		// stored, so switching notifType to D2_NOTIF afterwards does not change the stored D1
		// entry.
		JSONObject notifData = new JSONObject();
		notifData.AddField("notifType", "D1_NOTIF");
		notifData.AddField("title", "WordWars");
		notifData.AddField("message", "");
		
		if (shouldScheduleD1Notif) {
			// The message replaces the name. More than one waiting game gives "X and N others are
			// waiting...make your move" with N = count - 1, so 3 games give 2 others. Exactly one
			// game gives "X is waiting...", and zero falls back to a generic invitation. The test
			// reads the shared botName, which holds the last name read in any loop above.
			if (waitingGamesCountD1Notif > 1 && botName != "") {
				botNameForD1Notif = botNameForD1Notif + " and " + (waitingGamesCountD1Notif - 1) + " others are waiting...make your move";
			} else if (waitingGamesCountD1Notif > 0 && botName != "") {
				botNameForD1Notif += " is waiting...make your move";
			} else {
				botNameForD1Notif = "Ready for more games? Come and play now!";
			}
			notifData.SetField("message", botNameForD1Notif);
			LocalNotifHandler.instance.StoreNotifInfo(nextD1Timestamp, notifData.Print(false));
		}
		
		notifData.SetField("notifType", "D2_NOTIF");
		
		if (shouldScheduleD2Notif) {
			if (waitingGamesCountD2Notif > 1 && botName != "") {
				botNameForD2Notif = botNameForD2Notif + " and " + (waitingGamesCountD2Notif - 1) + " others are waiting...make your move";
			} else if (waitingGamesCountD2Notif > 0 && botName != "") {
				botNameForD2Notif += " is waiting...make your move";
			} else {
				botNameForD2Notif = "Ready for more games? Come and play now!";
			}
			notifData.SetField("message", botNameForD2Notif);
			LocalNotifHandler.instance.StoreNotifInfo(nextD2Timestamp, notifData.Print(false));
		}
		
	}
	
	/// <summary>
	/// Targets the next 10:00 local time, today if still ahead and otherwise tomorrow. It is
	/// jittered by up to 15 minutes either way and repeats daily under id -6. At 11:00 the base
	/// delay is 82 800 s and the chosen delay lies in 81 900..83 700.
	/// </summary>
	public static void ScheduleWordOfTheDayDailyNotif()
	{
		DateTime currTime = DateTime.Now;
		DateTime desiredTime = currTime.Date.AddHours(10);
		DateTime nextNotifTime = currTime > desiredTime ? desiredTime.AddDays(1) : desiredTime;
		
		// We want to show the word of the day notif daily at 10 am
		long delay = (long)(nextNotifTime - currTime).TotalSeconds;
		delay = GetScheduleTimeDelay(delay,15,15);
		long repeatTimer = Constants.SECONDS_IN_DAY;
		JSONObject notifData = new JSONObject();
		notifData.AddField("notifType", "WORD_OF_THE_DAY_NOTIF");
		Debug.Log("Scheduling Word of the day notif for 10 am everyday");
		SendRepeatingNotification(-6, delay * 1000, repeatTimer * 1000, "WordWars", "WORD OF THE DAY", new Color32(255, 255, 255, 255), true, true, true, "app_icon", notifData.Print(false));
	}
	
	/// <summary>
	/// iOS gets one-shot notifications instead, one per dated entry in the word-of-the-day file,
	/// all under id -6. Each key is a date string and each value is a JSON string whose backslashes
	/// are stripped before parsing. Only entries with a "wd" field are used, and their word becomes
	/// the upper-cased message.
	/// </summary>
	public static void ScheduleWordOfTheDayDailyNotifForIOS()
	{
		// We want to show WOTD daily at 10 am (+ n)
		DateTime currTime = DateTime.Now;
		DateTime endTime = currTime.AddDays(15).Date;
		JSONObject notifData = new JSONObject();
		notifData.AddField("notifType", "WORD_OF_THE_DAY_NOTIF");
		string fileData = WOTDManager.GetFileData();
		if (string.IsNullOrEmpty(fileData))
		{
			return;
		}
		JSONObject wotdJson = new JSONObject(fileData);
		if (wotdJson == null)
		{ // invalid json
			return;
		}
		
		string word = "";
		foreach (string datestr in wotdJson.keys)
		{
			string dataOfTheDaystr = wotdJson.GetField(datestr).str;
			dataOfTheDaystr = dataOfTheDaystr.Replace("\\", string.Empty);
			JSONObject dataOfTheDayJson = new JSONObject(dataOfTheDaystr);
			if (dataOfTheDayJson.HasField("wd"))
			{
				word = dataOfTheDayJson.GetField("wd").str;
				DateTime dayWihoutTime;
				// A date that fails to parse becomes DateTime.MinValue and is skipped as past.
				// Dates are compared at midnight against the current instant, so today's entry
				// counts as past. Only dates from tomorrow through midnight 15 days ahead are
				// scheduled.
				DateTime.TryParse(datestr, out dayWihoutTime);
				if (DateTime.Compare(dayWihoutTime, endTime) > 0 || DateTime.Compare(dayWihoutTime, currTime) < 0)
				{ // at max only 15 days notif can be delayed
					continue;
				}
				// The target is 10:00 on that date, jittered by up to 15 minutes either way. A
				// date 3 days ahead, called at 09:00, gives 3 days + 1 h = 262 800 s before
				// jitter.
				dayWihoutTime = dayWihoutTime.AddHours(10);
				long delay = (long)(dayWihoutTime - currTime).TotalSeconds;
				delay = GetScheduleTimeDelay(delay,15,15);
				SendNotification(-6, delay * 1000, "Word of the day :", word.ToUpper(), Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			}
		}
	}

	/// <summary>
	/// Fires eight hours after the call under id -10 and carries the nudged game's id. Because
	/// reschedule=true, no stored-info entry is written for it.
	/// </summary>
	public static void ScheduleBotNudgeNotif(MultiPlayerGame nudgeGame) {
		JSONObject nudgeJson = new JSONObject();
		string msg = nudgeGame.GetOpponentName() + " nudged you! Play your turn";
		nudgeJson.AddField("botNudgeGameId", nudgeGame.GameId);
		nudgeJson.AddField("notifType", "BOT_NUDGE_NOTIF");
		SendNotification(-10, (8 * 3600) * 1000L, "WordWars", msg, new Color32(255, 255, 255, 255), true, true, true, "app_icon", nudgeJson.Print(false), true);
	}
	
	/// <summary>
	/// msgType selects one of three scripted opponent chat notifications; any other value does
	/// nothing. ts is used as a millisecond delay only for type 3, because types 1 and 2 overwrite
	/// it. On iOS, the message is appended after "Name : ", and the payload also gets the message,
	/// the opponent refId and the absolute due time in milliseconds. Elsewhere, the visible text is
	/// just the name prefix.
	/// </summary>
	public static void ScheduleChatMessageNotif(int msgType, string dataString = "", long ts = 0, MultiPlayerGame mpGame = null)
	{
		StringBuilder titleBuilder = new StringBuilder();
		titleBuilder.Append(mpGame.GetOpponentName());
		titleBuilder.Append(" : ");
		
		JSONObject notifDataJson = new JSONObject();

		switch (msgType)
		{
		    case 1:
			    
				notifDataJson.AddField("notifType", "chat");
				notifDataJson.AddField("data", dataString);
			    // Type 1 uses a fixed 240 000 ms (4 minutes) under id -8.
			    ts = 240000;
			    Debug.Log("Scheduling Hello chat message after 4 minutes");

			    if (Application.platform == RuntimePlatform.IPhonePlayer) {
				    titleBuilder.Append("Hello!");
				    notifDataJson.AddField("message", "Hello!");
				    notifDataJson.AddField("refId", mpGame.GetOpponentRefId());
				    notifDataJson.AddField("ts", (PSUtil.GetCurrentTimestampInMs() + ts).ToString());
			    }

			    SendNotification(-8, ts, "WordWars", titleBuilder.ToString(),
				    Constants.COLOR_TEXT_WHITE, true, true, true, "", notifDataJson.Print(false));
			    break;
			    
		    case 2:
                notifDataJson.AddField("notifType", "chat");
				notifDataJson.AddField("data", dataString);
			    // Type 2 uses id -9, with a delay in seconds equal to the gap until
			    // BotChatMpGameTriggerTime. If that moment has already passed, the trigger value
			    // itself is used as the delay. A trigger 100 s ahead gives 100 000 ms.
			    long delay = (Game.BotChatMpGameTriggerTime - PSUtil.GetCurrentTimestamp());
			    if (delay < 0) {
			        delay = Game.BotChatMpGameTriggerTime;
			    }
			    ts = delay * 1000;

			    Debug.Log("Scheduling PLAY FAST MESSAGE NOTIF after " + delay);
			    if (Application.platform == RuntimePlatform.IPhonePlayer) {
				    titleBuilder.Append(Library.Strings.MESSAGE_PLAY_FAST);
				    notifDataJson.AddField("message", Library.Strings.MESSAGE_PLAY_FAST);
				    notifDataJson.AddField("refId", mpGame.GetOpponentRefId());
                    notifDataJson.AddField("ts", (PSUtil.GetCurrentTimestampInMs() + ts).ToString());
			    }

			    SendNotification(-9, ts, "WordWars", titleBuilder.ToString(),
				    Constants.COLOR_TEXT_WHITE, true, true, true, "", notifDataJson.Print(false));
			    break;

		    case 3:
                notifDataJson.AddField("notifType", "chat");
				notifDataJson.AddField("data", dataString);
			    if (Application.platform == RuntimePlatform.IPhonePlayer)
			    {
				    titleBuilder.Append("Hey! I'm waiting for your move! Play soon");
				    notifDataJson.AddField("message", "Hey! I'm waiting for your move! Play soon");
				    notifDataJson.AddField("refId", mpGame.GetOpponentRefId());
				    notifDataJson.AddField("ts", (PSUtil.GetCurrentTimestampInMs() + ts).ToString());
			    }
			    // Type 3 uses the caller's ts unchanged under id -16, an id that
			    // ScheduleMpBotSingleStartGame also uses.
			    SendNotification(-16, ts, "WordWars", titleBuilder.ToString(),
				    Constants.COLOR_TEXT_WHITE, true, true, true, "", notifDataJson.Print(false));
			    break;
		}
	}
	
	/// <summary>
	/// Only the type 2 message can be withdrawn here; the other types are left scheduled.
	/// </summary>
	public static void UnScheduleBotChatNotif(int msgType) {
		if (msgType == 2) {
			Debug.LogWarning("Cancelling the schdeuled play fast notif..");
			// Cancelling the required 'play fast' notification
			CancelNotification(-9);
			LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-9);
		}
	}
	
	/// <summary>
	/// Applies only to the beginner quest (id 0) while BGQ_COMPLETE is not 1 and a launch time is
	/// recorded. The reminder targets 16:00 on the day after launch under id -11, with the seconds
	/// truncated before scaling to milliseconds, and BGQ_REMINDER is set to 1 afterwards.
	/// </summary>
	public static void ScheduleBeginnerQuestNotif() {
		if (WeeklyQuests.CurrentQuest != null && WeeklyQuests.CurrentQuest.Id == 0) {
			if (PlayerPrefs.GetInt("BGQ_COMPLETE") != 1) {
				if (PlayerPrefs.HasKey("LAUNCH_TIME") && !string.IsNullOrEmpty(PlayerPrefs.GetString("LAUNCH_TIME"))) {
					
					long launchTime = 0;
					Int64.TryParse(PlayerPrefs.GetString("LAUNCH_TIME"), out launchTime);
					
					DateTime baseTimeForBeginnerReminderNotif = PSUtil.ConvertTimestampToDateTime(launchTime);
					baseTimeForBeginnerReminderNotif = baseTimeForBeginnerReminderNotif.AddDays(1);
					
					DateTime desiredTimeNextReminderNotif = new DateTime(baseTimeForBeginnerReminderNotif.Year, baseTimeForBeginnerReminderNotif.Month, baseTimeForBeginnerReminderNotif.Day, 16, 0, 0);
					TimeSpan beginnerQuestReminderTimeSpan = desiredTimeNextReminderNotif - DateTime.Now;
					long beginnerQuestReminderNotifDelay = (long)(beginnerQuestReminderTimeSpan.TotalSeconds) * 1000;
					JSONObject json = new JSONObject();
					json.AddField("notifType", "beginnerQuestReminder");
					
					SendNotification(-11, beginnerQuestReminderNotifDelay, "WordWars",
						"Your beginners’ quest will expire soon! Come and Play now!", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
					
					PlayerPrefs.SetInt("BGQ_REMINDER", 1);
					PlayerPrefs.Save();
				}
			}
		}
	}
	/// <summary>
	/// Cancels only the native notification -11; its stored entry remains.
	/// </summary>
	public static void UnschdeuleBeginnerReminderNotif() {
		CancelNotification(-11);
	}
	
	public static void ScheduleQuestReminderNotifForAndroid(){
		
		// Notifs are generated once in a week for android , so checking whether they are already scheduled for the current week
		
		if(WeeklyQuests.CurrentQuest == null || WeeklyQuests.CurrentQuest.Id == 0){
			// Missing quests and the beginner quest (id 0) get no weekly reminders.
			return;
		}
		// A stored value of 1 means this week is already covered. Any other stored value first
		// cancels id -12 and then falls through to scheduling.
		if (PlayerPrefs.HasKey("QUEST_REMINDER_NOTIF_SCHEDULED")){
			int isq1NotifScheduled = PlayerPrefs.GetInt("QUEST_REMINDER_NOTIF_SCHEDULED");
			if (isq1NotifScheduled == 1 ) {
				return;
			}
			CancelNotification (-12);
		}
		DateTime currentTime = DateTime.Now;
		long repeatTimer = Constants.SECONDS_IN_WEEK*1000;
		// Reminders are pinned to 14:30 on the quest's start day, or the next day if the quest
		// starts later than 14:30. A quest starting at 16:00 on a Monday gives Tuesday, Thursday
		// and Sunday at 14:30 for D1, D3 and D7, each repeating weekly.
		DateTime desiredWeekDayTime = PSUtil.ConvertTimestampToDateTime(WeeklyQuests.CurrentQuest.StartTs);
		int extraDays = 0;
		if (desiredWeekDayTime.Hour > 14 || (desiredWeekDayTime.Hour == 14 && desiredWeekDayTime.Minute > 30)) {
			extraDays = 1;
		}
		desiredWeekDayTime = desiredWeekDayTime.Date;
		DateTime day1Notif = desiredWeekDayTime.AddDays(extraDays);
		day1Notif = day1Notif.AddHours(14);
		DateTime day1Dt = day1Notif.AddMinutes(30);
		
		TimeSpan day1QuestRemimderTimespan = day1Dt - currentTime;
		
		long day1QuestReminderNotifDelay = (long)(day1QuestRemimderTimespan.TotalSeconds);
		// A moment that has already passed is pushed one week ahead before the ±15 minute jitter,
		// so yesterday's 14:30 becomes 14:30 six days from today.
		if (day1QuestReminderNotifDelay < 0) {
			day1QuestReminderNotifDelay += Constants.SECONDS_IN_WEEK;
		} // (extra 7 days)
		day1QuestReminderNotifDelay = GetScheduleTimeDelay(day1QuestReminderNotifDelay,15,15);
		JSONObject json = new JSONObject();
		json.AddField("notifType", "QUEST_REMINDER_VAR1");
		json.AddField("day", "D1");
		// repeatTimer is already in milliseconds, so it is passed without scaling. D1, D3 and D7
		// use ids -20, -21 and -22.
		SendRepeatingNotification(-20, day1QuestReminderNotifDelay * 1000, repeatTimer,
			"WordWars", "", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
		
		// Day 3
		day1Notif = desiredWeekDayTime.AddDays(2 + extraDays);
		day1Notif = day1Notif.AddHours(14);
		day1Dt = day1Notif.AddMinutes(30);
		
		day1QuestRemimderTimespan = day1Dt - currentTime;
		
		day1QuestReminderNotifDelay = (long)(day1QuestRemimderTimespan.TotalSeconds);
		if (day1QuestReminderNotifDelay < 0) {
			day1QuestReminderNotifDelay += Constants.SECONDS_IN_WEEK;
		} // (extra 7 days)
		day1QuestReminderNotifDelay = GetScheduleTimeDelay(day1QuestReminderNotifDelay,15,15);
		json = new JSONObject();
		json.AddField("notifType", "QUEST_REMINDER_VAR1");
		json.AddField("day", "D3");
		SendRepeatingNotification(-21, day1QuestReminderNotifDelay * 1000, repeatTimer,
			"WordWars", "", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
		
		// Day 7
		day1Notif = desiredWeekDayTime.AddDays(6 + extraDays);
		day1Notif = day1Notif.AddHours(14);
		day1Dt = day1Notif.AddMinutes(30);
		
		day1QuestRemimderTimespan = day1Dt - currentTime;
		
		day1QuestReminderNotifDelay = (long)(day1QuestRemimderTimespan.TotalSeconds);
		if (day1QuestReminderNotifDelay < 0) {
			day1QuestReminderNotifDelay += Constants.SECONDS_IN_WEEK;
		} // (extra 7 days)
		day1QuestReminderNotifDelay = GetScheduleTimeDelay(day1QuestReminderNotifDelay,15,15);
		json = new JSONObject();
		json.AddField("notifType", "QUEST_REMINDER_VAR1");
		json.AddField("day", "D7");
		SendRepeatingNotification(-22, day1QuestReminderNotifDelay * 1000, repeatTimer,
			"WordWars", "", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
		// The flag is written both to PlayerPrefs and through Util's shared-preference helper.
		// LAST_COMPLETED_QUEST_END_TIME is the quest end when completed, and one week earlier
		// otherwise.
		PlayerPrefs.SetInt("QUEST_REMINDER_NOTIF_SCHEDULED",1);
		PlayerPrefs.Save();
		Util.SaveToSharedPrefInt("QUEST_REMINDER_NOTIF_SCHEDULED",1);
		long lastLocalNotifEndTime = WeeklyQuests.CurrentQuest.EndTs;
		if (!WeeklyQuests.CurrentQuest.QuestCompleted) {
			lastLocalNotifEndTime = WeeklyQuests.CurrentQuest.EndTs - Constants.SECONDS_IN_WEEK;
		}
		Util.SaveToSharedPrefLong("LAST_COMPLETED_QUEST_END_TIME",lastLocalNotifEndTime);
	}
	
	/// <summary>
	/// iOS clears ids -12 and -20, both natively and from stored info. It then schedules one-shot
	/// reminders for this week (i = 0) and next week (i = 1, seven days later), skipping this week
	/// once the quest is completed. D1, D3 and D7 follow the same 14:30 rule as on Android, are
	/// sent only if their jittered delay is positive, and all share id -20.
	/// </summary>
	public static void ScheduleQuestReminderNotifForIOS(){
		CancelNotification(-12);
		CancelNotification (-20);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-12);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-20);
		if (WeeklyQuests.CurrentQuest == null || WeeklyQuests.CurrentQuest.Id == 0) {
			return;
		}
		DateTime currentTime = DateTime.Now;
		DateTime desiredWeekDayTime = PSUtil.ConvertTimestampToDateTime(WeeklyQuests.CurrentQuest.StartTs);
		int extraDays = 0;
		if (desiredWeekDayTime.Hour > 14 || (desiredWeekDayTime.Hour == 14 && desiredWeekDayTime.Minute > 30)) {
			extraDays = 1;
		}
		desiredWeekDayTime = desiredWeekDayTime.Date;
		
		for (int i = 0; i < 2; i++) {
			
			if (i == 0 && WeeklyQuests.CurrentQuest.QuestCompleted) {
				continue;
			}
			JSONObject json = new JSONObject();
			json.AddField("notifType", "QUEST_REMINDER_VAR1");
			// Day 1
			DateTime day1Notif = desiredWeekDayTime.AddDays(extraDays + (i * 7));
			day1Notif = day1Notif.AddHours(14);
			DateTime day1Dt = day1Notif.AddMinutes(30);
			
			TimeSpan day1QuestRemimderTimespan = day1Dt - currentTime;
			
			long day1QuestReminderNotifDelay = (long)(day1QuestRemimderTimespan.TotalSeconds);
			day1QuestReminderNotifDelay = GetScheduleTimeDelay(day1QuestReminderNotifDelay,15,15);
			
			if (day1QuestReminderNotifDelay > 0) {
				// Title and subtitle arrays are read at the same random index, so they must keep
				// matching lengths and order. "x%" in the subtitle becomes getRandomIntInRange(40,
				// 70) followed by " percent". The shared json object only has its day field
				// overwritten between sends.
				int index = PSUtil.getRandomIntInRange(0, Library.Strings.QUEST_NOTIF_D1_TITLES.Length);
				string title = Library.Strings.QUEST_NOTIF_D1_TITLES[index];
				string message = Library.Strings.QUEST_NOTIF_D1_SUBTITLES [index];
				message = message.Replace("x%", PSUtil.getRandomIntInRange(40, 70).ToString() + " percent");
				json.SetField("day", "D1");
				SendNotification(-20, day1QuestReminderNotifDelay * 1000,
					title, message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
			}
			
			// Day 3
			day1Notif = desiredWeekDayTime.AddDays(2 + extraDays + (i * 7));
			day1Notif = day1Notif.AddHours(14);
			day1Dt = day1Notif.AddMinutes(30);
			
			day1QuestRemimderTimespan = day1Dt - currentTime;
			
			day1QuestReminderNotifDelay = (long)(day1QuestRemimderTimespan.TotalSeconds);
			day1QuestReminderNotifDelay = GetScheduleTimeDelay(day1QuestReminderNotifDelay,15,15);
			
			if (day1QuestReminderNotifDelay > 0) {
				int index = PSUtil.getRandomIntInRange(0, Library.Strings.QUEST_NOTIF_D3_TITLES.Length);
				string title = Library.Strings.QUEST_NOTIF_D3_TITLES[index];
				string message = Library.Strings.QUEST_NOTIF_D3_SUBTITLES [index];
				message = message.Replace("x%", PSUtil.getRandomIntInRange(40, 70).ToString() + " percent");
				json.SetField("day", "D3");
				SendNotification(-20, day1QuestReminderNotifDelay * 1000,
					title, message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
			}
			
			// Day 7
			day1Notif = desiredWeekDayTime.AddDays(6 + extraDays + (i * 7));
			day1Notif = day1Notif.AddHours(14);
			day1Dt = day1Notif.AddMinutes(30);
			
			day1QuestRemimderTimespan = day1Dt - currentTime;
			
			day1QuestReminderNotifDelay = (long)(day1QuestRemimderTimespan.TotalSeconds);
			day1QuestReminderNotifDelay = GetScheduleTimeDelay(day1QuestReminderNotifDelay,15,15);
			
			if (day1QuestReminderNotifDelay > 0) {
				int index = PSUtil.getRandomIntInRange(0, Library.Strings.QUEST_NOTIF_D7_TITLES.Length);
				string title = Library.Strings.QUEST_NOTIF_D7_TITLES[index];
				string message = Library.Strings.QUEST_NOTIF_D7_SUBTITLES [index];
				message = message.Replace("x%", PSUtil.getRandomIntInRange(40, 70).ToString() + " percent");
				json.SetField("day", "D7");
				SendNotification(-20, day1QuestReminderNotifDelay * 1000,
					title, message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
			}
		}
	}
	
	/// <summary>
	/// A missing or unparseable LAST_12_HOUR_NOTIF_SCHEDULED becomes 0 before the check. When
	/// PSUtil.passesBasicSyncChecks accepts the stored time with a half-day window, the repeating
	/// bot invitation -2 is cancelled.
	/// </summary>
	public static void CheckAndUnscheduleRepeatingBotNotif() {
		string timeStamp = PlayerPrefs.GetString("LAST_12_HOUR_NOTIF_SCHEDULED");
		long lastScheduledTime;
		Int64.TryParse(timeStamp, out lastScheduledTime);
		if (PSUtil.passesBasicSyncChecks(lastScheduledTime, Constants.SECONDS_IN_DAY / 2)) {
			CancelNotification(-2);
		}
	}
	
	/// <summary>
	/// Sends a one-minute comeback notification under id -15 in one of three forms. The three cases
	/// are: no games in either list; none in ymList but some in tmList; or games in ymList with
	/// fewer than 5 total turns. In any other state nothing is sent. The due timestamp is recorded
	/// afterwards, without a PlayerPrefs.Save call here.
	/// </summary>
	public static void ScheduleD0QuickDropOffNotif() {
		JSONObject notifData = new JSONObject();
		bool showNotif = false;
		if (UIController.ymList.Count == 0 && UIController.tmList.Count == 0) {
			notifData.AddField("notifType", "D0_NOTIF_GAME_START_1");
			SendNotification(-15, 60 * 1000,
				"1000s of players are online!", "Come back and start playing with them.", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			showNotif = true;
		} else if (UIController.ymList.Count == 0 && UIController.tmList.Count > 0) {
			notifData.AddField("notifType", "D0_NOTIF_GAME_START_2");
			SendNotification(-15, 60 * 1000,
				"1000s of players are online!", "More opponents await your challenge.", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			showNotif = true;
		} else if (UIController.ymList.Count > 0 && Game.TotalTurnCount < 5) {
			notifData.AddField("notifType", "D0_NOTIF_WORD_REVEAL");
			SendNotification(-15, 60 * 1000,
				"A word has been revealed!", "Come back and find out before it goes away.", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			showNotif = true;
		}
		if (showNotif) {
			PlayerPrefs.SetString("D0_QUICK_DROP_OFF_NOTIF_TIME", (PSUtil.GetCurrentTimestamp() + 60).ToString());
		}
	}
	
	/// <summary>
	/// delayMs is already in milliseconds. On iOS, the payload carries the bot's refid and the text
	/// uses its first name; elsewhere the text is empty. Uses id -16, which the type 3 chat message
	/// also uses.
	/// </summary>
	public static void ScheduleMpBotSingleStartGame(long delayMs){
		JSONObject json = new JSONObject();
		string message = string.Empty;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			json.AddField("notifType", "MP_BOT_GAME_START_IOS");
			Dictionary<string, string> botInfo = UIController.instance.GetBotInfoForBotGameStart();
			json.SetField("refid",botInfo["refid"]);
			message = Util.getFirstName(botInfo["name"]) + " invited you to play";
		} else {
			json.AddField("notifType", "MP_BOT_GAME_START");
		}
		SendNotification(-16, delayMs,
			"WordWars", message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
	}
	
	/// <summary>
	/// Due at BroadcastGameCoolDownTime minus now, converted from seconds to milliseconds, under id
	/// -18.
	/// </summary>
	public static void ScheduleBroadcastCooldownNotif(){
		Logger.Log(Logger.TAG_BROADCAST,"Cooldown notif scheduled for broadcast");
		CancelNotification(-18); // in case somehow already scheduled , to prevent duplicate notifs
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-18);
		JSONObject json = new JSONObject();
		json.AddField("notifType", "BROADCAST_COOLDOWN");
		long cdDelay = BroadcastDataManager.BroadcastGameCoolDownTime - PSUtil.GetCurrentTimestamp();
		long delayMs = cdDelay*1000;
		SendNotification(-18, delayMs,
			"Open Challenge available now!", "Come back and start a new one to find more matches!",
			Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
	}

	/// <summary>
	/// Starts delayHours after the call (default 48 h) and repeats every three days under id -19.
	/// iOS gets three one-shots, each with a different random bot, at 48, 120 and 192 h for the
	/// default. Android gets one repeating notification and saves its first due time, in
	/// milliseconds, through Util's shared-preference helper.
	/// </summary>
	public static void ScheduleBotMsgCenterRequestRepeatingNotif(int delayHours = 48) {
        CancelNotification(-19); // in case somehow already scheduled , to prevent duplicate notifs
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-19);
            // Ios
            int notificationCount = 3;
            long fromHr = delayHours * 3600;
            long intervalHrInSec = Constants.SECONDS_IN_DAY * 3;
            for (int i = 0; i < notificationCount; i++) {
                Dictionary<string, string> botInfo = UIController.instance.GetRandomBotInfo();
                string botName = botInfo["name"];
                string botPic = botInfo["pic"];
                string notifLargeIconString;
                // A bot picture string shorter than 12 characters falls back to the app icon.
                // Otherwise its first 12 characters are dropped and the rest is passed as the
                // large icon.
                if (botPic.Length < 12) {
                    notifLargeIconString = "app_icon";
                } else {
                    notifLargeIconString = botPic.Substring(12);
                }

                JSONObject json = new JSONObject();
                json.AddField("notifType", "BOT_MSG_CENTER_REQUEST_IOS");
                json.AddField("botRefid", botInfo["refid"]);
                SendNotification(-19, (i * intervalHrInSec + fromHr) * 1000,
                    "WordWars", Util.getFirstName(botName) + " needs your help. Check now!",
                    new Color32(255, 255, 255, 255), true, true, true, notifLargeIconString, json.Print(false));
            }
        } else {
            JSONObject json = new JSONObject();
            json.AddField("notifType", "BOT_MSG_CENTER_REQUEST");
            long fromHr = delayHours * 3600;
            long notifTime = PSUtil.GetCurrentTimestamp() + fromHr;
            long intervalHrInSec = Constants.SECONDS_IN_DAY * 3;
            SendRepeatingNotification(-19, fromHr * 1000, intervalHrInSec * 1000,
                "WordWars", "", Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json.Print(false));
            Util.SaveToSharedPrefLong("BOT_REQUEST_NOTIF_SCHEDULE_TIME", notifTime * 1000);
        }
        PlayerPrefs.SetInt("BOT_REQUEST_NOTIF_SCHEDULED", 1);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Rebuilds leaderboard reminders from scratch. It cancels ids -25 to -32 and drops stored
	/// LEADERBOARD_REMINDER entries, then stops if leaderboards are locked or none are loaded.
	/// </summary>
	public static void ScheduleLeaderboardNotifs() {

        CancelNotification(-25);
	    CancelNotification(-26);
	    CancelNotification(-27);
	    CancelNotification(-28);
	    
	    CancelNotification(-29);
	    CancelNotification(-30);
	    CancelNotification(-31);
	    CancelNotification(-32);
	    

		LocalNotifHandler.instance.RemoveEntriesFromNotifInfo(new HashSet<string>{"LEADERBOARD_REMINDER"});
		
		if (!LeaderboardDataManager.IsLeaderboardUnlocked() ||  LeaderboardDataManager.LeaderboardsMap.Count == 0) {
			return;
		}

		JSONObject notifJson = new JSONObject();
		notifJson.AddField("notifType", "LEADERBOARD_REMINDER");
		var leaderBoardsMap = LeaderboardDataManager.LeaderboardsMap;
		var currentTs = PSUtil.GetCurrentTimestamp();
		long startTs, endTs, halfTimActiveTs, finalMinRemainingTimeTs;
		string title;
		string subtitle;

		// Each of the four moments has two id slots. The first leaderboard, in map enumeration
		// order, to need a moment uses -25..-28 (flags 0-3); the second uses -29..-32 (flags 4-7).
		// Any further leaderboard gets nothing for that moment.
		bool[] leaderboardsNotifScheduled = new bool[8];
		foreach (KeyValuePair<int, Leaderboard> leaderboardKvp in leaderBoardsMap)
		{
			startTs = leaderboardKvp.Value.StartTs;
			endTs = leaderboardKvp.Value.LbActiveEndTs;

			// Each leaderboard has four moments: its start (0 before, 30 min after), start + one
			// day and active end minus half a day (both ±15 min), and active end (0/30). Only
			// future moments are sent. A leaderboard starting in 2 h and ending 3 days later gives
			// 2, 26, 62 and 74 h before jitter.
			halfTimActiveTs = startTs + Constants.SECONDS_IN_DAY;
			finalMinRemainingTimeTs = endTs - Constants.SECONDS_IN_DAY / 2;

			// D1 and D1(3) => Start of leaderboard
			if(startTs > currentTs) {
				// notifJson is shared by every moment and leaderboard; only its type field
				// changes, and each send prints its current state.
				notifJson.SetField("type","d1");

				long delay = startTs - currentTs;
				delay = GetScheduleTimeDelay(delay, 0,30);
				title = "A brand new leaderboard is live !";
				subtitle = "Start playing now to emerge on top !";
				if (!leaderboardsNotifScheduled[0]) {
					SendNotification (-25, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [0] = true;
				} else if (!leaderboardsNotifScheduled [4]) {
					SendNotification (-29, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [4] = true;
				}
			}
			
			// D2 and D2(3) => One day after start of leaderboard
			if (halfTimActiveTs > currentTs) {
				notifJson.SetField("type","d2");

				long delay = halfTimActiveTs - currentTs;
				delay = GetScheduleTimeDelay(delay, 15,15);
				title = "The battle is getting fierce !";
				subtitle = "Keep scoring to outplay your opponents on the leaderboard !";
				if (!leaderboardsNotifScheduled[1]) {
					SendNotification (-26, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [1] = true;
				} else if (!leaderboardsNotifScheduled [5]) {
					SendNotification (-30, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [5] = true;
				}
			}
			
			// D3 and D3(3) => 12 hours before end of Leaderboard
			if (finalMinRemainingTimeTs > currentTs) {
				notifJson.SetField("type","d3");

				long delay = finalMinRemainingTimeTs - currentTs;
				delay = GetScheduleTimeDelay(delay, 15,15);
				title = "Hurry! It’s not won yet !";
				subtitle = "Continue playing to make the cut before the leaderboard ends !";
				if (!leaderboardsNotifScheduled[2]) {
					SendNotification (-27, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [2] = true;
				} else if (!leaderboardsNotifScheduled [6]) {
					SendNotification (-31, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [6] = true;
				}
			}
			
			// D4 and D4(3) => leaderboard end ts
			if (endTs > currentTs) {
				notifJson.SetField("type", "d4");
				long delay = endTs - currentTs;
				delay = GetScheduleTimeDelay (delay, 0, 30);
				title = "Well fought for the title!";
				subtitle = "Leaderboard is over. Tap to see the final standings !";
				if (!leaderboardsNotifScheduled [3]) {
					SendNotification (-28, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [3] = true;
				} else if (!leaderboardsNotifScheduled [7]) {
					SendNotification (-32, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
					leaderboardsNotifScheduled [7] = true;
				}
			}
		}
	}

	/// <summary>
	/// Picks the day whose berserk start (midnight plus LeaderboardBerserkModeStartTimeSeconds) the
	/// notification should announce, working in server time. sb records which branches ran as
	/// digits, for the debug counter sent when the result is not in the future.
	/// </summary>
	public static void ScheduleBerserkModeNotif() {

	    CancelNotification(-42);
		
		if (!LeaderboardDataManager.IsLeaderboardUnlocked() ||  LeaderboardDataManager.LeaderboardsMap.Count == 0) {
			return;
		}

		JSONObject notifJson = new JSONObject();
		notifJson.AddField("notifType", "BERSERK_REMINDER");
		long currentTs = Game.ServerTime; 
		long berSerkModeStartSeconds = Runtime.LeaderboardBerserkModeStartTimeSeconds;
		long delay;
		string title;
		string subtitle;
		
		// Find next Day where the leaderboard will be Active
		bool isTodayValid = true;
		System.DateTime currentTsDt = PSUtil.ConvertTimestampToDateTime(currentTs);
		System.DateTime toorowDt = PSUtil.ConvertTimestampToDateTime(currentTs).Date;
		System.DateTime todayBerserkModeStart = toorowDt;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		// While a leaderboard is active, today is the target if today's berserk start is still
		// ahead. Otherwise, tomorrow is chosen only if tomorrow's start falls before the current
		// leaderboard's active end. If neither holds, isTodayValid stays true and the next
		// leaderboard decides.
		if (LeaderboardDataManager.IsLeaderBoardActive()) {
			// If current leaderboard is going on then
			// Berserk has to wait either today or tommorow
			// Main Condition : Whether the BerserkMode has already started or Started tommorow and is ends in this leaderboard
			sb.Append (1);
			if (currentTsDt < (toorowDt.AddSeconds(berSerkModeStartSeconds))) {
				isTodayValid = false;
				sb.Append(2);
			} else {
				System.DateTime berserkModeStartInstanceTomorrowDt = toorowDt.AddDays(1).AddSeconds (Runtime.LeaderboardBerserkModeStartTimeSeconds);
				System.DateTime currentLeaderboardActiveEndDt = PSUtil.ConvertTimestampToDateTime (LeaderboardDataManager.CurrentLeaderboard.LbActiveEndTs);
				sb.Append(3);
				if (berserkModeStartInstanceTomorrowDt < currentLeaderboardActiveEndDt) {
					// Notification has to be done for tommorow, becuase Berserk mode be active tommorow
					isTodayValid = false;
					toorowDt = toorowDt.AddDays(1);
					sb.Append(4);
				}
			}
		}
		
		// With no target chosen yet, the day becomes the next leaderboard's start date. It moves
		// one day later when that leaderboard starts after that day's berserk time: with an offset
		// of 20 h and a start at 21:00, the target is the following day.
		if (isTodayValid) {
			// CaseIf the current leaderboard isn't active => leaderboard will start tommorow or day after
			// CaseIf the Berserk mode of upcoming leaderboard is starting today
			// One of the Above case will choose today
			sb.Append (5);
			long nextLeaderboardStartTime = LeaderboardDataManager.GetNextLeaderboardStartTime();
			System.DateTime nextLeaderboardStartDt = PSUtil.ConvertTimestampToDateTime(nextLeaderboardStartTime);
			toorowDt = nextLeaderboardStartDt.Date;
			if (nextLeaderboardStartDt > (toorowDt.AddSeconds(berSerkModeStartSeconds))) {
				// So repick the day of Next leaderboardStartDt
				toorowDt = toorowDt.AddDays(1);
				sb.Append (6);
			}
		}

		TimeSpan berserkTimeSpan = (toorowDt.AddSeconds(berSerkModeStartSeconds) - currentTsDt);
		
		delay = (long)berserkTimeSpan.TotalSeconds;
		// A target not after now is not scheduled; the day, current time, offset, branch digits
		// and server timestamp are tracked instead. Otherwise the delay gets up to 5 minutes of
		// late jitter and is sent as id -42.
		if (delay <= 0) {
			Track.TrackCounter ("debug", "berserk_notif", toorowDt.ToString(), currentTsDt.ToString(), berSerkModeStartSeconds.ToString(), sb.ToString(), currentTs.ToString(), "", "");
			return;
		}
		delay = GetScheduleTimeDelay(delay, 0,5);
		title = "Berserk mode starts soon!";
		subtitle = "Free booster active for the next 30 min, Get 50% bonus leaderboard score!";
		SendNotification (-42, delay * 1000, title, subtitle,
						Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifJson.Print(false));
		Debug.LogError ("Berserk notification scheduled after " + delay + " ms.");
	}

	public static bool CheckForDailyQuestsReminderNotif(){

		// Returns false from 18:00 local time onward or once all daily quests are complete, and
		// true otherwise.
		if(DateTime.Now.Hour >= 18 || DailyQuestsManager.AreDailyQuestsComplete())
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Replaces id -33 with a reminder at 18:00 today, keeping the current second. At 10:20:30 the
	/// target is 18:00:30, a delay of 27 600 s before ±15 minutes of jitter. From 18:00 onward the
	/// same arithmetic lands at or before now, the case CheckForDailyQuestsReminderNotif reports as
	/// false.
	/// </summary>
	public static void ScheduleDailyQuestsReminderNotif(){
		UnScheduleDailyQuestsReminderNotif();
		
		long delayForNotif = 0;
		DateTime currTime = System.DateTime.Now;
		int timeLeftForNextNotifHr = 17 - currTime.Hour;
		DateTime desiredTime = currTime.AddHours(timeLeftForNextNotifHr);
		desiredTime = desiredTime.AddMinutes(60 - currTime.Minute);
		
		delayForNotif = (long)(desiredTime - currTime).TotalSeconds;
		delayForNotif = GetScheduleTimeDelay(delayForNotif,15,15);
		
		int randomIndex = 0;
		randomIndex = PSUtil.getRandomIntInRange(0, Library.Strings.DAILY_QUEST_REMINDER_NOTIF.Length);
		string message = Library.Strings.DAILY_QUEST_REMINDER_NOTIF[randomIndex];
		JSONObject notifData = new JSONObject();
		notifData.AddField("notifType", "dailyQuestReminder");
		SendNotification(-33, delayForNotif * 1000,
			"WordWars", message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
	}
	
	/// <summary>
	/// Replaces id -34 with a reminder three days ahead at 08:00, keeping the current second. At
	/// 14:45, the hour shift removes 6 h and the minute shift 45 min, giving 08:00 three days
	/// later. At 05:10, it adds 3 h and removes 10 min.
	/// </summary>
	public static void ScheduleDailyQuestsLapserNotif(){
		UnScheduleDailyQuestsLapserNotif();
		long notifDelayMs = 0;
		DateTime currTime = System.DateTime.Now;
		DateTime desiredTime = currTime;
		desiredTime = desiredTime.AddDays(3); // after 3 day
		
		if (currTime.Hour >= 8) {
			desiredTime = desiredTime.Subtract (TimeSpan.FromHours (currTime.Hour-8));
		} else {
			desiredTime = desiredTime.AddHours (8 - currTime.Hour);
		}
		desiredTime = desiredTime.Subtract (TimeSpan.FromMinutes (currTime.Minute));
		
		notifDelayMs = (long)(desiredTime - currTime).TotalSeconds * 1000;
		
		int randomIndex = 0;
		randomIndex = PSUtil.getRandomIntInRange(0, Library.Strings.DAILY_QUEST_REMINDER_NOTIF.Length);
		string message = Library.Strings.DAILY_QUEST_LAPSER_NOTIF[randomIndex];
		JSONObject notifData = new JSONObject();
		notifData.AddField("notifType", "dailyQuestLapser");
		SendNotification(-34, notifDelayMs, 
			"WordWars", message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
	}
	
	/// <summary>
	/// Each unschedule helper in this group clears both the native notification and the stored
	/// entry for its one fixed id.
	/// </summary>
	public static void UnScheduleDailyQuestsLapserNotif(){
		CancelNotification(-34);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-34);
	}
	
	public static void UnScheduleDailyQuestsReminderNotif(){
		CancelNotification(-33);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-33);
	}

	public static void UnScheduleSoloChallengeActiveGameNotif(){
		CancelNotification(-35);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-35);
	}
	
    /// <summary>
    /// Applies only while the solo series is enabled and a game is active, after clearing id -35
    /// first. The 30-minute (1 800 s) turn reminder is sent only if it would fire before the
    /// feature's end time.
    /// </summary>
    public static void ScheduleSoloChallengeActiveGameNotif() {
        UnScheduleSoloChallengeActiveGameNotif();

        if (SoloPlayManager.IsSoloPlaySeriesEnabled && SoloPlayManager.IsSoloSeriesGameActive) {
            JSONObject notifData = new JSONObject();
            notifData.AddField("notifType", "SOLO_CHALLENGE_ACTIVE_GAME");
            string botName = SoloPlayManager.BotInfo["name"];
            long currentTs = PSUtil.GetCurrentTimestamp();

            if (currentTs + 1800 < PSUtil.ConvertToTimestamp(SoloPlayManager.FeatureEndDateTime)) {
                SendNotification(-35,
                    1800 * 1000L,
                    "WordWars",
                    "It’s your turn against %name%".Replace("%name%", botName),
                    new Color32(255, 255, 255, 255),
                    true,
                    true,
                    true,
                    "app_icon",
                    notifData.Print(false));
            }
        }
    }
	
	public static void UnScheduleSoloChallengeActiveGame3HrNotif(){
		CancelNotification(-36);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-36);
	}
	
    /// <summary>
    /// Same pattern as the 30-minute reminder, with a 3-hour (10 800 s) warning under id -36 that
    /// must also fall before the feature end.
    /// </summary>
    public static void ScheduleSoloChallengeActiveGame3HrNotif() {
        UnScheduleSoloChallengeActiveGame3HrNotif();

        if (SoloPlayManager.IsSoloPlaySeriesEnabled && SoloPlayManager.IsSoloSeriesGameActive) {
            JSONObject notifData = new JSONObject();
            notifData.AddField("notifType", "SOLO_CHALLENGE_ACTIVE_GAME_3_HR");
            string botName = SoloPlayManager.BotInfo["name"];
            long currentTs = PSUtil.GetCurrentTimestamp();
            if (currentTs + 10800 < PSUtil.ConvertToTimestamp(SoloPlayManager.FeatureEndDateTime)) {
                SendNotification(-36,
                    10800 * 1000L,
                    "WordWars",
                    "If you don’t make a move now, %name% will win".Replace("%name%", botName),
                    new Color32(255, 255, 255, 255),
                    true,
                    true,
                    true,
                    "app_icon",
                    notifData.Print(false));
            }
        }
    }

    /// <summary>
    /// A daily 19:00 reminder under id -37: today if 19:00 is still ahead and the series is not
    /// completed, otherwise tomorrow. Android gets one repeating notification. Other platforms get
    /// seven one-shots a day apart; called at 16:00, that is 3, 27, 51, 75, 99, 123 and 147 h.
    /// </summary>
    public static void ScheduleSoloChallengeNotif() {
        CancelNotification(-37);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-37);

        if (SoloPlayManager.IsSoloPlaySeriesEnabled) {
            DateTime currTime = DateTime.Now;
            DateTime desiredTime = currTime.Date.AddHours(19);
            DateTime nextNotifTime = currTime <= desiredTime && !SoloPlayManager.IsSoloPlaySeriesCompleted ? desiredTime : desiredTime.AddDays(1);
        
            // We want to show the Showdown Challenge notif daily at 7 pm
            long delay = (long)(nextNotifTime - currTime).TotalSeconds;
            long repeatTimer = Constants.SECONDS_IN_DAY;
            JSONObject notifData = new JSONObject();
            notifData.AddField("notifType", "SOLO_CHALLENGE_NOTIF");
            Debug.Log("Scheduling Showdown Challenge notif for 7 pm everyday");
            
            if (PSUtil.GetPlatform() == AppPlatform.ANDROID) {
                SendRepeatingNotification(-37,
                    delay * 1000,
                    repeatTimer * 1000, 
                    "WordWars",
                    "Claim those exciting rewards by completing today’s Showdown Challenge!", 
                    new Color32(255, 255, 255, 255), 
                    true, 
                    true, 
                    true, 
                    "app_icon", 
                    notifData.Print(false));
            }
            else {
                for (int i = 0; i < 7; i++) {
                    long modifiedDelay = delay + (i * repeatTimer);
                    SendNotification(-37, 
                        modifiedDelay * 1000,
                        "WordWars",
                        "Claim those exciting rewards by completing today’s Showdown Challenge!", 
                        Constants.COLOR_TEXT_WHITE, 
                        true, 
                        true, 
                        true, 
                        "app_icon", 
                        notifData.Print(false));
                }
            }
        }
    }

    /// <summary>
    /// Needs a current smart bot game that is not over and whose last move was not made by this
    /// user; old reminders -39..-41 are cleared first. Three reminders follow, timed from
    /// LastPlayed: after DaysToForfeit/2 days (integer division), after DaysToForfeit - 1 days, and
    /// after 3 days. With DaysToForfeit 5 that is 2, 4 and 3 days.
    /// </summary>
    public static void ScheduleSmartBotReminderNotif() {
        MultiPlayerGame game = UIController.instance.GetCurrentSmartBotGame();
        if (game == null) {
            return;
        }
        if (game.GameOver || game.LastPlayedBy == UserWrapper.SyncId) { // Game is over or It's user's move
            return;
        }

        // First delete old notifs which have been scheduled
        UnscheduleSmartBotReminderNotif();

        // Calculation for first notif
        long notif1Ts = game.LastPlayed + ((Runtime.DaysToForfeit / 2)* Constants.SECONDS_IN_DAY);
        long notif2Ts = game.LastPlayed + ((Runtime.DaysToForfeit - 1)* Constants.SECONDS_IN_DAY);
        long notif3Ts = game.LastPlayed + (3 * Constants.SECONDS_IN_DAY);
        long currentTs = PSUtil.GetCurrentTimestamp();

        // Notif json
        JSONObject notifData = new JSONObject();
        notifData.AddField("notifType", "SOLO_BOT_REMINDER_NOTIF");

        SendNotification(-39,
            (notif1Ts - currentTs) * 1000,
            "WordWars",
            Library.Strings.SOLO_BOT_REMINDER,
            Constants.COLOR_TEXT_WHITE,
            true,
            true,
            true,
            "app_icon",
            notifData.Print(false));
        SendNotification(-40,
            (notif2Ts - currentTs) * 1000,
            "WordWars",
            Library.Strings.SOLO_BOT_REMINDER,
            Constants.COLOR_TEXT_WHITE,
            true,
            true,
            true,
            "app_icon",
            notifData.Print(false));
        SendNotification(-41,
            (notif3Ts - currentTs) * 1000,
            "WordWars",
            Library.Strings.SOLO_BOT_REMINDER,
            Constants.COLOR_TEXT_WHITE,
            true,
            true,
            true,
            "app_icon",
            notifData.Print(false));
    }

    public static void UnscheduleSmartBotReminderNotif() {
        CancelNotification(-39);
        CancelNotification(-40);
        CancelNotification(-41);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-39);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-40);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-41);
    }

    /// <summary>
    /// An empty stored date counts as today and gives true. Otherwise, the result is true once
    /// today reaches the stored dd-MM-yyyy date. ScheduleSoloBotNapTimeOverNotif pushes that date
    /// to tomorrow, which allows at most one nap-over notification per day.
    /// </summary>
    public static bool CanShowSoloBotNapTimeOverNotif() {
        string nextNapOverNotifDateString = SoloPlayManager.ManagerData.NextNapOverNotifDate;
        DateTime nextNapOverNotifDate = DateTime.Now.Date;
        if (!string.IsNullOrEmpty(nextNapOverNotifDateString)) { // This value is to guard from trigerring BOT_NAP notif multiple times and invoke every day only
            nextNapOverNotifDate = DateTime.ParseExact(nextNapOverNotifDateString, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }
        DateTime todayDate = DateTime.Now.Date;
        if (DateTime.Compare(todayDate, nextNapOverNotifDate) >= 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fires after SmartBotCooldownSeconds under id -38, and the guard date moves to tomorrow
    /// before the send.
    /// </summary>
    public static void ScheduleSoloBotNapTimeOverNotif() {
        long triggerTime = Runtime.SmartBotCooldownSeconds * 1000; // Time of cooldown

        ((SoloPlayManagerData)SoloPlayManager.ManagerData).NextNapOverNotifDate = 
            Util.ConvertTimestampToDateString2(DateTime.Now.Date.AddDays(1).TotalSeconds());
        
        JSONObject notifData = new JSONObject();
        notifData.AddField("notifType", "SOLO_BOT_NAP_TIME_OVER");
        SendNotification(-38,
            triggerTime,
            "WordWars",
            Library.Strings.SOLO_BOT_NAP_OVER,
            Constants.COLOR_TEXT_WHITE,
            true,
            true,
            true,
            "app_icon",
            notifData.Print(false));
    }

    public static void UnscheduleSoloBotNapTimeOverNotif() {
        // An empty guard date means nothing was scheduled through ScheduleSoloBotNapTimeOverNotif,
        // so there is nothing to cancel.
        if (string.IsNullOrEmpty(SoloPlayManager.ManagerData.NextNapOverNotifDate)) {
            return;
        }

        // Cancel that notif scheduled for tomorrow
        DateTime nextNapOverNotifDate = DateTime.ParseExact(
            SoloPlayManager.ManagerData.NextNapOverNotifDate,
            "dd-MM-yyyy",
            System.Globalization.CultureInfo.InvariantCulture);
        // Once notif is cancelled, set this date to last day notif of this bot was scheduled, so that next notif of same bot can be scheduled tomorrow 
        SoloPlayManager.ManagerData.NextNapOverNotifDate = Util.ConvertTimestampToDateString2(nextNapOverNotifDate.Date.AddDays(-1).TotalSeconds());

        CancelNotification(-38);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-38);
    }
    
    // Daily login rewards notification
    public static void ScheduleDailyLoginRewardsNotif() {
	    // Does nothing while the DailyLoginRewards experiment is 0. Otherwise it clears ids -43
	    // and -44 and schedules two daily reminders, at 10:30 and at 18:00 local time.
	    if (Experiments.DailyLoginRewards == 0) {
    	    return;
    	}
        UnscheduleDailyLoginRewardsNotif();

        DateTime currentTime = DateTime.Now;
        DateTime rewardOpensTimeForDay = currentTime.Date.AddHours(10).AddMinutes(30);
        // Each moment is today if it has not passed, else tomorrow; if today's reward can no
        // longer be claimed, both move to tomorrow. At 12:00 with a claimable reward, 10:30 has
        // passed and gets a delay of 81 000 s, while 18:00 is 21 600 s away.
        DateTime resetTimeForAlmostWeeklyLoginReward = currentTime <= rewardOpensTimeForDay ? rewardOpensTimeForDay : rewardOpensTimeForDay.AddDays(1);

        DateTime claimCountResetTime = currentTime.Date.AddHours(18);
        DateTime claimCountResetTimeForNextNotif = currentTime <= claimCountResetTime ? claimCountResetTime : claimCountResetTime.AddDays(1);

        if (!DailyLoginRewardsManager.Instance.CanClaimTodaysRewards()) {
            resetTimeForAlmostWeeklyLoginReward = rewardOpensTimeForDay.AddDays(1);
            claimCountResetTimeForNextNotif = claimCountResetTime.AddDays(1);
        }

        long rewardOpenDelayInSeconds = (long)(resetTimeForAlmostWeeklyLoginReward - currentTime).TotalSeconds;
        long claimResetCountDelayInSeconds = (long)(claimCountResetTimeForNextNotif - currentTime).TotalSeconds;

        long triggerTime = 24 * 3600;

        // Let's schedule notif data
        JSONObject notifData = new JSONObject();
        notifData.AddField("notifType", "DAILY_LOGIN_REWARD");

        string title = "DAILY CALENDAR";
        string message1 = "Your daily free reward awaits. Claim now!";
        string message2 = "Don't break your 7-day streak. Play and win rewards!";
        string message = "";
        // On login day 6, the streak message is used with dailyNotif false; on any other day, the
        // daily reward message with dailyNotif true. Both moments share the same text and payload.
        if (DailyLoginRewardsManager.Instance.CurrentLoginDay == 6) {
            message = message2;
            notifData.AddField("dailyNotif", false);
        } else {
            message = message1;
            notifData.AddField("dailyNotif", true);
        }

        // Android repeats each moment every 24 h. Other platforms get 15 one-shots per moment, a
        // day apart (30 in total), sharing ids -43 and -44.
        if (PSUtil.GetPlatform() == AppPlatform.ANDROID) {
            // Repeating 24hr notif
            SendRepeatingNotification(-43,
                rewardOpenDelayInSeconds * 1000,
                triggerTime * 1000,
                title,
                message,
                Constants.COLOR_TEXT_WHITE,
                true,
                true,
                true,
                "app_icon",
                notifData.Print(false));
        }
        else {
            for (int i = 0; i < 15; i++) {
                long modifiedDelay = rewardOpenDelayInSeconds + (i * triggerTime);
                SendNotification(-43,
                    modifiedDelay * 1000,
                    title,
                    message,
                    Constants.COLOR_TEXT_WHITE,
                    true,
                    true,
                    true,
                    "app_icon",
                    notifData.Print(false));
            }
        }

        if (PSUtil.GetPlatform() == AppPlatform.ANDROID) {
            // Repeating 24hr notif
            SendRepeatingNotification(-44,
                claimResetCountDelayInSeconds * 1000,
                triggerTime  * 1000,
                title,
                message,
                Constants.COLOR_TEXT_WHITE,
                true,
                true,
                true,
                "app_icon",
                notifData.Print(false));
        }
        else {
            for (int i = 0; i < 15; i++) {
                long modifiedDelay = claimResetCountDelayInSeconds + (i * triggerTime);
                SendNotification(-44,
                    modifiedDelay * 1000,
                    title,
                    message,
                    Constants.COLOR_TEXT_WHITE,
                    true,
                    true,
                    true,
                    "app_icon",
                    notifData.Print(false));
            }
        }
    }


    public static void UnscheduleDailyLoginRewardsNotif() {
        CancelNotification(-43);
        CancelNotification(-44);

        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-43);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-44);
    }
    
    /// <summary>
    /// Clears event notifications, then handles every unlocked, showable, not-yet-ended mini-game-1
    /// event. It schedules a start notice (-45) if the start is now or later, and a warning 1 800 s
    /// before the end (-47) if that is still ahead. An end notice (-46) is added when EventDataMap
    /// holds data for the event. Ending is judged by Game.ServerTime, while delays use
    /// PSUtil.GetCurrentTimestamp.
    /// </summary>
    public static void ScheduleEventNotifsForIOS() {
	    UnScheduleEventNotification();
	    if (!EventsDataManager.IsEventsUnlocked()) {
	        return;
	    }
	    foreach (int eventId in EventsDataManager.EventsMap.Keys) {
	        if (EventsDataManager.EventsMap[eventId].EndTs < Game.ServerTime ||
		            !EventsDataManager.EventsMap[eventId].CanShowEvent()) {
			    continue;
	        }
	        long ts = PSUtil.GetCurrentTimestamp();
	        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1) {
		        // start notif
		        long desiredTime = EventsDataManager.EventsMap[eventId].StartTs;
		        if (desiredTime >= ts) {
			        long delayForNotif = desiredTime - ts;
			        JSONObject notifData = new JSONObject();
			        notifData.AddField("notifType", "WS_START");
			        notifData.AddField("EVENT_ID_FOR_NOTIFS", eventId.ToString());
			        string title = "Event is live!";
			        string message = "Are you ready to win a ton of rewards?";
			        SendNotification(-45, delayForNotif * 1000,
				        title, message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
		        }
		    
		        // before last 30 minute notif
		        long endTimeStampToConsider = EventsDataManager.EventsMap[eventId].EndTs;
		        long desiredEndTime = endTimeStampToConsider - 1800;
		        if (desiredEndTime >= ts) {
			        long delayForNotif = desiredEndTime - ts;
			        JSONObject notifData = new JSONObject();
			        notifData.AddField("notifType", "WS_BEFORE_END");
			        notifData.AddField("EVENT_ID_FOR_NOTIFS", eventId.ToString());
			        string title = "Hurry Up!";
			        string message = "It seems like a perfect time to bring back yourself at the top spot.";
			        SendNotification(-47, delayForNotif * 1000,
				        title, message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
		        }
		    
		        // end notif
		        // Event is having data
		        if (EventsDataManager.EventDataMap.ContainsKey(eventId)) {
			        long endTimestampForNotif = EventsDataManager.EventsMap[eventId].EndTs;
			        desiredEndTime = endTimestampForNotif;
			        long delay2 = desiredEndTime - ts;
			        JSONObject json2 = new JSONObject();
			        json2.AddField("notifType", "WS_END");
			        json2.AddField("EVENT_ID_FOR_NOTIFS", eventId.ToString());
			        string title2 = "Results announced!";
			        string message2 = "Check whether you aced it or someone overtook you!";
			        SendNotification(-46, delay2 * 1000,
				        title2, message2, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json2.Print(false));
		        }
	        }
	    }
	}

    /// <summary>
    /// Chooses which event starts get a notification on Android. Only future starts qualify, at
    /// most two per calendar day and six in total, taken in the order EventScreen.SortListByValue
    /// returns. Each chosen event takes the id at its position in
    /// LOCAL_NOTIF_WS_EVENT_START_NOTIF_IDS, and positions beyond that list are skipped.
    /// </summary>
    private static void ScheduleEventStartNotifForAndroid() {
	    List<KeyValuePair<int, long>> eventStartTsSortedList = new List<KeyValuePair<int, long>>();
	    foreach (int eventId in EventsDataManager.EventsMap.Keys) {
    	    if (EventsDataManager.EventsMap[eventId].EndTs < Game.ServerTime ||
	            !EventsDataManager.EventsMap[eventId].CanShowEvent()) {
		        continue;
    	    }
	        // start notif
	        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1) {
		        eventStartTsSortedList.Add(new KeyValuePair<int, long>(eventId, EventsDataManager.EventsMap[eventId].StartTs)); 
            }
	    }
	    if (eventStartTsSortedList.Count == 0) {
	        return;
	    }
	    eventStartTsSortedList = EventScreen.SortListByValue(eventStartTsSortedList, true);
	    int MAX_OCCUPANCY_PER_DAY = 2;
	    int MAX_LIMIT_OCCUPANCY = 6;
	    int currentOccupancy = 0;
	    Dictionary<DateTime, int> notificationOccupancyDict = new Dictionary<DateTime, int>();
	    List<int> eventIdsOfNotifsToschedule = new List<int>();
	    foreach (KeyValuePair<int, long> kvp in eventStartTsSortedList) {
		    long ts = EventsDataManager.EventsMap[kvp.Key].StartTs;
		    DateTime dtWithoutTime = PSUtil.ConvertTimestampToDateTime(ts).Date;
		    if (ts >= PSUtil.GetCurrentTimestamp()) {
			    // If three events start on the same day, the third is skipped because that day
			    // already holds two. Events on later days still count toward the total, and the
			    // loop stops as soon as six are picked.
			    if (!notificationOccupancyDict.ContainsKey(dtWithoutTime) ||
				        notificationOccupancyDict[dtWithoutTime] < MAX_OCCUPANCY_PER_DAY) {
				    eventIdsOfNotifsToschedule.Add(kvp.Key);
				    currentOccupancy++;
				    if (notificationOccupancyDict.ContainsKey(dtWithoutTime)) {
					    notificationOccupancyDict[dtWithoutTime]++;
				    } else {
                        notificationOccupancyDict.Add(dtWithoutTime, 1);
				    }
			    }
			}
		    if (currentOccupancy == MAX_LIMIT_OCCUPANCY) {
			    break;
		    }
	    }
	    for (int i = 0; i < eventIdsOfNotifsToschedule.Count; i++) {
		    int eventId = eventIdsOfNotifsToschedule[i];
			long currentTs = PSUtil.GetCurrentTimestamp();
	        long startTimestamp = EventsDataManager.EventsMap[eventId].StartTs;
	        long delayForNotif = startTimestamp - currentTs;
		    JSONObject notifData = new JSONObject();
		    notifData.AddField("notifType", "WS_START");
		    notifData.AddField("EVENT_ID_FOR_NOTIFS", eventId.ToString());
		    string title = "Event is live!";
		    string message = "Are you ready to win a ton of rewards?";
			if (Constants.LOCAL_NOTIF_WS_EVENT_START_NOTIF_IDS.Count > i) {
			    SendNotification(Constants.LOCAL_NOTIF_WS_EVENT_START_NOTIF_IDS[i], delayForNotif * 1000,title, message, 
				    Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
			}
	    }
	}
	/// <summary>
	/// Android order: clear everything, schedule the capped start notices through the helper, then
	/// add per-event warnings and end notices. For each qualifying event with data in EventDataMap,
	/// it adds a warning 30 minutes before the end (-47, only if still ahead) and an end notice
	/// (-46).
	/// </summary>
	public static void ScheduleEventNotifsForAndroid() {
	    UnScheduleEventNotification();
	    if (!EventsDataManager.IsEventsUnlocked()) {
	        return;
	    }
	    ScheduleEventStartNotifForAndroid();
	    foreach (int eventId in EventsDataManager.EventsMap.Keys) {
	        if (EventsDataManager.EventsMap[eventId].EndTs < Game.ServerTime ||
		        !EventsDataManager.EventsMap[eventId].CanShowEvent()) {
			    continue;
	        }
	        if (EventsDataManager.EventsMap[eventId].MiniGameId == 1) {
			    // before end notif
			    long ts = PSUtil.GetCurrentTimestamp();
			    // Event is having data
			    if (EventsDataManager.EventDataMap.ContainsKey(eventId)) {
				    long endTimestampForNotif = EventsDataManager.EventsMap[eventId].EndTs;
				    long desiredEndTime = endTimestampForNotif - 1800;
				    if (desiredEndTime >= ts) {
					    long delayForNotif = desiredEndTime - ts;
					    JSONObject notifData = new JSONObject();
					    notifData.AddField("notifType", "WS_BEFORE_END");
					    notifData.AddField("EVENT_ID_FOR_NOTIFS", eventId.ToString());
					    string title = "Hurry Up!";
					    string message = "It seems like a perfect time to bring back yourself at the top spot.";
					    SendNotification(-47, delayForNotif * 1000,
						    title, message, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifData.Print(false));
				    }
			    }
			    // Event is having data
			    if (EventsDataManager.EventDataMap.ContainsKey(eventId)) {
				    long endTimestampForNotif = EventsDataManager.EventsMap[eventId].EndTs;
				    long desiredEndTime = endTimestampForNotif;
				    long delay2 = desiredEndTime - ts;
				    JSONObject json2 = new JSONObject();
				    json2.AddField("notifType", "WS_END");
				    json2.AddField("EVENT_ID_FOR_NOTIFS", eventId.ToString());
				    string title2 = "Results announced!";
				    string message2 = "Check whether you aced it or someone overtook you!";
				    SendNotification(-46, delay2 * 1000,
					    title2, message2, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", json2.Print(false));
			    }
		    }
	    }
	}

    /// <summary>
    /// Android cancels every id in the start-id list; iOS cancels -45. Both then cancel -47 and -46
    /// and remove stored entries for -45 and -46, and iOS also removes the stored -47 entry.
    /// </summary>
    public static void UnScheduleEventNotification() {
	    if (PSUtil.GetPlatform() == AppPlatform.ANDROID) {
		    foreach (int id in Constants.LOCAL_NOTIF_WS_EVENT_START_NOTIF_IDS) {
			    CancelNotification(id);
		    }
	    } else {
		    CancelNotification(-45);
		    LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-47);
	    }

        CancelNotification(-47);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-45);
        CancelNotification(-46);
        LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-46);
    }

    /// <summary>
    /// Replaces id -54 with a notice at 19:00 tomorrow carrying the given text and a trackF tag.
    /// Called at 22:00, the delay is 21 h = 75 600 s.
    /// </summary>
    public static void ScheduleLevelUnlockNotification(string message, string trackF) {
		CancelNotification (-54);
		LocalNotifHandler.instance.RemoveEntryFromNotifInfo(-54);
		DateTime currentTime = DateTime.Now;
		DateTime scheduledNotifTime = currentTime.Date.AddDays(1).AddHours(19);
		
		long delay = (long)(scheduledNotifTime - currentTime).TotalSeconds;

		string messageStr = message;
		JSONObject notifDataJson = new JSONObject();
		notifDataJson.AddField("notifType", "LEVEL_UNLOCK");
		notifDataJson.AddField("trackF", trackF);

		SendNotification(-54, delay * 1000, 
				"WordWars", messageStr, Constants.COLOR_TEXT_WHITE, true, true, true, "app_icon", notifDataJson.Print(false));
	}

	/// <summary>
	/// Cancels the native notification with id -55; stored info is not touched.
	/// </summary>
	public static void CancelOldNotifs(){
		CancelNotification(-55);
	}
	
}
