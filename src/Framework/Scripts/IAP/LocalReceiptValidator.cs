/*
 * Checks a purchase receipt on the device with Unity IAP's CrossPlatformValidator, then
 * cross-checks the parsed receipts against the purchase the store reported. The store controller
 * is captured from IAPManager when the validator is constructed, so IAPManager must already be
 * initialized. Validate reports through onSuccess or onError at its end, synchronously, rather
 * than waiting on any service.
 */
using System; 
using Telvano.Debugging;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace Telvano.IAP
{ 
    public class LocalReceiptValidator : IAPCoreReceiptValidator
    {
        private IStoreController m_storeController;

        public LocalReceiptValidator(IAPManager iapManager)
        {
            // Captured once, so a validator built before initialization holds a null controller.
            m_storeController = iapManager.StoreController;
        }

        public override void Validate (PurchaseEventArgs args, Action<PurchaseEventArgs> onSuccess, Action onError)
        {
            // Built from the per-store key data and the app identifier; a receipt for a different
            // bundle makes Validate throw InvalidBundleIdException, which is handled in the catch
            // below.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            bool isValid = true;
            try{
                // Validate returns the array of valid receipts, here array of size 1 because
                // we have a single product purchased.
                IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);

                Debugger.Log("UNITYIAP", "UnityIAP -> PASS 1 -> Receipt is valid. Checking contents.", null);

                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debugger.Log("UNITYIAP", "args.purchasedProduct.definition.id: " + args.purchasedProduct.definition.id + " - productReceipt.productID:" + productReceipt.productID + " - args.purchasedProduct.transactionID:" + args.purchasedProduct.transactionID + " - productReceipt.transactionID:" + productReceipt.transactionID, null);

                    // Maps the receipt's store-specific id back to the product definition so that
                    // its cross-platform id can be compared.
                    Product product = m_storeController.products.WithStoreSpecificID(productReceipt.productID);

                    // Validate consistency between received purchase result and
                    // receipt validation result.
                    if (Application.platform == RuntimePlatform.Android && productReceipt is GooglePlayReceipt && 
                        ((GooglePlayReceipt)productReceipt).transactionID == null)
                    {
                        // In case of Xiaomi devices there is no transactionID. 
                        isValid = true;
                        // Skipping the comparisons keeps Android receipts without a transaction id
                        // from failing the transaction-id check below.
                        continue;
                    }
                    else 
                    {
                        // Either mismatch marks the purchase invalid, for example a receipt whose
                        // product resolves to a different id from the one the store reported.
                        if (String.Compare(args.purchasedProduct.definition.id, product.definition.id) != 0)
                        {
                            Debugger.LogError("UNITYIAP", "UnityIAP -> PASS 2 -> Received product id and parsed product id are different.", null);
                            isValid = false;
                        }
                        if (String.Compare(args.purchasedProduct.transactionID, productReceipt.transactionID) != 0)
                        {
                            Debugger.LogError("UNITYIAP", "UnityIAP -> PASS 2 -> Received transaction id and parsed transaction id are different.", null);
                            isValid = false;
                        }
                    }
                }

                if (isValid) Debugger.Log("UNITYIAP", "UnityIAP -> PASS 2 -> Receipt contents are valid. Validation process has finished.", null);
            } catch (IAPSecurityException reason){
                if (reason is InvalidBundleIdException){
                    Debugger.LogError("UNITYIAP", "Invalid bundle id, not unlocking content", null);
                }
                else if (reason is MissingStoreSecretException){
                    Debugger.LogError("UNITYIAP", "There is no secret key for this platform, not unlocking content", null);
                }
                else{
                    Debugger.LogError("UNITYIAP", "Invalid receipt, not unlocking content", null);
                }
                isValid = false;
            }

            // You should unlock the content here.
            if (isValid){
                onSuccess(args);
            }
            else{
                onError();
            }
        }
    }
}
