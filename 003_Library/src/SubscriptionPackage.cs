/// <summary>
/// A plain record of one subscription product: its id, price strings and free-trial flag.
/// </summary>
public class SubscriptionPackage
{
    public string productId;
    public string price;
    public string dollarPrice;
    public bool freeTrial;
    public SubscriptionPackage() { }
}
