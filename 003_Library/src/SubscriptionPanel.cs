/*
 * Shows a subscription banner that switches between the monthly and yearly offers, and starts the
 * purchase when the banner is tapped. init reads LastBannerView. "M" shows the monthly offer with
 * bonus[0] and stores "Y"; any other value shows the yearly offer with bonus[1] and stores "M", so
 * consecutive inits alternate. The tap handler uses the product ID chosen by init, so init has to
 * run first.
 */
using System;
using WELREREN;
using System.Collections.Generic;
using UnityEngine;

public class SubscriptionPanel : MonoBehaviour
{
    public WELRERENText joiningBonusText, price;
    private const string BONUS_TEXT = "and %QTY% Coins joining bonus";
    private const string BUTTON_TEXT = "</size><size=35><color=#ffffffcc> /%DURATION%";

    private string subscriptionID = "";

    public void init()
    {
        List<int> bonus = Runtime.SubsJoiningBonus;        

        if (CheckIfMonthlySubscriptionToShow())
        {
            joiningBonusText.text = BONUS_TEXT.Replace("%QTY%", bonus[0].ToString());
            subscriptionID = IAPPackageTypes.CoinsSubscriptionMonthly.ToString();
            SubscriptionDataManager.LastBannerView = "Y";

            // BUTTON_TEXT closes the size-50 tag and opens a smaller, tinted span for the "/month"
            // suffix, which the trailing tags then close.
            price.text = "<size=50>" + IAPManager.SubscriptionPackages[subscriptionID].price +
                BUTTON_TEXT.Replace("%DURATION%", "month") + "</color></size>";
        }
        else
        {
            joiningBonusText.text = BONUS_TEXT.Replace("%QTY%", bonus[1].ToString());
            subscriptionID = IAPPackageTypes.CoinsSubscriptionYearly.ToString();
            SubscriptionDataManager.LastBannerView = "M";

            price.text = "<size=50>" + IAPManager.SubscriptionPackages[subscriptionID].price +
                BUTTON_TEXT.Replace("%DURATION%", "year") + "</color></size>";
        }
    }

    public void SubscriptionPanelClicked()
    {
        SoundController.data.playTap();        

        if (!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
        }
        else
        {
            if (Util.CurScreen == (int)ScreenTypes.Store)
            {
                Track.TrackCounter("dialog", "", "", "store", "subscription_banner");
            }
            else
            {
                Track.TrackCounter("main", "footer", "game", "subscription_banner");
            }

            Debug.LogError(subscriptionID);

            // Clearing the event before subscribing drops handlers added by earlier taps, so
            // PostSubscriptionPurchased runs once per successful purchase.
            IAPManager.subscriptionPurchaseSuccessful = null;
            IAPManager.subscriptionPurchaseSuccessful += PostSubscriptionPurchased;

            bool buyResult = IAPManager.BuyProductID(subscriptionID);

            if (!buyResult)
            {
                Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
            }
        }
    }

    private bool CheckIfMonthlySubscriptionToShow()
    {
        return SubscriptionDataManager.LastBannerView == "M";
    }

    /// <summary>
    /// When the daily login rewards experiment is on, clears the auto-pop flag and rechecks the
    /// rewards. It then opens the store on its rewards section, or notifies the store if it is
    /// already showing.
    /// </summary>
    private void PostSubscriptionPurchased()
    {
        if (Experiments.DailyLoginRewards != 0)
        {
            SubscriptionDataManager.DlrAutoPopped = false;
            DailyLoginRewardsManager.Instance.CheckAndSetRewards();
        }

        if (Util.CurScreen != (int)ScreenTypes.Store)
        {
            UIController.instance.ShowStoreScreen(null, "carousel", "rewards");
        }
        else
        {
            StoreScreenV3.RaiseOnSubscriptionSuccessfullyAvailed("", "rewards");
        }
    }
}
