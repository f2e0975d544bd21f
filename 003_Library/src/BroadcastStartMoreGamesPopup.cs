/*
 * Runs a popup that offers up to three random broadcast games and joins the ones the player leaves
 * ticked. PostShow pauses the game, picks distinct games and creates one BroadcastSMGPanel per
 * game. Each panel's checkbox adds or removes its sibling index in the static selectedIndexList,
 * which starts as 0, 1 and 2 and is trimmed to the panels actually made. Play hides the popup with
 * the join flag set; the outro's completion callback then joins each selected game, and OnDisable
 * unpauses the game and destroys the popup.
 */
using DG.Tweening;
using WellaLor;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastStartMoreGamesPopup: PopupScreen
{
    private const int NO_OF_BROADCAST_SMG_PANELS = 3;
    
    
    public static BroadcastStartMoreGamesPopup instance;
    
    

    
    [ Space , Header ( "FOR ANIMATION" ) , SerializeField ] 
    private GameObject panel;
    [SerializeField]
    private Image blackOverlay;
    
    
    
    [ Space , Header ( "PUBLIC GAMEOBJECT REFERENCES" ) , SerializeField ] 
    private Transform panelContainer;
    	 [SerializeField]
	 private Button playButton;
    
    
    
    
    [ Space , Header ( "PREFAB REFRENCE" ) , SerializeField ]
    private GameObject broadcastSMGPanelPrefab;



    /// <summary>
    /// Static, so Awake resets it to all three indices each time a popup instance wakes.
    /// </summary>
    static List<int> selectedIndexList;

    bool joinBroadcastGames = false;


    private void Awake()
    {
        instance = this;
        List<int> list = new List<int>();
        list.Add(0);
        list.Add(1);
        list.Add(2);
        selectedIndexList = list;
    }
    
    
    
    

    public override void IntroAnimation()
    {
	    AnimationManager.Style.AnimateSlideupPopupNew(panel, blackOverlay);
    }
    
    
    public override void PostShow()
    {
        SendTracking("view", "", "broadcast");
	    
	    GameController.data.paused = true;
	    GameController.data.ToggleCamera(false);
        GameController.data.ignoreTouchLayer.SetActive(true);
	    
	    
	    // Copies the shared popup timestamp into this popup's own one, which
	    // CanShowPopupOnGameboard checks before showing it again.
	    Game.PrevBroadcastSMGPopupTime = Game.PrevSMGPopupTime;
	    

	    List<BroadcastGameInfo> broadcastGameswithoutlatest = BroadcastDataManager.GenerateBroadcastGamesList(false);
	    var count = broadcastGameswithoutlatest.Count;
	    // Drops the first generated game; an empty list stays empty, so panelsToShow is 0 and no
	    // panels are made.
	    if (count > 0)
		    broadcastGameswithoutlatest = broadcastGameswithoutlatest.GetRange(1, count - 1);
        
	    List<BroadcastGameInfo> selectedInfoList = new List<BroadcastGameInfo>();
	    
	    // Repeats until three different games are picked, or as many as the drawable
	    // distinct entries allow: the draw's upper bound is exclusive, so it reaches indices 1 to
	    // Count - 2 (only 1 when Count is 2).
	    var panelsToShow = Math.Min(NO_OF_BROADCAST_SMG_PANELS, broadcastGameswithoutlatest.Skip(1).Take(Math.Max(1, broadcastGameswithoutlatest.Count - 2)).Distinct().Count());
	    while (selectedInfoList.Count < panelsToShow)
	    {
		    var randomIndex = PSUtil.getRandomIntInRange(1, broadcastGameswithoutlatest.Count - 1);

		    var broadcastGame = broadcastGameswithoutlatest[randomIndex];

		    // A repeated draw adds nothing, and the loop draws again.
		    if (selectedInfoList.Contains(broadcastGame))
		    {
			    continue;
		    }
		    else
		    {
			    selectedInfoList.Add(broadcastGame);
		    }
		    
		    var broadcastSMGPanel = Instantiate(broadcastSMGPanelPrefab, panelContainer);
		    
		    // Appending keeps child order equal to creation order, so a panel's sibling index
		    // matches the index JoinBroadcastGames passes to GetChild.
		    broadcastSMGPanel.transform.SetAsLastSibling();
			
		    broadcastSMGPanel.GetComponent<BroadcastSMGPanel>().Init(broadcastGame);
		    
		   
				broadcastSMGPanel.SetActive(true);
		    
	    }
	    
	    // Drops indices that have no panel: with two panels, 2 is removed and 0 and 1 stay
	    // selected.
	    selectedIndexList.RemoveAll(i => i >= selectedInfoList.Count);
	    SetPlayGameButtonState();
	    
	    
	    
    }
    
    
    public void NotNowButtonClicked()
	{
        SoundController.data.playTap();

        CheckHide();
    }
    
    
    
    public override void OutroAnimation(Action outroCallback)
    {
        var seq = AnimationManager.Style.CloseSlideupPopupNew(panel, blackOverlay);
        seq.OnComplete(()=>{

            // Joining runs only after the close animation completes, and only when the popup was
            // hidden through PlayNowButtonClicked.
            if (joinBroadcastGames)
            {
                 JoinBroadcastGames();
            }


            outroCallback();

        });
        // Inputs are re-enabled whenever the sequence is killed, even if it never completes.
        seq.OnKill( () => {
            Util.EnableUserInputs(true);
            
        });
        
    }

    public void HideCalled(bool joinBroadcastGames = false)
    {
        this.joinBroadcastGames = joinBroadcastGames;
        CheckHide();
    }
    
    
    void OnDisable()
	{
        GameController.data.ignoreTouchLayer.SetActive(false);
		GameController.data.paused = false;
		GameController.data.ToggleCamera(true);
        Destroy(gameObject);
	}
    
    
    
    public void PlayNowButtonClicked()
	{
        SoundController.data.playTap();

        if (!UIController.instance.CheckForInternet(false))
        {
            UIController.instance.ShowInPlayNotif("", "noInternet");
        }
        else
            HideCalled(true);
    }
    
    
    
    public void JoinBroadcastGames()
    {
        SendTracking("play", "", "broadcast");
        
        GameController.data.HideGameBoard();

        for (int i = 0; i < selectedIndexList.Count; i++)
        {
            // Resolves each selected index to its panel by child position to get the game info.
            var broadcastGameInfo = panelContainer.transform.GetChild(selectedIndexList[i]).GetComponent<BroadcastSMGPanel>().BroadcastGameInfo;

            bool createInboxReply;

            // Only the first entry of selectedIndexList asks for an inbox reply. After a tick is
            // cleared and set again, that entry may not be the top panel.
            if (i == 0)
            {
                createInboxReply = true;
            }
            else
            {
                createInboxReply = false;
            }

            BroadcastController.instance.JoinBroadcast(broadcastGameInfo, createInboxReply, "");
        }
    }



    void SendTracking(string track_f = "", string track_g = "", string track_s = "")
    {
        Track.TrackCounter("dialog", "", "", "more_games", track_f, track_g, track_s);
    }
    
    
    /// <summary>
    /// Left empty, so the hardware back button doesn't close this popup.
    /// </summary>
    public override void HardwareBackButtonPressed()
    {
    }



    public void SetPlayGameButtonState()
	{
        if (selectedIndexList.Count == 0)
        {
            playButton.enabled = false;
        }
        else
        {
            playButton.enabled = true;
        }
    }

    public void AddOrRemoveSelectedIndex(int index, bool add)
    {
        if (add)
        {
            selectedIndexList.Add(index);
        }
        else
        {
            selectedIndexList.Remove(index);
        }
    }



    public static bool CanShowPopupOnGameboard()
    {
        var uiController = UIController.instance;
	    
	    
	    
        // Needs no quest-complete popup, and a current game that isn't solo and whose opponent ref
        // id differs from that literal.
        if (uiController.questCompletePopup == null && GameController.currentGame != null && GameController.currentGame.GetOpponentRefId() != "%BOT%" && !GameController.currentGame.isSoloPlayGame())
        {
          

            // Requires broadcast to be unlocked, an empty ymList and a failed sync check on the
            // shared SMG time. The check on this popup's own time must pass and the state must be
            // LIVE, a state CreateBroadcastPopup's version never accepts.
            if (BroadcastDataManager.CheckIfBroadcastUnlocked() && UIController.ymList.Count == 0 && !PSUtil.passesBasicSyncChecks(Game.PrevSMGPopupTime, 86400L))
            {
                var broadCastState = BroadcastDataManager.GetBroadcastState();

                if (PSUtil.passesBasicSyncChecks(Game.PrevBroadcastSMGPopupTime, 86400L) && broadCastState == BroadcastDataManager.BroadcastState.LIVE)
                    return true;
            }
         }
        
        return false;
    }

}
