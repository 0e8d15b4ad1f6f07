using System;
using UnityEngine.Purchasing;

namespace Telvano.IAP
{
    // Checks a purchase's receipt, then calls onSuccess with the purchase or onError.
    public abstract class IAPCoreReceiptValidator
    {
        public abstract void Validate(PurchaseEventArgs args, Action<PurchaseEventArgs> onSuccess, Action onError);
    }
}
