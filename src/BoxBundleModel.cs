using System;

/// <summary>
/// A box bundle of the box store, bought with coins. givingAmount includes bonusAmount.
/// </summary>
[Serializable]
public class BoxBundleModel
{
    public string id;
    public int givingAmount;
    public int bonusAmount;
    public int price;
}
