/*
 * Runs the popup that asks the player to create a broadcast or to open their own broadcast that
 * isn't live yet. Enabling it subscribes one handler to BroadcastController.onLoadingComplete
 * according to the broadcast state. Play keeps showLoading true, so closing shows the loading
 * screen; the handler runs when the event is raised and then unsubscribes itself. Not now closes
 * with showLoading false, and OnDisable then removes both handlers, restores the paused game state
 * and destroys the popup.
 */
using DG.Tweening;
using WellaLor;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CreateBroadcastPopup : PopupScreen
{
    public static CreateBroadcastPopup instance;
    [ Space , Header ( "FOR ANIMATION" ) ]
    public GameObject panel;
    public Image blackOverlay;

    /// <summary>
    /// Defaults to true, so closing through PlayButtonClicked's CheckHide shows the loading screen
    /// and keeps the handler subscribed.
    /// </summary>
    bool showLoading = true;

    System.Action action;
    
    
    void Awake()
	{
        instance = this;
    }

    /// <summary>
    /// Subscribes on each enable, picking the handler from the current broadcast state; the
    /// handler unsubscribes itself once run, or on disable when no loading screen follows.
    /// </summary>
    void OnEnable()
    {
        SetActionForPlayButton();
    }
    


	void SetActionForPlayButton()
	{
        var broadcastState = BroadcastDataManager.GetBroadcastState();

        // Any other state, LIVE included, subscribes nothing, so Play then only shows the loading
        // screen.
        if (broadcastState == BroadcastDataManager.BroadcastState.NOT_CREATED)
        {
            BroadcastController.onLoadingComplete += StartBroadcastGame;
        }
        else if (broadcastState == BroadcastDataManager.BroadcastState.CREATED_NOT_LIVE)
        {
            BroadcastController.onLoadingComplete += OpenSelfCreatedBroadcastGame;
        }
    }
    
    public override void IntroAnimation()
	{
	  
        AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }
    
       public override void Show()
	{
        GameController.data.ignoreTouchLayer.SetActive(true);

        GameController.data.paused = true;
		GameController.data.ToggleCamera(false);

        // Copies the shared popup timestamp into this popup's own one, which
        // CanShowPopupOnGameboard checks.
        Game.PrevCreateBroadcastPopupTime = Game.PrevSMGPopupTime;

        base.Show();
    }
    
    
    
    public override void OutroAnimation(Action outroCallback)
    {
	    var seq = AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay);
        seq.OnComplete(()=>{
            
            
            if (showLoading)
            {
                BroadcastController.instance.ShowLoadingScreen();
            }


            outroCallback();

        });
        seq.OnKill( () => {
            Util.EnableUserInputs(true);

            // Also called on kill, so a sequence killed before completing still shows the loading
            // screen.
            if (showLoading)
            {
                BroadcastController.instance.ShowLoadingScreen();
            }
        });
    }

    public void HideCalled(bool showLoadingScreen = true)
    {
        showLoading = showLoadingScreen;

        CheckHide();
    }




    public void PlayButtonClicked()
    {
        SoundController.data.playTap();

     

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
            CheckHide();

        
        
    }

    public void NotNowButtonClicked()
	{
        SoundController.data.playTap();
        
        HideCalled(false);
    }
    
    

	public void StartBroadcastGame()
	{
		BroadcastController.onLoadingComplete -= StartBroadcastGame;
		BroadcastController.instance.StartBroadcastGame(false);
    }


    void OpenSelfCreatedBroadcastGame()
    {
        // Unsubscribes before acting, so a later raise of onLoadingComplete doesn't open the game
        // again.
        BroadcastController.onLoadingComplete -= OpenSelfCreatedBroadcastGame;
        GameController.data.HideGameBoard();
        BroadcastController.instance.ContinueBroadcastGame(UIController.instance.GetSelfCreatedBroadcastGame());
    }


    void OnDisable()
	{
        GameController.data.ignoreTouchLayer.SetActive(false);
        GameController.data.paused = false;
		GameController.data.ToggleCamera(true);

        action = null;

        // Both handlers are removed only when closing without the loading screen; removing a
        // delegate that was never added leaves the event unchanged.
        if (!showLoading)
        {
            BroadcastController.onLoadingComplete -= StartBroadcastGame;
            BroadcastController.onLoadingComplete -= OpenSelfCreatedBroadcastGame;
        }

        Destroy(gameObject);
	}

    public override void HardwareBackButtonPressed()
	{
    }
    
    
    public static bool CanShowPopupOnGameboard()
    {
	    var uiController = UIController.instance;
	    
	    
	    
	    if (uiController.questCompletePopup == null && GameController.currentGame != null && GameController.currentGame.GetOpponentRefId() != "%BOT%" && !GameController.currentGame.isSoloPlayGame())
	    {
		    if (BroadcastDataManager.CheckIfBroadcastUnlocked() && UIController.ymList.Count == 0 && !PSUtil.passesBasicSyncChecks(Game.PrevSMGPopupTime, 86400L))
		    {
			    var broadCastState = BroadcastDataManager.GetBroadcastState();
			    
			    // Differs from BroadcastStartMoreGamesPopup's check in three ways: it uses its own
			    // timestamp, accepts only NOT_CREATED or CREATED_NOT_LIVE, and requires that no
			    // mini game exists.
			    if(PSUtil.passesBasicSyncChecks(Game.PrevCreateBroadcastPopupTime, 86400L) && (broadCastState == BroadcastDataManager.BroadcastState.CREATED_NOT_LIVE || broadCastState == BroadcastDataManager.BroadcastState.NOT_CREATED) && !GameController.CheckIfAnyMiniGameExists())
					return true;
		    }
		 }
        
        return false;
    }
}
