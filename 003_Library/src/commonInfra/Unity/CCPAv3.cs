/*
 * Keeps one shared record of the player's data-privacy state (data retrieval, account deletion,
 * opt-out and consent), stores it as a JSON file and refreshes it from native callbacks.
 * Initialize loads the file once. Native data enters through UIControllerDataCallback,
 * OnDataLoaded merges it field by field and saves it, and HandleLockScreen then shows or hides the
 * delete-or-cancel popup according to whether the deletion status locks the account. On each
 * application resume, at most once per 3600 timestamp units, a status-check message goes out
 * through an Android Java class; TriggerCancelDeletion sends a cancel message the same way.
 */
using UnityEngine;

namespace commonInfra.Unity
{
	public class CCPAv3
	{
		/// <summary>
		/// The same name is used for reading and writing, so the loaded file is always the one
		/// SaveToFile last wrote.
		/// </summary>
		private const string CCPA_FILE_NAME = "ccpa_v3.json";

		public const int DELETION_CANCEL_DAYS_LIMIT = 7;

		/// <summary>
		/// This class only ever sets it to true, when the retrieval status newly changes to
		/// "success" in OnDataLoaded.
		/// </summary>
		public static bool ShowJewelNotifForHelpCenter = false;

		/// <summary>
		/// Created lazily by Instance; every static entry point goes through that property.
		/// </summary>
		private static CCPAv3 _instance;

		/// <summary>
		/// Guards Initialize so the file is loaded at most once, even if Initialize is called
		/// repeatedly.
		/// </summary>
		private static bool _isInitialized = false;

		/// <summary>
		/// The integer values are what SaveToFile writes and LoadFromFile casts back, so
		/// renumbering these members would misread files already saved.
		/// </summary>
		private enum AccountDeletionRequestStatus
		{
			RequestStatusEmpty = 0,
			RequestStatusRequested = 1,
			RequestStatusUserCancelled = 2,
			RequestStatusSuccess = 3,
		}

		/// <summary>
		/// Empty and UserCancelled leave the account unlocked; Requested and Success lock it (see
		/// IsAccountLocked).
		/// </summary>
		private AccountDeletionRequestStatus _deletionRequestStatus = AccountDeletionRequestStatus.RequestStatusEmpty;

		// AccountInformationResource
		private string _userTicketId = "";
		private string _refIdSha = "";

		// RetrievalRequest
		private string _retrievalRequestId = "";
		private string _retrievalRequestStatus = "";
		private string _retrievalRequestSuccessTime = "";
		private int _retrievalRequestSuccessCount = 0;
		private string _firstRetrievalRequestAcceptTime = "";
		private bool _isRetrievalRequestPendingToBeSent = false;
		private string _retrievalRequestCreatedTime = "";

		// Deletion request
		private string _deletionRequestId = "";
		private string _deletionRequestSuccessTime = "";
		private string _deletionRequestReceivedTime = "";
		private bool _isDeletionRequestPendingToBeSent = false;

		private bool _userEmailChosen = false;
		private bool _userOptedOut = false;
		private string _chosenOptOutReason = "";
		private bool _isOptInRewardToBeShown = false;
		private bool _hasUserReadTerms = false;
		private string _chosenDeleteReason = "";
		private bool _isDeleteReasonChosen = false;
		private bool _currentConsentStatus = true;

		/// <summary>
		/// Starts at 0, so the first resume check runs whenever the current timestamp exceeds 3600.
		/// </summary>
		private long _lastStatusCheckTimestamp = 0;

		private long DataDeletionTime
		{
			get
			{
				long timestamp;
				// If the received time is empty or not a number, TryParse leaves 0 and the result
				// is just the seven-day offset, 604800.
				long.TryParse(_deletionRequestReceivedTime, out timestamp);
				// Adds seven days of seconds to the received time, e.g. "1700000000" gives
				// 1700604800.
				return timestamp + 7 * 24 * 60 * 60;
			}
		}

