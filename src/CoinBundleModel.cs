using System;

/// <summary>
/// A coin bundle of the coin store, bought with real money through the store of its channel.
/// </summary>
[Serializable]
public class CoinBundleModel
{
    public string id;
    public int givingAmount;
    public string priceInRealMoney;
    public bool isRemovingAds;
    public string channel;
}
