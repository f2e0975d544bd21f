/// <summary>
/// Ad formats that the mediation layer requests and shows.
/// </summary>
public enum AdType
{
	Banner,
	IS,
	RV_V1,
	Rewarded,
	StaticInterstitial
}