		private bool ShouldCancelDeletionOptionBeShown {
			// The cancel option is offered only while deletion is pending (Requested, which also
			// covers "processing") and the current timestamp is still before DataDeletionTime.
			get => _deletionRequestStatus == AccountDeletionRequestStatus.RequestStatusRequested && PSUtil.GetCurrentTimestamp() < DataDeletionTime;
		}

		private bool IsAccountLocked {
			// True for Requested and Success, so a completed deletion keeps the account locked
			// too.
			get => _deletionRequestStatus != AccountDeletionRequestStatus.RequestStatusEmpty && _deletionRequestStatus != AccountDeletionRequestStatus.RequestStatusUserCancelled;
		}

		public static bool StaticIsAccountLocked {
			// Reading this creates the singleton if needed but does not load the file; that only
			// happens in Initialize.
			get => Instance.IsAccountLocked;
		}

		private static CCPAv3 Instance
		{
			get
			{
				if (_instance != null)
				{
					return _instance;
				}
				else
				{
					_instance = new CCPAv3();
					// The resume handler is subscribed only here, when the instance is first
					// created, so it is attached exactly once.
					GameEvents.OnApplicationResumed += OnApplicationResumed;
					return _instance;
				}
			}
		}

		// method to initialize account status
		public static void Initialize ()
		{
			if(!_isInitialized) {
				Instance.LoadFromFile();
				_isInitialized = true;
			}
		}

		private static void OnApplicationResumed()
		{
			UnityEngine.Debug.LogError("Application resumed: CCPAv3");
			// Throttles checks, e.g. last check 1000: at time 4700, 4600 < 4700 so a check runs;
			// at 4500 it is skipped.
			if (Instance._lastStatusCheckTimestamp + 3600 < PSUtil.GetCurrentTimestamp())
			{
				// The timestamp is updated before the call, so the next check waits a full
				// interval whatever the call does.
				Instance._lastStatusCheckTimestamp = PSUtil.GetCurrentTimestamp();
				Instance.PerformStatusCheck();
			}
		}

		private void PerformStatusCheck()
		{
			// The using block disposes the Java class handle after one static call; the message is
			// a compact JSON object with a route and an action.
			using (var FlutterBridge = new AndroidJavaClass("in.obsario.flutter.FlutterBridge"))
			{
				JSONObject jsonObject = new JSONObject();
				jsonObject.AddField("route", "data_privacy");
				jsonObject.AddField("action", "updateDataRequestStatus");
				FlutterBridge.CallStatic("sendDataToFlutterModule", jsonObject.Print(false), false);
			}
		}

		public static void TriggerCancelDeletion()
		{
			using (var FlutterBridge = new AndroidJavaClass("in.obsario.flutter.FlutterBridge"))
			{
				JSONObject jsonObject = new JSONObject();
				jsonObject.AddField("route", "data_privacy");
				jsonObject.AddField("action", "sendCancelDeletionRequest");
				FlutterBridge.CallStatic("sendDataToFlutterModule", jsonObject.Print(false), false);
			}
		}

		private void CheckAndShowLockScreen()
		{
			// Shows the popup with whether cancel is allowed and the deletion timestamp it counts
			// toward.
			if (IsAccountLocked)
			{
				PSScreenManager.ShowPopupImmediate<CCPAv3DeleteOrCancelPopup>(ShouldCancelDeletionOptionBeShown, DataDeletionTime);
			}
		}

		public static void UIControllerDataCallback (string data)
		{
			// Static entry point for native data; all work happens on the singleton.
			Instance.OnNativeCallback(data);
		}

		public void OnNativeCallback(string data)
		{
			// Data must be merged before HandleLockScreen so the lock decision uses the updated
			// deletion status.
			OnDataLoaded(data);
			HandleLockScreen();
		}

