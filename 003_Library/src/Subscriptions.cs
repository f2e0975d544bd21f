/*
 * Keeps the player's subscription state in static fields, stores it as JSON in a local file and
 * reconciles it with a login server over REST. GrantSubscription turns a store Product into local
 * state (subscriber flag, end time, trial end) and then asks the server to activate it.
 * SyncToServer pushes client state, and ResponseHandler applies the server's activate or sync
 * replies, fires analytics on status changes and saves. Load has to run before the state is read,
 * since every field otherwise holds its default. IsSubscriptionActive prefers the local grant and
 * falls back to the server's flag.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Subscriptions
{
    public enum Type
    {
        None,
        Monthly,
        Yearly
    }

    const string FILE_SUBSCRIPTION = "sub.dat";

    /// <summary>
    /// Server status codes; lastStatus is compared against these after each sync.
    /// </summary>
    const int NOT_SUBSCRIBED = 0;
    const int SUBSCRIPTION_RECOVERED = 1;
    const int SUBSCRIPTION_RENEWED = 2;
    const int SUBSCRIPTION_CANCELLED = 3;
    const int SUBSCRIPTION_PURCHASED = 4;
    const int SUBSCRIPTION_ON_HOLD = 5;
    const int SUBSCRIPTION_IN_GRACE_PERIOD = 6;
    const int SUBSCRIPTION_RESTARTED = 7;
    const int SUBSCRIPTION_CHANGE_RENEWAL_PREF = 8;

    /// <summary>
    /// Minimum gap between two SyncToServer requests, in the units returned by
    /// PSUtil.GetCurrentTimestamp.
    /// </summary>
    const int SUBSCRIPTIONS_SYNC_INTERVAL = 30;

    public const string MANAGE_URL_IOS = "https://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions";
    public const string MANAGE_URL_ANDROID = "https://play.google.com/store/account/subscriptions";

    /// <summary>
    /// Time of the last sync request; it is not saved, so the first sync after launch is not
    /// throttled, and setting it to 0 lets the next sync through at once.
    /// </summary>
    private static long lastSyncClient = 0;

    static int client;

    static bool activeOnServer;

    static bool activeOnClient = false;

    static long lastUpdate;

    static long lastSync;

    static bool clientStatus;

    static int renewalCount;

    static int totalRenewalCount;

    static string subscriptionId = "";

    /// <summary>
    /// True once the server confirmed activation for the current subscriptionId; cleared when that
    /// ID changes so activation is requested again.
    /// </summary>
    static bool activatedOnServer = false;

    static string orderId = "";

    static long freeTrialEndTime = 0;

    static string pkgId = "";

    static string gid = "";

    static long lastStatus = 0;

    /// <summary>
    /// Local copy of the bonus flag, set together with Game.IsJoiningBonusGiven by
    /// JoiningBonusGranted.
    /// </summary>
    static bool joiningBonusGiven = false;

    public static bool JoiningBonusGiven{get{return joiningBonusGiven;}}

    public static void Load()
    {
        string subsString = string.Empty;
        try{
           subsString = Util.LoadTextFromFile(FILE_SUBSCRIPTION);
        }catch(System.Exception e){
            Debug.LogError("Could not load contents from subscription file : " + e.Message);
        }
        
        // A missing or unreadable file leaves every field at its default.
        if(string.IsNullOrEmpty(subsString))
        {   
            return;
        }

        JSONObject content = new JSONObject(subsString);
        // Two levels: the base keys exist whenever a subscription ID was saved, the server-sync
        // keys only once a sync supplied a package ID, matching the split in Save.
        if(content.HasField("subid"))
        {
            subscriptionId = content.GetField("subid").str;
            activatedOnServer = content.GetField("aos").b;
            activeOnClient = content.GetField("aoc").b;
            orderId = content.GetField("oid").str;
            freeTrialEndTime = content.GetField("ftet").i;
            if(content.HasField("pkgid"))
            {
                pkgId = content.GetField("pkgid").str;
                gid = content.GetField("gid").str;
                client = (int)content.GetField("cl").i;
                activeOnServer = content.GetField("act").b;
                lastStatus = content.GetField("ls").i;
                lastUpdate = content.GetField("lu").i;
                lastSync = content.GetField("lsy").i;
                clientStatus = content.GetField("cs").b;
                renewalCount = (int)content.GetField("rc").i;
                totalRenewalCount = (int)content.GetField("trc").i;
                joiningBonusGiven = content.GetField("jbg").b;
            }
        }
    }

    public static void Save()
    {
        // Nothing is written until a subscription ID exists, so an existing file is left as it is.
        if(string.IsNullOrEmpty(subscriptionId)){
            return;
        }
        JSONObject obj = new JSONObject();
        obj.AddField("subid",subscriptionId);
        obj.AddField("aos",activatedOnServer);
        obj.AddField("aoc",activeOnClient);
        obj.AddField("oid",orderId);
        obj.AddField("ftet",freeTrialEndTime);

        if(!string.IsNullOrEmpty(pkgId))
        {
            obj.AddField("pkgid",pkgId);
            obj.AddField("gid",gid);
            obj.AddField("cl",client);
            obj.AddField("act",activeOnServer);
            obj.AddField("ls",lastStatus);
            obj.AddField("lu",lastUpdate);
            obj.AddField("lsy",lastSync);
            obj.AddField("cs",clientStatus);
            obj.AddField("rc",renewalCount);
            obj.AddField("trc",totalRenewalCount);
            obj.AddField("jbg",joiningBonusGiven);
        }

        Util.WriteTextToFile(FILE_SUBSCRIPTION,obj.Print());
    }

    static void SetOrderId(string oid,string packageId)
    {
        // Tracks a grant only when the order ID changes; since orderId is saved, the same
        // transaction is tracked once even across restarts.
        if(orderId != oid)
        {
            orderId = oid;
            Track.TrackCounter("store","subscription","grant",oid,packageId);
        }
    }

    static void SetSubscriptionId(string subid)
    {
        // A new ID voids any earlier server activation, so CheckAndActivateSubscription will send
        // a request for it.
        if(subscriptionId != subid)
        {
            activatedOnServer = false;
        }
        subscriptionId = subid;
    }

    public static void SetActiveOnClient(bool isActive)
    {
        activeOnClient = isActive;
        // This can only turn the server flag off, never on: deactivating on the client clears
        // activatedOnServer, and the next CheckAndActivateSubscription asks again.
        if(activatedOnServer)
        {
            activatedOnServer = isActive;
        }
    }

    public static void ResetActivatedOnServer()
    {
        activatedOnServer = false;
    }

    public static void SyncToServer()
    {
        // Skips when there is no active client subscription, unless Game.IsSubscriber is set, in
        // which case it syncs even with an empty ID.
        if((string.IsNullOrEmpty(subscriptionId) || !activeOnClient) && !Game.IsSubscriber)
        {
            return;
        }

        long curTime = PSUtil.GetCurrentTimestamp();
        // With the interval of 30, a call 12 units after the last request returns here.
        if(curTime - lastSyncClient < SUBSCRIPTIONS_SYNC_INTERVAL)
        {
            // subscription-account synced just now, ignoring this call
            return;
        }

        JSONObject json = new JSONObject();
        json.AddField("refId",UserWrapper.RefId);
        json.AddField("subId",subscriptionId);
        json.AddField("activeOnClient",activeOnClient.ToString().ToLower());
        json.AddField("renewalCount", renewalCount.ToString());
        json.AddField("joiningBonusGiven", joiningBonusGiven.ToString().ToLower());
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST,"sync","subs",json);
        // Set only after sending, so skipped calls do not push the window forward.
        lastSyncClient = curTime;
    }

    public static void CheckAndActivateSubscription()
    {
        if(string.IsNullOrEmpty(subscriptionId))
        {
            return;
        }

        // Already activated for this ID; the flag is cleared by SetSubscriptionId,
        // SetActiveOnClient(false) or ResetActivatedOnServer.
        if(activatedOnServer)
        {
            return;
        }

        JSONObject json = new JSONObject();
        json = UserWrapper.GetUserInfo(json);
        json.AddField("refId",UserWrapper.RefId);
        json.AddField("subId",subscriptionId);
        ConnectionWrapper.Conn.SendRequest(PSConstants.LOGIN_SERVER_REST,"activate","subs",json);
    }

    public static void ResponseHandler(string data)
    {
        // Turns a nested object sent as an escaped string, such as "{\"a\":1}", back into a plain
        // object so GetField can reach inside it.
        data = data.Replace("\\\"","\"");
        data = data.Replace("\"{","{");
        data = data.Replace("}\"","}");

        var obj = new JSONObject(data);
        bool success = obj.GetField("s").b;
        string action = obj.GetField("a").str;
        var responseData = obj.GetField("d");

        // A failure of any action other than activate sends an activation request and returns
        // without saving; an activate reply, whatever its success flag, continues below.
        if(!success && action != "activate")
        {
            CheckAndActivateSubscription();
            return;
        }

        if(action == "activate")
        {
            activatedOnServer = true;
        }
        else if(action == "sync")
        {
            try
            {
                // The old status and renewal count are kept before being overwritten so tracking
                // and the restart check can compare old and new.
                long cachedLastStatus = lastStatus;
                var subscription = responseData.GetField("sub");
                subscriptionId = subscription.GetField("s").str as string;
                pkgId = subscription.GetField("p").str;
                gid = subscription.GetField("g").str;
                client = (int)subscription.GetField("cl").i;
                activeOnServer = subscription.GetField("a").b;
                lastStatus = subscription.GetField("ls").i;
                lastUpdate = subscription.GetField("lu").i;
                lastSync = subscription.GetField("l").i;
                clientStatus = subscription.GetField("cs").b;
                int lastCount = renewalCount;
                renewalCount = (int)subscription.GetField("c").i;
                totalRenewalCount = (int)subscription.GetField("tc").i;
                
                SendSubStatusTracking(lastCount,renewalCount,cachedLastStatus,lastStatus,pkgId);
                // Once the bonus is recorded locally, the server's flag is no longer read.
                if(!joiningBonusGiven)
                {
                    bool joiningBonus = subscription.GetField("j").b;
                    if(Game.IsJoiningBonusGiven != joiningBonus)
                    {
                        Track.TrackCounter(
                            "debug",
                            "jb_mismatch",
                            Game.IsJoiningBonusGiven.ToString(),
                            joiningBonus.ToString());
                    }

                    // Either side reporting the bonus marks it given on both; zeroing
                    // lastSyncClient lets the next SyncToServer send the new flag without waiting.
                    if(joiningBonus || Game.IsJoiningBonusGiven){
                        JoiningBonusGranted();
                        lastSyncClient = 0;
                    }
                }

                // Cancelled followed by purchased is a restart, and the renewals of the ended
                // period leave the total: total 7 with current 3 gives total 4 and current 0, and
                // a negative total is clamped to 0.
                if(cachedLastStatus == SUBSCRIPTION_CANCELLED
                    && lastStatus == SUBSCRIPTION_PURCHASED)
                {
                    if(renewalCount > 0)
                    {
                        // remove count of last renewed periods from total count
                        totalRenewalCount -= renewalCount;
                        if(totalRenewalCount < 0)
                            totalRenewalCount = 0;

                        renewalCount = 0;

                        // Lets the next sync report the zeroed count without waiting for the
                        // interval.
                        lastSyncClient = 0;
                    }
                }
                
            }catch(System.Exception e)
            {
                // Fields assigned before the failing one keep their new values, and the reply
                // still reaches Save below.
                Debug.LogError("=-=- Error while parsing subscription sync response : " + e.Message);
            }
        }
        else
        {
            Debug.LogError("Unknown action received from subscriptions server. Action:"+action+";Data:"+data);
        }
        // Runs after activate, sync and unknown actions alike, but not after the early failure
        // return.
        Save();
    }

    static void SendSubStatusTracking(int lastCount,int currentCount,long laststatus,long currentStatus,string packageId)
    {
        // Fires only when the count or status changed; the branches are exclusive, checked as
        // cancellation, then a renewal with a new count, then a cancelled-to-purchased restart.
        if(lastCount != currentCount || currentStatus != laststatus)
        {
            string price = string.Empty;
            // The price drops the first character of dollarPrice, so "$4.99" becomes "4.99"; an
            // unknown package tracks an empty price.
            if(IAPManager.SubscriptionPackages.ContainsKey(packageId))
            {
                price = IAPManager.SubscriptionPackages[packageId].dollarPrice.Substring(1).Trim();
            }

            if(currentStatus == SUBSCRIPTION_CANCELLED){
                if(Game.IsSubscriber){
                    Track.TrackCounter(
                        "subscription",
                        "purchase",
                        "paid_end",
                        string.Empty,
                        Economy.TotalCash.ToString());
                }else{
                    Track.TrackCounter(
                        "subscription",
                        "purchase",
                        "free_trial_end",
                        string.Empty,
                        Economy.TotalCash.ToString());
                }

            }else if(lastCount != currentCount && currentStatus == SUBSCRIPTION_RENEWED){
                // A renewal seen while not yet a subscriber is logged as the trial ending and a
                // paid period starting.
                if(Game.IsSubscriber){
                    Track.TrackCounter(
                        "debug",
                        "paid_renewal",
                        lastCount.ToString(),
                        currentCount.ToString(),
                        laststatus.ToString(),
                        currentStatus.ToString());

                    Track.TrackCounter(
                        "subscription",
                        "purchase",
                        "paid_renewal",
                        price,
                        Economy.TotalCash.ToString());
                }else{
                    Track.TrackCounter(
                        "subscription",
                        "purchase",
                        "free_trial_end",
                        string.Empty,
                        Economy.TotalCash.ToString());

                    Track.TrackCounter(
                        "subscription",
                        "purchase",
                        "paid_start",
                        price,
                        Economy.TotalCash.ToString());
                }
            }else if(currentStatus == SUBSCRIPTION_PURCHASED
                && laststatus == SUBSCRIPTION_CANCELLED)
            {
                string trackId = subscriptionId;
                // On platform 0 the ID is cut to its first 24 characters before tracking.
                if(PSUtil.GetPlatform() == 0)
                    trackId = trackId.Substring(0,24);
                Track.TrackCounter("subscription","paid_restart",trackId,price);

                Track.TrackCounter(
                        "subscription",
                        "purchase",
                        "paid_restart",
                        price,
                        Economy.TotalCash.ToString());
            }
        }
    }

    static void FireSubscriptionIdTracking(string subId,string packageId,bool isFreetrial)
    {
        string price = string.Empty;
        if(IAPManager.SubscriptionPackages.ContainsKey(packageId))
        {
            price = IAPManager.SubscriptionPackages[packageId].dollarPrice.Substring(1).Trim();
        }

        if(PSUtil.GetPlatform() == 0)
            subId = subId.Substring(0,24);

        if(isFreetrial){
            Track.TrackCounter(
                "subscription",
                "purchase",
                "free_trial_start",
                string.Empty,
                Economy.TotalCash.ToString());

            Track.TrackCounter(
                "subscription",
                "free_trial_start",
                subId,
                price);
        }else{
            Track.TrackCounter(
                "subscription",
                "purchase",
                "paid_start",
                price,
                Economy.TotalCash.ToString());

            Track.TrackCounter(
                "subscription",
                "paid_start",
                subId,
                price);
        }
    }

    public static void JoiningBonusGranted()
    {
        joiningBonusGiven = true;
        Game.IsJoiningBonusGiven = true;
    }

    public static void CheckAndGrantSubscription()
    {
        if(IAPManager.CurrentActiveSubscription != null)
        {
            GrantSubscription(IAPManager.CurrentActiveSubscription);
        }
    }

    public static void GrantSubscription(Product product)
    {
        long productExpiryTime = IAPManager.GetSubscriptionExpiryTime(product);

        /// Expiry time is in the past hence nothing to grant.
        if(productExpiryTime < Game.ServerTime)
        {
            return;
        }

        string subId = IAPManager.GetPurchaseToken(product);
        string packageId = product.definition.id;

        var isFreeTrial = IAPManager.IsSubscriptionFreeTrial(product);

        // Start events fire only before the first grant, since IsFreeTrialUsed is set true below
        // on each grant that gets past the expiry check.
        if(!Game.IsFreeTrialUsed)
        {
            FireSubscriptionIdTracking(subId,packageId,isFreeTrial);
        }
        // The first grant's purchase time is kept, so GetDaysSinceSubscription counts from it.
        if (Game.SubscriptionPurchaseTime == 0)
        {
            Game.SubscriptionPurchaseTime = IAPManager.GetSubscriptionPurchaseDate(product);
        }
        // A trial product sets the trial end on first use, and later trial grants mark a
        // subscriber only once that end has passed; a paid product marks a subscriber and sets the
        // trial end to 0, which makes IsFreeTrialEnded true.
        if(isFreeTrial)
        {
            /// Utilise free trial
            if (!Game.IsFreeTrialUsed)
            {
                SetFreeTrialEndDate(productExpiryTime);
            }
            else
            if (IsFreeTrialEnded())
            {
               Game.IsSubscriber = true;
            }
        }else{
            Game.IsSubscriber = true;
            SetFreeTrialEndDate(0);
        }
        Game.SubscriptionEndTime = productExpiryTime;
        Game.IsFreeTrialUsed = true;

        // Order matters: SetSubscriptionId may clear activatedOnServer before
        // CheckAndActivateSubscription decides whether to call the server, and Save stores the
        // outcome.
        SetSubscriptionId(subId);
        SetOrderId(product.transactionID,packageId);
        SetActiveOnClient(true);
        CheckAndActivateSubscription();
        Save();
    }

    public static bool IsSubscriptionActive()
    {
        // subscription active from locally granted after purchase
        if(Game.ServerTime < Game.SubscriptionEndTime && activeOnClient)
        {
            return true;
        }

        // subscription expired locally
        // use value received from subscription service
        return activeOnServer;
    }

    public static void SetFreeTrialEndDate(long endDate)
    {
        freeTrialEndTime = endDate;
    }

    public static bool CanClaimJoiningBonus()
    {
        // All three must hold; after a paid grant the trial end is 0, so only the two bonus flags
        // decide.
        return Game.ServerTime > freeTrialEndTime && !Game.IsJoiningBonusGiven && !joiningBonusGiven;
    }

    public static int GetDaysSinceSubscription()
    {
        // 0 means no purchase time was recorded, so no days are counted.
        if (Game.SubscriptionPurchaseTime == 0)
            return 0;

        return Util.GetDayDiffBetweenTimestamps(Game.SubscriptionPurchaseTime, Game.ServerTime);
    }

    public static Type GetSubscriptionType(Product product,bool checkServerPackage = false)
    {
        string productId = "";
        // The product wins; without one, the synced package ID is used only when
        // checkServerPackage is true, and any unlisted ID gives None.
        if(product!=null){
            productId = product.definition.id;
        }else if(checkServerPackage){
            productId = pkgId;
        }

        if(!string.IsNullOrEmpty(productId))
        {
            switch(productId)
            {
                case "com.eldavex.wordpal.subscription.coins_monthly1":
                case "com.eldavex.wordpal.subscription.coins_monthly2" :
                    return Type.Monthly;
                case "com.eldavex.wordpal.subscription.coins_yearly1":
                    return Type.Yearly;
            }
        }
        return Type.None;
    }

    public static bool IsFreeTrialEnded()
    {
        return Game.ServerTime >= freeTrialEndTime;
    }

    public static bool IsSubscriptionCancelled()
    {
        // Live store data takes precedence over the last status from a server sync.
        if(IAPManager.CurrentActiveSubscription != null){
            return IAPManager.IsSubscriptionCancelled(IAPManager.CurrentActiveSubscription);
        }

        return lastStatus == SUBSCRIPTION_CANCELLED;
    }
}
