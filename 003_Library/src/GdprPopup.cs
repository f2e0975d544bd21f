/*
 * Shows a consent popup once per install, unless the player's country is in an excluded list, and
 * records the acceptance in PlayerPrefs so later starts keep it hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class GdprPopup : MonoBehaviour
{
    [SerializeField] private GameObject popupContainer;
    private const string PLAYERPREF_KEY_SEEN_GDPR_POPUP = "GDPR_POPUP_SEEN";
    private const string GDPR_PRIVACY_POLICY_URL = "https://studio.example/privacy";
    /// <summary>
    /// Lowercase country codes, filled in the constructor, for which the popup is skipped; the
    /// match against Game.Country is exact and case-sensitive.
    /// </summary>
    private readonly List<string> _excludedCountryList;
    public bool ShowGdprRequirement {
        get {
            string userCountry = Game.Country;
            // A null or empty country counts as not excluded, so the popup is required.
            if (!string.IsNullOrEmpty(userCountry) && _excludedCountryList.Contains(userCountry)) {
                return false;
            }
            return true;
        }
    }
    
    public GdprPopup()
    {
        _excludedCountryList = new List<string>();
        _excludedCountryList.Add("us");
        _excludedCountryList.Add("ng");
        _excludedCountryList.Add("au");
        _excludedCountryList.Add("in");
        _excludedCountryList.Add("ca");
        _excludedCountryList.Add("nz");
    }

    public void Start() {
        if ((!PlayerPrefs.HasKey(PLAYERPREF_KEY_SEEN_GDPR_POPUP)) && ShowGdprRequirement)
        {
            Track.TrackCounter("dialog", "", "", "gdpr", "view");
            popupContainer.SetActive(true);
            // Expects a TMP_HyperLink among the children and points it at the privacy policy
            // address.
            TMP_HyperLink linkScript = base.GetComponentInChildren<TMP_HyperLink>();
            linkScript.Setup(GDPR_PRIVACY_POLICY_URL);
        }
        else
        {
            popupContainer.SetActive(false);
        }
    }
    
    public void OnOkClick() {
        Track.TrackCounter("dialog", "", "", "gdpr", "accept");
        if (!PlayerPrefs.HasKey(PLAYERPREF_KEY_SEEN_GDPR_POPUP))
        {
            PlayerPrefs.SetInt(PLAYERPREF_KEY_SEEN_GDPR_POPUP, 1);
        }
        
        popupContainer.SetActive(false);
    }
}
