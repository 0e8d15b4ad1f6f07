namespace Telvano.IAP
{
    public enum IAPErrors
    {
        ITEM_NOT_FOUND,
        OTHER,
        LOCAL_VALIDATION_ERROR,
        EXTERNAL_VALIDATION_ERROR,
        TESTING_ERROR
    }
}
