  /*
   * Drives one free-reward card on the store screen, set in the Inspector to give either a powerup
   * or coins in return for watching a rewarded video. Awake subscribes Init to
   * StoreScreenV3.onStoreScreenV3Initialised; Init unpacks the shared store references and then
   * builds either the powerup or the coins card. Those builders switch the card between an
   * available state and a cooldown state, and they are called again after every grant and every
   * time a countdown timer ends. A click registers one grant handler on
   * AdNetwork.rewardedVideoWatchSuccessful before the video plays, so the reward is given only
   * from that callback. The static delegates are shared by every card instance.
   */
  using UnityEngine;
  using UnityEngine.UI;
  using WELREREN;
  using System;
  using DG.Tweening;
  using TMPro;

  /// <summary>
  /// Reads its claim and cooldown state from Game, Runtime and Economy rather than keeping it
  /// locally, so the card is rebuilt from those values each time an Init method runs.
  /// </summary>
  public class StoreV3FreeRewardCard:MonoBehaviour{
    #region Variable Declarations

    /// <summary>
    /// Chosen per card in the Inspector; Awake, Init and OnDisable all branch on it, and it is
    /// never changed at runtime.
    /// </summary>
    private enum RewardType{Powerup,Coins}

    #region GameObject References
    [Space]
    [Header("GAMEOBJECT REFERENCES")]
    [SerializeField] WELRERENText title;
    [SerializeField] WELRERENText subtitle;
    [SerializeField] GameObject freeButton;
    [SerializeField] WELRERENText freeButtonText;
    [SerializeField] GameObject videoIcon;
    [SerializeField] WELRERENGradient freeButtonGradient;
    [SerializeField] GameObject powerupDisabledIcon;
    [SerializeField] GameObject powerupEnabledIcon;
    [SerializeField] GameObject coinIcon;
    [SerializeField] GameObject coinIconGrey;


    #endregion 
    /// <summary>
    /// Decides which of the two card flows this instance runs.
    /// </summary>
    [SerializeField] RewardType rewardType;
    /// <summary>
    /// Tracking label taken from Init parameter 0 and sent with the store click counters.
    /// </summary>
    string trackG="";
    Transform storeScreenTansform;
    StoreScreenV3 _storeScreenV3;
    GameObject _coinPrefab;
    
    #region Powerup Variables
    
    PowerupTypes powerupType;
    int powerupToGrant=-1;


    #endregion

    CoinsCounterObj _coinsCounterObj;
    PowerupsContainer _powerupsContainer;

    #region Timer References
    /// <summary>
    /// Both timers are taken from the Timer component on freeButtonText, so they are the same
    /// component; only the branch matching rewardType uses it.
    /// </summary>
    Timer powerupTimer;
    Timer coinRewardTimer;

    #endregion

    #region Constant Widget Strings

    const string FREE_TEXT="FREE";
    const float FONT_SIZE_REWARD_VALUE=55f;
    const float FONT_SIZE_DISABLE=45f;
    /// <summary>
    /// Number of powerups given per watched video; it is also shown as the subtitle, for example
    /// "x1".
    /// </summary>
    const int POWERUP_REWARD_COUNT_AFTER_W2E=1;
    /// <summary>
    /// Coins given per video, the number of coins in the burst animation and the amount counted
    /// against the cash limit.
    /// </summary>
    const int REWARDED_VIDEO_COINS_COUNT=10;
    const string TITLE_TEXT="Free Powerup";
    const string AVAILABLE_TEXT="available in";
    #endregion

    /// <summary>
    /// Signature shared by both static powerup events below; the argument is the powerup that was
    /// granted.
    /// </summary>
    public delegate void OnRewardedVideoSucessfullyWatched(PowerupTypes powerupType);
    /// <summary>
    /// Static, so one invocation list is shared by all cards; it is raised only through
    /// RaiseOnSuccessfullPowerupPurchase.
    /// </summary>
    public static OnRewardedVideoSucessfullyWatched onRewardedVideoSucessfullyWatched;
    /// <summary>
    /// Raised through RaiseOnPowerupAnimComplete; every powerup card subscribes PostPowerupAnim to
    /// it in Awake.
    /// </summary>
    public static OnRewardedVideoSucessfullyWatched PowerupAnimComplete;

    /// <summary>
    /// Raises the event only when it has subscribers, so calling it with none attached does
    /// nothing.
    /// </summary>
    public static void RaiseOnSuccessfullPowerupPurchase(PowerupTypes powerupType){
      onRewardedVideoSucessfullyWatched?.Invoke(powerupType);
    }

     /// <summary>
     /// Raises PowerupAnimComplete, which runs PostPowerupAnim on each subscribed powerup card.
     /// </summary>
     public static void RaiseOnPowerupAnimComplete(PowerupTypes powerupType){
      PowerupAnimComplete?.Invoke(powerupType);
    }


    #endregion

    private void Awake() {
      // Subscribed in Awake so that the card is built when the store screen raises its initialised
      // event, not by its own Start.
      StoreScreenV3.onStoreScreenV3Initialised+=Init;     
      if(rewardType==RewardType.Powerup){  
        // Removing before adding keeps a single subscription on this static event even if Awake
        // runs more than once for the same delegate target.
        PowerupAnimComplete-=PostPowerupAnim; 
        PowerupAnimComplete+=PostPowerupAnim;
      }
    }

    /// <summary>
    /// Unhooks every handler this card may have added to static events, so a destroyed card is
    /// never called back.
    /// </summary>
    private void OnDestroy() {
      StoreScreenV3.onStoreScreenV3Initialised-=Init;
      AdNetwork.rewardedVideoWatchSuccessful-=GrantCoinsForWatchingRewardedVideo;
      PowerupAnimComplete-=PostPowerupAnim;
    }

    /// <summary>
    /// Expects the store screen's parameter array in a fixed order: 0 tracking label, 2
    /// StoreScreenV3, 3 coin prefab, 4 coins counter, 5 powerups container. The direct cast of
    /// index 2 throws if it is not a StoreScreenV3, and the as-casts leave the field null when a
    /// type does not match.
    /// </summary>
    public void Init(params object[] parameters){
      #region Unpack Params 
      
      trackG=parameters[0] as string;
      _storeScreenV3=(StoreScreenV3)parameters[2];
      _coinPrefab=parameters[3] as GameObject;
      storeScreenTansform=_storeScreenV3.transform;
      _coinsCounterObj=parameters[4] as CoinsCounterObj;
      _powerupsContainer=parameters[5] as PowerupsContainer;
      
      #endregion            

      // Only one of the two builders runs, chosen by the Inspector value; that builder then wires
      // the click listeners.
      if(rewardType==RewardType.Powerup){
        InitFreePowerupCard();
      } 
      
      else if (rewardType==RewardType.Coins)
      {
        InitFreeCoinsCard();
        
      }  
      
    }

    #region Powerup Methods

    /// <summary>
    /// Builds the powerup card, and is also used as the timer-end callback and after each grant to
    /// refresh the state. The available state turns on the video and powerup icons and sets the
    /// reward subtitle; the cooldown state greys the card and starts a countdown to
    /// Game.LastPowerupRewardVideoWatchTime.
    /// </summary>
    void InitFreePowerupCard(){
      powerupTimer=freeButtonText.GetComponent<Timer>();
      // A zero-duration tween, so the button is scaled at once to 1.25 × 0.625 = 0.78125.
      freeButton.GetComponent<RectTransform>().DOScale(1.25f*0.625f,0f);
      title.text=TITLE_TEXT;
      freeButtonText.textColor=WELRERENTextColors.AlwaysWhiteMax;
      freeButtonText.OnThemedSetup();
      coinIcon.SetActive(false);
      // Clearing both buttons first keeps listeners from piling up, since this method runs again
      // on every refresh.
      freeButton.GetComponent<Button>().onClick.RemoveAllListeners();  
      GetComponent<Button>().onClick.RemoveAllListeners();  

      // Availability depends only on whether the current timestamp has reached the stored unlock
      // time.
      if(CanWatchRewardedVideoForPowerups()){
        freeButtonGradient.m_Color1_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._3);
        freeButtonGradient.m_Color2_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._4);
        freeButtonGradient.OnThemedSetup();
        // Stops the button's tween when no video, video interstitial or static interstitial is
        // loaded, so the button does not animate while no ad is loaded.
        if(!AdNetwork.IsVideoAdLoaded() && !AdNetwork.IsVideoInterstitialLoaded() && !AdNetwork.IsStaticInterstitialLoaded()){
          freeButton.GetComponent<DOTweenAnimation>().DOKill();
        }
        videoIcon.SetActive(true);
        powerupDisabledIcon.SetActive(false);
        powerupEnabledIcon.SetActive(true);
        freeButtonText.text=FREE_TEXT;
        // The powerup type is read fresh from Game on each build and kept for the grant callback,
        // which uses this stored value.
        powerupType=Game.FreePowerupGrantType;
        subtitle.text="x"+POWERUP_REWARD_COUNT_AFTER_W2E.ToString();
        subtitle.fontSize=FONT_SIZE_REWARD_VALUE;
        if(powerupType==PowerupTypes.WordRadar){
          // Any type other than WordRadar or SuperSwap shows the Alliance sprite.
          powerupEnabledIcon.GetComponent<WELRERENImage>().sprite=PowerupUIManager.LoadPowerupSprite(PowerupTypes.WordRadar,true);
        }
        else if(powerupType==PowerupTypes.SuperSwap){
          powerupEnabledIcon.GetComponent<WELRERENImage>().sprite=PowerupUIManager.LoadPowerupSprite(PowerupTypes.SuperSwap,true);
        }
        else{
          powerupEnabledIcon.GetComponent<WELRERENImage>().sprite=PowerupUIManager.LoadPowerupSprite(PowerupTypes.Alliance,true);
        }
        powerupTimer.enabled=false;
        freeButton.GetComponent<Button>().interactable=true;
        freeButton.GetComponent<Button>().onClick.AddListener(PowerUpClaimClicked);
        GetComponent<Button>().onClick.AddListener(PowerUpClaimClicked);
        GetComponent<WELRERENImage>().themedColor=new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._19);
        GetComponent<WELRERENImage>().OnThemedSetup();
        // Available cards move to the front of their parent and cooldown cards move to the back.
        this.transform.SetAsFirstSibling();
      }
      //Disabled State
      else{
        freeButtonGradient.m_Color1_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients1,WELRERENIndexInPalette._11);
        freeButtonGradient.m_Color2_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients1,WELRERENIndexInPalette._12);
        freeButtonGradient.OnThemedSetup();
        powerupEnabledIcon.SetActive(false);
        powerupDisabledIcon.SetActive(true);
        videoIcon.SetActive(false);
        // Removing before adding keeps a single subscription, so the card rebuilds only once when
        // the countdown ends.
        powerupTimer.OnTimerEnd-=InitFreePowerupCard;
        powerupTimer.OnTimerEnd+=InitFreePowerupCard;
        powerupTimer.enabled=true;
        // The countdown target is the same stored timestamp that CanWatchRewardedVideoForPowerups
        // compares against.
        powerupTimer.finalTime=Game.LastPowerupRewardVideoWatchTime;
        freeButton.GetComponent<DOTweenAnimation>().DOKill();
        freeButton.GetComponent<Button>().interactable=false;
        subtitle.text=AVAILABLE_TEXT;
        subtitle.fontSize=FONT_SIZE_DISABLE;
        GetComponent<WELRERENImage>().themedColor=new WELRERENColorInPalette(WELRERENColorType.IconsEtc,WELRERENIndexInPalette._1);
        GetComponent<WELRERENImage>().OnThemedSetup();
        this.transform.SetAsLastSibling();
        
      }
    }

    /// <summary>
    /// Plays the tap sound and tracks the click, then refuses without internet. Otherwise it asks
    /// AdNetwork to show a rewarded video, and the powerup is granted later from the
    /// watch-successful callback.
    /// </summary>
    public void PowerUpClaimClicked(){
      SoundController.data.playTap();
      Track.TrackCounter("dialog","","","w2e","click","powerups");
      Track.TrackCounter("dialog","","","store","pu_claim",trackG);
      Track.TrackCounter("debug","","",PSUtil.GetInternetSource());
      if(!UIController.instance.CheckForInternet()){
        UIController.instance.ShowInPlayNotif("","noInternet");
      }
      else{
        // Assigning null clears any handler already on the static callback, for example one left
        // by the coins card, so only the powerup grant runs when this video ends.
        AdNetwork.rewardedVideoWatchSuccessful=null;
        AdNetwork.rewardedVideoWatchSuccessful+=GrantPowerupForWatchingRewardedVideo;
        bool isAdPlaying=AdNetwork.instance.CheckAndShowRewardedVideo();
        // When no ad could be shown, the callback is cleared again so that a later video cannot
        // grant this powerup.
        if(!isAdPlaying){
          AdNetwork.rewardedVideoWatchSuccessful=null;              
          UIController.instance.ShowToaster("Fetching your video. Please try again later!",Toaster.Type.WARNING);
          Track.TrackCounter("dialog","","","w2e","failed","powerups");
          Track.TrackCounter("dialog","","","w2e_vna","view","powerups");
        }  
        else{
          Track.TrackCounter("dialog","","","w2e","success","powerups");                   
        }
      Track.TrackCounter("debug","","",PSUtil.GetInternetSource());      
      }   
    }

    /// <summary>
    /// Runs from AdNetwork's watch-successful callback. It sets the next unlock time, adds the
    /// powerup and records it, starts the claim popup and rebuilds the card, which now shows its
    /// cooldown state.
    /// </summary>
    void GrantPowerupForWatchingRewardedVideo()
    {
      // Stores the value from PSUtil.GetEODTimestamp as the next time the card becomes available,
      // which ends the availability check until that time.
      Game.LastPowerupRewardVideoWatchTime=PSUtil.GetEODTimestamp();        
      PowerupDataManager.AddPowerups(powerupType,POWERUP_REWARD_COUNT_AFTER_W2E);
      if(powerupType==PowerupTypes.SuperSwap){
        // Each tracking branch reports the new stored count for the granted type; any type other
        // than SuperSwap or WordRadar is tracked as alliance.
        Track.TrackCounter("super_swap","earn","w2e","store",Game.PowerupSuperSwapCount.ToString(),POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
      }
      else if(powerupType==PowerupTypes.WordRadar){
        Track.TrackCounter("word_radar","earn","w2e","store",Game.PowerupWordRadarCount.ToString(),POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
      }
      else{
        Track.TrackCounter("alliance","earn","w2e","store",Game.PowerupAllianceCount.ToString(),POWERUP_REWARD_COUNT_AFTER_W2E.ToString());
      }
      Track.TrackCounter("dialog","","","w2e","grant","powerups");
      // Uses the stored powerupType, the same value that was shown on the card when it was
      // clicked.
      ShowPowerupRewardAnimation(powerupType,POWERUP_REWARD_COUNT_AFTER_W2E); 
      Track.TrackCounter("debug","","",PSUtil.GetInternetSource());
      InitFreePowerupCard();
      
    }

    /// <summary>
    /// Picks the container position for the granted powerup as the target of the claim animation; a
    /// type other than the three listed leaves powerupPos null, which is passed on as is.
    /// </summary>
    public void ShowPowerupRewardAnimation(PowerupTypes powerupType, int earnCount)
    {
      RectTransform powerupPos = null;
      if(powerupType==PowerupTypes.WordRadar){        
        powerupPos = _powerupsContainer.WordRadarPos;
      }
      else if(powerupType==PowerupTypes.SuperSwap){        
        powerupPos = _powerupsContainer.SuperSwapPos;
      }
      else if(powerupType==PowerupTypes.Alliance){        
        powerupPos = _powerupsContainer.AlliancePos;
      }
      PSScreenManager.ShowPopup<StorePowerupClaimAnimation>(earnCount, powerupType, powerupPos, true);
    }

    /// <summary>
    /// Static, so other code can ask whether the daily powerup video is available without a card
    /// instance. It returns true once the current timestamp is at or past the stored unlock time.
    /// </summary>
    public static bool CanWatchRewardedVideoForPowerups(){
      if(PSUtil.GetCurrentTimestamp()>=Game.LastPowerupRewardVideoWatchTime){
        return true;
      }
      return false;
    }

    #endregion

    #region Free Coins Methods
    /// <summary>
    /// Builds the coins card in one of three states. Before the "csh" FTUE is seen, it offers
    /// Economy.CASH_START_VALUE coins without a video. After that, it offers a video for
    /// REWARDED_VIDEO_COINS_COUNT coins, or it shows a cooldown countdown when the watch limit for
    /// the current window is used up.
    /// </summary>
    void InitFreeCoinsCard(){
      coinRewardTimer=freeButtonText.GetComponent<Timer>();
      freeButtonText.textColor=WELRERENTextColors.AlwaysWhiteMax;      
      // Resets the margin that the first-time state sets to 40 on the left, so a rebuild after
      // that state does not keep the extra offset.
      freeButtonText.margin=Vector4.zero;      
      freeButtonText.OnThemedSetup();
      // The subtitle is hidden by default and shown only in the cooldown state.
      subtitle.gameObject.SetActive(false);            
      powerupEnabledIcon.SetActive(false);
      powerupDisabledIcon.SetActive(false);

      freeButton.GetComponent<Button>().onClick.RemoveAllListeners();  
      GetComponent<Button>().onClick.RemoveAllListeners();  
      
      // The "csh" FTUE flag separates the one-time starting-cash offer from the repeating video
      // offer.
      if(Game.HasSeenFTUE("csh")){
        title.text=REWARDED_VIDEO_COINS_COUNT.ToString()+" FREE Coins";        
        
        if(CanWatchRewardedVideoForCoins()){
          freeButtonGradient.m_Color1_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._3);
          freeButtonGradient.m_Color2_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._4);
          freeButtonGradient.OnThemedSetup();
          videoIcon.SetActive(true);
          coinIcon.SetActive(true);
          coinIconGrey.SetActive(false);
          freeButtonText.text=FREE_TEXT;          
          coinRewardTimer.enabled=false;
          freeButton.GetComponent<Button>().interactable=true;
          freeButton.GetComponent<Button>().onClick.AddListener(FreeCoinsClaimClicked);
          GetComponent<Button>().onClick.AddListener(FreeCoinsClaimClicked);
          GetComponent<WELRERENImage>().themedColor=new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._19);
          GetComponent<WELRERENImage>().OnThemedSetup();
          this.transform.SetAsFirstSibling();
        }
        else{
          freeButtonGradient.m_Color1_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients1,WELRERENIndexInPalette._11);
          freeButtonGradient.m_Color2_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients1,WELRERENIndexInPalette._12);
          freeButtonGradient.OnThemedSetup();          
          freeButton.GetComponent<Button>().interactable=false;
          videoIcon.SetActive(false);
          coinIcon.SetActive(false);
          coinIconGrey.SetActive(true);
          subtitle.text=AVAILABLE_TEXT;
          subtitle.fontSize=FONT_SIZE_DISABLE;
          subtitle.gameObject.SetActive(true);
          GetComponent<WELRERENImage>().themedColor=new WELRERENColorInPalette(WELRERENColorType.IconsEtc,WELRERENIndexInPalette._1);
          GetComponent<WELRERENImage>().OnThemedSetup();

          // Removing before adding keeps one rebuild subscription on the shared timer component.
          coinRewardTimer.OnTimerEnd-=InitFreeCoinsCard;
          coinRewardTimer.OnTimerEnd+=InitFreeCoinsCard;
          // The cooldown ends a set number of hours after the first watch in the window. For
          // example, a first watch at 1,000,000 with a 6-hour cooldown ends at 1,000,000 + 6 ×
          // 3600 = 1,021,600.
          double timerFinalTime=Game.FirstCoinsRewardVideoWatchTime+Runtime.CoinRewardVideoCooldownTime*3600;
          coinRewardTimer.enabled=true;
          coinRewardTimer.finalTime=(long)timerFinalTime;

          this.transform.SetAsLastSibling();
        }
      }
      else{
          freeButtonGradient.m_Color1_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._3);
          freeButtonGradient.m_Color2_In_Palette =new WELRERENColorInPalette(WELRERENColorType.Gradients2,WELRERENIndexInPalette._4);
          freeButtonGradient.OnThemedSetup();          
          freeButtonText.text=FREE_TEXT;
          // The first-time state has no video icon, so the text is pushed 40 units to the right.
          freeButtonText.margin=new Vector4(40f,0f,0f,0f);
          title.text=Economy.CASH_START_VALUE.ToString()+" FREE Coins";      
          videoIcon.SetActive(false);          
          coinIcon.SetActive(true);
          coinIconGrey.SetActive(false);
          coinRewardTimer.enabled=false;
          freeButton.GetComponent<Button>().interactable=true;

          freeButton.GetComponent<Button>().onClick.AddListener(FreeCoinsClaimClicked);
          GetComponent<Button>().onClick.AddListener(FreeCoinsClaimClicked);
          GetComponent<WELRERENImage>().themedColor=new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd,WELRERENIndexInPalette._19);
          GetComponent<WELRERENImage>().OnThemedSetup();
          this.transform.SetAsFirstSibling();
      }

    }


    /// <summary>
    /// Handles a coins card click. The first-time branch grants starting cash directly. The video
    /// branch checks the cooldown and then the cash cap, and only after both pass does it register
    /// the coins grant and request a rewarded video.
    /// </summary>
    public void FreeCoinsClaimClicked(){
      SoundController.data.playTap();
      Track.TrackCounter("dialog","","","w2e","click","coins");
      Track.TrackCounter("dialog","","","store","w2e",trackG);
      Track.TrackCounter("debug","","",PSUtil.GetInternetSource());
      
      if(!UIController.instance.CheckForInternet()){
        UIController.instance.ShowInPlayNotif("","noInternet");
      }
      else{
      
        // The first-time grant needs no video, so it goes through CheckAndGrantInitialCash instead
        // of AdNetwork.
        if(!Game.HasSeenFTUE("csh")){
          CheckAndGrantInitialCash();          
          Track.TrackCounter("cash","earn","free_coins","store",Economy.TotalCash.ToString(),Economy.CASH_START_VALUE.ToString());          
        }
          
        else{
          if(!CanWatchRewardedVideoForCoins()){
            // Builds singular or plural wording; for example, a limit of 1 and a cooldown of 4
            // give "Only 1 video allowed in 4 hours!".
            string cooldownMessage = Runtime.CoinRewardVideoMaxWatchCount.ToString()+" videos";
            if(Runtime.CoinRewardVideoMaxWatchCount == 1){
              cooldownMessage = Runtime.CoinRewardVideoMaxWatchCount.ToString()+" video";
            }
            string cooldownTime = Runtime.CoinRewardVideoCooldownTime.ToString() + " hours";
            if(Runtime.CoinRewardVideoCooldownTime == 1){
              cooldownTime = Runtime.CoinRewardVideoCooldownTime.ToString() + " hour";
            }
            UIController.instance.ShowToaster("Only " + cooldownMessage+" allowed in "+cooldownTime + "!",Toaster.Type.WARNING);
            Track.TrackCounter("dialog","","","w2e","failed","coins");
            Track.TrackCounter("dialog","","","w2e_cooldown","grant","coins");
            Track.TrackCounter("debug","","",PSUtil.GetInternetSource());
          }
          else if(Economy.TotalCash+REWARDED_VIDEO_COINS_COUNT>50000){
            Track.TrackCounter("dialog","","","w2e","failed","coins");
            Track.TrackCounter("debug","","",PSUtil.GetInternetSource());
            UIController.instance.ShowToaster("You have reached your limit!",Toaster.Type.WARNING);
          }
          else{
            // Clears any earlier handler on the shared static callback so that only the coins
            // grant runs for this video.
            AdNetwork.rewardedVideoWatchSuccessful=null;
            AdNetwork.rewardedVideoWatchSuccessful+=GrantCoinsForWatchingRewardedVideo;
            bool isAdPlaying=AdNetwork.instance.CheckAndShowRewardedVideo();
            if(!isAdPlaying){
              AdNetwork.rewardedVideoWatchSuccessful=null;              
              UIController.instance.ShowToaster("Fetching your video. Please try again later!",Toaster.Type.WARNING);
              Track.TrackCounter("dialog","","","w2e","failed","coins");
              Track.TrackCounter("dialog","","","w2e_vna","view","coins");
            }  
            else{
              Track.TrackCounter("dialog","","","w2e","success","coins");                   
            }
            Track.TrackCounter("debug","","",PSUtil.GetInternetSource());
          }
        }
      }
    }

    /// <summary>
    /// Allowed when the cooldown window that began at the first watch has passed, or when the watch
    /// count inside the current window is still below the runtime maximum. For example, with a
    /// maximum of 3 and a count of 2 inside the window, the result is true; at a count of 3 it is
    /// false until the window ends.
    /// </summary>
    bool CanWatchRewardedVideoForCoins(){
      if(PSUtil.GetCurrentTimestamp()>=Game.FirstCoinsRewardVideoWatchTime+Runtime.CoinRewardVideoCooldownTime*3600){        
        return true;
      }
      else if(Game.CoinsRewardVideoWatchCount<Runtime.CoinRewardVideoMaxWatchCount){
        return true;
      }
      return false;
    }

    /// <summary>
    /// Bursts REWARDED_VIDEO_COINS_COUNT coin prefabs from the coin icon to the counter, parented
    /// to the store screen. The video case finishes with PostCoinsAnim and the first-time case
    /// finishes with an economy refresh.
    /// </summary>
    void PlayCoinAnimation(bool fromRewardedVideo=false){      
      Vector2 fromPos=coinIcon.GetComponent<RectTransform>().position;
      Vector2 toPos=_coinsCounterObj.CoinPos;
      if(fromRewardedVideo){
      StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab,fromPos,toPos,PostCoinsAnim,_storeScreenV3.transform,REWARDED_VIDEO_COINS_COUNT));
      }
      else{      
      StartCoroutine(AnimationManager.Style.PlayBurstAnimationEnumerator(_coinPrefab,fromPos,toPos,GameEvents.RaiseOnRefreshEconomyWithAnim,_storeScreenV3.transform,REWARDED_VIDEO_COINS_COUNT));
      }
      
    }

    /// <summary>
    /// Updates the watch window, then animates, rebuilds the card, adds the coins and tracks the
    /// grant. When the window has expired, it starts a new one at now with a count of 1; otherwise
    /// it increments the count and rebuilds when the maximum is reached.
    /// </summary>
    void GrantCoinsForWatchingRewardedVideo(){
      // Uses a strict comparison, so a grant made exactly at the window end still counts toward
      // the old window.
      if(PSUtil.GetCurrentTimestamp()>Game.FirstCoinsRewardVideoWatchTime+Runtime.CoinRewardVideoCooldownTime*3600){
        Game.FirstCoinsRewardVideoWatchTime=PSUtil.GetCurrentTimestamp();
        Game.CoinsRewardVideoWatchCount=1;
      }
      else{
        Game.CoinsRewardVideoWatchCount++;
        if(Game.CoinsRewardVideoWatchCount>=Runtime.CoinRewardVideoMaxWatchCount){
          InitFreeCoinsCard();
        }
      }

      // The animation runs before Economy.AddCash; its callback PostCoinsAnim refreshes the
      // economy again when it finishes.
      PlayCoinAnimation(true);
      InitFreeCoinsCard();
      Economy.AddCash(REWARDED_VIDEO_COINS_COUNT);
      GameEvents.RaiseOnRefreshEconomyWithAnim();
      Track.TrackCounter("dialog","","","w2e","grant","coins");
      Track.TrackCounter("cash","earn","w2e","store",Economy.TotalCash.ToString(),REWARDED_VIDEO_COINS_COUNT.ToString(),"coins");            
    }

    /// <summary>
    /// Checks the FTUE flag again, so a second call after the flag is set grants nothing.
    /// </summary>
    void CheckAndGrantInitialCash(){
      if(!Game.HasSeenFTUE("csh")){
        Economy.RewardInitialCash();
        PlayCoinAnimation();
        InitFreeCoinsCard();
      }
    }

    /// <summary>
    /// Completion callback for the video coin burst; it refreshes the shown economy and then
    /// updates quest data and may show the promo popup.
    /// </summary>
    void PostCoinsAnim(){
      GameEvents.RaiseOnRefreshEconomyWithAnim();
      PspnW2eQuestDataManager.UpdateDataAfterRewardedVideoView();
      PspnW2eQuestDataManager.CheckAndShowXpromoPopup(PspnW2eQuestPopup.RewardType.Coins);      
    }

    /// <summary>
    /// Runs on every powerup card subscribed to PowerupAnimComplete. It maps the granted type to
    /// the quest popup's reward type, and any type other than SuperSwap or WordRadar maps to
    /// Alliance.
    /// </summary>
    void PostPowerupAnim(PowerupTypes powerupType){
      PspnW2eQuestDataManager.UpdateDataAfterRewardedVideoView();
      if(powerupType==PowerupTypes.SuperSwap){
        PspnW2eQuestDataManager.CheckAndShowXpromoPopup(PspnW2eQuestPopup.RewardType.Superswap);
      }
      else if(powerupType==PowerupTypes.WordRadar){
        PspnW2eQuestDataManager.CheckAndShowXpromoPopup(PspnW2eQuestPopup.RewardType.Wordradar);
      }
      else{
        PspnW2eQuestDataManager.CheckAndShowXpromoPopup(PspnW2eQuestPopup.RewardType.Alliance);
      }
    }

    #endregion


    #region UNITY CALLBACKS

    /// <summary>
    /// Detaches the rebuild callback from the card's timer while the card is inactive; the Init
    /// methods add it again on the next build.
    /// </summary>
    void OnDisable(){
      if(rewardType==RewardType.Coins){
        coinRewardTimer.OnTimerEnd-=InitFreeCoinsCard;
      }
      else if(rewardType==RewardType.Powerup){
        powerupTimer.OnTimerEnd-=InitFreePowerupCard;
      }
    }

    #endregion
  }
