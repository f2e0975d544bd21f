/// <summary>
/// Place all non game specific variables starting with "PSPN"
/// </summary>
public class PSPNEligibilitiesAndTriggers
{
    public static bool IsEligibleForQuestCenterChanges {
        get {
            // Passes when install age reaches the configured minimum; a minimum of 1000 switches
            // the age check off entirely.
            bool isDaysSinceInstallEligible =  Game.DaysSinceInstall >= Runtime.PSPNMinimumDaysSinceInstall || Runtime.PSPNMinimumDaysSinceInstall == 1000;
            // Setting 0 admits only non-payers, 1 only payers and 2 everyone; any other value
            // fails.
            bool isPayerNonPayerEligible = (Runtime.PSPNPayerNonPayer == 0 && !Game.IsPayer) || (Runtime.PSPNPayerNonPayer == 1 && Game.IsPayer) || Runtime.PSPNPayerNonPayer == 2;
            return isDaysSinceInstallEligible && isPayerNonPayerEligible;
        }
    }
}
