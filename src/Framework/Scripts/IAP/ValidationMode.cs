namespace Telvano.IAP
{
    // How IAPManager checks a paid purchase before granting it.
    public enum ValidationMode
    {
        LOCAL,
        LOCAL_AND_EXTERNAL,
        TESTING_SUCCESS,
        TESTING_ERROR
    }
}
