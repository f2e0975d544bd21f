/*
 * Shows a retry dialog after a subscription purchase fails, keeping the product ID passed as the
 * first Initialize parameter. Retry checks connectivity, logs the plan as yearly or monthly, hides
 * the popup and starts a new purchase for the same ID, with PostSubscriptionPurchased as the only
 * success handler. That handler refreshes daily login rewards when the experiment is on, then
 * opens the store or notifies the store already shown. Back only logs and hides.
 */
using DG.Tweening;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;

public class PaymentFailPopup : PopupScreen
{
    [SerializeField]
    private GameObject panel;

    private string subscriptionID = "";

    public override BaseScreen Initialize(params object[] parameters)
    {
        // Parameter 0 is expected to be the subscription product ID; `as` yields null for any
        // other type.
        subscriptionID = parameters[0] as string;
        Track.TrackCounter("dialog",string.Empty,string.Empty,"subscription_try_again","view");
        return base.Initialize(parameters);
    }

    public override void IntroAnimation()
    {
        AnimationManager.Style.AnimateSlideupPopupNew(panel);
    }

    public override void OutroAnimation(System.Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel).OnComplete(outroCallback.Invoke);
    }

    private void PostSubscriptionPurchased()
    {
        if (Experiments.DailyLoginRewards != 0)
        {
            SubscriptionDataManager.DlrAutoPopped = false;
            DailyLoginRewardsManager.Instance.CheckAndSetRewards();
        }

        // Unless Util.CurScreen equals 32 the store is opened; otherwise StoreScreenV3's success
        // event is raised instead of opening it again.
        if(Util.CurScreen != 32)
            UIController.instance.ShowStoreScreen(null,"","rewards");
        else
            StoreScreenV3.RaiseOnSubscriptionSuccessfullyAvailed("","rewards");
    }

    public void RetryClicked()
    {
        SoundController.data.playTap();
        if(!UIController.instance.CheckForInternet())
        {
            UIController.instance.ShowInPlayNotif(string.Empty,
                "noInternet",
                null);
            return;
        }
        // Any ID other than the yearly one, null included, is logged as monthly.
        var paymentOption = this.subscriptionID == "com.eldavex.wordpal.subscription.coins_yearly1"
            ? "yearly"
            : "monthly";
        Track.TrackCounter("dialog", string.Empty, string.Empty, "subscription_try_again",
            "try_again", paymentOption);

        CheckHide();
        // Clearing the delegate before adding drops handlers left by earlier attempts, so one
        // success runs PostSubscriptionPurchased once.
        IAPManager.subscriptionPurchaseSuccessful = null;
        IAPManager.subscriptionPurchaseSuccessful += this.PostSubscriptionPurchased;
        // The popup is already hidden here, so a false result is reported only through the generic
        // message.
        bool res = IAPManager.BuyProductID(this.subscriptionID);
        if(!res)
        {
            Util.ShowMessage("Oops! Some error occured. Please try again after some time.");
        }
    }

    public void BackClicked()
    {
        SoundController.data.playTap();
        Track.TrackCounter("dialog",string.Empty,string.Empty,"subscription_try_again","home");

        CheckHide();
    }
}
