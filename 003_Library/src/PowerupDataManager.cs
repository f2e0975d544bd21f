/*
 * Looks up prices and owned counts for the powerup types, grants powerups, and handles buying them
 * for cash, with analytics counters sent on each purchase. Counts and grants are read and written
 * through Game, prices come from Runtime, and the cash balance goes through Economy.
 * PowerupPurchased combines the price lookup, the grant and the count lookup in that order.
 * ArePowerupsUnlocked gates the initial grants and the daily free-reward choice. A PlayerPrefs
 * flag makes the starter grant run at most once per install.
 */
using UnityEngine;

public class PowerupDataManager
{
    public const int POWERUP_GRANT_VALUE_FOR_STORE_SCREEN = 3;
    public const int POWERUP_START_COUNT = 3;
    public const int POWERUP_START_COUNT_PLP = 1;
    /// <summary>
    /// When IAP pricing is on, SuperSwap, WordRadar and Alliance read slots 1, 2 and 0 of
    /// Runtime.PowerupPrices. Otherwise each reads its own Runtime price. Booster ignores the IAP
    /// flag and always costs LeaderboardBoosterCost.
    /// </summary>
    public static int GetPowerupPurchaseValue(PowerupTypes powerupType)
    {
        int value = 0;
        switch (powerupType)
        {
            case PowerupTypes.SuperSwap:
                if (LocalSessionDataManager.IsIapPricingEnabled())
                {
                    value = Runtime.PowerupPrices[1];
                }
                else
                {
                    value = Runtime.SuperswapPowerupPrice;
                }
                break;
            case PowerupTypes.WordRadar:
                if (LocalSessionDataManager.IsIapPricingEnabled())
                {
                    value = Runtime.PowerupPrices[2];
                }
                else
                {
                    value = Runtime.WordradarPowerupPrice;
                }
                break;
            case PowerupTypes.Alliance:
                if (LocalSessionDataManager.IsIapPricingEnabled())
                {
                    value = Runtime.PowerupPrices[0];
                }
                else
                {
                    value = Runtime.AlliancePowerupPrice;
                }
                break;
            case PowerupTypes.Booster:
                value = Runtime.LeaderboardBoosterCost;
                break;
            // An unknown type is logged and priced at 0, so a caller subtracting this value spends
            // nothing.
            default:
                Logger.LogError(LogFilter.Powerups,
                    "Wrong powerup type passed. Please fix the issue. :" + powerupType.ToString());
                break;
        }

        return value;
    }

    /// <summary>
    /// Reads the owned count from Game for the type, returning 0 after logging an error for an
    /// unknown type.
    /// </summary>
    public static int GetPowerupCount(PowerupTypes powerupType)
    {
        int count = 0;
        switch (powerupType)
        {
            case PowerupTypes.SuperSwap:
                count = Game.PowerupSuperSwapCount;
                break;
            case PowerupTypes.WordRadar:
                count = Game.PowerupWordRadarCount;
                break;
            case PowerupTypes.Alliance:
                count = Game.PowerupAllianceCount;
                break;
            case PowerupTypes.Booster:
                count = Game.BoosterCount;
                break;
            default:
                Logger.LogError(LogFilter.Powerups,
                    "Wrong powerup type passed. Please fix the issue. :" + powerupType.ToString());
                break;
        }

        return count;
    }

    /// <summary>
    /// With this threshold at 0, any turn count of 0 or more counts as unlocked.
    /// </summary>
    public static int MIN_MOVES_TO_SHOW_POWERUPS = 0;
    public static int MIN_MOVES_TO_SHOW_POWERUPS_FTUE = 9;

