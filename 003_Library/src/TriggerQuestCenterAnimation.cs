/*
 * Tracks when the quest-center animation may surface. The nested class holds daily state: a
 * trigger-once flag, a surfacing count, accumulated session time, a cooldown end time and an
 * opened flag. GameData lazily loads that state from Game.QuestCenterAnimationData. Static getters
 * read rule values by position from the colon-separated Runtime.QuestCenterDataForAnimation
 * string, where a value of 1000 disables most rules. CheckEligibility and CheckTriggers test those
 * rules, Surfacing applies the cooldown and counts shows, and UpdateDataQuestCenter resets the
 * daily state when the install day changes.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;



public class TriggerQuestCenterAnimation
{
	/// <summary>
	/// Shared instance, filled from the game string on the first GameData read.
	/// </summary>
	private static QuestCenterAnimationData _gameData;
	private const char VALUES_DELIM = '$';

	public class QuestCenterAnimationData
	{

		/// <summary>
		/// Set only by the GameData getter after loading; JsonIgnore keeps it out of the serialized
		/// string.
		/// </summary>
		[JsonIgnore]
		public bool Loaded;
		int _triggerOnce;
		int _qcAnimSurfacing;
		long _sessionTime;
		long _cooldownTime;
		bool _qcOpened;


		public QuestCenterAnimationData()
		{
		}
		public QuestCenterAnimationData(string questCenterAnimationDataString)
		{
			LoadFromString(questCenterAnimationDataString);
		}

		public override string ToString()
		{
			return Util.SerializeToWarsDataObject(this);
		}

		/// <summary>
		/// Copies backing fields directly rather than through the properties, so loading does not
		/// set Game.dirtyBit.
		/// </summary>
		public void LoadFromString(string data)
		{
			var tmp = Util.DeserializeFromWarsDataObject<QuestCenterAnimationData>(data);

			_qcAnimSurfacing = tmp._qcAnimSurfacing;
			_triggerOnce = tmp._triggerOnce;
			_sessionTime = tmp._sessionTime;
			_cooldownTime = tmp._cooldownTime;
			_qcOpened = tmp._qcOpened;


		}
		/// <summary>
		/// Short JSON keys; every setter also sets Game.dirtyBit to mark game data as changed.
		/// </summary>
		[JsonProperty("to")]
		public int TriggerOnce
		{
			get { return _triggerOnce; }
			set { _triggerOnce = value; Game.dirtyBit = true; }
		}
		[JsonProperty("qcas")]
		public int QcAnimSurfacing
		{
			get { return _qcAnimSurfacing; }
			set { _qcAnimSurfacing = value; Game.dirtyBit = true; }
		}
		[JsonProperty("st")]
		public long SessionTime
		{
			get { return _sessionTime; }
			set { _sessionTime = value; Game.dirtyBit = true; }
		}
		[JsonProperty("ct")]
		public long CooldownTime
		{
			get { return _cooldownTime; }
			set { _cooldownTime = value; Game.dirtyBit = true; }
		}
		[JsonProperty("qco")]
		public bool QcOpened
		{
			get { return _qcOpened; }
			set { _qcOpened = value; Game.dirtyBit = true; }
		}
	}

	public static QuestCenterAnimationData GameData
	{
		get
		{
			if (_gameData == null)
			{
				_gameData = new QuestCenterAnimationData();
			}
			if (_gameData.Loaded)
			{
				return _gameData;
			}

			_gameData.LoadFromString(Game.QuestCenterAnimationData);
			_gameData.Loaded = true;
			return _gameData;
		}
	}

	static bool _isChanged = false;  //  var for balance change to trigger qc  
	static bool _isDragTile = false;  //  var for tile drag to trigger qc  
	static long _lastSessionCheckTime = 0;  //  time up to which session time has been counted

	public static void OnEconomyRefresh()
	{
		_isChanged = true;
	}

	public static void OnTileDrag()
	{
		_isDragTile = true;
	}

	public static void OnQuestCenterOpened()
	{

		LocalSessionDataManager.QuestCenterViewCount += 1;

	}

	public static void QcOpen()
    {

		GameData.QcOpened = true;

	}



	/// <summary>
	/// Each getter re-splits the config on every read and takes one ':'-separated field by index (0
	/// to 13). With an empty string the last parsed value or the initial default is returned.
	/// </summary>
	static int pspnMinimumDaysToShow = 0;
	public static int PspnMinimumDaysToShow
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnMinimumDaysToShow = Convert.ToInt32(rule[0]);
			}

			return pspnMinimumDaysToShow;

		}

    }

	static int pspnMaximumDaysToShow = 0;
	public static int PspnMaximumDaysToShow
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;

			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnMaximumDaysToShow = Convert.ToInt32(rule[1]);
			}

			return pspnMaximumDaysToShow;

		}

	}

	static int pspnPayerNonPayerFlag = 2;
	public static int PspnPayerNonPayerFlag
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnPayerNonPayerFlag = Convert.ToInt32(rule[2]);
			}
			
			return pspnPayerNonPayerFlag;

		}

	}

	static long pspnMinimumMoves = 0;
	public static long PspnMinimumMoves
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnMinimumMoves = Convert.ToInt32(rule[3]);
			}

			return pspnMinimumMoves;

		}

	}

	static long pspnMaximumMoves = 0;
	public static long PspnMaximumMoves
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnMaximumMoves = Convert.ToInt32(rule[4]);
			}
			
			return pspnMaximumMoves;

		}

	}
	static List<int> pspnQuestCenterOpenedinLastDays = new List<int>();
	public static List<int> PspnQuestCenterOpenedInLastDays
    {
		get {
			// Parsed only while the list is empty, so the first result stays cached. Index 5 holds
			// '$'-separated numbers, for example "3$5" gives {3,5]. An empty config gives the
			// default {3,5}.
			if ( pspnQuestCenterOpenedinLastDays.Count == 0 ){
				string data = Runtime.QuestCenterDataForAnimation;

				if ( data != "" ){
					string[] rule = data.Split(':');
					var data1 = rule[5].Split(VALUES_DELIM);
					
					for ( int i = 0; i < data1.Length; i++ ){
						pspnQuestCenterOpenedinLastDays.Add(Convert.ToInt32(data1[i]));
					}
				}
				else{
					List<int> defaultPspnQuestCenterDays = new List<int>{3,5};
					pspnQuestCenterOpenedinLastDays = defaultPspnQuestCenterDays;
				}
				
			}
			
			return pspnQuestCenterOpenedinLastDays;
		}

	}


	static long pspnMinimumBalanceToShow = 300;
	public static long PspnMinimumBalanceToShow
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				// long.TryParse writes 0 when the field is not a number.
				long.TryParse(rule[6], out pspnMinimumBalanceToShow);
			}

			return pspnMinimumBalanceToShow;

		}

	}

	static int pspnQuestCenterViews = 3;
	public static int PspnQuestCenterViews
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnQuestCenterViews = Convert.ToInt32(rule[7]);
			}

			return pspnQuestCenterViews;

		}

	}

	static long pspnTileNoInteraction = 0;
	public static long PspnTileNoInteraction
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				long.TryParse(rule[8], out pspnTileNoInteraction);
			}
			
			return pspnTileNoInteraction;

		}

	}


	static long pspnTimeSpentInOneSession = 0;
	public static long PspnTimeSpentInOneSession
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				long.TryParse(rule[9], out pspnTimeSpentInOneSession);
			}
			
			return pspnTimeSpentInOneSession;

		}

	}

	static long pspnCooldownTimeBetweenTwoSurfacing = 0;
	public static long PspnCooldownTimeBetweenTwoSurfacing
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnCooldownTimeBetweenTwoSurfacing = Convert.ToInt32(rule[10]);
			}
			
			return pspnCooldownTimeBetweenTwoSurfacing;

		}

	}

	static int pspnQuestCenterSurfacingInDay = 0;
	public static int PspnQuestCenterSurfacingInDay
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnQuestCenterSurfacingInDay = Convert.ToInt32(rule[11]);
			}
			
			return pspnQuestCenterSurfacingInDay;

		}

	}

	static int pspnQuestCenterAnimShakes = 0;
	public static int PspnQuestCenterAnimShakes
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnQuestCenterAnimShakes = Convert.ToInt32(rule[12]);
			}
			
			return pspnQuestCenterAnimShakes;

		}

	}

	static int pspnTriggerBalance = 0;
	public static int PspnTriggerBalance
    {
		get {

			string data = Runtime.QuestCenterDataForAnimation;
			
			if ( data != "" ){
				string[] rule = data.Split(':');
				pspnTriggerBalance = Convert.ToInt32(rule[13]);
			}
			
			return pspnTriggerBalance;

		}

	}




	//check for both flow execution, so that there are no pspn default params conflicts 

	public static bool CheckEligibility()
	{
		
		// Mapped to 1 or 0 to compare with the payer flag, where 2 means any player.
		int payerStatus = Game.IsPayer ? 1 : 0;
		int daysSinceInstall = Util.GetDaysSinceInstall();

		//all params are default, hence always return true
		if ( PspnMinimumDaysToShow == 1000 && PspnMaximumDaysToShow == 1000 && PspnMinimumBalanceToShow == 1000 && 
		     PspnQuestCenterViews == 1000 && PspnMinimumMoves == 1000 && PspnMaximumMoves == 1000 && 
		     PspnQuestCenterOpenedInLastDays.ElementAt(0) == 1000 && PspnQuestCenterOpenedInLastDays.ElementAt(1) == 1000 ){
			return true;
		}


		//min installed duration check
		if ( PspnMinimumDaysToShow != 1000 && !(daysSinceInstall > PspnMinimumDaysToShow) ){
			return false;
		}

		//max installed duration check
		if ( PspnMaximumDaysToShow != 1000 && !(daysSinceInstall < PspnMaximumDaysToShow) ){
			return false;
		}

		//payer-nonpayers check
		if ( PspnPayerNonPayerFlag != 2 && !(payerStatus == PspnPayerNonPayerFlag) ){
			return false;
		}

		//Moves played between l7d 
		if ( PspnMinimumMoves != 1000 && !(Game.GetPreviousWeekMovesPlayedV2() > PspnMinimumMoves) ){
			return false;
		}

		if ( PspnMaximumMoves != 1000 && !(Game.GetPreviousWeekMovesPlayedV2() < PspnMaximumMoves) ){
			return false;
		}
		
		//days played in last 10 days check from ten_dau_days
		if ( PspnQuestCenterOpenedInLastDays.ElementAt(0) != 1000 && PspnQuestCenterOpenedInLastDays.ElementAt(1) !=  1000 && !(Game.GetLastTenDauDaysDataForQc() < PspnQuestCenterOpenedInLastDays.ElementAt(0)) ){
			return false;
		}
		
		//min balance check
		if ( PspnMinimumBalanceToShow != 1000 && !(Economy.TotalCash < PspnMinimumBalanceToShow) ){
			return false;
		}

		//quest center views check
		if ( PspnQuestCenterViews != 1000 && !(LocalSessionDataManager.QuestCenterViewCount < PspnQuestCenterViews) ){
			return false;
		}

		return true;

	}

	/// <summary>
	/// Tests the triggers in order and returns on the first that fires. When an earlier trigger
	/// returns, the session-time accounting below is skipped; _lastSessionCheckTime is left
	/// unchanged, so the next call still counts that gap.
	/// </summary>
	public static bool CheckTriggers()
	{

		//check balance trigger condition
		if ( _isChanged && Economy.TotalCash <= PspnTriggerBalance && PspnTriggerBalance != 1000 ){
			// Consumes the flag set by OnEconomyRefresh, so one balance change fires at most once.
			_isChanged = false;
			return true;
		}

		//only execute below triggers on the game screen
		if ( Util.CurScreen == (int)Screens.Game_Screen ){

			//tile no previous interaction
			//check for after how many ms user wants to trigger qc
			//not before: so it might never get triggered until and unless we bring  user to game screen
			bool isUserInSelfiePlay = GameController.currentGame.LastPlayedBy != UserWrapper.SyncId;
			// NoTileDragMovementTime acts as a deadline timestamp. The trigger fires once it has
			// passed with no drag recorded since OnTileDrag, and only when another user made the
			// last play.
			if ( isUserInSelfiePlay && LocalSessionDataManager.NoTileDragMovementTime < PSUtil.GetCurrentTimestamp() && !_isDragTile && PspnTileNoInteraction != 1000 ){
				LocalSessionDataManager.NoTileDragMovementTime = 0;
                _isDragTile = false;
				return true;
			}
			

		}

		//time spent in one session
		//GameData.SessionTime is for cumulating time spent until the user reaches this rule check
		//sessionStartTime is updated everytime you open the app
		long now = PSUtil.GetCurrentTimestamp();
		// The later of session start and last check prevents double counting. With start 1000,
		// last check 0 and now 4000, 3000 is added; a call at 5000 then adds 1000.
		long countFrom = Math.Max(UIController.instance.sessionStartTime, _lastSessionCheckTime);
		GameData.SessionTime = GameData.SessionTime + (now - countFrom);
		_lastSessionCheckTime = now;
		// TriggerOnce limits the session-time trigger to once until the daily reset clears it.
		if ( GameData.SessionTime > PspnTimeSpentInOneSession && GameData.TriggerOnce == 0 && PspnTimeSpentInOneSession != 1000 ){
			GameData.TriggerOnce = 1;
			return true;	
		}

		return false;

	}

	public static bool Surfacing()
	{
		
		// On success, the next surfacing is allowed only after now plus the configured cooldown.
		if ( Cooldown() ){
			GameData.QcAnimSurfacing = GameData.QcAnimSurfacing + 1;
			GameData.CooldownTime = PSUtil.GetCurrentTimestamp() + PspnCooldownTimeBetweenTwoSurfacing;
			return true;
		}
		
		return false;
		
	}

	static bool Cooldown()
	{

		// The count is compared with "not greater than" the limit. With a limit of 3, counts 0
		// through 3 pass, allowing four surfacings before the daily reset.
		if ( PSUtil.GetCurrentTimestamp() > GameData.CooldownTime && !(GameData.QcAnimSurfacing > PspnQuestCenterSurfacingInDay) ){
			return true;
		}
		
		return false;

	}

	//reset daily quest center data on a new day
	public static void UpdateDataQuestCenter()
	{

		// The day index since install serves as the calendar, and any change from the stored day
		// clears all daily state.
		int currDay = Util.GetDaysSinceInstall();

		if ( LocalSessionDataManager.LastDayOfQuestCenterView != currDay ){
			GameData.QcOpened = false;
			GameData.TriggerOnce = 0;
			GameData.QcAnimSurfacing = 0;
			GameData.SessionTime = 0;
			GameData.CooldownTime = 0; 
			LocalSessionDataManager.QuestCenterViewCount = 0;
			LocalSessionDataManager.LastDayOfQuestCenterView = currDay;
		}
		

	}




}