		public static bool HandleLockScreen()
		{
			// If the popup is on top but the account is no longer locked, the popup is asked to
			// hide itself; if the account is locked and the popup is not on top, it is shown.
			// Otherwise nothing changes.
			if (PSScreenManager.IsTopBaseScreenOfType(typeof(CCPAv3DeleteOrCancelPopup))
			    && !Instance.IsAccountLocked)
			{
				(PSScreenManager.GetTopMostBaseScreen() as CCPAv3DeleteOrCancelPopup)?.CheckHide();
			}
			else if (Instance.IsAccountLocked
			         && !PSScreenManager.IsTopBaseScreenOfType(typeof(CCPAv3DeleteOrCancelPopup)))
			{
				Instance.CheckAndShowLockScreen();
			}
			// Returns the lock state after any popup change, so callers can block other UI while
			// it is true.
			return Instance.IsAccountLocked;
		}

		private void OnDataLoaded(string data)
		{
			// Captured before any overwrite so a change to "success" can be detected, not merely
			// its presence.
			string previousValue = _retrievalRequestStatus;
			UnityEngine.Debug.LogError("Native callback: " + data);

			// Null or empty data changes nothing and skips the save.
			if(!string.IsNullOrEmpty(data))
			{
				JSONObject jsonObject = new JSONObject(data);

				// Each key is optional; absent keys keep their current values, so partial payloads
				// merge into the existing state.
				if (jsonObject.HasField("userTicketId"))
				{
					_userTicketId = jsonObject.GetField("userTicketId").str;
				}

				if (jsonObject.HasField("refIdSha"))
				{
					_refIdSha = jsonObject.GetField("refIdSha").str;
				}

				if (jsonObject.HasField("retrievalRequestId"))
				{
					_retrievalRequestId = jsonObject.GetField("retrievalRequestId").str;
				}

				if (jsonObject.HasField("retrievalRequestStatus"))
				{
					_retrievalRequestStatus = jsonObject.GetField("retrievalRequestStatus").str;
					if (previousValue != _retrievalRequestStatus && _retrievalRequestStatus == "success")
					{
						ShowJewelNotifForHelpCenter = true;
					}
				}

				if (jsonObject.HasField("retrievalRequestSuccessTime"))
				{
					_retrievalRequestSuccessTime = jsonObject.GetField("retrievalRequestSuccessTime").str;
				}

				if (jsonObject.HasField("retrievalRequestSuccessCount"))
				{
					// On a parse failure TryParse writes 0 (or false for the bool fields below),
					// so a malformed value resets the field rather than keeping the old one.
					int.TryParse(jsonObject.GetField("retrievalRequestSuccessCount").str, out _retrievalRequestSuccessCount);
				}


				if (jsonObject.HasField("firstRetrievalRequestAcceptTime"))
				{
					_firstRetrievalRequestAcceptTime = jsonObject.GetField("firstRetrievalRequestAcceptTime").str;
				}

				if (jsonObject.HasField("isRetrievalRequestPendingToBeSent"))
				{
					bool.TryParse(jsonObject.GetField("isRetrievalRequestPendingToBeSent").str, out _isRetrievalRequestPendingToBeSent);
				}

				if (jsonObject.HasField("retrievalRequestCreatedTime"))
				{
					_retrievalRequestCreatedTime = jsonObject.GetField("retrievalRequestCreatedTime").str;
				}

				// deletion request

				if (jsonObject.HasField("deletionRequestId"))
				{
					_deletionRequestId = jsonObject.GetField("deletionRequestId").str;
				}

				if (jsonObject.HasField("deletionRequestStatus"))
				{
					// "requested" and "processing" both map to Requested; any unrecognised string
					// maps to Empty, which unlocks the account.
					switch (jsonObject.GetField("deletionRequestStatus").str)
					{
						case "requested":
						{
							_deletionRequestStatus = AccountDeletionRequestStatus.RequestStatusRequested;
							break;
						}
						case "processing":
						{
							_deletionRequestStatus = AccountDeletionRequestStatus.RequestStatusRequested;
							break;
						}
						case "success":
						{
							_deletionRequestStatus = AccountDeletionRequestStatus.RequestStatusSuccess;
							break;
						}
						case "user-cancelled":
						{
							_deletionRequestStatus = AccountDeletionRequestStatus.RequestStatusUserCancelled;
							break;
						}
						default:
						{
							_deletionRequestStatus = AccountDeletionRequestStatus.RequestStatusEmpty;
							break;
						}
					}
				}

				if (jsonObject.HasField("deletionRequestSuccessTime"))
				{
					_deletionRequestSuccessTime = jsonObject.GetField("deletionRequestSuccessTime").str;
				}

				if (jsonObject.HasField("deletionRequestReceivedTime"))
				{
					_deletionRequestReceivedTime = jsonObject.GetField("deletionRequestReceivedTime").str;
				}

				if (jsonObject.HasField("isDeletionRequestPendingToBeSent"))
				{
					bool.TryParse(jsonObject.GetField("isDeletionRequestPendingToBeSent").str, out _isDeletionRequestPendingToBeSent);
				}

				// opt out

				if (jsonObject.HasField("userEmailChosen"))
				{
					bool.TryParse(jsonObject.GetField("userEmailChosen").str, out _userEmailChosen);
				}

				if (jsonObject.HasField("userOptedOut"))
				{
					bool.TryParse(jsonObject.GetField("userOptedOut").str, out _userOptedOut);
				}

				if (jsonObject.HasField("chosenOptOutReason"))
				{
					_chosenOptOutReason = jsonObject.GetField("chosenOptOutReason").str;
				}

				if (jsonObject.HasField("isOptInRewardToBeShown"))
				{
					bool.TryParse(jsonObject.GetField("isOptInRewardToBeShown").str, out _isOptInRewardToBeShown);
				}

				if (jsonObject.HasField("hasUserReadTerms"))
				{
					bool.TryParse(jsonObject.GetField("hasUserReadTerms").str, out _hasUserReadTerms);
				}

				if (jsonObject.HasField("chosenDeleteReason"))
				{
					_chosenDeleteReason = jsonObject.GetField("chosenDeleteReason").str;
				}

				if (jsonObject.HasField("isDeleteReasonChosen"))
				{
					bool.TryParse(jsonObject.GetField("isDeleteReasonChosen").str, out _isDeleteReasonChosen);
				}

				if (jsonObject.HasField("currentConsentStatus"))
				{
					bool.TryParse(jsonObject.GetField("currentConsentStatus").str, out _currentConsentStatus);
				}

				// Saved after every non-empty payload, so the file matches memory once
				// OnDataLoaded returns.
				SaveToFile();
			}
		}
		private void LoadFromFile()
		{
			string fileContent = Util.LoadTextFromFile(CCPA_FILE_NAME, true);
			if (!string.IsNullOrEmpty(fileContent))
			{
				JSONObject jsonObject = new JSONObject(fileContent);

				// Unlike OnDataLoaded, every key is read unconditionally, relying on the file
				// holding the full key set that SaveToFile writes.
				_userTicketId = jsonObject.GetField("userTicketId").str;
				_refIdSha = jsonObject.GetField("refIdSha").str;

				_retrievalRequestId = jsonObject.GetField("retrievalRequestId").str;
				_retrievalRequestStatus = jsonObject.GetField("retrievalRequestStatus").str;
				_retrievalRequestSuccessTime = jsonObject.GetField("retrievalRequestSuccessTime").str;
				int.TryParse(jsonObject.GetField("retrievalRequestSuccessCount").str, out _retrievalRequestSuccessCount);
				_firstRetrievalRequestAcceptTime = jsonObject.GetField("firstRetrievalRequestAcceptTime").str;
				bool.TryParse(jsonObject.GetField("isRetrievalRequestPendingToBeSent").str, out _isRetrievalRequestPendingToBeSent);
				_retrievalRequestCreatedTime = jsonObject.GetField("retrievalRequestCreatedTime").str;
				
				_deletionRequestId = jsonObject.GetField("deletionRequestId").str;
				// The file holds the enum's integer, not the native string; an unparsable value
				// becomes 0, which is Empty.
				int.TryParse(jsonObject.GetField("deletionRequestStatus").str, out int statusValue);
				_deletionRequestStatus = (AccountDeletionRequestStatus)statusValue;
				_deletionRequestSuccessTime = jsonObject.GetField("deletionRequestSuccessTime").str;
				_deletionRequestReceivedTime = jsonObject.GetField("deletionRequestReceivedTime").str;
				bool.TryParse(jsonObject.GetField("isDeletionRequestPendingToBeSent").str, out _isDeletionRequestPendingToBeSent);

				bool.TryParse(jsonObject.GetField("userEmailChosen").str, out _userEmailChosen);
				bool.TryParse(jsonObject.GetField("userOptedOut").str, out _userOptedOut);
				_chosenOptOutReason = jsonObject.GetField("chosenOptOutReason").str;
				bool.TryParse(jsonObject.GetField("isOptInRewardToBeShown").str, out _isOptInRewardToBeShown);
				bool.TryParse(jsonObject.GetField("hasUserReadTerms").str, out _hasUserReadTerms);
				_chosenDeleteReason = jsonObject.GetField("chosenDeleteReason").str;
				bool.TryParse(jsonObject.GetField("isDeleteReasonChosen").str, out _isDeleteReasonChosen);
				bool.TryParse(jsonObject.GetField("currentConsentStatus").str, out _currentConsentStatus);
			}
			else
			{
				// With no file content, the current defaults are written so later loads find every
				// key present.
				SaveToFile();
			}
		}

