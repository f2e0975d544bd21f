// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security) and the generated
// key classes GooglePlayTangle and AppleTangle, which hold no key here. No receipt validates.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt { }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string purchaseToken { get; }
        public string orderID { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string originalTransactionIdentifier { get; }
    }

    public class AppleReceipt { }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        /// <summary>
        /// Every call throws, even for a genuine receipt, whereas Unity IAP returns the receipt's
        /// purchases when it validates and throws only when it does not.
        /// </summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("No store key: the receipt cannot be validated");
    }

    public class AppleValidator
    {
        public AppleValidator(byte[] appleRootCertificate) { }

        public AppleReceipt Validate(byte[] receiptData) => throw new IAPSecurityException("No store key: the receipt cannot be validated");
    }
}
