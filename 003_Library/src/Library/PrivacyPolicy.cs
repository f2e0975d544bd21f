/*
 * Tracks whether the user has accepted the current privacy policy version and decides when the
 * privacy popup is needed, using static state that other code reads and sets through the public
 * properties. CheckAndRequestForPrivacyStatus asks the login server for the privacy status while
 * the applicable law is still unknown. UpdateCountry and UpdateAgeRange take JSON replies, record
 * tracking counters and pass the values to UserWrapper. Acceptance, whether from
 * AcceptPrivacyPolicy or from an age range that does not start at 0 or 13, sets the accepted
 * version, raises the consent event and saves user data. RecheckAndTriggerPrivacyPolicy combines
 * these checks to report whether the popup should open.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Library
{
    public class PrivacyPolicy
    {
        private const string PLAYERPREF_SCREEN_TRIGGERED = "privacy_policy_trigger";
        private const string PRIVACY_POLICY_ANDROID_CLASS = "com.eldavex.wordpal.PrivacyPolicy";
        public const string COUNTRY_US = "us";
        public const string COUNTRY_OTHERS = "others";
        private const string LAW_NONE = "";
        /// <summary>
        /// While the law equals this value, CheckAndRequestForPrivacyStatus keeps asking the
        /// server. Once it holds any other value, that method stops sending requests.
        /// </summary>
        private const string LAW_UNKNOWN = "unknown";
        /// <summary>
        /// Acceptance counts only when the stored version equals this number. Raising it makes
        /// users who accepted an older version count as not accepted.
        /// </summary>
        public const int PRIVACY_VERSION = 1;

        private static string privacyVersionChecked = "0";
        private static string applicablePrivacyLaw = LAW_UNKNOWN;
        private static int privacyPolicyAcceptedVersion = 0;
        /// <summary>
        /// Countries in this list never need acceptance, and this check runs before the law check.
        /// Matching is exact and case-sensitive.
        /// </summary>
        private static readonly List<string> ExcludedCountryList = new List<string>()
        {
            "ng","au","in","ca","nz"
        };
        private static string trackAge = "";

        public static string PrivacyVersionChecked { get => privacyVersionChecked; set => privacyVersionChecked = value; }
        public static string ApplicablePrivacyLaw { get => applicablePrivacyLaw; set => applicablePrivacyLaw = value; }
        public static int PrivacyPolicyAcceptedVersion { get => privacyPolicyAcceptedVersion; set => privacyPolicyAcceptedVersion = value; }

        private static void CheckAndTriggerPrivacyPolicy()
        {
        }

        /// <summary>
        /// True only when the topmost base screen's runtime type is exactly PrivacyPolicyPopup, not
        /// a subclass.
        /// </summary>
        private static bool IsPrivacyPolicyPopupOpen
        {
            get
            {
                var screen = PSScreenManager.GetTopMostBaseScreen();
                if (screen != null)
                {
                    return screen.GetType() == typeof(PrivacyPolicyPopup);
                }

                return false;
            }
        }


        /// <summary>
        /// Returns true only when acceptance is required, not yet given and the popup is not
        /// already open. The open-popup check stops a second popup from being shown.
        /// </summary>
        public static bool RecheckAndTriggerPrivacyPolicy()
        {
             // A saved "accepted" state is copied into the version first, so the following check
             // already sees it.
             if (UserWrapper.PrivacyPolicyState == "accepted")
                {
                    SetPrivacyPolicyAcceptedVersion();
                    UserWrapper.SaveUserData();
                }

            if (IsCurrentPrivacyAccepted() || !IsPrivacyAcceptanceRequired())
            {
                // The consent event is raised only while no consent status is recorded yet.
                if (String.IsNullOrEmpty(UserWrapper.ConsentStatus))
                {
                    GameEvents.RaiseOnUserConsentUpdated(true, "");
                }

                return false;
            }
            else if (IsPrivacyPolicyPopupOpen)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private static void TriggerPrivacyPolicyScreen(string country)
        {
            PSScreenManager.ShowPopup<PrivacyPolicyPopup>();
        }

        /// <summary>
        /// Any country value other than "us" takes the GDPR tracking branch.
        /// </summary>
        public static void UpdateCountry(JSONObject j)
        {
            var country = j.GetField("cc").str;
            Track.TrackCounter("dialog", "", "", "ask_country", country, "", "", "", "");

            UserWrapper.UpdateCountry(country);

            if (country.Equals(COUNTRY_US))
            {
                Track.TrackCounter("dialog", "", "", "ask_age", "view", "", "", "", "");
            }
            else
            {
                Track.TrackCounter("dialog", "", "", "gdpr", "view", "", "", "", "");
            }
        }

        public static void UpdateAgeRange(JSONObject j)
        {
            var ageMin = j.GetField("cmin").str;
            var ageMax = j.GetField("cmax").str;

            // For example, a minimum of "0" gives "12" and "13" gives "13". Every other minimum
            // gives "16".
            if (ageMin == "0")
            {
                trackAge = "12";
            }
            else if (ageMin == "13")
            {
                trackAge = "13";
            }
            else
            {
                trackAge = "16";
            }

            Track.TrackCounter("dialog", "", "", "ask_age", trackAge, "", "", "", "");

            UserWrapper.UpdateAgeRange(ageMin, ageMax);

            // The tracking key is built from the age bucket, for example "ccpa_13".
            Track.TrackCounter("dialog", "", "", "ccpa_" + trackAge, "view", "", "", "", "");

            // Only the "16" bucket is accepted automatically; the other buckets wait for
            // AcceptPrivacyPolicy.
            if (trackAge == "16")
            {
                PrivacyPolicyAccepted();
            }
        }

        public static void AcceptPrivacyPolicy()
        {
            // This uses Util.getCountry directly, so the demo override in GetCountry does not
            // change the tracking branch. An empty result falls back to the user's chosen country.
            var country = Util.getCountry();
            if (string.IsNullOrEmpty(country))
            {
                country = UserWrapper.ChosenCountry;
            }

            if (country.Equals(COUNTRY_US))
            {
                Track.TrackCounter("dialog", "", "", "ccpa", "accept", "", "", "", "");
            }
            else
            {
                Track.TrackCounter("dialog", "", "", "gdpr", "accept", "", "", "", "");
            }

            PrivacyPolicyAccepted();
        }

        /// <summary>
        /// The version is set before the event is raised, so handlers calling
        /// IsCurrentPrivacyAccepted already get true.
        /// </summary>
        private static void PrivacyPolicyAccepted()
        {
            SetPrivacyPolicyAcceptedVersion();
            GameEvents.RaiseOnUserConsentUpdated(true, "");
            UserWrapper.SaveUserData();

            UIController.instance.CCPAv3GrantMopubConsent("");
        }

        public static bool IsCurrentPrivacyAccepted()
        {
            return privacyPolicyAcceptedVersion == PRIVACY_VERSION;
        }

        private static void SetPrivacyPolicyAcceptedVersion()
        {
            privacyPolicyAcceptedVersion = PRIVACY_VERSION;
        }

        public static string GetCountry()
        {
            var country = Util.getCountry();
            var demoCountry = Util.GetDemoCountry();
            Debug.Log("Country passed ahead: " + demoCountry);
            // The demo country wins only when it is non-empty and is not a single NUL character.
            if (!String.IsNullOrEmpty(demoCountry) && demoCountry != "\0")
            {
                country = demoCountry;
            }

            return country;
        }

        public static bool IsPrivacyAcceptanceRequired()
        {
            var country = GetCountry();
            if (ExcludedCountryList.Contains(country))
            {
                return false;
            }

            if (applicablePrivacyLaw == LAW_NONE)
            {
                return false;
            }

            return true;
        }

        public static void CheckAndRequestForPrivacyStatus()
        {
            if (IsCurrentPrivacyAccepted() ||
                applicablePrivacyLaw != LAW_UNKNOWN ||
                !IsPrivacyAcceptanceRequired())
            {
                return;
            }

            // The request carries an empty data object under "d", with the command fields beside
            // it.
            JSONObject data = new JSONObject();
            JSONObject j = new JSONObject();
            j.AddField("d", data);
            j.AddField("c", "ip");
            j.AddField("a", "privacy");

            var conn = ConnectionWrapper.Conn;
            conn.SendRequest(PSConstants.LOGIN_SERVER_REST, j, null, true);
        }
    }
}
