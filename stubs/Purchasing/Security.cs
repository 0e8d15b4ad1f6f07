// Stand-in for Unity IAP's receipt validation (Unity IAP and the app stores are not here): accepts only receipts the stand-in store issued.
// The tangle classes Unity IAP generates hold no store keys here, as the stand-in validator needs none.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        internal GooglePlayReceipt(string productID, string transactionID)
        {
            this.productID = productID;
            this.transactionID = transactionID;
        }

        public string productID { get; }
        public string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class InvalidBundleIdException : IAPSecurityException
    {
        public InvalidBundleIdException() : base("Invalid bundle id.")
        {
        }
    }

    public class MissingStoreSecretException : IAPSecurityException
    {
        public MissingStoreSecretException() : base("No store secret for this platform.")
        {
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (!StandInStore.Issued(unityIAPReceipt, out var purchase))
                throw new IAPSecurityException("Receipt not issued by this store.");
            return new IPurchaseReceipt[] { new GooglePlayReceipt(purchase.productId, purchase.transactionId) };
        }
    }
}
