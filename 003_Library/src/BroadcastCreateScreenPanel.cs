/*
 * Footer panel on the create screen that reflects BroadcastDataManager's broadcast state. Each
 * time it is enabled, Init sets the info text, switches between the arrow, create button and live
 * tag, and binds one click handler: start a new game, reopen the player's own game, join a random
 * game, or watch a video once expired. While enabled, it also subscribes the controller's
 * reset-and-start method to onLoadingComplete, so the end of the video loading screen starts a new
 * broadcast.
 */
using DG.Tweening;
using frame8.Logic.Misc.Other.Extensions;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class BroadcastCreateScreenPanel : MonoBehaviour
{
    private string NO_BROADCAST_TEXT = "Broadcast your mini game!";
    private string LIVE_BROADCAST_TEXT = "Join a random open challenge!";
    private string EXPIRED_BROADCAST_TEXT = "Available again in %HH:MM:SS%";
    public GameObject createButton;
    public GameObject arrowButton;
    public GameObject liveTag;
    public TMPro.TMP_Text infoText;
    public Button panelButton;

    private void OnEnable()
    {
        Init();
        // BroadcastController.instance must already exist here. Because onLoadingComplete is
        // cleared after it fires, this subscription lasts for one loading screen.
        BroadcastController.onLoadingComplete += (BroadcastController.instance.ResetBroadcastDataAndStartNewBroadcast);
    }

    private void Init()
    {
        
        bool arrowBool = true;
        bool liveTagBool = false;
        // Clearing the listeners first keeps repeated Init calls from stacking handlers on the
        // button.
        panelButton.onClick.RemoveAllListeners();
        switch (BroadcastDataManager.GetBroadcastState())
        {
            case BroadcastDataManager.BroadcastState.NOT_CREATED:
                infoText.text = NO_BROADCAST_TEXT;
                panelButton.onClick.AddListener(StartBroadcastGame);
                break;

            case BroadcastDataManager.BroadcastState.CREATED_NOT_LIVE:
                infoText.text = NO_BROADCAST_TEXT;
                panelButton.onClick.AddListener(OpenSelfCreatedBroadcastGame);
                break;

            case BroadcastDataManager.BroadcastState.LIVE:
                infoText.text = LIVE_BROADCAST_TEXT;
                liveTagBool = true;
                panelButton.onClick.AddListener(JoinRandomBroadcast);
                break;

            // The countdown is inserted once, when Init runs, and does not tick afterwards.
            case BroadcastDataManager.BroadcastState.EXPIRED:
                arrowBool = false;
                StringBuilder sb = new StringBuilder(EXPIRED_BROADCAST_TEXT);
                sb.Replace("%HH:MM:SS%", BroadcastController.instance.GetCooldownCounetrTimeString());
                infoText.text = sb.ToString();
                panelButton.onClick.AddListener(CreateButtonClicked);
                break;
            // An unknown state leaves the button with no listener.
            default:
                Logger.LogError(6, "Wrong type passed: Please fix the issue");
                break;
        }
        // Only the EXPIRED state hides the arrow and shows the create button instead.
        arrowButton.SetActive(arrowBool);
        createButton.SetActive(!arrowBool);
        liveTag.SetActive(liveTagBool);
        Debug.LogError("State is:" + BroadcastDataManager.GetBroadcastState().ToString());

    }

    public void StartBroadcastGame()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        else
        {
            Hide();
            SendTracking("new");
            BroadcastController.instance.StartBroadcastGame();
        }
    }

    private void OpenSelfCreatedBroadcastGame()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        else
        {
            Hide();
            BroadcastController.instance.ContinueBroadcastGame(UIController.instance.GetSelfCreatedBroadcastGame());
        }
    }

    private void JoinRandomBroadcast()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        else
        {
            SendTracking("join");
            // Hide is passed as the join callback, so the screen closes only when the join
            // finishes.
            BroadcastController.instance.JoinRandomBroadcast(Hide);
        }
    }
    public void CreateButtonClicked()
    {
        SoundController.data.playTap();
        if (!UIController.instance.CheckForInternet())
            UIController.instance.ShowInPlayNotif("", "noInternet", null);
        else
        {
            SendTracking("w2e");
            Track.TrackCounter("dialog", "", "", "w2e", "click", "broadcast");
            // Hide becomes the video action, which runs from
            // ResetBroadcastDataAndStartNewBroadcast after the loading screen.
            BroadcastController.instance.WatchVideo(Hide, "broadcast");
            Debug.LogError("Create button clicked. Will watch video");
        }
    }

    public void Hide()
    {
      CreateScreen.instance.CheckHide();
    }

    
    private void SendTracking(string track_f)
    {
        Track.TrackCounter("main", "footer", "create",
           "broadcast_start", track_f, "", "","","");
    }

    private void OnDisable()
    {
        // Removes the same delegate that was added in OnEnable.
        BroadcastController.onLoadingComplete -= (BroadcastController.instance.ResetBroadcastDataAndStartNewBroadcast);
    }




}
