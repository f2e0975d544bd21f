/*
 * Stands in for native device calls with fixed results. Apart from two methods, every method here
 * does nothing or returns a fixed value: false, an empty string, or true for
 * AreNotificationsEnabledForUser. FbAdSettingSetAdvertiserTrackingEnabled logs a warning, and
 * DateSelectedCallback stores the string it receives in _CurDate. Callers such as
 * InstagramQuestManager route here when PSUtil.GetPlatform returns 1, so their calls have no
 * effect through this class.
 */
using UnityEngine;

public class IOSBridge
{
	/// <summary>
	/// Signature that DateSelectedCallback matches, named in its MonoPInvokeCallback attribute.
	/// </summary>
	private delegate void StringParamDelegate(string str);

	private static bool _DatePickerShown = false;
	/// <summary>
	/// Holds the last string delivered to DateSelectedCallback, and keeps a placeholder text until
	/// a callback arrives.
	/// </summary>
	private static string _CurDate = "no date";

	public static void DoBeforeAdNetworkInit() {
	}

	public static void RedirectForSKAds(string version, string target, string adn, string camp, string ts, string sign, string source, string nonce) {
	}
	public static void ShareDataBetweenGames(string allGamesData, string crossGameProgress) {
	}
	public static void GettingSharedDataQuests(string gameIdsData) {
	}
	public static void UpdateAdNetworkConsentStatus(bool value) {
	}
	public static void FbAdSettingSetAdvertiserTrackingEnabled(bool value) {
		// Logs the requested value so the caller can see the setting was not applied.
		Debug.LogWarning("FacebookAdSettings adId tracking: " + value + ", failed since not an iOS device");
	}
	public static void SendDataToFlutterModule(string data, bool isActivity) {
	}
	
	public static void SendDataToFlutterModule(string data, bool isActivity, bool isCritical) {
	}
	
	public static void PerformStatusCheck(){ 
	}

	public static void TriggerCancelDeletion(){ 
	}

	public static void OpenHelpCenter(string syncId, string trackingId, string psId, string name, string email, bool isPayer, 
		string issueType, string version, string country, string operatingSystem, string deviceModel,
		string advertiserId, string extraData, string gameUserInfoHash, string created) {
	}
	
	public static void ShareText(string message){
	}

	public static void OpenImagePicker(string game_object_name, string function_name){
	}
	
	public static bool IsContactPermissionGranted(){
		return false;
	}
	
	public static void RequestForContactPermission(){
	}
	
	public static string GetSettingsURL(){
		return string.Empty;
	}
	
	public static void OpenSettings(){
	}
	
	public static void OpenWhatsApp(string phoneNumber, string message){
	}
	
	public static void FetchContacts(){
	}
	
	public static string GetCountryCode(){
		return string.Empty;
	}

	public static void TwitterShare(string message){
	}

	public static void PlayTextToSpeech(string message)
	{
	}

	public static bool isFbInstalled()
	{
		return false;
	}
		
	public static bool isDarkMode()
	{
		return false;
	}
		
	public static bool isAppInstalled(string appName){
		return false;
	}

	public static bool isIpad(){
		return false;
	}

	public static void openApp(string appId){
	}

	/// <summary>
	/// The attribute lets IL2CPP expose this static method to native code as a callback of the
	/// StringParamDelegate shape. Each string received overwrites _CurDate.
	/// </summary>
	[MonoPInvokeCallback(typeof(StringParamDelegate))]
	public static void DateSelectedCallback(string str) {
		Debug.LogError("=-=- Date received : " +str);
		_CurDate = str;
	}

	public static void openDatePicker2() {
	}

	/// <summary>
	/// Returns true, unlike the other queries here, so callers treat notifications as enabled.
	/// </summary>
	public static bool AreNotificationsEnabledForUser() {
        return true;
	}

	public static void OpenNotificationSettings() {
	}
	
	/// <summary>
	/// Reached from InstagramQuestManager.OpenWordwarsInstagramPage on platform 1, and does nothing
	/// here.
	/// </summary>
	public static void OpenInstagramPage(string instaHandle)
	{
	}
}
