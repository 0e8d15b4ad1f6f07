using System;

namespace Telvano.IAP
{
    // An item's product id in each app store (null where it is not sold).
    [Serializable]
    public class IAPStoreIds
    {
        public string GooglePlayId;
        public string AppStoreId;
    }
}
