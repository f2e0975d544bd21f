/*
 * Holds the player's identity in static fields and moves it between server requests, server
 * replies and the local files playerInfo2.dat and playerInfo2.txt. GetUserObject builds the shared
 * packet that syncToServer, syncToServerUpdateIds, SendDailyActivityEvent and SaveUserData all
 * start from, so a field added there reaches every request and the saved file. LoadUserData reads
 * the file back through LoadLocal, and the PsId and SyncId getters trigger that load when their
 * field is empty for an old user. A save reply is applied only when its reqId matches the last
 * syncToServer call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Analytics;
using Firebase.Extensions;
using Library;
using UnityEngine;
using Random = UnityEngine.Random;


public abstract class UserWrapper
{
	/// <summary>
	/// Each member's numeric value is what LoginType stores in lt and what the login packet sends.
	/// Reordering the members changes the ids that are sent and read back from disk.
	/// </summary>
	public enum LoginTypeEnum
	{
		LOGIN_TYPE_GUEST,
		LOGIN_TYPE_FB,
		LOGIN_TYPE_FB_INSTANT,
		LOGIN_TYPE_APPLE,
		LOGIN_TYPE_GOOGLE,
		LOGIN_TYPE_PS_LOGIN
	}

	public enum UserConsentStatus
	{
		Unknown,
		Consented,
		Denied,
	}

	/// <summary>
	/// Builds the full user packet from the current fields. It also fills advertiserId and deviceId
	/// when they are empty, so calling it changes state. The creation time is sent under both
	/// created and createdAt.
	/// </summary>
	public static JSONObject GetUserObject ()
	{
		JSONObject jPlayerInfo = new JSONObject ();
		jPlayerInfo.AddField ("refId", refId);
		jPlayerInfo.AddField ("name", name);
		jPlayerInfo.AddField ("email", email);
		jPlayerInfo.AddField ("gender", gender);
		jPlayerInfo.AddField ("fbId", fbId);
		jPlayerInfo.AddField ("infoHash", infoHash);
		jPlayerInfo.AddField ("gi", gameUserInfoHash);
		jPlayerInfo.AddField ("created", created);
		jPlayerInfo.AddField ("createdAt", created);
		jPlayerInfo.AddField ("lastUpdate", lastUpdate);
		jPlayerInfo.AddField ("deviceHash", deviceHash);

		if (advertiserId == "") {
			advertiserId = PSUtil.getAdvertiserId ();
		}

		jPlayerInfo.AddField ("advertiserId", advertiserId);
		jPlayerInfo.AddField ("adjustDeviceId", adjustDeviceId);
		jPlayerInfo.AddField ("gid", "10");

		// A null token is sent as an empty string rather than left out.
		if (fbAccessToken != null) {
			jPlayerInfo.AddField ("fbAccessToken", fbAccessToken);
		} else {
			jPlayerInfo.AddField ("fbAccessToken", "");
		}

		jPlayerInfo.AddField ("fbbid", fbbid);
		jPlayerInfo.AddField ("appleid", appleid);
		jPlayerInfo.AddField ("googleid", googleid);
		jPlayerInfo.AddField ("lt", lt);
		jPlayerInfo.AddField ("uid", uid);

		// deviceId falls back from Util.GetDeviceId to the literal unityexplorer, and GetUserInfo
		// later sends the stored value.
		if (deviceId == "") {
			deviceId = Util.GetDeviceId ();
			if (deviceId == "") {
				deviceId = "unityexplorer";
			}
		}

		jPlayerInfo.AddField ("deviceId", "");
		jPlayerInfo.AddField ("chosenCountry", chosenCountry);
		jPlayerInfo.AddField ("chosenMinAge", chosenMinAge);
		jPlayerInfo.AddField ("chosenMaxAge", chosenMaxAge);
		jPlayerInfo.AddField ("pvc", PrivacyPolicy.PrivacyVersionChecked);
		jPlayerInfo.AddField ("apl", PrivacyPolicy.ApplicablePrivacyLaw);
		jPlayerInfo.AddField ("ppav", PrivacyPolicy.PrivacyPolicyAcceptedVersion.ToString ());
		jPlayerInfo.AddField ("rop", true.ToString ());
		jPlayerInfo.AddField ("xpromoId", xpromoId);
		jPlayerInfo.AddField ("syncId", syncId);
		jPlayerInfo.AddField ("trackingRefId", trackingId);
		jPlayerInfo.AddField ("gpsid", gpsid);
		jPlayerInfo.AddField ("xh", xpromoHash);
		jPlayerInfo.AddField ("cli", PSUtil.GetTrackingClient ().ToString ());
		jPlayerInfo.AddField ("cs", consentStatus);
		jPlayerInfo.AddField("attfm", cachedAttFanMap);

		return jPlayerInfo;
	}


	/// <summary>
	/// Saves game data, then sends a login2 request. reqId is set to the send time in milliseconds
	/// so responseHandler can drop a save reply from an earlier call. For example, a reply tagged
	/// 1000 that arrives after a resend at 1500 is ignored.
	/// </summary>
	public static void syncToServer ()
	{
		Game.SaveGameData ();

		JSONObject userWrapObj = GetUserObject ();
		JSONObject jObj = new JSONObject ();

		reqId = PSUtil.GetCurrentTimestampInMs ();
		userWrapObj.AddField ("reqId", reqId.ToString ());
		userWrapObj.AddField ("rop", true.ToString ());
		jObj.AddField ("d", userWrapObj);
		jObj.AddField ("c", "user");
		jObj.AddField ("a", "login2");
		jObj.AddField ("isFbLoggedIn", Util.IsFbLoggedIn ().ToString ());
		jObj.AddField ("lt", ((int) LoginType).ToString ());

		syncInProgress = true;

		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest (PSConstants.LOGIN_SERVER_LOGIN, jObj, null, true);
		CurrentLoginInProgress = true;

		Debug.LogAssertion("IDRevamp - synctoserver: reqId " + reqId);
	}

	/// <summary>
	/// Sends updateSyncId with the old and new sync ids on top of the usual user packet. It carries
	/// no reqId and sets neither in-progress flag.
	/// </summary>
	public static void syncToServerUpdateIds (string oldSyncId, string newSyncId)
	{
		JSONObject userWrapObj = GetUserObject ();
		JSONObject jObj = new JSONObject ();


		userWrapObj.AddField ("oldSyncId", oldSyncId);
		userWrapObj.AddField ("newSyncId", newSyncId);
		jObj.AddField ("d", userWrapObj);
		jObj.AddField ("c", "user");
		jObj.AddField ("a", "updateSyncId");

		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest (PSConstants.LOGIN_SERVER_LOGIN, jObj, null, true);
	}

	/// <summary>
	/// Dispatches a server reply on its a field. save applies a login result, getRequestsData
	/// handles install requests, privacy stores the privacy version and law, and dailyPing2
	/// refreshes ids. Unknown actions are ignored.
	/// </summary>
	public static void responseHandler (string data, string lt)
	{
		JSONObject jObj = new JSONObject (data);
		string action = jObj.GetField ("a").str;

		bool isNewUserWithTwoIds = false;
		bool isOldUserWithTwoIds = false;

		if (action == "save") {
			User.PreSync ();	
			Debug.LogAssertion("IDRevamp - respHandler: " + data);
			
			var dataObj = jObj.GetField ("d");

			{
				// The check runs only when the reply carries reqId. An unparsable value becomes 0
				// and is rejected unless reqId is also 0. Returning here skips everything below,
				// but User.PreSync has already run.
				if (dataObj.HasField("reqId")) {
					long respReqId;
					long.TryParse (dataObj.GetField("reqId").str, out respReqId);
					if (respReqId != reqId) return;
				}
			}

			// This is tested before LoadServerObj overwrites refId, so the event fires only when
			// no refId was held yet.
			if (refId == "") {
				FirebaseEvents.FireFirebaseEvent ("first_refid_allocate");
			}

			xpromoId = dataObj.GetField ("xid").str;
			gpsid = dataObj.GetField ("gpsid").str;

			var mainUser = dataObj.GetField ("user").str;
			LoadServerObj (mainUser);

			// When additionalInfoHash is non-empty, the additional user is loaded second and
			// overwrites the main user's fields. The hashes then come from agi and
			// additionalInfoHash instead of gi and infoHash.
			if (dataObj.GetField ("additionalInfoHash").str != "") {
				var additionalUser = dataObj.GetField ("additionalUser").str;
				LoadServerObj (additionalUser);

				isOldUserWithTwoIds = true;
			} 

			if (isOldUserWithTwoIds) {
				gameUserInfoHash = dataObj.GetField ("agi").str;
				infoHash = dataObj.GetField ("additionalInfoHash").str;
			} else {
				gameUserInfoHash = dataObj.GetField ("gi").str;
				infoHash = dataObj.GetField ("infoHash").str;
			}

			xpromoHash = dataObj.GetField ("xh").str;

			// The comparison happens after loading, so equal created and lastUpdate strings from
			// the server mark a new user.
			if (created == lastUpdate) {
				isNewUserWithTwoIds = true;
			}

			User.PostLoginResponse2 ( isNewUserWithTwoIds, isOldUserWithTwoIds, lt );
			RegisterForDayChange();
		} else if (action == "getRequestsData") {
			// The r field holds JSON nested as a string, so it is unwrapped before parsing.
			var reqs = jObj.GetField ("d").GetField ("r").str;
			reqs = PSUtil.DestringifyInnerJsonString (reqs);
			try {
				JSONObject reqsObj = new JSONObject (reqs);

				if (reqsObj.HasField ("o")) {
					// Load requests
					var origReq = reqsObj.GetField ("o").str;
					// The o value holds requests joined by '_', each made of ':'-separated fields,
					// and only the first request is inspected. For example, a first request
					// starting wordWarsRequest:1 is rewritten to wordWarsRequest:2, and its tenth
					// field becomes refId.
					string[] reqArr = origReq.Split ('_');
					if (reqArr.Length > 0) {
						string[] quest = reqArr [0].Split (':');

						// Codes 1 and 5 mark an invite install: the code becomes 2, the flag is
						// set, and quest[9] replaces refId. A request with fewer than ten fields
						// throws at quest[9] after the flag is set, and the catch below clears the
						// flag again.
						if (quest [0] == "wordWarsRequest" && (quest [1] == "1" || quest [1] == "5")) {
							quest [1] = "2";

							UIController.isQuestCenterInviteInstall = true;

							string q = quest [9];
							refId = q;
							Quests.QuestCenterInstallInfo = reqArr [0];

							if (Util.CurScreen == 1 && FbLogin.instance != null) {
								FbLogin.instance.ShowInviteLoginFlow ();
							}

						} else {
							// Any other wordWarsRequest code is rewritten to 4.
							if(quest [0] == "wordWarsRequest" && quest [1] != "1" && quest [1] != "5"){
								quest [1] = "4";
							}

							UIController.isQuestCenterInviteInstall = false;
						}

						// The edited fields are joined back with ':' and the requests with '_', so
						// User.UpdateMiniGameRequests receives the rewritten string.
						reqArr[0] = PSUtil.ConvertStringListToString(new List<string>(quest), ":");
						origReq = PSUtil.ConvertStringListToString(new List<string>(reqArr), "_");

						User.UpdateMiniGameRequests (origReq);

					} else {
						UIController.isQuestCenterInviteInstall = false;
					}
				} else {
					UIController.isQuestCenterInviteInstall = false;
				}
			} catch (Exception) {
				UIController.isQuestCenterInviteInstall = false;
			}

			// A refId, whether held before or just taken from the invite, triggers a fresh login
			// sync.
			if (!string.IsNullOrEmpty (refId)) {
				syncToServer ();
			}

			SaveUserData ();
		} else if (action == "privacy") {
			var pObj = jObj.GetField ("d");
			PrivacyPolicy.PrivacyVersionChecked = pObj.GetField ("v").str;
			PrivacyPolicy.ApplicablePrivacyLaw = pObj.GetField ("p").str;
			SaveUserData ();
		} else if (action == "dailyPing2") {
			var pObj = jObj.GetField ("d");
			// Each field is applied only when present, so a partial ping reply keeps the other
			// stored values.
			if (pObj.HasField ("user")) {
				LoadServerObj (pObj.GetField ("user").str);
			}
			if (pObj.HasField ("adjId")) {
				adjustDeviceId = pObj.GetField ("adjId").str;
			}
			if (pObj.HasField ("gi")) {
				gameUserInfoHash = pObj.GetField ("gi").str;
			}
			if (pObj.HasField ("xh")) {
				xpromoHash = pObj.GetField ("xh").str;
			}
			SaveUserData ();
		}
	}

	/// <summary>
	/// Separates the fields of the user record string that LoadServerObj parses.
	/// </summary>
	public const char USER_SEPARATOR = '^';
	public static string ConsentStatus
	{
		get => consentStatus;
		set => consentStatus = value;
	} 

	static bool permission = false;

	/// <summary>
	/// Returns the provider id matching LoginType. Guest, FB instant and PS login have no id here
	/// and give an empty string.
	/// </summary>
	static string uid
	{
		get
		{
			switch (LoginType)
			{
				case LoginTypeEnum.LOGIN_TYPE_APPLE:
					return appleid;
				case LoginTypeEnum.LOGIN_TYPE_FB:
					return fbbid;
				case LoginTypeEnum.LOGIN_TYPE_GOOGLE:
					return googleid;
			}

			return "";
		}
	}

	/*
	 *	Packet for loading local data
	 */
	public static void LoadLocal (JSONObject jObj)
	{
		// Restores fields from the saved JSON. refId must be set first, because the fallbacks
		// below copy it into xpromoId, syncId and trackingId when the file lacks those keys. Name,
		// Email and Gender go through their setters, which also seed Game's values when those are
		// empty.
		PsId = jObj.GetField ("refId").str;
		Name = jObj.GetField ("name").str;
		Email = jObj.GetField ("email").str;
		Gender = jObj.GetField ("gender").str;
		FbId = jObj.GetField ("fbId").str;
		Created = jObj.GetField ("created").str;
		AdvertiserId = jObj.GetField ("advertiserId").str;

		if (AdvertiserId == "") {
			AdvertiserId = PSUtil.getAdvertiserId ();
		}

		InfoHash = jObj.GetField ("infoHash").str;
		DeviceHash = jObj.GetField ("deviceHash").str;

		if (jObj.HasField ("gi")) {
			gameUserInfoHash = jObj.GetField ("gi").str;
		} else {
			gameUserInfoHash = "";
		}

		if (jObj.HasField ("xh")) {
			xpromoHash = jObj.GetField ("xh").str;
		}

		if (jObj.HasField ("deviceId")) {
			deviceId = jObj.GetField ("deviceId").str;
		} else {
			deviceId = jObj.GetField ("curDevice").str;
		}

		AdjustDeviceId = jObj.GetField ("adjustDeviceId").str;

		if (string.IsNullOrEmpty (AdjustDeviceId)) {
			AdjustDeviceId = com.adjust.sdk.Adjust.getAdid ();
		}

		// A token already in memory takes precedence over the saved one.
		if (string.IsNullOrEmpty (FbAccessToken)) {
			FbAccessToken = jObj.GetField ("fbAccessToken").str;
		}

		if (jObj.HasField ("chosenCountry")) {
			chosenCountry = jObj.GetField ("chosenCountry").str;
		}

		if (jObj.HasField ("chosenMinAge")) {
			chosenMinAge = jObj.GetField ("chosenMinAge").str;
		}

		if (jObj.HasField ("chosenMaxAge")) {
			chosenMaxAge = jObj.GetField ("chosenMaxAge").str;
		}

		if (jObj.HasField ("privacyPolicyState")) {
			privacyPolicyState = jObj.GetField ("privacyPolicyState").str;
		}

		if (jObj.HasField ("pvc")) {
			PrivacyPolicy.PrivacyVersionChecked = jObj.GetField ("pvc").str;
		}

		if (jObj.HasField ("apl")) {
			PrivacyPolicy.ApplicablePrivacyLaw = jObj.GetField ("apl").str;
		}

		if (jObj.HasField ("ppav")) {
			int ppav;
			// An unparsable value leaves ppav at 0, and 0 becomes the accepted version.
			int.TryParse (jObj.GetField ("ppav").str, out ppav);
			PrivacyPolicy.PrivacyPolicyAcceptedVersion = ppav;
		}

		if (jObj.HasField ("xpromoId")) {
			xpromoId = jObj.GetField ("xpromoId").str;
		} else {
			xpromoId = refId;
		}

		if (jObj.HasField ("syncId")) {
			syncId = jObj.GetField ("syncId").str;
		} else {
			syncId = refId;
		}

		if (jObj.HasField ("lastUpdate")) {
			lastUpdate = jObj.GetField ("lastUpdate").str;
		}

		if (jObj.HasField ("trackingRefId")) {
			trackingId = jObj.GetField ("trackingRefId").str;
		} else {
			trackingId = refId;
		}

		if (jObj.HasField ("gpsid")) {
			gpsid = jObj.GetField ("gpsid").str;
		} else {
			// gpsid falls back to trackingId, so trackingId must be resolved just above.
			gpsid = trackingId;
		}

		if (jObj.HasField ("fbbid")) {
			fbbid = jObj.GetField ("fbbid").str;
		}

		if (jObj.HasField ("appleid")) {
			appleid = jObj.GetField ("appleid").str;
		}

		if (jObj.HasField ("googleid")) {
			googleid = jObj.GetField ("googleid").str;
		}

		// Firebase instance id
		if (jObj.HasField ("firebaseAppInstanceId")) {
			firebaseAppInstanceId = jObj.GetField ("firebaseAppInstanceId").str;
		}

		if (jObj.HasField("cs")) {
			ConsentStatus = jObj.GetField("cs").str;
		}
		
		if (jObj.HasField("attfm")) {
			cachedAttFanMap = jObj.GetField("attfm").str;
		}
		

		Debug.LogWarning ("IDRevamp - IDs loaded - PSID: " + refId + " SyncID: " + syncId + " XpromoID: " + xpromoId + " TrackingRefId: " + trackingId + " GPSID: " + gpsid);
	}

	/// <summary>
	/// Parses a '^'-separated user record. Records with fewer than 12 fields, or with an empty
	/// field 0 or 4, are ignored without any change. Otherwise field 0 is refId, 1 created, 2
	/// lastUpdate, 4 syncId, 7 email, 9 name and 11 gender; for example, r^c^u^x^s^x^x^e^x^n^x^g
	/// sets refId to r and syncId to s. Fields are written directly, so Game's name, email and
	/// gender are not seeded.
	/// </summary>
	static void LoadServerObj (string data)
	{
		var userArr = data.Split (USER_SEPARATOR);

		if (userArr.Length < 12) {
			return;
		}

		if (string.IsNullOrEmpty (userArr [0]) || string.IsNullOrEmpty (userArr [4])) {
			return;
		}

		refId = userArr [0];
		created = userArr [1];
		lastUpdate = userArr [2];
		syncId = userArr [4];

		email = userArr [7];
		name = userArr [9];
		gender = userArr [11];
	}

	/*
	 *	Packet for getUserInfo command
	 */
	public static JSONObject GetUserInfo (JSONObject jObj)
	{
		// Adds fields to the caller's object and returns that same object. refId, the game id and
		// trackingId are each written twice, once under a long key and once under a short one (pi,
		// g, tr).
		jObj.AddField ("refid", refId);
		jObj.AddField ("name", name);
		jObj.AddField ("email", email);
		jObj.AddField ("createdAt", created);
		jObj.AddField ("gender", gender);
		jObj.AddField ("infoHash", infoHash);
		jObj.AddField ("gid", "10");
		jObj.AddField ("trackingRefId", trackingId);
		jObj.AddField ("gi", gameUserInfoHash);
		jObj.AddField ("cli", PSUtil.GetTrackingClient ().ToString ());
		jObj.AddField ("syncId", syncId);
		jObj.AddField ("deviceId", deviceId);
		jObj.AddField ("pi", refId);
		jObj.AddField ("g", "10");
		jObj.AddField ("tr", trackingId);
		return jObj;
	}



	/*
	 *	Packet for getUserInfo command with string encoding
	 */
	public static string GetUserInfoStringEncoding ()
	{
		// Builds a flat key:value list joined by commas, which SaveUserData writes to
		// playerInfo2.txt.
		string data = "refId:" + refId +
		              ",name:" + name +
		              ",email:" + email +
		              ",gender:" + gender +
		              ",created;" + created +
		              ",infoHash:" + infoHash +
		              ",gi:" + gameUserInfoHash +
		              ",trackingRefId:" + trackingId +
		              ",gpsid:" + gpsid +
		              ",syncId:" + syncId +
		              ",xpromoId:" + xpromoId +
		              ",xh:" + xpromoHash;
		return data;
	}

	/*
	 *	Save updated data to local
	 */
	public static void SaveUserData ()
	{
		// Nothing is saved until a refId exists, so any existing files are left as they are.
		if (refId == "") {
			return;
		}

		Debug.LogWarning ("IDRevamp - IDs loaded - PSID: " + refId + " SyncID: " + syncId + " XpromoID: " + xpromoId + " TrackingRefId: " + trackingId + " GPSID: " + gpsid);

		var data = GetUserObject ();

		// firebaseAppInstanceId goes only into the saved copy, not into server packets, and
		// LoadLocal reads it back.
		data.AddField ("firebaseAppInstanceId", firebaseAppInstanceId);

		Util.WriteTextToFile ("playerInfo2.dat", data.Print (false));
		Util.WriteTextToFile ("playerInfo2.txt", GetUserInfoStringEncoding ());
	}

	/*
	 *	Load saved data from local
	 */
	public static bool LoadUserData ()
	{
		// Returns true only when the file parses and yields a non-empty refId. With no saved data,
		// only the tracking id is resolved or generated, and false is returned.
		string data = Util.LoadTextFromFile ("playerInfo2.dat", true);
		if (!string.IsNullOrEmpty (data)) {
			JSONObject jObj = new JSONObject (data);
			LoadLocal (jObj);
			// Sends the daily ping now if a day change is flagged, then subscribes for later
			// changes.
			RegisterAndCheckForDayChange ();

			if (refId != "") {
				return true;
			}
		} else {
			CheckAndGenerateTrackingRefId ();
		}

		return false;
	}

	static void RegisterAndCheckForDayChange()
	{
		CheckAndSendDailyActivityEvent ();
		RegisterForDayChange ();
	}

	static void RegisterForDayChange()
	{
		// Removing before adding keeps a single subscription, even though LoadUserData and every
		// save reply call this method.
		GameEvents.DayChangeEvent -= CheckAndSendDailyActivityEvent;
		GameEvents.DayChangeEvent += CheckAndSendDailyActivityEvent;
	}

	static void CheckAndSendDailyActivityEvent()
	{
		// The PsId getter can itself call LoadUserData when refId is empty and
		// UIController.isOldUser is set.
		if (string.IsNullOrEmpty (PsId)) {
			return;
		}

		if (GameEvents.DayChangeFlag) {
			SendDailyActivityEvent ();
		}
	}

	/// <summary>
	/// Sends the user packet tagged v=2 as a dailyPing2 request, and responseHandler applies the
	/// reply.
	/// </summary>
	public static void SendDailyActivityEvent()
	{
		JSONObject userWrapObj = GetUserObject ();
		userWrapObj.AddField ("v", "2");

		JSONObject jObj = new JSONObject ();
		jObj.AddField ("d", userWrapObj);
		jObj.AddField ("c", "user");
		jObj.AddField ("a", "dailyPing2");

		ConnectionWrapper conn = ConnectionWrapper.Conn;
		conn.SendRequest (PSConstants.LOGIN_SERVER_LOGIN, jObj, null, true);
	}

	public static void ResetUser ()
	{
		// Clears only the profile fields. syncId, xpromoId, trackingId, gpsid, fbbid and the
		// tokens remain, so RefId, which reads syncId, keeps its value.
		refId = "";
		name = "";
		email = "";
		gender = "";
		fbId = "";
		created = "";
		deviceHash = "";
		appleid = "";
		googleid = "";
	}

	public static void UpdateCountry (string country)
	{
		chosenCountry = country;
	}

	public static void UpdateAgeRange (string minAge, string maxAge)
	{
		chosenMinAge = minAge;
		chosenMaxAge = maxAge;
	}

	public static void CheckAndGenerateTrackingRefId ()
	{
		// Reuses a tracking id from PlayerPrefs when no saved file supplied one, so the id
		// outlives a missing playerInfo2.dat.
		if (string.IsNullOrEmpty (trackingId)) {
			if (PlayerPrefs.HasKey ("PREF_TRACKING_ID")) {
				trackingId = PlayerPrefs.GetString ("PREF_TRACKING_ID");
			}
		}

		if (string.IsNullOrEmpty (trackingId)) {

			// A new id is two random numbers in Base62 joined by '-'. It is stored in PlayerPrefs
			// so later runs reuse it.
			int intA = PSUtil.getRandomIntInRange (0, 916132831);
			int intB = PSUtil.getRandomIntInRange (0, 14776335);

			trackingId = Base62.ToBase62 (intA) + "-" + Base62.ToBase62 (intB);

			PlayerPrefs.SetString ("PREF_TRACKING_ID", trackingId);
		}
	}

	/// <summary>
	/// Backing fields start empty, and empty is treated as unset throughout; for example, an empty
	/// refId blocks SaveUserData and the daily ping.
	/// </summary>
	static string refId = "";
	static string name = "";
	static string email = "";
	static string gender = "";
	static string fbId = "";


	static string deviceId = "";
	static string infoHash = "";
	static string gameUserInfoHash = "";
	static string xpromoHash = "";

	static string created = "";
	static string lastUpdate = "";
	static string deviceHash = "";
	static string advertiserId = "";
	static string adjustDeviceId = "";
	static string fbAccessToken = "";

	static string oldFbId = "";
	static string chosenCountry = "";
	static string chosenMinAge = "";
	static string chosenMaxAge = "";
	static string privacyPolicyState = "";
	static string xpromoId = "";
	static string syncId = "";
	static string trackingId = "";
	static string gpsid = "";

	static string fbbid = "";
	static string appleid = "";
	static string lt = "";
	static string googleid = "";

	static string firebaseAppInstanceId = "";

	static string consentStatus = "";

	/// <summary>
	/// Sent as attfm and restored from the saved file.
	/// </summary>
	protected static string cachedAttFanMap = "";

	// This is to keep track whether someone's account is been synced
	public static bool syncInProgress = false;
	public static bool CurrentLoginInProgress = false;

	/// <summary>
	/// Stores the request send time stamp.
	/// So that when did we stop waiting for a response is clear.
	/// </summary>
	static long reqId = 0;

	public static string oldRefId = "";
	public static string oldSyncId = "";

	// PUBLIC FUNCTION



	public static string GameUserInfoHash {
		get {
			return gameUserInfoHash;
		}
	}

	/// <summary>
	/// RefId reads and writes syncId, not refId; PsId is the accessor for refId.
	/// </summary>
	public static string RefId {
		get { return SyncId; }
        set { SyncId = value; }
    }

    public static string PsId {
		// Loads the saved file on read when refId is empty and the user is an old user.
		get { if (refId == "" && UIController.isOldUser) {
				LoadUserData ();
			}
			return refId;
		}
		set {
			refId = value;
		}
	}

    public static string SyncId {
        get
        {
            if(syncId == "" && UIController.isOldUser)
            {
                LoadUserData();
            }
            return syncId;
        }
        set {
            syncId = value;
        }
    }

    public static string Name {
		get {
			return name;
		}
		set {
			name = value;

			// Game's name is seeded only while both first and last name are empty, so later
			// changes here do not overwrite it.
			if (Game.FirstName == "" && Game.LastName == "") {
				Game.SetFirstAndLastName (name);
			}
		}
	}

	public static string Email {
		get {
			return email;
		}
		set {
			email = value;

			if (Game.Email == "") {
				Game.Email = email;
			}
		}
	}

	public static string Gender {
		get {
			return gender;
		}
		set {
			gender = value;

			if (Game.Gender == "") {
				Game.Gender = gender;
			}
		}
	}

	public static string FbId {
		get {
			return fbId;
		}
		set {
			fbId = value;
		}
	}

	public static string OldFbId {
		get {
			return oldFbId;
		}
		set {
			oldFbId = value;
		}
	}


	public static string DeviceId {
		get {
			return deviceId;
		}
	}

	public static string InfoHash {
		get {
			return infoHash;
		}
		set {
			infoHash = value;
		}
	}

	public static string Created {
		get {
			return created;
		}
		set {
			created = value;
		}
	}

	public static string DeviceHash {
		get {
			return deviceHash;
		}
		set {
			deviceHash = value;
		}
	}

	public static string AdvertiserId {
		get {
			return advertiserId;
		}
		set {
			advertiserId = value;
		}
	}

	public static string AdjustDeviceId {
		get {
			return adjustDeviceId;
		}
		set {
			adjustDeviceId = value;
		}
	}

	public static string FbAccessToken {
		get {
			return fbAccessToken;
		}
		set {
			fbAccessToken = value;
		}
	}

	public static bool Permission {
		get{ return permission; }
		set{ permission = value; }
	}

	public static string XpromoId {
		get {
			return xpromoId;
		}
	}

	public static string TrackingId {
		get {
			return trackingId;
		}
	}

	public static string Gpsid {
		get {
			return gpsid;
		}
	}

	public static string ChosenCountry {
		get {
			return chosenCountry;
		}
	}

	public static string ChosenMinAge {
		get {
			return chosenMinAge;
		}
	}

	public static string ChosenMaxAge {
		get  {
			return chosenMaxAge;
		}
	}

	public static string PrivacyPolicyState {
		get {
			return privacyPolicyState;
		}
	}

	public static string Fbbid {
		get {
			return fbbid;
		}
		set {
			fbbid = value;
		}
	}

	public static string AppleId {
		get {
			return appleid;
		}
		set {
			appleid = value;
		}
	}

	public static string GoogleId {
		get {
			return googleid;
		}
		set {
			googleid = value;
		}
	}

	public static LoginTypeEnum LoginType {
		get {
			// lt holds the enum's number as a string; for example, LOGIN_TYPE_APPLE is stored as
			// 3. Empty means guest, and a non-numeric value makes int.Parse throw.
			return string.IsNullOrEmpty (lt) ? LoginTypeEnum.LOGIN_TYPE_GUEST : (LoginTypeEnum)int.Parse (lt);
		}

		set {
			lt = ((int)value).ToString ();
		}
	}

	public static string UserId {
		get {
			return uid;
		}
	}

	public static string FirebaseAppInstanceId
	{
		get { return firebaseAppInstanceId; }
	}

	public static void FetchFirebaseAppInstanceId ()
	{
		// The id arrives asynchronously and the callback runs on Unity's main thread. It is held
		// in memory only and reaches disk on the next SaveUserData.
		Task<string> instanceIdTask = FirebaseAnalytics.GetAnalyticsInstanceIdAsync ();
		instanceIdTask.ContinueWithOnMainThread (task => {
			if (task.IsCanceled) {
				Debug.LogError ("App instance ID fetch was canceled.");
			} else if (task.IsFaulted) {
				Debug.LogError ("Encounted an error fetching app instance ID " + task.Exception);
			} else if (task.IsCompleted) {

				firebaseAppInstanceId = task.Result;

				Debug.Log ("App instance ID: " + firebaseAppInstanceId);
			}
		});
	}
}