		private void SaveToFile()
		{
			JSONObject jsonObject = new JSONObject();
			jsonObject.AddField("userTicketId", _userTicketId);
			jsonObject.AddField("refIdSha", _refIdSha);

			jsonObject.AddField("retrievalRequestId", _retrievalRequestId);
			jsonObject.AddField("retrievalRequestStatus", _retrievalRequestStatus);
			jsonObject.AddField("retrievalRequestSuccessTime", _retrievalRequestSuccessTime);
			// Numbers and booleans are stored as strings; bool.ToString gives "True" or "False",
			// which bool.TryParse reads back.
			jsonObject.AddField("retrievalRequestSuccessCount", _retrievalRequestSuccessCount.ToString());
			jsonObject.AddField("firstRetrievalRequestAcceptTime", _firstRetrievalRequestAcceptTime);
			jsonObject.AddField("isRetrievalRequestPendingToBeSent", _isRetrievalRequestPendingToBeSent.ToString());
			jsonObject.AddField("retrievalRequestCreatedTime", _retrievalRequestCreatedTime);

			jsonObject.AddField("deletionRequestId", _deletionRequestId);
			// Written as the integer value so LoadFromFile can cast it straight back to the enum.
			jsonObject.AddField("deletionRequestStatus", ((int)_deletionRequestStatus).ToString());
			jsonObject.AddField("deletionRequestSuccessTime", _deletionRequestSuccessTime);
			jsonObject.AddField("deletionRequestReceivedTime", _deletionRequestReceivedTime);
			jsonObject.AddField("isDeletionRequestPendingToBeSent", _isDeletionRequestPendingToBeSent.ToString());

			jsonObject.AddField("userEmailChosen", _userEmailChosen.ToString());
			jsonObject.AddField("userOptedOut", _userOptedOut.ToString());
			jsonObject.AddField("chosenOptOutReason", _chosenOptOutReason);
			jsonObject.AddField("isOptInRewardToBeShown", _isOptInRewardToBeShown.ToString());
			jsonObject.AddField("hasUserReadTerms", _hasUserReadTerms.ToString());
			jsonObject.AddField("chosenDeleteReason", _chosenDeleteReason);
			jsonObject.AddField("isDeleteReasonChosen", _isDeleteReasonChosen.ToString());

			jsonObject.AddField("currentConsentStatus", _currentConsentStatus.ToString());

			Util.WriteTextToFile(CCPA_FILE_NAME, jsonObject.Print());
		}
	}
}
