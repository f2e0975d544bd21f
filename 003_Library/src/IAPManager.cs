using System.Collections.Generic;
using Firebase.Analytics;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using com.adjust.sdk;
using com.adjust.sdk.purchase;
using commonInfra.Unity;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener {

    public static IAPManager instance;
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    private static bool initInProgress = false;
    private const string CURRENCY = "USD";
    private static Product currentActiveSubscription = null;
    private static CrossPlatformValidator validator;

    // Product identifiers for the consumable coin packs and the subscription products.
    // These values must match the Product Identifiers defined on each store.

    public const string BUNDLE_ID_1 = "com.eldavex.wordpal.coins_200";
    public const string BUNDLE_ID_2 = "com.eldavex.wordpal.coins_450";
    public const string BUNDLE_ID_3 = "com.eldavex.wordpal.coins_1300";
    public const string BUNDLE_ID_4 = "com.eldavex.wordpal.coins_3000";
    public const string BUNDLE_ID_5 = "com.eldavex.wordpal.coins_7000";
    public const string BUNDLE_ID_6 = "com.eldavex.wordpal.coins_12000";
    public const string BUNDLE_ID_7 = "com.eldavex.wordpal.coins_1600";
    public const string BUNDLE_ID_8 = "com.eldavex.wordpal.coins_4100";
    public const string BUNDLE_ID_9 = "com.eldavex.wordpal.coins_25000";
    public const string BUNDLE_ID_10 = "com.eldavex.wordpal.coins_bubble_iap";
    public const string BUNDLE_ID_11 = "com.eldavex.wordpal.coins_100_a";
    public const string BUNDLE_ID_12 = "com.eldavex.wordpal.coins_550_a";
    public const string BUNDLE_ID_13 = "com.eldavex.wordpal.coins_1200_a";
    public const string BUNDLE_ID_14 = "com.eldavex.wordpal.coins_2500_a";
    public const string BUNDLE_ID_15 = "com.eldavex.wordpal.coins_6500_a";
    public const string BUNDLE_ID_16 = "com.eldavex.wordpal.coins_14000_a";

    public const string SUBSCRIPTION_MONTHLY_WITH_FREETRIAL_ID = "com.eldavex.wordpal.subscription.coins_monthly1";
    public const string SUBSCRIPTION_MONTHLY_WITHOUT_FREETRIAL_ID = "com.eldavex.wordpal.subscription.coins_monthly2";
    public const string SUBSCRIPTION_YEARLY_ID = "com.eldavex.wordpal.subscription.coins_yearly1";

    static string[] coinPacksV2 = {
        BUNDLE_ID_1 + ":$0.99:200:",
        BUNDLE_ID_2 + ":$1.99:450:",
        BUNDLE_ID_3 + ":$4.99:1300:30% more",
        BUNDLE_ID_4 + ":$9.99:3000:50% more",
        BUNDLE_ID_5 + ":$19.99:7000:Most popular",
        BUNDLE_ID_6 + ":$29.99:12000:Best buy",
        BUNDLE_ID_7 + ":$4.99:1600:50% more",
        BUNDLE_ID_8 + ":$9.99:4100:Best value",
        BUNDLE_ID_9 + ":$50:25000:Top pick for you",
        BUNDLE_ID_10 + ":$0.99:200:",
    };

    static string[] coinPacksV3 = {
        BUNDLE_ID_11 + ":$0.99:100:",
        BUNDLE_ID_12 + ":$4.99:550:30% more",
        BUNDLE_ID_13 + ":$9.99:1200:50% more",
        BUNDLE_ID_14 + ":$19.99:2500:Most popular",
        BUNDLE_ID_15 + ":$50:6500:Best value",
        BUNDLE_ID_16 + ":$100:14000:Top pick for you",
    };

    static string[] subscriptionPacks = {
        SUBSCRIPTION_MONTHLY_WITH_FREETRIAL_ID + ":$9.99:true",
        SUBSCRIPTION_MONTHLY_WITHOUT_FREETRIAL_ID + ":$9.99:false",
        SUBSCRIPTION_YEARLY_ID + ":$49.99:false",
    };

    static List <string> coinPacksV2BundleIds = new List<string> {
        BUNDLE_ID_1,
        BUNDLE_ID_2,
        BUNDLE_ID_3,
        BUNDLE_ID_4,
        BUNDLE_ID_5,
        BUNDLE_ID_6,
        BUNDLE_ID_9,
    };

    static List <string> coinPacksV3BundleIds = new List<string> {
        BUNDLE_ID_11,
        BUNDLE_ID_12,
        BUNDLE_ID_13,
        BUNDLE_ID_14,
        BUNDLE_ID_15,
        BUNDLE_ID_16
    };

    static List <string> miniStoreCoinBundleIds = new List<string> {
        BUNDLE_ID_1,
        BUNDLE_ID_3,
        BUNDLE_ID_4,
    };

    static List <string> bubblePopIapBundleIds = new List<string> {
        BUNDLE_ID_2,
        BUNDLE_ID_5,
        BUNDLE_ID_10,
    };

    static HashSet<string> subscriptionIds = new HashSet<string> {
        SUBSCRIPTION_MONTHLY_WITH_FREETRIAL_ID,
        SUBSCRIPTION_MONTHLY_WITHOUT_FREETRIAL_ID,
        SUBSCRIPTION_YEARLY_ID,
    };

    public static Product CurrentActiveSubscription => currentActiveSubscription;

    static Dictionary<string, IAPPackage> coinPackagesV2 = new Dictionary<string, IAPPackage>();
    static Dictionary<string, IAPPackage> coinPackagesV3 = new Dictionary<string, IAPPackage>();
    static Dictionary<string, IAPPackage> miniStoreCoinIds = new Dictionary<string, IAPPackage>();
    static Dictionary<string, IAPPackage> bubblePopIapIds = new Dictionary<string, IAPPackage>();
    static Dictionary<string, SubscriptionPackage> subscriptionPackages = new Dictionary<string, SubscriptionPackage>();

    public static List<string> CoinPacksBundleIds
    {
        get
        {
            if (LocalSessionDataManager.IsIapPricingEnabled() && (Experiments.IapPricing == 1 || Experiments.IapPricing == 3))
            {
                return coinPacksV3BundleIds;
            }
            return coinPacksV2BundleIds;
        }
    }

    public static Dictionary<string, IAPPackage> CoinPackages
    {
        get
        {
            if (LocalSessionDataManager.IsIapPricingEnabled() && (Experiments.IapPricing == 1 || Experiments.IapPricing == 3))
            {
                return coinPackagesV3;
            }
            return coinPackagesV2;
        }
    }

    public static Dictionary<string, IAPPackage> MiniStoreCoinsId { get => miniStoreCoinIds; }
    public static Dictionary<string, IAPPackage> BubblePopIapId { get => bubblePopIapIds; }
    public static Dictionary<string, SubscriptionPackage> SubscriptionPackages { get => subscriptionPackages; }

    void Awake()
    {
        FirebaseCrashlyticsManager.Log("IAP init start");
        BugsnagBreadcrumbs.TryLeaveBreadcrumb("IAP init start");

        instance = this;
#if UNITY_ANDROID
        validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
#elif UNITY_IOS
        validator = new CrossPlatformValidator(null, AppleTangle.Data(), Application.identifier);
#endif
    }

    void Start()
    {
        InitializeCoinPackages();
        InitializeSubscriptionPackages();

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() {
        if (IsInitialized() || initInProgress) { return; }
        Debug.Log("Initializing IAP");

        initInProgress = true;

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Coin packs are consumable purchases: the user can use them up and then purchase again.
        builder.AddProduct(BUNDLE_ID_1, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_2, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_3, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_4, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_5, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_6, ProductType.Consumable);

        // Experimental IAPs
        builder.AddProduct(BUNDLE_ID_7, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_8, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_9, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_10, ProductType.Consumable);

        builder.AddProduct(BUNDLE_ID_11, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_12, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_13, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_14, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_15, ProductType.Consumable);
        builder.AddProduct(BUNDLE_ID_16, ProductType.Consumable);

        builder.AddProduct(SUBSCRIPTION_MONTHLY_WITH_FREETRIAL_ID, ProductType.Subscription);
        builder.AddProduct(SUBSCRIPTION_MONTHLY_WITHOUT_FREETRIAL_ID, ProductType.Subscription);
        builder.AddProduct(SUBSCRIPTION_YEARLY_ID, ProductType.Subscription);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public static bool IsInitialized() {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("=-=- IAP manager initialized");
        
        BugsnagBreadcrumbs.TryLeaveBreadcrumb("IAP init success");
        FirebaseCrashlyticsManager.Log("IAP init success");

        initInProgress = false;
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        //Restore subscription purchases
        foreach (var item in m_StoreController.products.all)
        {
            string productId = item.definition.id;
            Debug.Log("Product : " + productId + " : " + item.metadata.localizedPriceString);
            UpdateIAPPackage(productId, item.metadata.localizedPriceString);

            if (item.definition.type == ProductType.Subscription) {
                if(item.receipt != null && IsReceiptValid(item)) {
                    if (currentActiveSubscription == null || GetSubscriptionExpiryTime(item) > GetSubscriptionExpiryTime(currentActiveSubscription))
                    {
                        currentActiveSubscription = item;
                    }

                    LogSubscriptionInfo(item);
                }
            }
        }
        if (currentActiveSubscription != null)
        {
            Subscriptions.GrantSubscription(currentActiveSubscription);
        }
        if (currentActiveSubscription == null || IsSubscriptionExpired(currentActiveSubscription))
        {
            Subscriptions.SetActiveOnClient(false);
            Game.SubscriptionPurchaseTime = 0;
        }

        if (PSScreenManager.IsTopTweenedScreenOfType(typeof(StoreScreenV3))){
            StoreScreenV3.RaiseOnInAppInitialised(StoreScreenV3.TrackG, "");
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initInProgress = false;
        Debug.LogError("OnInitializeFailed InitializationFailureReason : " + error.ToString());
        FirebaseCrashlyticsManager.Log("IAP Manager initialisation failed");
    }

    public static bool BuyProductID(string productId) {
        string moduleName = "store_dialog";
        if (subscriptionIds.Contains(productId))
        {
            moduleName = "subscription";
        }
        Track.TrackCounter("store", moduleName, "purchase", "start", productId, Economy.TotalCash.ToString(), "", "", "");

        // Purchasing has been initialized successfully
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase) {
                Debug.Log("=-=- Purchasing product asychronously: " + product.definition.id);
                m_StoreController.InitiatePurchase(product);
                return true;
            } else {
                Debug.LogError("=-=- BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                Track.TrackCounter("store", moduleName, "purchase", "failed", productId, Economy.TotalCash.ToString(), "", "", "");
            }
        } else {
            Debug.LogError("=-=- BuyProductID FAIL. IAP not initialized.");
            Track.TrackCounter("store", moduleName, "purchase", "failed", productId, Economy.TotalCash.ToString(), "", "", "");
        }
        return false;
    }

   public static void RestorePurchases() {
        if(PSUtil.GetPlatform() != (int)PlatformFinder.Platform.IOS) { return; }
        if (IsInitialized()) {
            Track.TrackCounter("dialog", "", "", "restore_purchase", "click", "", "", "", "");
            m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
                if(result) {
                    Debug.Log("Restore tracnsactions succeeded");
                    Track.TrackCounter("dialog", "", "", "restore_purchase", "success", "", "", "", "");
                } else {
                    Debug.LogError("Restore tracnsactions failed.");
                    Track.TrackCounter("dialog", "", "", "restore_purchase", "failed", "", "", "", "");
                }
            });
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        
        if (!IsReceiptValid(args.purchasedProduct)) {
            Debug.LogError("=-=- Invalid receipt, not granting product : " + args.purchasedProduct.definition.id);
            FirebaseCrashlyticsManager.Log("IAP Purchase receipt invalid : " + args.purchasedProduct.definition.id);
            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("=-=- Purchase successful : " + args.purchasedProduct.definition.id);
        FirebaseCrashlyticsManager.Log("IAP Purchase successfull : " + args.purchasedProduct.definition.id);
        var orderId = GetOrderId(args.purchasedProduct);
        if (String.IsNullOrEmpty(orderId)){
            orderId = args.purchasedProduct.transactionID;
        }
        FireFirebaseTrackingForPurchase(args.purchasedProduct.definition.id, orderId);
        
        if(args.purchasedProduct.definition.type == ProductType.Subscription) {
            LogSubscriptionInfo(args.purchasedProduct);
            currentActiveSubscription = args.purchasedProduct;
            Subscriptions.GrantSubscription(args.purchasedProduct);
            if(subscriptionPurchaseSuccessful != null)
            {
                subscriptionPurchaseSuccessful();
                subscriptionPurchaseSuccessful = null;
            }
            Track.TrackCounter("store", "subscription", "purchase", "success", args.purchasedProduct.definition.id, Economy.TotalCash.ToString(), "", "", "");
        } else {

            if(packagePurchaseSuccessful != null) {
                packagePurchaseSuccessful(args.purchasedProduct.definition.id);
                packagePurchaseSuccessful = null;
            } else {
                ProcessSuccessfulPurchase(args.purchasedProduct.definition.id);
            }

            Game.IsPayer = true;
            LocalSessionDataManager.IapPackagePurchaseTime = PSUtil.GetCurrentTimestamp();
            LocalSessionDataManager.UpdateIapPurchaseId(args.purchasedProduct.definition.id);
            Track.TrackCounter("store", "store_dialog", "purchase", "success", args.purchasedProduct.definition.id, Economy.TotalCash.ToString(), "", "", "");

            Track.TrackCounter("store", "cash", "grant", orderId, args.purchasedProduct.definition.id, "", "", "", "");
            Track.TrackCounter("store", "store_dialog", "grant", orderId, args.purchasedProduct.definition.id, "", "", "", "");
        }

        VerifyPurchaseAdjust(ProcessPurchaseEventArgs(args));
        return PurchaseProcessingResult.Complete;
        
    }

    public struct PurchaseReceipt {
        public readonly string productId;
        public readonly string transactionId;
        public readonly string purchaseToken;
        public readonly string developerPayload;
        public readonly string receiptPayload;

        public PurchaseReceipt(string productId, string transactionId, string purchaseToken, string developerPayload, string receiptPayload = "") {
            this.productId = productId;
            this.transactionId = transactionId;
            this.purchaseToken = purchaseToken;
            this.developerPayload = developerPayload;
            this.receiptPayload = receiptPayload;
        }
    }

    private PurchaseReceipt ProcessPurchaseEventArgs(PurchaseEventArgs args) {

        string receipt = args.purchasedProduct.receipt;
        string productId = args.purchasedProduct.definition.id;
        string transactionId = args.purchasedProduct.transactionID;
        string purchaseToken = args.purchasedProduct.transactionID;
        string developerPayload = string.Empty;
        string receiptPayload = string.Empty;

        try {
            if (PSUtil.GetPlatform() == (int)PlatformFinder.Platform.ANDROID) {
                // The receipt from the IAP Unity api is a json object with the keys
                // "Store", "Payload", "Store_specific_id" and "ID".
                var receiptPayloadDicFromIAPApi = JsonConvert.DeserializeObject<Dictionary<string, object>>(receipt);
                if (receiptPayloadDicFromIAPApi.ContainsKey("Payload")) {

                    receiptPayload = (string)receiptPayloadDicFromIAPApi["Payload"];

                    // "Payload" key from the receipts dic provided by IAP.
                    // this is another json object
                    var payload1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(receiptPayload);
                    if (payload1.ContainsKey("json")) {
                        var payload2 = (string)payload1["json"];

                        // "json" key from the receipts dict provided by IAP.
                        // this is another json object
                        var payload3 = JsonConvert.DeserializeObject<Dictionary<string, object>>(payload2);
                        if (payload3.ContainsKey("orderId")) {
                            transactionId = (string)payload3["orderId"];
                        }
                    }
                }
            } else if (PSUtil.GetPlatform() == (int)PlatformFinder.Platform.IOS) {

                byte[] googlePlayReceipt = Convert.FromBase64String((string)JsonConvert.DeserializeObject<Dictionary<string, object>>(receipt)["Payload"]);

                var validator = new AppleValidator(AppleTangle.Data());

                AppleReceipt result = validator.Validate(googlePlayReceipt);

                receiptPayload = JsonConvert.SerializeObject(result);
            }
        } catch (Exception exception) {
            Debug.LogError("Error in parsing purchase receipt: " + exception.Message + "\n" + exception.StackTrace);
        }

        var purchaseReceipt = new PurchaseReceipt(productId, transactionId, purchaseToken, developerPayload, receiptPayload);
        return purchaseReceipt;
    }

    private void VerifyPurchaseAdjust(PurchaseReceipt purchaseReceipt) {

        Action<ADJPVerificationInfo> verificationHandler = new Action<ADJPVerificationInfo>(verificationInfo =>
        {
            PSThreadDispatcher.RunOnMainThread(() => OnVerificationFinished(verificationInfo, purchaseReceipt));
        });

        bool isSandbox = true;

        try {
        } catch (Exception exception) {
            Debug.LogException(new Exception("Adjust Purchase verification call failed: " + exception.Message + "\n" + exception.StackTrace));
        }
    }

    private void OnVerificationFinished(ADJPVerificationInfo infoObj, PurchaseReceipt purchaseReceipt){
        try {
            string verificationState = "";
            double price = 0;
            string priceStr = "";

            string productId = purchaseReceipt.productId;
            if (subscriptionIds.Contains(productId))
            {
                if (subscriptionPackages.ContainsKey(productId))
                {
                    priceStr = subscriptionPackages[productId].dollarPrice.Substring(1);
                }
            }
            else
            {
                priceStr = GetCoinPackageFromId(productId).dollarPrice.Substring(1);
            }

            if(!string.IsNullOrEmpty(priceStr)){
                price = Convert.ToDouble(priceStr);
            }

            if(infoObj.VerificationState != null) {
                switch(infoObj.VerificationState) {
                    case ADJPVerificationState.ADJPVerificationStateFailed:
                        Util.fireAdjustEvent("ADJUST_PURCHASE_FAILED_TOKEN", "purchase_failed", null);
                        verificationState = "failed";
                        break;
                    case ADJPVerificationState.ADJPVerificationStateUnknown:
                        Util.fireAdjustEvent("ADJUST_PURCHASE_UNKNOWN_TOKEN", "purchase_unknown", null);
                        verificationState = "unknown";
                        break;
                    case ADJPVerificationState.ADJPVerificationStateNotVerified:
                        Util.fireAdjustEvent("ADJUST_PURCHASE_NOT_VERIFIED_TOKEN", "purchase_not_verified", null);
                        verificationState = "not-verified";
                        break;
                    case ADJPVerificationState.ADJPVerificationStatePassed:
                        AdjustEvent customEvent = new AdjustEvent("ADJUST_PURCHASE_PASSED_TOKEN");
                        customEvent.setRevenue(price, CURRENCY);
                        Util.fireAdjustEvent("ADJUST_PURCHASE_PASSED_TOKEN", "purchase_complete", customEvent);
                        verificationState = "passed";
                        break;
                }
            }
            Track.TrackCounter("store", "adjust_verify", "", verificationState, purchaseReceipt.transactionId, priceStr, "", "", "");
        } catch (Exception exception) {
            Debug.LogException(new Exception("Adjust Purchase verification call failed: " + exception.Message + "\n" + exception.StackTrace));
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        string moduleName = "store_dialog";
        if (subscriptionIds.Contains(product.definition.id))
        {
            moduleName = "subscription";
        }
        Track.TrackCounter("store", moduleName, "purchase", "failed", product.definition.id, Economy.TotalCash.ToString(), failureReason.ToString() ?? "", "", "");

        Debug.LogError("=-=- OnPurchaseFailed: FAIL. Product: " + product.definition.storeSpecificId + ", PurchaseFailureReason: " + failureReason);
        FirebaseCrashlyticsManager.Log("IAP PurchaseFailed: FAIL. Product: " + product.definition.storeSpecificId + ", PurchaseFailureReason: " + failureReason);

        if (product.definition.type == ProductType.Subscription)
        {
            PSScreenManager.ShowPopupImmediate<PaymentFailPopup>(product.definition.id);
        }
    }

    public static void InitializeCoinPackages(){
        foreach(var objString in coinPacksV2){
            var tokenStrings = objString.Split(':');
            var package = new IAPPackage();
            package.productId = tokenStrings[0];
            package.price = tokenStrings[1];
            package.dollarPrice = tokenStrings[1];
            package.grantValue = Convert.ToInt32(tokenStrings[2]);
            package.description = tokenStrings[3];

            if (coinPacksV2BundleIds.Contains(package.productId))
            {
                coinPackagesV2.Add(package.productId, package);
            }
            if (miniStoreCoinBundleIds.Contains(package.productId))
            {
                miniStoreCoinIds.Add(package.productId, package);
            }
            if (bubblePopIapBundleIds.Contains(package.productId))
            {
                bubblePopIapIds.Add(package.productId, package);
            }
        }

        foreach (var objString in coinPacksV3)
        {
            var tokenStrings = objString.Split(':');
            var package = new IAPPackage();
            package.productId = tokenStrings[0];
            package.price = tokenStrings[1];
            package.dollarPrice = tokenStrings[1];
            package.grantValue = Convert.ToInt32(tokenStrings[2]);
            package.description = tokenStrings[3];

            if (coinPacksV3BundleIds.Contains(package.productId))
            {
                coinPackagesV3.Add(package.productId, package);
            }
        }
    }

    public static void InitializeSubscriptionPackages(){
        foreach(var objString in subscriptionPacks){
            var tokenStrings = objString.Split(':');
            var package = new SubscriptionPackage();
            package.productId = tokenStrings[0];
            package.price = tokenStrings[1];
            package.dollarPrice = tokenStrings[1];
            package.freeTrial = bool.Parse(tokenStrings[2]);
            subscriptionPackages.Add(package.productId, package);
        }
    }

    public static IAPPackage GetCoinPackageFromId(string productId){
        if(CoinPackages.ContainsKey(productId)){
            return CoinPackages[productId];
        }
        else if(bubblePopIapIds.ContainsKey(productId)){
            return bubblePopIapIds[productId];
        }
        else
        {
            Debug.LogError("GetCoinPackageFromId null : " + productId);
            return null;
        }
    }

    public static void UpdateIAPPackage(string productId, string price){
        if(coinPackagesV2.ContainsKey(productId)){
            coinPackagesV2[productId].price = price;
        }
        if(coinPackagesV3.ContainsKey(productId)){
            coinPackagesV3[productId].price = price;
        }
        if(miniStoreCoinIds.ContainsKey(productId)){
            miniStoreCoinIds[productId].price = price;
        }
        if(bubblePopIapIds.ContainsKey(productId)){
            bubblePopIapIds[productId].price = price;
        }
        if(subscriptionPackages.ContainsKey(productId)){
            subscriptionPackages[productId].price = price;
        }
    }

    public static void ProcessSuccessfulPurchase(string productId){
        var package = GetCoinPackageFromId(productId);
        if(package != null){
            Economy.AddCash(package.grantValue);
        }
    }

    private void FireFirebaseTrackingForPurchase(string productId, string transactionId){
        bool logFirebase = true;
        if(logFirebase){
            if(subscriptionIds.Contains(productId)){
                
            }
            else{
                
            }
        }
    }

    #region PRIVATE_METHODS

    private static bool IsReceiptValid(Product product) {
        if (validator == null) {
            return true;
        }
        try {
            validator.Validate(product.receipt);
            return true;
        } catch (IAPSecurityException exception) {
            Debug.LogError("Invalid receipt : " + exception);
            return false;
        }
    }

    public static string GetPurchaseToken(Product product) {

        if (PSUtil.GetPlatform() == (int)PlatformFinder.Platform.ANDROID) {
            try {
                IPurchaseReceipt[] results = validator.Validate(product.receipt);

                foreach (IPurchaseReceipt result in results) {
                    GooglePlayReceipt googleReceipt = result as GooglePlayReceipt;
                    if (null != googleReceipt) {
                        Debug.Log("Purchase token : " + googleReceipt.purchaseToken);
                        return googleReceipt.purchaseToken;
                    }
                }
            } catch (Exception exception) {
                Debug.LogError("Invalid receipt : " + exception);
            }
        } else if (PSUtil.GetPlatform() == (int)PlatformFinder.Platform.IOS) {
            try {
                IPurchaseReceipt[] results = validator.Validate(product.receipt);

                if (results[results.Length - 1] is AppleInAppPurchaseReceipt applePurchaseReceipt) {
                    Debug.Log("Purchase token : " + applePurchaseReceipt.originalTransactionIdentifier);
                    return applePurchaseReceipt.originalTransactionIdentifier;
                }
            } catch (Exception exception) {
                Debug.LogError("Invalid receipt : " + exception);
            }
        }
        return string.Empty;
    }

    private static string GetOrderId(Product product) {

        if (PSUtil.GetPlatform() == (int)PlatformFinder.Platform.ANDROID) {
            try {
                IPurchaseReceipt[] results = validator.Validate(product.receipt);

                foreach (IPurchaseReceipt result in results) {
                    GooglePlayReceipt googleReceipt = result as GooglePlayReceipt;
                    if (null != googleReceipt) {
                        Debug.Log("Order id : " + googleReceipt.orderID);
                        return googleReceipt.orderID;
                    }
                }
            } catch (Exception exception) {
                Debug.LogError("Invalid receipt : " + exception);
            }
        } else if (PSUtil.GetPlatform() == (int)PlatformFinder.Platform.IOS) {
            try {
                IPurchaseReceipt[] results = validator.Validate(product.receipt);

                if (results[0] is AppleInAppPurchaseReceipt applePurchaseReceipt) {
                    Debug.Log("Order id : " + applePurchaseReceipt.originalTransactionIdentifier);
                    return applePurchaseReceipt.originalTransactionIdentifier;
                }
            } catch (Exception exception) {
                Debug.LogError("Invalid receipt : " + exception);
            }
        }
        return string.Empty;
    }

    //**** SUBSCRIPTION RELATED *** //

    public static bool IsSubscriptionCancelled(Product product) {
        if(product == null) return true; //Subscription taken from server but not present on the store (Product changes or client-server mismatch)
        SubscriptionManager manager = new SubscriptionManager(product, null);
        SubscriptionInfo info = manager.getSubscriptionInfo();
        return bool.Parse(info.isCancelled().ToString());
    }

    public static bool IsSubscriptionExpired(Product product) {
        if(product == null) return true; //Subscription taken from server but not present on the store (Product changes or client-server mismatch)
        SubscriptionManager manager = new SubscriptionManager(product, null);
        SubscriptionInfo info = manager.getSubscriptionInfo();
        return bool.Parse(info.isExpired().ToString());
    }

    public static bool IsSubscriptionFreeTrial(Product product) {
        SubscriptionManager manager = new SubscriptionManager(product, null);
        SubscriptionInfo info = manager.getSubscriptionInfo();
        return bool.Parse(info.isFreeTrial().ToString());
    }

    public static long GetSubscriptionExpiryTime(Product product) {
        SubscriptionManager manager = new SubscriptionManager(product, null);
        SubscriptionInfo info = manager.getSubscriptionInfo();
        DateTime expiredDate = info.getExpireDate();
        DateTime purchasedDate = info.getPurchaseDate();

        if(expiredDate.ToString("yyyy-MM-dd") == purchasedDate.ToString("yyyy-MM-dd")) {

            if (Subscriptions.GetSubscriptionType(product) == Subscriptions.Type.Monthly) {
                if (bool.Parse(info.isFreeTrial().ToString()))
                    return PSUtil.ConvertToTimestamp(purchasedDate.AddDays(3));
                else
                    return PSUtil.ConvertToTimestamp(purchasedDate.AddDays(30));
            } else {
                return PSUtil.ConvertToTimestamp(purchasedDate.AddDays(365));
            }
        } else
            return PSUtil.ConvertToTimestamp(info.getExpireDate());
    }

    public static long GetSubscriptionPurchaseDate(Product product) {
        SubscriptionManager manager = new SubscriptionManager(product, null);
        SubscriptionInfo info = manager.getSubscriptionInfo();
        return PSUtil.ConvertToTimestamp(info.getPurchaseDate());
    }

    public static void RefreshProducts() {
        if (m_StoreController != null)
        {
            m_StoreController.FetchAdditionalProducts(new HashSet<ProductDefinition>(), SuccessCallback, FailureCallback);
        }
    }

    static void SuccessCallback() {
        currentActiveSubscription = null;

        foreach (var product in m_StoreController.products.all) {
            if(product.receipt != null){
                if (product.definition.type == ProductType.Subscription && IsReceiptValid(product)) {
                    //Restore
                    SubscriptionManager manager = new SubscriptionManager(product, null);
                    SubscriptionInfo info = manager.getSubscriptionInfo();

                    LogSubscriptionInfo(product);

                    if (currentActiveSubscription == null || GetSubscriptionExpiryTime(product) > GetSubscriptionExpiryTime(currentActiveSubscription))
                    {
                        currentActiveSubscription = product;
                    }
                }
            }
        }
        if (currentActiveSubscription != null)
        {
            Subscriptions.GrantSubscription(currentActiveSubscription);

            LogSubscriptionInfo(currentActiveSubscription);
        }
        if (currentActiveSubscription == null || IsSubscriptionExpired(currentActiveSubscription))
        {
            Subscriptions.SetActiveOnClient(false);
            Game.SubscriptionPurchaseTime = 0;
        }
    }

    static void FailureCallback(InitializationFailureReason error) {
        Debug.LogError("=-=- Fetch products FAILURE : " + error.ToString());
    }

    static void LogSubscriptionInfo(Product product) {
        SubscriptionManager manager = new SubscriptionManager(product, null);
        SubscriptionInfo info = manager.getSubscriptionInfo();
        Result result = info.getEntitlementStatus();
        DateTime dateTime = info.getExpireDate();
        TimeSpan timeSpan = dateTime.Subtract(DateTime.UtcNow);

        Debug.Log(" >>>>>  entitlementStatus : " + result +
        "  >> isCancelled : " + info.isCancelled() +
        " , isExpired : " + info.isExpired() +
        " , Days left for purchase : " + timeSpan.Days);
    }
    
    public delegate void PackagePurchaseSuccessful(string productId);
    public delegate void SubscriptionPurchaseSuccessful();
    public static PackagePurchaseSuccessful packagePurchaseSuccessful;
    public static SubscriptionPurchaseSuccessful subscriptionPurchaseSuccessful;
    #endregion

}
