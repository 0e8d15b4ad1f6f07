/*
 * Validates a completed purchase on PlayFab's servers, sending the receipt with its currency and
 * price so PlayFab can check it with the store. On Android the Unity IAP receipt is unwrapped
 * through nested JSON layers to get the Google receipt JSON and signature; on iPhone the
 * transaction receipt comes from the Apple extension. The PlayFab result is mapped to the caller's
 * success or error callback. On other platforms Validate calls neither callback.
 */
using PlayFab;
using PlayFab.ClientModels;
using Telvano.Debugging;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Telvano.IAP
{
    public class PlayfabReceiptValidator : IAPCoreReceiptValidator
    {
        private IAPManager m_iapManager;
        private IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Fields of the Google purchase record; JsonUtility fills them by matching these exact
        /// lowercase names.
        /// </summary>
        public class JsonData
        {
            public string orderId;
            public string packageName;
            public string productId;
            public long purchaseTime;
            public int purchaseState;
            public string purchaseToken;
        }

        public class PayloadData
        {
            public JsonData JsonData;
            public string signature;
            public string json;

            /// <summary>
            /// The payload's json field is itself a JSON string, so it is parsed a second time into
            /// JsonData; the raw string is kept because it is what gets sent with the signature.
            /// </summary>
            public static PayloadData FromJson(string json)
            {
                PayloadData payload = UnityEngine.JsonUtility.FromJson<PayloadData>(json);
                payload.JsonData = UnityEngine.JsonUtility.FromJson<JsonData>(payload.json);
                return payload;
            }
        }

        public class GooglePurchase
        {
            public PayloadData PayloadData;
            public string Store;
            public string TransactionID;
            public string Payload;

            /// <summary>
            /// The Unity receipt carries Payload as an escaped JSON string, which is why it is
            /// parsed in layers: receipt, then Payload, then json.
            /// </summary>
            public static GooglePurchase FromJson(string json)
            {
                GooglePurchase purchase = UnityEngine.JsonUtility.FromJson<GooglePurchase>(json);
                purchase.PayloadData = PayloadData.FromJson(purchase.Payload);
                return purchase;
            }
        }


        public PlayfabReceiptValidator(IAPManager iapManager)
        {
            m_iapManager = iapManager;
        }

        public override void Validate (PurchaseEventArgs args, Action<PurchaseEventArgs> onSuccess, Action onError)
        {
            // Read at call time so that the provider reflects IAPManager's current initialization
            // state.
            m_StoreExtensionProvider = m_iapManager.StoreExtensionProvider;

            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                GooglePurchase test = GooglePurchase.FromJson(args.purchasedProduct.receipt);

                // The price is sent in hundredths: a localized price of 1.99 becomes 199, and
                // because the cast truncates, 1.999 also becomes 199.
                ValidateGoogleReceipt(
                    args.purchasedProduct.metadata.isoCurrencyCode,
                    (uint)(args.purchasedProduct.metadata.localizedPrice * 100),
                    test.PayloadData.json,
                    test.PayloadData.signature,
                    () =>{
                        onSuccess(args);
                    },
                    onError);
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Requires IAPManager to be initialized, since the extension provider is set in
                // OnInitialized.
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                string transactionReceipt = apple.GetTransactionReceiptForProduct(args.purchasedProduct);

                ValidateIOSReceipt(
                    args.purchasedProduct.metadata.isoCurrencyCode,
                    (int)(args.purchasedProduct.metadata.localizedPrice * 100),
                    transactionReceipt,
                    () => {
                        onSuccess(args);
                    },
                    onError);
            }
        }

        /// <summary>
        /// Any PlayFab error maps to onError without logging, so the error details are dropped.
        /// </summary>
        public void ValidateGoogleReceipt(string currencyCode, uint purchasePrice, string receiptJson, string receiptSignature, Action onSuccess, Action onError)
        {
            Debugger.Log("PLAYFAB", "currencyCode: " + currencyCode + " - purchasePrice: " + purchasePrice + " - receiptJson: " + receiptJson + " - receiptSignature: " + receiptSignature, null);
            var request = new ValidateGooglePlayPurchaseRequest()
            {
                CurrencyCode = currencyCode,
                PurchasePrice = purchasePrice,
                ReceiptJson = receiptJson,
                Signature = receiptSignature
            };
            PlayFabClientAPI.ValidateGooglePlayPurchase(request,
                (ValidateGooglePlayPurchaseResult result) => {
                    onSuccess();
                },
                (PlayFabError error) => {
                    onError();
                }
            );
        }

        /// <summary>
        /// Unlike the Google path, both callbacks are null-checked and failures are logged with
        /// PlayFab's error report.
        /// </summary>
        public void ValidateIOSReceipt(string currencyCode, int purchasePrice, string receipt, Action onSuccess, Action onError)
        {
            Debugger.Log("PLAYFAB", "currencyCode: " + currencyCode + " - purchasePrice: " + purchasePrice + " - receipt: " + receipt, null);
            var request = new ValidateIOSReceiptRequest
            {
                CurrencyCode = currencyCode,
                PurchasePrice = purchasePrice,
                ReceiptData = receipt
            };

            PlayFabClientAPI.ValidateIOSReceipt(request, 
                (ValidateIOSReceiptResult result) => {
                    Debugger.Log("PLAYFAB", "Validation successful!", null);
                    if (onSuccess != null) onSuccess();
                }, 
                (PlayFabError error) => {
                    Debugger.LogError("PLAYFAB", "Validation failed: " + error.GenerateErrorReport(), null);
                    if (onError != null) onError();
                }
            );
        }
    }
}
