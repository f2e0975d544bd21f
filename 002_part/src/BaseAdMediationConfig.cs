/// <summary>
/// Settings shared by the network configs; IronSourceAdMediation matches the banner position
/// against "top".
/// </summary>
public class BaseAdMediationConfig
{
	public string _bannerAdPosition;
}
