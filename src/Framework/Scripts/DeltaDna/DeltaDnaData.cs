using System.Collections.Generic;

// Parameters of the next analytics event, kept until SSHDeltaDna sends it.
public static class DeltaDnaData
{
    public static DeltaDnaTypes.Screens CurrentScreen { get; private set; }
    public static DeltaDnaTypes.ChallengeCompletionData ChallengeCompletion = new DeltaDnaTypes.ChallengeCompletionData();
    public static DeltaDnaTypes.JugadaParametersData CurrentJugadaParameters = new DeltaDnaTypes.JugadaParametersData();
    public static readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

    public static void SetCurrentScreen(DeltaDnaTypes.Screens screen)
    {
        CurrentScreen = screen;
    }

    public static void SetCustomAdParameters(string adType, string adPoint, bool rewarded, int reward)
    {
        Parameters["adType"] = adType;
        Parameters["adPoint"] = adPoint;
        Parameters["adRewarded"] = rewarded;
        Parameters["adReward"] = reward;
    }

    public static void SetBuyParameters(string itemId, string itemType, int amount, int price, string currency)
    {
        Parameters["itemId"] = itemId;
        Parameters["itemType"] = itemType;
        Parameters["itemAmount"] = amount;
        Parameters["price"] = price;
        Parameters["currency"] = currency;
    }

    public static void SetTransactionParameters(int amount, string isoCurrencyCode, decimal price, string productId)
    {
        Parameters["itemAmount"] = amount;
        SetTransactionParameters(isoCurrencyCode, price, productId);
    }

    public static void SetTransactionParameters(string isoCurrencyCode, decimal price, string productId)
    {
        Parameters["realCurrencyType"] = isoCurrencyCode;
        Parameters["realCurrencyAmount"] = price;
        Parameters["productId"] = productId;
    }

    public static void SetTransactionReceiptParameters(string transactionId, string receipt)
    {
        Parameters["transactionId"] = transactionId;
        Parameters["transactionReceipt"] = receipt;
    }

    public static void SaveLevelRewardParameters(int coins, int popularityRangeEarn)
    {
        Parameters["rewardCoins"] = coins;
        Parameters["rewardPopularity"] = popularityRangeEarn;
    }

    public static void SavePersonalizationItemName(string itemId)
    {
        Parameters["personalizationItem"] = itemId;
    }

    public static void SaveRangeRewardParameters(string rewardId, int popularity, string currency, int amount)
    {
        Parameters["rewardId"] = rewardId;
        Parameters["popularity"] = popularity;
        Parameters["currency"] = currency;
        Parameters["rewardAmount"] = amount;
    }

    public static void SaveSeasonUnlockParameter(string unlockType)
    {
        Parameters["seasonUnlockType"] = unlockType;
    }
}
