using Library;
using System.IO;
using UnityEngine;
using Xunit;

public class PrivacyConsentTests : ServerValuesTest
{
	private static void Start(string country, string law)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "countryConfig.txt"), country);
		PrivateFields.SetStatic(typeof(UserWrapper), "privacyPolicyState", "");
		UserWrapper.ConsentStatus = "none";
		PrivacyPolicy.PrivacyPolicyAcceptedVersion = 0;
		PrivacyPolicy.ApplicablePrivacyLaw = law;
	}

	[Theory]
	[InlineData("de", "unknown", true)]
	[InlineData("de", "gdpr", true)]
	[InlineData("de", "", false)]
	[InlineData("nz", "gdpr", false)]
	public void ConsentIsAskedUnlessNoLawAppliesOrCountryIsExempt(string country, string law, bool ask)
	{
		Start(country, law);

		Assert.Equal(ask, PrivacyPolicy.RecheckAndTriggerPrivacyPolicy());
	}

	[Theory]
	[InlineData("20", true)]
	[InlineData("13", false)]
	public void AdultAgeRangeAcceptsAtOnceYoungerOnesStillAsk(string ageMin, bool accepted)
	{
		Start("us", "ccpa");
		ServerValues.Controller();

		PrivacyPolicy.UpdateAgeRange(new JSONObject("{\"cmin\":\"" + ageMin + "\",\"cmax\":\"99\"}"));

		Assert.Equal(accepted, PrivacyPolicy.IsCurrentPrivacyAccepted());
		Assert.Equal(!accepted, PrivacyPolicy.RecheckAndTriggerPrivacyPolicy());
	}
}