    public static bool ArePowerupsUnlocked()
    {
        if (Game.TotalTurnCount < MIN_MOVES_TO_SHOW_POWERUPS)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Passes powerupCountToAdd straight to the matching Game add method, with no check on its
    /// sign. An unknown type is logged and adds nothing.
    /// </summary>
    public static void AddPowerups(PowerupTypes powerupType, int powerupCountToAdd)
    {
        switch (powerupType)
        {
            case PowerupTypes.SuperSwap:
                Game.AddSuperSwapPowerups(powerupCountToAdd);
                break;
            case PowerupTypes.WordRadar:
                Game.AddWordRadarPowerups(powerupCountToAdd);
                break;
            case PowerupTypes.Alliance:
                Game.AddAlliancePowerups(powerupCountToAdd);
                break;
            case PowerupTypes.Booster:
                Game.AddBoosterPowerups(powerupCountToAdd);
                break;
            default:
                Logger.LogError(LogFilter.Powerups,
                    "Wrong powerup type passed. Please fix the issue. :" + powerupType.ToString());
                break;
        }
    }

    /// <summary>
    /// Charges the current price, then grants POWERUP_GRANT_VALUE_FOR_STORE_SCREEN (3) of the type
    /// and refreshes the economy display before sending tracking events.
    /// </summary>
    public static void PowerupPurchased(PowerupTypes powerupType)
    {
        Economy.SubtractCash(GetPowerupPurchaseValue(powerupType));
        AddPowerups(powerupType, POWERUP_GRANT_VALUE_FOR_STORE_SCREEN);
        GameEvents.RaiseOnRefreshEconomyWithAnim();

        // Any type other than SuperSwap or WordRadar, Booster included, is reported as "alliance".
        var powerupCategory = "";
        if (powerupType == PowerupTypes.SuperSwap)
        {
            powerupCategory = "super_swap";
        }
        else if (powerupType == PowerupTypes.WordRadar)
        {
            powerupCategory = "word_radar";
        }
        else
        {
            powerupCategory = "alliance";
        }

        // Read after the grant, so a player who owned 2 reports 5.
        var powerupCount = "" + GetPowerupCount(powerupType);
        var powerupItemName = string.Empty;
        if (powerupType == PowerupTypes.SuperSwap)
        {
            powerupItemName = "super_swap";
        }
        else if (powerupType == PowerupTypes.WordRadar)
        {
            powerupItemName = "word_radar";
        }
        else
        {
            powerupItemName = "alliance";
        }
        
        // TotalCash is read after the subtraction, so it reports the balance left after paying.
        // The price is looked up a second time for the amount spent.
        Track.TrackCounter("cash", "spend", "powerups", powerupCategory, "" + Economy.TotalCash,
            "" + GetPowerupPurchaseValue(powerupType));
        Track.TrackCounter(powerupItemName, "purchase", "", "", powerupCount,
            "" + POWERUP_GRANT_VALUE_FOR_STORE_SCREEN);
        Game.LifetimeCoinSpent = true;
    }

    /// <summary>
    /// Gives the initial cash only when ArePowerupsUnlocked returns true. This method does not
    /// guard against granting more than once.
    /// </summary>
    public static void GrantCoinsWhenPowerupAreUnlocked()
    {
        if (ArePowerupsUnlocked())
        {
            Logger.Log(LogFilter.Powerups, "Auto granting the initial cash");
            Economy.RewardInitialCash();
            GameEvents.RaiseOnRefreshEconomyWithAnim();
        }
    }

    public static void GrantPowerupsAfterUnlock()
    {
        // The PlayerPrefs key makes this a one-time step: after the first unlocked call, later
        // calls do nothing.
        if (ArePowerupsUnlocked() && !PlayerPrefs.HasKey("POWERUPS_COUNT_INITIALIZED"))
        {
            // Only a fresh player with no turns and no SuperSwap or WordRadar powerups gets the
            // starter grant. Alliance and Booster counts are not checked.
            if (Game.TotalTurnCount == 0
                && Game.PowerupSuperSwapCount == 0
                && Game.PowerupWordRadarCount == 0)
            {

                // Example: when the level progression feature is on, each of the two types gets 1;
                // otherwise each gets 3.
                var powerupCountToGrant = LevelProgressionManager.IsFeatureOn
                    ? POWERUP_START_COUNT_PLP
                    : POWERUP_START_COUNT;
                AddPowerups(PowerupTypes.SuperSwap, powerupCountToGrant);
                AddPowerups(PowerupTypes.WordRadar, powerupCountToGrant);
                GameEvents.RaiseOnGameInitialised();
            }

            // The flag is stored even when the starter grant was skipped, so a player who already
            // has progress never gets it on a later call.
            PlayerPrefs.SetInt("POWERUPS_COUNT_INITIALIZED", 1);
            PlayerPrefs.Save();
        }
    }

    public static void SetFreeRewardPowerupType()
    {
        if (!ArePowerupsUnlocked())
        {
            return;
        }

        // The type is chosen again only once the stored end-of-day timestamp has passed, so the
        // choice holds until that time.
        var currentTs = PSUtil.GetCurrentTimestamp();
        if (currentTs > Game.FreePowerupEodTs)
        {
            // Picks among every PowerupTypes value, Booster included, by drawing a random position
            // in the enum's value list.
            var powerupTypes = System.Enum.GetValues(typeof(PowerupTypes));
            var maxRange = powerupTypes.Length - 1;
            var selectedPowerupType = (PowerupTypes)(powerupTypes.GetValue(PSUtil.getRandomIntInRange(0, maxRange)));

            // Stores the new end-of-day deadline together with the chosen type, so later calls the
            // same day keep this choice.
            Game.SetFreePowerupEodTime(PSUtil.GetEODTimestamp());
            Game.SetFreePowerupGrantType(selectedPowerupType);
        }
    }

    public static PowerupTypes GetPowerupReward()
    {
        // The upper bound is 3 when the Alliance powerup is unlocked and 2 otherwise, which widens
        // the range to include Alliance.
        var index = PSUtil.getRandomIntInRange(0, PowerupManager.CheckIfAlliancePowerupUnlocked() ? 3 : 2);
        switch (index)
        {
            case 0:
                return PowerupTypes.SuperSwap;
            case 1:
                return PowerupTypes.WordRadar;
            case 2:
                return PowerupTypes.Alliance;
        }

        // Any index the switch does not match falls back to SuperSwap.
        return PowerupTypes.SuperSwap;
    }
}
