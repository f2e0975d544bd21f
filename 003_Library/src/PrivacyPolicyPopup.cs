/*
 * Privacy consent popup with three footer views, shown one at a time. Initialize sorts the stored
 * country into "us" or "others", records a ccpa or gdpr view event and opens the accept view.
 * Country and age selections are sent to Library.PrivacyPolicy and decide the next view.
 * Accepting, or an age range starting at 16, closes the popup.
 */
using Newtonsoft.Json;
using WellaLor;
using UnityEngine;
using Button = UnityEngine.UI.Button;
using TMPro;

public class PrivacyPolicyPopup : PopupScreen
{
    private const string GDPR_PRIVACY_POLICY_URL = "https://obsario.in/privacy";

    [SerializeField] private TMP_Text privacyAcceptDescriptionText;

    [SerializeField] private GameObject countrySelectionFooter;

    [SerializeField] private GameObject ageSelectionFooter;

    [SerializeField] private GameObject privacyAcceptFooter;
    private string country;

    /// <summary>
    /// Any non-empty code other than "us" becomes "others". A null or empty code is passed through
    /// as it is.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        var countryCode = Library.PrivacyPolicy.GetCountry();

        if (!string.IsNullOrEmpty(countryCode) && !countryCode.Equals("us"))
    {
            countryCode = "others";
        }

        Init(countryCode);

        return base.Initialize(parameters);
    }

    /// <summary>
    /// Anything that is not exactly "us" is tracked as gdpr, including "others", null and empty.
    /// </summary>
    public void Init(string country)
    {
        this.country = country;

        if ("us".Equals(country))
        {
            Track.TrackCounter("dialog", "", "", "ccpa", "view", "", "", "", "");
        }
        else
        {
            Track.TrackCounter("dialog", "", "", "gdpr", "view", "", "", "", "");
        }

        // Whatever the country, the first view shown is always the accept screen.
        ShowPrivacyPolicy();
    }

    private void ShowPrivacyPolicy()
    {
        UpdatePopup(SCREENS.PRIVACY_ACCEPT);
    }

    /// <summary>
    /// Hides all footers first, so exactly one is visible after a switch.
    /// </summary>
    private void UpdatePopup(SCREENS screen)
    {
        HideAllViews();
        switch (screen)
        {
            case SCREENS.COUNTRY_SELECT:
                countrySelectionFooter.SetActive(true);
                break;
            case SCREENS.AGE_SELECT:
                ageSelectionFooter.SetActive(true);
                break;
            case SCREENS.PRIVACY_ACCEPT:
                privacyAcceptDescriptionText.text =
                    "By clicking ACCEPT, you\n agree to our updated \n <color=#09b261>Privacy policy</color>";
                privacyAcceptFooter.SetActive(true);
                var privacyPolicyLink = privacyAcceptFooter.GetComponentInChildren<TMP_HyperLink>();
                privacyPolicyLink.Setup(GDPR_PRIVACY_POLICY_URL);
                break;
        }
    }

    private void HideAllViews()
    {
        countrySelectionFooter.SetActive(false);
        ageSelectionFooter.SetActive(false);
        privacyAcceptFooter.SetActive(false);
    }

    /// <summary>
    /// A null country throws on Equals. Only after the update call does "us" lead to age selection,
    /// while every other country goes straight to the accept screen.
    /// </summary>
    public void SelectCountry(string country)
    {
        var data = new JSONObject();
        data.AddField("cc", country);
        Library.PrivacyPolicy.UpdateCountry(data);
        this.country = country;
        if (country.Equals("us"))
        {
            UpdatePopup(SCREENS.AGE_SELECT);
        }
        else
        {
            UpdatePopup(SCREENS.PRIVACY_ACCEPT);
        }
    }

    /// <summary>
    /// Expects "min-max". For example, "13-15" sends cmin "13" and cmax "15" and then shows the
    /// accept screen. Input without a dash throws IndexOutOfRangeException when reading temp[1].
    /// </summary>
    public void SelectAge(string ageRange)
    {
        var temp = ageRange.Split('-');
        var data = new JSONObject();
        data.AddField("cmin", temp[0]);
        data.AddField("cmax", temp[1]);
        Library.PrivacyPolicy.UpdateAgeRange(data);

        // A minimum of exactly "16" closes the popup without showing the accept screen or calling
        // AcceptPrivacyPolicy.
        if (temp[0] != "16")
        {
            UpdatePopup(SCREENS.PRIVACY_ACCEPT);
        }
        else
        {
            CheckHide();
        }
    }

    public void AcceptPrivacyPolicy()
    {
        Library.PrivacyPolicy.AcceptPrivacyPolicy();
        CheckHide();
    }

    /// <summary>
    /// Left empty so the device back button cannot dismiss the popup. The user has to pick a choice
    /// that ends in CheckHide.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
        // no-op.
    }

    private enum SCREENS
    {
        COUNTRY_SELECT,
        AGE_SELECT,
        PRIVACY_ACCEPT
    }
}
