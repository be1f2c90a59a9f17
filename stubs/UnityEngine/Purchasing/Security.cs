// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security) and the generated GooglePlayTangle
// and AppleTangle key classes: validation refuses every receipt (IAPSecurityException), except once the receipt of
// a purchase that a test approved through UnityPurchasing.ApproveNextPurchaseForTest.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            (string productId, string transactionId) approved;
            lock (UnityPurchasing.s_approvedReceipts)
            {
                if (unityIAPReceipt == null || !UnityPurchasing.s_approvedReceipts.TryGetValue(unityIAPReceipt, out approved))
                    throw new IAPSecurityException("The receipt is not valid (billing stand-in: unpaid).");
                UnityPurchasing.s_approvedReceipts.Remove(unityIAPReceipt);
            }
            return new IPurchaseReceipt[] { new Receipt(approved.productId, approved.transactionId) };
        }

        class Receipt : IPurchaseReceipt
        {
            public string productID { get; private set; }
            public DateTime purchaseDate { get; private set; }
            public string transactionID { get; private set; }

            public Receipt(string productId, string transactionId)
            {
                productID = productId;
                purchaseDate = DateTime.UtcNow;
                transactionID = transactionId;
            }
        }
    }
}
