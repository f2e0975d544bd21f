/// <summary>
/// MoPub settings inside the config asset: one set of ad unit ids per environment.
/// </summary>
[System.Serializable]
public class MopubConfig : BaseAdMediationConfig
{
	public MopubAdUnitsConfig _staging;
	public MopubAdUnitsConfig _prod;
	public string _fyberAppId;
	public string _inMobiAccountId;
}

[System.Serializable]
public class MopubAdUnitsConfig
{
	public string _bannerAdUnit;
	public string _rewardedV1AdUnit;
	public string _rewardedV2AdUnit;
	public string _staticInterstitialAdUnit;
	public string _videoInterstitialAdUnit;
}
