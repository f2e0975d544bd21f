/// <summary>
/// Serializable IronSource settings: the app key used to initialise each ad format.
/// </summary>
[System.Serializable]
public class IronSourceConfig : BaseAdMediationConfig
{
	public string appKey;
}
