/// <summary>
/// A serializable record of one purchasable product: its id, price strings, granted amount and
/// description.
/// </summary>
[System.Serializable]
public class IAPPackage
{
    public string productId;
    public string price;
    public string dollarPrice;
    public int grantValue;
    public string description;
    public IAPPackage() { }
}
