/*
 * Shows a popup that sells one store coin package. Initialize first picks a package from the
 * player type and install age in PackageSet. DailyIapSetUp then computes a ten-day window from the
 * install age. SetUpData fills the price, coin and bonus texts and stores the product id and coin
 * reward in static fields. The buy button checks connectivity and a 50,000 cash ceiling, registers
 * GrantCoinsAfterPurchase as the purchase success handler and starts the purchase; that handler
 * adds the coins and sets the session flag that PayerIapSetup reads on later shows.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using WELREREN;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;


public class IapBubblePopup : PopupScreen
{
    [SerializeField]
    private WELRERENText buttonText;

    [SerializeField]
    private WELRERENText coinCountText;

    [SerializeField]
    private WELRERENText discountTag;

    [SerializeField]
    private GameObject discountTagRibbon;

    [SerializeField]
    private GameObject panel;

    /// <summary>
    /// Appended after the coin count; the rich-text size tag shrinks the word, so 250 becomes "250
    /// &lt;size=45&gt;COINS".
    /// </summary>
    private string coins = " <size=45>COINS";

    private string moreTag = "% <size=45>MORE";

    [SerializeField]
    private WELRERENImage bgOverlay;

    [SerializeField]
    private GameObject coinPrefab;

    /// <summary>
    /// minDays, maxDays, rewardValue and prodId are static, so every instance shares them and they
    /// keep the values from the last setup.
    /// </summary>
    static int minDays;

    static int maxDays;

    static int rewardValue;

    static string prodId;

    private const string COIN_LIMIT_TEXT = "You have reached your limit!";

    private IAPPackage bubbleIapPackage;

    private static string successText = "SUCCESS! You have received %QTY% coins";

    public static string trackC = "current";

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel, bgOverlay);
    }

    /// <summary>
    /// Order matters: PackageSet picks bubbleIapPackage, DailyIapSetUp sets maxDays, and
    /// SetUpData's branches read both.
    /// </summary>
    public override BaseScreen Initialize(params object[] parameters)
    {
        PackageSet();
        DailyIapSetUp();
        SetUpData();
        return base.Initialize(parameters);
    }

    private void SetUpData()
    {
        if (Game.IsPayer)
        {
            PayerIapSetup();
        }
        else if (!Game.IsPayer && Game.IsSubscriber)
        {
            OnlySubscribeSetup();
        }
        else
        {
            NonPayerIapSetup();
        }
        // Substring(1) drops the first character, such as a leading currency sign, so "$1.99" is
        // logged as "1.99"; this needs a non-empty price string.
        Track.TrackCounter("dialog", "", trackC, "bubble_iap", "view", rewardValue.ToString(), bubbleIapPackage.dollarPrice.Substring(1).Trim(), "", "");
    }

    /// <summary>
    /// Sets minDays to the largest odd multiple of 5 not above the install age (-5 before day 5)
    /// and maxDays ten later: day 12 gives num 2 and remainder 2, so 5..15; day 15 gives num 3,
    /// odd, so 15..25; day 20 gives 15..25.
    /// </summary>
    public void DailyIapSetUp()
    {
        int daysSinceInstall = Game.DaysSinceInstall;
        int num = daysSinceInstall / 5;
        if (num % 2 != 0)
        {
            minDays = daysSinceInstall - daysSinceInstall % 5;
            maxDays = minDays + 10;
        }
        else if (daysSinceInstall % 5 != 0)
        {
            minDays = daysSinceInstall - daysSinceInstall % 5 - 5;
            maxDays = minDays + 10;
        }
        else
        {
            minDays = daysSinceInstall - 5;
            maxDays = minDays + 10;
        }
    }

    public void PayerIapSetup()
    {
        // A non-empty id means a package is stored for this payer; an empty one falls back to the
        // package PackageSet chose at index 1.
        string str = BubblePopDataManager.ProdIdForIapPackage();
        if (str != "")
        {
            bubbleIapPackage = IAPManager.GetCoinPackageFromId(str);
            discountTagRibbon.SetActive(false);
            buttonText.text = bubbleIapPackage.price;
            prodId = bubbleIapPackage.productId;
            rewardValue = bubbleIapPackage.grantValue;
            coinCountText.text = bubbleIapPackage.grantValue + coins;
            // Counts repeat shows of the same package once a purchase from this popup has set the
            // session flag.
            if (LocalSessionDataManager.IapPackageBoughtFromBubble)
            {
                BubblePopDataManager.totalSameIapPackageShow++;
            }
        }
        else
        {
            discountTagRibbon.SetActive(false);
            buttonText.text = bubbleIapPackage.price;
            prodId = bubbleIapPackage.productId;
            rewardValue = bubbleIapPackage.grantValue;
            coinCountText.text = bubbleIapPackage.grantValue + coins;
        }
    }

    /// <summary>
    /// Picks by position in BubblePopIapId's enumeration order: index 0 for non-paying
    /// non-subscribers up to day 15, index 1 for payers with no stored id or subscribers who have
    /// not paid, index 2 for non-paying non-subscribers from day 16. A payer with a stored id
    /// matches nothing here, because PayerIapSetup looks that package up by id.
    /// </summary>
    public void PackageSet()
    {
        int num = 0;
        foreach (KeyValuePair<string, IAPPackage> item in IAPManager.BubblePopIapId)
        {
            if (num == 0 && !Game.IsPayer && !Game.IsSubscriber && Game.DaysSinceInstall <= 15)
            {
                bubbleIapPackage = item.Value;
                break;
            }
            if (num == 1 && ((Game.IsPayer && BubblePopDataManager.ProdIdForIapPackage() == "") || (Game.IsSubscriber && !Game.IsPayer)))
            {
                bubbleIapPackage = item.Value;
                break;
            }
            if (num == 2 && Game.DaysSinceInstall >= 16 && !Game.IsPayer && !Game.IsSubscriber)
            {
                bubbleIapPackage = item.Value;
                break;
            }
            num++;
        }
    }

    public void OnlySubscribeSetup()
    {
        discountTagRibbon.SetActive(false);
        buttonText.text = bubbleIapPackage.price;
        prodId = bubbleIapPackage.productId;
        coinCountText.text = bubbleIapPackage.grantValue + coins;
        rewardValue = bubbleIapPackage.grantValue;
    }

    public void NonPayerIapSetup()
    {
        // Days 5 to 15 show the package as it is; from day 16 a bonus grows with the ten-day
        // window.
        if (Game.DaysSinceInstall >= 5 && Game.DaysSinceInstall <= 15)
        {
            discountTagRibbon.SetActive(false);
            buttonText.text = bubbleIapPackage.price;
            prodId = bubbleIapPackage.productId;
            coinCountText.text = bubbleIapPackage.grantValue + coins;
            rewardValue = bubbleIapPackage.grantValue;
        }
        else if (Game.DaysSinceInstall >= 16)
        {
            // Gives 50 bonus coins per ten-day step past the 15..25 window: day 26 gives window
            // 25..35, num 3, num2 1, bonus 50; day 20 gives num2 0 and no bonus.
            int num = maxDays / 10;
            int num2 = num - 2;
            rewardValue = 50 * num2;
            prodId = bubbleIapPackage.productId;
            // The total is capped: with grant 200, bonus 50 and a cap of 220, rewardValue becomes
            // 220 instead of 250.
            if (BubblePopDataManager.PspnBubblePopMaxCapIap < rewardValue + bubbleIapPackage.grantValue)
            {
                rewardValue = BubblePopDataManager.PspnBubblePopMaxCapIap;
            }
            else
            {
                rewardValue = bubbleIapPackage.grantValue + rewardValue;
            }
            buttonText.text = bubbleIapPackage.price;
            coinCountText.text = rewardValue + coins;
            if (num2 > 0)
            {
                discountTagRibbon.SetActive(true);
                // Shows the percentage over a 200-coin base, so 250 coins gives (50*100)/200 = 25,
                // shown as "25% MORE"; integer division drops fractions.
                discountTag.text = ((rewardValue - 200) * 100 / 200) + moreTag;
            }
            else
            {
                discountTagRibbon.SetActive(false);
            }
        }
    }

    public void BuyCoinsButtonClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog", "", trackC, "bubble_iap", "click", rewardValue.ToString(), bubbleIapPackage.dollarPrice.Substring(1).Trim(), "", "");
        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet", null, 0);
        }
        else if (Economy.TotalCash + rewardValue > 50000)
        {
            CheckHide();
            UIController.instance.ShowToaster("You have reached your limit!", Toaster.Type.WARNING);
        }
        else
        {
            RunPlatformSpecificTask();
        }
    }

    private void RunPlatformSpecificTask()
    {
        // Clearing the delegate first leaves this popup's handler as the only subscriber, so a
        // handler from an earlier popup cannot also grant coins.
        IAPManager.packagePurchaseSuccessful = null;
        IAPManager.packagePurchaseSuccessful += new IAPManager.PackagePurchaseSuccessful(GrantCoinsAfterPurchase);
        if (!IAPManager.BuyProductID(prodId))
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.", null, 0);
        }
    }

    private void RunEditorSpecificTask()
    {
        GrantCoinsAfterPurchase(prodId);
    }

    private void GrantCoinsAfterPurchase(string productId)
    {
        // Logged before AddCash, so the balance field holds the total before the purchase.
        Track.TrackCounter("cash", "purchase", bubbleIapPackage.price.Substring(1).Trim(), bubbleIapPackage.dollarPrice.Substring(1).Trim(), Economy.TotalCash.ToString(), rewardValue.ToString(), "", "", "");
        CheckHide();
        // Grants the rewardValue computed at setup, not a value looked up from productId.
        UIController.instance.ShowCoinToaster(successText.Replace("%QTY%", rewardValue.ToString()), CoinToaster.Type.COINS, 2f, false, false);
        Economy.AddCash(rewardValue);
        // PayerIapSetup reads this flag on later shows to count repeat displays.
        LocalSessionDataManager.IapPackageBoughtFromBubble = true;
    }

    public void CloseButtonClicked()
    {
        Track.TrackCounter("dialog", "", trackC, "bubble_iap", "close", rewardValue.ToString(), bubbleIapPackage.dollarPrice.Substring(1).Trim(), "", "");
        CheckHide();
    }

    public override void OutroAnimation(Action outroCallback)
    {
        // outroCallback runs only after the close tween completes.
        AnimationManager.Style.CloseSlideupPopupNew(panel, bgOverlay).OnComplete(outroCallback.Invoke);
    }
}
